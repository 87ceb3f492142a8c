/*
 * Backs a dialog that asks for one text value and hands it to a callback supplied by the caller.
 * The caption properties and Value raise change notifications for the bound view. ActionCommand is
 * enabled only while Value holds non-whitespace text, unless IsEmptyValueAllowed is set. Executing
 * the command marks the model as processing, runs the callback, stores its return in ActionResult
 * and closes the window through the window service; if the callback throws, the UI service shows
 * the error instead. On activation the view is told whether to move the caret to the end of the
 * value.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Wpf;
using Solrelio.UI.Common.Services;

namespace Solrelio.UI.Components.Controls.Dialogs
{
    #region ViewModel

    /// <summary>
    /// Runs AsyncAction if it is set, otherwise Action, with the entered text. The dialog closes as
    /// Ok only when that call does not throw.
    /// </summary>
    [WpfView(typeof(TextInputDialog))]
    public sealed class TextInputDialogViewModel : MvvmViewModelBase, IMvvmDialogViewModel
    {
        #region Fields

        /// <summary>
        /// Used only to show the error dialog when the action throws.
        /// </summary>
        private readonly IUIService _uiService;
        private readonly IMvvmWindowService _windowService;
        private string _title = "Dialog Title";
        private string _inputCaption = "Value:";
        private string _actionCaption = "OK";
        private string _value;
        private bool _isProcessing;

        #endregion

        #region Constructors

        public TextInputDialogViewModel(IUIService uiService, IMvvmWindowService windowService)
        {
            _uiService = uiService;
            _windowService = windowService;
        }

        #endregion

        #region Properties

        #region Title

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                RaiseNotifyPropertyChanged(nameof(Title));
            }
        }

        #endregion

        #region Input Caption

        public string InputCaption
        {
            get => _inputCaption;
            set
            {
                _inputCaption = value;
                RaiseNotifyPropertyChanged(nameof(InputCaption));
            }
        }

        #endregion

        #region Action Button Caption

        public string ActionCaption
        {
            get => _actionCaption;
            set
            {
                _actionCaption = value;
                RaiseNotifyPropertyChanged(nameof(ActionCaption));
            }
        }

        #endregion

        #region Value

        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                RaiseNotifyPropertyChanged(nameof(Value));
            }
        }

        #endregion

        #region Dialog Result

        /// <summary>
        /// Stays Cancel unless the action completed without throwing, so closing the window any
        /// other way reports Cancel.
        /// </summary>
        public MvvmDialogResult DialogResult { get; set; } = MvvmDialogResult.Cancel;

        #endregion

        #region Is Processing

        public bool IsProcessing
        {
            get => _isProcessing;
            set
            {
                _isProcessing = value;
                RaiseNotifyPropertyChanged(nameof(IsProcessing));
            }
        }

        #endregion

        #region Action

        /// <summary>
        /// Synchronous callback that receives the current Value; its return value becomes
        /// ActionResult.
        /// </summary>
        public Func<string, object> Action { get; set; }

        #endregion

        #region Async Action

        public Func<string, Task<object>> AsyncAction { get; set; }

        #endregion

        #region Is Empty Allowed

        public bool IsEmptyValueAllowed { get; set; }

        #endregion

        #region Jump to End of Value

        public bool JumpToValueEnd { get; set; } = true;

        #endregion

        #region Action Result

        /// <summary>
        /// Set only by the command, so it stays null unless an action ran, and it is meaningful
        /// only when DialogResult is Ok.
        /// </summary>
        public object ActionResult { get; private set; }

        #endregion

        #region Action Command

        /// <summary>
        /// A new DelegatingCommand is created on every read, each wired to the same execute and
        /// can-execute methods.
        /// </summary>
        public ICommand ActionCommand
            => new DelegatingCommand(ActionCommand_ExecuteAction, ActionCommand_CanExecute);

        #endregion

        #endregion

        #region Overrides

        protected override void OnActivate()
        {
            base.OnActivate();

            // Passes JumpToValueEnd to the view under the key value.jumpBack each time the dialog
            // is activated.
            SendControlMessage("value.jumpBack", JumpToValueEnd, true);
        }

        #endregion

        #region Helper

        private async void ActionCommand_ExecuteAction()
        {
            try
            {
                // IsProcessing stays true for the whole call, including the await, and the outer
                // finally resets it whether the action succeeded or threw.
                IsProcessing = true;

                try
                {
                    // AsyncAction wins when both are set. With neither set, ActionResult becomes
                    // null and the dialog still closes as Ok.
                    if (AsyncAction != null)
                    {
                        // ConfigureAwait(true) resumes on the captured context, so the property
                        // changes and CloseWindow that follow run there and not on a pool thread.
                        ActionResult = await AsyncAction.Invoke(Value).ConfigureAwait(true);
                    }
                    else
                    {
                        ActionResult = Action?.Invoke(Value);
                    }

                    // The result is set before the window is closed, so anything reading
                    // DialogResult during closing already sees Ok.
                    DialogResult = MvvmDialogResult.Ok;

                    _windowService.CloseWindow(this);
                }
                catch (Exception e)
                {
                    // On failure the dialog stays open with a Cancel result, so the user can
                    // edit the value and retry.
                    _uiService.ShowErrorDialog(e, this);
                }
            }
            finally
            {
                IsProcessing = false;
            }
        }

        /// <summary>
        /// With IsEmptyValueAllowed false, a Value of null, empty or "  " disables the command and
        /// "a" enables it; with IsEmptyValueAllowed true the command is always enabled.
        /// </summary>
        private bool ActionCommand_CanExecute() => IsEmptyValueAllowed || !string.IsNullOrWhiteSpace(Value);

        #endregion
    }

    #endregion
}
