/*
 * Starts the agent process. It configures log4net from an embedded resource, logs the assembly
 * version, and returns early if another instance already holds the agent mutex. Otherwise it
 * builds a SimpleInjector container of singletons, then resolves QuataNorApp from it and runs it.
 * Any exception that escapes is unwrapped and logged as fatal.
 */
using System;
using System.Reflection;
using Belvodex.Commons.Exceptions;
using Belvodex.Commons.System;
using Belvodex.Commons.UserInterface;
using QuataNor.Implementations;
using QuataNor.Services;
using QuataNor.UserInterface;
using Solrelio.API;
using Solrelio.Auth;
using Solrelio.Data.Services;
using Solrelio.Services.Airbrake;
using Solrelio.Support;
using log4net;
using log4net.Config;
using log4net.Repository.Hierarchy;
using SimpleInjector;

namespace QuataNor
{
    internal class Program
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(Program));

        [STAThread()]
        private static void Main()
        {
            // The using block keeps the single-instance object alive until the app has returned
            // and the container is disposed.
            using (var singleInstance = new SingleInstance(SolrelioConstants.AGENT_MUTEX_NAME))
            {
                // Logging is set up before the instance check so that a refused second start is
                // still recorded.
                BootstrapLogger();
                DisplayVersionInformation();

                if (!singleInstance.CheckSingleInstance(false))
                {
                    Logger.Warn("Only one instance of QuataNor is allowed to run. Terminating.");
                    return;
                }

                try
                {
                    // The container and its disposable singletons are disposed once Run returns.
                    using (var simpleInjector = BootstrapSimpleInjector())
                    {
                        var quataNorApp = simpleInjector.GetInstance<QuataNorApp>();
                        quataNorApp.Run();
                    }
                }
                catch (Exception e)
                {
                    e = e.UnwrapUserPresentableException();
                    Logger.Fatal("Fatal error while running QuataNor.", e);
                }
            }
        }

        private static Container BootstrapSimpleInjector()
        {
            var container = new Container();

            // The context is built first because its ApiEndpointUrl is needed to construct the
            // shared ApiClient.
            var applicationContext = new AgentServiceContext(container);

            container.RegisterSingleton(applicationContext);
            container.RegisterSingleton<IApiClient>(new ApiClient(applicationContext.ApiEndpointUrl, "/api/v2"));

            // Each of these four services is taken from the one registered IApiClient at first
            // resolution, so they all share that client.
            container.RegisterSingleton(() => container.GetInstance<IApiClient>().CommonService);
            container.RegisterSingleton(() => container.GetInstance<IApiClient>().AuthService);
            container.RegisterSingleton(() => container.GetInstance<IApiClient>().FontService);
            container.RegisterSingleton(() => container.GetInstance<IApiClient>().UserService);
            container.RegisterSingleton<IAirbrakeService>(() => AirbrakeService.SharedService);

            container.RegisterSingleton<IDownloadService, DownloadService>();
            container.RegisterSingleton<IDataService, AgentDataService>();
            container.RegisterSingleton<IAuthSession, AgentAuthSession>();
            container.RegisterSingleton<IFontManager, SolrelioFontManager>();

            container.RegisterSingleton<QuataNorNotifyIcon>();
            container.RegisterSingleton<QuataNorService>();

            container.RegisterSingleton<QuataNorApp>();

            // Building every registration now makes a wiring error throw here, inside the try in
            // Main, rather than at first use.
            container.Verify(VerificationOption.VerifyOnly);

            return container;
        }

        private static void DisplayVersionInformation()
        {
            var executingAssembly = Assembly.GetExecutingAssembly();
            Logger.InfoFormat("QuataNor version {0} starting...", executingAssembly.GetName().Version);
        }

        private static void BootstrapLogger()
        {
            // The resource name comes from the namespace, for example
            // "QuataNor.Resources.log4net.xml".
            using (var log4NetResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream($"{MethodBase.GetCurrentMethod().DeclaringType.Namespace}.Resources.log4net.xml"))
            {
                XmlConfigurator.Configure(log4NetResourceStream);
            }

            // Only appenders on the root logger are removed, and nothing is removed if the
            // repository is not a Hierarchy.
            if (LogManager.GetRepository() is Hierarchy log4netHierarchy)
            {
                log4netHierarchy.Root?.RemoveAppender("ConsoleAppender");
                log4netHierarchy.Root?.RemoveAppender("FileAppender");
            }
        }
    }
}
