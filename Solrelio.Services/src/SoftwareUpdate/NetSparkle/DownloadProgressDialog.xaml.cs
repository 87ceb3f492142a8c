/*
 * Code-behind of the download progress window; when the window closes, the view model decides
 * between raising the install event and recording a cancel.
 */
namespace Solrelio.Services.SoftwareUpdate.NetSparkle
{
    using System.Windows;

    public partial class DownloadProgressDialog
    {
        private DownloadProgressDialogViewModel ViewModel => DataContext as DownloadProgressDialogViewModel;

        public DownloadProgressDialog()
        {
            InitializeComponent();
        }

        private void DownloadProgressDialog_OnClosing(object sender, System.EventArgs e)
            => this.ViewModel?.DialogWindow_OnClosing();
    }
}
