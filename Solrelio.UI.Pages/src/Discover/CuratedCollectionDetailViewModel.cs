/*
 * Drives the detail page for one curated collection: it loads or receives the collection, copies
 * its fields into bindable properties, and lists its items in a chosen order. On activation it
 * subscribes to the session's user collections, and it unsubscribes on deactivation, so the
 * follow, copy and unfollow buttons track changes to the user's library and to the login state.
 * Items are cached from the loaded collection and rebuilt into CollectionItemsSource under a
 * shared lock whenever the sort key changes, so a load that finishes off the UI thread can still
 * update the bound list. The follow, copy and unfollow commands call the auth session's collection
 * API and wrap each call in FollowOperationTracker. After a copy, the collection browser opens on
 * the new copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using Belvodex.Commons.Data;
using Belvodex.Gettext.Utilities;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Messages;
using Belvodex.MVVM.Wpf;
using Solrelio.API.Collections;
using Solrelio.API.Common.DataObjects;
using Solrelio.Auth;
using Solrelio.UI.Common;
using Solrelio.UI.Common.Dialogs;
using Solrelio.UI.Common.ViewModels;
using Solrelio.UI.Components.Controls.Dialogs;
using Solrelio.UI.Pages.Collections;
using Solrelio.UI.Pages.Messages;
using Solrelio.UI.Pages.Store;
using SimpleInjector;
using Container = SimpleInjector.Container;

namespace Solrelio.UI.Pages.Discover
{
	[WpfView(typeof(CuratedCollectionDetailPage))]
	public sealed class CuratedCollectionDetailViewModel : ContentPageViewModelBase<CuratedCollectionDetailConfiguration>
	{
		/// <summary>
		/// Shown through CollectionImageAssetUrl whenever the collection has no logo URI.
		/// </summary>
		private const string DEFAULT_LOGO_IMAGE_URI = "pack://application:,,,/Solrelio.SharedResources;component/Resources/Images/CuratedCollectionDefault.png";

		#region ~ Properties ~

		/// <summary>
		/// Rebuilt on each read, so the last crumb shows the current title, or "Loading..." while
		/// the title is null. Only the third crumb has a command, which returns to the curated
		/// collections browser.
		/// </summary>
		public override Tuple<ICommand, string>[] Breadcrumbs => new[]
			{
				new Tuple<ICommand, string>(null, Translator.Translate("Store")),
				new Tuple<ICommand, string>(null, Translator.Translate("Discover")),
				new Tuple<ICommand, string>(this.ShowCuratedCollectionsBrowserCommand, Translator.Translate("Curated Collections")),
				new Tuple<ICommand, string>(null, this.CollectionTitle ?? Translator.Translate("Loading..."))
			};

		public override ContentPages ContentPage => ContentPages.CuratedCollectionDetail;

		/// <summary>
		/// These three flags are set together by UpdateFollowButtonVisibility. Their setters raise
		/// a change notification even when the value is unchanged.
		/// </summary>
		public bool CanFollowCollection
		{
			get
			{
				return this._canFollowCollection;
			}
			set
			{
				this._canFollowCollection = value;
				this.RaiseNotifyPropertyChanged(nameof(this.CanFollowCollection));
			}
		}

		public bool CanCopyCollection
		{
			get
			{
				return this._canCopyCollection;
			}
			set
			{
				this._canCopyCollection = value;
				this.RaiseNotifyPropertyChanged(nameof(this.CanCopyCollection));
			}
		}

		public bool CanUnfollowCollection
		{
			get
			{
				return this._canUnfollowCollection;
			}
			set
			{
				this._canUnfollowCollection = value;
				this.RaiseNotifyPropertyChanged(nameof(this.CanUnfollowCollection));
			}
		}

		/// <summary>
		/// The keys here must match the cases in GetOrderedCollectionItems, which throws for any
		/// other key.
		/// </summary>
		public IList<KeyValuePair<string, string>> SortingOptions { get; } = new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string, string>("sort-order", Translator.Translate("Sort List Order")),
				new KeyValuePair<string, string>("az", Translator.Translate("Sort A-Z")),
				new KeyValuePair<string, string>("release-date", Translator.Translate("Sort Release Date")),
			};

		/// <summary>
		/// Setting a key raises PropertyChanged, which this view model's own handler turns into a
		/// re-sort of CollectionItemsSource. An unknown key makes that re-sort throw.
		/// </summary>
		public string SortingKey
		{
			get
			{
				return this._sortingKey;
			}
			set
			{
				this._sortingKey = value;
				this.RaiseNotifyPropertyChanged(nameof(this.SortingKey));
			}
		}

		public string CollectionId
		{
			get
			{
				return this._collectionId;
			}
			set
			{
				this._collectionId = value;
				this.RaiseNotifyPropertyChanged(nameof(this.CollectionId));
			}
		}

		public string CollectionTitle
		{
			get
			{
				return this._collectionTitle;
			}
			set
			{
				this._collectionTitle = value;
				this.RaiseNotifyPropertyChanged(nameof(this.CollectionTitle));
			}
		}

		public string CollectionImageAssetUrl
		{
			get
			{
				return this._collectionImageAssetUrl ?? DEFAULT_LOGO_IMAGE_URI;
			}
			set
			{
				this._collectionImageAssetUrl = value;
				this.RaiseNotifyPropertyChanged(nameof(this.CollectionImageAssetUrl));
			}
		}

		/// <summary>
		/// Bound list. Every change to it takes _collectionItemsSourceLock, which is registered
		/// with WPF in the constructor.
		/// </summary>
		public UpdatableObservableCollection<UserCollectionItemViewModel> CollectionItemsSource { get; } = new UpdatableObservableCollection<UserCollectionItemViewModel>();

		/// <summary>
		/// Counts each item as one family and adds up StylesCount, using 0 when FontFamily is null.
		/// For example, three items with 4, 2 and no family give 3 families and 6 fonts. The
		/// property raises no notification on its own, so PopulateViewModel raises it after the
		/// list is filled.
		/// </summary>
		public string CollectionTotalInfoString
		{
			get
			{
				int familiesCount = 0;
				int fontsCount = 0;
				foreach(UserCollectionItemViewModel collectionItem in this.CollectionItemsSource){
					familiesCount += 1;
					fontsCount += collectionItem.FontFamily?.StylesCount ?? 0;
				}
				return Translator.TranslateNum("{0} family", "{0} families", familiesCount)+" "+Translator.TranslateNum("{0} font", "{0} fonts", fontsCount);
			}
		}

		public string CollectionOwnerId
		{
			get
			{
				return this._collectionOwnerId;
			}
			set
			{
				this._collectionOwnerId = value;
				this.RaiseNotifyPropertyChanged(nameof(this.CollectionOwnerId));
			}
		}

		public string CollectionOwnerNameString
		{
			get
			{
				return this._collectionOwnerNameString;
			}
			set
			{
				this._collectionOwnerNameString = value;
				this.RaiseNotifyPropertyChanged(nameof(this.CollectionOwnerNameString));
			}
		}

		public string CollectionDescription
		{
			get
			{
				return this._collectionDescription;
			}
			set
			{
				this._collectionDescription = value;
				this.RaiseNotifyPropertyChanged(nameof(this.CollectionDescription));
			}
		}

		public string CollectionWebsite
		{
			get
			{
				return this._collectionWebsite;
			}
			set
			{
				this._collectionWebsite = value;
				this.RaiseNotifyPropertyChanged(nameof(this.CollectionWebsite));
			}
		}

		public string CollectionShareUrl
		{
			get
			{
				return this._collectionShareUrl;
			}
			set
			{
				this._collectionShareUrl = value;
				this.RaiseNotifyPropertyChanged(nameof(this.CollectionShareUrl));
			}
		}

		/// <summary>
		/// Busy state shared by follow, copy and unfollow. Each operation begins it and ends it in
		/// a finally block, so it is released when the call fails too.
		/// </summary>
		public ObservableProgressTracker FollowOperationTracker { get; } = new ObservableProgressTracker(false);

		#endregion

		#region ~ Commands ~

		/// <summary>
		/// Each getter builds a new command object. ShowFontDetailCommand passes its parameter cast
		/// to string, which is null if the parameter is not a string.
		/// </summary>
		public ICommand ShowCuratedCollectionsBrowserCommand => this.CreateShowContentPageCommand(ContentPages.CuratedCollectionsBrowser, p => new CuratedCollectionsBrowserConfiguration());
		public ICommand ShowFontDetailCommand                => this.CreateShowContentPageCommand(ContentPages.FontDetail, p => new FontDetailPageConfiguration(p as string));
		public ICommand FollowCollectionCommand              => new DelegatingCommand(this.FollowCollectionCommand_ExecuteAction);
		public ICommand CopyCollectionCommand                => new DelegatingCommand(this.CopyCollectionCommand_ExecuteAction);
		public ICommand UnfollowCollectionCommand            => new DelegatingCommand(this.UnfollowCollectionCommand_ExecuteAction);
		public ICommand NavigateToUrlCommand                 => this.CreateNavigateToUrlCommand();

		#endregion

		#region ~ Fields ~

		private string _sortingKey = "sort-order";
		private bool _canFollowCollection;
		private bool _canCopyCollection;
		private bool _canUnfollowCollection;
		private string _collectionId;
		private string _collectionTitle;
		private string _collectionImageAssetUrl;
		private string _collectionOwnerId;
		private string _collectionOwnerNameString;
		private string _collectionDescription;
		private string _collectionWebsite;
		private string _collectionShareUrl;

		private readonly object _collectionItemsSourceLock = new object();
		private readonly Container _container;
		/// <summary>
		/// Held as ApplicationAuthSession because its UserCollections and login members are used.
		/// The cast yields null for any other IAuthSession.
		/// </summary>
		private readonly ApplicationAuthSession _authSession;
		/// <summary>
		/// Items of the last populated collection, in their source order. They are kept so that a
		/// sort change can rebuild the list without a reload.
		/// </summary>
		private IEnumerable<UserCollectionItemViewModel> _cachedCollectionItems;

		#endregion

		#region ~ Constructors ~

		public CuratedCollectionDetailViewModel(Container container, IAuthSession authSession)
		{
			this._container   = container;
			this._authSession = authSession as ApplicationAuthSession;

			// Lets WPF read and track CollectionItemsSource on the UI thread while the list is
			// changed on other threads, as long as every change holds this lock.
			BindingOperations.EnableCollectionSynchronization(this.CollectionItemsSource, this._collectionItemsSourceLock);
			// Listens to its own property changes so that a new SortingKey re-sorts the items.
			this.PropertyChanged += this.CuratedCollectionDetailViewModel_PropertyChanged;
		}

		#endregion

		#region ~ Message handling ~

		/// <summary>
		/// With a loaded view model in the configuration, the page fills at once and no fetch is
		/// made. Otherwise the id is stored and RefreshContentPageAsync loads the collection.
		/// </summary>
		protected override Task ActivateContentPageWithConfigurationAsync(CuratedCollectionDetailConfiguration configuration, CancellationToken cancellationToken = default(CancellationToken))
		{
			// Matched by the unsubscribe in DeactivateContentPage. Following or unfollowing
			// changes UserCollections, which refreshes the button states.
			this._authSession.UserCollections.CollectionChanged += this.UserCollections_CollectionChanged;

			if(configuration.CollectionViewModel != null){
				this.CollectionId = configuration.CollectionViewModel.Id;
				this.PopulateViewModel(configuration.CollectionViewModel);
				return Task.CompletedTask;
			}

			this.CollectionId = configuration.CuratedCollectionId;
			return this.RefreshContentPageAsync(cancellationToken);
		}

		protected override void DeactivateContentPage()
		{
			this._authSession.UserCollections.CollectionChanged -= this.UserCollections_CollectionChanged;
			base.DeactivateContentPage();
		}

		/// <summary>
		/// Looks the collection up by CollectionId. The await does not return to the UI thread,
		/// which is why the item list is changed only under the synchronized lock. A cancellation
		/// is swallowed and leaves LoadingTracker without SetCompleted.
		/// </summary>
		public override async Task RefreshContentPageAsync(CancellationToken token = new CancellationToken())
		{
			this.LoadingTracker.BeginProcessing();

			try{
				UserCollectionViewModel collection = await this._authSession.UserCollections.LookupOrGetCollectionViewModelAsync(this.CollectionId, null, token)
					.ConfigureAwait(false);

				this.PopulateViewModel(collection);

				this.LoadingTracker.SetCompleted(true);
			}
			catch(OperationCanceledException){}
		}

		/// <summary>
		/// A login or logout changes whether the user follows the parent collection, so the buttons
		/// are recomputed.
		/// </summary>
		protected override void DidReceivedViewModelMessage(IViewModelMessage viewModelMessage)
		{
			if(viewModelMessage is LoginStateChangedMessage){
				this.UpdateFollowButtonVisibility();
			}
		}

		#endregion

		#region ~ Methods ~

		/// <summary>
		/// Clears the list first, so a null or non-curated collection leaves the list empty while
		/// the other properties keep their old values. For a curated collection it copies the
		/// fields, stores the items, rebuilds the list in the current sort order and updates the
		/// buttons. It then posts new breadcrumbs, since the title is now known.
		/// </summary>
		private void PopulateViewModel(UserCollectionViewModel viewModel)
		{
			lock(this._collectionItemsSourceLock){
				this.CollectionItemsSource.Clear();
			}

			if(viewModel != null && viewModel.IsCurated){
				this.CollectionId = viewModel.Id;
				this.CollectionTitle = viewModel.Title;
				this.CollectionImageAssetUrl = viewModel.LogoAssetUri;
				this.CollectionOwnerId = viewModel.OwnerId;
				// The owner name goes into bold markup, with "Anonymous" used when the name is
				// null.
				this.CollectionOwnerNameString = Translator.TranslateFormat("Collection by <b>{0}</b>", viewModel.OwnerName ?? Translator._("Anonymous"));
				this.CollectionDescription = viewModel.Description;
				this.CollectionWebsite = viewModel.OwnerWebsite;
				this.CollectionShareUrl = viewModel.Link;

				this._cachedCollectionItems = viewModel.CollectionItems;
				this.UpdateCollectionItemsInViewModel();

				this.UpdateFollowButtonVisibility();

				this.RaiseNotifyPropertyChanged(nameof(this.CollectionTotalInfoString));

				this.PostViewModelMessage(UpdateMainWindowMessage.CreateBreadcrumbsUpdateMessage(this.Breadcrumbs));
			}
		}

		private void CuratedCollectionDetailViewModel_PropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
		{
			if(sender is CuratedCollectionDetailViewModel && eventArgs.PropertyName == nameof(this.SortingKey)){
				this.UpdateCollectionItemsInViewModel();
			}
		}

		private void UserCollections_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			this.UpdateFollowButtonVisibility();
		}

		/// <summary>
		/// Clears and refills the list under the lock. The ordering is lazy and runs inside the
		/// loop, so the sort also happens while the lock is held.
		/// </summary>
		private void UpdateCollectionItemsInViewModel()
		{
			lock(this._collectionItemsSourceLock){
				this.CollectionItemsSource.Clear();

				// Null while the collection still loads (a sort change can come first);
				// PopulateViewModel fills the list in the current order once it has arrived.
				if(this._cachedCollectionItems == null){
					return;
				}
				IEnumerable<UserCollectionItemViewModel> items = this.GetOrderedCollectionItems(this._cachedCollectionItems);
				foreach(UserCollectionItemViewModel item in items){
					this.CollectionItemsSource.AddOrUpdate(item);
				}
			}
		}

		/// <summary>
		/// Following counts as false when logged out, so Unfollow is hidden. Follow is shown unless
		/// the user already follows or owns the collection, and Copy is always enabled. For
		/// example, a logged-in user who neither follows nor owns the collection gets Follow and
		/// Copy on and Unfollow off.
		/// </summary>
		private void UpdateFollowButtonVisibility()
		{
			bool followingParentCollection = this._authSession.IsLoggedIn && this._authSession.UserCollections.IsFollowingParentCollection(this.CollectionId);
			this.CanFollowCollection = !followingParentCollection && !this._authSession.IsCurrentUser(this.CollectionOwnerId);
			this.CanCopyCollection = true;
			this.CanUnfollowCollection = followingParentCollection;
		}

		#region ~ Sorting methods ~

		private IEnumerable<UserCollectionItemViewModel> GetOrderedCollectionItems(IEnumerable<UserCollectionItemViewModel> collection, string sortingKey = null)
		{
			// An explicit sortingKey overrides SortingKey. "sort-order" sorts by SortOrder
			// ascending, "az" sorts by family name, and "release-date" puts the latest publish
			// dates first.
			string key = sortingKey ?? this.SortingKey;
			switch(key){
				case "sort-order":
					return collection.OrderBy(ci => ci.SortOrder);

				case "az":
					return collection.OrderBy(ci => ci.FontFamily?.Name);

				case "release-date":
					return collection.OrderByDescending(ci => ci.FontFamily?.PublishDate);

				default:
					throw new ArgumentOutOfRangeException(nameof(sortingKey), "Unsupported sorting key.");
			}
		}

		#endregion

		#region ~ Command handling ~

		/// <summary>
		/// Does nothing if the login prompt does not end logged in, or if the user owns the
		/// collection. The awaits resume on the UI thread.
		/// </summary>
		private async void FollowCollectionCommand_ExecuteAction()
		{
			if(!await this._authSession.EnsureLoggedInAsync(true).ConfigureAwait(true)) return;

			if(this._authSession.IsCurrentUser(this.CollectionOwnerId)) return;

			try{
				this.FollowOperationTracker.BeginProcessing();
				await this._authSession.UserCollections.FollowCollectionAsync(this.CollectionId).ConfigureAwait(true);
			}finally{
				this.FollowOperationTracker.EndProcessing();
			}
		}

		private async void CopyCollectionCommand_ExecuteAction()
		{
			await this.CopyCollectionAsync().ConfigureAwait(true);
		}

		/// <summary>
		/// Returns the new collection's id, or null if login fails, the dialog does not end with
		/// Ok, or its ActionResult is not a string. The dialog starts with the current title as the
		/// name, and its action runs the copy with whatever name the user enters.
		/// </summary>
		private async Task<string> CopyCollectionAsync()
		{
			if(!await this._authSession.EnsureLoggedInAsync(true).ConfigureAwait(true)) return null;

			IMvvmWindowService uiService = this._container.GetInstance<IMvvmWindowService>();
			TextInputDialogViewModel copyDialog = this._container.GetInstance<TextInputDialogViewModel>();

			copyDialog.Title = Translator._("Copy Shared Collection");
			copyDialog.InputCaption = Translator._("Collection Name:");
			copyDialog.ActionCaption = Translator._("Copy Collection");
			copyDialog.Value = this.CollectionTitle;
			copyDialog.AsyncAction = copiedCollectionName => this.InternalCopyCollectionActionAsync(this.CollectionId, copiedCollectionName);

			// On success it also opens the collection browser on the copy before returning the
			// copy's id.
			if(await uiService.ShowDialogAsync(copyDialog, this).ConfigureAwait(false) == MvvmDialogResult.Ok){
				if(copyDialog.ActionResult is string collectionCopyId){
					this.PostViewModelMessage(this.CreateShowContentPageMessage(ContentPages.CollectionBrowser, new CollectionBrowserPageConfiguration(collectionCopyId, null, false)));
					return collectionCopyId;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the copy's id as object to match the dialog's async action. The tracker is ended
		/// even when the copy fails.
		/// </summary>
		private async Task<object> InternalCopyCollectionActionAsync(string id, string copiedCollectionName)
		{
			try{
				this.FollowOperationTracker.BeginProcessing();

				var copyCollection = await this._authSession.UserCollections.CopyCollectionAsync(id, copiedCollectionName).ConfigureAwait(false);
				return copyCollection.Id;
			}finally{
				this.FollowOperationTracker.EndProcessing();
			}
		}

		/// <summary>
		/// Works on the user's own collection that follows this one, found by parent id; if there
		/// is none, there is nothing to unfollow. "Copy &amp; Unfollow" copies first and unfollows
		/// only when a copy id comes back, so cancelling the copy keeps the follow. "Unfollow"
		/// alone skips the copy, and any other result, such as cancel, does nothing.
		/// </summary>
		private async void UnfollowCollectionCommand_ExecuteAction()
		{
			UserCollectionViewModel userCollection = this._authSession.UserCollections.FindCollectionWithParentCollection(this.CollectionId);
			if(userCollection == null) return;

			IMvvmWindowService uiService = this._container.GetInstance<IMvvmWindowService>();
			SolrelioDialogViewModel unfollowSolrelioDialog = this._container.GetInstance<SolrelioDialogViewModel>();
			unfollowSolrelioDialog.Title      = Translator.Translate("Unfollow Collection");
			unfollowSolrelioDialog.Message    = Translator.Translate("Are you sure you want to unfollow this collection? Unfollowing a collection will remove it from your library. You can still make a copy to edit the collection as your own.");
			unfollowSolrelioDialog.IsCancelable = true;
			// Yes is used as the result for "Copy & Unfollow".
			unfollowSolrelioDialog.AddButton(Translator.Translate("Copy & Unfollow"), MvvmDialogResult.Yes);
			unfollowSolrelioDialog.AddButton(Translator.Translate("Unfollow"), MvvmDialogResult.Ok);

			MvvmDialogResult confirmResult = uiService.ShowDialog(unfollowSolrelioDialog, this);
			if(confirmResult == MvvmDialogResult.Yes){
				string collectionCopyId = await this.CopyCollectionAsync().ConfigureAwait(true);

				if(collectionCopyId != null){
					try{
						this.FollowOperationTracker.BeginProcessing();

						// The unfollow targets the id of the user's following collection, not the
						// curated CollectionId.
						await this._authSession.UserCollections.UnfollowCollectionAsync(userCollection.Id).ConfigureAwait(true);
						this.PostViewModelMessage(this.CreateShowContentPageMessage(ContentPages.CollectionBrowser, new CollectionBrowserPageConfiguration(collectionCopyId, null, false)));
					}finally{
						this.FollowOperationTracker.EndProcessing();
					}
				}
			}
			else if(confirmResult == MvvmDialogResult.Ok){
				try{
					this.FollowOperationTracker.BeginProcessing();
					await this._authSession.UserCollections.UnfollowCollectionAsync(userCollection.Id).ConfigureAwait(true);
				}finally{
					this.FollowOperationTracker.EndProcessing();
				}
			}
		}

		#endregion

		#endregion
	}
}
