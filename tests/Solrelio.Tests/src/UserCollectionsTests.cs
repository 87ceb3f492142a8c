/*
 * Exercises UserCollectionsCollection against the test API server: a user signs in through
 * AgentAuthSession, then collections are loaded, created, renamed, deleted, reloaded and toggled
 * for a font family. Each test gets its own server, temp folder and database from the constructor
 * and loses them in Dispose, since xUnit builds a new class instance per test. Record and item
 * change events are logged as text into one list, so tests can assert their exact order. A
 * recording message box captures error dialogs instead of showing them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Belvodex.MVVM.Core;
using Solrelio.API;
using Solrelio.API.Collections;
using Solrelio.Auth;
using Solrelio.Auth.Collections;
using Solrelio.Data.Services;
using Xunit;

namespace Solrelio.Tests
{
    /// <summary>
    /// The signed-in user's collections (011) against the stand-in server, signed in through AgentAuthSession.
    /// </summary>
    public class UserCollectionsTests : IDisposable
    {
        /// <summary>
        /// Records each message text and answers Ok without showing anything; the owner overload
        /// forwards to the other one, dropping the buttons and dialog type.
        /// </summary>
        private sealed class RecordingMessageBox : IMvvmMessageBoxService
        {
            public readonly List<string> Texts = new List<string>();

            public MvvmDialogResult ShowMessageBox(string text, string caption = null, MvvmButtons buttons = MvvmButtons.Ok, MvvmDialogTypes dialogType = MvvmDialogTypes.None, MvvmDialogResult defaultResult = MvvmDialogResult.None)
            {
                Texts.Add(text);
                return MvvmDialogResult.Ok;
            }

            public MvvmDialogResult ShowMessageBox(IMvvmViewModel owner, string text, string caption = null, MvvmButtons buttons = MvvmButtons.Ok, MvvmDialogTypes dialogType = MvvmDialogTypes.None, MvvmDialogResult defaultResult = MvvmDialogResult.None) => ShowMessageBox(text, caption);
        }

        /// <summary>
        /// Creates the collection from the dialog's name and returns its id, as 009's MainWindowViewModel does.
        /// </summary>
        private sealed class CreatingDelegate : IUserCollectionsCollectionDelegate
        {
            public async Task<string> ShowCreateUserCollectionDialogAsync(UserCollectionsCollection userCollections) =>
                (await userCollections.CreateCollectionAsync("Posters")).Id;
        }

        private readonly ApiServerFixture _server = new ApiServerFixture();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "collections-" + Guid.NewGuid().ToString("N"));
        private readonly ApplicationDataService _data;
        private readonly AgentAuthSession _session;
        private readonly RecordingMessageBox _messageBox = new RecordingMessageBox();
        private readonly UserCollectionsCollection _collections;
        /// <summary>
        /// Each event becomes "ChangeType CollectionId" or, for items, "ChangeType CollectionId
        /// FontFamilyId", so record and item events share one ordered log.
        /// </summary>
        private readonly List<string> _events = new List<string>();

        /// <summary>
        /// The database file sits in the per-test folder, and both handlers are attached before any
        /// load, so no change goes unrecorded.
        /// </summary>
        public UserCollectionsTests()
        {
            Directory.CreateDirectory(_folder);
            var client = new ApiClient(_server.Url);
            _data = ApplicationDataService.CreateDataService(client, Path.Combine(_folder, "app.db"));
            _session = new AgentAuthSession(client, _data);
            _collections = new UserCollectionsCollection(_session, client.UserService, _messageBox);
            _collections.CollectionRecordChanged += (s, e) => _events.Add($"{e.ChangeType} {e.CollectionId}");
            _collections.CollectionItemChanged += (s, e) => _events.Add($"{e.ChangeType} {e.CollectionId} {e.FontFamilyId}");
        }

        /// <summary>
        /// The database, whose file lives in _folder, is disposed before the folder is removed
        /// recursively.
        /// </summary>
        public void Dispose()
        {
            _data.Dispose();
            _server.Dispose();
            Directory.Delete(_folder, true);
        }

        private async Task SignInAndLoadAsync()
        {
            (await _session.LoginAsync(ApiServerFixture.Email, ApiServerFixture.Password)).ThrowExceptionOnError();
            await _collections.RefreshCollectionAsync();
        }

        [Fact]
        public async Task LoadsOnlyTheSignedInUsersCollectionsAndFindsTheFavourites()
        {
            var favouritesChanges = 0;
            _collections.FavouritesCollectionChanged += (s, e) => favouritesChanges++;

            await SignInAndLoadAsync();

            // The server's data for this user yields ids 801 and 802, and sorting makes the check
            // independent of load order.
            Assert.Equal(new[] { "801", "802" }, _collections.Select(c => c.Id).OrderBy(id => id));
            Assert.Equal("801", _collections.FavouritesCollection.Id);
            // The favourites event fires exactly once during the first load.
            Assert.Equal(1, favouritesChanges);
        }

        [Fact]
        public async Task ForcedReloadReadsEveryChunkOfSixteen()
        {
            await SignInAndLoadAsync();
            // The 2 loaded collections plus 17 created ones make 19. With chunks of sixteen, the
            // reload needs a second chunk to reach the last three.
            for (var i = 0; i < 17; i++)
            {
                await _collections.CreateCollectionAsync("Set " + i);
            }

            await _collections.RefreshCollectionAsync(CollectionRefreshModes.ReplaceExisting);

            // Distinct keeps a chunk that was read twice from counting toward the total.
            Assert.Equal(19, _collections.Select(c => c.Id).Distinct().Count());
        }

        [Fact]
        public async Task CreatesRenamesAndDeletesACollection()
        {
            await SignInAndLoadAsync();

            var id = (await _collections.CreateCollectionAsync("Posters")).Id;
            Assert.Equal("Posters", _collections[id].Title);

            await _collections.RenameCollectionAsync(id, "Poster faces");
            Assert.Equal("Poster faces", _collections[id].Title);

            await _collections.DeleteCollectionAsync(id);
            Assert.Null(_collections.Lookup(id));

            // The forced reload shows that the delete reached the server and not just the local
            // list.
            await _collections.RefreshCollectionAsync(CollectionRefreshModes.ReplaceExisting);
            Assert.Null(_collections.Lookup(id));
            Assert.Equal(new[] { $"Created {id}", $"Renamed {id}", $"Deleted {id}" }, _events);
        }

        [Fact]
        public async Task ToggleAddsThenRemovesAFamilyAndRefetchesTheCollection()
        {
            await SignInAndLoadAsync();
            var favouritesId = _collections.FavouritesCollection.Id;

            // Both toggles return true. The first adds family 1002 to the favourites (801) and the
            // second removes it, as the item lookup after each one shows.
            Assert.True(await _collections.ToggleCollectionAssignmentAsync(favouritesId, "1002"));
            Assert.NotNull(_collections[favouritesId].GetItemByFontFamilyId("1002"));

            Assert.True(await _collections.ToggleCollectionAssignmentAsync(favouritesId, "1002"));
            Assert.Null(_collections[favouritesId].GetItemByFontFamilyId("1002"));
            // Each toggle logs a pending event, BeingAdded or BeingRemoved, followed by Confirmed.
            Assert.Equal(new[] { "BeingAdded 801 1002", "Confirmed 801 1002", "BeingRemoved 801 1002", "Confirmed 801 1002" }, _events);
            Assert.Empty(_messageBox.Texts);
        }

        [Fact]
        public async Task ToggleShowsAServerRefusalAndReportsAnError()
        {
            await SignInAndLoadAsync();

            // An unknown family id makes the add fail: the toggle returns false, one message is
            // shown, and the pending BeingAdded is followed by Error.
            Assert.False(await _collections.ToggleCollectionAssignmentAsync("802", "no-such-family"));

            Assert.Single(_messageBox.Texts);
            Assert.Equal(new[] { "BeingAdded 802 no-such-family", "Error 802 no-such-family" }, _events);
        }

        [Fact]
        public async Task CreateCommandCreatesThroughTheDelegateAndAddsTheFamily()
        {
            await SignInAndLoadAsync();
            var finished = new TaskCompletionSource<bool>();
            // Any item event other than BeingAdded, meaning Confirmed or Error, marks the command
            // as finished.
            _collections.CollectionItemChanged += (s, e) =>
            {
                if (e.ChangeType != CollectionItemChangedEventArgs.ChangeTypes.BeingAdded)
                {
                    finished.TrySetResult(true);
                }
            };
            _collections.Delegate = new CreatingDelegate();

            // Execute is async void (as when a menu runs it): the item events tell when it is done.
            _collections.CreateCollectionCommand.Execute("1002");

            // Waits up to ten seconds; if the delay wins, the command never produced a final item
            // event.
            Assert.Same(finished.Task, await Task.WhenAny(finished.Task, Task.Delay(10000)));
            var created = _collections.Single(c => c.Title == "Posters");
            Assert.NotNull(created.GetItemByFontFamilyId("1002"));
            // The delegate's create comes first, then the family is added to the new collection.
            Assert.Equal(new[] { $"Created {created.Id}", $"BeingAdded {created.Id} 1002", $"Confirmed {created.Id} 1002" }, _events);
        }
    }
}
