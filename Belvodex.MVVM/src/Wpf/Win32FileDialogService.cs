/*
 * Shows the standard Win32 open and save file dialogs from FileDialogSettings and returns a
 * FileDialogResult. When a view model is given, the view locator resolves it to the window that
 * owns the dialog; overloads without one pass null. Both paths copy the settings, show the dialog
 * modally, and fill file names only on success.
 */
using Microsoft.Win32;

namespace Belvodex.MVVM.Wpf
{
    using Core;

    public sealed class Win32FileDialogService : IMvvmFileDialogService
    {
        private readonly IMvvmViewLocator _viewLocator;

        public Win32FileDialogService(IMvvmViewLocator viewLocator)
        {           
            _viewLocator = viewLocator;
        }

        public FileDialogResult ShowOpenFileDialog(FileDialogSettings dialogSettings = null)
        {
            return ShowOpenFileDialog(null, dialogSettings);
        }

        public FileDialogResult ShowSaveFileDialog(FileDialogSettings dialogSettings = null)
        {
            return ShowSaveFileDialog(null, dialogSettings);
        }

        public FileDialogResult ShowOpenFileDialog(IMvvmViewModel viewModel, FileDialogSettings dialogSettings = null)
        {
            // Null settings give the defaults: extension added, names not validated, overwrite
            // prompt on, text fields null.
            dialogSettings = dialogSettings ?? new FileDialogSettings();
            // A located view that is not a Window yields a null owner, the same as having no view
            // model.
            var view = viewModel != null ? _viewLocator.Locate(viewModel) as System.Windows.Window : null;
            var fileDialog = new OpenFileDialog
            {
                AddExtension = dialogSettings.IsAddExtension,
                ValidateNames = dialogSettings.IsValidateFileNames,
                Title = dialogSettings.DialogTitle,
                FileName = dialogSettings.FileName,
                DefaultExt = dialogSettings.DefaultExtension,
                Filter = dialogSettings.Filter,
                InitialDirectory = dialogSettings.InitialDirectory,
            };

            // ShowDialog returns a nullable bool, and null counts as not successful.
            var result = new FileDialogResult(fileDialog.ShowDialog(view).GetValueOrDefault());

            if (!result.IsSuccess)
            {
                // After a cancel, FileName and FileNames stay null.
                return result;
            }

            result.FileNames = fileDialog.FileNames;
            result.FileName = fileDialog.FileName;

            return result;
        }

        public FileDialogResult ShowSaveFileDialog(IMvvmViewModel viewModel, FileDialogSettings dialogSettings = null)
        {
            dialogSettings = dialogSettings ?? new FileDialogSettings();
            var view = viewModel != null ? _viewLocator.Locate(viewModel) as System.Windows.Window : null;
            // Same as the open path, plus the overwrite prompt, which only the save dialog has.
            var fileDialog = new SaveFileDialog
            {
                AddExtension = dialogSettings.IsAddExtension,
                OverwritePrompt = dialogSettings.IsOverwritePrompt,
                ValidateNames = dialogSettings.IsValidateFileNames,

                FileName = dialogSettings.FileName,
                Title = dialogSettings.DialogTitle,
                DefaultExt = dialogSettings.DefaultExtension,
                Filter = dialogSettings.Filter,
                InitialDirectory = dialogSettings.InitialDirectory,
            };

            var result = new FileDialogResult(fileDialog.ShowDialog(view).GetValueOrDefault());

            if (!result.IsSuccess)
            {
                // After a cancel, both file name properties stay null here too.
                return result;
            }

            result.FileNames = fileDialog.FileNames;
            result.FileName = fileDialog.FileName;

            return result;
        }
    }
}
