using System.Configuration;
using SimpleInjector;

namespace Solrelio.Support
{
    /// <summary>
    /// What a Solrelio program shares with its libraries: the DI container and the store's host.
    /// </summary>
    public class ApplicationContextBase
    {
        /// <summary>
        /// The host the code names; App.config's appSetting "ApiEndpointUrl" overrides it.
        /// </summary>
        private const string DEFAULT_API_ENDPOINT_URL = "https://api.typeshop.example";

        public ApplicationContextBase(Container container)
        {
            Container = container;
        }

        public Container Container { get; }

        /// <summary>
        /// The store's host without "/api/v2" (the API client appends it; page URLs append their paths).
        /// </summary>
        public string ApiEndpointUrl { get; } = ConfigurationManager.AppSettings["ApiEndpointUrl"] ?? DEFAULT_API_ENDPOINT_URL;
    }
}
