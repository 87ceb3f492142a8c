/*
 * Wraps the base collection's paged API load in a cache lookup. Each page request is turned into a
 * string key, and a stored response under that key is returned as is. On a miss, the subclass's
 * loader is called and its response is stored. Subclasses supply the entity name and the miss
 * loader, and may override the key, the cache policy or the expiry.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Solrelio.API.Common.Collections;
using Solrelio.API.Common.DataObjects;
using Belvodex.Caching;
using log4net;

namespace Solrelio.API.Collections
{
    public abstract class AbstractCachingApiBoundObservableCollection<TDataObject, TCollectionItem> : AbstractApiBoundObservableCollection<TDataObject, TCollectionItem>
        where TDataObject : class, IDataObject
        where TCollectionItem : class, IIdentifiedCollectionItem
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(AbstractCachingApiBoundObservableCollection<TDataObject, TCollectionItem>));

        protected string CacheKeyFormat { get; } = "{0}:{1}:{2}:{3}:{4}";

        private readonly ICacheFacade _cacheFacade;

        protected abstract string CacheEntityName { get; }

        protected AbstractCachingApiBoundObservableCollection(ICacheFacade cacheFacade, int maxQueryItems = 25, int? timeoutMillis = null, bool autoRefresh = true) 
            : base(maxQueryItems, timeoutMillis, autoRefresh)
        {
            _cacheFacade = cacheFacade;
        }

        /// <summary>
        /// Being sealed, this method cannot be overridden; a subclass supplies its loading through
        /// LoadItemsFromApiOnCacheMissAsync instead.
        /// </summary>
        protected sealed override async Task<IListResponse<TDataObject>> LoadItemsFromApiAsync(CancellationToken cancellationToken, CollectionRefreshModes refreshMode, int offset, int limit, string sortingKey, string searchText)
        {
            // refreshMode and cancellationToken are not part of the key, so a cached page is
            // returned for any refresh mode.
            var cacheKey = GetCacheKey(offset, limit, sortingKey, searchText);

            // A null key from an overridden GetCacheKey skips both the read and the write, so
            // every call goes to the loader.
            var listResponse = cacheKey != null ?
                 _cacheFacade.Get<IListResponse<TDataObject>>(cacheKey) 
                 : null;

            if (listResponse == null)
            {
                Logger.DebugFormat("[cache miss] {0}", cacheKey);

                listResponse = await LoadItemsFromApiOnCacheMissAsync(cancellationToken, refreshMode, offset, limit, sortingKey, searchText);

                if (cacheKey != null)
                {
                    var cacheItemPolicy = GetCacheItemPolicy();
                    // A non-null policy from GetCacheItemPolicy takes precedence; otherwise the
                    // entry gets the absolute expiration, which by default never expires.
                    if (cacheItemPolicy != null)
                    {
                        _cacheFacade.Set(cacheKey, listResponse, cacheItemPolicy);
                    }
                    else
                    {
                        _cacheFacade.Set(cacheKey, listResponse, GetCacheAbsoluteExpiration());
                    }
                }
            }
            else
            {
                Logger.DebugFormat("[cache hit] {0}", cacheKey);
            }

            return listResponse;
        }

        protected abstract Task<IListResponse<TDataObject>> LoadItemsFromApiOnCacheMissAsync(
            CancellationToken cancellationToken,
            CollectionRefreshModes refreshMode,
            int offset,
            int limit,
            string sortingKey,
            string searchText);

        protected virtual string GetCacheKey(int offset, int limit, string sortingKey, string searchText)
        {
            // Example: entity "fonts", offset 25, limit 25, sorting "name" and null search text
            // give "fonts:25:25:name:", since string.Format renders null as empty.
            return string.Format(CacheKeyFormat, CacheEntityName, offset, limit, sortingKey, searchText);
        }

        protected virtual DateTimeOffset GetCacheAbsoluteExpiration()
        {
            // Cache forever.
            return System.Runtime.Caching.ObjectCache.InfiniteAbsoluteExpiration;
        }

        protected virtual System.Runtime.Caching.CacheItemPolicy GetCacheItemPolicy()
        {
            return null;
        }
    }
}
