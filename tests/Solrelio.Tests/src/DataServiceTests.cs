/*
 * Each test gets its own server and temporary folder and creates the data service on a database
 * file there. It then initialises the service against the server and inspects the collections, the
 * stored options and the server's request log. Several tests open the service twice on the same
 * file to see what a second start reads from the database, how an older database.version is
 * migrated or refused, and which requests that start sends. Dispose stops the server and deletes
 * the folder together with the database.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Belvodex.Commons.Exceptions;
using Solrelio.API;
using Solrelio.API.Exceptions;
using Solrelio.Data.Collections;
using Solrelio.Data.Common.Models.Common;
using Solrelio.Data.Services;
using Xunit;

namespace Solrelio.Tests
{
    /// <summary>
    /// ApplicationDataService on a database file, filled from the stand-in API server.
    /// </summary>
    public class DataServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so no test shares this server,
        /// folder or request log with another.
        /// </summary>
        private readonly ApiServerFixture _server = new ApiServerFixture();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "solrelio-data-" + Guid.NewGuid().ToString("N"));
        private readonly ApiClient _apiClient;

        public DataServiceTests()
        {
            Directory.CreateDirectory(_folder);
            _apiClient = new ApiClient(_server.Url);
        }

        private string DbFilePath => Path.Combine(_folder, "Solrelio.db");

        /// <summary>
        /// Under Mono no /suggestions answer can be stored: a "foundries" list, even an empty one,
        /// makes Newtonsoft load TypeFoundryDataObject (WPF Color: Mono crashes), and without it
        /// the sync throws NullReferenceException. A refresh time ahead keeps suggestions not due.
        /// </summary>
        private ApplicationDataService StartDataService()
        {
            var data = ApplicationDataService.CreateDataService(_apiClient, DbFilePath);
            // The value is set only when absent, so a second start on the same file keeps the time
            // that the first start stored.
            if (!data.Options.HasValue("SuggestionsCollection.refreshTime"))
            {
                data.Options.SetDateTimeValue("SuggestionsCollection.refreshTime", DateTime.Now.AddYears(1));
            }
            return data;
        }

        /// <summary>
        /// Given the request count taken before a step, returns only the request lines logged after
        /// it: with 5 logged before and 6 now, it returns the sixth.
        /// </summary>
        private string[] RequestsSince(int count) => _server.Server.ReceivedRequests.Skip(count).ToArray();

        public void Dispose()
        {
            // The server is disposed before the folder is deleted.
            _server.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task FirstStartFillsCollectionsFromTheApiAndStoresTheirTimestamps()
        {
            using (var data = StartDataService())
            {
                await data.InitializeAsync(CancellationToken.None);

                Assert.Equal(new[] { "401", "402" }, data.Encodings.Encodings.Keys.OrderBy(k => k));
                // Assert.Same shows that the language resolves to the very encoding instance held
                // in the collection, not to a separate copy.
                Assert.Same(data.Encodings["401"], data.Encodings.Languages["401-411"].Encoding);
                var serif = data.FindFilterNodeBySlugPath(FilterNodeSlugs.CATEGORY_SERIF);
                // The tuple compares the node's ApiId, Type and Level in a single assert.
                Assert.Equal(("serif", FilterNodeTypes.FilteringNode, 0), (serif.ApiId, serif.Type, serif.Level));
                Assert.Equal(3, data.Options.GetIntValue("database.version"));
                Assert.Equal(data.Encodings.LastTimestamp, data.Options.GetLongValue("EncodingsCollection.lastTimestamp"));
                // After a fill, the filter nodes are not due for a refresh until more than six
                // days ahead.
                Assert.True(data.Options.GetDateTimeValue("FilterNodesCollection.refreshTime") > DateTime.Now.AddDays(6));
                // The suggestions refresh time, set a year ahead in StartDataService, kept the
                // suggestions sync from sending any request.
                Assert.DoesNotContain(_server.Server.ReceivedRequests, r => r.Contains("/suggestions"));
            }
        }

        [Fact]
        public async Task SecondStartLoadsFromTheDatabaseAndAsksOnlyForChanges()
        {
            string[] firstNodes;
            long? timestamp;
            using (var data = StartDataService())
            {
                await data.InitializeAsync(CancellationToken.None);
                firstNodes = data.FilterNodes.FilterNodes.Keys.ToArray();
                timestamp = data.Encodings.LastTimestamp;
            }
            // The count after the first start, so RequestsSince(before) holds only the requests of
            // the second start.
            var before = _server.Server.ReceivedRequests.Length;

            using (var data = StartDataService())
            {
                await data.InitializeAsync(CancellationToken.None);

                // The seed changed before the first start, so the delta is empty: the data is the database's.
                Assert.Collection(RequestsSince(before), r => Assert.Matches($@"^GET /api/v2/encodings\?.*timestamp={timestamp}", r));
                Assert.Equal(new[] { "401", "402" }, data.Encodings.Encodings.Keys.OrderBy(k => k));
                Assert.Equal("414", data.Encodings.Languages["402-414"].LanguageId);
                // The same keys in the same order, with no /filterNodes request sent, show the
                // nodes were read back from the database.
                Assert.Equal(firstNodes, data.FilterNodes.FilterNodes.Keys);
            }
        }

        [Fact]
        public async Task OlderDatabaseIsMigratedAndOneTooOldIsDeleted()
        {
            using (var data = StartDataService())
            {
                await data.InitializeAsync(CancellationToken.None);
                // A version 2 database has no LanguageId column.
                using (var command = data.Connection.CreateCommand())
                {
                    // Dropping the column makes the file match the older schema; with the version
                    // set to 2, the next CreateDataService has to migrate it.
                    command.CommandText = "ALTER TABLE Languages DROP COLUMN LanguageId";
                    command.ExecuteNonQuery();
                }
                data.Options.SetIntValue("database.version", 2);
            }
            var before = _server.Server.ReceivedRequests.Length;

            using (var data = StartDataService())
            {
                // Migration happens inside CreateDataService, so the version is already 3 before
                // InitializeAsync runs.
                Assert.Equal(3, data.Options.GetIntValue("database.version"));
                await data.InitializeAsync(CancellationToken.None);
                // The negative lookahead requires an encodings request without a timestamp: after
                // migration, the encodings are fetched in full.
                Assert.Matches(@"^GET /api/v2/encodings\?(?!.*timestamp)", RequestsSince(before).Single());
                Assert.Equal("411", data.Encodings.Languages["401-411"].LanguageId);
                // Version 1 is lower than any version the service migrates from, so the next
                // CreateDataService must refuse this file.
                data.Options.SetIntValue("database.version", 1);
            }

            Assert.Throws<FatalErrorException>(() => ApplicationDataService.CreateDataService(_apiClient, DbFilePath));
            // After the throw, no database file is left at the path.
            Assert.False(File.Exists(DbFilePath));
        }

        [Fact]
        public async Task ADatabaseThatCannotBeUsedIsKeptBesideIt()
        {
            using (var data = StartDataService())
            {
                await data.InitializeAsync(CancellationToken.None);
                data.Options.SetIntValue("database.version", 1);
            }
            var stored = File.ReadAllBytes(DbFilePath);

            Assert.Throws<FatalErrorException>(() => ApplicationDataService.CreateDataService(_apiClient, DbFilePath));
            // The refused database's exact bytes are kept in a .bak file beside the original path.
            Assert.Equal(stored, File.ReadAllBytes(DbFilePath + ".bak"));
        }

        [Fact]
        public async Task ACancelledFirstLoadRunsAgainOnTheNextCall()
        {
            using (var data = StartDataService())
            {
                await data.InitializeAsync(CancellationToken.None);
            }

            using (var data = StartDataService())
            {
                // A token that is already cancelled makes the first load throw. The call after it,
                // with no token, must still load, which shows that the cancelled attempt did not
                // leave the collection marked as loaded.
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => data.Encodings.InitializeCollectionAsync(cancellationToken: new CancellationToken(true)));
                await data.Encodings.InitializeCollectionAsync();

                Assert.Equal(new[] { "401", "402" }, data.Encodings.Encodings.Keys.OrderBy(k => k));
            }
        }

        [Fact]
        public async Task AnInvalidatedTimestampMakesTheNextRefreshAskForEverything()
        {
            using (var data = StartDataService())
            {
                await data.InitializeAsync(CancellationToken.None);
                // Dropping the local timestamp should make the next refresh a full fetch rather
                // than a delta.
                data.Encodings.InvalidateLocalTimestamp();
                var before = _server.Server.ReceivedRequests.Length;

                await data.Encodings.LoadCollectionAndRefreshWithRemoteApiAsync(_apiClient);

                // Exactly one encodings request, and it carries no timestamp parameter.
                Assert.Matches(@"^GET /api/v2/encodings\?(?!.*timestamp)", RequestsSince(before).Single());
            }
        }

        [Fact]
        public async Task AParentStoredAfterItsChildStillGivesTheChildItsPath()
        {
            using (var data = StartDataService())
            {
                await data.InitializeAsync(CancellationToken.None);
                using (var command = data.Connection.CreateCommand())
                {
                    // Moves the parent's row after its children's.
                    command.CommandText = "UPDATE FilterNodes SET rowid = (SELECT max(rowid) + 1 FROM FilterNodes) WHERE Id = @id";
                    var id = command.CreateParameter();
                    id.ParameterName = "@id";
                    // The parent's database Id, reached through the serif node's ParentId.
                    id.Value = data.FindFilterNodeBySlugPath(FilterNodeSlugs.CATEGORY_SERIF).ParentId;
                    command.Parameters.Add(id);
                    command.ExecuteNonQuery();
                }
            }

            using (var data = StartDataService())
            {
                await data.InitializeAsync(CancellationToken.None);
                var serif = data.FindFilterNodeBySlugPath(FilterNodeSlugs.CATEGORY_SERIF);

                // The null-conditionals turn a node that failed to resolve into a failed equality
                // instead of a NullReferenceException.
                Assert.Equal(("serif", 0), (serif?.ApiId, serif?.Level));
            }
        }

        [Fact]
        public async Task ApiFailureDuringInitialisationSurfacesAndStoresNothing()
        {
            // With the server stopped, the first API call of InitializeAsync fails.
            _server.Server.Stop();
            using (var data = StartDataService())
            {
                // An ApiClientException is what the main window turns into its "not connected" fatal error.
                await Assert.ThrowsAnyAsync<ApiClientException>(() => data.InitializeAsync(CancellationToken.None));

                Assert.Empty(data.Encodings);
                // No timestamp is stored, so a later start asks for all encodings again instead of
                // a delta.
                Assert.False(data.Options.HasValue("EncodingsCollection.lastTimestamp"));
            }
        }
    }
}
