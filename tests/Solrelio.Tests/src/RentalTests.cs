/*
 * Signs in through AgentAuthSession before each test and then builds a RentalService on that
 * session and the client's font and user services. Most tests list the user's umbrella items
 * through the API and pass them to Apply. Apply converts each data object and feeds it through
 * AddOrUpdate between BeginUpdate and EndUpdate on the service's own collection; the tests then
 * check the per-kind views, counts and lookups. The other tests call RentalService directly for
 * the payment error, meta info and download, or sign out and check that the collection is emptied.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Refit;
using SimpleInjector;
using Solrelio.API;
using Solrelio.API.Common.DataObjects.Fonts;
using Solrelio.API.Common.DataObjects.Users;
using Solrelio.API.Common.Support;
using Solrelio.API.Services.FontService;
using Solrelio.API.Services.UserService;
using Solrelio.API.Support;
using Solrelio.Auth;
using Solrelio.Data.Common.Models.User;
using Solrelio.Data.Services;
using Solrelio.Rentals;
using Solrelio.Rentals.Collections;
using Xunit;

namespace Solrelio.Tests
{
    /// <summary>
    /// RentalService signed in through AgentAuthSession against the stand-in server. Every path that
    /// ends in RentalService's Dispatcher.Invoke(Action) (missing from Mono's WindowsBase) is tested
    /// beneath it: the API call RentalService makes, its result applied to the service's own
    /// UserUmbrellaItemsCollection as UpdateUmbrellaItemsCollectionWithDataObjects does.
    /// </summary>
    public class RentalTests : IAsyncLifetime
    {
        private readonly ApiServerFixture _server = new ApiServerFixture();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "RentalTests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// These are assigned in InitializeAsync, which xUnit awaits before each test through
        /// IAsyncLifetime.
        /// </summary>
        private ApiClient _client;
        private AgentAuthSession _authSession;
        private RentalService _rentalService;

        private UserUmbrellaItemsCollection Items => _rentalService.UmbrellaItemsCollection;

        public async Task InitializeAsync()
        {
            Directory.CreateDirectory(_folder);
            _client = new ApiClient(_server.Url);
            // The session's data service uses its own agent.db in the test folder.
            _authSession = new AgentAuthSession(_client, ApplicationDataService.CreateDataService(_client, Path.Combine(_folder, "agent.db")));
            // Sign-in must succeed before RentalService is built, because the service is created
            // against a session that is already signed in.
            Assert.True((await _authSession.LoginAsync(ApiServerFixture.Email, ApiServerFixture.Password)).Success);
            // Made after the sign-in: its Login handler would sync through the Dispatcher.
            _rentalService = new RentalService(new Container(), _authSession, _client.FontService, _client.UserService, null, null, null);
        }

        public Task DisposeAsync()
        {
            _server.Dispose();
            Directory.Delete(_folder, true);
            return Task.CompletedTask;
        }

        private Task<ListUserUmbrellaItemsResponse> ListAsync() =>
            ApiClient.ApiCall(() => _client.UserService.ListUserUmbrellaItems(output: "full"));

        private void Apply(IEnumerable<UserUmbrellaItemDataObject> dataObjects)
        {
            Items.BeginUpdate();
            foreach (var dataObject in dataObjects)
            {
                // Each data object becomes a UserUmbrellaItem. An item that is already present is
                // updated, and that update can take it out of the collection, as the trial-delete
                // test shows.
                Items.AddOrUpdate(UserUmbrellaItem.CreateFromDataObject(dataObject));
            }
            Items.EndUpdate();
        }

        private static string[] Ids(IEnumerable<UserUmbrellaItem> items) => items.Select(i => i.Id).ToArray();

        [Fact]
        public async Task CollectionSortsTheUsersItemsByKindAndTheServiceFindsThem()
        {
            Apply((await ListAsync()).UserUmbrellaItems);

            // Each of the four seeded items lands in exactly one kind view.
            Assert.Equal(new[] { "2001" }, Ids(Items.RentalUmbrellaItems));
            Assert.Equal(new[] { "2002" }, Ids(Items.FreeTrialUmbrellaItems));
            Assert.Equal(new[] { "2003" }, Ids(Items.SharedUmbrellaItems));
            Assert.Equal(new[] { "2004" }, Ids(Items.WebFontUmbrellaItems));
            Assert.Equal(1, Items.ActiveFreeTrialUmbrellaItemsCount);
            // A lookup by family and style id finds the free trial, while one by family alone
            // finds the rental.
            Assert.Equal("2002", (await _rentalService.GetUmbrellaItemAsync("1002", "10022")).Id);
            Assert.Equal("2001", (await _rentalService.GetUmbrellaItemAsync("1001")).Id);
        }

        [Fact]
        public async Task SignOutDropsThePreviousUsersItems()
        {
            Apply((await ListAsync()).UserUmbrellaItems);

            // Logout alone must empty the collection; no new data is applied after it.
            _authSession.Logout();

            Assert.Empty(Items.RentalUmbrellaItems);
            Assert.Empty(Items.FreeTrialUmbrellaItems);
            Assert.Equal(0, Items.ActiveRentalUmbrellaItemsCount);
            // After sign-out, the lookup returns null instead of throwing.
            Assert.Null(await _rentalService.GetUmbrellaItemAsync("1001"));
        }

        [Fact]
        public async Task AnItemWhoseTrialIsDeletedLeavesTheCollectionAndTheFreeTrials()
        {
            Apply((await ListAsync()).UserUmbrellaItems);

            // The server's answer to the trial delete that DeleteTrialSubscriptionAsync sends, fed
            // through the collection's AddOrUpdate as the service does.
            var request = SubscriptionRequest.CreateDeleteTrialSubscriptionRequest("1002", "10022");
            // The server's updated object for item 2002 goes through Apply, and afterwards the
            // item is gone from every view and from the lookup.
            Apply(new[] { (await ApiClient.ApiCall(() => _client.UserService.UpdateTrialSubscription("2002", request))).UserUmbrellaItem });

            Assert.Empty(Items.FreeTrialUmbrellaItems);
            Assert.Equal(0, Items.ActiveFreeTrialUmbrellaItemsCount);
            Assert.Equal(new[] { "2001", "2003", "2004" }, Ids(Items));
            Assert.Null(Items.GetUmbrellaItem("1002", "10022"));
        }

        [Fact]
        public async Task RentingUnpaidEndsInThePaymentErrorAndSucceedsOncePaid()
        {
            // The dialog's default action for a rental; it shows an ApiException as the server's error.
            var error = await Assert.ThrowsAsync<ApiException>(() => _rentalService.PerformRentalActionAsync("1003", null, false, true, null));
            // The error body is read from the ApiException and must name the missing payment card.
            Assert.Equal(ApiCallErrors.PaymentCardInfoMissing, error.GetContentAsError().Error);

            _server.Server.MarkAccountPaid();
            // The request is built with the same arguments as the rental call that failed above.
            var request = SubscriptionRequest.CreateRentalRequest("1003", null, false, true, null);
            Apply((await ApiClient.ApiCall(() => _client.UserService.PerformSubscription(request))).UserUmbrellaItems);

            // After payment, the family's item is present among the rentals with an active
            // subscription.
            Assert.True(Items.RentalUmbrellaItems.Single(i => i.FontFamily.Id == "1003").RentalSubscription.IsActive);
        }

        [Fact]
        public async Task MetaInfoComesBackForTheIntentsAsked()
        {
            var request = new ListMetaInfoRequest();
            request.AddRequestItem(MetaInfoIntent.ModalRental, "1002", "10021");
            request.AddRequestItem(MetaInfoIntent.ModalTrial, "1002", "10021");
            request.AddRequestItem(MetaInfoIntent.OverviewRental, "1001");

            var metaInfo = await _rentalService.ListMetaInfoForRequestAsync(request);

            // For 10021, only the two intents asked for it come back; they are sorted so they can
            // be compared.
            Assert.Equal(new[] { MetaInfoIntent.ModalRental, MetaInfoIntent.ModalTrial }, metaInfo.GetMetaInfo("1002", "10021").Keys.OrderBy(i => i).ToArray());
            Assert.True(metaInfo.GetMetaInfo("1002", "10021")[MetaInfoIntent.ModalTrial].IsActionEnabled);
            // The overview intent for the family alone carries its own action title.
            Assert.Equal("Download", metaInfo.GetMetaInfo("1001")[MetaInfoIntent.OverviewRental].ActionTitle);
        }

        [Fact]
        public async Task DownloadWritesTheFontZip()
        {
            var file = Path.Combine(_folder, "10011.zip");

            Assert.True(await _rentalService.PerformDownloadActionAsync("1001", "10011", file));
            // Only the first two bytes of the written file are checked, not the whole archive.
            Assert.Equal(new byte[] { 0x50, 0x4B }, File.ReadAllBytes(file).Take(2));
        }
    }
}
