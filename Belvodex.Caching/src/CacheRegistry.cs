/*
 * Keeps facades under names in a ConcurrentDictionary: registering a name that is already taken,
 * or unregistering or looking up one that is absent, throws CacheServiceException rather than
 * returning a flag. The overloads that take a facade use its RegionName as the name, so a facade
 * registered that way must be unregistered under the same region name.
 */
namespace Belvodex.Caching
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;

    /// <summary>
    /// Provides an implementaion of <see cref="ICacheRegistry"/>, which allows to register <see cref="ICacheFacade"/>
    /// instances, for later retrieval.
    /// </summary>
    /// <seealso cref="Belvodex.Caching.ICacheRegistry" />
    public class CacheRegistry : ICacheRegistry
    {
        private readonly ConcurrentDictionary<string, ICacheFacade> _cacheRegistry;

        public ICacheFacade this[string name] => GetCache(name);

        /// <summary>
        /// The given dictionary is copied, so later changes to it don't reach the registry, and the
        /// copy compares names with the default string comparer.
        /// </summary>
        public CacheRegistry(Dictionary<string, ICacheFacade> cacheFacades = null)
        {
            // Use thread-safe registry regardless of the make-up of provided instances underlying caches. 
            _cacheRegistry = cacheFacades != null
                ? new ConcurrentDictionary<string, ICacheFacade>(cacheFacades)
                : new ConcurrentDictionary<string, ICacheFacade>();
        }

        public void RegisterCache(string name, ICacheFacade cache)
        {
            if (!_cacheRegistry.TryAdd(name, cache))
            {
                throw new CacheServiceException($"Unable to register cache facade with name '{name}'.");
            }
        }

        public void RegisterCache(ICacheFacade cache)
        {
            // A facade with a null RegionName cannot be registered this way, since
            // ConcurrentDictionary rejects a null key with ArgumentNullException.
            RegisterCache(cache.RegionName, cache);
        }

        public ICacheFacade UnregisterCache(ICacheFacade cache)
        {
            return UnregisterCache(cache.RegionName);
        }

        public ICacheFacade UnregisterCache(string name)
        {
            ICacheFacade existing;

            if (!_cacheRegistry.TryRemove(name, out existing))
            {
                throw new CacheServiceException($"Unable to unregister cache facade with name '{name}'.");
            }

            return existing;
        }

        public ICacheFacade GetCache(string name)
        {
            ICacheFacade cache;

            if (!_cacheRegistry.TryGetValue(name, out cache))
            {
                throw new CacheServiceException($"Cache facade with name '{name}' is not registered.");
            }

            return cache;
        }
    }
}
