/*
 * View model of the update download dialog, driven by NetSparkle through IDownloadProgress.
 * ConfigureDialog resets it for an update item, OnDownloadProgressChanged feeds it the percentage
 * and size text, and FinishedDownloadingFile offers install only for a valid file. Every close of
 * the window passes through DialogWindow_OnClosing. If the install command was used, it raises
 * InstallAndRelaunch; otherwise it records Cancel. ShowDialog blocks on the window service and
 * returns true for any result other than Cancel.
 */
namespace Solrelio.Services.SoftwareUpdate.NetSparkle
{
    using System;
    using System.Net;
    using System.Drawing;
    using System.Windows.Input;

    using global::NetSparkle;
    using global::NetSparkle.Interfaces;

    using Belvodex.MVVM.Core;
    using Belvodex.MVVM.Wpf;

    [WpfView(typeof(DownloadProgressDialog))]
    public sealed class DownloadProgressDialogViewModel : MvvmViewModelBase, IMvvmDialogViewModel, IDownloadProgress
    {
        private const long KILOBYTE = 1024;

        private readonly IMvvmMessageBoxService _messageBoxService;
        private readonly IMvvmWindowService _windowService;

        private bool _isCancelVisible;
        private bool _isInstallAndRelaunchVisible;
        private int _progressValue;
        private string _progressText;
        private string _windowTitle;
        /// <summary>
        /// Set only by the install command and cleared by ConfigureDialog; read on closing to
        /// decide whether InstallAndRelaunch fires.
        /// </summary>
        private bool _isShouldLaunchOnClose;

        /// <summary>
        /// Raised from DialogWindow_OnClosing once the window closes after the install command, not
        /// by the command itself.
        /// </summary>
        public event EventHandler InstallAndRelaunch;

        /// <summary>
        /// Ok comes only from the install command; the close command, ForceClose and a window close
        /// without install all leave Cancel.
        /// </summary>
        public MvvmDialogResult DialogResult { get; private set; }

        public bool IsCancelVisible
        {
            get { return this._isCancelVisible; }
            set
            {
                this._isCancelVisible = value;
                this.RaiseNotifyPropertyChanged(nameof(this.IsCancelVisible));
            }
        }

        public bool IsInstallAndRelaunchVisible
        {
            get { return this._isInstallAndRelaunchVisible; }
            set
            {
                this._isInstallAndRelaunchVisible = value;
                this.RaiseNotifyPropertyChanged(nameof(this.IsInstallAndRelaunchVisible));
            }
        }

        public int ProgressValue
        {
            get { return this._progressValue; }
            set
            {
                this._progressValue = value;
                this.RaiseNotifyPropertyChanged(nameof(this.ProgressValue));
            }
        }

        public string ProgressText
        {
            get { return this._progressText; }
            set
            {
                this._progressText = value;
                this.RaiseNotifyPropertyChanged(nameof(this.ProgressText));
            }
        }

        public string WindowTitle
        {
            get { return this._windowTitle; }
            set
            {
                this._windowTitle = value;
                this.RaiseNotifyPropertyChanged(nameof(this.WindowTitle));
            }
        }

        /// <summary>
        /// Each read of this property creates a new command object.
        /// </summary>
        public ICommand CloseCommand => new DelegatingCommand(this.CloseCommand_ExecuteAction);

        public ICommand InstallAndRelaunchCommand => new DelegatingCommand(this.InstallAndRelaunchCommand_ExecuteAction);

        public DownloadProgressDialogViewModel(IMvvmMessageBoxService messageBoxService, IMvvmWindowService windowService)
        {
            this._messageBoxService = messageBoxService;
            this._windowService = windowService;
        }

        /// <summary>
        /// Resets every shown value and the launch flag, so the dialog starts at 0% with cancel
        /// shown and install hidden; the title reads "Updating to &lt;AppName&gt;
        /// &lt;Version&gt;...".
        /// </summary>
        public void ConfigureDialog(AppCastItem item, Icon applicationIcon)
        {
            this.IsInstallAndRelaunchVisible = false;
            this.IsCancelVisible = true;
            this.WindowTitle = $"Updating to {item.AppName} {item.Version}...";
            this.ProgressText = "Downloading, please wait...";
            this.ProgressValue = 0;
            this._isShouldLaunchOnClose = false;
        }

