/*
 * Exercises the Refit-based ApiClient: sign-in, X-Token calls and API errors against the local
 * server, and, through a bare HttpListener, replies that server does not give, such as an error
 * code on a success status or no answer at all. The token provider returns whatever token the test
 * last set, null until SignInAsync stores one. A collection that loads one item per page checks
 * paging from the total-count header and what happens when a refresh is cancelled after its page
 * has arrived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using Solrelio.API;
using Solrelio.API.Collections;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Users;
using Solrelio.API.Common.Support;
using Solrelio.API.Exceptions;
using Solrelio.API.Services.AuthService;
using Solrelio.API.Services.UserService;
using Solrelio.API.Support;
using Xunit;

namespace Solrelio.Tests
{
    public class ApiClientTests : IDisposable
    {
        private sealed class TokenProvider : IApiTokenProvider
        {
            /// <summary>
            /// Returned for every call whatever isOptional asks; null means the call has no token.
            /// </summary>
            public string Token;
            public Task<string> GetAccessTokenAsync(bool isOptional, CancellationToken cancellationToken = default(CancellationToken)) => Task.FromResult(Token);
        }

        private sealed class PagedUserCollections : AbstractApiBoundObservableCollection<UserCollectionDataObject, UserCollectionDataObject>
        {
            public bool CancelWhenThePageArrives;

            /// <summary>
            /// Page size 1, so the two seeded type 0 collections take two pages; with autoRefresh
            /// off, loads happen only when the test asks.
            /// </summary>
            public PagedUserCollections() : base(maxQueryItems: 1, autoRefresh: false)
            {
            }

            protected override async Task<IListResponse<UserCollectionDataObject>> LoadItemsFromApiAsync(CancellationToken cancellationToken, CollectionRefreshModes refreshMode, int offset, int limit, string sortingKey, string searchText)
            {
                // Goes through the static ApiClient.Current, not the test's _client field.
                var page = await ApiClient.ApiCall(() => ApiClient.Current.UserService.ListUserCollections(count: limit, offset: offset, type: "0"));
                if (CancelWhenThePageArrives)
                {
                    // Cancels the refresh while the fetched page is still in hand; the test then
                    // expects IsCancelled, and the next append has to fetch that page again.
                    CancelRefreshCollection();
                }
                return page;
            }

            protected override UserCollectionDataObject ConvertDataObjectToCollectionItem(UserCollectionDataObject dataObject) => dataObject;
        }

        private readonly ApiServerFixture _server = new ApiServerFixture();
        private readonly TokenProvider _tokens = new TokenProvider();
        private readonly ApiClient _client;

        public ApiClientTests()
        {
            _client = new ApiClient(_server.Url) { TokenProvider = _tokens };
        }

        public void Dispose() => _server.Dispose();

        private async Task SignInAsync()
        {
            var response = await _client.AuthService.Login(new LoginRequest(ApiServerFixture.Email, ApiServerFixture.Password));
            _tokens.Token = response.OAuthToken.AccessToken;
        }

        [Fact]
        public async Task PasswordSignInGivesATokenThatXTokenCallsCarry()
        {
            var response = await _client.AuthService.Login(new LoginRequest(ApiServerFixture.Email, ApiServerFixture.Password));
            Assert.Equal(ApiServerFixture.Email, response.OAuthToken.User.Email);
            Assert.NotNull(response.OAuthToken.RefreshToken);

            _tokens.Token = response.OAuthToken.AccessToken;
            var collections = await ApiClient.ApiCall(() => _client.UserService.ListUserCollections(type: "0"));

            // Only type 0 collections are asked for; both seeded ones come back, in this order.
            Assert.Equal(new[] { "Favourites", "Book projects" }, collections.Items.Select(c => c.Title));
        }

        [Fact]
        public async Task WrongPasswordComesBackAsTheApiError()
        {
            // ApiCall lets the ApiException through, and its body parses to the server's
            // incorrect-password error.
            var error = await Assert.ThrowsAsync<ApiException>(() => ApiClient.ApiCall(() => _client.AuthService.Login(new LoginRequest(ApiServerFixture.Email, "wrong"))));

            Assert.Equal(ApiCallErrors.UserIncorrectPassword, error.GetContentAsError().Error);
        }

        [Fact]
        public async Task XTokenCallWithoutATokenFailsBeforeAnyRequest()
        {
            // With no access token the call fails inside the client, and the server's log shows no
            // userCollections request went out.
            await Assert.ThrowsAsync<ApiAccessTokenException>(() => _client.UserService.ListUserCollections());

            Assert.DoesNotContain(_server.Server.ReceivedRequests, r => r.Contains("/userCollections"));
        }

        [Fact]
        public async Task ErrorCodeOnASuccessReplyBecomesAnApiError()
        {
            var prefix = ApiServerFixture.FreeLocalPrefix();

            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                // Answers the first request with the default 200 status, the error JSON and an
                // X-Error-Code header.
                var answer = listener.GetContextAsync().ContinueWith(t =>
                {
                    var body = System.Text.Encoding.UTF8.GetBytes("{\"error\":{\"code\":1007,\"message\":\"Bad token\"}}");
                    t.Result.Response.AddHeader("X-Error-Code", "1007");
                    t.Result.Response.OutputStream.Write(body, 0, body.Length);
                    t.Result.Response.Close();
                });

                var client = new ApiClient(prefix.TrimEnd('/'));
                var error = await Assert.ThrowsAsync<ApiException>(() => client.CommonService.ListEncodings());
                await answer;

                // Although the listener sent 200, the client turns the error code into an
                // ApiException with status BadRequest and error BadToken.
                Assert.Equal(HttpStatusCode.BadRequest, error.StatusCode);
                Assert.Equal(ApiCallErrors.BadToken, error.GetContentAsError().Error);
            }
        }

        [Fact]
        public async Task CancellingACallAbortsItsAttemptInFlight()
        {
            var prefix = ApiServerFixture.FreeLocalPrefix();

            // The server takes the request and never answers it.
            using (var listener = new HttpListener())
            using (var cancellation = new CancellationTokenSource(200))
            {
                listener.Prefixes.Add(prefix);
                listener.Start();

                var call = new ApiClient(prefix.TrimEnd('/')).CommonService.ListEncodings(cancellationToken: cancellation.Token);

                // The call must end well before 10 s, so cancellation aborts the request instead
                // of waiting for a reply that never comes; awaiting it then throws
                // OperationCanceledException or a subtype.
                Assert.Same(call, await Task.WhenAny(call, Task.Delay(10000)));
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => call);
            }
        }

        [Fact]
        public async Task TotalCountHeaderDrivesPaging()
        {
            await SignInAsync();
            var collections = new PagedUserCollections();

            await collections.RefreshCollectionAsync(CollectionRefreshModes.PopulateOnce);
            // After a first page of one item TotalCount is 2, taken from the header, and more is
            // available since 1 < 2.
            Assert.Equal(2, collections.TotalCount);
            Assert.True(collections.IsMoreAvailable);

            await collections.RefreshCollectionAsync(CollectionRefreshModes.Append);
            Assert.Equal(new[] { "801", "802" }, collections.Select(c => c.Id));
            // The append brings the second collection, after which the loaded count equals the
            // total.
            Assert.False(collections.IsMoreAvailable);
        }

        [Fact]
        public async Task APageCancelledOnArrivalIsLoadedByTheNextAppend()
        {
            await SignInAsync();
            var collections = new PagedUserCollections();
            await collections.RefreshCollectionAsync(CollectionRefreshModes.PopulateOnce);

            collections.CancelWhenThePageArrives = true;
            await collections.RefreshCollectionAsync(CollectionRefreshModes.Append);
            Assert.True(collections.IsCancelled);

            collections.CancelWhenThePageArrives = false;
            // This append must load the page the cancelled one dropped, ending with each
            // collection once.
            await collections.RefreshCollectionAsync(CollectionRefreshModes.Append);
            Assert.Equal(new[] { "801", "802" }, collections.Select(c => c.Id));
        }
    }
}
