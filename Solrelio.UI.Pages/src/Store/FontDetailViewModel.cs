using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Belvodex.Commons.Data;
using Belvodex.Gettext.Utilities;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Messages;
using Belvodex.MVVM.Wpf;
using Solrelio.API;
using Solrelio.API.Common.DataObjects.Common;
using Solrelio.API.Common.DataObjects.Fonts;
using Solrelio.API.Services;
using FontService = Solrelio.API.Services.FontService;
using Solrelio.Auth;
using Solrelio.Auth.Collections;
using Solrelio.Data.Common.Models.Common;
using Solrelio.Data.Common.Models.User;
using Solrelio.Data.Services;
using Solrelio.Rentals;
using Solrelio.Rentals.Collections;
using Solrelio.UI.Common;
using Solrelio.UI.Common.Components;
using Solrelio.UI.Common.Support;
using Solrelio.UI.Common.ViewModels;
using Solrelio.UI.Pages.Messages;
using Solrelio.UI.Pages.Store.ViewModels;
using Solrelio.UI.Pages.Support;

namespace Solrelio.UI.Pages.Store
{
    [WpfView(typeof(FontDetailPage))]
    public sealed class FontDetailViewModel : ContentPageViewModelBase<FontDetailPageConfiguration>
    {
        #region Constants

        /// <summary>
        /// The color hexadecimal code to use for the custom text preview images
        /// </summary>
        private const string CUSTOM_TEXT_FONT_PREVIEW_COLOR = "fafafa";

        #endregion

        #region Fields - Observable Collection locks

        private readonly object _fontStyleItemSourceLock = new object();

        private readonly object _relatedFontFamiliesItemSourceLock = new object();

        private readonly object _authorsItemsSourceLock = new object();

        private readonly object _encodingsItemsSourceLock = new object();

        private readonly object _keywordsItemsSourceLock = new object();

        private readonly object _webFontProviderItemsSourceLock = new object();

        #endregion

        #region Fields - Observable Collections

        /// <summary>
        /// Gets directly observable collection of font style view models for the loaded font family
        /// </summary>
        public ObservableCollection<FontViewModel> FontStyleItemsSource { get; } = new ObservableCollection<FontViewModel>();

        /// <summary>
        /// Gets directly observable collection of font style view models for the related font families
        /// </summary>
        public ObservableCollection<FontFamilyViewModel> RelatedFontFamiliesItemsSource { get; } = new ObservableCollection<FontFamilyViewModel>();

        /// <summary>
        /// Gets directly observable collection of font author view models for the loaded font family
        /// </summary>
        public ObservableCollection<FontAuthorViewModel> AuthorsItemsSource { get; } = new ObservableCollection<FontAuthorViewModel>();

        /// <summary>
        /// Gets directly observable collection of font encoding view models for the loaded font family
        /// </summary>
        public ObservableCollection<EncodingViewModel> EncodingsItemSource { get; } = new ObservableCollection<EncodingViewModel>();

        /// <summary>
        /// Gets directly observable collection of key view models for the loaded font family
        /// </summary>
        public ObservableCollection<KeywordViewModel> KeywordsItemsSource { get; } = new ObservableCollection<KeywordViewModel>();

        /// <summary>
        /// Gets directly observable collection of web font provider view models for the loaded font family
        /// </summary>
        public ObservableCollection<WebFontProviderViewModel> WebFontProviderItems { get; } = new ObservableCollection<WebFontProviderViewModel>();

        #endregion

        #region Fields - Observables

        /// <summary>
        /// Gets meta information loading tracker for the view model
        /// </summary>
        public ObservableProgressTracker MetaInfoLoadingTracker { get; } = new ObservableProgressTracker(true);

        #endregion

        #region Fields

        /// <summary>
        /// The underlying font family data object
        /// </summary>
        private FontFamilyDataObject _fontFamilyDataObject;

        /// <summary>
        /// Backing field for the thumbnail URI property
        /// </summary>
        private string _thumbnailUri;

        /// <summary>
        /// Backing field for the font family id property
        /// </summary>
        private string _fontFamilyId;

        /// <summary>
        /// Backing field for the font family name property
        /// </summary>
        private string _fontFamilyName;

        /// <summary>
        /// Backing field for the styles count property
        /// </summary>
        private int _stylesCount;

        /// <summary>
        /// Backing field for the type foundry ID property
        /// </summary>
        private string _typeFoundryId;

        /// <summary>
        /// Backing field for the type foundry name property
        /// </summary>
        private string _typeFoundryName;

        /// <summary>
        /// Backing field for the copyright info property
        /// </summary>
        private string _copyrightInfo;

        /// <summary>
        /// Backing field for the font family description
        /// </summary>
        private string _fontFamilyDescription;

        /// <summary>
        /// Backing field for the is font family webfont property
        /// </summary>
        private bool _isFontFamilyWebFont;

        /// <summary>
        /// Backing field for the link URL property
        /// </summary>
        private string _linkUrl;

        /// <summary>
        /// Backing field for the more info URL property
        /// </summary>
        private string _moreInfoUrl;

        /// <summary>
        /// Backing field for the is font family RTL property
        /// </summary>
        private bool _isFontFamilyRtl;

        /// <summary>
        /// Backing field for the has related font families property
        /// </summary>
        private bool _hasRelatedFontFamilies;

        /// <summary>
        /// Backing field for the is logged in property
        /// </summary>
        private bool _isLoggedIn;

        /// <summary>
        /// Backing field for the is favourite property
        /// </summary>
        private bool? _isFavourite;

        /// <summary>
        /// Backing field for the font family subscription property
        /// </summary>
        private SubscriptionViewModel _fontFamilySubscription;

