/*
 * Runs the agent's sign-in session, its service and its font manager against the local API server
 * from ApiServerFixture, with all agent data under a new temporary folder. xUnit builds a new
 * instance for each test, so every test gets its own server and folder, and Dispose stops the
 * server and deletes the folder afterwards. Tests open AgentDataService over the shared context,
 * sometimes twice in a row to mimic a restart, and read the stored refresh token back through its
 * options. Font managers are swapped for ones that record or count calls instead of installing
 * fonts for the user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using QuataNor;
using QuataNor.Implementations;
using QuataNor.Interfaces.WcfObjects;
using QuataNor.Services;
using Solrelio.API;
using Solrelio.API.Common.Support;
using Solrelio.API.Services.UserService;
using Solrelio.Auth;
using Solrelio.Data.Collections;
using Solrelio.Data.Services;
using Xunit;

namespace Solrelio.Tests
{
    public class AgentTests : IDisposable
    {
        /// <summary>
        /// The option under which the session keeps the refresh token; the tests compare it with
        /// the session's token and expect it null after sign-out, so it has to match the key the
        /// session writes.
        /// </summary>
        private const string RefreshTokenOptionKey = "auth.refreshToken";

        /// <summary>
        /// The font manager with the per-user install (Windows) replaced by a record of its calls.
        /// </summary>
        private sealed class RecordingFontManager : SolrelioFontManager
        {
            /// <summary>
            /// File names only, without folders, in call order, so assertions can sort them and
            /// compare them with fixed lists.
            /// </summary>
            public readonly List<string> Installed = new List<string>();
            public readonly List<string> Uninstalled = new List<string>();

            public RecordingFontManager(AgentServiceContext context, AgentDataService data, IApiClient client)
                : base(context, data, client.UserService, client.FontService)
            {
            }

            /// <summary>
            /// Records the name and hands the given path back as the installed location, so nothing
            /// is installed outside the test folder and the later uninstall call gets a path with
            /// the same file name.
            /// </summary>
            protected override string InstallFontFile(string fontFile, string fontName)
            {
                Installed.Add(Path.GetFileName(fontFile));
                return fontFile;
            }

            protected override void UninstallFontFile(string installedFile, string fontName) => Uninstalled.Add(Path.GetFileName(installedFile));
        }

        /// <summary>
        /// Counts synchronizations so a test can check that a service sign-in starts exactly one;
        /// it installs nothing and reports no fonts.
        /// </summary>
        private sealed class CountingFontManager : IFontManager
        {
            public int Synchronizations;

            public Task SynchronizeFontsAsync(bool force = false)
            {
                Synchronizations++;
                return Task.CompletedTask;
            }

            public Task RemoveAllFontsAsync() => Task.CompletedTask;

            public IEnumerable<WcfFontRecord> GetInstalledFonts() => new WcfFontRecord[0];
        }

        private readonly ApiServerFixture _server = new ApiServerFixture();
        /// <summary>
        /// A GUID in "N" format (32 hex digits, no hyphens) keeps each instance's folder apart from
        /// any other run at the same time.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "quatanor-" + Guid.NewGuid().ToString("N"));
        private readonly AgentServiceContext _context;
        private readonly ApiClient _client;

        public AgentTests()
        {
            _context = new AgentServiceContext(null, _folder);
            _client = new ApiClient(_server.Url);
        }

        public void Dispose()
        {
            _server.Dispose();
            // Recursive, so the databases and font files a test leaves behind go too; the server
            // is stopped first.
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// The first block signs in and stores the refresh token. The second opens the same data
        /// anew, so the only way back to the user is that stored token, which must give user 101.
        /// Sign-out then clears the option, and a fresh session over the same data finds no token.
        /// </summary>
        [Fact]
        public async Task SessionStoresTheRefreshTokenSignsInFromItAfterARestartAndSignOutClearsIt()
        {
            using (var data = new AgentDataService(_context))
            {
                var session = new AgentAuthSession(_client, data);
                Assert.True((await session.LoginAsync(ApiServerFixture.Email, ApiServerFixture.Password)).Success);
                Assert.Equal(session.RefreshToken, data.Options.GetStringValue(RefreshTokenOptionKey));
            }

            using (var data = new AgentDataService(_context))
            {
                var session = new AgentAuthSession(_client, data);
                Assert.True((await session.RefreshAccessTokenAsync()).Success);
                Assert.Equal("101", session.User.Id);

                session.Logout();
                Assert.Null(data.Options.GetStringValue(RefreshTokenOptionKey));
                Assert.False(new AgentAuthSession(_client, data).IsRefreshToken);
            }
        }

        [Fact]
        public async Task SessionDropsARefreshTokenTheServerRejects()
        {
            using (var data = new AgentDataService(_context))
            {
                // A token the server never issued, so the refresh is refused; the session must
                // report InvalidRefreshToken and forget the stored token.
                data.Options.SetStringValue(RefreshTokenOptionKey, "revoked");
                var session = new AgentAuthSession(_client, data);

                var result = await session.RefreshAccessTokenAsync();

                Assert.False(result.Success);
                Assert.Equal(ApiCallErrors.InvalidRefreshToken, result.Exception.Error);
                Assert.False(session.IsRefreshToken);
            }
        }

        [Fact]
        public async Task ServiceAnswersSignInWithUserAndTokensAndFailuresWithRebuildableExceptionData()
        {
            using (var data = new AgentDataService(_context))
            {
                var fonts = new CountingFontManager();
                var service = new QuataNorService(new AgentAuthSession(_client, data), fonts, data);

                var response = await service.LoginAsync(ApiServerFixture.Email, ApiServerFixture.Password);
                Assert.True(response.IsSuccess);
                Assert.Equal(("101", "Dana", "Demo"), (response.User.Id, response.User.FirstName, response.User.LastName));
                Assert.False(string.IsNullOrEmpty(response.AccessToken));
                // The refresh token handed back equals the one the session stored, so the caller
                // and the agent's data agree.
                Assert.Equal(data.Options.GetStringValue(RefreshTokenOptionKey), response.RefreshToken);
                Assert.Equal(1, fonts.Synchronizations);

                var rejected = await service.LoginAsync(ApiServerFixture.Email, "wrong");
                Assert.False(rejected.IsSuccess);
                // The failure crosses as ExceptionData and is rebuilt here into an AuthException
                // carrying the server's message.
                Assert.Equal("The password is not correct.", rejected.ExceptionData.ToException<AuthException>().Message);

                // Nothing listens on the port any more: the connection error is thrown, not returned, by the session.
                _server.Dispose();
                var unreachable = await service.LoginAsync(ApiServerFixture.Email, ApiServerFixture.Password);
                // With no server the service still answers with a failed response and a non-empty
                // message, so the error the session throws is caught and converted.
                Assert.False(unreachable.IsSuccess);
                Assert.NotEmpty(unreachable.ExceptionData.ToException<AuthException>().Message);
            }
        }

        [Fact]
        public async Task AppSignInThroughTheAgentLoadsTheUsersCollections()
        {
            using (var data = new AgentDataService(_context))
            using (var appData = ApplicationDataService.CreateDataService(_client, Path.Combine(_folder, "app.db")))
            {
                // The app session signs in through this agent service and then loads the user's
                // collections through its own client.
                var agent = new QuataNorService(new AgentAuthSession(_client, data), new CountingFontManager(), data);
                var appClient = new ApiClient(_server.Url);
                var session = new ApplicationAuthSession(appClient.UserService, appClient, appData, agent, null);
                var refreshed = new TaskCompletionSource<bool>();
                session.UserCollections.CollectionRefreshed += (s, e) => refreshed.TrySetResult(true);

                Assert.True((await session.LoginAsync(ApiServerFixture.Email, ApiServerFixture.Password)).Success);
                // Collections load in the background after sign-in; the wait ends on the refresh
                // event or after 5 s, and the id check then shows whether both collections
                // arrived.
                await Task.WhenAny(refreshed.Task, Task.Delay(5000));

                Assert.Equal(new[] { "801", "802" }, session.UserCollections.Select(c => c.Id).OrderBy(id => id));
            }
        }

        [Fact]
        public async Task SyncInstallsAvailableFontsRemovesACancelledTrialAndSignOutRemovesTheRest()
        {
            using (var data = new AgentDataService(_context))
            {
                var session = new AgentAuthSession(_client, data);
                await session.LoginAsync(ApiServerFixture.Email, ApiServerFixture.Password);
                var fonts = new RecordingFontManager(_context, data, _client);

                await fonts.SynchronizeFontsAsync();

                // Three AurelSerif styles, one BriskSans and one DeltaGrotesk; each must be
                // recorded as installed and also exist as a file in the fonts folder.
                var expected = new[] { "AurelSerif-Bold.otf", "AurelSerif-Italic.otf", "AurelSerif-Regular.otf", "BriskSans-Regular.ttf", "DeltaGrotesk-Regular.otf" };
                Assert.Equal(expected, fonts.Installed.OrderBy(n => n));
                Assert.Equal(expected, Directory.GetFiles(_context.FontsFolder).Select(Path.GetFileName).OrderBy(n => n));
                Assert.True(fonts.GetInstalledFonts().Single(f => f.FontInstallName == "BriskSans-Regular").IsTrial);
                // BriskSans comes from a trial, so its download must have asked for the trial
                // build with trial=1.
                Assert.Contains("GET /api/v2/fonts/10022/download?trial=1", _server.Server.ReceivedRequests);

                // Deletes that trial subscription on the server, so the next synchronization must
                // remove the BriskSans file and nothing else.
                await _client.UserService.UpdateTrialSubscription("2002", SubscriptionRequest.CreateDeleteTrialSubscriptionRequest("1002", "10022"));
                await fonts.SynchronizeFontsAsync();

                Assert.Equal(new[] { "BriskSans-Regular.ttf" }, fonts.Uninstalled);
                Assert.False(File.Exists(Path.Combine(_context.FontsFolder, "BriskSans-Regular.ttf")));
                // Still five: the second run installs nothing again, and the request log shows it
                // asked for changes since a timestamp.
                Assert.Equal(5, fonts.Installed.Count);
                Assert.Contains(_server.Server.ReceivedRequests, r => r.StartsWith("GET /api/v2/synchronizationItems") && r.Contains("timestamp="));

                // Sign-out through the service removes every remaining font record and file.
                new QuataNorService(session, fonts, data).Logout();
                Assert.Empty(fonts.GetInstalledFonts());
                Assert.Empty(Directory.GetFiles(_context.FontsFolder));
            }
        }
    }
}
