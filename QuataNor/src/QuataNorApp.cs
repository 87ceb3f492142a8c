using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Belvodex.Commons.Exceptions;
using Belvodex.Commons.System;
using Belvodex.Commons.UserInterface;
using QuataNor;
using QuataNor.Implementations;
using QuataNor.Interfaces;
using QuataNor.UserInterface;
using Solrelio.Support;
using Solrelio.Utility;
using JetBrains.Annotations;
using log4net;

namespace QuataNor
{
    /// <summary>
    /// Tray-only WPF application that owns the agent service and the notify icon, and keeps the
    /// utility process alive for as long as the agent runs.
    /// </summary>
    public sealed class QuataNorApp : Application, IQuataNorServiceDelegate
    {
        private readonly QuataNorService _agentService;
        private readonly QuataNorNotifyIcon _notifyIcon;
        /// <summary>
        /// Written by the UI thread and read by the watchdog thread without synchronization; the
        /// watchdog sees the change on its next loop check.
        /// </summary>
        private bool _isTerminating;
        private readonly Thread _utilWatchdogThread;

        public const int UNHANDLED_ERROR_EXIT_CODE = 1000;
        public const int SOFTWARE_UPDATE_EXIT_CODE = 1001;
        private const int UTIL_INSTANCE_CHECK_TIMEOUT_MILLIS = 1000;

        public QuataNorApp([NotNull] QuataNorService agentService,
            [NotNull] QuataNorNotifyIcon notifyIcon)
        {
            _agentService = agentService;
            _notifyIcon = notifyIcon;

            // The service reports back through this delegate, so assign it before the service is
            // started.
            _agentService.Delegate = this;

            Startup += QuataNorApp_OnStartup;
            Exit += QuataNorApp_OnExit;
            Dispatcher.UnhandledException += Dispatcher_UnhandledException;

            // Created here but started only once the service is running, and joined on exit.
            _utilWatchdogThread = new Thread(UtilWatchdogThread_Start);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            Logger.DebugFormat("Starting with arguments: {0}", string.Join(", ", e.Args));

            // Any argument makes ProcessCommandLineArguments throw, so the false branch is never
            // taken.
            if (!ProcessCommandLineArguments(e.Args))
            {
                Shutdown();
                return;
            }

            base.OnStartup(e);
        }

        private async void QuataNorApp_OnStartup(object sender, StartupEventArgs e)
        {
            _notifyIcon.Initialize(Assembly.GetExecutingAssembly());
            _notifyIcon.SetIcon("QuataNor.AppIcon.ico");

            _notifyIcon.ExitClick += NotifyIcon_ExitClick;
            _notifyIcon.DoubleClick += NotifyIcon_DoubleClick;

            // ConfigureAwait(true) keeps the icon calls after this on the UI thread.
            await _agentService.StartAsync().ConfigureAwait(true);
            _notifyIcon.Show();

            _isTerminating = false;
            // A Thread can be started only once, so this handler must not run twice.
            _utilWatchdogThread.Start();
        }

        private void QuataNorApp_OnExit(object sender, ExitEventArgs e)
        {
            _isTerminating = true;

            // Blocks the UI thread until the watchdog has killed the utility processes and slept
            // for one timeout interval. After a failed start-up the thread never started, and
            // Join on it would throw.
            if (_utilWatchdogThread.IsAlive)
            {
                _utilWatchdogThread.Join();
            }
            _notifyIcon.Hide();

            // Waited for here, else the process may end before StopAsync completes; it runs on the
            // pool, as its continuations cannot come back to this thread while it waits.
            Task.Run(() => _agentService.StopAsync()).GetAwaiter().GetResult();
        }

        /// <summary>
        ///     Tries to double acquire util mutex, in order to ensure it is killed correctly on
        ///     agent termination and restarted when necessary. Normal kill ensures if util is
        ///     still responsive is cleaned up correctly.
        /// </summary>
        private void UtilWatchdogThread_Start()
        {
            var fsUtilSingleInstance = new SingleInstance(false,
                SolrelioConstants.UTILITY_MUTEX_NAME);
            // A successful acquire means no utility holds the mutex. Release it at once so the
            // started utility can take it.
            while (!_isTerminating)
            {
                // Try to acquire the Utility mutex or otherwise bring it up, but keep polling it in
                // case it was killed
                if (fsUtilSingleInstance.CheckSingleInstance(UTIL_INSTANCE_CHECK_TIMEOUT_MILLIS))
                {
                    fsUtilSingleInstance.ReleaseMutex(false);
                    // Checked again because termination may have been requested while
                    // CheckSingleInstance waited.
                    if (!_isTerminating)
                    {
                        SolrelioUtilityHelper.StartUtilProcess();
                        // Gives the new process time to take the mutex before the next check, so
                        // it is not started twice.
                        Thread.Sleep(UTIL_INSTANCE_CHECK_TIMEOUT_MILLIS);
                    }
                }
            }

            // Always true once the loop ends.
            if (_isTerminating)
            {
                // Every process named "fsutil" is killed, not only those this agent started.
                var processes = System.Diagnostics.Process.GetProcessesByName("fsutil");
                if (processes.Length == 0)
                {
                    Logger.Warn("No Utility processes found to kill!");
                    return;
                }

                foreach (var fsUtil in processes)
                {
                    Logger.DebugFormat("Killing utility process ID {0}", fsUtil.Id);
                    fsUtil.Kill();
                }

                Logger.DebugFormat("Utility processes killed, terminating agent.");
                // Allow the util process a second to exit normally
                Thread.Sleep(UTIL_INSTANCE_CHECK_TIMEOUT_MILLIS);
            }
        }

        /// <summary>
        /// The agent takes no arguments: an empty list returns true, and the first argument throws.
        /// </summary>
        private bool ProcessCommandLineArguments(IEnumerable<string> args)
        {
            foreach (var arg in args)
            {
                throw new CmdLineArgumentException($"Invalid command line argument: {arg}");
            }

            return true;
        }

        private void Dispatcher_UnhandledException(object sender,
            DispatcherUnhandledExceptionEventArgs eventArgs)
        {
            var ex = eventArgs.Exception;
            Logger.Fatal("Application encountered unhandled exception.", ex);
            ApplicationHelpers.DisplayUnhandledExceptionErrorDialog(ex);

            // Marked handled so WPF does not end the process, then shut down with the error exit
            // code.
            eventArgs.Handled = true;
            Shutdown(UNHANDLED_ERROR_EXIT_CODE);
        }

        private void NotifyIcon_ExitClick(object sender, EventArgs eventArgs)
        {
            Shutdown(0);
        }

        private static void NotifyIcon_DoubleClick(object sender, EventArgs eventArgs)
        {
            try
            {
                ProcessHelper.StartInAppPath(SolrelioConstants.SOLRELIO_EXECUTABLE);
            }
            catch (Exception e)
            {
                Logger.Error("Unable to start Solrelio Application.", e);
            }
        }

        public void HandleAgentServiceSignal(ServiceSignals signal, object state = null)
        {
            // The signal and state are ignored; any signal shuts the app down. Invoke marshals the
            // call because the signal may arrive from another thread.
            Current.Dispatcher.Invoke(() => { Shutdown(0); });
        }

        private static readonly ILog Logger = LogManager.GetLogger(typeof(QuataNorApp));
    }
}