        /// <summary>
        /// Backing field for the custom text model property
        /// </summary>
        private CustomTextPreviewViewModel _customTextPreview = new CustomTextPreviewViewModel();

        /// <summary>
        /// Holds the auth session
        /// </summary>
        private readonly IAuthSession _authSession;

        /// <summary>
        /// Holds the font service
        /// </summary>
        private readonly IFontService _fontService;

        /// <summary>
        /// Holds the data service
        /// </summary>
        private readonly ApplicationDataService _dataService;

        /// <summary>
        /// Holds the rental service
        /// </summary>
        private readonly IRentalService _rentalService;

        /// <summary>
        /// The user interface update timer instance
        /// </summary>
        private readonly DispatcherTimer _uiUpdateTimer;

        /// <summary>
        /// Custom text to remember for next page visit
        /// </summary>
        private static string _staticRememberedText;

        #endregion

        #region Constructors

        /// <summary>
        /// Default class constructor
        /// </summary>
        public FontDetailViewModel(IAuthSession authSession, IFontService fontService, IDataService dataService, IRentalService rentalService)
        {
            _authSession = authSession;
            _fontService = fontService;
            // Encodings are read from ApplicationDataService members, so the service is kept as
            // that type. Any other implementation leaves this field null.
            _dataService = dataService as ApplicationDataService;
            _rentalService = rentalService;

            // The loading paths continue after ConfigureAwait(false), so these collections can be
            // changed off the dispatcher thread. Registering a lock with WPF lets bindings accept
            // those change notifications.
            BindingOperations.EnableCollectionSynchronization(FontStyleItemsSource, _fontStyleItemSourceLock);
            BindingOperations.EnableCollectionSynchronization(RelatedFontFamiliesItemsSource, _relatedFontFamiliesItemSourceLock);
            BindingOperations.EnableCollectionSynchronization(AuthorsItemsSource, _authorsItemsSourceLock);
            BindingOperations.EnableCollectionSynchronization(EncodingsItemSource, _encodingsItemsSourceLock);
            BindingOperations.EnableCollectionSynchronization(KeywordsItemsSource, _keywordsItemsSourceLock);
            BindingOperations.EnableCollectionSynchronization(WebFontProviderItems, _webFontProviderItemsSourceLock);

            // The handler gets this view model and the same services, so its popover acts on the
            // family shown here.
            RentalOptionsHandler = new RentalOptionsPopoverHandler(this, rentalService, fontService);

            InitializeCustomTextSupport();

            // The DispatcherTimer ticks on the dispatcher of the thread that created it. The
            // one-second interval drives the rental expiration countdowns.
            _uiUpdateTimer = new DispatcherTimer(DispatcherPriority.Render)
            {
                Interval = new TimeSpan(0, 0, 1)
            };
            _uiUpdateTimer.Tick += UserInterfaceUpdateTimer_Tick;

            // Service events and the timer are only hooked up while the page is active. Every
            // subscription made in Activated is removed in Deactivated, so a hidden page does not
            // refresh or tick.
            Activated += FontDetailViewModel_Activated;
            Deactivated += FontDetailViewModel_Deactivated;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the collection of breadcrumbs for this view model
        /// </summary>
        public override Tuple<ICommand, string>[] Breadcrumbs
        {
            get
            {
                // A new array is built on every read, so it always reflects the current name. It
                // shows "Loading..." until FontFamilyName is set.
                return new Tuple<ICommand, string>[]
                {
                    new Tuple<ICommand, string>(null, Translator.Translate("Store")),
                    new Tuple<ICommand, string>(ShowFontsBrowserCommand, Translator.Translate("Fonts")),
                    new Tuple<ICommand, string>(null, FontFamilyName ?? Translator.Translate("Loading..."))
                };
            }
        }

        /// <summary>
        /// Gets or sets the thumbnail URI
        /// </summary>
        public string ThumbnailUri
        {
            get
            {
                return _thumbnailUri;
            }
            set
            {
                _thumbnailUri = value;
                RaiseNotifyPropertyChanged(nameof(ThumbnailUri));
            }
        }

        /// <summary>
        /// Gets or sets the font family ID
        /// </summary>
        public string FontFamilyId
        {
            get
            {
                return _fontFamilyId;
            }
            set
            {
                _fontFamilyId = value;
                RaiseNotifyPropertyChanged(nameof(FontFamilyId));
            }
        }

        /// <summary>
        /// Gets or sets the font family name
        /// </summary>
        public string FontFamilyName
        {
            get
            {
                return _fontFamilyName;
            }
            set
            {
                _fontFamilyName = value;
                RaiseNotifyPropertyChanged(nameof(FontFamilyName));
            }
        }

        /// <summary>
        /// Gets or sets the styles count
        /// </summary>
        public int StylesCount
        {
            get
            {
                return _stylesCount;
            }
            set
            {
                _stylesCount = value;
                RaiseNotifyPropertyChanged(nameof(StylesCount));
                // StylesCountText is derived from StylesCount, so it has to be re-announced
                // whenever the count changes.
                RaiseNotifyPropertyChanged(nameof(StylesCountText));
            }
        }

        /// <summary>
        /// Gets the styles count text, that uses pluralized strings for translation
        /// </summary>
        public string StylesCountText
        {
            get
            {
                // For example, 1 gives "1 Style" and 5 gives "5 Styles".
                return Translator.TranslateNum("{0} Style", "{0} Styles", StylesCount);
            }
        }

        /// <summary>
        /// Gets or sets the type foundry ID
        /// </summary>
        public string TypeFoundryId
        {
            get
            {
                return _typeFoundryId;
            }
            set
            {
                _typeFoundryId = value;
                RaiseNotifyPropertyChanged(nameof(TypeFoundryId));
            }
        }

        /// <summary>
        /// Gets or sets the type foundry name
        /// </summary>
        public string TypeFoundryName
        {
            get
            {
                return _typeFoundryName;
            }
            set
            {
                _typeFoundryName = value;
                RaiseNotifyPropertyChanged(nameof(TypeFoundryName));
            }
        }

        /// <summary>
        /// Gets or sets the copyright info
        /// </summary>
        public string CopyrightInfo
        {
            get
            {
                return _copyrightInfo;
            }
            set
            {
                _copyrightInfo = value;
                RaiseNotifyPropertyChanged(nameof(CopyrightInfo));
            }
        }

        /// <summary>
        /// Gets or sets the font family description
        /// </summary>
        public string FontFamilyDescription
        {
            get
            {
                return _fontFamilyDescription;
            }
            set
            {
                _fontFamilyDescription = value;
                RaiseNotifyPropertyChanged(nameof(FontFamilyDescription));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="FontDetailViewModel" /> is webfont font family
        /// </summary>
        public bool IsFontFamilyWebFont
        {
            get
            {
                return _isFontFamilyWebFont;
            }
            private set
            {
                _isFontFamilyWebFont = value;
                RaiseNotifyPropertyChanged(nameof(IsFontFamilyWebFont));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="FontDetailViewModel" /> is RTL font family
        /// </summary>
        public bool IsFontFamilyRtl
        {
            get
            {
                return _isFontFamilyRtl;
            }
            private set
            {
                _isFontFamilyRtl = value;
                RaiseNotifyPropertyChanged(nameof(IsFontFamilyRtl));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="FontDetailViewModel" /> has related font families
        /// </summary>
        public bool HasRelatedFontFamilies
        {
            get
            {
                return _hasRelatedFontFamilies;
            }
            set
            {
                _hasRelatedFontFamilies = value;
                RaiseNotifyPropertyChanged(nameof(HasRelatedFontFamilies));
            }
        }

        /// <summary>
        /// Gets or sets the font family link
        /// </summary>
        public string LinkUrl
        {
            get
            {
                return _linkUrl;
            }
            set
            {
                _linkUrl = value;
                RaiseNotifyPropertyChanged(nameof(LinkUrl));
            }
        }

        /// <summary>
        /// Gets the more info URL.
        /// </summary>
        public string MoreInfoUrl
        {
            get
            {
                return _moreInfoUrl;
            }
            private set
            {
                _moreInfoUrl = value;
                RaiseNotifyPropertyChanged(nameof(MoreInfoUrl));
                // MoreInfoDisplayUrl is the host part of this URL, so it is re-announced along
                // with it.
                RaiseNotifyPropertyChanged(nameof(MoreInfoDisplayUrl));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this user is logged in
        /// </summary>
        public bool IsLoggedIn
        {
            get
            {
                return _isLoggedIn;
            }
            private set
            {
                _isLoggedIn = value;
                RaiseNotifyPropertyChanged(nameof(IsLoggedIn));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether current user has collected this font family to his fav's
        /// </summary>
        public bool? IsFavourite
        {
            get
            {
                // not supported font family ID
                if (FontFamilyId == null)
                    return false;

                // cast to application auth session if possible
                if (!(_authSession is ApplicationAuthSession applicationAuthSession))
                    return false;

                // favourite value is dynamically calculated
                UserCollectionsCollection userCollections = applicationAuthSession.UserCollections;
                // Without an explicit value, the marker is read from the favourites collection
                // each time. The result is null when no favourites collection exists, so the
                // nullable return is needed.
                if (!_isFavourite.HasValue)
                {
                    return userCollections.FavouritesCollection?.ContainsFontFamily(FontFamilyId);
                }
                else
                {
                    return _isFavourite.GetValueOrDefault();
                }
            }
            private set
            {
                // update value
                _isFavourite = value;

                // update UI
                RaiseNotifyPropertyChanged(nameof(IsFavourite));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="FontDetailViewModel" /> has keywords.
        /// </summary>
        public bool IsKeywordsAvailable => KeywordsItemsSource?.Count > 0;

        /// <summary>
        /// Gets a value indicating whether this <see cref="FontDetailViewModel" /> has web font providers.
        /// </summary>
        public bool IsWebFontProvidersAvailable => WebFontProviderItems?.Count > 0;

        /// <summary>
        /// Gets the display URL for more info.
        /// </summary>
        public string MoreInfoDisplayUrl => MoreInfoUrl == null ? null : new Uri(MoreInfoUrl).Host;

        /// <summary>
        /// Gets or sets the font family subscription
        /// </summary>
        public SubscriptionViewModel FontFamilySubscription
        {
            get
            {
                return _fontFamilySubscription;
            }
            set
            {
                _fontFamilySubscription = value;
                RaiseNotifyPropertyChanged(nameof(FontFamilySubscription));
            }
        }

        /// <summary>
        /// Gets the rental options popover handler
        /// </summary>
        public RentalOptionsPopoverHandler RentalOptionsHandler { get; }

        /// <summary>
        /// Gets the favourite command
        /// </summary>
        public ICommand FavouriteCommand
        {
            get
            {
                return new DelegatingCommand<string>(FavouriteCommand_ExecuteAction);
            }
        }

        /// <summary>
        /// Gets the show fonts browser command
        /// </summary>
        public ICommand ShowFontsBrowserCommand
        {
            get
            {
                return this.CreateShowContentPageCommand(ContentPages.FontsBrowser, p => new FontsBrowserPageConfiguration(p as SearchInfo?));
            }
        }

        /// <summary>
        /// Gets the show font detail command
        /// </summary>
        public ICommand ShowFontDetailCommand
        {
            get
            {
                return this.CreateShowContentPageCommand(ContentPages.FontDetail, p => new FontDetailPageConfiguration(p as string));
            }
        }

        /// <summary>
        /// Gets the show foundry detail command
        /// </summary>
        public ICommand ShowFoundryDetailCommand
        {
            get
            {
                return this.CreateShowContentPageCommand(ContentPages.FoundryDetail, p => new FoundryDetailPageConfiguration(p as string));
            }
        }

        /// <summary>
        /// Gets the show supported languages command
        /// </summary>
        public ICommand ShowSupportedLanguagesCommand
        {
            get
            {
                return new DelegatingCommand<EncodingViewModel>(ShowSupportedLanguagesCommand_ExecuteAction);
            }
        }

        /// <summary>
        /// Gets the navigate to URL command
        /// </summary>
        public ICommand NavigateToUrlCommand
        {
            get
            {
                return this.CreateNavigateToUrlCommand();
            }
        }

        /// <summary>
        /// Gets the rental command
        /// </summary>
        public ICommand RentalCommand
        {
            get
            {
                return new DelegatingCommand<object>(RentalCommand_ExecuteAction);
            }
        }

        /// <summary>
        /// Gets the trial command
        /// </summary>
        public ICommand TrialCommand
        {
            get
            {
                return new DelegatingCommand<object>(TrialCommand_ExecuteAction);
            }
        }

        /// <summary>
        /// Gets page identifed for this view model
        /// </summary>
        public override ContentPages ContentPage { get; } = ContentPages.FontDetail;

        #endregion

        #region Methods

        /// <summary>
        /// View model configuration activation handler
        /// </summary>
        /// <param name="configuration">New page configuration</param>
        /// <param name="cancellationToken">Operation cancellation token</param>
        /// <returns>Async task</returns>
        protected override Task ActivateContentPageWithConfigurationAsync(FontDetailPageConfiguration configuration, CancellationToken cancellationToken = new CancellationToken())
        {
            // The configuration argument is not read here. The refresh takes the font family ID
            // from Configuration.
            return RefreshContentPageAsync(cancellationToken);
        }

        /// <summary>
        /// Deactivates the content page
        /// </summary>
        /// <returns>Async task</returns>
        protected override async Task DeactivateContentPageAsync()
        {
            // reset view model
            await PopulateViewModelAsync(null).ConfigureAwait(true);
        }

        /// <summary>
        /// Updates the content page with new information
        /// </summary>
        /// <param name="token">Operation cancellation token</param>
        /// <returns>Async task</returns>
        public override async Task RefreshContentPageAsync(CancellationToken token = new CancellationToken())
        {
            // update loading trackers to reflect that loading is starting
            LoadingTracker.BeginProcessing();
            // There are two trackers so the page can show the family and its styles as soon as the
            // main call returns, while rental availability keeps loading.
            MetaInfoLoadingTracker.BeginProcessing();

            try
            {
                // reset view model
                await PopulateViewModelAsync(null).ConfigureAwait(false);

                // load all information required for meta info update (oject is ready even after exception)
                FontService.ListMetaInfoRequest listMetaInfoRequest =
                    await LoadFontFamilyInformationAsync(Configuration.FontFamilyId, token).ConfigureAwait(false);

                // update loading tracker to reflect that main loading is complete
                LoadingTracker.SetCompleted();

                // update meta info including font styles
                await LoadMetaInformationAndMergeWithViewModelAsync(listMetaInfoRequest, token).ConfigureAwait(false);

                // update loading tracker to reflect that meta info loading completed
                MetaInfoLoadingTracker.SetCompleted();

                // notify main window about changes
                PostViewModelMessage(UpdateMainWindowMessage.CreateBreadcrumbsUpdateMessage(Breadcrumbs));
            }
            catch (OperationCanceledException)
            {
                // expected cancellation exception (no action required)
            }
        }

        /// <summary>
        /// Handles the Activated event of this FontDetailViewModel
        /// </summary>
        private void FontDetailViewModel_Activated(object sender, EventArgs e)
        {
            // subscribe to umbrella items collection update event
            _rentalService.UmbrellaItemsCollection.UpdatingChanged += UmbrellaItemsCollection_UpdatingChanged;

            // start expiration checks
            _uiUpdateTimer.Start();

            // reset login status property
            IsLoggedIn = _authSession.IsLoggedIn;

            // dynamic calculation of favourite marker
            RaiseNotifyPropertyChanged(nameof(IsFavourite));

            // subscribe to login state change event
            _authSession.LoginStateChanged += AuthSession_LoginStateChanged;
        }

        /// <summary>
        /// Handles the Deactivated event of this FontDetailViewModel
        /// </summary>
        private void FontDetailViewModel_Deactivated(object sender, EventArgs e)
        {
            // unsubscribe from login state change event
            _authSession.LoginStateChanged -= AuthSession_LoginStateChanged;

            // stop expiration checks
            _uiUpdateTimer.Stop();

            // unsubscribe from umbrella items collection update event
            _rentalService.UmbrellaItemsCollection.UpdatingChanged -= UmbrellaItemsCollection_UpdatingChanged;
        }

        /// <summary>
        /// Handle update timer tick and updates expiration counters
        /// </summary>
        private void UserInterfaceUpdateTimer_Tick(object sender, EventArgs e)
        {
            // check font family subscription expiration 
            FontFamilySubscription?.UpdateExpirationCounters();

            // check each font
            foreach (FontViewModel item in FontStyleItemsSource)
            {
                // check its expiration 
                item.Subscription?.UpdateExpirationCounters();
            }
        }

        /// <summary>
        /// Detect when user rentals are updated (mostly by web app)
        /// </summary>
        private async void UmbrellaItemsCollection_UpdatingChanged(object sender, EventArgs eventArgs)
        {
            // cast and check if updating was completed
            if (sender is UserUmbrellaItemsCollection userUmbrellaItemsCollection && !userUmbrellaItemsCollection.IsUpdating)
            {
                // refresh content page to reflect new arguments
                await RefreshContentPageAsync().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Handles the LoginStateChanged event of the authSession control.
        /// </summary>
        private void AuthSession_LoginStateChanged(object sender, LoginStateChangeEventArgs e)
        {
            // notify about login state
            IsLoggedIn = _authSession.IsLoggedIn;
        }

        /// <summary>
        /// Populates the view model from the specified data object
        /// </summary>
        /// <param name="fontFamilyDataObject">Source font family data object</param>
        private async Task PopulateViewModelAsync(FontFamilyDataObject fontFamilyDataObject)
        {
            // store reference
            _fontFamilyDataObject = fontFamilyDataObject;

            // fill view model
            ThumbnailUri = fontFamilyDataObject?.ImageRetina;
            // A null data object resets every field to null, false or zero. This is how the page
            // is cleared before loading and on deactivation.
            FontFamilyId = fontFamilyDataObject?.Id;
            FontFamilyName = fontFamilyDataObject?.Name;
            // A missing style count shows as zero styles.
            StylesCount = fontFamilyDataObject?.StyleCount ?? 0;
            IsFontFamilyWebFont = fontFamilyDataObject?.IsUserWebfontsAvailable ?? false;
            TypeFoundryId = fontFamilyDataObject?.Foundry?.Id;
            TypeFoundryName = fontFamilyDataObject?.Foundry?.Name;
            CopyrightInfo = fontFamilyDataObject?.CopyrightInfo;
            FontFamilyDescription = fontFamilyDataObject?.Description;
            IsFontFamilyRtl = fontFamilyDataObject?.IsRtl ?? false;

            // A null list makes the lifted comparison false, so a missing list counts as no
            // related families.
            HasRelatedFontFamilies = fontFamilyDataObject?.RelatedFontFamilies?.Count > 0;
            LinkUrl = fontFamilyDataObject?.Link;
            MoreInfoUrl = fontFamilyDataObject?.CustomLink;

            // create font family subscription model
            if (fontFamilyDataObject == null)
            {
                // A subscription is only cleared on reset. A loaded family gets its subscription
                // later in LoadMetaInformationAndMergeWithViewModelAsync, so it stays null between
                // the two steps.
                FontFamilySubscription = null;
            }

            // reset collections (under their locks, as a load still running may be adding to
            // them from a pool thread)
            lock (_fontStyleItemSourceLock)
            {
                FontStyleItemsSource.Clear();
            }
            lock (_relatedFontFamiliesItemSourceLock)
            {
                RelatedFontFamiliesItemsSource.Clear();
            }
            lock (_authorsItemsSourceLock)
            {
                AuthorsItemsSource.Clear();
            }
            KeywordsItemsSource.Clear();
            lock (_webFontProviderItemsSourceLock)
            {
                WebFontProviderItems.Clear();
            }

            // check if specified object is null
            if (fontFamilyDataObject != null)
            {
                // populate keywords collection
                foreach (TagDataObject tag in fontFamilyDataObject.Tags)
                {
                    KeywordsItemsSource.Add(new KeywordViewModel(tag.Id, tag.Title));
                }

                // populate the font styles
                // create and assign font styles view models
                foreach (FontDataObject font in fontFamilyDataObject.Fonts.Where(d => !d.IsDeleted))
                {
                    // all fonts without meta info (will be updated to reflect new state later)
                    FontViewModel item = FontViewModel.CreateFromDataObject(fontFamilyDataObject, font);

                    // fetch potential user umbrella item and update view model
                    UserUmbrellaItem umbrellaItem = await _rentalService.GetUmbrellaItemAsync(item.FontFamilyId, item.Id).ConfigureAwait(false);
                    // An umbrella item only counts when it has a BestSubscription. Otherwise the
                    // subscription is built from the catalogue data for this style.
                    item.Subscription = umbrellaItem?.BestSubscription != null ? SubscriptionViewModel.CreateFromUmbrellaItem(umbrellaItem) 
                        : SubscriptionViewModel.CreateFromDataObject(fontFamilyDataObject, font);
                    // The ?? binds tighter than ?:, so this reads (IsActiveSubscription ?? false)
                    // ? VisibleAccessoryView : HidingAccessoryView. A null Subscription gives
                    // HidingAccessoryView.
                    item.AccessoryViewStyle = item.Subscription?.IsActiveSubscription ?? false ? AccessoryViewButtonStyle.VisibleAccessoryView : AccessoryViewButtonStyle.HidingAccessoryView;

                    // update preview if in custom state
                    if (_staticRememberedText != null)
                    {
                        // set custom image preview parameters (these images will be updated later when view is visible)
                        item.CustomImageUrl = null;
                        item.IsFontNameVisible = true;
                        item.IsCustomImage = true;
                    }

                    lock (_fontStyleItemSourceLock)
                    {
                        FontStyleItemsSource.Add(item);
                    }
                }

                // populate author items
                if (fontFamilyDataObject.Authors != null)
                {
                    lock (_authorsItemsSourceLock)
                    {
                        foreach (FontAuthorDataObject author in fontFamilyDataObject.Authors.Where(d => !d.IsDeleted))
                        {
                            AuthorsItemsSource.Add(FontAuthorViewModel.CreateFromDataObject(author));
                        }
                    }
                }

                // populate related font family view models
                if (HasRelatedFontFamilies && fontFamilyDataObject.RelatedFontFamilies != null)
                {
                    lock (_relatedFontFamiliesItemSourceLock)
                    {
                        foreach (FontFamilyDataObject item in fontFamilyDataObject.RelatedFontFamilies.Where(d => !d.IsDeleted))
                        {
                            RelatedFontFamiliesItemsSource.Add(FontFamilyViewModel.CreateFromDataObject(item));
                        }
                    }
                }

                // populate web font providers
                if (fontFamilyDataObject.WebfontProviders != null)
                {
                    lock (_webFontProviderItemsSourceLock)
                    {
                        foreach (WebFontProviderDataObject webFontProvider in fontFamilyDataObject.WebfontProviders)
                        {
                            WebFontProviderItems.Add(WebFontProviderViewModel.CreateFromDataObject(webFontProvider));
                        }
                    }
                }

                // populate custom text model
                CustomTextPreview.PopulateViewModel(fontFamilyDataObject, _staticRememberedText);

                // set favourite marker
                RaiseNotifyPropertyChanged(nameof(IsFavourite));
            }

            // update helper properties
            RaiseNotifyPropertyChanged(nameof(IsKeywordsAvailable));
            RaiseNotifyPropertyChanged(nameof(IsWebFontProvidersAvailable));
        }

        /// <summary>
        /// Loades the font family information from the server (single call) and applies the loaded information to current view model
        /// </summary>
        /// <param name="fontFamilyId">Source font family ID</param>
        /// <param name="cancellationToken">Operation cancellation token</param>
        /// <returns>Async task</returns>
        private async Task<FontService.ListMetaInfoRequest> LoadFontFamilyInformationAsync(string fontFamilyId, CancellationToken cancellationToken)
        {
            // fetch font family from the server
            FontService.GetFontFamilyResponse response = await ApiClient.ApiCall(() => _fontService.GetFontFamily(fontFamilyId, "full", cancellationToken)).ConfigureAwait(true);

            // populate view model with loaded data (this time including retrieved style data)
            await PopulateViewModelAsync(response.FontFamily).ConfigureAwait(true);

            // fetch and populate encondings collection
            PopulateEncodingsCollection(response.FontFamily);

            // The meta info request is built from the same data object that filled the view model,
            // so style IDs match FontStyleItemsSource.
            return FontService.ListMetaInfoRequest.CreateWithFontFamilyDataObject(response.FontFamily);
        }

        /// <summary>
        /// Loads meta information about availability of a font family and its styles and updates the view model
        /// </summary>
        /// <param name="listMetaInfoRequest">Source list inspection request</param>
        /// <param name="cancellationToken">Operation cancellation token</param>
        /// <returns>Async task</returns>
        private async Task LoadMetaInformationAndMergeWithViewModelAsync(FontService.ListMetaInfoRequest listMetaInfoRequest, CancellationToken cancellationToken = new CancellationToken())
        {
            // fetch meta info using the rental service
            MetaInfoCollection metaInfoCollection = await _rentalService.ListMetaInfoForRequestAsync(listMetaInfoRequest, cancellationToken).ConfigureAwait(false);

            // wait for operation to complete
            cancellationToken.ThrowIfCancellationRequested();

            // get potential user umbrella item for the font family and create font family subscription view model
            UserUmbrellaItem fontFamilyUserUmbrellaItem = await _rentalService.GetUmbrellaItemAsync(FontFamilyId, null, cancellationToken).ConfigureAwait(false);

            // wait for operation to complete
            cancellationToken.ThrowIfCancellationRequested();

            // This needs FontFamilyId and _fontFamilyDataObject, which
            // LoadFontFamilyInformationAsync set earlier in the same refresh. As for the styles, an
            // umbrella item only counts when it has a BestSubscription.
            FontFamilySubscription = fontFamilyUserUmbrellaItem?.BestSubscription != null ? SubscriptionViewModel.CreateFromUmbrellaItem(fontFamilyUserUmbrellaItem)
                : SubscriptionViewModel.CreateFromDataObject(_fontFamilyDataObject);

            // merge font family meta information for rental interactions
            FontFamilySubscription.LoadMetaInformation(metaInfoCollection.GetMetaInfo(FontFamilyId, null)[MetaInfoIntent.OverviewRental], RentalCommand);
            // Only the family subscription gets the options popover here. Styles get theirs in the
            // loop below, and only when the family is not active.
            FontFamilySubscription.OptionsCommand = RentalOptionsHandler.ShowPopoverCommand;

            // merge meta information into the remaining collections
            foreach (FontViewModel item in FontStyleItemsSource)
            {
                // When the whole family is actively subscribed, per-style rental and trial meta
                // info is skipped and every style becomes a download.
                if (FontFamilySubscription?.IsActiveSubscription ?? false)
                {
                    item.IsMetaInfoIncomplete = false;
                    item.AccessoryViewStyle = AccessoryViewButtonStyle.VisibleAccessoryView;
                }
                else
                {
                    // Rental and trial meta info both go onto the same style subscription, each
                    // bound to its own command, with the style as the parameter.
                    item.Subscription.LoadMetaInformation(metaInfoCollection.GetMetaInfo(FontFamilyId, item.Id)[MetaInfoIntent.OverviewRental], RentalCommand, item);
                    item.Subscription.LoadMetaInformation(metaInfoCollection.GetMetaInfo(FontFamilyId, item.Id)[MetaInfoIntent.OverviewTrial], TrialCommand, item);
                    item.Subscription.OptionsCommand = RentalOptionsHandler.ShowPopoverCommand;
                    item.IsMetaInfoIncomplete = false;
                    item.AccessoryViewStyle = FontFamilySubscription.IsActiveSubscription ? AccessoryViewButtonStyle.VisibleAccessoryView : item.AccessoryViewStyle;
                }
            }
        }

        /// <summary>
        /// Handle the trial command
        /// </summary>
        /// <param name="parameter">Bound model parameter</param>
        private async void TrialCommand_ExecuteAction(object parameter)
        {
            // create action request
            RentalActionRequest actionRequest = CreateRentalActionRequest(true, parameter);

            // handle rental request and refresh to reflect new subscription
            if (await _rentalService.HandleRentalActionRequestAsync(actionRequest).ConfigureAwait(false) && actionRequest.ActionType != RentalActionTypes.Download)
            {
                // Downloads do not reload the page. Every other successful action refreshes it so
                // the new subscription state shows.
                await RefreshContentPageAsync().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Handle the rental command
        /// </summary>
        /// <param name="parameter">Bound model parameter</param>
        private async void RentalCommand_ExecuteAction(object parameter)
        {
            // create action request
            RentalActionRequest actionRequest = CreateRentalActionRequest(false, parameter);

            // handle rental request and refresh to reflect new subscription
            if (await _rentalService.HandleRentalActionRequestAsync(actionRequest).ConfigureAwait(false) && actionRequest.ActionType != RentalActionTypes.Download)
            {
                // Downloads do not reload the page. Every other successful action refreshes it so
                // the new subscription state shows.
                await RefreshContentPageAsync().ConfigureAwait(true);
            }
        }

        private RentalActionRequest CreateRentalActionRequest(bool isTrial, object model)
        {
            // ActionType stays ModalDialog unless it is changed to a download below.
            RentalActionRequest actionRequest = new RentalActionRequest(RentalActionTypes.ModalDialog, FontFamilyId);

            // A FontViewModel parameter targets one style. Any other parameter, including null,
            // targets the whole family and carries its style count.
            if (model is FontViewModel font)
            {
                actionRequest.MetaIntent = MetaInfoIntent.ModalRental;
                actionRequest.FontId = font.Id;
                actionRequest.FontName = font.Name;
                actionRequest.FileExtension = font.FileExtension;

                // translate rental to download request automatically
                if (font.Subscription?.IsPaidInFull ?? false)
                {
                    actionRequest.ActionType = RentalActionTypes.Download;
                }
            }
            else
            {
                // Family requests also use ModalRental as their intent. They differ from style
                // requests by having no FontId and by carrying StylesCount.
                actionRequest.MetaIntent = MetaInfoIntent.ModalRental;
                actionRequest.FontName = FontFamilyName;
                actionRequest.StylesCount = StylesCount;

                // translate rental to download request automatically
                if (FontFamilySubscription?.IsPaidInFull ?? false)
                {
                    actionRequest.ActionType = RentalActionTypes.Download;
                }
            }

            // A trial always overrides the action type chosen above. A style that is paid in full
            // still sends a trial request with a ModalDialog action instead of a download.
            if (isTrial)
            {
                actionRequest.ActionType = RentalActionTypes.ModalDialog;
                actionRequest.MetaIntent = MetaInfoIntent.ModalTrial;
            }

            return actionRequest;
        }

        /// <summary>
        /// Populates the encondings items source collection from the specified data object.
        /// </summary>
        private void PopulateEncodingsCollection(FontFamilyDataObject fontFamily)
        {
            // clear existing content
            EncodingsItemSource.Clear();

            // abort if not available
            if (fontFamily == null)
                return;

            // translate objects as needed (each language points to multiple encodings)
            ILookup<string, Language> languageLookup = _dataService.Encodings.Languages.ToLookup(k => k.Value.LanguageId, v => v.Value);
            Dictionary<string, EncodingViewModel> encodingsById = new Dictionary<string, EncodingViewModel>();
            
            foreach (LanguageDataObject language in fontFamily.Languages)
            {
                // Family languages missing from the application encodings are skipped and appear
                // under no encoding.
                if (languageLookup.Contains(language.Id))
                {
                    // lookup
                    foreach (Language languageModel in languageLookup[language.Id])
                    {
                        Encoding encoding = languageModel.Encoding;

                        // enclose encoding
                        if (!encodingsById.ContainsKey(encoding.Id))
                        {
                            // Each encoding view model is created only once. Later languages for
                            // the same encoding are added to its LanguageNames.
                            encodingsById[encoding.Id] = new EncodingViewModel()
                            {
                                EncodingId = encoding.Id,
                                EncodingName = encoding.Name
                            };
                        }

                        // store language name
                        encodingsById[encoding.Id].LanguageNames.Add(language.Name);
                    }
                }
            }

            // update language names
            foreach (EncodingViewModel item in encodingsById.Values)
            {
                item.AssignLanguageNamesToColumns(10, 3);
                EncodingsItemSource.Add(item);
            }

            // cleanup
            encodingsById.Clear();
        }

        /// <summary>
        /// Executes the action when command <see cref="ShowSupportedLanguagesCommand"/> is executed
        /// </summary>
        /// <param name="encoding">View model providing the list of supported languages</param>
        private void ShowSupportedLanguagesCommand_ExecuteAction(EncodingViewModel encoding)
        {
        }

        /// <summary>
        /// Executes the action when command <see cref="FavouriteCommand"/> is executed
        /// </summary>
        /// <param name="fontFamilyId">Font family ID</param>
        private async void FavouriteCommand_ExecuteAction(string fontFamilyId)
        {
            // cast to application auth session if possible
            if (!(_authSession is ApplicationAuthSession applicationAuthSession))
                return;

            // get collections
            UserCollectionsCollection userCollections = applicationAuthSession.UserCollections;

            // handle favourite toggling
            if (userCollections.FavouritesCollection != null && !_isFavourite.HasValue)
            {
                // Setting a value here overrides the calculated getter, so the heart flips before
                // the server call finishes. It also blocks a second toggle, because the check
                // above only proceeds while _isFavourite has no value.
                IsFavourite = !IsFavourite;
                await userCollections.ToggleCollectionAssignmentAsync(userCollections.FavouritesCollection.Id, fontFamilyId).ConfigureAwait(true);
                // Going back to null makes IsFavourite read from the favourites collection again,
                // which now reflects the toggle.
                IsFavourite = null;
            }
        }

        /// <summary>
        /// Gets or sets the custom text preview view model
        /// </summary>
        public CustomTextPreviewViewModel CustomTextPreview
        {
            get
            {
                return _customTextPreview;
            }
            set
            {
                // The Text handler is only attached to the instance created with the field. A
                // replacement assigned here gets no handler from InitializeCustomTextSupport.
                _customTextPreview = value ?? throw new ArgumentNullException(nameof(value));
                RaiseNotifyPropertyChanged(nameof(CustomTextPreview));
            }
        }

        /// <summary>
        /// Gets the custom text settings update command
        /// </summary>
        public ICommand CustomTextSettingsUpdateCommand
        {
            get
            {
                return new DelegatingCommand(CustomTextSettingsUpdateCommand_ExecuteAction);
            }
        }

        /// <summary>
        /// Gets the clear custom text command
        /// </summary>
        public ICommand ClearCustomTextCommand
        {
            get
            {
                return new DelegatingCommand(ClearCustomTextCommand_ExecuteAction);
            }
        }

        private void InitializeCustomTextSupport()
        {
            // This async lambda is an async void handler, so any exception from the preview update
            // goes to the dispatcher, not to the code that changed the text.
            CustomTextPreview.PropertyChanged += async (sender, args) =>
            {
                if (args.PropertyName == nameof(CustomTextPreview.Text))
                {
                    await UpdateFontStyleItemsWithCustomTextAsync().ConfigureAwait(true);
                }
            };
        }

        /// <summary>
        /// Only one preview fetch runs at a time. A call made while IsProcessing is set returns
        /// without fetching.
        /// </summary>
        private async Task UpdateFontStyleItemsWithCustomTextAsync(CancellationToken token = new CancellationToken())
        {
            // check if not in progress
            if (CustomTextPreview.IsProcessing)
                return;

            // The finally block resets IsProcessing on every exit, including cancellation and the
            // early return when no text is entered.
            try
            {
                // restore items to defaults if custom text is not set
                if (!CustomTextPreview.IsTextEntered)
                {
                    // set thumbnails according to configuration object
                    foreach (FontViewModel viewModel in FontStyleItemsSource)
                    {
                        viewModel.CustomImageUrl = null;
                        viewModel.IsCustomImage = false;
                        // RTL families always show the font name when the custom text is removed.
                        // For other families the value goes back to null.
                        viewModel.IsFontNameVisible = IsFontFamilyRtl ? true : (bool?)null;
                    }

                    // handle next
                    return;
                }

                // assign custom properties for single processing call
                CustomTextPreview.IsProcessing = true;

                // reset custom styles
                foreach (FontViewModel viewModel in FontStyleItemsSource)
                {
                    // this is to reset meta info in any case, since styles might become downloaded before updates finish
                    viewModel.CustomImageUrl = null;
                    // Every style is switched to custom mode before the request. Styles the
                    // response leaves out keep a null CustomImageUrl.
                    viewModel.IsCustomImage = true;
                }

                // fetch all font ids                
                List<string> fontIds = new List<string>(FontStyleItemsSource.Count);
                fontIds.AddRange(FontStyleItemsSource.Select(viewModel => viewModel.Id));

                // fetch font preview thumbnails
                FontService.ListFontPreviewsResponse response;
                try
                {
                    // Font IDs, stylistic sets and typographies are sent as comma-joined lists,
                    // for example "a,b,c". Work after this await may continue off the dispatcher
                    // thread.
                    response = await ApiClient.ApiCall(() => _fontService.ListFontPreviews(FontFamilyId, CUSTOM_TEXT_FONT_PREVIEW_COLOR,
                        CustomTextPreview.ParameterFontCase, CustomTextPreview.ParameterFontFigure, string.Join(",", fontIds),
                        string.Join(",", CustomTextPreview.ParameterFontStylisticSets), 
                        string.Join(",", CustomTextPreview.ParameterFontTypographies),
                        CustomTextPreview.Text, "micro", token)).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    // A cancelled fetch leaves the styles in custom mode without images. The
                    // finally block still clears IsProcessing.
                    return;
                }

                // update thumbnails according to response
                foreach (FontPreviewDataObject fontPreview in response.FontPreviews)
                {
                    // fetch preview view model
                    FontViewModel viewModel = FontStyleItemsSource.FirstOrDefault(vm => vm.Id == fontPreview.FontId);

                    // check if found
                    if (viewModel != null)
                    {
                        // update image urls and name state
                        viewModel.CustomImageUrl = fontPreview.ImageUrl;
                        // A custom image always shows the font name, because the preview text
                        // replaces the style's default sample.
                        viewModel.IsFontNameVisible = true;
                        viewModel.IsCustomImage = true;
                    }
                }
            }
            finally
            {
                // reset custom properties
                CustomTextPreview.IsProcessing = false;
            }
        }

        /// <summary>
        /// The text is stored in a static field, so it is shared by every instance and survives
        /// navigating to another family.
        /// </summary>
        private async void CustomTextSettingsUpdateCommand_ExecuteAction()
        {
            // remember new custom text for this page visit
            _staticRememberedText = CustomTextPreview.Text;
            
            // attempt to load font previews for all fonts in current font family
            await UpdateFontStyleItemsWithCustomTextAsync().ConfigureAwait(true);
        }

        /// <summary>
        /// Clearing the static field means styles are no longer put into custom mode on the next
        /// population.
        /// </summary>
        private void ClearCustomTextCommand_ExecuteAction()
        {
            // remove text from memory
            _staticRememberedText = null;

            // clear text
            CustomTextPreview.ResetParameters(null, true);
        }

        #endregion
    }
}
