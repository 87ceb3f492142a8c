/*
 * Forwards each cache operation to the wrapped ObjectCache, passing the facade's RegionName and a
 * key produced by GetKeyHash, so every member of one facade addresses the same stored entry for a
 * given caller key. Overloads without an expiration delegate through virtual calls to the
 * DateTimeOffset overloads with an infinite absolute expiration, which lets a subclass intercept
 * both the outer and the inner call. The Func-based AddOrGetExisting overloads throw
 * CacheServiceException here and are implemented only by SynchronizedCacheFacade.
 */
namespace Belvodex.Caching
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Runtime.Caching;
    using System.Security.Cryptography;

    /// <summary>
    /// Standard implementation of <see cref="ICacheFacade{TStorage}"/>. Methods have no side effects, i.e. provide no 
    /// saftey guarantees. See <see cref="SynchronizedCacheFacade{TStorage}"/> for safety guarantees realted to 
    /// multi-threaded scenarios.
    /// </summary>
    /// <seealso cref="Belvodex.Caching.ICacheFacade{TStorage}" />
    public class CacheFacade<TStorage> : ICacheFacade<TStorage> where TStorage : ObjectCache 
    {
        public TStorage CacheStorage { get; }

        public string RegionName { get; }

        /// <summary>
        /// When null, GetKeyHash passes keys through unchanged; otherwise every key is replaced by
        /// the hex form of its hash before it reaches the storage.
        /// </summary>
        public HashAlgorithm KeyHashAlgorithm { get; }

        public CacheFacade(TStorage cacheStorage, string regionName = null, HashAlgorithm keyHashAlgorithm = null)
        {
            CacheStorage = cacheStorage;
            RegionName = regionName;
            KeyHashAlgorithm = keyHashAlgorithm;
        }

        #region Methods

        public virtual bool Contains(string key)
        {
            return CacheStorage.Contains(GetKeyHash(key), RegionName);
        }

        public virtual object Get(string key)
        {
            return CacheStorage.Get(GetKeyHash(key), RegionName);
        }

        public virtual T Get<T>(string key)
        {
            // Relies on the virtual Get(string), so in a subclass the overridden Get runs here;
            // the result is then converted with a direct cast.
            return (T) Get(key);
        }

        public virtual CacheItem GetCacheItem(string key)
        {
            return CacheStorage.GetCacheItem(GetKeyHash(key), RegionName);
        }

        public virtual void Set(string key, object value)
        {
            // Dispatches virtually to the DateTimeOffset overload, which receives
            // ObjectCache.InfiniteAbsoluteExpiration, so the entry has no absolute expiry.
            Set(key, value, ObjectCache.InfiniteAbsoluteExpiration);
        }

        public virtual void Set(string key, object value, CacheItemPolicy policy)
        {
            CacheStorage.Set(GetKeyHash(key), value, policy, RegionName);
        }

        public virtual void Set(string key, object value, DateTimeOffset absoluteExpiration)
        {
            CacheStorage.Set(GetKeyHash(key), value, absoluteExpiration, RegionName);
        }

        public virtual bool Add(string key, object value)
        {
            return Add(key, value, ObjectCache.InfiniteAbsoluteExpiration);
        }

        public virtual bool Add(string key, object value, CacheItemPolicy policy)
        {
            return CacheStorage.Add(GetKeyHash(key), value, policy, RegionName);
        }

        public virtual bool Add(string key, object value, DateTimeOffset absoluteExpiration)
        {
            return CacheStorage.Add(GetKeyHash(key), value, absoluteExpiration, RegionName);
        }

        // From MSDN docs: "if the value in any entry is null (Nothing in Visual Basic), it indicates that an existing 
        // entry is not being replaced. If the value of an entry is not null, AddOrGetExisting is identical to the Set 
        // or Add method."

        // See on https://msdn.microsoft.com/en-us/library/system.runtime.caching.memorycache.addorgetexisting.aspx.

        public virtual T AddOrGetExisting<T>(string key, Func<T> valueFunc, CacheItemPolicy policy = null)
        {
            throw new CacheServiceException("This method can be used only with SynchronizedCacheFacade.");
        }

        public virtual T AddOrGetExisting<T>(string key, Func<T> valueFunc, DateTimeOffset absoluteExpiration)
        {
            throw new CacheServiceException("This method can be used only with SynchronizedCacheFacade.");
        }

        public virtual object AddOrGetExisting(string key, object value, CacheItemPolicy policy = null)
        {
            return CacheStorage.AddOrGetExisting(GetKeyHash(key), value, policy, RegionName);
        }

        public virtual object AddOrGetExisting(string key, object value, DateTimeOffset absoluteExpiration)
        {
            return CacheStorage.AddOrGetExisting(GetKeyHash(key), value, absoluteExpiration, RegionName);
        }

        public virtual object Remove(string key)
        {
            return CacheStorage.Remove(GetKeyHash(key), RegionName);
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Hashes the UTF-8 bytes of the key and writes each hash byte as two lowercase hex digits,
        /// so the result is twice as long as the hash: with SHA-1, 20 bytes give a 40-character
        /// key, and a byte 0x0A becomes "0a". Equal keys map to the same string, which is what lets
        /// Set and Get meet on one entry.
        /// </summary>
        private string GetKeyHash(string key)
        {
            if (KeyHashAlgorithm == null)
            {
                return key;
            }

            var hash = KeyHashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(key));
            return string.Join("", hash.Select(b => b.ToString("x2")).ToArray());
        }

        #endregion
    }
}
