namespace Belvodex.Caching
{
    using System;
    using System.Runtime.Caching;
    using System.Security.Cryptography;

    /// <summary>
    /// Specifies an interface, which ensures consistency when accessing methods of the runtime
    /// <see cref="ObjectCache"/>, hiding custom key generation logic and allowing for easier testing.
    /// </summary>
    public interface ICacheFacade
    {
        #region Properties

        /// <summary>
        /// Gets the region name of the underlying cache.
        /// </summary>
        /// <value>
        /// The region name.
        /// </value>
        string RegionName { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Determines whether an entry in the cache can be found.
        /// </summary>
        /// <param name="key">The key name for the cached entry.</param>
        /// <returns><c>true</c> if <paramref name="key"/> matches a key of an existing item in the cache,
        /// otherwise, returns <c>false</c>.</returns>
        bool Contains(string key);

        /// <summary>
        /// Returns an item from the cache as an <see cref="object"/>.
        /// </summary>
        /// <param name="key">The key name for the cache entry to get.</param>
        /// <returns>The cached item with a key that matches the supplied identifier, or <c>null</c> if the entry is not
        /// present in the cache.</returns> 
        object Get(string key);

        /// <summary>
        /// Returns an item from the cache as a <typeparamref name="T"/> instance. Must be invoked using explicit type parameter.
        /// </summary>
        /// <typeparam name="T">The type of the entry value</typeparam>
        /// <param name="key">The key name for the cache entry to get.</param>
        /// <returns>The cached item with a key that matches the supplied identifier as type <typeparamref name="T"/>,
        /// or <c>null</c> if the entry is not present in the cache or might not be cast to <typeparamref name="T"/>.
        /// </returns> 
        T Get<T>(string key);

        /// <summary>
        /// Returns an item from the cache.
        /// </summary>
        /// <param name="key">The key name for the cache entry to get.</param>
        /// <returns>The cached item with a key that matches the supplied identifier, or <c>null</c> if the entry is not
        /// present in the cache.</returns> 
        CacheItem GetCacheItem(string key);

        /// <summary>
        /// Inserts an item into the cache, using the default expiration policy.
        /// </summary>
        /// <param name="key">The key name for the cache entry to insert.</param>
        /// <param name="value">The object to cache.</param>
        void Set(string key, object value);

        /// <summary>
        /// Inserts an item into the cache, using an expiration policy.
        /// </summary>
        /// <param name="key">The key name for the cache entry to insert.</param>
        /// <param name="value">The object to cache.</param>
        /// <param name="policy">Policy to use when inserting the item into the physical cache.</param>
        void Set(string key, object value, CacheItemPolicy policy);

        /// <summary>
        /// Inserts an item into the cache, using an expiration time.
        /// </summary>
        /// <param name="key">The key name for the cache entry to insert.</param>
        /// <param name="value">The object to cache.</param>
        /// <param name="absoluteExpiration">Expiration time in UTC to use when inserting the item into the physical cache.</param>
        void Set(string key, object value, DateTimeOffset absoluteExpiration);

        /// <summary>
        /// Inserts an item into the cache, using the default expiration policy.
        /// </summary>
        /// <param name="key">The key name for the cache entry to insert.</param>
        /// <param name="value">The object to cache.</param>
        /// <returns><c>true</c> if item was inserted, <c>false</c> otherwise. </returns>
        bool Add(string key, object value);

        /// <summary>
        /// Inserts an item into the cache, using an expiration policy.
        /// </summary>
        /// <param name="key">The key name for the cache entry to insert.</param>
        /// <param name="value">The object to cache.</param>
        /// <param name="policy">Policy to use when inserting the item into the physical cache.</param>
        /// <returns><c>true</c> if item was inserted, <c>false</c> otherwise. </returns>
        bool Add(string key, object value, CacheItemPolicy policy);

        /// <summary>
        /// Inserts an item into the cache, using an expiration time.
        /// </summary>
        /// <param name="key">The key name for the cache entry to insert.</param>
        /// <param name="value">The object to cache.</param>
        /// <param name="absoluteExpiration">Expiration time in UTC to use when inserting the item into the physical cache.</param>
        /// <returns><c>true</c> if item was inserted, <c>false</c> otherwise. </returns>
        bool Add(string key, object value, DateTimeOffset absoluteExpiration);

        /// <summary>
        /// Inserts an item into the cache only when there is no existing entry in the cache for the item.
        /// </summary>
        /// <param name="key">The key name for the cache entry to insert.</param>
        /// <param name="value">The object to cache.</param>
        /// <param name="policy">The policy for the cache item.</param>
        /// <returns><c>null</c> if <paramref name="value"/> was added to the cache. Otherwise, the value of an
        /// existing entry in the cache is returned.</returns>
        object AddOrGetExisting(string key, object value, CacheItemPolicy policy = null);


        /// <summary>
        /// Inserts an item into the cache only when there is no existing entry in the cache for the item.
        /// </summary>
        /// <param name="key">The key name for the cache entry to insert.</param>
        /// <param name="value">The object to cache.</param>
        /// <param name="absoluteExpiration">Expiration time in UTC to use when inserting the item into the physical cache.</param>
        /// <returns><c>null</c> if <paramref name="value"/> was added to the cache. Otherwise, the value of an
        /// existing entry in the cache is returned.</returns>
        object AddOrGetExisting(string key, object value, DateTimeOffset absoluteExpiration);

        /// <summary>
        /// Combines the <see cref="Add(string,object,CacheItemPolicy)"/> and <see cref="Get{T}(string)"/> methods.
        /// </summary>
        /// <typeparam name="T">The type of the entry value</typeparam>
        /// <param name="key">The key name for the cached entry.</param>
        /// <param name="valueFunc">A function if the underlying value must first be computed.</param>
        /// <param name="policy">The policy for the cache item.</param>
        /// <returns></returns>
        /// <remarks>
        /// This method atomically checks for the item and returns it. If the item is found, it is immediately returned.
        /// Otherwise, the method computes and stores the value and then returns it itself. This ensures that, even 
        /// across multiple threads, the value is only computed only once.
        /// </remarks>
        /// <exception cref="CacheServiceException">If the underlying <see cref="ObjectCache"/> is non-thread safe.</exception>
        T AddOrGetExisting<T>(string key, Func<T> valueFunc, CacheItemPolicy policy = null);

        /// <summary>
        /// Combines the <see cref="Add(string,object,DateTimeOffset)"/> and <see cref="Get{T}(string)"/> methods.
        /// </summary>
        /// <typeparam name="T">The type of the entry value</typeparam>
        /// <param name="key">The key name for the cached entry.</param>
        /// <param name="valueFunc">A function if the underlying value must first be computed.</param>
        /// <param name="absoluteExpiration">Expiration time in UTC to use when inserting the item into the physical cache.</param>
        /// <returns></returns>
        /// <remarks>
        /// This method atomically checks for the item and returns it. If the item is found, it is immediately returned.
        /// Otherwise, the method computes and stores the value and then returns it itself. This ensures that, even 
        /// across multiple threads, the value is only computed only once.
        /// </remarks>
        /// <exception cref="CacheServiceException">If the underlying <see cref="ObjectCache"/> is non-thread safe.</exception>
        T AddOrGetExisting<T>(string key, Func<T> valueFunc, DateTimeOffset absoluteExpiration);

        /// <summary>
        /// Removes a cache entry from the <see cref="ObjectCache"/> instance, if it exists.
        /// </summary>
        /// <param name="key">A unique identifier for the cache entry to remove.</param>
        /// <returns>The item that was removed from the cache. If the value in the key parameter does not match an existing cache entry, 
        /// the method returns a <c>null</c> object and does not remove any data.</returns>
        object Remove(string key);

        #endregion
    }

    /// <summary>
    /// Specifies an interface, which ensures consistency when accessing methods of the runtime
    /// <see cref="ObjectCache" />, hiding custom key generation logic and allowing for easier testing.
    /// </summary>
    public interface ICacheFacade<out TCacheStorage> : ICacheFacade where TCacheStorage : ObjectCache 
    {
        #region Properties

        /// <summary>
        /// Gets the underlying object cache instance.
        /// </summary>
        /// <value>
        /// The underlying cache instance.
        /// </value>
        TCacheStorage CacheStorage { get; }

        #endregion
    }
}
