/*
 * WPF application that shows a given root view model as its main window at startup, through the
 * window service.
 */
using System;
using System.Windows;
using Belvodex.MVVM.Core;

namespace Belvodex.MVVM.Wpf
{
    public class MvvmApplication<TViewModel> : Application where TViewModel : class, IMvvmViewModel
    {
        private readonly TViewModel _viewModel;
        private readonly IMvvmWindowService _windowService;

        public MvvmApplication(TViewModel viewModel, IMvvmWindowService windowService)
        {
            // WPF takes the first window created as MainWindow, so closing the root view's window
            // ends the application.
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            _windowService = windowService ?? throw new ArgumentNullException(nameof(windowService));
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Set first, so it is available as the fallback owner for later windows.
            _windowService.MainWindowViewModel = _viewModel;
            _windowService.ShowWindow(_viewModel);
        }
    }
}
