/*
 * Runs the font-family store page: a paged, cached list of families that can be filtered by facets
 * or scoped to a search. The nested data source fetches pages from the font service on a cache
 * miss, and both its request and its cache key include the owner's current FilterString. Filter
 * nodes are built once from the data service, and each node's IsActive change goes through a
 * handler that applies parent/child exclusion and raises UI notifications. A reload happens only
 * on a full refresh, and only when the filter string differs from the last loaded one.
 * Configuration suspends the data source's auto-refresh while search text and filters are applied,
 * and activation and deactivation pair the favourites subscription.
 */
using Belvodex.Caching;
using Belvodex.Gettext.Utilities;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Messages;
using Belvodex.MVVM.Wpf;
using Solrelio.API;
using Solrelio.API.Collections;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Fonts;
using Solrelio.API.Services;
using Solrelio.Auth;
using Solrelio.Data;
using Solrelio.Data.Common.Collections;
using Solrelio.Data.Common.Models.Common;
using Solrelio.Data.Helpers;
using Solrelio.Data.Services;
using Solrelio.UI.Common;
using Solrelio.UI.Common.Support;
using Solrelio.UI.Common.ViewModels;
using Solrelio.UI.Pages.Messages;
using Solrelio.UI.Pages.Store.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;

namespace Solrelio.UI.Pages.Store
{
    /// <summary>
    /// Provides the View- bzw. Service-Layer for the fonts browser.
    /// </summary>
    [WpfView(typeof(FontsBrowserPage))]
    public sealed class FontsBrowserViewModel : ListPageViewModelBase<FontsBrowserViewModel.FontsBrowserDataSource, FontsBrowserPageConfiguration>, IConfigurableContentPage
    {
        /// <summary>
        /// Lock handed to BindingOperations.EnableCollectionSynchronization, so WPF bindings take
        /// it when reading ItemsSource while the collection changes.
        /// </summary>
        private readonly object _itemsSourceLock = new object();
        /// <summary>
        /// Starts true; ConfigureContentPage sets it false whenever the configuration is a search.
        /// </summary>
        private bool _isFilteringAvailable = true;
        /// <summary>
        /// Guards the one-time build of AllFilterNodes in AssertInternalCollectionsReady.
        /// </summary>
        private readonly object _internalCollectionsLock = new object();
        private const int FONTS_BROWSER_INITIAL_ITEMS = 25;
        /// <summary>
        /// Assigned through an as-cast, so the injected service must be this concrete type for
        /// filter nodes to be built.
        /// </summary>
        private readonly ApplicationDataService _dataService;
        /// <summary>
        /// Assigned through an as-cast; the favourites subscription on activation and deactivation
        /// depends on the injected session being this concrete type.
        /// </summary>
        private readonly ApplicationAuthSession _authSession;
        private bool _isInternalCollectionsReady;
        /// <summary>
        /// Filter string of the last loaded list; a full refresh reloads only when FilterString no
        /// longer equals it.
        /// </summary>
        private string _previousFilterString;

        #region Nested Types

        /// <summary>
        /// Caching collection that turns FontFamilyDataObject results into FontFamilyViewModel
        /// items and reads the filter from its owning view model.
        /// </summary>
        public class FontsBrowserDataSource : AbstractCachingApiBoundObservableCollection<FontFamilyDataObject, FontFamilyViewModel>
        {
            private readonly FontsBrowserViewModel _ownerViewModel;
            private readonly IFontService _fontService;

            protected override string CacheEntityName { get; } = "FontsBrowserItems";

            public FontsBrowserDataSource(FontsBrowserViewModel ownerViewModel, ICacheFacade cacheFacade, IFontService fontService)
                : base(cacheFacade, FONTS_BROWSER_INITIAL_ITEMS)
            {
                _ownerViewModel = ownerViewModel;
                _fontService = fontService;
            }

