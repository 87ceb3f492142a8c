namespace Belvodex.MVVM.Core
{
    /// <summary>
    /// Contains possible options for displaying file dialog.
    /// </summary>
    public class FileDialogSettings
    {
        /// <summary>
        /// True, if default extension could be added to the filename.
        /// </summary>
        public bool IsAddExtension { get; set; } = true;

        /// <summary>
        /// True, if file dialog validates file names.
        /// </summary>
        public bool IsValidateFileNames { get; set; }

        /// <summary>
        /// Gets or sets file dialog title.
        /// </summary>
        public string DialogTitle { get; set; }
        
        /// <summary>
        /// Gets or sets a default filename extension.
        /// </summary>
        public string DefaultExtension { get; set; }

        /// <summary>
        /// True, if the file dialog displays warning message
        /// if the user specifies a file name that already exists.
        /// </summary>
        public bool IsOverwritePrompt { get; set; } = true;

        /// <summary>
        /// Gets or sets a predefined file name.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the file extensions a file dialog could filter and their descriptions.
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// Gets or sets the starting directory a dialog should display.
        /// </summary>
        public string InitialDirectory { get; set; }
    }

    /// <summary>
    /// Possible file dialog result; indicates if the user selected any file or not.
    /// </summary>
    public class FileDialogResult
    {
        /// <summary>
        /// True, if the user selected any file.
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// Gets the selected filename.
        /// </summary>
        public string FileName { get; set; }        
        
        /// <summary>
        /// Gets the selected filenames.
        /// </summary>
        public string[] FileNames { get; set; }

        /// <summary>
        /// Creates a new <see cref="FileDialogResult"/> instance.
        /// </summary>
        /// <param name="isSuccess">True, if the user selected any file.</param>
        public FileDialogResult(bool isSuccess)
        {
            // FileName and FileNames are filled only by the dialog service and only on success.
            IsSuccess = isSuccess;
        }
    }
}
