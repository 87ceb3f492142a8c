/*
 * Builds Refit clients for four service interfaces, each over its own HttpClient. Each client's
 * handler swaps a marker Authorization header for an X-Token from TokenProvider, retries timed-out
 * attempts, maps transport failures to the API's own exceptions, and turns 2xx responses carrying
 * X-Error-Code into 400. Callers route service calls through PerformApiCall, or through the static
 * ApiCall on the last constructed instance. A failure there raises OnApiCallError, where a
 * subscriber can replace the exception or mark it handled to get a default result. The handler
 * reaches back to its ApiClient for the token provider and the shared request counter.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Solrelio.API.Support;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Polly;
using Refit;
using Solrelio.API.Services;
using Solrelio.API.Exceptions;

namespace Solrelio.API
{
    public class ApiClient : IApiClient
    {
        /// <summary>
        /// Identifying headers sent on every request through each HttpClient's default headers;
        /// their values come from ApiClientHelper.
        /// </summary>
        private const string USER_AGENT_HEADER     = "User-Agent";
        private const string X_APP_HEADER          = "X-App";
        private const string X_APP_BUILD_HEADER    = "X-App-Build";
        private const string X_APP_MAC_ADDRESS_HEADER = "X-App-Mac-Address";
        /// <summary>
        /// Whole-call timeout of 155 s, set as HttpClient.Timeout. It spans the handler's token
        /// fetch and all retries, so after three 50 s attempts the fourth has at most about 5 s
        /// left.
        /// </summary>
        private const int    HTTP_REQUEST_TIMEOUT_MILLIS = 155000;

        /// <summary>
        /// Each attempt is cut off after 50 s, and the policy allows 3 retries, so a request gets
        /// at most 4 attempts.
        /// </summary>
        private const int HTTP_REQUEST_RETRY_TIMEOUT_MILLIS = 50000;
        private const int HTTP_REQUEST_RETRY_COUNT          = 3;

        private int _uniqueRequestNumber = 0;

        /// <summary>
        /// Post-increment returns the current value and then advances, so the first request is
        /// logged as #0 and the next as #1.
        /// </summary>
        private int UniqueRequestNumber => _uniqueRequestNumber++;

        private static readonly ILog Log = LogManager.GetLogger(typeof(ApiClient));
        /// <summary>
        /// Created once and shared by all four Refit services of every ApiClient instance; JSON
        /// goes through PostProcessingContentSerializer with a camelCase contract resolver.
        /// </summary>
        private static readonly RefitSettings SharedRefitSettings = new RefitSettings
        {
            ContentSerializer = new PostProcessingContentSerializer(new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            }),
            // The handler's own exceptions (ApiAccessTokenException, ApiConnectionException,
            // ApiClientException) reach the callers as thrown, not wrapped by Refit.
            TransportExceptionFactory = (request, exception, cancellationToken) => exception
        };

        /// <summary>
        /// Set at the end of each constructor, so it refers to the most recently constructed
        /// client.
        /// </summary>
        public static IApiClient Current { get; private set; }

        /// <summary>
        /// The handler reads this only for requests whose Authorization scheme marks them as
        /// needing a token.
        /// </summary>
        public IApiTokenProvider TokenProvider { get; set; }

        /// <summary>
        /// Raised once per failed PerformApiCall. All subscribers share one event-args object, so a
        /// later handler sees an earlier one's Handled flag and replacement exception.
        /// </summary>
        public event EventHandler<ApiCallErrorEventArgs> OnApiCallError;

        public ICommonService CommonService { get; }

        public IAuthService AuthService { get; }
        public IUserService UserService { get; }
        public IFontService FontService { get; }

        public string ApiHostName { get; }

        public string ApiVersion { get; }

        /// <summary>
        /// Plain concatenation that adds no slash, so the host name is expected without a trailing
        /// slash and the version with a leading one, as in the default /api/v2.
        /// </summary>
        public string ApiEndpointUrl => (ApiHostName + ApiVersion);

        public ApiClient(string apiHostName, string apiVersion = "/api/v2")
        {
            ApiHostName = apiHostName;
            ApiVersion  = apiVersion;

            Log.DebugFormat("Initializing ApiClient with endpoint URL={0}", ApiEndpointUrl);

            // Each service gets its own HttpClient and handler, all aimed at the same endpoint.
            CommonService = CreateRestServiceFor<ICommonService>(ApiEndpointUrl);
            AuthService = CreateRestServiceFor<IAuthService>(ApiEndpointUrl);
            UserService = CreateRestServiceFor<IUserService>(ApiEndpointUrl);
            FontService = CreateRestServiceFor<IFontService>(ApiEndpointUrl);

            // Assigned last, so a constructor that throws earlier leaves Current unchanged.
            Current = this;
        }

        /// <summary>
        /// Static shortcut forwarding to Current; it throws NullReferenceException if no ApiClient
        /// has been constructed yet.
        /// </summary>
        public static Task<TResult> ApiCall<TResult>(Func<Task<TResult>> apiCallFunc, bool internalConfigureAwait = false) => Current.PerformApiCall(apiCallFunc, internalConfigureAwait);

        /// <summary>
        /// internalConfigureAwait goes to ConfigureAwait. With false (the default), the
        /// continuation after the call does not return to the caller's synchronization context.
        /// </summary>
        public async Task<TResult> PerformApiCall<TResult>(Func<Task<TResult>> apiCallFunc, bool internalConfigureAwait = false)
        {
            if (apiCallFunc == null)
            {
                throw new ArgumentNullException(nameof(apiCallFunc));
            }

            try
            {
                return await apiCallFunc().ConfigureAwait(internalConfigureAwait);
            }
            catch (Exception e)
            {
                // Null means a subscriber set Handled, and the caller then gets default(TResult),
                // such as null for reference types. Otherwise this is the original or a
                // subscriber-replaced exception.
                var exception = InvokeApiExceptionThrown(e);

                // no handler - rethrow
                if (exception != null)
                {
                    throw exception;
                }

                // handled - fake the result
                return await Task.FromResult<TResult>(default(TResult));
            }
        }

        /// <summary>
        /// A null endpoint throws ArgumentNullException, and new Uri rejects a relative one. Each
        /// client gets its own handler bound to this ApiClient, the 155 s timeout and the four
        /// identifying headers.
        /// </summary>
        private HttpClient CreateHttpClient(string apiEndpointUrl)
        {
            apiEndpointUrl = apiEndpointUrl ?? throw new ArgumentNullException(nameof(apiEndpointUrl));
            return new HttpClient(new SolrelioApiHttpClientHandler(this))
            {
                BaseAddress = new Uri(apiEndpointUrl),
                Timeout     = new TimeSpan(0, 0, 0, 0, HTTP_REQUEST_TIMEOUT_MILLIS),
                DefaultRequestHeaders =
                {
                    { USER_AGENT_HEADER,        ApiClientHelper.UserAgent                       },
                    { X_APP_HEADER,             ApiClientHelper.ApplicationIdentifier           },
                    { X_APP_BUILD_HEADER,       ApiClientHelper.AssemblyBuildNumber.ToString()  },
                    { X_APP_MAC_ADDRESS_HEADER, ApiClientHelper.CurrentMacAddress               }
                }
            };
        }

        /// <summary>
        /// Refit generates the implementation of T over a fresh HttpClient using the shared
        /// settings.
        /// </summary>
        private T CreateRestServiceFor<T>(string apiEndpointUrl) => RestService.For<T>(CreateHttpClient(apiEndpointUrl), SharedRefitSettings);

        /// <summary>
        /// With no subscribers, Handled stays false, so the exception comes back unchanged and
        /// PerformApiCall throws it.
        /// </summary>
        private Exception InvokeApiExceptionThrown(Exception exception)
        {
            var eventArgs = new ApiCallErrorEventArgs(exception);

            OnApiCallError?.Invoke(this, eventArgs);

            return eventArgs.Handled ? null : eventArgs.Exception;
        }

        /// <summary>
        /// Per-client pipeline: inject the token, send with retries, map exceptions, rewrite the
        /// error header, then hand the response to the serializer.
        /// </summary>
        private class SolrelioApiHttpClientHandler : HttpClientHandler
        {
            private const string X_ERROR_CODE_HEADER = "X-Error-Code";

            /// <summary>
            /// Static, so every handler shares it. Only OperationCanceledException is retried; an
            /// HttpRequestException goes straight to the catch below.
            /// </summary>
            private static readonly Policy<HttpResponseMessage> RequestRetryPolicy = Policy<HttpResponseMessage>.Handle<OperationCanceledException>().RetryAsync(HTTP_REQUEST_RETRY_COUNT);

            private readonly IApiClient _apiClient;

            public SolrelioApiHttpClientHandler(IApiClient apiClient)
            {
                _apiClient = apiClient;
            }

            protected override async Task<HttpResponseMessage> SendAsync( HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // The value is -1 only when the handler was built with some other IApiClient;
                // ApiClient always passes itself.
                var requestNumber = (_apiClient as ApiClient)?.UniqueRequestNumber ?? -1;

                // Retrieve access token if required
                await EnsureAccessTokenIfRequiredAsync(request, cancellationToken).ConfigureAwait(false);

                HttpResponseMessage response;
                // An OperationCanceledException still thrown after the last retry is not caught
                // here and reaches the caller as is.
                try
                {
                    // Perform API call itself
                    response = await RequestRetryPolicy.ExecuteAsync(async requestToken =>
                    {
                        requestToken.ThrowIfCancellationRequested();
                        // Logged on every attempt, so a retried request appears several times
                        // under the same number.
                        Log.InfoFormat("[#{0}] Performing API call: {1} {2}", requestNumber, request.Method, request.RequestUri);
                        // The dump is taken after the token step, so the X-Token value is already
                        // present and gets masked.
                        Log.DebugFormat("[#{0}] - request dump: {1}", requestNumber, GetSafeRequestDump(request));
                        // Linked to the outer token (the caller's, with the client timeout), so
                        // either one aborts the attempt. A 50 s timeout throws
                        // OperationCanceledException, which triggers a retry.
                        using (var perRequestCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(requestToken))
                        {
                            perRequestCancellationTokenSource.CancelAfter(HTTP_REQUEST_RETRY_TIMEOUT_MILLIS);
                            return await base.SendAsync(request, perRequestCancellationTokenSource.Token).ConfigureAwait(false);
                        }
                    },
                    cancellationToken).ConfigureAwait(false);

                    // A response arrives here whatever its HTTP status; error statuses are not
                    // exceptions at this point and are left to Refit.
                    Log.InfoFormat("[#{0}] Response: {1} {2}", requestNumber, response.StatusCode, response.ReasonPhrase);
                    Log.DebugFormat("[#{0}] - response dump: {1}", requestNumber, response);
                }
                catch (HttpRequestException e)
                {
                    // A WebException inside is reported as a connection error with that
                    // WebException as its cause. Any other request failure keeps the
                    // HttpRequestException as its cause.
                    if (e.InnerException is System.Net.WebException)
                    {
                        throw new ApiConnectionException("API Connection error.", e.InnerException);
                    }

                    throw new ApiClientException("Unable to perform API request.", e);
                }

                // A success status carrying X-Error-Code becomes 400, so Refit treats the response
                // as a failure and raises ApiException, whose body ApiCallErrorEventArgs.ApiError
                // can parse. Error statuses keep their own code.
                if (response.Headers.Contains(X_ERROR_CODE_HEADER) && response.IsSuccessStatusCode)
                {
                    response.StatusCode   = System.Net.HttpStatusCode.BadRequest;
                    response.ReasonPhrase = "Bad Request";
                    Log.Info($"Response message contained \'{X_ERROR_CODE_HEADER}\', rewritten StatusCode to 400 Bad Request");
                }

                // Every returned response, rewritten or not, is registered with the serializer
                // before Refit reads it.
                PostProcessingContentSerializer.RememberResponse(response);
                return response;
            }

            /// <summary>
            /// Masks the access token in the logged dump; without an X-Token header the dump is
            /// returned unchanged.
            /// </summary>
            private static string GetSafeRequestDump(HttpRequestMessage request)
            {
                var dump = request.ToString();
                var accessToken = request.Headers.GetValue("X-Token");
                return string.IsNullOrEmpty(accessToken) ? dump : dump.Replace(accessToken, "***");
            }

            /// <summary>
            /// Requests without an Authorization header pass untouched. The scheme is only a
            /// marker: X-Token requires a token, X-Token-Optional accepts its absence, and any
            /// other scheme throws ArgumentException.
            /// </summary>
            private async Task EnsureAccessTokenIfRequiredAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var authHeaderValue = request.Headers.Authorization;
                if (authHeaderValue != null)
                {
                    try
                    {
                        var isOptional = false;
                        switch (authHeaderValue.Scheme)
                        {
                            // "Optional" means the method will work without token if provider is not set or returns null.
                            case "X-Token-Optional":
                                isOptional = true;
                                break;
                            case "X-Token":
                                break;
                            default:
                                throw new ArgumentException("Invalid AuthScheme for API request: " + authHeaderValue.Scheme);
                        }

                        // The marker header is not sent; the token travels in X-Token instead.
                        request.Headers.Remove("Authorization");
                        // NB: Get new Access Token always and outside of lock, because we don't know if it really expired or not.
                        // Worst case is a little bit reduced performance, without any negative effect to correctness.

                        var tokenTask = _apiClient.TokenProvider?.GetAccessTokenAsync(isOptional, cancellationToken);
                        // A null task means TokenProvider is not set.
                        if (tokenTask == null)
                        {
                            throw new ArgumentException("TokenProvider must be set for ApiClient when calling secured method.");
                        }
                        var accessToken = await tokenTask.ConfigureAwait(false);
                        // The provider receives isOptional and may return null; when it returns a
                        // token, the request proceeds carrying it.
                        if (accessToken != null)
                        {
                            request.Headers.Add("X-Token", accessToken);
                            return;
                        }
                        // With the optional scheme and a null token, the request goes out with no
                        // token header at all.
                        if (!isOptional)
                        {
                            throw new ApiAccessTokenException("Access Token required to perform this operation.");
                        }
                    }
                    catch (ApiException e)
                    {
                        // Logged only when the failure is an ApiException, then rethrown
                        // unchanged.
                        Log.ErrorFormat("Unable to obtain AuthToken: {0}", e);
                        throw;
                    }
                }
            }
        }
    }
}
