/*
 * Shared base for delegate-backed commands. Subclasses supply CanExecute and Execute, and change
 * notifications for their own properties are sent through the synchronization context captured at
 * construction. CanExecuteChanged is not raised per command; it is tied to WPF's global requery
 * event.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Input;

namespace Belvodex.MVVM.Core
{
    /// <summary>
    /// Describes an abstract <see cref="ICommand"/> implementation.
    /// </summary>
    public abstract class DelegatingCommandBase : ICommand, INotifyPropertyChanged
    {
        private readonly SynchronizationContext _synchronizationContext;

        /// <summary>
        /// Command can execute event.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Handlers attach to the static CommandManager.RequerySuggested, so they fire whenever
            // WPF requeries all commands, not only when this command changes.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);
        public event PropertyChangedEventHandler PropertyChanged;

        protected DelegatingCommandBase()
        {
            // Null when the command is built on a thread without a context; then every action runs
            // inline.
            _synchronizationContext = SynchronizationContext.Current;
        }

        public void RaiseNotifyPropertyChanged([CallerMemberName]string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                // Handler list is read again when the posted call runs, so a handler removed in
                // between is not called.
                ExecuteInSynchronizationContext(() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)));
            }
        }

        protected void ExecuteInSynchronizationContext(Action action)
        {
            if (_synchronizationContext != null
                && _synchronizationContext != SynchronizationContext.Current)
            {
                // Post is asynchronous, so the caller returns before the action runs on the
                // captured context.
                _synchronizationContext.Post(cb =>
                {
                    action();
                }, null);
            }
            else
            {
                action();
            }
        }
    }
}
