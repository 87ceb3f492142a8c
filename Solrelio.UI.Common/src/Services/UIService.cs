/*
 * Shows error dialogs. Each call resolves an ErrorDialogViewModel from the SimpleInjector
 * container, fills it in and shows it through the window service. When no parent is passed, the
 * dialog is parented to the window service's main window view model.
 */
using Solrelio.UI.Common.Dialogs;
using SimpleInjector;
using Belvodex.MVVM.Core;
using Belvodex.Gettext.Utilities;

namespace Solrelio.UI.Common.Services
{
    public sealed class UIService : IUIService
    {
        private readonly Container _container;
        private readonly IMvvmWindowService _windowService;


        public UIService(Container container, IMvvmWindowService windowService)
        {
            this._container = container;
            this._windowService = windowService;
        }

        public bool ShowErrorDialog(string message, string title = null, IMvvmViewModel parent = null)
        {
            ErrorDialogViewModel errorDialogViewModel = this._container.GetInstance<ErrorDialogViewModel>();
            errorDialogViewModel.ErrorTitle = title ?? Translator.Translate("Error has occured");
            errorDialogViewModel.ErrorMessage = message;
            parent = parent ?? this._windowService.MainWindowViewModel;
            // Returns true for any result other than Ok, such as Cancel, and false only when the
            // dialog ends with Ok.
            return this._windowService.ShowDialog(errorDialogViewModel, parent) != MvvmDialogResult.Ok;
        }


        public bool ShowErrorDialog(System.Exception ex, IMvvmViewModel parent = null)
        {
            ErrorDialogViewModel errorDialogViewModel = this._container.GetInstance<ErrorDialogViewModel>();
            // Passes the translated "Login Error" string to ConfigureWithException for every
            // exception shown through this overload.
            errorDialogViewModel.ConfigureWithException(ex, Translator.Translate("Login Error"));
            parent = parent ?? this._windowService.MainWindowViewModel;

            return this._windowService.ShowDialog(errorDialogViewModel, parent) != MvvmDialogResult.Ok;
        }
    }
}
