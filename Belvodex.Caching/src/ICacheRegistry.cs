namespace Belvodex.Caching
{
    /// <summary>
    /// Specifies an interface for registering instances of <see cref="ICacheFacade"/>, for later retrieval.
    /// </summary>
    public interface ICacheRegistry
    {
        #region Properties

        /// <summary>
        /// Same as GetCache: throws rather than returning null for an unknown name.
        /// </summary>
        ICacheFacade this[string name] { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Registers a cache facade instance.
        /// </summary>
        /// <param name="cache">The cache facade instance.</param>
        /// <remarks>For <see cref="ICacheFacade"/> instances created without region name, the default cache name can be used.</remarks>
        void RegisterCache(ICacheFacade cache);

        /// <summary>
        /// Registers a cache facade instance under a specified name.
        /// </summary>
        /// <param name="name">The name to register the facade instance under.</param>
        /// <param name="cache">The cache facade instance</param>
        void RegisterCache(string name, ICacheFacade cache);

        /// <summary>
        /// Unregisters a cache facade instance.
        /// </summary>
        /// <param name="cache">The cache facade instance.</param>
        /// <returns>The cache facade instance.</returns>
        /// <remarks><see cref="ICacheFacade.RegionName"/> is assumed to be the name, under which the
        /// instance was registered. For <see cref="ICacheFacade"/> instances created without region name,
        /// the default cache name can be used.</remarks>
        ICacheFacade UnregisterCache(ICacheFacade cache);

        /// <summary>
        /// Unregisters a cache facade by name.
        /// </summary>
        /// <param name="name">The name to registered the facade instance under</param>
        /// <returns>The cache facade instance</returns>
        ICacheFacade UnregisterCache(string name);

        /// <summary>
        /// Retrieves a cache facade instance by name.
        /// </summary>
        /// <param name="name">The name to registered the desired facade instance under</param>
        /// <returns>The cache facade instance registered under <paramref name="name"/></returns>
        ICacheFacade GetCache(string name);

        #endregion
    }
}
