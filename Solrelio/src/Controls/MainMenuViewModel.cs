/*
 * Tracks the side menu's highlight and sign-in state for binding. The highlighted page, menu item
 * id and sign-in state change only when UpdateMainMenuMessage or LoginStateChangedMessage arrives
 * through DidReceivedViewModelMessage. Each Show…Command property asks
 * CreateShowContentPageCommand for a command bound to one content page, sometimes with a page
 * configuration. The signed-in user's collections come from the auth session, and the rental items
 * come from the rental service.
 */
using System.Windows.Data;
using System.Windows.Input;
using Belvodex.Commons.UserInterface;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Messages;
using Belvodex.MVVM.Wpf;
using Solrelio.Auth;
using Solrelio.Auth.Collections;
using Solrelio.i18n;
using Solrelio.Rentals.Collections;
using Solrelio.Rentals;
using Solrelio.Services;
using Solrelio.Services.Airbrake;
using Solrelio.Services.SoftwareUpdate;
using Solrelio.UI.Common;
using Solrelio.UI.Pages;
using Solrelio.UI.Pages.Collections;
using Solrelio.UI.Pages.Messages;

namespace Solrelio.Controls
{
    /// <summary>
    /// Side menu state: which page and item are highlighted, and whether the user is signed in.
    /// </summary>
    [WpfView(typeof(MainMenu))]
    public sealed class MainMenuViewModel : MessageAwareViewModelBase
    {
        #region Public Properties
        public IRentalService RentalService { get; }
        /// <summary>
        /// Null when the session is not an ApplicationAuthSession, because the cast in the
        /// constructor yields null.
        /// </summary>
        public UserCollectionsCollection UserCollections => _authSession?.UserCollections;
        /// <summary>
        /// Forwards each read to the rental service, so the menu binds to the service's own
        /// collection instance.
        /// </summary>
        public UserUmbrellaItemsCollection UmbrellaItemsCollection => RentalService.UmbrellaItemsCollection;

        private string _currentMenuItemId;
        public string CurrentMenuItemId {
            get { return _currentMenuItemId; }
            // The setter is private, so the id changes only through an UpdateMainMenuMessage. A
            // change notification is raised on every assignment, even when the value is the same.
            private set
            {
                _currentMenuItemId = value;
                RaiseNotifyPropertyChanged("CurrentMenuItemId");
            }
        }

        /// <summary>
        /// The menu shows the signed-out state until the first LoginStateChangedMessage arrives.
        /// </summary>
        private bool _isLoggedIn = false;
        public bool IsLoggedIn
        {
            get => _isLoggedIn;
            set
            {
                _isLoggedIn = value;
                RaiseNotifyPropertyChanged("IsLoggedIn");
            }
        }

        /// <summary>
        /// Storefront stays highlighted until the first UpdateMainMenuMessage arrives.
        /// </summary>
        private ContentPages _currentContentPage = ContentPages.Storefront;
        public ContentPages CurrentContentPage {
            get { return _currentContentPage; }
            private set
            {
                _currentContentPage = value;
                RaiseNotifyPropertyChanged("CurrentContentPage");
            }
        }

        #endregion

        #region Commands
        /// <summary>
        /// Each read of an expression-bodied property calls CreateShowContentPageCommand again.
        /// </summary>
        public ICommand ShowRentalsCommand => this.CreateShowContentPageCommand(ContentPages.Rentals);
        public ICommand ShowFreeTrialsCommand => this.CreateShowContentPageCommand(ContentPages.FreeTrials);
        public ICommand ShowSharedFontsCommand => this.CreateShowContentPageCommand(ContentPages.SharedFonts);
        public ICommand ShowWebfontsCommand => this.CreateShowContentPageCommand(ContentPages.Webfonts);

