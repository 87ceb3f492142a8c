/*
 * Keeps an authentication session against the API client's auth service. Login and refresh both
 * load the user and both tokens from the returned OAuth token object, save the refresh token in
 * the data service options, and then raise LoginStateChanged. The constructor clears the session
 * without touching the options, restores only the refresh token from them, and registers this
 * instance as the API client's token provider, so later calls read AccessToken through
 * GetAccessTokenAsync. For the exception types they catch, login and refresh report failure
 * through AuthResult instead of throwing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Solrelio.API;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.Support;
using Solrelio.API.Exceptions;
using Solrelio.API.Services;
using AuthService = Solrelio.API.Services.AuthService;
using Solrelio.API.Support;
using Solrelio.Auth.Models;
using Solrelio.Data.Collections;
using Solrelio.Data.Services;
using log4net;

namespace Solrelio.Auth
{
    public class AgentAuthSession : IAuthSession, IApiTokenProvider
    {
        #region Constants

        /// <summary>
        /// Key for the saved refresh token: read in the constructor, written on every successful
        /// login or refresh, and removed when the session is invalidated with updateOptions true.
        /// </summary>
        private const string REFRESH_TOKEN_OPTION_KEY = "auth.refreshToken";

        #endregion

        #region Private Fields

        private static readonly ILog Logger = LogManager.GetLogger(typeof(AgentAuthSession));

        private readonly IDataService _dataService;
        private readonly IApiClient _apiClient;

        #endregion

        #region Public Events

        /// <summary>
        /// Raised after a login, a refresh, a rejected refresh token and a logout, always with the
        /// matching reason.
        /// </summary>
        public event EventHandler<LoginStateChangeEventArgs> LoginStateChanged;
        
        #endregion


        #region Public Properties

        public IAuthSessionDelegate Delegate { get; set; }

        public UserModel User { get; private set; }

        /// <summary>
        /// This session keeps no stored email address, so reading this property always throws.
        /// </summary>
        public string StoredEmailAddress => throw new NotSupportedException();


        public string RefreshToken { get; private set; }

        public string AccessToken { get; private set; }

        /// <summary>
        /// Login state depends only on User, not on the tokens, so a refresh token restored at
        /// construction still leaves this false until a refresh loads the user.
        /// </summary>
        public bool IsLoggedIn => User != null;

        /// <summary>
        /// False for a null, empty or whitespace-only token.
        /// </summary>
        public bool IsRefreshToken => !string.IsNullOrWhiteSpace(RefreshToken);


        #endregion
        


        #region Constructor
        public AgentAuthSession(IApiClient apiClient, IDataService dataService)
        {
            _dataService = dataService;
            _apiClient = apiClient;

            // updateOptions is false so the saved option is not removed; otherwise the next line
            // would always read null.
            InvalidateAuthSession(updateOptions: false);

            // Gives null when nothing is saved, which leaves IsRefreshToken false.
            RefreshToken = dataService.Options.GetStringValue(REFRESH_TOKEN_OPTION_KEY, null);

            // Set the token provider for the api client as thats where 
            // the oauth token are stored for access token refresh via refresh token
            apiClient.TokenProvider = this;

            // for debugging login state only
            LoginStateChanged += AgentAuthSession_LoginStateChanged;
        }

        private static void AgentAuthSession_LoginStateChanged(object sender, LoginStateChangeEventArgs e)
        {
            Logger.Debug($"AgentAuthSession: LoginStateChanged with reason {e.StateChangeReason}");
        }

        #endregion


        #region Async Methods

        /// <summary>
        /// Refit API errors and AuthException become a failed AuthResult; any other exception
        /// reaches the caller.
        /// </summary>
        public async Task<AuthResult> LoginAsync(string email, string password, CancellationToken cancellationToken = default)
        {
            try
            {
                Logger.Debug($"Trying to login with email '{email}'...");

                var loginRequest = new AuthService.LoginRequest(email, password);

                // apicall without retrying the login
                var tokenResponse = await ApiClient.ApiCall(() => _apiClient.AuthService.Login(loginRequest, "small", cancellationToken), false).ConfigureAwait(false);

                // The session and the saved refresh token are updated before the event, so
                // handlers already see the new user and tokens.
                LoadSessionFromOAuthTokenDataObject(tokenResponse.OAuthToken);

                Logger.Debug($"Login successful.");

                RaiseLoginStateChanged(LoginStateChangeReason.Login);

                return new AuthResult(success: true);
            }
            catch (Refit.ApiException exception)
            {
                // wrong username or password is handles as normal error (status code 401 - unauthorized)

                Logger.Error($"Login failed with error: {exception.GetContentAsError()?.Message}");
                // The parsed error body, which the log line above treats as possibly null, is
                // wrapped in a new AuthException.
                return new AuthResult(success: false, authException: new AuthException(exception.GetContentAsError()));
            }
            catch (AuthException authException)
            {
                return new AuthResult(success: false, authException: authException);
            }
        }

        /// <summary>
        /// Without an argument this uses the current RefreshToken property, either restored from
        /// options or set by the last login or refresh.
        /// </summary>
        public async Task<AuthResult> RefreshAccessTokenAsync(string refreshToken = null, CancellationToken cancellationToken = default)
        {
            try
            {
                refreshToken = refreshToken ?? RefreshToken;

                // if refresh token is null nothing has to be done
                if (refreshToken == null)
                {
                    // The AuthException catch below handles this, so a missing token gives a
                    // failed result rather than an exception for the caller.
                    throw new AuthException("RefreshToken is NULL and RefreshAsync called. Nothing to refresh.");
                }

                Logger.Debug("Trying to refresh access token...");

                var refreshRequest = new AuthService.RefreshTokenRequest(refreshToken);

                var tokenResponse = await ApiClient.ApiCall(() => _apiClient.AuthService.RefreshToken(refreshRequest, "small", cancellationToken), false).ConfigureAwait(false);

                LoadSessionFromOAuthTokenDataObject(tokenResponse.OAuthToken);

                Logger.Debug($"Refresh successful.");

                RaiseLoginStateChanged(LoginStateChangeReason.RefreshToken);

                return new AuthResult(success: true);
            }
            catch (Refit.ApiException exception)
            {

                Logger.Error($"Refresh token failed with error: {exception.GetContentAsError()?.Message}");

                // the provided refresh tokens seems to be invalid for some reason so we log out
                var errorDataObject = exception.GetContentAsError();

                // Only the InvalidRefreshToken error clears the in-memory refresh token and
                // reports InvalidRefreshToken; other API errors keep it, and User and AccessToken
                // are never changed here.
                if (errorDataObject?.Error == ApiCallErrors.InvalidRefreshToken)
                {
                    RefreshToken = null;
                    RaiseLoginStateChanged(LoginStateChangeReason.InvalidRefreshToken);
                }
                return new AuthResult(success: false, authException: new AuthException(errorDataObject));
            }
            catch (ApiClientException)
            {
                // No exception is attached, so ThrowExceptionOnError on this result throws its
                // generic message.
                return new AuthResult(success: false);
            }
            catch (AuthException authException)
            {
                return new AuthResult(success: false, authException: authException);
            }
        }

        /// <summary>
        /// A null id or a session without a user gives false; otherwise the ids must match exactly
        /// under ordinal string equality.
        /// </summary>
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

        /// <summary>
        /// This session offers no interactive login, so the call always throws.
        /// </summary>
        public Task<bool> EnsureLoggedInAsync(bool showLoginDialog = true)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Does nothing, and raises no event, when no user is loaded.
        /// </summary>
        public void Logout(bool updateOptions = true, LoginStateChangeReason logoutReason = LoginStateChangeReason.Logout)
        {
            if (IsLoggedIn)
            {
                // With updateOptions false the saved refresh token stays in the options.
                InvalidateAuthSession(updateOptions);

                Logger.Debug("Logged out.");

                RaiseLoginStateChanged(logoutReason);
            }
        }

        #endregion

        #region IApiTokenProvider

        /// <summary>
        /// Returns the current AccessToken whatever isOptional is; the result is null when no
        /// session is loaded.
        /// </summary>
        public async Task<string> GetAccessTokenAsync(bool isOptional, CancellationToken cancellationToken = default(CancellationToken))
        {
            return await Task.FromResult(AccessToken);
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Clears all three session values together, which keeps IsLoggedIn and IsRefreshToken
        /// false afterwards.
        /// </summary>
        private void InvalidateAuthSession(bool updateOptions = true)
        {
            User = null;
            RefreshToken = null;
            AccessToken = null;

            if (updateOptions)
            {
                _dataService.Options.RemoveOption(REFRESH_TOKEN_OPTION_KEY);
            }
        }

        /// <summary>
        /// Replaces all three values from one token object, so the user and tokens always come from
        /// the same response.
        /// </summary>
        private void LoadSessionFromOAuthTokenDataObject(OAuthTokenDataObject tokenDataObject, bool updateOptions = true)
        {
            User = UserModel.CreateFromDataObject(tokenDataObject.User);
            RefreshToken = tokenDataObject.RefreshToken;
            AccessToken = tokenDataObject.AccessToken;


            Logger.Debug("Loaded session information from OAuthToken data object:");
            Logger.Debug($"- User         : {User.Email}");
            Logger.Debug($"- Refresh Token: {(string.IsNullOrEmpty(RefreshToken) ? "(none)" : "(set)")}");
            Logger.Debug($"- Access Token : {(string.IsNullOrEmpty(AccessToken) ? "(none)" : "(set)")}");

            if (updateOptions)
            {
                // Saves the newest refresh token, which may be null or empty, so the next
                // construction restores it.
                _dataService.Options.SetStringValue(REFRESH_TOKEN_OPTION_KEY, RefreshToken);
            }
        }

        private void RaiseLoginStateChanged(LoginStateChangeReason changeReason)
        {
            // The null check covers the case of no subscribers, but the constructor always adds
            // the debug handler.
            LoginStateChanged?.Invoke(this, new LoginStateChangeEventArgs(changeReason));
        }

        #endregion
    }
}
