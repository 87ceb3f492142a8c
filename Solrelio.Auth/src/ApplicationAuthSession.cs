/*
 * Keeps an authentication session through an IQuataNor service instead of calling the API auth
 * service directly. Login, refresh and logout are passed to that service, and a successful
 * response is copied into User and both tokens before LoginStateChanged is raised. Only the user's
 * email is saved in options, and no token is. The session owns UserCollections: a handler added in
 * the constructor reloads it after AppStart, RefreshToken or Login and invalidates it for any
 * other reason. EnsureLoggedInAsync tries three steps in turn: an existing user, a token refresh,
 * and finally the delegate's login dialog.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Solrelio.API;
using Solrelio.API.Collections;
using Solrelio.API.Exceptions;
using Solrelio.API.Services;
using Solrelio.Auth.Collections;
using Solrelio.Auth.Models;
using Solrelio.Data.Collections;
using Solrelio.Data.Services;
using Belvodex.MVVM.Core;
using QuataNor.Interfaces;
using QuataNor.Interfaces.WcfObjects;
using log4net;

namespace Solrelio.Auth
{
    public class ApplicationAuthSession : IAuthSession, IApiTokenProvider
    {
        #region Constants
        /// <summary>
        /// Key for the last logged-in email: read into StoredEmailAddress at construction and
        /// written on each successful login or refresh.
        /// </summary>
        private const string USER_EMAIL_OPTION_KEY = "auth.email";

        #endregion

        #region Private Fields

        private static readonly ILog Logger = LogManager.GetLogger(typeof(ApplicationAuthSession));

        private readonly IQuataNor _quataNor;
        private readonly IDataService _dataService;

        #endregion


        #region Public Events

        public event EventHandler<LoginStateChangeEventArgs> LoginStateChanged;

        #endregion


        #region Public Properties

        public IAuthSessionDelegate Delegate { get; set; }

        public UserModel User { get; private set; }

        public string StoredEmailAddress { get; private set; }


        public string RefreshToken { get; private set; }

        public string AccessToken { get; private set; }

        public bool IsLoggedIn => User != null;

        public bool IsRefreshToken => !string.IsNullOrWhiteSpace(RefreshToken);


        /// <summary>
        /// Built once in the constructor with this session, and kept in step with it by the login
        /// state handler.
        /// </summary>
        public UserCollectionsCollection UserCollections { get; }

        #endregion


        #region Constructor

        public ApplicationAuthSession(IUserService userService, IApiClient apiClient, IDataService dataService, IQuataNor quataNor, IMvvmMessageBoxService messageBoxService)
        {
            _quataNor = quataNor;
            _dataService = dataService;

            // Token provider only to show authorization headers, although the token itself is not necessary anymore (in fact caused issues qith authorization)
            apiClient.TokenProvider = this;

            // Null when no email is saved.
            StoredEmailAddress = dataService.Options.GetStringValue(USER_EMAIL_OPTION_KEY, null);

            // This must be created before the handler is added, because the handler uses
            // UserCollections.
            UserCollections = new UserCollectionsCollection(this, userService, messageBoxService);

            // also add callbacks for certain login state change to make sure collection are updated appropriately
            LoginStateChanged += ApplicationAuthSession_LoginStateChanged;
        }

        /// <summary>
        /// As an async void handler, the method that raises the event goes on as soon as the reload
        /// first yields, and exceptions from the reload do not reach that method.
        /// </summary>
        private async void ApplicationAuthSession_LoginStateChanged(object sender, LoginStateChangeEventArgs e)
        {
            // AppStart, RefreshToken and Login force a reload; every other reason only invalidates
            // the collection.
            if (e.StateChangeReason == LoginStateChangeReason.AppStart || e.StateChangeReason == LoginStateChangeReason.RefreshToken || e.StateChangeReason == LoginStateChangeReason.Login)
            {
                await UserCollections.RefreshCollectionAsync(CollectionRefreshModes.ReplaceExisting).ConfigureAwait(false);
            }
            else
            {
                UserCollections.InvalidateCollection(true);
            }
        }

        #endregion


        #region Async Methods

        public async Task<AuthResult> LoginAsync(string email, string password, CancellationToken cancellationToken = default)
        {
            // On failure the session stays unchanged and no event is raised.
            var response = await _quataNor.LoginAsync(email, password).ConfigureAwait(false);

            if (response.IsSuccess)
            {
                LoadSessionFromWcfAuthResponse(response);

                RaiseLoginStateChanged(LoginStateChangeReason.Login);
            }

            // A null ExceptionData leaves Exception null, so ThrowExceptionOnError falls back to
            // its generic message.
            return new AuthResult(success: response.IsSuccess, authException: response.ExceptionData?.ToException<AuthException>());
        }
        
        public async Task<AuthResult> RefreshAccessTokenAsync(string refreshToken = null, CancellationToken cancellationToken = default)
        {
            // The argument is passed on as given; unlike the agent session, null does not fall
            // back to the RefreshToken property.
            var response = await _quataNor.RefreshAccessTokenAsync(refreshToken).ConfigureAwait(false);

            if (response.IsSuccess)
            {
                LoadSessionFromWcfAuthResponse(response);

                // Reported as Login, not RefreshToken; both reload the collection.
                RaiseLoginStateChanged(LoginStateChangeReason.Login);
            }

            return new AuthResult(success: response.IsSuccess, authException: response.ExceptionData?.ToException<AuthException>());
        }

        public async Task<bool> EnsureLoggedInAsync(bool showLoginDialog = true)
        {
            if (IsLoggedIn)
            {
                return true;
            }

            var refreshSuccessful = false;

            // RefreshToken is only set by a successful login or refresh in this instance and is
            // cleared by logout, so after a logout this step is skipped.
            if (IsRefreshToken)
            {                
                try
                {
                    // No argument is given, so null is passed on to the service.
                    refreshSuccessful = (await RefreshAccessTokenAsync().ConfigureAwait(false)).Success;
                }
                catch (ApiClientException exception)
                {
                    // if api could not be reached there are network problems mostly
                    Logger.Warn("Error communicating with API server. Probably connection is down.", exception);
                    // A refresh that cannot reach the server is handled like a rejected one and
                    // moves on to the dialog steps.
                    refreshSuccessful = false;
                }
            }

            if (refreshSuccessful)
            {
                return true;
            }



            // With the dialog turned off, a failed refresh simply gives false.
            if (!showLoginDialog)
            {
                return false;
            }

            if (Delegate != null)
            {
                return await Delegate.PerformLoginViaLoginDialogAsync().ConfigureAwait(false);
            }

            // Reached only when a dialog is requested but no Delegate has been set.
            throw new ArgumentNullException(nameof(Delegate));
        }

        public bool IsCurrentUser(string userId)
        {
            if (userId == null)
            {
                return false;
            }
            if (!IsLoggedIn)
            {
                return false;
            }
            return User.Id == userId;
        }

        #endregion


        #region Public Methods

        public void Logout(bool updateOptions = true, LoginStateChangeReason logoutReason = LoginStateChangeReason.Logout)
        {
            if (IsLoggedIn)
            {
                // The service logs out before the local state is cleared and the event is raised;
                // when no user is loaded nothing happens.
                _quataNor.Logout();

                InvalidateAuthSession();

                RaiseLoginStateChanged(logoutReason);
            }
        }
        #endregion


        #region IApiTokenProvider
        
        public async Task<string> GetAccessTokenAsync(bool isOptional, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Returns the current AccessToken whatever isOptional is; the result is null while
            // logged out.
            return await Task.FromResult(AccessToken);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Clears only the in-memory values, so the saved email and StoredEmailAddress stay after
        /// logout.
        /// </summary>
        private void InvalidateAuthSession()
        {
            User = null;
            RefreshToken = null;
            AccessToken = null;
        }

        private void LoadSessionFromWcfAuthResponse(WcfAuthResponse authResponse, bool updateOptions = true)
        {
            RefreshToken = authResponse.RefreshToken;
            AccessToken = authResponse.AccessToken;
            // Only id, email and names are copied from the response user into a new model.
            User = new UserModel
            {
                Id = authResponse.User.Id,
                Email = authResponse.User.Email,
                FirstName = authResponse.User.FirstName,
                LastName = authResponse.User.LastName,
            };


            Logger.Debug("Loaded session information from OAuthToken data object:");
            Logger.Debug($"- User         : {User.Email}");
            Logger.Debug($"- Refresh Token: {(string.IsNullOrEmpty(RefreshToken) ? "(none)" : "(set)")}");
            Logger.Debug($"- Access Token : {(string.IsNullOrEmpty(AccessToken) ? "(none)" : "(set)")}");

            if (updateOptions)
            {
                // The saved option and StoredEmailAddress both change only when updateOptions is
                // true, which keeps them equal.
                _dataService.Options.SetStringValue(USER_EMAIL_OPTION_KEY, User.Email);
                StoredEmailAddress = authResponse.User.Email;
            }
        }

        private void RaiseLoginStateChanged(LoginStateChangeReason changeReason)
        {
            LoginStateChanged?.Invoke(this, new LoginStateChangeEventArgs(changeReason));
        }

        #endregion
    }
}
