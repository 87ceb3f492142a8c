/*
 * Keeps the user's collections as a list of view models loaded in chunks from the user service.
 * Each create, rename, delete, copy, follow and unfollow call merges the returned record into the
 * list through AddOrUpdate before raising CollectionRecordChanged. Adding or removing a font
 * family is one toggle that raises CollectionItemChanged before the call and again after the
 * collection is refetched, or raises Error if anything fails. Every list change recomputes the
 * favourites entry, and FavouritesCollectionChanged fires only when its id changes.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using Belvodex.MVVM.Core;

using Solrelio.API;
using Solrelio.API.Collections;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Users;
using Solrelio.API.Services;
using Solrelio.API.Services.UserService;
using Solrelio.UI.Common.ViewModels;

namespace Solrelio.Auth.Collections
{
    public sealed class UserCollectionsCollection : AbstractApiBoundObservableCollection<UserCollectionDataObject, UserCollectionViewModel>
    {
        private readonly IAuthSession _authSession;
        private readonly IUserService _userService;
        private readonly IMvvmMessageBoxService _messageBoxService;

        /// <summary>
        /// Holds the result of the favourites search that runs on each list change; it is written
        /// only through the FavouritesCollection setter.
        /// </summary>
        private UserCollectionViewModel _favouritesCollection;

        public event EventHandler<CollectionRecordChangedEventArgs> CollectionRecordChanged;
        public event EventHandler<CollectionItemChangedEventArgs> CollectionItemChanged;
        public event EventHandler FavouritesCollectionChanged;


        public UserCollectionViewModel FavouritesCollection
        {
            get { return _favouritesCollection; }
            private set
            {
                // Compares ids, not instances. A new view model with the same id replaces the
                // field without an event, null to null raises nothing, and null to an item (or an
                // item to null) raises the event.
                bool immitFavChange = _favouritesCollection?.Id != value?.Id;
                _favouritesCollection = value;
                if (immitFavChange)
                {
                    OnFavouritesCollectionChanged();
                }
            }
        }


        /// <summary>
        /// Reports a chunk size of 16 to the base collection.
        /// </summary>
        public override int? ItemsPerChunk => 16;


        /// <summary>
        /// When this is null, the create command returns without doing anything.
        /// </summary>
        public IUserCollectionsCollectionDelegate Delegate { get; set; }

        /// <summary>
        /// The getter builds a new DelegatingCommand on every read. Its parameter is an optional
        /// font family id to put into the newly created collection.
        /// </summary>
        public ICommand CreateCollectionCommand => new DelegatingCommand<string>(CreateCollectionCommand_ExecuteAction);
        
        public UserCollectionsCollection(IAuthSession authSession, IUserService userService,IMvvmMessageBoxService mesageBoxService) : base(int.MaxValue)
        {
            _authSession = authSession;
            _userService = userService;
            _messageBoxService = mesageBoxService;
            CollectionChanged += UserCollectionsCollection_CollectionChanged;
        }

        public bool IsFollowingParentCollection(string collectionId)
        {
            // True when any entry's ParentCollectionId equals the given id; a null id matches
            // entries whose ParentCollectionId is null.
            return this.Count(cvm => cvm.ParentCollectionId == collectionId) > 0;
        }

        public UserCollectionViewModel FindCollectionWithParentCollection(string collectionId)
        {
            // SingleOrDefault returns null when nothing matches and throws
            // InvalidOperationException when two entries share the parent id.
            return this.SingleOrDefault(cvm => cvm.ParentCollectionId == collectionId);
        }

        /// <summary>
        /// Always refetches from the service and merges the result into the list through
        /// AddOrUpdate, whether or not the id was already cached. ToggleCollectionAssignmentAsync
        /// relies on this after each item change.
        /// </summary>
        public async Task<UserCollectionViewModel> RefreshUserCollectionAsync(string collectionId, string collectionHash = null, CancellationToken token = default(CancellationToken))
        {
            UserCollectionDataObject userCollection = await GetCollectionAsync(collectionId, collectionHash, token).ConfigureAwait(false);
            UserCollectionViewModel userCollectionViewModel = ConvertDataObjectToCollectionItem(userCollection);

            AddOrUpdate(userCollectionViewModel);

            return userCollectionViewModel;
        }

        /// <summary>
        /// Returns the cached entry when Lookup finds the id. Otherwise it fetches the record and
        /// builds a view model that is not added to the list, so a later call for the same id
        /// fetches again.
        /// </summary>
        public async Task<UserCollectionViewModel> LookupOrGetCollectionViewModelAsync(string collectionId, string collectionHash = null, CancellationToken token = default(CancellationToken))
        {
            UserCollectionViewModel userCollectionViewModel = this.Lookup(collectionId);

            if (userCollectionViewModel != null)
            {
                return userCollectionViewModel;
            }

            UserCollectionDataObject userCollection = await GetCollectionAsync(collectionId, collectionHash, token).ConfigureAwait(false);
            userCollectionViewModel = UserCollectionViewModel.CreateFromDataObject(userCollection);

            return userCollectionViewModel;
        }

        public async Task<UserCollectionDataObject> GetCollectionAsync(string collectionId, string collectionHash = null, CancellationToken token = default(CancellationToken))
        {
            UserCollectionResponse result = await ApiClient.ApiCall(() => _userService.GetUserCollection(collectionId, collectionHash, "full", token)).ConfigureAwait(false);

            // A null response gives null here instead of throwing.
            return result?.UserCollection;
        }

        public async Task<UserCollectionDataObject> CreateCollectionAsync(string collectionName, CancellationToken token = default(CancellationToken))
        {
            // Needs a logged-in session: User is read without a check, so a null User throws
            // before any request is sent.
            string userId = _authSession.User.Id;
            UserCollectionRequest request = new UserCollectionRequest(collectionName, userId);

            UserCollectionResponse result = await ApiClient.ApiCall(() => _userService.CreateUserCollection(request, "full", token)).ConfigureAwait(false);

            // The list is updated before the event is raised, so handlers already see the new
            // entry.
            UserCollectionViewModel userCollectionViewModel = ConvertDataObjectToCollectionItem(result.UserCollection);
            AddOrUpdate(userCollectionViewModel);
            // Uses the id that the service assigned, since the caller has none yet.
            OnCollectionRecordChanged(result.UserCollection.Id, CollectionRecordChangedEventArgs.ChangeTypes.Created);

            return result.UserCollection;
        }

        public async Task<UserCollectionDataObject> RenameCollectionAsync(string collectionId, string collectionNewName, CancellationToken token = default(CancellationToken))
        {
            string userId = _authSession.User.Id;
            UserCollectionRequest request = new UserCollectionRequest(collectionNewName, userId);

            UserCollectionResponse result = await ApiClient.ApiCall(() => _userService.UpdateUserCollection(collectionId, request, "full", token)).ConfigureAwait(false);

            UserCollectionViewModel userCollectionViewModel = ConvertDataObjectToCollectionItem(result.UserCollection);
            AddOrUpdate(userCollectionViewModel);
            OnCollectionRecordChanged(collectionId, CollectionRecordChangedEventArgs.ChangeTypes.Renamed);

            return result.UserCollection;
        }

        public async Task<UserCollectionDataObject> DeleteCollectionAsync(string collectionId, CancellationToken token = default(CancellationToken))
        {
            UserCollectionResponse result = await ApiClient.ApiCall(() => _userService.DeleteUserCollection(collectionId, "full", token)).ConfigureAwait(false);

            // The service returns the deleted collection record; AddOrUpdate removes an entry whose
            // record is no longer available, so it leaves this list.
            UserCollectionViewModel userCollectionViewModel = ConvertDataObjectToCollectionItem(result.UserCollection);
            AddOrUpdate(userCollectionViewModel);
            OnCollectionRecordChanged(collectionId, CollectionRecordChangedEventArgs.ChangeTypes.Deleted);

            return result.UserCollection;
        }

        public async Task<UserCollectionDataObject> CopyCollectionAsync(string collectionId, string collectionName, CancellationToken token = default(CancellationToken))
        {
            // No user id is sent for a copy, unlike create and rename.
            var copyRequest = new UserCollectionRequest(collectionName, null);

            UserCollectionResponse result = await ApiClient.ApiCall(() => _userService.CopyUserCollection(collectionId, copyRequest, "full", token)).ConfigureAwait(false);

            UserCollectionViewModel userCollectionViewModel = ConvertDataObjectToCollectionItem(result.UserCollection);
            AddOrUpdate(userCollectionViewModel);
            // The event carries the id of the new copy in the response, not the source collection's
            // id.
            OnCollectionRecordChanged(result.UserCollection.Id, CollectionRecordChangedEventArgs.ChangeTypes.Created);

            return result.UserCollection;
        }

        public async Task<UserCollectionDataObject> FollowCollectionAsync(string collectionId, CancellationToken token = default(CancellationToken))
        {
            // Follow and unfollow pass "medium" where the other record calls pass "full".
            UserCollectionResponse result = await ApiClient.ApiCall(() => _userService.FollowUserCollection(collectionId, "medium", token)).ConfigureAwait(false);

            UserCollectionViewModel userCollectionViewModel = ConvertDataObjectToCollectionItem(result.UserCollection);
            AddOrUpdate(userCollectionViewModel);
            // A followed collection is reported as Created with the followed id, so listeners
            // can't tell it apart from one the user made; unfollowing is likewise reported as
            // Deleted.
            OnCollectionRecordChanged(collectionId, CollectionRecordChangedEventArgs.ChangeTypes.Created);

            return result.UserCollection;
        }

        public async Task<UserCollectionDataObject> UnfollowCollectionAsync(string collectionId, CancellationToken token = default(CancellationToken))
        {
            UserCollectionResponse result = await ApiClient.ApiCall(() => _userService.UnfollowUserCollection(collectionId, "medium", token)).ConfigureAwait(false);

            UserCollectionViewModel userCollectionViewModel = ConvertDataObjectToCollectionItem(result.UserCollection);
            AddOrUpdate(userCollectionViewModel);
            OnCollectionRecordChanged(collectionId, CollectionRecordChangedEventArgs.ChangeTypes.Deleted);

            return result.UserCollection;
        }

        /// <summary>
        /// Adds the font family when the collection doesn't hold it and removes it when it does,
        /// then refetches the collection. Any exception, cancellation included, shows a message
        /// box, raises Error and returns false instead of propagating.
        /// </summary>
        public async Task<bool> ToggleCollectionAssignmentAsync(string collectionId, string fontFamilyId, CancellationToken token = default(CancellationToken))
        {
            try
            {
                // The collection must already be in the list; a missing id ends up in the catch
                // block.
                UserCollectionViewModel userCollection = this[collectionId];
                UserCollectionItemViewModel collectionItem = userCollection.GetItemByFontFamilyId(fontFamilyId);

                if (collectionItem == null)
                {
                    var request = new UserCollectionItemRequest(collectionId, fontFamilyId);
                    // BeingAdded and BeingRemoved go out before the service call, so listeners can
                    // show the pending state while it runs.
                    OnCollectionItemChanged(collectionId, fontFamilyId, CollectionItemChangedEventArgs.ChangeTypes.BeingAdded);

                    await ApiClient.ApiCall(() => _userService.CreateUserCollectionItem(request, "medium", token)).ConfigureAwait(false);
                }
                else
                {
                    OnCollectionItemChanged(collectionId, fontFamilyId, CollectionItemChangedEventArgs.ChangeTypes.BeingRemoved);

                    // Removal sends the item's own id, not the font family id.
                    await ApiClient.ApiCall(() => _userService.DeleteUserCollectionItem(collectionItem.Id, "medium", token)).ConfigureAwait(false);
                }

                // The refetch brings the local items in line with the server, so the next toggle
                // sees the new state; Confirmed is raised only after it succeeds.
                await RefreshUserCollectionAsync(collectionId, null, token).ConfigureAwait(false);
                OnCollectionItemChanged(collectionId, fontFamilyId, CollectionItemChangedEventArgs.ChangeTypes.Confirmed);

                return true;
            }
            catch (Exception ex)
            {
                _messageBoxService.ShowMessageBox(ex.Message, "Error while updating user collection");
                OnCollectionItemChanged(collectionId, fontFamilyId, CollectionItemChangedEventArgs.ChangeTypes.Error);

                return false;
            }
        }


        protected override async Task<IListResponse<UserCollectionDataObject>> LoadItemsFromApiAsync(CancellationToken cancellationToken, CollectionRefreshModes refreshMode, int offset, int limit, string sortingKey, string searchText)
        {
            // Append and ReplaceExisting ask only for records in the Available state. Other
            // refresh modes send no state filter, so records in other states come back as well.
            int? filterRecordState = null;

            if ((refreshMode == CollectionRefreshModes.Append) || (refreshMode == CollectionRefreshModes.ReplaceExisting))
            {
                filterRecordState = (int) DataObjectBase.RecordStates.Available;
            }

            return await ApiClient.ApiCall(() => _userService.ListUserCollections(limit, offset,
                                                                                  "0,1,2",
                                                                                  filterRecordState, "full", null, cancellationToken));
        }

        /// <summary>
        /// Every operation above turns service records into list entries through this method.
        /// </summary>
        protected override UserCollectionViewModel ConvertDataObjectToCollectionItem(UserCollectionDataObject dataObject)
        {
            return UserCollectionViewModel.CreateFromDataObject(dataObject);
        }


        private void UserCollectionsCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            // The first entry flagged IsFavourites wins. If none is flagged, FavouritesCollection
            // becomes null and the setter raises the event when a favourites entry was set before.
            FavouritesCollection = this.FirstOrDefault(cvm => cvm.IsFavourites);
        }
        
        private async void CreateCollectionCommand_ExecuteAction(string fontFamilyId)
        {
            if (Delegate == null)
            {
                return;
            }

            // Returns silently when no Delegate is set or the dialog yields a null id.
            string newCollectionId = await Delegate.ShowCreateUserCollectionDialogAsync(this).ConfigureAwait(false);

            if (newCollectionId == null)
            {
                return;
            }

            // The toggle adds the font family when the new collection doesn't hold it yet, and
            // reports the outcome through CollectionItemChanged.
            if (fontFamilyId != null)
            {
                await ToggleCollectionAssignmentAsync(newCollectionId, fontFamilyId).ConfigureAwait(false);
            }
        }


        /// <summary>
        /// The awaits before each raise use ConfigureAwait(false), so handlers may run on a
        /// thread-pool thread rather than the caller's thread.
        /// </summary>
        private void OnCollectionRecordChanged(string collectionId, CollectionRecordChangedEventArgs.ChangeTypes changeType)
        {
            CollectionRecordChanged?.Invoke(this, new CollectionRecordChangedEventArgs(collectionId, changeType));
        }

        private void OnCollectionItemChanged(string collectionId, string fontFamilyId, CollectionItemChangedEventArgs.ChangeTypes changeType)
        {
            CollectionItemChanged?.Invoke(this, new CollectionItemChangedEventArgs(collectionId, fontFamilyId, changeType));
        }

        private void OnFavouritesCollectionChanged()
        {
            FavouritesCollectionChanged?.Invoke(this, EventArgs.Empty);
        }

    }
}
