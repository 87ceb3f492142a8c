/*
 * Wraps one MemoryCache chosen at construction and passes it to every facade GetCache creates;
 * unlike the file provider, it leaves keyHashAlgorithm null by default, so keys are stored as
 * given.
 */
namespace Belvodex.Caching.Providers
{
    using System.Collections.Specialized;
    using System.Security.Cryptography;
    using System.Runtime.Caching;

    /// <summary>
    /// Provides an implementation of <see cref="ICacheProvider" /> for <see cref="MemoryCache" />
    /// instances.
    /// </summary>
    /// <seealso cref="Belvodex.Caching.ICacheProvider" />
    public class MemoryCacheProvider : AbstractCacheProvider
    {
        private readonly MemoryCache _memoryCacheStorage;

        public MemoryCacheProvider()
        {
            // MemoryCache.Default is the process-wide instance, so facades from this provider
            // share entries with any other code using it.
            _memoryCacheStorage = MemoryCache.Default;
        }
        public MemoryCacheProvider(string name, NameValueCollection config = null)
        {
            _memoryCacheStorage = new MemoryCache(name, config);
        }

        public override ICacheFacade GetCache(
            string regionName = null, HashAlgorithm keyHashAlgorithm = null, bool threadSafe = true)
        {
            return CreateCacheFacade(threadSafe, _memoryCacheStorage, regionName, keyHashAlgorithm);
        }
    }
}
