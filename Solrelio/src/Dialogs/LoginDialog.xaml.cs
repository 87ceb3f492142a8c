/*
 * Code-behind for the sign-in window. After the markup loads it adds a drop shadow, then copies
 * each password change into the view model. It also moves keyboard focus each time the window is
 * activated.
 */
using System.Windows;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Wpf;
using Solrelio.Auth;
using Solrelio.UI.Common.Services;
using Belvodex.Commons.Wpf;
using Belvodex.Gettext.Utilities;
using log4net;
using SimpleInjector;

namespace Solrelio.Dialogs
{
    /// <summary>
    ///     Interaction logic for LoginDialog.xaml
    /// </summary>
    public partial class LoginDialog : Window
    {
        public LoginDialog()
        {
            InitializeComponent();
            WindowDropShadowHelper.DropShadowToWindow(this);

            Activated += LoginDialog_Activated;
        }

        /// <summary>
        /// A PasswordBox's password cannot be bound, so each change is handed to the view model.
        /// </summary>
        private void PART_PasswordTextBox_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // Nothing is copied when the DataContext is not a LoginDialogViewModel, so the
            // password then never reaches any view model.
            if (DataContext is LoginDialogViewModel viewModel)
            {
                viewModel.Password = PART_PasswordTextBox.Password;
            }
        }

        private void LoginDialog_Activated(object sender, System.EventArgs e)
        {
            // When an email is already present, focus goes to the password box so the user can
            // type straight away; otherwise the email box gets focus.
            if (!string.IsNullOrEmpty(this.PART_EmailTextBox.Text))
            {
                this.PART_PasswordTextBox.Focus();
            }
            else
            {
                this.PART_EmailTextBox.Focus();
            }
        }
    }
}