            /// <summary>
            /// Reads the owner's FilterString at call time, so a reload after toggling filters asks
            /// for the new facet set; note limit is passed before offset.
            /// </summary>
            protected override async Task<IListResponse<FontFamilyDataObject>> LoadItemsFromApiOnCacheMissAsync(CancellationToken cancellationToken, CollectionRefreshModes refreshMode, int offset, int limit, string sortingKey, string searchText)
            {
                return await ApiClient.ApiCall(() => _fontService.ListFontFamilies(
                    limit,
                    offset,
                    _ownerViewModel.FilterString,
                    sortingKey,
                    searchText,
                    null,
                    0,
                    "small",
                    null,
                    cancellationToken)).ConfigureAwait(false);
            }

            protected override FontFamilyViewModel ConvertDataObjectToCollectionItem(FontFamilyDataObject dataObject)
                => FontFamilyViewModel.CreateFromDataObject(dataObject);

            #region Cache Handling

            /// <summary>
            /// The filter string is appended so each facet combination gets its own cache entries;
            /// otherwise a page cached with no filter would be served after filters are applied.
            /// </summary>
            protected override string GetCacheKey(int offset, int limit, string sortingKey, string searchText)
                => base.GetCacheKey(offset, limit, sortingKey, searchText) + ":" + _ownerViewModel.FilterString;

            /// <summary>
            /// Cached pages expire 600 seconds, that is ten minutes, after they are stored.
            /// </summary>
            protected override DateTimeOffset GetCacheAbsoluteExpiration()
                => DateTimeOffset.Now.AddSeconds(600);

            #endregion
        }

        #endregion

        public override FontsBrowserDataSource ItemsSource { get; }

        /// <summary>
        /// Search mode shows a searching caption in place of the base loading text.
        /// </summary>
        protected override string LoadingString {
            get {
                if (Configuration?.IsSearch ?? false)
                {
                    return Translator.Translate("Searching...");
                }

                return base.LoadingString;
            }
        }

        /// <summary>
        /// Keys are what the data source receives as sorting key; the constructor makes
        /// "release-date" the initial one.
        /// </summary>
        public override IList<KeyValuePair<string, string>> SortingOptions { get; } = new List<KeyValuePair<string, string>>()
        {
            new KeyValuePair<string, string>("release-date", Translator.Translate("Sort Release Date")),
            new KeyValuePair<string, string>("az", Translator.Translate("Sort A-Z"))
        };

        public override ContentPages ContentPage { get; } = ContentPages.FontsBrowser;

        /// <summary>
        /// A search adds a third "Search" crumb after Store and Fonts.
        /// </summary>
        public override Tuple<ICommand, string>[] Breadcrumbs {
            get {
                if (Configuration?.IsSearch ?? false)
                {
                    return new[] {
                        new Tuple<ICommand, string>(null, Translator.Translate("Store")),
                        new Tuple<ICommand, string>(null, Translator.Translate("Fonts")),
                        new Tuple<ICommand, string>(null, Translator.Translate("Search"))
                    };
                }

                return new[] {
                    new Tuple<ICommand, string>(null, Translator.Translate("Store")),
                    new Tuple<ICommand, string>(null, Translator.Translate("Fonts"))
                };
            }
        }

