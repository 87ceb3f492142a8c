using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using log4net;
using Polly;
using Polly.Timeout;
using Solrelio.API.Services;
using Solrelio.API.Services.AuthService;
using Solrelio.API.Exceptions;

namespace Solrelio.API
{
    /// <summary>
    /// Defines the methods and properties for an object instance for making API call.
    /// </summary>
    public interface IApiClient
    {
        /// <summary>
        /// Occurs when an API call failed.
        /// </summary>
        event EventHandler<ApiCallErrorEventArgs> OnApiCallError;

        /// <summary>
        /// Gets or sets the token provider for this API client.
        /// </summary>
        /// <value>
        /// The token provider.
        /// </value>
        IApiTokenProvider TokenProvider { get; set; }

        /// <summary>
        /// Each property exposes one group of API calls.
        /// </summary>
        ICommonService CommonService { get; }
        IAuthService AuthService { get; }
        IUserService UserService { get; }
        IFontService FontService { get; }
        
        /// <summary>
        /// Gets the host name of this API client.
        /// </summary>
        /// <value>
        /// The host name.
        /// </value>
        string ApiHostName { get; }

        /// <summary>
        /// Gets the version of this API client.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        string ApiVersion { get; }

        /// <summary>
        /// Gets the endpoint URL.
        /// </summary>
        /// <value>
        /// The endpoint URL.
        /// </value>
        string ApiEndpointUrl { get; }

        /// <summary>
        /// Performs the API call.
        /// </summary>
        /// <typeparam name="TResult">The type of returning object.</typeparam>
        /// <param name="apiCallFunc">The API call delegate.</param>
        /// <param name="internalConfigureAwait">if set to <c>true</c> [internal configuration wait].</param>
        /// <returns></returns>
        Task<TResult> PerformApiCall<TResult>(Func<Task<TResult>> apiCallFunc, bool internalConfigureAwait = false);
    }

    /// <summary>
    /// Defines the methods and properties for an object instance which is capable to provide a valid API access token.
    /// </summary>
    public interface IApiTokenProvider
    {
        /// <summary>
        /// Gets the access token asynchronously.
        /// </summary>
        /// <param name="isOptional">Determines whether the access token is optional.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        Task<string> GetAccessTokenAsync(bool isOptional, CancellationToken cancellationToken = default(CancellationToken));
    }
}
