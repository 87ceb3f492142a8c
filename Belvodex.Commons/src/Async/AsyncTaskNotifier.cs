using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace Belvodex.Commons.Async
{
    /// <summary>
    /// Runs asynchronous actions and publishes the running one as <see cref="CurrentTask" />; with busy-state
    /// watching, <see cref="IsBusy" /> tells whether a non-quiet action is running.
    /// </summary>
    public class AsyncTaskNotifier : INotifyPropertyChanged
    {
        private readonly bool _watchBusyState;
        private int _busyCount;

        public AsyncTaskNotifier(bool watchBusyState = false)
        {
            _watchBusyState = watchBusyState;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Completes when the running action ends (it never faults); null when idle.
        /// </summary>
        public Task CurrentTask { get; private set; }

        public bool IsBusy => _busyCount > 0;

        /// <summary>
        /// Runs <paramref name="action" /> (its token is never cancelled) and returns its result.
        /// </summary>
        /// <param name="quiet">True leaves <see cref="IsBusy" /> untouched.</param>
        public async Task<T> RunActionAsync<T>(Func<CancellationToken, Task<T>> action, bool quiet = false)
        {
            bool watchBusy = _watchBusyState && !quiet;
            if (watchBusy)
            {
                ChangeBusyCount(1);
            }

            Task<T> task = action(CancellationToken.None);
            Task currentTask = task.ContinueWith(t => { }, TaskScheduler.Default);
            CurrentTask = currentTask;
            try
            {
                return await task.ConfigureAwait(false);
            }
            finally
            {
                if (CurrentTask == currentTask)
                {
                    CurrentTask = null;
                }

                if (watchBusy)
                {
                    ChangeBusyCount(-1);
                }
            }
        }

        private void ChangeBusyCount(int delta)
        {
            Interlocked.Add(ref _busyCount, delta);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsBusy)));
        }
    }
}
