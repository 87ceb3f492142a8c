namespace Belvodex.Caching
{
    using System.Security.Cryptography;

    /// <summary>
    /// Provides an abstraction to cache providers.
    /// </summary>
    /// <remarks>
    /// Enables creation of modular applications (e.g. plugins), which can use different cache
    /// stores (e.g. in-memory cache, out-of-process cache, distributed cache etc.
    /// </remarks>
    public interface ICacheProvider
    {
        // This interface is useful within scenarios, in which the type parameters of the to-be-returned 
        // cache facade are not immediately known. For example, they might be determined by
        // an application configuration file.

        #region Methods

        /// <summary>
        /// Obtains a cache facade instance from the provider.
        /// </summary>
        /// <param name="regionName">The logical name of the cache.</param>
        /// <param name="keyHashAlgorithm">The algoritm to use for hashing cache keys.</param>
        /// <param name="threadSafe">if set to <c>true</c> the returned cache facade is thread safe.</param>
        /// <returns>The facade instance.</returns>
        ICacheFacade GetCache(string regionName = null, HashAlgorithm keyHashAlgorithm = null, bool threadSafe = true);

        #endregion
    }
}
