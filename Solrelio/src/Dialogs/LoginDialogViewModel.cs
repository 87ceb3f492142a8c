/*
 * Drives the sign-in dialog. The email and password entered by the user gate the sign-in command,
 * which calls the auth session and closes the window only on success. Register, lost password and
 * cancel always close the window. Before closing, each command sets two results: the generic
 * DialogResult and the finer LoginDialogResult, so callers read both after the window closes.
 * Activation refills the email from the session's stored address and clears the password, while
 * IsProcessing is raised for the span of each login call.
 */
using System;
using System.Windows.Input;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Wpf;
using Solrelio.Auth;
using Solrelio.UI.Common.Services;
using log4net;
using SimpleInjector;
using System.Threading.Tasks;

namespace Solrelio.Dialogs
{
    /// <summary>
    /// Records why the dialog closed. None, the default, remains when the window is closed without
    /// any of the commands running.
    /// </summary>
    public enum LoginDialogResults
    {
        None = 0,
        RegisterRequest,
        LostPasswordRequest,
        SignedIn,
        Cancel,
    }

    [WpfView(typeof (LoginDialog))]
    public sealed class LoginDialogViewModel : MvvmViewModelBase, IMvvmDialogViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof (LoginDialogViewModel));

        public MvvmDialogResult DialogResult { get; private set; }

        public LoginDialogResults LoginDialogResult { get; private set; }

        private string _email;
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                _email = value;
                RaiseNotifyPropertyChanged(nameof(Email));
            }
        }

        private string _password;
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
                RaiseNotifyPropertyChanged(nameof(Password));
            }
        }

        private bool _isProcessing;
        public bool IsProcessing
        {
            get
            {
                return _isProcessing;
            }
            set
            {
                _isProcessing = value;
                RaiseNotifyPropertyChanged(nameof(IsProcessing));
            }
        }

        private string _errorMessage;
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
                RaiseNotifyPropertyChanged(nameof(ErrorMessage));
                // IsErrorMessage is derived from ErrorMessage, so its change must be raised here
                // too, or bindings to it would keep the old value.
                RaiseNotifyPropertyChanged(nameof(this.IsErrorMessage));
            }
        }

        public bool IsErrorMessage => !string.IsNullOrWhiteSpace(this.ErrorMessage);

        private readonly IAuthSession _authSession;
        private readonly IUIService _uiService;
        private readonly IMvvmWindowService _windowService;

        public LoginDialogViewModel(IAuthSession authSession, IUIService uiService, IMvvmWindowService windowService)
        {
            _authSession = authSession;
            _uiService = uiService;
            _windowService = windowService;

            this.Activated += LoginDialogViewModel_Activated;
        }

        private async Task<bool> PerformSignInWithCredentialsAsync(string email, string password)
        {
            try
            {
                // The inner finally resets IsProcessing before the outer catch shows any error, so
                // the busy state is already gone while the error dialog is open. It is reset on
                // success, on an auth failure, or on any other exception.
                this.IsProcessing = true;
                try
                {
                    Logger.DebugFormat("LoginDialog: {0}", email);
                    // ConfigureAwait(false) lets the rest of this method continue off the calling
                    // thread. Only reaching the return counts as success; an exception from the
                    // login call or from the result check leaves the method before it.
                    var signInResult = await _authSession.LoginAsync(email, password).ConfigureAwait(false);
                    signInResult.ThrowExceptionOnError();

                    return true;
                }
                finally
                {
                    this.IsProcessing = false;
                }
            }
            catch (AuthException exception)
            {
                // An auth failure is shown and the sign-in counts as failed, however the error
                // dialog was closed; other exception types are not caught here.
                _uiService.ShowErrorDialog(exception, this);
                return false;
            }
        }

        public ICommand RegisterCommand
        {
            get { return new DelegatingCommand(RegisterCommand_ExecuteAction); }
        }

        public ICommand LostPasswordCommand
        {
            get { return new DelegatingCommand(LostPasswordCommand_ExecuteAction); }
        }

        public ICommand SignInCommand
        {
            get { return new DelegatingCommand(SignInCommand_ExecuteAction, SignInCommand_CanExecute); }
        }

        public ICommand CancelDialogCommand
        {
            get { return new DelegatingCommand(CancelDialogCommand_ExecuteAction); }
        }

        private void LostPasswordCommand_ExecuteAction()
        {
            this.DialogResult = MvvmDialogResult.None;
            this.LoginDialogResult = LoginDialogResults.LostPasswordRequest;
            _windowService.CloseWindow(this);
        }

        private void RegisterCommand_ExecuteAction()
        {
            this.DialogResult = MvvmDialogResult.None;
            this.LoginDialogResult = LoginDialogResults.RegisterRequest;
            _windowService.CloseWindow(this);
        }

        private bool SignInCommand_CanExecute()
        {
            return !string.IsNullOrWhiteSpace(this.Email) && !string.IsNullOrWhiteSpace(this.Password);
        }

        /// <summary>
        /// A failed sign-in leaves the dialog open with the entered values so the user can retry.
        /// ConfigureAwait(true) returns to the captured context before the result properties are
        /// set and the window is closed.
        /// </summary>
        private async void SignInCommand_ExecuteAction()
        {
            if (await this.PerformSignInWithCredentialsAsync(this.Email, this.Password).ConfigureAwait(true))
            {
                // Only a successful sign-in reports OK; every other exit reports None, so
                // callers must read LoginDialogResult to tell register, lost password and cancel
                // apart.
                this.DialogResult = MvvmDialogResult.Ok;
                this.LoginDialogResult = LoginDialogResults.SignedIn;
                _windowService.CloseWindow(this);
            }
        }

        private void CancelDialogCommand_ExecuteAction()
        {
            this.DialogResult = MvvmDialogResult.None;
            this.LoginDialogResult = LoginDialogResults.Cancel;
            _windowService.CloseWindow(this);
        }

        private void LoginDialogViewModel_Activated(object sender, EventArgs e)
        {
            // Each activation replaces Email with the session's stored address and empties
            // Password, so a password typed earlier is not kept in the view model.
            this.Email = _authSession.StoredEmailAddress;
            this.Password = string.Empty;
        }
    }
}
