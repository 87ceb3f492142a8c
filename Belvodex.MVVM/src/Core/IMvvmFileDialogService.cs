/*
 * Contract for open and save file dialogs. Each dialog has an overload with an owning view model,
 * takes optional settings and returns a FileDialogResult.
 */
namespace Belvodex.MVVM.Core
{
    public interface IMvvmFileDialogService
    {
        FileDialogResult ShowOpenFileDialog(FileDialogSettings dialogSettings = null);
        FileDialogResult ShowOpenFileDialog(IMvvmViewModel viewModel, FileDialogSettings dialogSettings = null);

        FileDialogResult ShowSaveFileDialog(FileDialogSettings dialogSettings = null);
        FileDialogResult ShowSaveFileDialog(IMvvmViewModel viewModel, FileDialogSettings dialogSettings = null);
    }
}
