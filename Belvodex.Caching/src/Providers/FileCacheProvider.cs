/*
 * Builds one FileCache when the provider is constructed and hands it to every facade that GetCache
 * returns, so all those facades share that storage and differ only by region name, hash algorithm
 * and locking.
 */
namespace Belvodex.Caching.Providers
{
    using System;
    using System.Security.Cryptography;
    using System.Runtime.Caching;

    /// <summary>
    /// Provides an implementation of <see cref="ICacheProvider" /> for <see cref="FileCache" />
    /// instances.
    /// </summary>
    /// <seealso cref="Belvodex.Caching.ICacheProvider" />
    public class FileCacheProvider : AbstractCacheProvider
    {
        private const string DEFAULT_CACHE_ROOT = "cache-root";

        private readonly FileCache _fileCacheStorage;

        public FileCacheProvider(string cacheRoot = DEFAULT_CACHE_ROOT, bool calculateCacheSize = false, TimeSpan cleanInterval = default(TimeSpan))
        {
            _fileCacheStorage = new FileCache(cacheRoot, calculateCacheSize, cleanInterval);
        }

        public override ICacheFacade GetCache(
            string regionName = null, HashAlgorithm keyHashAlgorithm = null, bool threadSafe = true)
        {
            // Without a caller-supplied algorithm a fresh SHA-1 instance is used, so keys from
            // such facades are stored as 40-character hex strings.
            keyHashAlgorithm = keyHashAlgorithm ?? new SHA1CryptoServiceProvider();
            return CreateCacheFacade(threadSafe, _fileCacheStorage, regionName, keyHashAlgorithm);
        }
    }
}
