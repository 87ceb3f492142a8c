/*
 * Serializes the base facade's operations through one ReaderWriterLockSlim per instance: lookups
 * take the shared read lock and every change takes the exclusive write lock, with the extension
 * methods at the end releasing the lock in finally blocks. The generic AddOrGetExisting overloads,
 * which the base class rejects, are built here from Get<T> and Add inside a single write lock.
 * Because the lock belongs to the facade, two facades over the same storage do not exclude each
 * other.
 */
namespace Belvodex.Caching
{
    using System;
    using System.Threading;
    using System.Runtime.Caching;
    using System.Security.Cryptography;

    public class SynchronizedCacheFacade<TStorage> : CacheFacade<TStorage> where TStorage : ObjectCache
    {
        #region Instance fields

        /// <summary>
        /// Recursion must be allowed because base methods call back into overridden members:
        /// base.Get&lt;T&gt; calls the overridden Get, and base.Set(key, value) calls the
        /// overridden three-argument Set. The same thread therefore re-enters the lock, including
        /// taking a read lock while it holds the write lock, and with NoRecursion these calls would
        /// raise LockRecursionException.
        /// </summary>
        private readonly ReaderWriterLockSlim _cacheLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        #endregion

        public SynchronizedCacheFacade(TStorage cacheStorage, string regionName = null, HashAlgorithm keyHashAlgorithm = null)
            : base(cacheStorage, regionName, keyHashAlgorithm)
        {
        }

        #region Overrides

        public override bool Contains(string key)
        {
            return _cacheLock.ReadLock(() => base.Contains(key));
        }

        public override object Get(string key)
        {
            return _cacheLock.ReadLock(() => base.Get(key));
        }

        public override T Get<T>(string key)
        {
            return _cacheLock.ReadLock(() => base.Get<T>(key));
        }

        public override CacheItem GetCacheItem(string key)
        {
            return _cacheLock.ReadLock(() => base.GetCacheItem(key));
        }

        public override void Set(string key, object value)
        {
            _cacheLock.WriteLock(() => base.Set(key, value));
        }

        public override void Set(string key, object value, CacheItemPolicy policy)
        {
            _cacheLock.WriteLock(() => base.Set(key, value, policy));
        }

        public override void Set(string key, object value, DateTimeOffset absoluteExpiration)
        {
            _cacheLock.WriteLock(() => base.Set(key, value, absoluteExpiration));
        }

        public override bool Add(string key, object value)
        {
            return _cacheLock.WriteLock(() => base.Add(key, value));
        }

        public override bool Add(string key, object value, CacheItemPolicy policy)
        {
            return _cacheLock.WriteLock(() => base.Add(key, value, policy));
        }

        public override bool Add(string key, object value, DateTimeOffset absoluteExpiration)
        {
            return _cacheLock.WriteLock(() => base.Add(key, value, absoluteExpiration));
        }

        public override T AddOrGetExisting<T>(string key, Func<T> valueFunc, CacheItemPolicy policy = null)
        {
            // The lookup, the computation and the insert all run under the write lock, so
            // concurrent callers on this facade see the first caller's value instead of computing
            // their own; valueFunc runs with the lock held, blocking all readers of this facade
            // until it returns.
            return _cacheLock.WriteLock(() =>
            {
                var value = base.Get<T>(key);
                // A null from Get<T> is treated as a missing entry; for example, if the key is
                // absent, valueFunc runs once and its result is added with the given policy and
                // returned.
                if (value == null)
                {
                    value = valueFunc();
                    // Add returns false when the storage already holds the key; that case is
                    // turned into CacheServiceException rather than returning the computed value.
                    if (!base.Add(key, value, policy))
                    {
                        throw new CacheServiceException($"Unable to add computed value for '{key}'.");
                    }
                }

                return value;
            });
        }

        public override T AddOrGetExisting<T>(string key, Func<T> valueFunc, DateTimeOffset absoluteExpiration)
        {
            return _cacheLock.WriteLock(() =>
            {
                var value = base.Get<T>(key);
                if (value == null)
                {
                    value = valueFunc();
                    if (!base.Add(key, value, absoluteExpiration))
                    {
                        throw new CacheServiceException($"Unable to add computed value for '{key}'.");
                    }
                }

                return value;
            });
        }

        public override object AddOrGetExisting(string key, object value, CacheItemPolicy policy = null)
        {
            return _cacheLock.WriteLock(() => base.AddOrGetExisting(key, value, policy));
        }

        public override object AddOrGetExisting(string key, object value, DateTimeOffset absoluteExpiration)
        {
            return _cacheLock.WriteLock(() => base.AddOrGetExisting(key, value, absoluteExpiration));
        }

        public override object Remove(string key)
        {
            return _cacheLock.WriteLock(() => base.Remove(key));
        }

        #endregion
    }

    #region Extensions

    internal static class ReaderWriterLockExtensions
    {
        public static void ReadLock(this ReaderWriterLockSlim @lock, Action func)
        {
            try
            {
                @lock.EnterReadLock();
                func();
            }
            finally
            {
                @lock.ExitReadLock();
            }
        }

        public static T ReadLock<T>(this ReaderWriterLockSlim @lock, Func<T> func)
        {
            // The finally block releases the lock even when func throws, so an exception from
            // storage or from a value factory does not leave the lock held.
            try
            {
                @lock.EnterReadLock();
                return func();
            }
            finally
            {
                @lock.ExitReadLock();
            }
        }

        public static void WriteLock(this ReaderWriterLockSlim @lock, Action func)
        {
            try
            {
                @lock.EnterWriteLock();
                func();
            }
            finally
            {
                @lock.ExitWriteLock();
            }
        }

        public static T WriteLock<T>(this ReaderWriterLockSlim @lock, Func<T> func)
        {
            try
            {
                @lock.EnterWriteLock();
                return func();
            }
            finally
            {
                @lock.ExitWriteLock();
            }
        }
    }

    #endregion
}
