// Stand-in for NetSparkle's IUIFactory, written from the callers (004 SolrelioUIFactory overrides these members of DefaultUIFactory).
namespace NetSparkle.Interfaces
{
    using System.Drawing;

    using NetSparkle.Enums;

    /// <summary>
    /// The user interface <see cref="Sparkle"/> shows while checking for, downloading and installing updates.
    /// </summary>
    public interface IUIFactory
    {
        /// <summary>Asks whether to install, skip or postpone an available update.</summary>
        UpdateAvailableResult ShowUpdateAvailable(AppCastItem item, Icon applicationIcon = null);

        /// <summary>Creates the window that shows the download of an update.</summary>
        IDownloadProgress CreateProgressWindow(AppCastItem item, Icon applicationIcon);

        /// <summary>Tells that the downloaded file is not an installer Sparkle can run.</summary>
        void ShowUnknownInstallerFormatMessage(string downloadFileName, Icon applicationIcon = null);

        /// <summary>Tells that the running version is the newest.</summary>
        void ShowVersionIsUpToDate(Icon applicationIcon = null);

        /// <summary>Tells that the newest version was skipped by the user.</summary>
        void ShowVersionIsSkippedByUserRequest(Icon applicationIcon = null);

        /// <summary>Tells that the appcast could not be read.</summary>
        void ShowCannotDownloadAppcast(string appcastUrl, Icon applicationIcon = null);

        /// <summary>Tells that the update could not be downloaded.</summary>
        void ShowDownloadErrorMessage(string message, string appcastUrl, Icon applicationIcon = null);
    }
}