        /// <summary>
        /// Caption for the count. In search mode with SearchInfo it reads e.g. 12 results of a type
        /// named "Designer" for text "Neo" as "12 search results for designer \"Neo\""; search mode
        /// without SearchInfo falls through to the family count.
        /// </summary>
        protected override string TotalCountFormat {
            get {

                if (Configuration?.IsSearch ?? false)
                {
                    if (Configuration.SearchInfo is SearchInfo searchInfo)
                    {
                        string itemCountPart = Translator.TranslateNum("{0} search result", "{0} search results", ItemsSource?.TotalCount ?? 0);
                        string typePart = SuggestionTypes.GetNameForType(searchInfo.Type);
                        // The caption is formatted once more with the count, so braces in the
                        // search text are doubled to stay literal.
                        string searchText = searchInfo.Text?.Replace("{", "{{").Replace("}", "}}");

                        if (typePart is null)
                        {
                            // No display name for the suggestion type, so the type part is dropped
                            // from the caption.
                            return Translator.TranslateFormat("{0} for \"{1}\"", itemCountPart, searchText);
                        }

                        return Translator.TranslateFormat("{0} for {1} \"{2}\"", itemCountPart, typePart.ToLower(), searchText);
                    }
                }

                // Outside search, e.g. a TotalCount of 1 picks the singular "Family" form and 40
                // the plural; a null ItemsSource counts as 0.
                return Translator.TranslateNum("{0} Family", "{0} Families", ItemsSource?.TotalCount ?? 0);
            }
        }

        public ICommand ShowFontDetailCommand
        {
            get
            {
                // The command parameter is cast with as, so a non-string parameter yields a
                // configuration built from null.
                return this.CreateShowContentPageCommand(ContentPages.FontDetail, p => new FontDetailPageConfiguration(p as string));
            }
        }

        public ICommand ShowMoreFontsCommand
        {
            get
            {
                // A new command is built on every read of the property.
                return CreateShowMoreFontsCommand();
            }
        }

        /// <summary>
        /// The base constructor receives "release-date", which matches the first entry of
        /// SortingOptions.
        /// </summary>
        public FontsBrowserViewModel(ICacheRegistry cacheRegistry, IFontService fontService, IDataService dataService, IAuthSession authSession)
            : base("release-date")
        {
            _dataService = dataService as ApplicationDataService;
            _authSession = authSession as ApplicationAuthSession;

            // The data source is backed by the "api-requests" cache from the registry.
            ItemsSource = new FontsBrowserDataSource(this, cacheRegistry["api-requests"], fontService);
            BindingOperations.EnableCollectionSynchronization(ItemsSource, _itemsSourceLock);

            InitializeFilteringSupport();
        }

        public override void ConfigureContentPage(object configuration)
        {
            // Base configuration runs first, so Configuration below refers to the object just
            // passed in.
            base.ConfigureContentPage(configuration);

            try
            {
                // Auto-refresh stays off while search text and filter nodes are changed, and the
                // finally block turns it back on even if configuring throws.
                ItemsSource.DisableAutoRefresh();

                if (Configuration?.SearchInfo is SearchInfo searchInfo)
                {
                    // The data source gets the search request, not the display text used in the
                    // caption.
                    ItemsSource.SearchText = searchInfo.SearchRequest;
                }

                // Filtering is available only outside search mode; ConfigureFilteringSupport reads
                // this flag.
                IsFilteringAvailable = !(Configuration?.IsSearch ?? false);
                ConfigureFilteringSupport(Configuration);
            }
            finally
            {
                ItemsSource.EnableAutoRefresh();
            }
        }

        protected override async Task ActivateContentPageWithConfigurationAsync(FontsBrowserPageConfiguration configuration, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Subscribed before base activation and removed in DeactivateContentPage, so each
            // activation must be matched by a deactivation to avoid double handlers.
            _authSession.UserCollections.FavouritesCollectionChanged += UserCollections_FavouritesCollectionChanged;
            await base.ActivateContentPageWithConfigurationAsync(configuration, cancellationToken).ConfigureAwait(true);
            // Tells the main window which search is shown, or none when there is no configuration.
            PostViewModelMessage(UpdateMainWindowMessage.CreateSearchUpdateMessage(configuration?.SearchInfo));
        }

        protected override void DeactivateContentPage()
        {
            _authSession.UserCollections.FavouritesCollectionChanged -= UserCollections_FavouritesCollectionChanged;
            // Clears the main window's search display when the page is left.
            PostViewModelMessage(UpdateMainWindowMessage.CreateSearchUpdateMessage(null));
            base.DeactivateContentPage();
        }

