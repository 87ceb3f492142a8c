/*
 * Runs the agent as a single WCF service instance that takes concurrent calls. StartAsync
 * initializes the data service, opens the host and starts a timer whose ticks refresh the sign-in
 * and synchronize the fonts; StopAsync undoes these steps in reverse order. Login, refresh and
 * sign-out all pass through _authLock, so the tokens and user read back from the shared
 * _authSession belong to the call that set them. Font work goes to the font manager from the
 * timer, after a successful login, or at the application's request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Belvodex.Commons.Wcf;
using log4net;
using QuataNor.Interfaces;
using QuataNor.Interfaces.WcfObjects;
using QuataNor.Services;
using Solrelio.Auth;
using Solrelio.Data.Services;

namespace QuataNor.Implementations
{
    /// <summary>
    /// The agent's work: hosts <see cref="IQuataNor" /> on its named pipe for the application (sign-in through the
    /// agent's <see cref="IAuthSession" />, font synchronization, termination), and synchronizes the fonts at start
    /// and every <see cref="SYNC_INTERVAL_MINUTES" /> minutes.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public sealed class QuataNorService : AbstractWcfService, IQuataNor
    {
        /// <summary>
        /// Period of the timer. Because the first tick comes at start, the fonts are checked at 0,
        /// 30 and 60 minutes, and so on.
        /// </summary>
        private const int SYNC_INTERVAL_MINUTES = 30;

        private static readonly ILog Logger = LogManager.GetLogger(typeof(QuataNorService));

        private readonly IAuthSession _authSession;
        private readonly IFontManager _fontManager;
        private readonly IDataService _dataService;
        /// <summary>
        /// One sign-in call at a time: a refresh token is good for one refresh.
        /// </summary>
        private readonly SemaphoreSlim _authLock = new SemaphoreSlim(1, 1);
        private Timer _syncTimer;
        /// <summary>
        /// Set only once the host is open, so StopAsync after a failed or missing start, or a
        /// second StopAsync, returns without closing anything.
        /// </summary>
        private bool _isStarted;

        public QuataNorService(IAuthSession authSession, IFontManager fontManager, IDataService dataService)
        {
            _authSession = authSession;
            _fontManager = fontManager;
            _dataService = dataService;
        }

        public IQuataNorServiceDelegate Delegate { get; set; }

        public async Task StartAsync()
        {
            // The database is ready before the host takes calls or the timer ticks.
            await _dataService.InitializeAsync(CancellationToken.None).ConfigureAwait(false);
            await OpenWcfHostAsync().ConfigureAwait(false);
            _isStarted = true;
            // The first tick signs in from the stored refresh token and synchronizes at once.
            _syncTimer = new Timer(SyncTimer_Tick, null, TimeSpan.Zero, TimeSpan.FromMinutes(SYNC_INTERVAL_MINUTES));
        }

        public async Task StopAsync()
        {
            if (!_isStarted)
            {
                return;
            }
            _isStarted = false;
            // Disposing stops further ticks, but a tick already running is not waited for.
            _syncTimer?.Dispose();
            await CloseWcfHostAsync().ConfigureAwait(false);
            await _dataService.FinalizeAsync(CancellationToken.None).ConfigureAwait(false);
        }

        #region IQuataNor

        public async Task<WcfAuthResponse> LoginAsync(string email, string password)
        {
            var response = await CallAuthSessionAsync(() => _authSession.LoginAsync(email, password)).ConfigureAwait(false);
            if (response.IsSuccess)
            {
                // Not awaited, so the login reply does not wait for downloads.
                // SynchronizeFontsLoggedAsync catches and logs its own failures, so the discarded
                // task does not fault.
                _ = SynchronizeFontsLoggedAsync();
            }
            return response;
        }

        public Task<WcfAuthResponse> RefreshAccessTokenAsync(string refreshToken)
        {
            return CallAuthSessionAsync(() => _authSession.RefreshAccessTokenAsync(refreshToken));
        }

        /// <summary>
        /// Signs out and removes the fonts installed for the user.
        /// </summary>
        public void Logout()
        {
            // Blocks until any login or refresh in progress has finished, so the session is not
            // signed out in the middle of one.
            _authLock.Wait();
            try
            {
                _authSession.Logout();
            }
            finally
            {
                _authLock.Release();
            }
            // Runs after the lock is released and blocks this call until every font is removed.
            _fontManager.RemoveAllFontsAsync().GetAwaiter().GetResult();
        }

        public Task SynchronizeFontsAsync(bool force = false)
        {
            return _fontManager.SynchronizeFontsAsync(force);
        }

        public IEnumerable<WcfFontRecord> GetInstalledFonts()
        {
            return _fontManager.GetInstalledFonts();
        }

        public void Terminate(TerminationReasons reason)
        {
            Logger.Info($"Termination requested: {reason}");
            // With no Delegate set, the request is only logged.
            Delegate?.HandleAgentServiceSignal(ServiceSignals.Terminate, reason);
        }

        #endregion

        /// <summary>
        /// Any failure, thrown or returned, is answered with IsSuccess false and the exception's data.
        /// </summary>
        private async Task<WcfAuthResponse> CallAuthSessionAsync(Func<Task<AuthResult>> authCall)
        {
            await _authLock.WaitAsync().ConfigureAwait(false);
            try
            {
                var result = await authCall().ConfigureAwait(false);
                // The tokens and user are read inside the lock, so they come from this call and
                // not from a later one.
                return result.Success
                    ? new WcfAuthResponse
                    {
                        IsSuccess = true,
                        AccessToken = _authSession.AccessToken,
                        RefreshToken = _authSession.RefreshToken,
                        User = new WcfUserData { Id = _authSession.User.Id, Email = _authSession.User.Email, FirstName = _authSession.User.FirstName, LastName = _authSession.User.LastName }
                    }
                    : CreateFailedResponse(result.Exception);
            }
            catch (Exception e)
            {
                // Also reached when reading the session after a successful call throws, for
                // example when User is null. The caller then gets a failed response instead of an
                // exception.
                Logger.Error("Sign-in call failed.", e);
                return CreateFailedResponse(e);
            }
            finally
            {
                _authLock.Release();
            }
        }

        /// <summary>
        /// A failed AuthResult without an exception yields a null ExceptionData, so the caller sees
        /// only IsSuccess false.
        /// </summary>
        private static WcfAuthResponse CreateFailedResponse(Exception exception) => new WcfAuthResponse
        {
            IsSuccess = false,
            ExceptionData = exception == null ? null : new WcfExceptionData { TypeName = exception.GetType().FullName, Message = exception.Message }
        };

        private async void SyncTimer_Tick(object state)
        {
            // The refresh's response is not checked. Synchronization follows whether or not the
            // refresh succeeded, and while signed out it runs only if fonts remain installed.
            if (_authSession.IsRefreshToken)
            {
                await RefreshAccessTokenAsync(null).ConfigureAwait(false);
            }
            await SynchronizeFontsLoggedAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Skipped when signed out with no font installed; signed out with fonts (e.g. offline), their expiry is still
        /// checked. Failures are logged.
        /// </summary>
        private async Task SynchronizeFontsLoggedAsync()
        {
            try
            {
                // GetInstalledFonts is inside the try, so a failure reading the records is logged
                // too.
                if (_authSession.IsLoggedIn || _fontManager.GetInstalledFonts().Any())
                {
                    await _fontManager.SynchronizeFontsAsync().ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                Logger.Error("Font synchronization failed.", e);
            }
        }
    }
}
