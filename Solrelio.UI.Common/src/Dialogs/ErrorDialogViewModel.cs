/*
 * Shows an error to the user and offers an optional follow-up link. A caller sets up the view
 * model with a window service, then calls ConfigureWithException, which picks a branch by
 * exception type. Each branch fills the title, message and action properties, and every property
 * setter raises a change notification for the bound view. The OK and action commands each record a
 * DialogResult and close the window through the shared window service. The action command either
 * starts the link in an external browser or posts a message to open it in an in-app WebView page.
 */
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Wpf;
using Belvodex.MVVM.Messages;
using System;
using Solrelio.API;
using Refit;
using Belvodex.Gettext.Utilities;
using Solrelio.API.Support;
using Belvodex.Commons.Exceptions;
using System.Diagnostics;
using System.Windows.Input;

namespace Solrelio.UI.Common.Dialogs
{
    [WpfView(typeof(ErrorDialog))]
    public sealed class ErrorDialogViewModel : MessageAwareViewModelBase, IMvvmDialogViewModel
    {
        /// <summary>
        /// Injected once through the constructor and used by both commands to close this dialog.
        /// </summary>
        private readonly IMvvmWindowService _windowService;

        /// <summary>
        /// Written only by the two command handlers, just before the window closes, so the caller
        /// reads it after the dialog ends.
        /// </summary>
        public MvvmDialogResult DialogResult { private set; get; }

        private string _errorTitle;
        public string ErrorTitle
        {
            get { return _errorTitle; }
            set
            {
                _errorTitle = value;
                RaiseNotifyPropertyChanged("ErrorTitle");
            }
        }

