using System.ServiceModel;
using System.Windows;
using System.Windows.Threading;
using Belvodex.Commons.Exceptions;
using Belvodex.Commons.UserInterface;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Wpf;
using Solrelio.Services.Remote;
using Solrelio.UI.Common.Services;
using Solrelio.Support;
using log4net;

namespace Solrelio
{
    /// <summary>
    /// The store client's application: shows the main window, unless another Solrelio already runs,
    /// shows an exception meant for the user in the error dialog and keeps running, and ends with an
    /// error dialog on any other unhandled exception.
    /// </summary>
    public sealed class SolrelioApp : MvvmApplication<MainWindowViewModel>
    {
        public const int UNHANDLED_ERROR_EXIT_CODE = 1000;

        private static readonly ILog Logger = LogManager.GetLogger(typeof(SolrelioApp));

        private readonly ISolrelioControl _runningInstance;

        private readonly IUIService _uiService;

        public SolrelioApp(MainWindowViewModel mainWindowViewModel, IMvvmWindowService windowService, ISolrelioControl runningInstance, IUIService uiService)
            : base(mainWindowViewModel, windowService)
        {
            _runningInstance = runningInstance;
            _uiService = uiService;

            Dispatcher.UnhandledException += Dispatcher_UnhandledException;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // The running instance owns the control service's pipe; this one hands it the link it
            // was started with and ends.
            if (HandOverToRunningInstance())
            {
                Shutdown();
                return;
            }

            base.OnStartup(e);
        }

        /// <summary>
        /// True when another Solrelio's control service answered. Nothing listening means this is
        /// the only one; a fault is that instance's answer to a start without a link.
        /// </summary>
        private bool HandOverToRunningInstance()
        {
            var requestUri = ApplicationContext.SharedContext.SolrelioProtocolURI;
            try
            {
                _runningInstance.ProcessRequestUri(requestUri);
            }
            catch (EndpointNotFoundException)
            {
                return false;
            }
            catch (FaultException)
            {
            }

            Logger.InfoFormat("Solrelio already runs; handed it the request URI '{0}'.", requestUri);
            return true;
        }

        private void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs eventArgs)
        {
            var ex = eventArgs.Exception;
            if (ex.UnwrapUserPresentableException() is IUserPresentableException presentable)
            {
                Logger.Warn("Showing the user an exception meant for the user.", ex);
                _uiService.ShowErrorDialog(presentable.Message, presentable.Title);
                eventArgs.Handled = true;
                return;
            }

            Logger.Fatal("Application encountered unhandled exception.", ex);
            ApplicationHelpers.DisplayUnhandledExceptionErrorDialog(ex);

            // Marked handled so WPF does not end the process, then shut down with the error exit
            // code.
            eventArgs.Handled = true;
            Shutdown(UNHANDLED_ERROR_EXIT_CODE);
        }
    }
}
