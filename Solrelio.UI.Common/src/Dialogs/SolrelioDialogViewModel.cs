/*
 * Drives a modal dialog with a title, a message and a list of buttons built by the caller through
 * AddButton and ClearButtons. ButtonCommand receives an MvvmDialogResult as its parameter, stores
 * it in DialogResult and then asks the window service to close this view model's window.
 * CancelCommand does the same with MvvmDialogResult.Cancel. DialogResult keeps its default until
 * one of these two commands runs, so it is read after the window closes. Each button entry carries
 * its own result, and that result also tells whether the entry is the cancel button.
 */
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Wpf;
using Belvodex.MVVM.Messages;
using System.Collections.ObjectModel;
using static Solrelio.UI.Common.Dialogs.SolrelioDialogViewModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Solrelio.UI.Common.Dialogs
{
    [WpfView(typeof(SolrelioDialog))]
    public sealed class SolrelioDialogViewModel : MessageAwareViewModelBase, IMvvmDialogViewModel
    {
        private readonly IMvvmWindowService _windowService;

        public MvvmDialogResult DialogResult { private set; get; }

        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaiseNotifyPropertyChanged("Title");
            }
        }

        private string _message;
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                RaiseNotifyPropertyChanged("Message");
            }
        }

        private bool _isCancelable;
        public bool IsCancelable
        {
            get { return _isCancelable; }
            set
            {
                _isCancelable = value;
                RaiseNotifyPropertyChanged("IsCancelable");
            }
        }

		/// <summary>
		/// Each read builds a new DelegatingCommand around ButtonCommand_ExecuteAction. The result
		/// to report arrives as the command parameter, so this one command serves every button.
		/// </summary>
		public ICommand ButtonCommand
        {
            get
            {
                return new DelegatingCommand<MvvmDialogResult>(ButtonCommand_ExecuteAction);
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new DelegatingCommand(CancelCommand_ExecuteAction);
            }
        }

        public ObservableCollection<SolrelioDialogButtonViewModel> ButtonItemsSource { get; } = new ObservableCollection<SolrelioDialogButtonViewModel>();
        /// <summary>
        /// Lock object registered with WPF in the constructor for ButtonItemsSource.
        /// </summary>
        private readonly object _buttonItemsSourceLock = new object();

        public SolrelioDialogViewModel(IMvvmWindowService windowService)
        {
            _windowService = windowService;

            // Lets WPF bindings access ButtonItemsSource from threads other than the one that
            // created it, holding _buttonItemsSourceLock while they do.
            BindingOperations.EnableCollectionSynchronization(ButtonItemsSource, _buttonItemsSourceLock);
        }

        public void AddButton(string title, MvvmDialogResult dialogResult)
        {
            // Buttons keep the order in which they are added, and duplicate titles or results are
            // not checked.
            ButtonItemsSource.Add(new SolrelioDialogButtonViewModel(title, dialogResult));
        }

        public void ClearButtons()
        {
            ButtonItemsSource.Clear();
        }


        private void ButtonCommand_ExecuteAction(MvvmDialogResult dialogResult)
        {
            // DialogResult is set before the close request, so code that reads it once the window
            // has closed sees the chosen value.
            this.DialogResult = dialogResult;
            this._windowService.CloseWindow(this);
        }

        private void CancelCommand_ExecuteAction()
        {
            this.DialogResult = MvvmDialogResult.Cancel;
            this._windowService.CloseWindow(this);
        }

        public sealed class SolrelioDialogButtonViewModel
        {
            public string Title { set; get; }
            public MvvmDialogResult DialogResult { set; get; }
            /// <summary>
            /// Derived on each read: true only for a button whose result is Cancel.
            /// </summary>
            public bool IsCancel { get { return DialogResult == MvvmDialogResult.Cancel; } }


            public SolrelioDialogButtonViewModel(string title, MvvmDialogResult dialogResult)
            {
                Title = title;
                DialogResult = dialogResult;
            }
        }
    }
}