        private void UserCollections_FavouritesCollectionChanged(object sender, EventArgs e)
        {
            // A favourites change only asks the grid control to refresh; no data is reloaded.
            SendControlMessage("fontFamiliesGrid.refresh");
        }

        private ICommand CreateShowMoreFontsCommand()
        {
            // Appends the next page to the existing items. The command can run only once
            // configured, while no load is in progress and the source reports more items.
            return new DelegatingCommand(async () =>
            {
                await RefreshItemsSourceAsync(CollectionRefreshModes.Append).ConfigureAwait(true);
            },
            () => IsConfigured
                  && !ItemsSource.IsLoading
                  && ItemsSource.IsMoreAvailable);
        }

        #region Support for Filter Nodes

        /// <summary>
        /// Filled once by AssertInternalCollectionsReady; the facet groups below are filtered views
        /// over this list.
        /// </summary>
        public List<FilterNodeViewModel> AllFilterNodes { get; } = new List<FilterNodeViewModel>();

        /// <summary>
        /// Matches the node whose slug is exactly "category", whereas the groups below match
        /// slug-path prefixes.
        /// </summary>
        public IEnumerable<FilterNodeViewModel> FontStyleFilterNodes => AllFilterNodes.Where(fn => fn.Slug == "category");

        public IEnumerable<FilterNodeViewModel> FontCategoryFilterNodes => AllFilterNodes.Where(fn => fn.SlugPath.StartsWith("category."));

        public IEnumerable<FilterNodeViewModel> FontProportionsFilterNodes => AllFilterNodes.Where(fn => fn.SlugPath.StartsWith("proportions."));

        public IEnumerable<FilterNodeViewModel> FontIntendedUseFilterNodes => AllFilterNodes.Where(fn => fn.SlugPath.StartsWith("intendedSize."));

        public IEnumerable<FilterNodeViewModel> FontFeaturesFilterNodes => AllFilterNodes.Where(fn => fn.SlugPath.StartsWith("features."));

        public IEnumerable<FilterNodeViewModel> FontLanguageSupportFilterNodes => AllFilterNodes.Where(fn => fn.SlugPath.StartsWith("languageSupport."));

        /// <summary>
        /// Active nodes in the order they were activated.
        /// </summary>
        public IEnumerable<FilterNodeViewModel> ActiveFilterNodes => AllFilterNodes.Where(fn => fn.IsActive).OrderBy(fn => fn.ActivationOrder);

        #endregion

        #region Support for AutoCompleteFilterTextBox controls

        public bool IsFilteringAvailable {
            get { return _isFilteringAvailable; }
            set
            {
                _isFilteringAvailable = value;
                RaiseNotifyPropertyChanged(nameof(IsFilteringAvailable));
            }
        }

        #endregion

        #region Support for Font Styles

        public bool IsClearAllFilteringVisible => AllFilterNodes.Any(fn => fn.IsActive);

        public bool IsSerifStyleFilteringActive => IsActiveFilterNodeWithSlugPath("category.serif");

        public bool IsSansSerifStyleFilteringActive => IsActiveFilterNodeWithSlugPath("category.sans");

        public bool IsSlabStyleFilteringActive => IsActiveFilterNodeWithSlugPath("category.slab");

        public bool IsScriptStyleFilteringActive => IsActiveFilterNodeWithSlugPath("category.script");

        public bool IsDisplayStyleFilteringActive => IsActiveFilterNodeWithSlugPath("category.display");

        #endregion

        #region Support for Performing Faceted Search (Filtering)

        /// <summary>
        /// Rebuilt from the active nodes on every read; with none active it equals the baseline set
        /// in InitializeFilteringSupport.
        /// </summary>
        public string FilterString => FilterStringBuilder.Build(AllFilterNodes.Where(fn => fn.IsActive));

        public ICommand ClearAllFilteringCommand
        {
            get
            {
                return new DelegatingCommand(ClearAllFilteringCommand_ExecuteCommand);
            }
        }

