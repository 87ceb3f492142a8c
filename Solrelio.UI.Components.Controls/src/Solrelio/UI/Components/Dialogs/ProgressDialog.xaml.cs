using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Belvodex.Commons.Wpf;
using Belvodex.Gettext.Utilities;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Wpf;
using log4net;

namespace Solrelio.UI.Components.Dialogs
{
    /// <summary> A progress dialog. </summary>
    /// <seealso cref="System.Windows.Window"/>
    /// <seealso cref="System.Windows.Markup.IComponentConnector"/>
    public partial class ProgressDialog : Window
    {
        /// <summary> Initializes a new instance of the ProgressDialog class. </summary>
        public ProgressDialog()
        {
            this.InitializeComponent();
            // The window is built from XAML first, so the drop shadow is added to a window that
            // already has its content.
            this.DropShadowToWindow();
        }
    }

    /// <summary> The view model for progress dialogs. </summary>
    /// <seealso cref="Belvodex.MVVM.Core.MvvmViewModelBase"/>
    /// <seealso cref="Belvodex.MVVM.Core.IMvvmDialogViewModel"/>
    [WpfView(typeof(ProgressDialog))]
    public sealed class ProgressDialogViewModel : MvvmViewModelBase, IMvvmDialogViewModel
    {
        /// <summary> The logger. </summary>
        private static readonly ILog Logger = LogManager.GetLogger(typeof(ProgressDialogViewModel));

        /// <summary> The cancellable. </summary>
        private bool _isCancellable;

        /// <summary> True if this object is cancel visible, false if not. </summary>
        private bool _isCancelVisible;

        /// <summary> The progress title. </summary>
        private string _progressTitle = Translator.Translate("Working");

        /// <summary> The progress text. </summary>
        private string _progressText = Translator.Translate("Please wait...");

        /// <summary> The progress value. </summary>
        private int _progressValue;

        /// <summary> The progress minimum. </summary>
        private int _progressMinimum;

        /// <summary> The progress maximum. </summary>
        private int _progressMaximum = 100;

        /// <summary> True if this object is task started, false if not. </summary>
        private bool _isTaskStarted;

        /// <summary> The window service. </summary>
        private readonly IMvvmWindowService _windowService;

        /// <summary> Source for the cancel. </summary>
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();

        /// <summary> Initializes a new instance of the ProgressDialogViewModel class. </summary>
        /// <param name="windowService"> The window service. </param>
        public ProgressDialogViewModel(IMvvmWindowService windowService)
        {
            _windowService = windowService;
            // The task starts on first activation, not here. This leaves time to set
            // LongRunningTask and the texts between construction and showing.
            this.FirstTimeActivated += this.ProgressDialogViewModel_PerformLongRunningTask;
        }

        /// <summary> Gets the result of the dialog. </summary>
        /// <value> The dialog result. </value>
        public MvvmDialogResult DialogResult { get; private set; }

        /// <summary> Gets or sets a value indicating whether this object is cancellable. </summary>
        /// <value> True if this object is cancellable, false if not. </value>
        public bool IsCancellable
        {
            get => _isCancellable;
            set
            {
                _isCancellable = value;

                // Turning cancellation on also shows the cancel button. Turning it off leaves the
                // button's visibility as it was.
                if (_isCancellable == true && _isCancelVisible == false)
                    IsCancelVisible = true;

                RaiseNotifyPropertyChanged();
            }
        }

        /// <summary> Gets or sets a value indicating whether this object is cancel visible. </summary>
        /// <value> True if this object is cancel visible, false if not. </value>
        public bool IsCancelVisible
        {
            get => _isCancelVisible;
            set
            {
                _isCancelVisible = value;
                RaiseNotifyPropertyChanged();
            }
        }

        /// <summary> Gets or sets the progress title. </summary>
        /// <value> The progress title. </value>
        public string ProgressTitle
        {
            get => _progressTitle;
            set
            {
                _progressTitle = value;
                RaiseNotifyPropertyChanged();
            }
        }

        /// <summary> Gets or sets the progress text. </summary>
        /// <value> The progress text. </value>
        public string ProgressText
        {
            get => _progressText;
            set
            {
                _progressText = value;
                RaiseNotifyPropertyChanged();
            }
        }

        /// <summary> Gets or sets the progress value. </summary>
        /// <value> The progress value. </value>
        public int ProgressValue
        {
            get => _progressValue;
            set
            {
                _progressValue = value;
                RaiseNotifyPropertyChanged();
            }
        }

        /// <summary> Gets or sets the progress minimum. </summary>
        /// <value> The progress minimum. </value>
        public int ProgressMinimum
        {
            get => _progressMinimum;
            set
            {
                _progressMinimum = value;
                RaiseNotifyPropertyChanged();
            }
        }

        /// <summary> Gets or sets the progress maximum. </summary>
        /// <value> The progress maximum. </value>
        public int ProgressMaximum
        {
            get => _progressMaximum;
            set
            {
                _progressMaximum = value;
                RaiseNotifyPropertyChanged();
            }
        }

        /// <summary> Gets the cancel command. </summary>
        /// <value> The cancel command. </value>
        public ICommand CancelCommand => new DelegatingCommand(this.CancelCommand_ExecuteAction);

        /// <summary> Gets or sets the long running task. </summary>
        /// <value> The long running task. </value>
        public Func<ProgressDialogViewModel, CancellationToken, Task> LongRunningTask { get; set; }

        /// <summary> Gets the error. </summary>
        /// <value> The error. </value>
        public Exception Error { get; private set; }

        /// <summary> Runs the long running task when the dialog is first activated. </summary>
        private async void ProgressDialogViewModel_PerformLongRunningTask(object sender, EventArgs e)
        {
            // This handler is async void, so the exception goes to the captured synchronization
            // context, not to whoever raised the event.
            if (_isTaskStarted)
                throw new InvalidOperationException("ProgressDialog is one-use only.");

            _isTaskStarted = true;

            // Kick off the long-running task.
            try
            {
                // With no task set, the dialog finishes at once with Ok. ConfigureAwait(true)
                // resumes on the UI thread, so the result and the close below run there.
                if (this.LongRunningTask != null)
                    await this.LongRunningTask(this, _cts.Token).ConfigureAwait(true);

                // Set the dialog result to success.
                this.DialogResult = MvvmDialogResult.Ok;
            }
            catch (OperationCanceledException)
            {
                // Cancel is reported only if the task honours the token by throwing. A task that
                // just returns after cancellation yields Ok.
                this.DialogResult = MvvmDialogResult.Cancel;
            }
            catch (Exception exc)
            {
                // Any other failure is kept in Error for the caller and is not rethrown.
                this.Error = exc;
                this.DialogResult = MvvmDialogResult.Error;
            }
            finally
            {
                // Runs for every outcome and always after DialogResult is set, so whoever reads
                // the result after closing sees the final value.
                _windowService.CloseWindow(this);
            }
        }

        /// <summary> Executes an action. </summary>
        private void CancelCommand_ExecuteAction()
        {
            Logger.Debug("Progress dialog cancellation requested.");
            // This only signals the token. The dialog stays open until the task ends.
            _cts.Cancel();
        }
    }
}
