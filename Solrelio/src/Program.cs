/*
 * Starts the desktop application by configuring log4net from an embedded resource, loading the
 * translation bundle, applying embedded-browser and protocol registry settings, then building a
 * SimpleInjector container and running the SolrelioApp it resolves. The container registers the
 * API clients, MVVM services, application services and every dialog and page, and is verified
 * before anything is resolved from it. An exception thrown inside the try block, including one
 * escaping app.Run, is shown in an error dialog, and the process then exits with the
 * unhandled-error code. The logger and translation setup run before the try block, so their
 * failures bypass that dialog.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using Belvodex.Caching;
using Belvodex.Commons.Exceptions;
using Belvodex.Commons.System;
using Belvodex.Commons.UserInterface;
using Belvodex.Gettext;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Wpf;
using Solrelio.API;
using Solrelio.API.Services;
using QuataNor.Interfaces;
using QuataNor.Implementations;
using Solrelio.Auth;
using Solrelio.Rentals;
using Solrelio.Services.Airbrake;
using Solrelio.Services.Cache;
using Solrelio.Services.Remote;
using Solrelio.Services.Sharing;
using Solrelio.Services.SoftwareUpdate;
using Solrelio.Services.SoftwareUpdate.NetSparkle;
using Solrelio.Support;
using Solrelio.Controls;
using Solrelio.Data.Services;
using Solrelio.Dialogs;
using Solrelio.i18n;
using Solrelio.Rentals.Dialogs;
using Solrelio.Support.Registry;
using Solrelio.UI.Common;
using Solrelio.UI.Common.Dialogs;
using Solrelio.UI.Common.Services;
using Solrelio.UI.Components.Controls.Dialogs;
using Solrelio.UI.Components.Dialogs;
using Solrelio.UI.Pages;
using Solrelio.UI.Pages.Collections;
using Solrelio.UI.Pages.Discover;
using Solrelio.UI.Pages.Dialogs;
using Solrelio.UI.Pages.MyLibrary;
using Solrelio.UI.Pages.Store;
using Solrelio.Windows;
using Solrelio.Wpf;
using log4net;
using log4net.Repository.Hierarchy;
using NetSparkle.Interfaces;
using SimpleInjector;
using ErrorDialog = Solrelio.UI.Common.Dialogs.ErrorDialog;
using ErrorDialogViewModel = Solrelio.UI.Common.Dialogs.ErrorDialogViewModel;

namespace Solrelio
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            BootstrapLogger();
            LoadTranslationByCulture(args);

            try
            {
                var timestamp = BuildTimestamp.IsBuildExpired;
                // Browser settings and the protocol registration are applied before the container
                // is built, so they are in place before any application window is created.
                WebBrowserFeaturesHelper.FixBrowserVersion(applicationName: "Solrelio");
                WebBrowserFeaturesHelper.SetHighDPIBrowserSupport(true, applicationName: "Solrelio");
                SolrelioProtocolRegistryHelper.RegisterSolrelioProtocol();

                // The container lives for the whole run and is disposed once app.Run returns.
                using (var container = BootstrapSimpleInjector())
                {
                    var app = container.GetInstance<SolrelioApp>();
                    app.Run();
                }
            }
            catch (Exception exception)
            {
                ApplicationHelpers.DisplayUnhandledExceptionErrorDialog(
                    exception.UnwrapUserPresentableException()
                );
                // Exit runs after the error dialog returns, so a failed start ends with the
                // application's unhandled-error code rather than a normal return from Main.
                Environment.Exit(SolrelioApp.UNHANDLED_ERROR_EXIT_CODE);
            }
        }
        /// <summary>
        /// Builds a translation bundle for a fixed en-EN culture and loads the satellite resources
        /// of AssemblyHandle.Assembly into it.
        /// </summary>
        private static void LoadTranslationByCulture(IReadOnlyList<string> args)
        {
            var culture = CultureInfo.CreateSpecificCulture("en-EN");

            TranslationBundle
                .Create(culture)
                .LoadSatellite(AssemblyHandle.Assembly);
        }
        /// <summary>
        /// Registration order here does not matter for resolution, because SimpleInjector builds
        /// instances lazily; all registrations must be made before the first resolve or Verify,
        /// after which the container is locked.
        /// </summary>
        private static Container BootstrapSimpleInjector()
        {
            var container = new Container();
            // The context receives the container and is registered as a ready-made singleton; its
            // ApiEndpointUrl and FileCacheRootFolder are read by the registrations below.
            var context = new ApplicationContext(container);

            // Register domain api service clients
            container.RegisterSingleton(context);
            // The API client is built immediately from the context's endpoint URL with the
            // "/api/v2" path, rather than on first resolve.
            container.RegisterSingleton<IApiClient>(new ApiClient(context.ApiEndpointUrl, "/api/v2"));
            // Each service is registered through a delegate that reads a property of the single
            // IApiClient, so the service type resolves to the instance the client exposes, read
            // once because the registration is a singleton.
            container.RegisterSingleton(() => container.GetInstance<IApiClient>().CommonService);
            container.RegisterSingleton(() => container.GetInstance<IApiClient>().AuthService);
            container.RegisterSingleton(() => container.GetInstance<IApiClient>().FontService);
            container.RegisterSingleton(() => container.GetInstance<IApiClient>().UserService);

            // Register MVVM compoenents
            container.RegisterSingleton<IMvvmViewLocator, WpfViewLocator>();
            container.RegisterSingleton<IMvvmWindowService, WpfWindowService>();
            container.RegisterSingleton<IMvvmMessageBoxService, WpfMessageBoxService>();
            container.RegisterSingleton<IMvvmFileDialogService, Win32FileDialogService>();

            // Register service components
            container.RegisterSingleton<IAirbrakeService>(() => AirbrakeService.SharedService);
            // The cache registry is created on first resolve and rooted at the context's file
            // cache folder.
            container.RegisterSingleton<ICacheRegistry>(() => new SolrelioCacheRegistry(context.FileCacheRootFolder));
            container.RegisterSingleton<IDownloadService, DownloadService>();
            container.RegisterSingleton<IDataService, ApplicationDataService>();
            container.RegisterSingleton<IAuthSession, ApplicationAuthSession>();
            container.RegisterSingleton<IRentalService, RentalService>();
            container.RegisterSingleton<IQuataNor, QuataNorConnection>();
            container.RegisterSingleton<ISolrelioControl, SolrelioControlConnection>();
            container.RegisterSingleton<ISolrelioControlService, SolrelioControlService>();
            container.RegisterSingleton<ISharingService, SharingService>();

            // Register software update
            container.RegisterSingleton<IUIFactory, SolrelioUIFactory>();
            // Both flags are false, so every resolve yields a new download dialog and view model.
            container.RegisterViewAndViewModel<DownloadProgressDialog, DownloadProgressDialogViewModel>(false, false);
            container.RegisterSingleton<NetSparkleUpdateService>();

            // Register Application components
            container.RegisterSingleton<SolrelioApp>();
            // Passing true makes the view model a singleton, and the view stays a singleton by
            // default, so the main window and main menu each exist once per run.
            container.RegisterViewAndViewModel<MainWindow, MainWindowViewModel>(true);
            container.RegisterViewAndViewModel<MainMenu, MainMenuViewModel>(true);
            // Dialogs use transient view and view model, so each time a dialog opens it starts
            // with fresh state.
            container.RegisterViewAndViewModel<SolrelioDialog, SolrelioDialogViewModel>(false, false);
            container.RegisterViewAndViewModel<ErrorDialog, ErrorDialogViewModel>(false, false);
            container.RegisterViewAndViewModel<LoginDialog, LoginDialogViewModel>(false, false);
            container.RegisterViewAndViewModel<AboutDialog, AboutDialogViewModel>(false, false);
            container.RegisterViewAndViewModel<FontRentalDialog, FontRentalDialogViewModel>(false, false);
            container.RegisterViewAndViewModel<ProgressDialog, ProgressDialogViewModel>(false, false);
            container.RegisterViewAndViewModel<WebFontCssCodeDialog, WebFontCssCodeDialogViewModel>(false, false);
            container.RegisterViewAndViewModel<TextInputDialog, TextInputDialogViewModel>(false, false);
            container.RegisterViewAndViewModel<InstalledFontsWindow, InstalledFontsWindowViewModel>(false, false);
            container.RegisterSingleton<IUIService, UIService>();

            // Register page content components
            container.Register<LibraryCollectionBrowserPage>();
            container.RegisterSingleton<RentalsBrowserViewModel>();
            container.RegisterSingleton<FreeTrialsBrowserViewModel>();
            container.RegisterSingleton<SharedFontsBrowserViewModel>();
            // Pages use the defaults: one shared view instance, paired with a new view model on
            // each resolve.
            container.RegisterViewAndViewModel<WebFontsManagerPage, WebFontsManagerViewModel>();
            container.RegisterViewAndViewModel<StorefrontPage, StorefrontViewModel>();
            container.RegisterViewAndViewModel<FontsBrowserPage, FontsBrowserViewModel>();
            container.RegisterViewAndViewModel<FoundriesBrowserPage, FoundriesBrowserViewModel>();
            container.RegisterViewAndViewModel<CollectionBrowserPage, CollectionBrowserViewModel>();
            container.RegisterViewAndViewModel<CuratedCollectionsBrowserPage, CuratedCollectionsBrowserViewModel>();
            container.RegisterViewAndViewModel<CuratedCollectionDetailPage, CuratedCollectionDetailViewModel>();
            container.RegisterSingleton<ContentPageViewModelProvider>();
            container.RegisterSingleton<IContentPageViewModelFactory, ContentPageViewModelFactory>();

            // Verify the container
            container.Verify(VerificationOption.VerifyOnly);

            return container;
        }

        /// <summary>
        /// Configures log4net from the embedded log4net.xml, then removes the console and file
        /// appenders from the root logger so that only the other configured appenders remain.
        /// </summary>
        private static void BootstrapLogger()
        {
            using (var stream = Assembly.GetExecutingAssembly()
                .GetManifestResourceStream($"Solrelio.Resources.log4net.xml"))
            {
                log4net.Config.XmlConfigurator.Configure(stream);
            }

            // Turn off console and file logging
            if (LogManager.GetRepository() is Hierarchy hierarchy)
            {
                // The null-conditional skips removal if the hierarchy has no root logger.
                hierarchy.Root?.RemoveAppender("ConsoleAppender");
                hierarchy.Root?.RemoveAppender("FileAppender");
            }
        }
    }
}
