/*
 * View model contract that adds a readable dialog result for dialogs.
 */
namespace Belvodex.MVVM.Core
{
    public interface IMvvmDialogViewModel : IMvvmViewModel
    {
        MvvmDialogResult DialogResult { get; }
    }
}
