// Stand-in for NetSparkle's DefaultUIFactory, written from the callers (004 SolrelioUIFactory derives from it):
// plain Windows message boxes (user32 MessageBoxW), no WinForms/WPF.
namespace NetSparkle
{
    using System;
    using System.Drawing;
    using System.Net;
    using System.Runtime.InteropServices;

    using NetSparkle.Enums;
    using NetSparkle.Interfaces;

    /// <summary>
    /// The user interface of <see cref="Sparkle"/> made of message boxes; derived factories replace parts of it.
    /// </summary>
    public class DefaultUIFactory : IUIFactory
    {
        private const string CAPTION = "Software Update";
        private const uint MB_OKCANCEL = 0x1, MB_YESNOCANCEL = 0x3, MB_ICONERROR = 0x10, MB_ICONQUESTION = 0x20, MB_ICONINFORMATION = 0x40;
        private const int IDOK = 1, IDYES = 6, IDNO = 7;

        /// <summary>Asks Yes (install) / No (skip) / Cancel (remind me later); a critical update cannot be skipped.</summary>
        public virtual UpdateAvailableResult ShowUpdateAvailable(AppCastItem item, Icon applicationIcon = null)
        {
            string text = $"{item.AppName} {item.Version} is available.";
            if (item.IsCriticalUpdate)
            {
                return Show(text + " This update is required.\n\nOK: install now\nCancel: remind me later", MB_OKCANCEL | MB_ICONQUESTION) == IDOK
                    ? UpdateAvailableResult.InstallUpdate
                    : UpdateAvailableResult.RemindMeLater;
            }

            int answer = Show(text + "\n\nYes: install now\nNo: skip this version\nCancel: remind me later", MB_YESNOCANCEL | MB_ICONQUESTION);
            return answer == IDYES ? UpdateAvailableResult.InstallUpdate : answer == IDNO ? UpdateAvailableResult.SkipUpdate : UpdateAvailableResult.RemindMeLater;
        }

        /// <summary>Downloads without a window and asks to install once the file is there.</summary>
        public virtual IDownloadProgress CreateProgressWindow(AppCastItem item, Icon applicationIcon) => new MessageBoxDownloadProgress();

        public virtual void ShowUnknownInstallerFormatMessage(string downloadFileName, Icon applicationIcon = null)
            => Show($"The update file {downloadFileName} is not an installer that can be run.", MB_ICONERROR);

        public virtual void ShowVersionIsUpToDate(Icon applicationIcon = null)
            => Show("This version is the newest version available.", MB_ICONINFORMATION);

        public virtual void ShowVersionIsSkippedByUserRequest(Icon applicationIcon = null)
            => Show("The newest version was skipped at your request and is not offered again.", MB_ICONINFORMATION);

        public virtual void ShowCannotDownloadAppcast(string appcastUrl, Icon applicationIcon = null)
            => Show($"The update information could not be read from {appcastUrl}.", MB_ICONERROR);

        public virtual void ShowDownloadErrorMessage(string message, string appcastUrl, Icon applicationIcon = null)
            => Show(message, MB_ICONERROR);

        private static int Show(string text, uint type) => MessageBox(IntPtr.Zero, text, CAPTION, type);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int MessageBox(IntPtr owner, string text, string caption, uint type);

        /// <summary>
        /// A progress "window" without a window: the download runs on, and its end is told by a message box.
        /// </summary>
        private sealed class MessageBoxDownloadProgress : IDownloadProgress
        {
            public event EventHandler InstallAndRelaunch;

            public void SetDownloadAndInstallButtonEnabled(bool shouldBeEnabled)
            {
            }

            public bool ShowDialog() => true;

            public void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
            {
            }

            public void ForceClose()
            {
            }

            public void FinishedDownloadingFile(bool isDownloadedFileValid)
            {
                if (!isDownloadedFileValid)
                {
                    Show("The downloaded update file is not valid. The update is not possible.", MB_ICONERROR);
                }
                else if (Show("The update is downloaded. Install it and relaunch now?", MB_OKCANCEL | MB_ICONQUESTION) == IDOK)
                {
                    this.InstallAndRelaunch?.Invoke(this, EventArgs.Empty);
                }
            }

            public bool DisplayErrorMessage(string errorMessage) => false;
        }
    }
}