        /// <summary>
        /// Runs for every close of the view, including those started by the commands below, so it
        /// has the last word on DialogResult.
        /// </summary>
        public void DialogWindow_OnClosing()
        {
            if (this._isShouldLaunchOnClose)
            {
                this.InstallAndRelaunch?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                this.DialogResult = MvvmDialogResult.Cancel;
            }
        }

        private void CloseCommand_ExecuteAction()
        {
            this.DialogResult = MvvmDialogResult.Cancel;
            this._windowService.CloseWindow(this);
        }

        /// <summary>
        /// The flag and the result must be set before CloseWindow, because closing runs
        /// DialogWindow_OnClosing, which reads the flag to raise InstallAndRelaunch.
        /// </summary>
        private void InstallAndRelaunchCommand_ExecuteAction()
        {
            this._isShouldLaunchOnClose = true;
            this.DialogResult = MvvmDialogResult.Ok;
            this._windowService.CloseWindow(this);
        }

        public void SetDownloadAndInstallButtonEnabled(bool shouldBeEnabled)
        {
            this.IsInstallAndRelaunchVisible = shouldBeEnabled;
        }

        /// <summary>
        /// Shown modally, owned by the main window view model; returns true after the install
        /// command, because that is the only path that sets Ok.
        /// </summary>
        public bool ShowDialog()
        {
            MvvmDialogResult result = this._windowService.ShowDialog(this, this._windowService.MainWindowViewModel);
            return result != MvvmDialogResult.Cancel;
        }

        #region IDownloadProgress implementation

        /// <summary>
        /// For example, 5,242,880 of 10,485,760 bytes at 50% shows "(5.00 MB / 10.00 MB)"; an
        /// unknown total, which WebClient reports as -1, shows as "-1.00 B".
        /// </summary>
        public void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            this.ProgressValue = e.ProgressPercentage;
            string byteReceived = BytesToHumanReadableString(e.BytesReceived);
            string bytesToReceive = BytesToHumanReadableString(e.TotalBytesToReceive);
            this.ProgressText = $"({byteReceived} / {bytesToReceive})";
        }

        public void ForceClose()
        {
            this.DialogResult = MvvmDialogResult.Cancel;
            this._windowService.CloseWindow(this);
        }

        /// <summary>
        /// Progress jumps to 100% and cancel is hidden whatever the outcome; only a valid file
        /// brings up the install button.
        /// </summary>
        public void FinishedDownloadingFile(bool isDownloadedFileValid)
        {
            this.ProgressValue = 100;
            this.IsCancelVisible = false;
            if (isDownloadedFileValid)
            {
                this.ProgressText = "Update file downloaded.";
                this.IsInstallAndRelaunchVisible = true;
            }
            else
            {
                this.IsInstallAndRelaunchVisible = false;
                this.ProgressText = "Invalid update file. Update not possible.";
            }
        }

        #endregion

        /// <summary>
        /// Shows the error over the main window, then reports true.
        /// </summary>
        public bool DisplayErrorMessage(string errorMessage)
        {
            this._messageBoxService.ShowMessageBox(
                this._windowService.MainWindowViewModel,
                errorMessage,
                "Update Error",
                MvvmButtons.Ok,
                MvvmDialogTypes.Error);
            return true;
        }
        
        /// <summary>
        /// The thresholds are strict, so 1024 stays "1024.00 B" and 1025 gives "1.00 KB". Each step
        /// divides by 1024 up to GB, so 3,221,225,472 gives "3.00 GB", and larger sizes stay in GB.
        /// </summary>
        private static string BytesToHumanReadableString(long numBytes)
        {
            if (numBytes > KILOBYTE)
            {
                float size = numBytes;
                size /= KILOBYTE;
                if (size > KILOBYTE)
                {
                    size /= KILOBYTE;
                    if (size > KILOBYTE)
                    {
                        size /= KILOBYTE;
                        return $"{size:F2} GB";
                    }
                    return $"{size:F2} MB";
                }
                return $"{size:F2} KB";
            }
            return $"{numBytes:F2} B";
        }
    }
}