        public ICommand RemoveActiveFilterNodeCommand
        {
            get
            {
                return new DelegatingCommand<FilterNodeViewModel>(RemoveActiveFilterNodeCommand_ExecuteCommand);
            }
        }

        public ICommand ToggleStyleFilteringCommand
        {
            get
            {
                return new DelegatingCommand<string>(ToggleStyleFilteringCommand_ExecuteCommand);
            }
        }

        public ICommand RefreshFilteringCommand
        {
            get
            {
                return new DelegatingCommand<bool>(RefreshFilteringCommand_ExecuteCommand);
            }
        }

        #endregion

        #region Filtering Support Implementation

        private void InitializeFilteringSupport()
        {
            // Baseline for the empty selection, so a full refresh with no node active does not
            // trigger a reload.
            _previousFilterString = FilterStringBuilder.Build(Array.Empty<IFilterNodeRef>());
        }

        private void ConfigureFilteringSupport(FontsBrowserPageConfiguration configuration)
        {
            // Filter nodes must exist before they can be reset or toggled.
            AssertInternalCollectionsReady();

            // With refreshUi false, the reset task completes without awaiting anything, so Wait
            // returns at once.
            ResetFilterNodesActiveStateAsync().Wait();

            // In search mode configured filter nodes are ignored, and the previous filter string
            // stays unchanged.
            if (!IsFilteringAvailable)
            {
                return;
            }

            // Each configured node is forced on; each change runs the property-changed handler,
            // which only updates UI notifications.
            configuration?.FilterNodes?.ForEach(fn => ToggleFilterNodeWithSlugPath(fn.SlugPath, true));
            // The configured filter is the one the page loads, so removing it later reloads.
            _previousFilterString = FilterString;
        }

        private async Task ResetFilterNodesActiveStateAsync(bool refreshUi = false)
        {
            // Every node is set inactive, and each change passes through the property-changed
            // handler.
            AllFilterNodes.ForEach(fn => fn.IsActive = false);

            if (refreshUi)
            {
                // A full refresh reloads only if the cleared state differs from what was last
                // loaded.
                await RefreshFilteredItemsSourceAsync(true).ConfigureAwait(true);
            }
        }

        private void AssertInternalCollectionsReady()
        {
            lock (_internalCollectionsLock)
            {
                if (_isInternalCollectionsReady)
                {
                    return;
                }

                // One view model per filter node held by the data service, each hooked to the
                // handler that enforces parent/child rules.
                foreach (var filterNode in _dataService.FilterNodes.FilterNodes.Values)
                {
                    var viewModel = FilterNodeViewModel.Create(filterNode);
                    viewModel.PropertyChanged += FilterNodeViewModel_OnPropertyChanged;
                    AllFilterNodes.Add(viewModel);
                }

                _isInternalCollectionsReady = true;
            }
        }

        /// <summary>
        /// UI notifications are always raised. With fullRefresh the list reloads only on a changed
        /// filter string, e.g. activating and then removing serif before a full refresh leaves the
        /// string equal to the loaded one, so nothing reloads.
        /// </summary>
        private async Task RefreshFilteredItemsSourceAsync(bool fullRefresh)
        {
            UpdateFilteringUserInterface();

            if (fullRefresh)
            {
                if (_previousFilterString == FilterString)
                {
                    return;
                }

                _previousFilterString = FilterString;

                // The view is scrolled to the top before the items are replaced with the filtered
                // result.
                SendControlMessage("scroll.top");
                await RefreshItemsSourceAsync(CollectionRefreshModes.ReplaceExisting).ConfigureAwait(true);
            }
        }

        private async void ClearAllFilteringCommand_ExecuteCommand()
        {
            await ResetFilterNodesActiveStateAsync(true).ConfigureAwait(true);
        }