        private string _errorMessage;
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                RaiseNotifyPropertyChanged("ErrorMessage");
            }
        }

        private bool _isActionAvailable;
        /// <summary>
        /// Normally driven by the ActionLink setter, so a value assigned here directly is
        /// overwritten the next time ActionLink is set.
        /// </summary>
        public bool IsActionAvailable
        {
            get { return _isActionAvailable; }
            set
            {
                _isActionAvailable = value;
                RaiseNotifyPropertyChanged("IsActionAvailable");
            }
        }

        private string _actionTitle;
        public string ActionTitle
        {
            get { return _actionTitle; }
            set
            {
                _actionTitle = value;
                RaiseNotifyPropertyChanged("ActionTitle");
            }
        }

        private string _actionLink;
        public string ActionLink
        {
            get { return _actionLink; }
            set
            {
                _actionLink = value;
                RaiseNotifyPropertyChanged("ActionLink");

                // Setting the link also decides whether the action button is shown; a blank link
                // hides it.
                this.IsActionAvailable = !string.IsNullOrWhiteSpace(_actionLink);
            }
        }

        private bool _isActionOpenInExternalBrowser;
        /// <summary>
        /// Read by ActionCommand to choose between starting the link with Process.Start and posting
        /// a WebView page message.
        /// </summary>
        public bool IsActionOpenInExternalBrowser
        {
            get { return _isActionOpenInExternalBrowser; }
            set
            {
                _isActionOpenInExternalBrowser = value;
                RaiseNotifyPropertyChanged("IsActionOpenInExternalBrowser");
            }
        }

		/// <summary>
		/// Each read builds a new DelegatingCommand around the handler; the handlers keep their
		/// state in the view model, so a new instance each time behaves the same.
		/// </summary>
		public ICommand OkCommand
        {
            get
            {
                return new DelegatingCommand(OkCommand_ExecuteAction);
            }
        }

        public ICommand ActionCommand
        {
            get
            {
                return new DelegatingCommand(ActionCommand_ExecuteAction);
            }
        }


        public ErrorDialogViewModel(IMvvmWindowService windowService)
        {
            _windowService = windowService;
        }

        /// <summary>
        /// Type checks run in order, so SolrelioApiException is matched before the more general
        /// cases. Any other exception shows its raw Message under the default title.
        /// </summary>
        public void ConfigureWithException(Exception exception, string defaultTitle = null)
        {
            // The default title is resolved once here, so every branch below gets the translated
            // fallback even when the caller passed null.
            defaultTitle = defaultTitle ?? Translator.Translate("Error has occured");
            if (exception is SolrelioApiException solrelioApiException)
            {
                ConfigureWithSolrelioApiException(solrelioApiException, defaultTitle);
            }
            else if (exception is ApiException aex)
            {
                ConfigureWithApiException(aex, defaultTitle);
            }
            else if (exception is IUserPresentableException upex)
            {
                ConfigureWithUserPresentableException(upex, defaultTitle);
            }
            else
            {
                ErrorTitle = defaultTitle;
                // For example, an exception with the message "Disk full" shows the translated
                // default title over the text "Disk full".
                ErrorMessage = exception.Message;
            }
        }

        private void ConfigureWithSolrelioApiException(SolrelioApiException apiException, string defaultTitle = null)
        {
            ErrorTitle = apiException.Title ?? defaultTitle;
            ErrorMessage = apiException.Message;
            ActionTitle = apiException.ActionTitle;
            // ActionLink is assigned after ActionTitle, and its setter also updates
            // IsActionAvailable from the new link.
            ActionLink = apiException.ActionLink;
            // The server sends this flag as a number; only 1 means the external browser.
            IsActionOpenInExternalBrowser = apiException.ActionLinkOpensInExternalBrowser == 1;
        }

        private void ConfigureWithApiException(ApiException apiException, string defaultTitle = null)
        {
            // The parsed body may be null, so every field below is read with the null-conditional
            // operator.
            var content = apiException.GetContentAsError();
            ErrorTitle = content?.Title ?? defaultTitle;
            // Falls back to a generic message when the response body cannot be read as an error.
            ErrorMessage = content?.Message ?? Translator.Translate("An unknown error occured in application.");
            ActionTitle = content?.ActionTitle;
            ActionLink = content?.ActionLink;
            // With a null body, the lifted comparison null == 1 yields false rather than throwing.
            IsActionOpenInExternalBrowser = content?.ActionLinkOpensInExternalBrowser == 1;
        }

        private void ConfigureWithUserPresentableException(IUserPresentableException upex, string defaultTitle = null)
        {
            ErrorTitle = upex.Title ?? defaultTitle;
            ErrorMessage = upex.Message;
            // Actions are cleared so that nothing from an earlier configuration stays on the
            // dialog.
            ActionTitle = null;
            ActionLink = null;
            IsActionOpenInExternalBrowser = false;
        }

        private void OkCommand_ExecuteAction()
        {
            // The result is recorded before CloseWindow so that it is already set when the window
            // closes.
            this.DialogResult = MvvmDialogResult.Ok;
            this._windowService.CloseWindow(this);   
        }

        private void ActionCommand_ExecuteAction()
        {
            // Only absolute http or https links reach Process.Start; anything else is silently
            // skipped, but the dialog still closes.
            if (IsActionOpenInExternalBrowser)
            {
                Uri actionUri;
                if (Uri.TryCreate(ActionLink, UriKind.Absolute, out actionUri)
                    && (actionUri.Scheme == Uri.UriSchemeHttp || actionUri.Scheme == Uri.UriSchemeHttps))
                    Process.Start(ActionLink);
            }
            else
            {
                // The WebView page gets both the link and the action title; the dialog closes
                // right after posting and does not wait for the page.
                PostViewModelMessage(this.CreateShowContentPageMessage(Common.ContentPages.WebView, new WebViewPageConfiguration(ActionLink, ActionTitle)));
            }

            // None rather than Ok, so ShowErrorDialog reports true after an action.
            this.DialogResult = MvvmDialogResult.None;
            this._windowService.CloseWindow(this);
        }
    }
}
