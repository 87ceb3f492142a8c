/*
 * Sets up NetSparkle update checks for the running application and enforces critical updates. The
 * constructor builds the appcast URL from the API endpoint, the entry assembly's revision and the
 * OS version, then attaches the UI factory and two event handlers. Each detection stores the
 * latest item. If the user later picks remind-me-later while that item is critical, a warning is
 * shown and the application shuts down. InitializeService starts NetSparkle's loop, and
 * CheckForUpdatesAsync runs a single check, with or without UI.
 */
namespace Solrelio.Services.SoftwareUpdate
{
    using System;
    using System.Reflection;
    using System.Threading.Tasks;

    using log4net;

    using global::NetSparkle;
    using global::NetSparkle.Enums;
    using global::NetSparkle.Interfaces;

    using Belvodex.MVVM.Core;

    using Solrelio.Support;

    public sealed class NetSparkleUpdateService
    {
        private const string SPARKLE_OS_TYPE_FORMAT = "winos-{0}";
        /// <summary>
        /// For example, revision 212 on Windows 10.0 gives
        /// "&lt;endpoint&gt;/api/v2/app/sparkle/212?os=winos-10.0".
        /// </summary>
        private const string SPARKLE_APPCAST_URL_FORMAT = "{0}/api/v2/app/sparkle/{1}?os={2}";
        private readonly Sparkle _sparkle;
        private readonly IMvvmWindowService _windowService;
        private readonly IMvvmMessageBoxService _messageBoxService;
        private AppCastItem _latestUpdateFound = null;

        public NetSparkleUpdateService(IUIFactory uiFactory, IMvvmWindowService windowService, IMvvmMessageBoxService messageBoxService)
        {
            _windowService = windowService;
            _messageBoxService = messageBoxService;
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            int assemblyVersionRevision = entryAssembly.GetName().Version.Revision;
            string appFileName = entryAssembly.ManifestModule.FullyQualifiedName;
            // ToString(2) keeps only major and minor, so 10.0.19045.0 becomes "10.0".
            string osType = string.Format(SPARKLE_OS_TYPE_FORMAT, Environment.OSVersion.Version.ToString(2));
            // Taken from the entry assembly's own file, so NetSparkle windows show the application
            // icon.
            System.Drawing.Icon appIcon = System.Drawing.Icon.ExtractAssociatedIcon(appFileName);
            string appCastUrl = string.Format(SPARKLE_APPCAST_URL_FORMAT, ApplicationContext.SharedContext.ApiEndpointUrl, assemblyVersionRevision, osType);
            Logger.DebugFormat("Loading AppCast info from: {0}", appCastUrl);
            // Without a factory, NetSparkle's DefaultUIFactory is used.
            _sparkle = new Sparkle(appCastUrl, appIcon, SecurityMode.Unsafe)
            {
                UIFactory = uiFactory ?? new DefaultUIFactory()
            };
            // The handlers are attached here so they are in place before InitializeService or any
            // manual check runs.
            _sparkle.UpdateDetected += Sparkle_UpdateDetected;
            _sparkle.RemindMeLaterSelected += Sparkle_RemindMeLaterSelected;
        }

        private void Sparkle_UpdateDetected(object sender, UpdateDetectedEventArgs e)
        {
            // Never cleared, so a later remind-me-later is judged against the most recent
            // detection.
            this._latestUpdateFound = e.LatestVersion;
        }

        private void Sparkle_RemindMeLaterSelected(AppCastItem item)
        {
            // Judged by the stored latest item rather than the item passed in; before any
            // detection, remind-me-later is allowed.
            if (_latestUpdateFound?.IsCriticalUpdate ?? false)
            {
                // Runs on the main view's dispatcher, because the message box and
                // Application.Current belong to the UI thread.
                this._windowService.MainWindowViewModel.ViewDispatcher.Invoke(() =>
                {
                    this._messageBoxService.ShowMessageBox(
                        this._windowService.MainWindowViewModel,
                        "Unable to skip critical application update. Please start application again and install update.",
                        "Critical application update",
                        MvvmButtons.Ok,
                        MvvmDialogTypes.Warning);
                    // Shuts down with exit code 0 once the warning has been dismissed.
                    System.Windows.Application.Current.Shutdown(0);
                });
            }
        }
        
        public void InitializeService()
        {
            // Starts NetSparkle's update loop; results arrive through the UI factory and the
            // handlers attached in the constructor.
            this._sparkle.StartLoop(true, true);
        }

        public async Task CheckForUpdatesAsync(bool showUi = true)
        {
            // A check with UI reports every outcome, including up-to-date, through the UI factory;
            // the quiet check does not ask the user.
            if (showUi)
            {
                await this._sparkle.CheckForUpdatesAtUserRequest().ConfigureAwait(false);
            }
            else
            {
                await this._sparkle.CheckForUpdatesQuietly().ConfigureAwait(false);
            }
        }

        public void TerminateService()
        {

        }

        #region Logging infrastructure

        private static readonly ILog Logger = LogManager.GetLogger(typeof(NetSparkleUpdateService));

        #endregion
    }
}
