/*
 * Backs the page that shows one user collection: on activation it loads the collection record
 * through the auth session's UserCollections, works out the title, owner, info text and which of
 * rename, delete, follow, copy and unfollow apply, then fills CollectionItemsSource with its font
 * families in the chosen sort order. The item list is rebuilt from _cachedCollectionItems whenever
 * SortingKey changes, a record change for this collection arrives, or an item change is confirmed.
 * CollectionRecordChanged is subscribed at the end of a successful activation and dropped on
 * deactivation, while CollectionItemChanged follows the Activated and Deactivated events. The
 * command handlers open dialogs from the container and navigate by posting content page messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using Belvodex.Commons.Data;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Messages;
using Belvodex.MVVM.Wpf;
using Solrelio.API.Collections;
using Solrelio.Auth;
using Solrelio.Auth.Collections;
using Solrelio.UI.Common;
using Solrelio.UI.Common.Dialogs;
using Solrelio.UI.Common.ViewModels;
using Solrelio.UI.Components.Controls.Dialogs;
using Solrelio.UI.Pages.Discover;
using Solrelio.UI.Pages.Messages;
using Solrelio.UI.Pages.Store;
using log4net;
using SimpleInjector;
using Container = SimpleInjector.Container;
using Translator = Belvodex.Gettext.Utilities.Translator;

namespace Solrelio.UI.Pages.Collections
{
	[WpfView(typeof(CollectionBrowserPage))]
	public sealed class CollectionBrowserViewModel : ContentPageViewModelBase<CollectionBrowserPageConfiguration>
	{
		#region Properties

		/// <summary>
		/// Owned collections get two crumbs, Collections then the title; anyone else's get three,
		/// led by the owner name. No crumb carries a command, and a null title reads Loading...
		/// until a refresh sets it.
		/// </summary>
		public override Tuple<ICommand, string>[] Breadcrumbs
		{
			get
			{
				if (this.IsCollectionOwnedByCurrentUser)
				{
					return new[]
					{
						Tuple.Create<ICommand, string>(null, Translator.Translate("Collections")),
						Tuple.Create<ICommand, string>(null, this.CollectionTitle ?? Translator.Translate("Loading...")),
					};
				}

				return new[]
				{
					Tuple.Create<ICommand, string>(null, this.CollectionOwnerName),
					Tuple.Create<ICommand, string>(null, Translator.Translate("Collections")),
					Tuple.Create<ICommand, string>(null, this.CollectionTitle ?? Translator.Translate("Loading...")),
				};
			}
		}

		public override ContentPages ContentPage { get; } = ContentPages.CollectionBrowser;

		/// <summary>
		/// Includes the id so each collection gets its own menu entry, e.g. id "abc" gives
		/// "CollectionBrowser#abc"; a null id gives just "CollectionBrowser#".
		/// </summary>
		public override string MenuItemId => "CollectionBrowser#" + this.CollectionId;

		/// <summary>
		/// The keys here must match the cases in GetOrderedCollectionItems, which throws on any
		/// other key.
		/// </summary>
		public IList<KeyValuePair<string, string>> SortingOptions { get; } = new List<KeyValuePair<string, string>>
		{
			new KeyValuePair<string, string>("az", Translator.Translate("Sort A-Z")),
			new KeyValuePair<string, string>("release-date", Translator.Translate("Sort Release Date")),
		};

		public string SortingKey
		{
			get { return this._sortingKey; }
			// Raising the change is what re-sorts the list, through
			// CollectionBrowserViewModel_PropertyChanged; it is raised even when the value is
			// unchanged, so assigning the same key rebuilds the list again.
			set
			{
				this._sortingKey = value;
				this.RaiseNotifyPropertyChanged(nameof(this.SortingKey));
			}
		}

		public string CollectionId
		{
			get { return this._collectionId; }
			set
			{
				this._collectionId = value;
				this.RaiseNotifyPropertyChanged(nameof(this.CollectionId));
			}
		}

		public string CollectionHash
		{
			get { return this._collectionHash; }
			set
			{
				this._collectionHash = value;
				this.RaiseNotifyPropertyChanged(nameof(this.CollectionHash));
			}
		}

		public string CollectionTitle
		{
			get { return this._collectionTitle; }
			set
			{
				this._collectionTitle = value;
				this.RaiseNotifyPropertyChanged(nameof(this.CollectionTitle));
			}
		}

		public string CollectionOwnerName
		{
			get { return this._collectionOwnerName; }
			set
			{
				this._collectionOwnerName = value;
				this.RaiseNotifyPropertyChanged(nameof(this.CollectionOwnerName));
			}
		}

		public string CollectionInfoString
		{
			get { return this._collectionInfoString; }
			set
			{
				this._collectionInfoString = value;
				this.RaiseNotifyPropertyChanged(nameof(this.CollectionInfoString));
			}
		}

		public string CollectionShareUrl
		{
			get { return this._collectionShareUrl; }
			set
			{
				this._collectionShareUrl = value;
				this.RaiseNotifyPropertyChanged(nameof(this.CollectionShareUrl));
			}
		}

		public bool CanFollowCollection
		{
			get { return this._canFollowCollection; }
			set
			{
				this._canFollowCollection = value;
				this.RaiseNotifyPropertyChanged(nameof(this.CanFollowCollection));
			}
		}

		public bool CanCopyCollection
		{
			get { return this._canCopyCollection; }
			set
			{
				this._canCopyCollection = value;
				this.RaiseNotifyPropertyChanged(nameof(this.CanCopyCollection));
			}
		}

		public bool CanUnfollowCollection
		{
			get { return this._canUnfollowCollection; }
			set
			{
				this._canUnfollowCollection = value;
				this.RaiseNotifyPropertyChanged(nameof(this.CanUnfollowCollection));
			}
		}

		public bool CanRenameCollection
		{
			get { return this._canRenameCollection; }
			set
			{
				this._canRenameCollection = value;
				this.RaiseNotifyPropertyChanged(nameof(this.CanRenameCollection));
			}
		}

		public bool CanDeleteCollection
		{
			get { return this._canDeleteCollection; }
			set
			{
				this._canDeleteCollection = value;
				this.RaiseNotifyPropertyChanged(nameof(this.CanDeleteCollection));
			}
		}

		public bool IsCollectionUpdating
		{
			get { return this._isCollectionUpdating; }
			set
			{
				this._isCollectionUpdating = value;
				this.RaiseNotifyPropertyChanged(nameof(this.IsCollectionUpdating));
			}
		}

		/// <summary>
		/// Decides the shape of Breadcrumbs, which are posted once per activation after the first
		/// refresh.
		/// </summary>
		public bool IsCollectionOwnedByCurrentUser
		{
			get { return this._isCollectionOwnedByCurrentUser; }
			set
			{
				this._isCollectionOwnedByCurrentUser = value;
				this.RaiseNotifyPropertyChanged(nameof(this.IsCollectionOwnedByCurrentUser));
			}
		}

		public bool IsCollectionFavourites
		{
			get { return this._isCollectionFavourites; }
			set
			{
				this._isCollectionFavourites = value;
				this.RaiseNotifyPropertyChanged(nameof(this.IsCollectionFavourites));
			}
		}

		/// <summary>
		/// Reset to false on every refresh and set true only when the fetched base collection
		/// reports it is not available.
		/// </summary>
		public bool IsFollowedCollectionDeleted
		{
			get { return this._isFollowedCollectionDeleted; }
			set
			{
				this._isFollowedCollectionDeleted = value;
				this.RaiseNotifyPropertyChanged(nameof(this.IsFollowedCollectionDeleted));
			}
		}

		/// <summary>
		/// The parameter is passed on as a font id; anything that is not a string becomes null
		/// through the as cast.
		/// </summary>
		public ICommand ShowFontDetailCommand => this.CreateShowContentPageCommand<FontDetailPageConfiguration>(ContentPages.FontDetail, p => new FontDetailPageConfiguration(p as string));
		/// <summary>
		/// Each read of these properties builds a new command around the matching handler below;
		/// the Can... flags are separate properties for the view.
		/// </summary>
		public ICommand RenameCollectionCommand => new DelegatingCommand(this.RenameCollectionCommand_ExecuteAction);
		public ICommand DeleteCollectionCommand => new DelegatingCommand(this.DeleteCollectionCommand_ExecuteAction);
		public ICommand FollowCollectionCommand => new DelegatingCommand(this.FollowCollectionCommand_ExecuteAction);
		public ICommand CopyCollectionCommand => new DelegatingCommand(this.CopyCollectionCommand_ExecuteAction);
		public ICommand UnfollowCollectionCommand => new DelegatingCommand(this.UnfollowCollectionCommand_ExecuteAction);

		#endregion

		#region Nested Types

		/// <summary>
		/// Holds font families, not collection items; it is cleared and refilled under
		/// _collectionItemsSourceLock by UpdateCollectionItemsInViewModel.
		/// </summary>
		public UpdatableObservableCollection<FontFamilyViewModel> CollectionItemsSource { get; } = new UpdatableObservableCollection<FontFamilyViewModel>();

		#endregion

		#region Fields

		/// <summary>
		/// Starts on the first entry of SortingOptions, so the first rebuild sorts A to Z.
		/// </summary>
		private string _sortingKey = "az";

		private string _collectionId;
		private string _collectionHash;
		private string _collectionTitle;
		private string _collectionOwnerName;
		private string _collectionInfoString;
		private string _collectionShareUrl;
		private bool _canDeleteCollection;
		private bool _canRenameCollection;
		private bool _canFollowCollection;
		private bool _canCopyCollection;
		private bool _canUnfollowCollection;
		private bool _isCollectionUpdating;
		private bool _isCollectionOwnedByCurrentUser;
		private bool _isCollectionFavourites;
		private bool _isFollowedCollectionDeleted;

		/// <summary>
		/// The same lock is registered with WPF binding in the constructor, so the binding and the
		/// rebuild never touch CollectionItemsSource at once.
		/// </summary>
		private readonly object _collectionItemsSourceLock = new object();
		/// <summary>
		/// Items from the last refresh, kept unsorted so any sort key can be applied without going
		/// back to the session.
		/// </summary>
		private IEnumerable<UserCollectionItemViewModel> _cachedCollectionItems;

		private static readonly ILog Logger = LogManager.GetLogger(typeof(CollectionBrowserPage));

		private readonly Container _container;
		private readonly ApplicationAuthSession _authSession;

		#endregion


		#region Constructors

		/// <summary>
		/// The session must be an ApplicationAuthSession; any other type, or null, throws
		/// ArgumentNullException.
		/// </summary>
		public CollectionBrowserViewModel(Container container, IAuthSession authSession)
		{
			this._container = container;
			if (authSession is ApplicationAuthSession appAuthSession) this._authSession = appAuthSession;
			else throw new ArgumentNullException(nameof(authSession));

			this.PropertyChanged += this.CollectionBrowserViewModel_PropertyChanged;
			// Lets CollectionItemsSource be changed from threads other than the UI thread, which
			// happens after the ConfigureAwait(false) awaits in this class.
			BindingOperations.EnableCollectionSynchronization(this.CollectionItemsSource, this._collectionItemsSourceLock);
			this.Activated += this.CollectionBrowserViewModel_Activated;
			this.Deactivated += this.CollectionBrowserViewModel_Deactivated;
		}

		#endregion


		#region ContentPageViewModelBase Implementation

		/// <summary>
		/// Order matters: id and hash are set first because RefreshCollectionDataAsync reads them,
		/// the list is built from the cache that refresh fills, and the breadcrumbs use the title
		/// and ownership it sets.
		/// </summary>
		protected override async Task ActivateContentPageWithConfigurationAsync(CollectionBrowserPageConfiguration configuration, CancellationToken token = default(CancellationToken))
		{
			this.CollectionId = configuration.CollectionId;
			this.CollectionHash = configuration.CollectionHash;

			try
			{
				await this.RefreshCollectionDataAsync(isExternalLink: configuration.IsExternalLink, token: token).ConfigureAwait(false);
				this.UpdateCollectionItemsInViewModel();

				this.PostViewModelMessage(UpdateMainWindowMessage.CreateBreadcrumbsUpdateMessage(this.Breadcrumbs));

				// Subscribed only after a full load, so a cancelled or redirected activation
				// leaves no handler attached.
				this._authSession.UserCollections.CollectionRecordChanged += this.UserCollections_CollectionRecordChanged;
			}
			catch (OperationCanceledException)
			{
				// Reached both for a cancelled token and when the refresh redirected to the
				// curated detail page; the list, breadcrumbs and subscription are then skipped.
				return;
			}
			finally
			{
				// Runs on success, cancellation and any other exception alike, so the page never
				// stays in the loading state.
				this.LoadingTracker.SetCompleted();
			}
		}

		protected override void DeactivateContentPage()
		{
			// Undoes the subscription from activation; removing a handler that was never added has
			// no effect, so a cancelled activation is harmless here.
			this._authSession.UserCollections.CollectionRecordChanged -= this.UserCollections_CollectionRecordChanged;

			base.DeactivateContentPage();
		}

		#endregion

		#region Event Handlers (Object)

		/// <summary>
		/// Loads the record for CollectionId and CollectionHash, copies its display fields, sets
		/// the permission flags and fills _cachedCollectionItems, which callers then render with
		/// UpdateCollectionItemsInViewModel.
		/// </summary>
		private async Task RefreshCollectionDataAsync(bool isExternalLink = false, CancellationToken token = default(CancellationToken))
		{
			var collection = await this._authSession.UserCollections.LookupOrGetCollectionViewModelAsync(this.CollectionId, this.CollectionHash, token: token).ConfigureAwait(false);
			// A curated collection opened from an external link goes to its own page instead;
			// throwing OperationCanceledException stops the rest of activation, which catches it.
			if (collection.IsCurated && isExternalLink)
			{
				this.PostViewModelMessage(this.CreateShowContentPageMessage(ContentPages.CuratedCollectionDetail, new CuratedCollectionDetailConfiguration(collection)));
				throw new OperationCanceledException();
			}

			this.CollectionTitle = collection.Title;
			this.CollectionOwnerName = collection.OwnerName;
			this.CollectionInfoString = this.BuildUserCollectionInfoString(collection);
			this.CollectionShareUrl = collection.Link;
			this.IsCollectionOwnedByCurrentUser = this._authSession.IsCurrentUser(collection.OwnerId);
			this.IsCollectionFavourites = collection.IsFavourites;
			this.IsFollowedCollectionDeleted = false;

			// Copy is allowed by default and turned off only for the user's own non-proxy
			// collections. For example, someone else's ordinary collection gives follow and copy
			// but no rename, delete or unfollow; the user's own proxy gives rename, unfollow and
			// copy; the user's own favourites allow none of these.
			this.CanCopyCollection = true;
			if (this.IsCollectionOwnedByCurrentUser)
			{
				if (collection.IsProxy)
				{
					this.CanRenameCollection = true;
					this.CanDeleteCollection = false;
					this.CanFollowCollection = false;
					this.CanUnfollowCollection = true;
				}
				else
				{
					this.CanRenameCollection = !collection.IsFavourites;
					this.CanDeleteCollection = !collection.IsFavourites;
					this.CanFollowCollection = false;
					this.CanCopyCollection = false;
					this.CanUnfollowCollection = false;
				}
			}
			else
			{
				this.CanRenameCollection = collection.IsProxy;
				this.CanDeleteCollection = false;
				this.CanFollowCollection = !collection.IsProxy;
				this.CanUnfollowCollection = collection.IsProxy;
			}

			this._cachedCollectionItems = collection.CollectionItems;
			// Proxies and collections owned by others take their items from the underlying
			// collection, not from the record in the session.
			if (collection.IsProxy || !this._authSession.IsCurrentUser(collection.OwnerId))
			{
				// A proxy points to its parent and is fetched without a hash; a foreign collection
				// is fetched by its own id.
				var parentCollectionId = collection.IsProxy ? collection.ParentCollectionId : collection.Id;
				if (parentCollectionId != null)
				{
					// Someone else's collection is fetched with the hash its link carried.
					var baseCollectionObject = await this._authSession.UserCollections.GetCollectionAsync(parentCollectionId, collection.IsProxy ? null : this.CollectionHash, token: token).ConfigureAwait(false);
					this._cachedCollectionItems = UserCollectionViewModel.CreateFromDataObject(baseCollectionObject, true).CollectionItems;
					this.IsFollowedCollectionDeleted = !baseCollectionObject.IsAvailable;
				}
				else
				{
					// The items from the session record stay in the cache in this case, so the
					// page still shows something.
					Logger.Error("UserCollection has neither ID or ParentID, probably some issue with data.");
				}
			}
		}

		/// <summary>
		/// Own proxies credit the parent's owner, own collections show counts, and others credit
		/// their owner, with Anonymous for a missing name.
		/// </summary>
		private string BuildUserCollectionInfoString(UserCollectionViewModel userCollection)
		{
			if (this._authSession.IsCurrentUser(userCollection.OwnerId))
			{
				if (userCollection.IsProxy)
				{
					return Translator.TranslateFormat("Collection by <b>{0}</b>", userCollection.ParentOwnerName ?? Translator.Translate("Anonymous"));
				}

				var infoStrings = new LinkedList<string>();
				if (userCollection.FamiliesCount > 0) infoStrings.AddLast(Translator.TranslateNum("{0} family", "{0} families", userCollection.FamiliesCount));
				if (userCollection.FollowersCount > 0) infoStrings.AddLast(Translator.TranslateNum("{0} follower", "{0} followers", userCollection.FollowersCount));
				if (userCollection.CopiesCount > 0) infoStrings.AddLast(Translator.TranslateNum("{0} copy", "{0} copies", userCollection.CopiesCount));

				// Zero counts are left out and the rest joined by three spaces, e.g. 12 families,
				// 0 followers and 3 copies give "12 families   3 copies"; all zero gives an empty
				// string.
				return string.Join("   ", infoStrings);
			}

			return Translator.TranslateFormat("Collection by <b>{0}</b>", userCollection.OwnerName ?? Translator.Translate("Anonymous"));
		}

		/// <summary>
		/// Rebuilds the visible list from _cachedCollectionItems in the current sort order; a null
		/// cache leaves the list empty.
		/// </summary>
		private void UpdateCollectionItemsInViewModel()
		{
			lock (this._collectionItemsSourceLock)
			{
				this.CollectionItemsSource.Clear();
				// The ordering is deferred LINQ, so the sort actually runs in the foreach below,
				// still under the lock.
				var sortedItems = this.GetOrderedCollectionItems(this._cachedCollectionItems);
				if (sortedItems != null)
				{
					foreach (var collectionItem in sortedItems)
					{
						CollectionItemsSource.AddOrUpdate(collectionItem.FontFamily);
					}
				}
			}
			// Sent after the lock is released so the view lays out the finished list.
			this.SendControlMessage("grid.updateLayout", null);
		}

		#endregion

		#region Event Handlers (ViewModel)

		/// <summary>
		/// Only a SortingKey change triggers a rebuild; other property changes of this view model
		/// are ignored.
		/// </summary>
		private void CollectionBrowserViewModel_PropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
		{
			if (sender is CollectionBrowserViewModel && eventArgs.PropertyName == nameof(CollectionBrowserViewModel.SortingKey))
			{
				this.UpdateCollectionItemsInViewModel();
			}
		}

		/// <summary>
		/// After the ConfigureAwait(false) refresh the rebuild can continue on a pool thread, which
		/// the lock around CollectionItemsSource allows for.
		/// </summary>
		private async void UserCollections_CollectionRecordChanged(object sender, CollectionRecordChangedEventArgs eventArgs)
		{
			// Only update if this collection instance
			if (eventArgs.CollectionId == this.CollectionId)
			{
				// A rename, follow or copy changes the record and needs a refresh from the session;
				// a delete only re-renders the cached items.
				if (eventArgs.ChangeType == CollectionRecordChangedEventArgs.ChangeTypes.Created ||
					eventArgs.ChangeType == CollectionRecordChangedEventArgs.ChangeTypes.Renamed)
				{
					await this.RefreshCollectionDataAsync().ConfigureAwait(false);
				}
				this.UpdateCollectionItemsInViewModel();
			}
		}

		/// <summary>
		/// The dialog runs the rename itself through AsyncAction with the current id and shows the
		/// current title as the starting value; this handler does not read the result.
		/// </summary>
		private async void RenameCollectionCommand_ExecuteAction()
		{
			var windowService = this._container.GetInstance<IMvvmWindowService>();
			var dialog = this._container.GetInstance<TextInputDialogViewModel>();
			dialog.Title = Translator._("Rename User Collection");
			dialog.InputCaption = Translator._("Collection Name:");
			dialog.ActionCaption = Translator._("Rename Collection");
			dialog.Value = this.CollectionTitle;
			dialog.AsyncAction = newCollectionName => this.InternalRenameCollectionAsync(this.CollectionId, newCollectionName);
			await windowService.ShowDialogAsync(dialog, this).ConfigureAwait(false);
		}

		/// <summary>
		/// Returns the id of the renamed collection as the dialog's action result.
		/// </summary>
		private async Task<object> InternalRenameCollectionAsync(string id, string newName)
		{
			var renamedCollection = await this._authSession.UserCollections.RenameCollectionAsync(id, newName).ConfigureAwait(false);
			return renamedCollection.Id;
		}

		/// <summary>
		/// The confirmation cannot be dismissed; only the Delete Collection button, which returns
		/// Yes, deletes.
		/// </summary>
		private async void DeleteCollectionCommand_ExecuteAction()
		{
			var windowService = this._container.GetInstance<IMvvmWindowService>();

			var confirmDialog = this._container.GetInstance<SolrelioDialogViewModel>();
			confirmDialog.Title = Translator.Translate("Delete Collection");
			confirmDialog.Message = Translator.Translate("Do you really want to delete this collection?");
			confirmDialog.IsCancelable = false;
			confirmDialog.AddButton(Translator.Translate("Cancel"), MvvmDialogResult.Cancel);
			confirmDialog.AddButton(Translator.Translate("Delete Collection"), MvvmDialogResult.Yes);

			if (windowService.ShowDialog(confirmDialog, this) == MvvmDialogResult.Yes)
			{
				// On success the page leaves for the Rentals page, as the deleted collection can
				// no longer be shown.
				await this._authSession.UserCollections.DeleteCollectionAsync(this.CollectionId).ConfigureAwait(true);
				this.PostViewModelMessage(this.CreateShowContentPageMessage(ContentPages.Rentals));
			}
		}

		private async void FollowCollectionCommand_ExecuteAction()
		{
			// Following needs a signed-in user; if the sign-in check fails, nothing is sent.
			var isLoggedIn = await this._authSession.EnsureLoggedInAsync(true).ConfigureAwait(true);
			if (!isLoggedIn)
			{
				return;
			}

			await this._authSession.UserCollections.FollowCollectionAsync(this.CollectionId).ConfigureAwait(true);
		}

		private async void CopyCollectionCommand_ExecuteAction()
		{
			await this.CopyCollectionAsync().ConfigureAwait(true);
		}

		/// <summary>
		/// Returns the id of the new copy and opens it, or null when the user is not signed in, the
		/// dialog ends without Ok or no string id came back.
		/// </summary>
		private async Task<string> CopyCollectionAsync()
		{
			var isLoggedIn = await this._authSession.EnsureLoggedInAsync(true).ConfigureAwait(true);
			if (!isLoggedIn)
			{
				return null;
			}

			var windowService = this._container.GetInstance<IMvvmWindowService>();
			var copyDialog = this._container.GetInstance<TextInputDialogViewModel>();
			copyDialog.Title = Translator._("Copy Shared Collection");
			copyDialog.InputCaption = Translator._("Collection Name:");
			copyDialog.ActionCaption = Translator._("Copy Collection");
			copyDialog.Value = this.CollectionTitle;
			// The copy is made inside the dialog's AsyncAction, whose returned id comes back as
			// ActionResult.
			copyDialog.AsyncAction = copiedCollectionName => this.InternalCopyCollectionActionAsync(this.CollectionId, copiedCollectionName);
			var dialogResult = await windowService.ShowDialogAsync(copyDialog, this).ConfigureAwait(false);
			if (dialogResult == MvvmDialogResult.Ok && copyDialog.ActionResult is string collectionId)
			{
				// The copy is opened as a plain collection, with no hash and not as an external
				// link.
				this.PostViewModelMessage(this.CreateShowContentPageMessage(ContentPages.CollectionBrowser, new CollectionBrowserPageConfiguration(collectionId, null, false)));
				return collectionId;
			}

			return null;
		}

		/// <summary>
		/// Returns the new collection's id so CopyCollectionAsync can open it.
		/// </summary>
		private async Task<object> InternalCopyCollectionActionAsync(string id, string copiedCollectionName)
		{
			var copiedCollectionMetadata = await this._authSession.UserCollections.CopyCollectionAsync(id, copiedCollectionName).ConfigureAwait(false);
			return copiedCollectionMetadata.Id;
		}

		/// <summary>
		/// Yes copies and then unfollows, Ok only unfollows, and any other result, such as closing
		/// the dialog, does nothing.
		/// </summary>
		private async void UnfollowCollectionCommand_ExecuteAction()
		{
			var windowService = this._container.GetInstance<IMvvmWindowService>();
			var unfollowDialog = this._container.GetInstance<SolrelioDialogViewModel>();
			unfollowDialog.Title = Translator.Translate("Unfollow Collection");
			unfollowDialog.Message = Translator.Translate("Are you sure you want to unfollow this collection? Unfollowing a collection will remove it from your library. You can still make a copy to edit the collection as your own.");
			unfollowDialog.IsCancelable = true;
			unfollowDialog.AddButton(Translator.Translate("Copy & Unfollow"), MvvmDialogResult.Yes);
			unfollowDialog.AddButton(Translator.Translate("Unfollow"), MvvmDialogResult.Ok);
			var unfollowResult = windowService.ShowDialog(unfollowDialog, this);
			if (unfollowResult == MvvmDialogResult.Yes)
			{
				var collectionCopyId = await this.CopyCollectionAsync().ConfigureAwait(true);
				// A null id means the copy did not happen, so the collection stays followed.
				if (collectionCopyId != null)
				{
					await this._authSession.UserCollections.UnfollowCollectionAsync(this.CollectionId).ConfigureAwait(true);
					this.PostViewModelMessage(this.CreateShowContentPageMessage(ContentPages.CollectionBrowser, new CollectionBrowserPageConfiguration(collectionCopyId, null, false)));
				}
			}
			else if (unfollowResult == MvvmDialogResult.Ok)
			{
				await this._authSession.UserCollections.UnfollowCollectionAsync(this.CollectionId).ConfigureAwait(true);
				this.PostViewModelMessage(this.CreateShowContentPageMessage(ContentPages.Rentals));
			}
		}

		/// <summary>
		/// The item-change subscription is tied to the Activated and Deactivated events and to the
		/// configured id, not to the CollectionId property.
		/// </summary>
		private void CollectionBrowserViewModel_Activated(object sender, EventArgs e)
		{
			if (this.Configuration.CollectionId != null && this._authSession != null)
			{
				this._authSession.UserCollections.CollectionItemChanged += this.UserCollection_CollectionItemChanged;
			}
		}

		private void CollectionBrowserViewModel_Deactivated(object sender, EventArgs e)
		{
			if (this.Configuration.CollectionId != null && this._authSession != null)
			{
				this._authSession.UserCollections.CollectionItemChanged -= this.UserCollection_CollectionItemChanged;
			}
		}

		/// <summary>
		/// Ignores changes to other collections and keeps IsCollectionUpdating set while an add or
		/// remove is pending.
		/// </summary>
		private async void UserCollection_CollectionItemChanged(object sender, CollectionItemChangedEventArgs e)
		{
			if (e.CollectionId != this.Configuration.CollectionId)
			{
				return;
			}

			// Error and any unknown change type also clear the updating flag, so a failed change
			// never leaves the indicator on.
			switch (e.ChangeType)
			{
				case CollectionItemChangedEventArgs.ChangeTypes.BeingAdded:
				case CollectionItemChangedEventArgs.ChangeTypes.BeingRemoved:
					this.IsCollectionUpdating = true;
					break;

				case CollectionItemChangedEventArgs.ChangeTypes.Confirmed:
				case CollectionItemChangedEventArgs.ChangeTypes.Error:
				default:
					this.IsCollectionUpdating = false;
					break;
			}

			// The list is rebuilt only once the change is confirmed. The session then holds a new
			// record for the collection, so its items are read again first.
			if (e.ChangeType == CollectionItemChangedEventArgs.ChangeTypes.Confirmed)
			{
				await this.RefreshCollectionDataAsync().ConfigureAwait(true);
				this.UpdateCollectionItemsInViewModel();
			}
		}

		#endregion

		#region Composition

		/// <summary>
		/// Returns a lazily sorted sequence, or null for a null input; the sortingKey argument
		/// overrides SortingKey when given.
		/// </summary>
		private IEnumerable<UserCollectionItemViewModel> GetOrderedCollectionItems(IEnumerable<UserCollectionItemViewModel> collection, string sortingKey = null)
		{
			if (collection == null)
			{
				return null;
			}

			switch (sortingKey ?? this.SortingKey)
			{
				case "az":
					// Items with no font family have a null name, and null sorts before any name
					// here.
					return collection.OrderBy(ci => ci.FontFamily?.Name);
				case "release-date":
					// Newest first; items with no publish date go to the end.
					return collection.OrderByDescending(ci => ci.FontFamily?.PublishDate);
				default:
					// Reached by any key outside SortingOptions, including one set through
					// SortingKey.
					throw new ArgumentOutOfRangeException(nameof(sortingKey), "Unsupported sorting key.");
			}
		}

		#endregion
	}
}