        public ICommand ShowStorefrontCommand => this.CreateShowContentPageCommand(ContentPages.Storefront);
        public ICommand ShowFontsCommand => this.CreateShowContentPageCommand(ContentPages.FontsBrowser);
        public ICommand ShowFoundriesCommand => this.CreateShowContentPageCommand(ContentPages.FoundriesBrowser);
        /// <summary>
        /// Fonts-in-use opens the shared WebView page, so while it is shown CurrentContentPage
        /// becomes WebView. Foundry banners instead have their own FoundryBanners page.
        /// </summary>
        public ICommand ShowFontsInUseCommand => this.CreateShowContentPageCommand(ContentPages.WebView, WebViewPageConfiguration.ConfigurationForViewType(WebViewTypes.DiscoverFontsInUse));
        public ICommand ShowFoundryBannersCommand => this.CreateShowContentPageCommand(ContentPages.FoundryBanners, WebViewPageConfiguration.ConfigurationForViewType(WebViewTypes.DiscoverFoundryBanners));
        public ICommand ShowCuratedCollectionsCommand => this.CreateShowContentPageCommand(ContentPages.CuratedCollectionsBrowser);

        /// <summary>
        /// Unlike UserCollections, this accesses the session directly and throws if the cast in the
        /// constructor failed.
        /// </summary>
        public ICommand CreateCollectionCommand => _authSession.UserCollections.CreateCollectionCommand;
        /// <summary>
        /// The command parameter is taken as the collection id; a non-string parameter becomes
        /// null.
        /// </summary>
        public ICommand ShowCollectionCommand => this.CreateShowContentPageCommand<CollectionBrowserPageConfiguration>(ContentPages.CollectionBrowser, p => new CollectionBrowserPageConfiguration(p as string));

        #endregion

        private readonly ApplicationAuthSession _authSession;
        /// <summary>
        /// WPF takes this lock while it reads UserCollections, so other threads can change the
        /// collection while the menu is bound to it.
        /// </summary>
        private readonly object _userCollectionsLock = new object();

        public MainMenuViewModel(IAuthSession authSession, IRentalService rentalService)
        {
            // The cast binds this view model to the concrete session type; any other IAuthSession
            // leaves the field null.
            _authSession = authSession as ApplicationAuthSession;
            RentalService = rentalService;

            // Enable thread synchronisation for collection updates
            BindingOperations.EnableCollectionSynchronization(UserCollections, _userCollectionsLock);
        }

        /// <summary>
        /// Detail pages map to the menu entry of their parent list, so the parent stays
        /// highlighted. For example, FontDetail highlights FontsBrowser.
        /// </summary>
        protected override void DidReceivedViewModelMessage(IViewModelMessage viewModelMessage)
        {
            // Messages of any other type are ignored.
            if (viewModelMessage is UpdateMainMenuMessage updateMainMenuMessage)
            {
                // The menu item id is copied as it is, separately from the page mapping below.
                CurrentMenuItemId = updateMainMenuMessage.MenuItemId;
                switch (updateMainMenuMessage.CurrentContentPage)
                {
                    case ContentPages.FontsBrowser:
                    case ContentPages.FontDetail:
                        CurrentContentPage = ContentPages.FontsBrowser;
                        break;
                    case ContentPages.FoundriesBrowser:
                    case ContentPages.FoundryDetail:
                        CurrentContentPage = ContentPages.FoundriesBrowser;
                        break;
                    // A collection browser page highlights its own entry.
                    case ContentPages.CollectionBrowser:
                        CurrentContentPage = ContentPages.CollectionBrowser;
                        break;
                    case ContentPages.CuratedCollectionsBrowser:
                    case ContentPages.CuratedCollectionDetail:
                        CurrentContentPage = ContentPages.CuratedCollectionsBrowser;
                        break;
                    default:
                        // Pages without a parent list highlight themselves. For example, Rentals
                        // gives Rentals and Webfonts gives Webfonts.
                        CurrentContentPage = updateMainMenuMessage.CurrentContentPage;
                        break;
                }
            }
            else if (viewModelMessage is LoginStateChangedMessage loginStateChangedMessage)
            {
                // Setting the public property raises IsLoggedIn, so the bound menu switches
                // between the signed-in and signed-out entries.
                IsLoggedIn = loginStateChangedMessage.IsLoggedIn;
            }
        }
    }
}
