/*
 * Replaces NetSparkle's default update UI with the application's own. The progress window is a
 * DownloadProgressDialogViewModel, resolved from the SimpleInjector container and reset for the
 * update item. Status and error notices appear as message boxes owned by the main window view
 * model. Members not overridden here keep DefaultUIFactory's behaviour.
 */
namespace Solrelio.Services.SoftwareUpdate.NetSparkle
{
    using System.Drawing;

    using global::NetSparkle;
    using global::NetSparkle.Interfaces;

    using SimpleInjector;

    using Belvodex.MVVM.Core;

    public sealed class SolrelioUIFactory : DefaultUIFactory
    {
        private readonly Container _container;
        private readonly IMvvmWindowService _windowService;
        private readonly IMvvmMessageBoxService _messageBoxService;

        public SolrelioUIFactory(Container container, IMvvmWindowService windowService, IMvvmMessageBoxService messageBoxService)
        {
            this._container = container;
            this._windowService = windowService;
            this._messageBoxService = messageBoxService;
        }

        public override IDownloadProgress CreateProgressWindow(AppCastItem item, Icon applicationIcon)
        {
            // Whether this is a new object depends on the container registration; ConfigureDialog
            // resets it either way, before NetSparkle reports any progress to it.
            DownloadProgressDialogViewModel viewModel = this._container.GetInstance<DownloadProgressDialogViewModel>();
            viewModel.ConfigureDialog(item, applicationIcon);
            return viewModel;
        }

        /// <summary>
        /// Shows fixed text only; the downloaded file name is not included.
        /// </summary>
        public override void ShowUnknownInstallerFormatMessage(string downloadFileName, Icon applicationIcon = null)
        {
            this._messageBoxService.ShowMessageBox(
                this._windowService.MainWindowViewModel,
                "Unknown installer format.",
                "Installer Error",
                MvvmButtons.Ok,
                MvvmDialogTypes.Error);
        }

        public override void ShowVersionIsUpToDate(Icon applicationIcon = null)
        {
            this._messageBoxService.ShowMessageBox(
                this._windowService.MainWindowViewModel,
                "This version is currently the newest version available.",
                "You're up-to-date!",
                MvvmButtons.Ok,
                MvvmDialogTypes.Information);
        }

        public override void ShowVersionIsSkippedByUserRequest(Icon applicationIcon = null)
        {
            this._messageBoxService.ShowMessageBox(
                this._windowService.MainWindowViewModel,
                "This version is skipped by user and will not be displayed again.",
                "Version Skipped",
                MvvmButtons.Ok,
                MvvmDialogTypes.Information);
        }

        /// <summary>
        /// Shows fixed text only; the appcast URL is not included.
        /// </summary>
        public override void ShowCannotDownloadAppcast(string appcastUrl, Icon applicationIcon = null)
        {
            this._messageBoxService.ShowMessageBox(
                this._windowService.MainWindowViewModel,
                "Error downloading update information.",
                "Appcast Download Error",
                MvvmButtons.Ok,
                MvvmDialogTypes.Error);
        }

        /// <summary>
        /// Passes NetSparkle's message through as the body; the appcast URL is not shown.
        /// </summary>
        public override void ShowDownloadErrorMessage(string message, string appcastUrl, Icon applicationIcon = null)
        {
            this._messageBoxService.ShowMessageBox(
                this._windowService.MainWindowViewModel,
                message,
                "Update Download Error",
                MvvmButtons.Ok,
                MvvmDialogTypes.Error);
        }
    }
}
