namespace Belvodex.Caching.Providers
{
    using System.Security.Cryptography;
    using System.Runtime.Caching;

    /// <summary>
    /// Represents an abstract implementation of <see cref="ICacheProvider"/>.
    /// </summary>
    /// <seealso cref="Belvodex.Caching.ICacheProvider" />
    public abstract class AbstractCacheProvider : ICacheProvider
    {
        /// <summary>
        /// Implementations default to a thread-safe facade, so callers must opt out explicitly.
        /// </summary>
        public abstract ICacheFacade GetCache(
            string regionName = null, HashAlgorithm keyHashAlgorithm = null, bool threadSafe = true);

        #region Implementation

        /// <summary>
        /// Creates the cache facade.
        /// </summary>
        /// <typeparam name="TCacheStorage">The type of the cache storage.</typeparam>
        /// <param name="threadSafe">if set to <c>true</c> a thread-safe facade instance is created.</param>
        /// <param name="cacheStorage">The cache storage.</param>
        /// <param name="regionName">The logical region name.</param>
        /// <param name="keyHashAlgorithm">The hash algorithm for keys.</param>
        /// <returns>The cache </returns>
        protected ICacheFacade<TCacheStorage> CreateCacheFacade<TCacheStorage>(
            bool threadSafe,
            TCacheStorage cacheStorage,
            string regionName = null,
            HashAlgorithm keyHashAlgorithm = null) where TCacheStorage : ObjectCache
        {
            // Both facades wrap the same storage instance; only access through the facade is
            // locked.
            return !threadSafe
                ? new CacheFacade<TCacheStorage>(cacheStorage, regionName, keyHashAlgorithm)
                : new SynchronizedCacheFacade<TCacheStorage>(cacheStorage, regionName, keyHashAlgorithm);
        }

        #endregion
    }
}
