/*
 * Opens view models in WPF windows. CreateWindowInternal locates the view, wraps a plain
 * ContentControl in a new window sized to its content, and sets the owner. It also hooks
 * IActiveAware and IWindowStateAware view models to the window's events. ShowWindow, ShowDialog
 * and ShowDialogAsync differ only in how that window is shown.
 */
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace Belvodex.MVVM.Wpf
{
    using System;
    using System.Threading.Tasks;
    using Core;

    public class WpfWindowService : IMvvmWindowService
    {
        private readonly IMvvmViewLocator _viewLocator;

        private static readonly ILog Logger = LogManager.GetLogger(typeof(WpfWindowService));

        /// <summary>
        /// Fallback owner when an owner view model's view is not a Window.
        /// </summary>
        public IMvvmViewModel MainWindowViewModel { get; set; }


        public WpfWindowService(IMvvmViewLocator viewLocator)
        {
            _viewLocator = viewLocator;
        }

        public void ShowWindow(IMvvmViewModel viewModel, IMvvmViewModel ownerViewModel = null)
        {
            // Non-modal, so this returns at once without a result.
            CreateWindowInternal(viewModel, ownerViewModel).Show();
        }

        public MvvmDialogResult ShowDialog(IMvvmDialogViewModel viewModel, IMvvmViewModel ownerViewModel = null)
        {
            // Invoke runs on the application's dispatcher and blocks the caller until the dialog
            // closes. The result is then read from the view model.
            return Application.Current.Dispatcher.Invoke(() =>
            {
                CreateWindowInternal(viewModel, ownerViewModel).ShowDialog();

                return viewModel.DialogResult;
            });
        }

        public Task<MvvmDialogResult> ShowDialogAsync(IMvvmDialogViewModel viewModel, IMvvmViewModel ownerViewModel = null)
        {
            var task = new TaskCompletionSource<MvvmDialogResult>();
            var window = CreateWindowInternal(viewModel, ownerViewModel);

            // ShowDialog blocks until the window closes, and Closed fires before it returns, so
            // the task already holds the result when it is returned.
            window.Closed += (sender, args) => task.SetResult(viewModel.DialogResult);
            window.ShowDialog();
            window.Focus();

            return task.Task;
        }

        public void CloseWindow(IMvvmViewModel viewModel)
        {
            // A wrapped view's window is its host, the control's parent.
            var window = viewModel.View as Window ?? (viewModel.View as FrameworkElement)?.Parent as Window;

            // A view that is neither a Window nor hosted directly in one leaves nothing to close.
            window?.Close();
        }

        private Window CreateWindowInternal(IMvvmViewModel viewModel, IMvvmViewModel ownerViewModel)
        {
            var content = _viewLocator.Locate(viewModel);
            var window = content as Window;

            // A Window view is used as it is. Any other ContentControl gets a new host window on
            // each call.
            if (content is ContentControl contentControl && !(content is Window))
            {
                window = new Window()
                {
                    Content = contentControl,
                    SizeToContent = SizeToContent.WidthAndHeight
                };
                // Released when the host closes, so the control can be hosted again.
                window.Closed += (sender, args) => ((Window)sender).Content = null;
            }

            if (window != null)
            {
                // Set owner
                if (ownerViewModel?.View is Window ownerWindow)
                {
                    window.Owner = ownerWindow;
                }
                else if (ownerViewModel != null)
                {
                    Logger.WarnFormat("OwnerViewModel specified, but View is not a Window (is {0}). Using MainWindowViewModel.", ownerViewModel?.View?.GetType());
                    // Gets null if the main view model's view is not a Window.
                    window.Owner = MainWindowViewModel.View as Window;
                }

                var activeAwareViewModel = viewModel as IActiveAware;

                if (activeAwareViewModel != null)
                {
                    // Closing the window sets the view model's IsActive to false.
                    window.Closed += (sender, args) => activeAwareViewModel.IsActive = false;
                }

                var stateAwareViewModel = viewModel as IWindowStateAware;

                if (stateAwareViewModel != null)
                {
                    // Opened is reported on the first render, after the content is shown.
                    window.ContentRendered += (sender, args) =>
                        stateAwareViewModel.HandleWindowStateChanged(stateAwareViewModel, WindowStates.Opened);
                    window.Closed += (sender, args) =>
                        stateAwareViewModel.HandleWindowStateChanged(stateAwareViewModel, WindowStates.Closed);
                }
            }

            // Reached when the located view is null, or neither a Window nor a ContentControl.
            return window ?? throw new ArgumentException("ViewModel must specify existing Window or ContentControl via WpfViewAttribute.");
        }
    }
}
