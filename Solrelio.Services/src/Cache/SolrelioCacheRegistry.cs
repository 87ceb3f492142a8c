/*
 * Registers the application's two caches: an images cache stored as files under the given root
 * directory, and an API-request cache kept in memory.
 */
namespace Solrelio.Services.Cache
{
    using Belvodex.Caching;
    using Belvodex.Caching.Providers;

    public class SolrelioCacheRegistry : CacheRegistry
    {
        public const int DEFAULT_CACHE_TTL = 600;
        public const string IMAGES_CACHE = "images";
        public const string API_REQUEST_CACHE = "api-requests";

        public SolrelioCacheRegistry(string fileCacheRoot = "cache-root")
        {
            FileCacheProvider fileCacheProvider = new FileCacheProvider(fileCacheRoot);
            MemoryCacheProvider memoryCacheProvider = new MemoryCacheProvider();

            // The file cache is requested by name, while the memory cache is fetched without one,
            // so its registry name is supplied explicitly below.
            this.RegisterCache(fileCacheProvider.GetCache(IMAGES_CACHE));
            this.RegisterCache(API_REQUEST_CACHE, memoryCacheProvider.GetCache());
        }
    }
}
