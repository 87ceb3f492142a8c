/*
 * Drives the application's main window: it hosts a menu region and a history-aware content region,
 * and funnels nearly every navigation or UI change through posted view model messages. Commands,
 * search input, protocol URIs, login state changes and API client errors are turned into messages,
 * and DidReceivedViewModelMessage consumes them to push content pages, fill breadcrumbs, search
 * info or the error screen, and track who is logged in. On first activation it shows the logo
 * page, makes the agent service reachable, refreshes the access token and initializes data in
 * parallel, fills the search suggestions, starts the control service and replays any startup
 * protocol URI. Deactivation shuts the control service down and cancels the token source that the
 * startup work uses. FontSynchronizationTracker is shared by the manual sync command, its
 * CanExecute check and the rental handler.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Belvodex.Commons.Collections;
using Belvodex.Commons.Data;
using Belvodex.Commons.Exceptions;
using Belvodex.Gettext.Utilities;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Messages;
using Belvodex.MVVM.Wpf;
using QuataNor.Implementations;
using QuataNor.Interfaces;
using Solrelio.API;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.Support;
using Solrelio.API.Exceptions;
using Solrelio.Auth;
using Solrelio.Auth.Collections;
using Solrelio.Controls;
using Solrelio.Data.Common;
using Solrelio.Data.Common.Models.Common;
using Solrelio.Data.Services;
using Solrelio.Dialogs;
using Solrelio.Rentals;
using Solrelio.Services;
using Solrelio.Services.Remote;
using Solrelio.Services.SoftwareUpdate;
using Solrelio.Support;
using Solrelio.UI.Common;
using Solrelio.UI.Common.Messages;
using Solrelio.UI.Common.Support;
using Solrelio.UI.Components.Controls.Dialogs;
using Solrelio.UI.Pages;
using Solrelio.UI.Pages.Collections;
using Solrelio.UI.Pages.Discover;
using Solrelio.UI.Pages.Messages;
using Solrelio.UI.Pages.Store;
using Solrelio.Windows;
using log4net;
using SimpleInjector;

namespace Solrelio
{
    /// <summary>
    /// The main window view model also acts as delegate for the auth session, the user collections
    /// and the control service, so those services call back into it for login dialogs, collection
    /// creation and protocol requests.
    /// </summary>
    [WpfView(typeof(MainWindow))]
    public sealed class MainWindowViewModel : MessageAwareViewModelBase, IWindowStateAware,
        IAuthSessionDelegate, ISolrelioControlDelegate, IUserCollectionsCollectionDelegate
    {

        /// <summary>
        /// Turns a protocol URI into a content page request: the host picks the kind of target and
        /// the path supplies the ids. A match posts a ShowContentPageMessage through the owning
        /// view model and returns true; anything else returns false and posts nothing. It holds no
        /// state beyond the view model, so a new instance per request is enough.
        /// </summary>
        internal sealed class SolrelioProtocolHandlerImpl
        {
            private readonly MainWindowViewModel _viewModel;

            internal SolrelioProtocolHandlerImpl(MainWindowViewModel viewModel)
            {
                _viewModel = viewModel;
            }

            /// <summary>
            /// Only the host is switched on; query and fragment are never read, and any host
            /// outside these cases returns false.
            /// </summary>
            internal bool HandleTelnezaProtocolUri(Uri fsUri)
            {
                switch (fsUri.Host)
                {
                    case "foundries":
                        return HandleTypeFoundriesUri(fsUri);

                    case "fontfamilies":
                        return HandleFontFamiliesUri(fsUri);

                    case "usercollections":
                        return HandleUserCollectionsUri(fsUri);

                    case "curatedcollections":
                        // Due to a typo making it to production code we're temporarily checking both possible variants.
                    case "curratedcollections":
                        return HandleCuratedCollectionsUri(fsUri);
                }
                return false;
            }

            private bool HandleTypeFoundriesUri(Uri uri)
            {
                // The path must be one slash followed only by digits: "/123" gives id "123", "/"
                // matches with an empty id, and "/12a" or "/12/" fail so the method returns false.
                Match idMatch = Regex.Match(uri.AbsolutePath, "^\\/(\\d*)$");
                if (idMatch.Success)
                {
                    string foundryId = idMatch.Groups[1].Value;
                    // The page is not pushed here; DidReceivedViewModelMessage picks up the posted
                    // message, hides any error screen and pushes the page.
                    _viewModel.PostViewModelMessage(_viewModel.CreateShowContentPageMessage(ContentPages.FoundryDetail, new FoundryDetailPageConfiguration(foundryId)));
                    return true;
                }
                return false;
            }

            private bool HandleFontFamiliesUri(Uri uri)
            {
                // Same single-id rule as foundries, so "/7" opens the font detail page for id "7".
                Match idMatch = Regex.Match(uri.AbsolutePath, "^\\/(\\d*)$");
                if (idMatch.Success)
                {
                    string fontFamilyId = idMatch.Groups[1].Value;
                    _viewModel.PostViewModelMessage(_viewModel.CreateShowContentPageMessage(ContentPages.FontDetail, new FontDetailPageConfiguration(fontFamilyId)));
                    return true;
                }
                return false;
            }

            private bool HandleUserCollectionsUri(Uri uri)
            {
                // The path is "/<digits>/<hex>". For example, "/42/ab0F" gives id "42" and hash
                // "ab0F". Either part may be empty.
                Match match = Regex.Match(uri.AbsolutePath, "^\\/(\\d*)\\/([a-f0-9A-F]*)$");
                // A path with only one segment, such as "/42", fails the match; "//" matches and
                // yields an empty id and an empty hash.
                if (match.Success)
                {
                    string collectionId = match.Groups[1].Value;
                    string collectionHash = match.Groups[2].Value;

                    // Both captured strings are passed on unchanged, and every collection opened
                    // through this route gets isExternalLink set to true.
                    _viewModel.PostViewModelMessage(_viewModel.CreateShowContentPageMessage(ContentPages.CollectionBrowser, new CollectionBrowserPageConfiguration(collectionId, collectionHash, isExternalLink: true)));
                    return true;
                }
                return false;

            }

            private bool HandleCuratedCollectionsUri(Uri uri)
            {
                // Same single-id rule as foundries; both host spellings in the switch end up here.
                Match idMatch = Regex.Match(uri.AbsolutePath, "^\\/(\\d*)$");
                if (idMatch.Success)
                {
                    string curatedCollectionId = idMatch.Groups[1].Value;
                    _viewModel.PostViewModelMessage(_viewModel.CreateShowContentPageMessage(ContentPages.CuratedCollectionDetail, new CuratedCollectionDetailConfiguration(curatedCollectionId)));
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Shared by both calls to EnsureQuataNorServiceAvailable, at first activation and after a
        /// rental; 5000 ms becomes a five-second TimeSpan.
        /// </summary>
        private const int QUATANOR_SERVICE_RESTART_TIMEOUT_MILLIS = 5000;

        private static readonly ILog Logger = LogManager.GetLogger(typeof(MainWindowViewModel));

        public MvvmViewRegion MainMenuRegion { get; }
        public MvvmHistoryAwareViewRegion ContentRegion { get; }

        private string _searchText;
        /// <summary>
        /// Nullable so the search box can be cleared; assigning through SearchInfo also rewrites
        /// _searchText.
        /// </summary>
        private SearchInfo? _searchInfo;

        /// <summary>
        /// Each entry pairs a command with its label; the error screen sets a single entry whose
        /// command is null.
        /// </summary>
        private Tuple<ICommand, string>[] _currentBreadcrumbs;

        private bool _isLoggedIn;
        private string _loggedUserFullName;

        // Used for error screen
        private bool _isDisplayErrorMessage;
        private string _errorTitle;
        private string _errorMessage;
        private int _errorCode;

        private readonly Container _container;
        private readonly ApplicationDataService _dataService;
        private readonly ApplicationAuthSession _authSession;
        private readonly IQuataNor _quataNor;
        private readonly ISolrelioControlService _solrelioControlService;
        private readonly ContentPageViewModelProvider _viewModelProvider;
        private readonly NetSparkleUpdateService _sparkleUpdateService;

        /// <summary>
        /// Wires this instance as delegate of the auth session, its user collections and the
        /// control service, then subscribes to login, API error, rental and its own activation
        /// events. Startup work waits for FirstTimeActivated instead of running here.
        /// </summary>
        public MainWindowViewModel(Container container, IApiClient apiClient, IDataService dataService, IAuthSession authSession, IMvvmViewLocator viewLocator, IQuataNor quataNor, ISolrelioControlService solrelioControlService, IRentalService rentalService, ContentPageViewModelProvider viewModelProvider, MainMenuViewModel mainMenuViewModel, NetSparkleUpdateService sparkleUpdateService)
        {
            this._container = container;
            // Direct casts: if the container supplies another implementation of these interfaces
            // the constructor throws InvalidCastException.
            this._dataService = (ApplicationDataService)dataService;
            this._authSession = (ApplicationAuthSession)authSession;
            this._quataNor = quataNor;
            this._solrelioControlService = solrelioControlService;
            this._viewModelProvider = viewModelProvider;
            this._sparkleUpdateService = sparkleUpdateService;

            this.MainMenuRegion = new MvvmViewRegion(this, viewLocator) { ViewModel = mainMenuViewModel };
            this.ContentRegion = new MvvmHistoryAwareViewRegion(this, viewLocator, 10);

            _authSession.Delegate = this;
            _authSession.UserCollections.Delegate = this;
            solrelioControlService.Delegate = this;

            // The event is attached through the interface parameter, which is the same object as
            // the cast _authSession.
            authSession.LoginStateChanged += AuthSession_LoginStateChanged;
            apiClient.OnApiCallError += ApiClient_ApiExceptionThrown;

            this.FirstTimeActivated += MainWindowViewModel_FirstTimeActivated;
            this.Deactivated += MainWindowViewModel_Deactivated;

            rentalService.RentalActionPerformed += RentalsService_SuccessfullRental;

            // Registers the lock so WPF takes it when reading the collection; changes from other
            // threads must lock the same object. The field is declared further down but field
            // initializers run before this body, so it is never null here.
            BindingOperations.EnableCollectionSynchronization(SuggestionItemsSource, _suggestionItemsSourceLock);
        }

        public string WindowTitle { get; } = Translator.Translate("Solrelio");

        public bool IsDebugBuild { get; }
        public bool IsInternalBuild { get; }
        public bool IsBetaRelaseBuild { get; }

        /// <summary>
        /// True when any of the three build flags is set.
        /// </summary>
        public bool IsVersionDisplayed => IsDebugBuild || IsInternalBuild || IsBetaRelaseBuild;

        public string ApplicationVersion => Assembly.GetEntryAssembly().GetName().Version.ToString(3);

        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                RaiseNotifyPropertyChanged(nameof(SearchText));
            }
        }

        /// <summary>
        /// Setting this also overwrites SearchText with the info's Text, or with null when the
        /// value is cleared.
        /// </summary>
        public SearchInfo? SearchInfo
        {
            get => _searchInfo;
            set
            {
                _searchInfo = value;
                SearchText = value?.Text;
                RaiseNotifyPropertyChanged(nameof(SearchInfo));
            }
        }

        public Tuple<ICommand, string>[] CurrentBreadcrumbs
        {
            get => _currentBreadcrumbs;
            private set
            {
                _currentBreadcrumbs = value;
                RaiseNotifyPropertyChanged(nameof(CurrentBreadcrumbs));
            }
        }

        public bool IsLoggedIn
        {
            get => _isLoggedIn;
            set
            {
                _isLoggedIn = value;
                RaiseNotifyPropertyChanged(nameof(IsLoggedIn));
            }
        }

        public string LoggedUserFullName
        {
            get => _loggedUserFullName;
            set
            {
                _loggedUserFullName = value;
                RaiseNotifyPropertyChanged(nameof(LoggedUserFullName));
            }
        }


        public bool IsDisplayErrorMessage
        {
            get => _isDisplayErrorMessage;
            set
            {
                _isDisplayErrorMessage = value;
                RaiseNotifyPropertyChanged(nameof(IsDisplayErrorMessage));
            }
        }

        public string ErrorTitle
        {
            get => _errorTitle;
            set
            {
                _errorTitle = value;
                RaiseNotifyPropertyChanged(nameof(ErrorTitle));
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                RaiseNotifyPropertyChanged(nameof(ErrorMessage));
            }
        }

        public int ErrorCode
        {
            get => _errorCode;
            set
            {
                _errorCode = value;
                RaiseNotifyPropertyChanged(nameof(ErrorCode));
                // ErrorCodeString is derived from ErrorCode, so both names are raised together to
                // keep bindings in step.
                RaiseNotifyPropertyChanged(nameof(ErrorCodeString));
            }
        }

        /// <summary>
        /// Builds "code - name" when the code is a defined ApiCallErrors member and only the number
        /// otherwise; if -1 is not a member, the default code from HandleErrorWithErrorScreen shows
        /// as "(error code: -1)". UnspecifiedApiError returns null so no code is shown at all.
        /// </summary>
        public string ErrorCodeString
        {
            get
            {
                string displayString = Enum.IsDefined(typeof(ApiCallErrors), ErrorCode) ? $"{ErrorCode} - {(ApiCallErrors)ErrorCode}" : $"{ErrorCode}";

                if (ErrorCode == (int)ApiCallErrors.UnspecifiedApiError)
                {
                    return null;
                }

                return Translator.TranslateFormat("(error code: {0})", displayString);
            }
        }

        public bool IsDevelopmentMode => IsDebugBuild || IsInternalBuild;

        /// <summary>
        /// Each read creates a new command object; none of these properties caches its command.
        /// </summary>
        public ICommand SignInCommand => new DelegatingCommand(SignInCommand_ExecuteAction);
        public ICommand SignOutCommand => new DelegatingCommand(SignOutCommand_ExecuteAction);

        /// <summary>
        /// The three account commands open web view pages whose view type picks the account screen.
        /// </summary>
        public ICommand AccountOverviewCommand => this.CreateShowContentPageCommand(ContentPages.AccountOverview, WebViewPageConfiguration.ConfigurationForViewType(WebViewTypes.AccountOverview));
        public ICommand AccountReportsCommand => this.CreateShowContentPageCommand(ContentPages.AccountReports, WebViewPageConfiguration.ConfigurationForViewType(WebViewTypes.AccountReports));
        public ICommand AccountRedeemCommand => this.CreateShowContentPageCommand(ContentPages.AccountRedeem, WebViewPageConfiguration.ConfigurationForViewType(WebViewTypes.AccountRedeem));
        public ICommand AboutCommand => new DelegatingCommand(AboutCommand_ExecuteAction);
        public ICommand SearchCommand => new DelegatingCommand<object>(SearchCommand_ExecuteAction);

        public ICommand HistoryBackCommand => new DelegatingCommand(() => { this.ContentRegion.HistoryBack(); });
        public ICommand HistoryForwardCommand => new DelegatingCommand(() => { this.ContentRegion.HistoryForward(); });

        /// <summary>
        /// Both agent commands are disabled while the tracker reports processing, so a second
        /// synchronization cannot be started from the UI.
        /// </summary>
        public ICommand InstalledFontsCommand => new DelegatingCommand(InstalledFontsCommand_ExecuteAction, AgentFontManagerCommands_CanExecute);
        public ICommand ForceSynchronizationCommand => new DelegatingCommand(ForceSynchronizationCommand_ExecuteAction, AgentFontManagerCommands_CanExecute);
        public ICommand TerminateAgentCommand => new DelegatingCommand(TerminateAgentCommand_ExecuteAction);

        public ObservableCollection<ISuggestableItem> SuggestionItemsSource { get; } = new ObservableCollection<ISuggestableItem>();

        public ObservableProgressTracker FontSynchronizationTracker { get; } = new ObservableProgressTracker();

        /// <summary>
        /// Does nothing when already logged in; shows the login dialog modally, then lets
        /// HandleLoginDialogResult route register or lost-password requests. The returned result is
        /// not used here.
        /// </summary>
        private void SignInCommand_ExecuteAction()
        {
            if (_authSession.IsLoggedIn)
            {
                return;
            }

            IMvvmWindowService mvvmDialogService = _container.GetInstance<IMvvmWindowService>();
            LoginDialogViewModel loginDialog = _container.GetInstance<LoginDialogViewModel>();
            mvvmDialogService.ShowDialog(loginDialog, this);
            HandleLoginDialogResult(loginDialog);
        }

        /// <summary>
        /// Does nothing when logged out; the Logout reason is what DidReceivedViewModelMessage
        /// matches to return to the logo page with history cleared.
        /// </summary>
        private void SignOutCommand_ExecuteAction()
        {
            if (!_authSession.IsLoggedIn)
            {
                return;
            }

            _authSession.Logout(true, LoginStateChangeReason.Logout);
        }


        private void AboutCommand_ExecuteAction()
        {
            IMvvmWindowService mvvmDialogService = _container.GetInstance<IMvvmWindowService>();
            AboutDialogViewModel aboutDialog = _container.GetInstance<AboutDialogViewModel>();
            mvvmDialogService.ShowDialog(aboutDialog, this);
        }

        /// <summary>
        /// Checks run in order string, SearchInfo, ISuggestableItem; any other parameter, null
        /// included, falls through and does nothing.
        /// </summary>
        private void SearchCommand_ExecuteAction(object parameter)
        {
            // A simple string parameter perform a simple search.
            if (parameter is string searchString)
            {
                PostViewModelMessage(this.CreateShowContentPageMessage(ContentPages.FontsBrowser, new FontsBrowserPageConfiguration(new SearchInfo(searchString))));
                return;
            }
            // Searching using a SearchInfo
            if (parameter is SearchInfo searchInfo)
            {
                PostViewModelMessage(this.CreateShowContentPageMessage(ContentPages.FontsBrowser, new FontsBrowserPageConfiguration(searchInfo)));
                return;
            }
            // Suggestion was selected from the auto completetion list
            if (parameter is ISuggestableItem suggestion)
            {
                // "type-foundry" opens the foundry detail and "font-family" the font detail by the
                // suggestion's Id; every other suggestion type becomes a fonts browser search
                // built from the suggestion.
                switch (suggestion.Type)
                {
                    case "type-foundry":
                        PostViewModelMessage(this.CreateShowContentPageMessage(ContentPages.FoundryDetail, new FoundryDetailPageConfiguration(suggestion.Id)));
                        return;

                    case "font-family":
                        PostViewModelMessage(this.CreateShowContentPageMessage(ContentPages.FontDetail, new FontDetailPageConfiguration(suggestion.Id)));
                        return;

                    default:
                        PostViewModelMessage(this.CreateShowContentPageMessage(ContentPages.FontsBrowser, new FontsBrowserPageConfiguration(new SearchInfo(suggestion))));
                        return;
                }
            }
        }

        /// <summary>
        /// Opened with ShowWindow rather than ShowDialog, so the main window stays usable.
        /// </summary>
        private void InstalledFontsCommand_ExecuteAction()
        {
            IMvvmWindowService mvvmWindowService = _container.GetInstance<IMvvmWindowService>();
            InstalledFontsWindowViewModel viewModel = _container.GetInstance<InstalledFontsWindowViewModel>();
            mvvmWindowService.ShowWindow(viewModel, this);
        }

        /// <summary>
        /// Passes true to force synchronization. ConfigureAwait(true) resumes on the UI context,
        /// and the finally block ends tracking even when the sync throws, which re-enables the
        /// agent commands.
        /// </summary>
        private async void ForceSynchronizationCommand_ExecuteAction()
        {
            FontSynchronizationTracker.BeginProcessing();
            try
            {
                await _quataNor.SynchronizeFontsAsync(true).ConfigureAwait(true);
            }
            finally
            {
                FontSynchronizationTracker.EndProcessing();
            }
        }

        private bool AgentFontManagerCommands_CanExecute() => !FontSynchronizationTracker.IsProcessing;

        /// <summary>
        /// The message box defaults to Cancel and only Ok proceeds; a new QuataNorConnection is
        /// created for termination, the call waits until the agent ends, and then the whole
        /// application shuts down.
        /// </summary>
        private void TerminateAgentCommand_ExecuteAction()
        {
            IMvvmMessageBoxService mbService = _container.GetInstance<IMvvmMessageBoxService>();
            if (mbService.ShowMessageBox(this, Translator._("QuataNor is required when running application. Terminating agent will terminate application as well."), Translator._("Terminate Telneza Agent"), MvvmButtons.OkCancel, MvvmDialogTypes.Warning, MvvmDialogResult.Cancel) == MvvmDialogResult.Ok)
            {
                QuataNorConnection quataNorConnection = new QuataNorConnection();
                quataNorConnection.TerminateRunningAgentInstance(reason: TerminationReasons.Normal, waitUntilTerminates: true);
                Application.Current.Shutdown();
                return;
            }
        }

        /// <summary>
        /// Runs after any rental action: makes the agent service reachable within the shared
        /// timeout, then requests a normal, unforced synchronization. ConfigureAwait(false) lets
        /// the rest, including the finally block, continue off the UI context. The tracker is
        /// marked completed with true whether synchronization succeeded or failed.
        /// </summary>
        private async void RentalsService_SuccessfullRental(object sender, RentalActionEventArgs e)
        {
            Logger.Debug("Requesting font synchronization from Agent Service.");
            FontSynchronizationTracker.BeginProcessing();
            try
            {
                if (_quataNor is QuataNorConnection fsaConnection)
                {
                    fsaConnection.EnsureQuataNorServiceAvailable(timeout: TimeSpan.FromMilliseconds(QUATANOR_SERVICE_RESTART_TIMEOUT_MILLIS));
                }
                await _quataNor.SynchronizeFontsAsync().ConfigureAwait(false);
                Logger.Debug("Done font synchronization by Agent Service.");
            }
            catch (QuataNorException ex)
            {
                Logger.Error("Rental error.", ex);
                // Agent exceptions are logged and rethrown as they are.
                throw;
            }
            catch (Exception ex)
            {
                Logger.Error("Rental error.", ex);
                // Any non-agent failure is wrapped so callers only see QuataNorException from
                // this handler.
                throw new QuataNorException(Translator.Translate("Unable to re-synchronize fonts."), ex);
            }
            finally
            {
                FontSynchronizationTracker.SetCompleted(true);
            }
        }

        #region Authorization

        /// <summary>
        /// Senders that are not an IAuthSession are ignored; the state change is posted as a
        /// message so DidReceivedViewModelMessage updates the bound login properties.
        /// </summary>
        private void AuthSession_LoginStateChanged(object sender, LoginStateChangeEventArgs e)
        {
            IAuthSession authSession = sender as IAuthSession;
            if (authSession != null)
            {
                this.PostViewModelMessage(new LoginStateChangedMessage(authSession.IsLoggedIn, e.StateChangeReason));
            }
        }

        #endregion

        #region API Client Errors

        /// <summary>
        /// Connection failures are checked first and always get the not-connected error screen.
        /// Other errors are handled only when ApiError is an ErrorDataObject; otherwise eventArgs
        /// is left untouched. Each handled branch replaces eventArgs.Exception.
        /// </summary>
        private void ApiClient_ApiExceptionThrown(object sender, ApiCallErrorEventArgs eventArgs)
        {
            if (eventArgs.Exception is ApiConnectionException)
            {
                this.HandleErrorWithErrorScreen(eventArgs, Solrelio.SharedResources.SolrelioMessages.ErrorNotConnectedMessage, Solrelio.SharedResources.SolrelioMessages.ErrorNotConnectedTitle);
                return;
            }

            if (!(eventArgs.ApiError is ErrorDataObject error))
            {
                return;
            }

            Logger.Warn($"API Error encountered: {error.Error}");

            IMvvmMessageBoxService mbService = _container.GetInstance<IMvvmMessageBoxService>();
            switch (error.Error)
            {
                case ApiCallErrors.BadAccessToken:
                    // An invalid token logs the user out with reason InvalidAccessToken, replaces
                    // the exception with a plain cancellation and shows the server's message and
                    // title in an error box through ViewDispatcher.
                    _authSession.Logout(true, LoginStateChangeReason.InvalidAccessToken);
                    eventArgs.Exception = new OperationCanceledException();
                    ViewDispatcher.Invoke(() => { mbService.ShowMessageBox(this, error.Message, error.Title, dialogType: MvvmDialogTypes.Error); });
                    return;

                // These errors show no error screen; the server's message and title are wrapped in
                // a UserPresentableException instead.
                case ApiCallErrors.AuthorisationFailed:
                case ApiCallErrors.InvalidEmail:
                case ApiCallErrors.EntityNotExists:
                    HandleErrorWithUserPresentableException(eventArgs, error.Message, error.Title, error.Code);
                    return;

                // 404 and bad request share the same message text and the default title.
                case ApiCallErrors.HttpNotFound:
                    this.HandleErrorWithErrorScreen(eventArgs, Solrelio.SharedResources.SolrelioMessages.ApiErrorInvalidApiCall404, code: error.Code);
                    return;

                case ApiCallErrors.HttpBadRequest:
                    this.HandleErrorWithErrorScreen(eventArgs, Solrelio.SharedResources.SolrelioMessages.ApiErrorInvalidApiCall404, code: error.Code);
                    return;

                // A wrong collection hash gets its own title and message, with the server's error
                // code.
                case ApiCallErrors.UserCollectionWrongHash:
                    this.HandleErrorWithErrorScreen(
                        eventArgs: eventArgs,
                        message: Solrelio.SharedResources.SolrelioMessages.ApiErrorCollectionWrongHashMessage,
                        title: Solrelio.SharedResources.SolrelioMessages.ApiErrorCollectionWrongHashTitle,
                        code: error.Code
                    );
                    break;

                // Any other API error gets the generic unknown-error text with the server's code.
                default:
                    this.HandleErrorWithErrorScreen(eventArgs, Solrelio.SharedResources.SolrelioMessages.ApiErrorUnknown, code: error.Code);
                    return;
            }
        }

        /// <summary>
        /// The title falls back to a translated generic one. The original exception becomes the
        /// inner exception of an OperationCanceledException, and the posted UpdateMainWindowMessage
        /// is applied by PerformMainWindowUpdateWithMessage. Callers that pass no code, such as the
        /// connection case, show code -1.
        /// </summary>
        private void HandleErrorWithErrorScreen(ApiCallErrorEventArgs eventArgs, string message, string title = null, int code = -1)
        {
            title = title ?? Translator.Translate("Error while performing request");
            eventArgs.Exception = new OperationCanceledException(message, eventArgs.Exception);
            PostViewModelMessage(UpdateMainWindowMessage.CreateErrorMessageUpdateMessage(message, title, code));
        }

        /// <summary>
        /// Only replaces the exception, keeping the original as inner exception; nothing is posted
        /// and the error screen stays hidden.
        /// </summary>
        private static void HandleErrorWithUserPresentableException(ApiCallErrorEventArgs eventArgs, string message, string title = null, int code = -1)
        {
            title = title ?? Translator.Translate("Error while performing request");
            eventArgs.Exception = new UserPresentableException(title, message, eventArgs.Exception);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Window states other than Opened and Closed leave the update service alone.
        /// </summary>
        public void HandleWindowStateChanged(IWindowStateAware stateAware, WindowStates newState)
        {
            switch (newState)
            {
                case WindowStates.Opened:
                    // The update service runs while the window is open and is stopped when it
                    // closes.
                    _sparkleUpdateService.InitializeService();
                    break;
                case WindowStates.Closed:
                    _sparkleUpdateService.TerminateService();
                    break;
            }
        }

        /// <summary>
        /// The logo page is pushed first so the content region shows something while startup
        /// awaits. After the agent check, token refresh and data initialization run concurrently on
        /// the shared cancellation token.
        /// </summary>
        private async void MainWindowViewModel_FirstTimeActivated(object sender, EventArgs e)
        {
            ContentRegion.PushViewModel(_viewModelProvider.GetContentPageViewModel(ContentPages.LogoPage));

            if (_quataNor is QuataNorConnection fsaConnection)
            {
                // Blocks for up to QUATANOR_SERVICE_RESTART_TIMEOUT_MILLIS (5000 ms) to get
                // the agent service reachable before anything depends on it. This only applies
                // when the agent is the concrete connection type.
                fsaConnection.EnsureQuataNorServiceAvailable(timeout: TimeSpan.FromMilliseconds(QUATANOR_SERVICE_RESTART_TIMEOUT_MILLIS));
            }

            try
            {
                await Task.WhenAll(
                    _authSession.RefreshAccessTokenAsync(cancellationToken: _cancellationTokenSource.Token),
                    _dataService.InitializeAsync(_cancellationTokenSource.Token)
                ).ConfigureAwait(true);
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (ApiClientException ex)
            {
                throw new FatalErrorException(Solrelio.SharedResources.SolrelioMessages.ErrorNotConnectedTitle, Solrelio.SharedResources.SolrelioMessages.FatalNotConnectedMessage, ex);
            }

            // ConfigureAwait(true) above keeps this on the UI context, so the bound suggestion
            // list is refilled there.
            SuggestionItemsSource.ReplaceItems(_dataService.Suggestions, SuggestionItem.CreateFromModel);

            // After this await the rest may run off the UI context; the protocol URI step only
            // posts a message.
            await _solrelioControlService.StartupAsync().ConfigureAwait(false);

            // A URI stored at launch is handled once and then cleared; a malformed string makes
            // the Uri constructor throw UriFormatException.
            string protocolURIStartupString = ApplicationContext.SharedContext.SolrelioProtocolURI;
            if (protocolURIStartupString != null)
            {
                this.HandleSolrelioControlProcessRequestUri(new Uri(protocolURIStartupString));
                ApplicationContext.SharedContext.SolrelioProtocolURI = null;
            }
        }

        /// <summary>
        /// Shared by first-activation startup and Deactivated; it is cancelled once and never
        /// replaced.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// The control service is shut down first, and the startup token is cancelled only after
        /// that shutdown completes.
        /// </summary>
        private async void MainWindowViewModel_Deactivated(object sender, EventArgs e)
        {
            await _solrelioControlService.ShutdownAsync().ConfigureAwait(false);
            _cancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Handles one message type per call and returns after the first match; unknown messages
        /// are ignored.
        /// </summary>
        protected override void DidReceivedViewModelMessage(IViewModelMessage viewModelMessage)
        {
            if (viewModelMessage is ShowContentPageMessage showContentPageMessage)
            {
                // A page request hides the error screen before pushing, so a new page always
                // replaces an error screen that is showing.
                if (showContentPageMessage.ClearHistory)
                {
                    ContentRegion.HistoryClear();
                }
                IsDisplayErrorMessage = false;
                ContentRegion.PushViewModel(_viewModelProvider.GetContentPageViewModel(showContentPageMessage.ContentPage, showContentPageMessage.Configuration));
                return;
            }

            if (viewModelMessage is UpdateMainWindowMessage updateMainWindowMessage)
            {
                PerformMainWindowUpdateWithMessage(updateMainWindowMessage);
                return;
            }

            if (viewModelMessage is HandleSolrelioProtocolRequestUriMessage solrelioProtocolRequestUriMessage)
            {
                // A fresh handler per request; its bool result is ignored, so an unmatched URI
                // simply does nothing.
                SolrelioProtocolHandlerImpl handler = new SolrelioProtocolHandlerImpl(this);
                handler.HandleTelnezaProtocolUri(solrelioProtocolRequestUriMessage.RequestUri);
                return;
            }

            if (viewModelMessage is LoginStateChangedMessage loginStateChangedMessage)
            {
                IsLoggedIn = loginStateChangedMessage.IsLoggedIn;
                // Becomes null when there is no user, such as after logout.
                LoggedUserFullName = _authSession.User?.Name;
                // Logout and invalid-token changes go back to the logo page with history cleared;
                // other reasons keep the current page.
                switch (loginStateChangedMessage.StateChangeReason)
                {
                    case LoginStateChangeReason.Logout:
                    case LoginStateChangeReason.InvalidAccessToken:
                        PostViewModelMessage(new ShowContentPageMessage(ContentPages.LogoPage, clearHistory: true));
                        break;
                }
                return;
            }


        }

        /// <summary>
        /// The flags are independent, so one message can update several parts. The error flag is
        /// applied last and replaces breadcrumbs with a single "Application Error" entry that has
        /// no command, overriding breadcrumbs set earlier in the same message.
        /// </summary>
        private void PerformMainWindowUpdateWithMessage(UpdateMainWindowMessage updateMessage)
        {
            if (updateMessage.Types.HasFlag(UpdateMainWindowMessage.UpdateTypes.Breadcrumbs))
            {
                CurrentBreadcrumbs = updateMessage.Breadcrumbs;
            }

            if (updateMessage.Types.HasFlag(UpdateMainWindowMessage.UpdateTypes.SearchInfo))
            {
                SearchInfo = updateMessage.SearchInfo;
            }

            if (updateMessage.Types.HasFlag(UpdateMainWindowMessage.UpdateTypes.ErrorMessage))
            {
                IsDisplayErrorMessage = true;
                ErrorTitle = updateMessage.ErrorTitle;
                ErrorMessage = updateMessage.ErrorMessage;
                ErrorCode = updateMessage.ErrorCode;
                CurrentBreadcrumbs = new Tuple<ICommand, string>[] {
                    new Tuple<ICommand, string>(null, Translator.Translate("Application Error"))
                };
            }
        }

        /// <summary>
        /// Register and lost-password requests open web view pages and return Cancel; SignedIn
        /// returns the dialog's own result; any other value returns Cancel.
        /// </summary>
        private MvvmDialogResult HandleLoginDialogResult(LoginDialogViewModel loginDialog)
        {
            switch (loginDialog.LoginDialogResult)
            {
                case LoginDialogResults.RegisterRequest:
                    this.PostViewModelMessage(this.CreateShowContentPageMessage(ContentPages.WebView, WebViewPageConfiguration.ConfigurationForViewType(WebViewTypes.Registration)));

                    break;
                case LoginDialogResults.LostPasswordRequest:
                    this.PostViewModelMessage(this.CreateShowContentPageMessage(ContentPages.WebView, WebViewPageConfiguration.ConfigurationForViewType(WebViewTypes.LostPassword)));
                    break;
                case LoginDialogResults.SignedIn:
                    return loginDialog.DialogResult;
            }
            return MvvmDialogResult.Cancel;
        }
        #endregion

        /// <summary>
        /// The dialog opens preset with a "must be logged in" message. InvokeAsync yields the inner
        /// task, so the outer await gets it and the inner await waits for the dialog to close. The
        /// result is true only for SignedIn with an Ok dialog result.
        /// </summary>
        public async Task<bool> PerformLoginViaLoginDialogAsync()
        {
            IMvvmWindowService windowService = _container.GetInstance<IMvvmWindowService>();
            LoginDialogViewModel loginDialog = _container.GetInstance<LoginDialogViewModel>();
            loginDialog.ErrorMessage = Translator.Translate("You must be logged in to perform this action.");
            await (await ViewDispatcher.InvokeAsync(async () =>
            {
                return await windowService.ShowDialogAsync(loginDialog, this).ConfigureAwait(false);
            })).ConfigureAwait(false);

            return HandleLoginDialogResult(loginDialog) == MvvmDialogResult.Ok;
        }

        /// <summary>
        /// Used for both startup and control service requests; posting routes the URI through
        /// DidReceivedViewModelMessage and the protocol handler.
        /// </summary>
        public void HandleSolrelioControlProcessRequestUri(Uri requestUri)
        {
            this.PostViewModelMessage(new HandleSolrelioProtocolRequestUriMessage(requestUri));
        }

        /// <summary>
        /// Registered with WPF in the constructor for SuggestionItemsSource.
        /// </summary>
        private readonly object _suggestionItemsSourceLock = new object();

        /// <summary>
        /// The dialog runs InternalCreateCollectionAsync as its action. On Ok the action result is
        /// returned as a string; `as` gives null if it is not a string. Any other dialog result
        /// returns null.
        /// </summary>
        public async Task<string> ShowCreateUserCollectionDialogAsync(UserCollectionsCollection userCollections)
        {
            IMvvmWindowService windowService = _container.GetInstance<IMvvmWindowService>();
            TextInputDialogViewModel createDialog = _container.GetInstance<TextInputDialogViewModel>();
            createDialog.Title = Translator._("Create New User Collection");
            createDialog.InputCaption = Translator._("Collection Name:");
            createDialog.ActionCaption = Translator._("Create Collection");
            createDialog.AsyncAction = InternalCreateCollectionAsync;
            MvvmDialogResult dialogResult = await windowService.ShowDialogAsync(createDialog, this).ConfigureAwait(false);

            return dialogResult == MvvmDialogResult.Ok ? createDialog.ActionResult as string : null;
        }

        /// <summary>
        /// Creates the collection with a default cancellation token and returns the new
        /// collection's Id as the dialog's action result.
        /// </summary>
        private async Task<object> InternalCreateCollectionAsync(string collectionName)
        {
            var userCollection = await _authSession.UserCollections.CreateCollectionAsync(collectionName, default).ConfigureAwait(true);
            return userCollection.Id;
        }
    }
}
