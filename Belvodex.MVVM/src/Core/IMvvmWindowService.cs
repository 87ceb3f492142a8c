using System.Threading.Tasks;

namespace Belvodex.MVVM.Core
{
    /// <summary>
    /// Opens and closes windows by view model, so view models never touch window types directly.
    /// </summary>
    public interface IMvvmWindowService
    {
        /// <summary>
        /// Gets or sets the MainWindowViewModel.
        /// </summary>
        IMvvmViewModel MainWindowViewModel { get; set; }

        /// <summary>
        /// Show a new window.
        /// </summary>
        /// <param name="viewModel">The viewModel.</param>
        /// <param name="ownerViewModel">The owner viewmodel.</param>
        void ShowWindow(IMvvmViewModel viewModel, IMvvmViewModel ownerViewModel = null);

        /// <summary>
        /// Show a new Dialog window.
        /// </summary>
        /// <param name="viewModel">The viewModel.</param>
        /// <param name="ownerViewModel">The owner viewmodel.</param>
        MvvmDialogResult ShowDialog(IMvvmDialogViewModel viewModel, IMvvmViewModel ownerViewModel = null);

        /// <summary>
        /// Show a new Dialog window asynchronously.
        /// </summary>
        /// <param name="viewModel">The viewModel.</param>
        /// <param name="ownerViewModel">The owner viewmodel.</param>
        Task<MvvmDialogResult> ShowDialogAsync(IMvvmDialogViewModel viewModel, IMvvmViewModel ownerViewModel = null);

        /// <summary>
        /// Close an open window.
        /// </summary>
        /// <param name="viewModel">The viewModel of the window that has to be closed.</param>
        void CloseWindow(IMvvmViewModel viewModel);
    }

    /// <summary>
    /// Lifecycle states passed to IWindowStateAware.
    /// </summary>
    public enum WindowStates
    {
        Opened,
        Closed
    }

    public interface IWindowStateAware
    {
        /// <summary>
        /// Called when the window tied to a view model opens or closes.
        /// </summary>
        void HandleWindowStateChanged(IWindowStateAware stateAware, WindowStates newState);
    }
}
