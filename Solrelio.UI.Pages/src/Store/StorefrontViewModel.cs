/*
 * Drives the storefront page, which has a cached, filter-driven list of font families, a
 * promo-banner carousel and a set of curated collections. StorefrontDataSource loads families for
 * its ActiveFilterNode and caches each response under a key that includes the filter string. On
 * activation the page subscribes to favourites changes and loads the three sources concurrently.
 * Switching sub-view swaps the filter node and replaces the list contents. The view reports grid
 * column counts through UpdateItemsSourceForSquareGridColumnCount, which sets how many items the
 * limited wrappers expose, and the commands turn clicks into navigation messages for other content
 * pages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using Belvodex.Caching;
using Belvodex.Commons.Collections;
using Belvodex.Commons.Data;
using Belvodex.Commons.Extensions;
using Belvodex.Commons.Util;
using Belvodex.Gettext.Utilities;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Wpf;
using Solrelio.API;
using Solrelio.API.Collections;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Common;
using Solrelio.API.Common.DataObjects.Fonts;
using Solrelio.API.Common.DataObjects.Users;
using Solrelio.API.Services;
using Solrelio.Auth;
using Solrelio.Data.Collections;
using Solrelio.Data.Common.Collections;
using Solrelio.Data.Common.Models.Common;
using Solrelio.Data.Helpers;
using Solrelio.Data.Services;
using Solrelio.Services.Sharing;
using Solrelio.UI.Common;
using Solrelio.UI.Common.ViewModels;
using Solrelio.UI.Pages.Discover;
using Solrelio.UI.Pages.Store.ViewModels;
using log4net;

namespace Solrelio.UI.Pages.Store
{
    [WpfView(typeof(StorefrontPage))]
    public sealed class StorefrontViewModel : ListPageViewModelBase<StorefrontViewModel.StorefrontDataSource, StorefrontPageConfiguration>
    {
        /// <summary>
        /// Both the API request and the cache key are built from ActiveFilterNode at refresh time,
        /// so changing the node and then refreshing loads and caches a different filter's families.
        /// </summary>
        public class StorefrontDataSource : AbstractCachingApiBoundObservableCollection<FontFamilyDataObject, FontFamilyViewModel>
        {
            protected override string CacheEntityName { get; } = "StorefrontItems";

            private readonly IFontService _fontService;

            public FilterNode ActiveFilterNode { get; set; }

            /// <summary>
            /// The base collection receives STOREFRONT_ITEMS_LIMIT, which is 22.
            /// </summary>
            public StorefrontDataSource(ICacheFacade cacheFacade, IFontService fontService) : base(cacheFacade, STOREFRONT_ITEMS_LIMIT, null, true)
            {
                _fontService = fontService;
            }

            /// <summary>
            /// Runs on a cache miss. It turns the active filter node into a filter string and
            /// passes that string and limit to ListFontFamilies, forwarding the cancellation token.
            /// </summary>
            protected override async Task<IListResponse<FontFamilyDataObject>> LoadItemsFromApiOnCacheMissAsync(System.Threading.CancellationToken cancellationToken, CollectionRefreshModes refreshMode, int offset, int limit, string sortingKey, string searchText)
            {
                var filterString = FilterStringBuilder.Build(new IFilterNodeRef[] { ActiveFilterNode });
                return await ApiClient.ApiCall(() => _fontService.ListFontFamilies(
                    limit,
                    null,
                    filterString,
                    null,
                    null,
                    null,
                    0,
                    "small",
                    null,
                    cancellationToken), false).ConfigureAwait(false);
            }

            protected override FontFamilyViewModel ConvertDataObjectToCollectionItem(FontFamilyDataObject dataObject)
            {
                return FontFamilyViewModel.CreateFromDataObject(dataObject);
            }

            /// <summary>
            /// Appending the filter string gives each filter its own cache entry: with the same
            /// paging and sorting, the newest and bestsellers keys differ only after the colon, so
            /// one filter's cached page is not served for another.
            /// </summary>
            protected override string GetCacheKey(int offset, int limit, string sortingKey, string searchText)
            {
                var filterString = FilterStringBuilder.Build(new IFilterNodeRef[] { ActiveFilterNode });
                return base.GetCacheKey(offset, limit, sortingKey, searchText) + ":" + filterString;
            }

            /// <summary>
            /// Cached pages expire 600 seconds (ten minutes) after the local time at which this is
            /// called.
            /// </summary>
            protected override System.DateTimeOffset GetCacheAbsoluteExpiration()
            {
                return System.DateTimeOffset.Now.AddSeconds(600);
            }
        }

        #region Constructors

        public StorefrontViewModel(
            ICacheRegistry cacheRegistry,
            ICommonService commonService,
            IUserService userService,
            IFontService fontService,
            ISharingService sharingService,
            IDataService dataService,
            IAuthSession authSession
            ) : base(null)
        {
            _commonService = commonService;
            _userService = userService;
            _sharingService = sharingService;
            // An as-cast yields null for any other implementation. _dataService is dereferenced in
            // the next statement and _authSession on activation, so the supplied services must be
            // ApplicationDataService and ApplicationAuthSession.
            _dataService = dataService as ApplicationDataService;
            _authSession = authSession as ApplicationAuthSession;

            // The initial filter "promo.newest" matches the default _currentSubView, so the first
            // load and CurrentSubView agree.
            ItemsSource = new StorefrontDataSource(cacheRegistry["api-requests"], fontService)
            {
                ActiveFilterNode = _dataService.FindFilterNodeBySlugPath("promo.newest")
            };

            // The limited wrappers sit over the full collections, so the view sees only as many
            // items as the current Limit allows while the underlying collections keep every loaded
            // item.
            LimitedItemsSource = new LimitedObservableCollection<FontFamilyViewModel>(ItemsSource);
            CuratedCollectionItemsSource = new LimitedObservableCollection<UserCollectionViewModel>(_internalCuratedCollectionsCollection);

            //Enable collection synchronization
            BindingOperations.EnableCollectionSynchronization(ItemsSource, _itemsSourceLock);
            // Registering a lock per collection lets WPF bindings read these collections while
            // other threads change them, provided the writing code holds the same lock object, as
            // LoadAndPopulateCarouselAsync does.
            BindingOperations.EnableCollectionSynchronization(CarouselItemsSource, _carouselItemsSourceLock);
            BindingOperations.EnableCollectionSynchronization(_internalCuratedCollectionsCollection, _curatedCollectionItemsSourceLock);
        }

        #endregion

        #region Constants

        private const string SUBVIEW_NEWEST_KEY = "newest";
        private const string SUBVIEW_BESTSELLERS_KEY = "bestsellers";
        private const string SUBVIEW_WELLKEPTSECRETS_KEY = "wellkeptsecrets";

        private const int STOREFRONT_ITEMS_LIMIT = 22;
        /// <summary>
        /// Sets how many curated collections are requested per load; the view shows only as many as
        /// CuratedCollectionItemsSource.Limit allows.
        /// </summary>
        private const int CURATED_COLLECTIONS_ITEMS_LIMIT = 10;

        #endregion

        #region Private and Internal Properties

        private static readonly ILog Logger = LogManager.GetLogger(typeof(StorefrontViewModel));

        private readonly ICommonService _commonService;
        private readonly IUserService _userService;

        private readonly ISharingService _sharingService;

        private readonly ApplicationAuthSession _authSession;
        private readonly ApplicationDataService _dataService;

        /// <summary>
        /// Each lock object guards exactly one collection, paired in the constructor's
        /// EnableCollectionSynchronization calls.
        /// </summary>
        private readonly object _itemsSourceLock = new object();
        private readonly object _carouselItemsSourceLock = new object();
        private readonly object _curatedCollectionItemsSourceLock = new object();

        /// <summary>
        /// Backing list for CuratedCollectionItemsSource; it is filled here, and the view reaches
        /// it through the limited wrapper.
        /// </summary>
        private readonly ObservableCollection<UserCollectionViewModel> _internalCuratedCollectionsCollection = new ObservableCollection<UserCollectionViewModel>();

        #endregion

        #region Public Properties

        public LimitedObservableCollection<FontFamilyViewModel> LimitedItemsSource { get; }
        public LimitedObservableCollection<UserCollectionViewModel> CuratedCollectionItemsSource { get; }

        public override StorefrontDataSource ItemsSource { get; }

        public override ContentPages ContentPage { get; } = ContentPages.Storefront;

        public override IList<KeyValuePair<string, string>> SortingOptions { get; }

        /// <summary>
        /// Builds a new array and translates both labels on every read; neither crumb carries a
        /// command.
        /// </summary>
        public override Tuple<ICommand, string>[] Breadcrumbs
        {
            get
            {
                return new[]
                {
                    new Tuple<ICommand, string>(null, @"Store".Translate()),
                    new Tuple<ICommand, string>(null, @"Storefront".Translate())
                };
            }
        }

        /// <summary>
        /// Starts at the newest key to match the filter node set in the constructor.
        /// </summary>
        private string _currentSubView = SUBVIEW_NEWEST_KEY;

        public string CurrentSubView
        {
            get
            {
                return _currentSubView;
            }

            set
            {
                _currentSubView = value;
                RaiseNotifyPropertyChanged(nameof(CurrentSubView));
            }
        }

        public ObservableCollection<PromoBannerViewModel> CarouselItemsSource { get; } = new ObservableCollection<PromoBannerViewModel>();
        public ObservableProgressTracker CarouselItemsLoadingTracker { get; } = new ObservableProgressTracker(true);

        public ObservableProgressTracker CuratedCollectionsLoadingTracker { get; } = new ObservableProgressTracker(true);

        #endregion

        #region Commands

        /// <summary>
        /// Each command getter returns a new command instance on every read.
        /// </summary>
        public ICommand CarouselSlideClickCommand
        {
            get
            {
                return new DelegatingCommand<PromoBannerViewModel>(CarouselSlideClickCommand_ExecuteAction);
            }
        }

        public ICommand ShowNewestFontsCommand
        {
            get
            {
                return new DelegatingCommand(async () => { await SwitchStorefrontSubView(SUBVIEW_NEWEST_KEY).ConfigureAwait(true); });
            }
        }

        public ICommand ShowBestsellersCommand
        {
            get
            {
                return new DelegatingCommand(async () => { await SwitchStorefrontSubView(SUBVIEW_BESTSELLERS_KEY).ConfigureAwait(true); });
            }
        }

        public ICommand ShowWellKeptSecretsCommand
        {
            get
            {
                return new DelegatingCommand(async () => { await SwitchStorefrontSubView(SUBVIEW_WELLKEPTSECRETS_KEY).ConfigureAwait(true); });
            }
        }

        public ICommand ShowFontsBrowserCommand
        {
            get
            {
                return new DelegatingCommand<string>(ShowFontsBrowserCommand_ExecuteAction);
            }
        }

        public ICommand ShowCuratedCollectionsCommand
        {
            get
            {
                return this.CreateShowContentPageCommand(ContentPages.CuratedCollectionsBrowser);
            }
        }

        public ICommand ShowFontDetailCommand
        {
            get
            {
                return this.CreateShowContentPageCommand(ContentPages.FontDetail, p => new FontDetailPageConfiguration(p as string));
            }
        }

        public ICommand ShowCuratedCollectionDetailCommand
        {
            get
            {
                return this.CreateShowContentPageCommand(ContentPages.CuratedCollectionDetail, p => new CuratedCollectionDetailConfiguration(p as string));
            }
        }

        public ICommand ShareFontCommand
        {
            get
            {
                return _sharingService.ShareCommand;
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Sets the visible count from the column count the view reports. The font families grid
        /// gets two rows' worth, so 5 columns gives a Limit of 10; the curated grid gets one row,
        /// so 5 columns gives 5. Unknown tags change nothing.
        /// </summary>
        public void UpdateItemsSourceForSquareGridColumnCount(string gridTag, int columnCount)
        {
            switch (gridTag)
            {
                case "fontFamiliesGrid":
                    LimitedItemsSource.Limit = (columnCount * 2);
                    break;
                case "curatedCollectionsGrid":
                    CuratedCollectionItemsSource.Limit = columnCount;
                    break;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Subscribes before loading, so favourites changes during the loads are caught. It then
        /// starts the list, carousel and curated loads together and waits for all three. A failure
        /// in any task surfaces from Task.WhenAll after the others finish, and in that case the
        /// column-count message is not sent.
        /// </summary>
        protected override async Task ActivateContentPageWithConfigurationAsync(StorefrontPageConfiguration configuration, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            _authSession.UserCollections.FavouritesCollectionChanged += UserCollections_FavouritesCollectionChanged;

            var tasks = new[]
            {
                RefreshItemsSourceAsync(CollectionRefreshModes.PopulateOnce),
                LoadAndPopulateCarouselAsync(cancellationToken),
                LoadAndPopulateCuratedCollectionsAsync(cancellationToken)
            };

            await Task.WhenAll(tasks).ConfigureAwait(true);

            // Sent once all three sources have finished loading, asking the view by message name
            // to refresh its grid column count.
            SendControlMessage("refreshGridColumnCount");
        }

        protected override void DeactivateContentPage()
        {
            // Removes the handler added on activation; without this, each later activation would
            // attach another copy and one favourites change would send several refresh messages.
            _authSession.UserCollections.FavouritesCollectionChanged -= UserCollections_FavouritesCollectionChanged;
            base.DeactivateContentPage();
        }

        /// <summary>
        /// Acts only on the three known keys; any other key returns before CurrentSubView, the
        /// filter or the list change.
        /// </summary>
        private async Task SwitchStorefrontSubView(string subView)
        {
            switch (subView)
            {
                case SUBVIEW_NEWEST_KEY:
                    CurrentSubView = subView;
                    ItemsSource.ActiveFilterNode = _dataService.FindFilterNodeBySlugPath("promo.newest");
                    break;
                case SUBVIEW_BESTSELLERS_KEY:
                    CurrentSubView = subView;
                    ItemsSource.ActiveFilterNode = _dataService.FindFilterNodeBySlugPath("promo.bestsellers");
                    break;
                case SUBVIEW_WELLKEPTSECRETS_KEY:
                    CurrentSubView = subView;
                    ItemsSource.ActiveFilterNode = _dataService.FindFilterNodeBySlugPath("promo.wellkeptsecrets");
                    break;
                default:
                    return;
            }

            try
            {
                // BeginUpdate is paired with the EndUpdate in finally, so the limited view's
                // update is closed even when the refresh throws.
                LimitedItemsSource.BeginUpdate();

                // ReplaceExisting swaps in the new filter's items on an explicit user switch,
                // unlike page activation, which populates only once.
                await RefreshItemsSourceAsync(CollectionRefreshModes.ReplaceExisting).ConfigureAwait(true);
            }
            finally
            {
                LimitedItemsSource.EndUpdate();
            }
        }

        /// <summary>
        /// Every refresh, whatever its mode, is followed by the column-count message, so the view
        /// is asked to refresh its grid after the list's items change.
        /// </summary>
        protected override async Task RefreshItemsSourceAsync(CollectionRefreshModes refreshMode = CollectionRefreshModes.PopulateOnce)
        {
            await base.RefreshItemsSourceAsync(refreshMode).ConfigureAwait(true);
            SendControlMessage("refreshGridColumnCount");
        }

        /// <summary>
        /// After ConfigureAwait(false) the banners are added off the UI thread, under the lock
        /// registered for the collection in the constructor.
        /// </summary>
        private async Task LoadAndPopulateCarouselAsync(System.Threading.CancellationToken cancellationToken)
        {
            CarouselItemsLoadingTracker.BeginProcessing();

            // Clearing under the registered lock keeps this change in step with bindings reading
            // the collection.
            lock (_carouselItemsSourceLock)
            {
                CarouselItemsSource.Clear();
            }

            var response = await ApiClient.ApiCall(() => _commonService.ListPromoBanners("full", cancellationToken), false).ConfigureAwait(false);

            // A null response or a null banner list leaves the carousel empty, and the tracker is
            // still marked completed.
            if (response?.PromoBanners != null)
            {
                var banners = response.PromoBanners.Randomize();
                lock (_carouselItemsSourceLock)
                {
                    foreach (PromoBannerDataObject bannerDataObject in banners)
                    {
                        CarouselItemsSource.Add(PromoBannerViewModel.CreateFromDataObject(bannerDataObject));
                    }
                }
            }

            CarouselItemsLoadingTracker.SetCompleted();
        }

        /// <summary>
        /// The API call resumes on the captured context (ConfigureAwait(true)), so the adds below
        /// run there. The finally ends the update and completes the tracker even when the call
        /// throws.
        /// </summary>
        private async Task LoadAndPopulateCuratedCollectionsAsync(System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                CuratedCollectionsLoadingTracker.BeginProcessing();
                CuratedCollectionItemsSource.BeginUpdate();

                _internalCuratedCollectionsCollection.Clear();

                // The seed is the current millisecond modulo 100, so it ranges from 0 to 99; a
                // millisecond of 437 gives 37.
                var randomSeed = System.DateTime.Now.Millisecond % 100;
                var response = await ApiClient.ApiCall(() => _userService.ListRandomCuratedCollections(randomSeed, CURATED_COLLECTIONS_ITEMS_LIMIT, "small", cancellationToken), false).ConfigureAwait(true);

                if (response?.Items != null)
                {
                    foreach (UserCollectionDataObject collection in response.Items)
                    {
                        _internalCuratedCollectionsCollection.Add(UserCollectionViewModel.CreateFromDataObject(collection, true));
                    }
                }

                _internalCuratedCollectionsCollection.Randomize();
            }
            finally
            {
                CuratedCollectionItemsSource.EndUpdate();

                CuratedCollectionsLoadingTracker.SetCompleted();
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Attached only while the page is active; asks the view to refresh the font families grid
        /// whenever the session's favourites change.
        /// </summary>
        private void UserCollections_FavouritesCollectionChanged(object sender, System.EventArgs e)
        {
            SendControlMessage("fontFamiliesGrid.refresh");
        }

        /// <summary>
        /// Maps each link type to its page and passes LinkRef into that page's configuration; any
        /// other link type does nothing.
        /// </summary>
        private void CarouselSlideClickCommand_ExecuteAction(PromoBannerViewModel promoBannerViewModel)
        {
            switch (promoBannerViewModel.LinkType)
            {
                case PromoBannerViewModel.LinkTypes.FontFamily:
                    PostViewModelMessage(this.CreateShowContentPageMessage(ContentPages.FontDetail, new FontDetailPageConfiguration(promoBannerViewModel.LinkRef)));
                    break;
                case PromoBannerViewModel.LinkTypes.Foundry:
                    PostViewModelMessage(this.CreateShowContentPageMessage(ContentPages.FoundryDetail, new FoundryDetailPageConfiguration(promoBannerViewModel.LinkRef)));
                    break;
                case PromoBannerViewModel.LinkTypes.Link:
                    PostViewModelMessage(this.CreateShowContentPageMessage(ContentPages.WebView, new WebViewPageConfiguration(promoBannerViewModel.LinkRef)));
                    break;
            }
        }

        /// <summary>
        /// An empty or whitespace slug opens the browser with no filter nodes, and an unknown slug
        /// logs a warning and still opens the browser unfiltered.
        /// </summary>
        private void ShowFontsBrowserCommand_ExecuteAction(string slugPath)
        {
            var navigationConfiguration = new FontsBrowserPageConfiguration();

            if (!string.IsNullOrWhiteSpace(slugPath))
            {
                var node = _dataService.FindFilterNodeBySlugPath(slugPath);
                if (node != null)
                {
                    navigationConfiguration.FilterNodes.Add(node);
                }
                else
                {
                    Logger.Warn($"Filter Node with slug path '{slugPath}' not found!");
                }
            }

            PostViewModelMessage(this.CreateShowContentPageMessage(ContentPages.FontsBrowser, navigationConfiguration));
        }

        #endregion
    }
}
