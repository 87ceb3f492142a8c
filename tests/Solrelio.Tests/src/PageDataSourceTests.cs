/*
 * Runs the storefront, foundry-detail and curated-collections data sources against the server,
 * with the API-request cache taken from a SolrelioCacheRegistry in a per-test folder. Each source
 * is refreshed and its items compared with the seeded ids. The server's log, filtered to
 * fontFamilies GETs, shows which requests reached the server and which the cache answered. Dispose
 * stops the server and deletes the folder, including the cached answers.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Belvodex.Caching;
using Solrelio.API;
using Solrelio.API.Collections;
using Solrelio.Data.Collections;
using Solrelio.Data.Common.Models.Common;
using Solrelio.Data.Services;
using Solrelio.Services.Cache;
using Solrelio.UI.Pages.Discover;
using Solrelio.UI.Pages.Store;
using Xunit;

namespace Solrelio.Tests
{
    /// <summary>
    /// The list data sources of the store pages (their view models need WPF) against the stand-in
    /// server, with the program's "api-requests" cache.
    /// </summary>
    public class PageDataSourceTests : IDisposable
    {
        private readonly ApiServerFixture _server = new ApiServerFixture();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "solrelio-pages-" + Guid.NewGuid().ToString("N"));
        private readonly ApiClient _client;
        private readonly ICacheFacade _cache;

        public PageDataSourceTests()
        {
            Directory.CreateDirectory(_folder);
            _client = new ApiClient(_server.Url);
            // Cached answers are stored under the per-test folder, so no cached response carries
            // over from another test.
            _cache = new SolrelioCacheRegistry(_folder)[SolrelioCacheRegistry.API_REQUEST_CACHE];
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Only GET fontFamilies lines count, so the filter-node and encoding requests made during
        /// set-up do not disturb the counts.
        /// </summary>
        private string[] FontFamilyRequests => _server.Server.ReceivedRequests.Where(r => r.StartsWith("GET /api/v2/fontFamilies?")).ToArray();

        [Fact]
        public async Task StorefrontListsTheFamiliesOfItsFilterNodeAndAnswersTheSameRequestFromTheCache()
        {
            // The filter node comes from the local copy of /filterNodes, as the storefront's does.
            FilterNode bestsellers;
            using (var data = ApplicationDataService.CreateDataService(_client, Path.Combine(_folder, "Solrelio.db")))
            {
                // The suggestions refresh time is set a year ahead, as in StartDataService, so
                // initialisation does not sync suggestions.
                data.Options.SetDateTimeValue("SuggestionsCollection.refreshTime", DateTime.Now.AddYears(1));
                await data.InitializeAsync(CancellationToken.None);
                // The filter node is looked up by its slug path in the freshly filled filter
                // nodes.
                bestsellers = data.FindFilterNodeBySlugPath("promo.bestsellers");
            }

            var first = new StorefrontViewModel.StorefrontDataSource(_cache, _client.FontService) { ActiveFilterNode = bestsellers };
            await first.RefreshCollectionAsync();
            var again = new StorefrontViewModel.StorefrontDataSource(_cache, _client.FontService) { ActiveFilterNode = bestsellers };
            // A second source with the same node and cache sends the same request, which the cache
            // answers, so the server logs only one fontFamilies request.
            await again.RefreshCollectionAsync();

            Assert.Equal(new[] { "1001", "1004" }, first.Select(f => f.Id).OrderBy(id => id));
            Assert.Equal(first.Select(f => f.Id), again.Select(f => f.Id));
            Assert.Single(FontFamilyRequests);
        }

        [Fact]
        public async Task FoundryDetailPagesThroughTheFamiliesOfItsFoundry()
        {
            var source = new FoundryDetailViewModel.FoundryFontsBrowserDataSource(_cache, _client.FontService) { FoundryId = "604" };

            await source.RefreshCollectionAsync(CollectionRefreshModes.ReplaceExisting);
            // The first page returns 25 of the 26 families, so more are available.
            Assert.Equal((26, 25, true), (source.TotalCount, source.Count, source.IsMoreAvailable));

            // Append fetches the last family, giving ids 1006 through 1031 in order, and
            // IsMoreAvailable then turns false.
            await source.RefreshCollectionAsync(CollectionRefreshModes.Append);
            Assert.False(source.IsMoreAvailable);
            Assert.Equal(Enumerable.Range(1006, 26).Select(n => n.ToString()), source.Select(f => f.Id));
            // Both page requests carry the foundry filter.
            Assert.All(FontFamilyRequests, r => Assert.Contains("foundryID=604", r));
        }

        [Fact]
        public async Task CuratedCollectionsBrowserListsTheCuratedCollections()
        {
            var source = new CuratedCollectionsBrowserViewModel.CuratedCollectionsBrowserDataSource(_cache, _client.UserService);

            await source.RefreshCollectionAsync();

            Assert.Equal(new[] { "811", "812", "813" }, source.Select(c => c.Id).OrderBy(id => id));
            // Every collection the source lists is flagged as curated.
            Assert.All(source, c => Assert.True(c.IsCurated));
        }
    }
}
