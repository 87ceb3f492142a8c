using System;
using System.Threading;

namespace Belvodex.Commons.System
{
    /// <summary>
    /// Guards a single running instance with a named mutex: the instance that owns the mutex is the single one.
    /// </summary>
    public sealed class SingleInstance : IDisposable
    {
        private Mutex _mutex;
        private bool _isOwned;

        public SingleInstance(string mutexName)
            : this(false, mutexName)
        {
        }

        /// <param name="initiallyOwned">True takes the mutex at once when this creates it, as <see cref="Mutex(bool, string)" />.</param>
        public SingleInstance(bool initiallyOwned, string mutexName)
        {
            _mutex = new Mutex(initiallyOwned, mutexName, out bool createdNew);
            _isOwned = initiallyOwned && createdNew;
        }

        /// <summary>
        /// True when this instance owns the mutex, taking it if it is free.
        /// </summary>
        /// <param name="wait">True waits until the mutex is free.</param>
        public bool CheckSingleInstance(bool wait)
        {
            return CheckSingleInstance(wait ? Timeout.Infinite : 0);
        }

        /// <summary>
        /// True when this instance owns the mutex, waiting up to <paramref name="timeoutMillis" /> for it.
        /// </summary>
        public bool CheckSingleInstance(int timeoutMillis)
        {
            if (!_isOwned)
            {
                try
                {
                    _isOwned = _mutex.WaitOne(timeoutMillis);
                }
                catch (AbandonedMutexException)
                {
                    // The previous owner ended without releasing it: the mutex is now ours.
                    _isOwned = true;
                }
            }

            return _isOwned;
        }

        /// <summary>
        /// Releases the mutex if this instance owns it.
        /// </summary>
        /// <param name="close">True also closes the mutex; this object cannot check again after that.</param>
        public void ReleaseMutex(bool close)
        {
            if (_isOwned)
            {
                _mutex.ReleaseMutex();
                _isOwned = false;
            }

            if (close)
            {
                _mutex?.Dispose();
                _mutex = null;
            }
        }

        public void Dispose()
        {
            if (_mutex != null)
            {
                ReleaseMutex(true);
            }
        }
    }
}