        private async void RemoveActiveFilterNodeCommand_ExecuteCommand(FilterNodeViewModel filterNode)
        {
            // Deactivation goes through the property-changed handler first, and the full refresh
            // then reloads if the filter changed.
            filterNode.IsActive = false;
            await RefreshFilteredItemsSourceAsync(true).ConfigureAwait(true);
        }

        private void UpdateFilteringUserInterface()
        {
            RaiseNotifyPropertyChanged(nameof(ActiveFilterNodes));
            RaiseNotifyPropertyChanged(nameof(IsClearAllFilteringVisible));
            RaiseNotifyPropertyChanged(nameof(IsSerifStyleFilteringActive));
            RaiseNotifyPropertyChanged(nameof(IsSansSerifStyleFilteringActive));
            RaiseNotifyPropertyChanged(nameof(IsSlabStyleFilteringActive));
            RaiseNotifyPropertyChanged(nameof(IsScriptStyleFilteringActive));
            RaiseNotifyPropertyChanged(nameof(IsDisplayStyleFilteringActive));
        }

        private async void ToggleStyleFilteringCommand_ExecuteCommand(string slugPath)
        {
            // Only these five style slugs are acted on; any other parameter does nothing.
            switch (slugPath)
            {
                case "category.serif":
                case "category.sans":
                case "category.slab":
                case "category.script":
                case "category.display":
                    ToggleFilterNodeWithSlugPath(slugPath);
                    await RefreshFilteredItemsSourceAsync(true).ConfigureAwait(true);
                    break;
            }
        }

        private async void RefreshFilteringCommand_ExecuteCommand(bool fullRefresh)
        {
            await RefreshFilteredItemsSourceAsync(fullRefresh).ConfigureAwait(true);
        }

        private async void FilterNodeViewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsActive changes matter; other property notifications from the nodes are
            // ignored.
            if (sender is FilterNodeViewModel filterNode && e.PropertyName == nameof(FilterNodeViewModel.IsActive))
            {
                // If the FilterNode has an implicit parent (via its slug path) then exclusively toggle the parent (__on__ only).
                if (filterNode.IsActive && filterNode.ParentSlugPath != null)
                {
                    // Passing false sets the parent inactive, so activating a child turns its
                    // parent off; that change re-enters this handler for the now inactive parent.
                    ToggleFilterNodeWithSlugPath(filterNode.ParentSlugPath, false);
                }

                // If the FilterNode has any children (via its slug path) disable those (if they're (currently) active).
                if (filterNode.IsActive && filterNode.HasChildNodes)
                {
                    // Activating a parent turns off its active children, so a parent and one of
                    // its children do not remain active together through this handler.
                    AllFilterNodes.ForEach(fn =>
                    {
                        if (fn.ParentSlugPath == filterNode.SlugPath && fn.IsActive)
                        {
                            fn.IsActive = false;
                        }
                    });
                }

                // Only a partial refresh here; reloading waits for a style toggle, a removal,
                // clear-all or RefreshFilteringCommand with true.
                await RefreshFilteredItemsSourceAsync(false).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// With no value the node's state flips, true or false forces it, and an unknown slug path
        /// is ignored.
        /// </summary>
        private void ToggleFilterNodeWithSlugPath(string slugPath, bool? value = default(bool?))
        {
            if (GetFilterNodeWithSlugPath(slugPath) is FilterNodeViewModel filterNode)
            {
                filterNode.IsActive = value ?? !filterNode.IsActive;
            }
        }

        private bool IsActiveFilterNodeWithSlugPath(string slugPath)
        {
            var filterNode = GetFilterNodeWithSlugPath(slugPath);
            return (filterNode != null && filterNode.IsActive);
        }

        private FilterNodeViewModel GetFilterNodeWithSlugPath(string slugPath)
        {
            // First node with that exact slug path, or null when none matches.
            return AllFilterNodes.FirstOrDefault(fn => fn.SlugPath == slugPath);
        }

        #endregion
    }
}
