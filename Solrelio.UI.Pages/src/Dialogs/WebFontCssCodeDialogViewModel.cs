/*
 * Dialog view model that fetches embed code for a set of web fonts and offers both parts for
 * copying. ConfigureDialog has to run before activation, because it builds the comma-separated id
 * string that the Activated handler sends to GetWebFontCssCodes with "full". The response's CSS
 * link and CSS definition are stored in HeadCodeString and CssCodeString, with "\n" turned into
 * "\r\n", and two commands copy them to the clipboard. Any failure during the fetch is shown in an
 * ErrorDialogViewModel resolved from the container.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Belvodex.Commons.Data;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Wpf;
using Solrelio.API;
using Solrelio.API.Services;
using Solrelio.UI.Common.Dialogs;
using SimpleInjector;

namespace Solrelio.UI.Pages.Dialogs
{
    [WpfView(typeof(WebFontCssCodeDialog))]
    public sealed class WebFontCssCodeDialogViewModel : MvvmViewModelBase, IMvvmDialogViewModel
    {
        private readonly Container _container;
        private readonly IUserService _userService;
        private readonly IMvvmWindowService _windowService;
        private string _headCodeString;
        private string _cssCodeString;
        private string _fontIdsString;
        /// <summary>
        /// Always Cancel, so the dialog hands no choice back to whoever opened it.
        /// </summary>
        public MvvmDialogResult DialogResult
        {
            get { return MvvmDialogResult.Cancel; }
        }

        public string HeadCodeString
        {
            get { return _headCodeString; }
            set
            {
                _headCodeString = value;
                RaiseNotifyPropertyChanged("HeadCodeString");
            }
        }

        public string CssCodeString
        {
            get { return _cssCodeString; }
            set
            {
                _cssCodeString = value;
                RaiseNotifyPropertyChanged("CssCodeString");
            }
        }
        
        /// <summary>
        /// Turned on while the fetch runs; BeginProcessing and EndProcessing are paired through the
        /// handler's finally block.
        /// </summary>
        public ObservableProgressTracker LoadingIndicator { get; } = new ObservableProgressTracker(true);

        public ICommand ClipboardHeadCodeStringCommand { get; }
        public ICommand ClipboardCssCodeStringCommand { get; }
        
        public WebFontCssCodeDialogViewModel(Container container, IUserService userService, IMvvmWindowService windowService)
        {
            this._container = container;
            this._userService = userService;
            this._windowService = windowService;
            this.ClipboardHeadCodeStringCommand = new DelegatingCommand(this.ClipboardHeadCodeStringCommand_ExecuteAction);
            this.ClipboardCssCodeStringCommand = new DelegatingCommand(this.ClipboardCssCodeStringCommand_ExecuteAction);
            this.Activated += this.WebFontCssCodeDialogViewModel_Activated;
        }

        private void ClipboardHeadCodeStringCommand_ExecuteAction()
        {
            // Null until a fetch returns code; Clipboard.SetText rejects null.
            if (this.HeadCodeString != null)
                Clipboard.SetText(this.HeadCodeString);
        }

        private void ClipboardCssCodeStringCommand_ExecuteAction()
        {
            // Null until a fetch returns code; Clipboard.SetText rejects null.
            if (this.CssCodeString != null)
                Clipboard.SetText(this.CssCodeString);
        }
        
        /// <summary>
        /// For example, ["a", "b"] becomes "a,b", and an empty sequence gives "". A null sequence
        /// makes String.Join throw ArgumentNullException.
        /// </summary>
        public void ConfigureDialog(IEnumerable<string> webFontIds)
        {
            this._fontIdsString = String.Join(",", webFontIds);
        }

        /// <summary>
        /// This is async void, so an exception could not reach whoever raised the event; that is
        /// why every failure is caught here and shown as a dialog. Each time Activated is raised,
        /// the codes are fetched again.
        /// </summary>
        private async void WebFontCssCodeDialogViewModel_Activated(object sender, EventArgs e)
        {
            try
            {
                this.LoadingIndicator.BeginProcessing();
                try
                {
                // Because of ConfigureAwait(false), the lines after this await may run off the UI
                // thread, including the property setters and their change notifications.
                var response = await ApiClient.ApiCall(() => this._userService.GetWebFontCssCodes(this._fontIdsString, "full")).ConfigureAwait(false);
                // When CssCode is null, both strings keep their previous values, which are null on
                // a first fetch; the clipboard commands check for that. A null CssLink or
                // CssDefinition throws on Replace and ends in the error dialog.
                if (response.CssCode != null)
                {
                    var cssCode = response.CssCode;
                    // Example: "a\nb" becomes "a\r\nb", giving Windows line breaks for text pasted
                    // from the clipboard.
                    this.HeadCodeString = cssCode.CssLink.Replace("\n", "\r\n");
                    this.CssCodeString = cssCode.CssDefinition.Replace("\n", "\r\n");
                }
                }
                finally
                {
                    // Runs before the catch block, so the indicator is already off when the error
                    // dialog opens.
                    this.LoadingIndicator.EndProcessing();
                }
            }
            catch (Exception exception)
            {
                // A fresh error dialog is resolved from the container for each failure and shown
                // with this dialog passed as the second argument.
                var dialog = this._container.GetInstance<ErrorDialogViewModel>();
                dialog.ConfigureWithException(exception);
                this._windowService.ShowDialog(dialog, this);
            }
        }
    }
}
