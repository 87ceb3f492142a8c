// Stand-in for NetSparkle's IDownloadProgress, written from the callers (004 DownloadProgressDialogViewModel implements it).
namespace NetSparkle.Interfaces
{
    using System;
    using System.Net;

    /// <summary>
    /// A window showing the download of an update.
    /// </summary>
    public interface IDownloadProgress
    {
        /// <summary>Raised when the user chooses to install the downloaded update and relaunch.</summary>
        event EventHandler InstallAndRelaunch;

        /// <summary>Enables or disables the install button.</summary>
        void SetDownloadAndInstallButtonEnabled(bool shouldBeEnabled);

        /// <summary>Shows the window until it is closed; false when the user cancelled.</summary>
        bool ShowDialog();

        /// <summary>Shows download progress.</summary>
        void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e);

        /// <summary>Closes the window.</summary>
        void ForceClose();

        /// <summary>Tells that the download has ended and whether the file may be installed.</summary>
        void FinishedDownloadingFile(bool isDownloadedFileValid);

        /// <summary>Shows a download error; false when the window did not show it.</summary>
        bool DisplayErrorMessage(string errorMessage);
    }
}
