using System;

namespace Belvodex.MVVM.Core
{
    /// <summary>
    /// Describes generic <b>ICommand</b> implementation.
    /// </summary>
    public class DelegatingCommand : DelegatingCommandBase
    {
        /// <summary>
        /// Gets or sets a command execution <see cref="Action"/>.
        /// </summary>
        public Action ExecuteAction { get; set; }

        /// <summary>
        /// Assigned through the property so binding consumers are notified; CanExecuteChanged
        /// itself is driven by CommandManager.
        /// </summary>
        private Func<bool> _canExecuteFunc;

        /// <summary>
        /// Gets or sets a command execution predicate.
        /// </summary>
        public Func<bool> CanExecuteFunc
        {
            get => _canExecuteFunc;
            set
            {
                _canExecuteFunc = value;
                RaiseNotifyPropertyChanged(nameof(CanExecuteFunc));
            }
        }

        /// <summary>
        /// Constructs a new <see cref="DelegatingCommand"/> instance.
        /// </summary>
        /// <param name="executeAction">Defines a command execution method.</param>
        /// <param name="canExecuteFunc">Defines a command execution predicate.</param>
        public DelegatingCommand(Action executeAction, Func<bool> canExecuteFunc)
        {
            ExecuteAction = executeAction;
            CanExecuteFunc = canExecuteFunc;
        }

        /// <summary>
        /// Constructs a new <see cref="DelegatingCommand"/> instance.
        /// </summary>
        /// <param name="executeAction">Defines a command execution method.</param>
        public DelegatingCommand(Action executeAction) : this(executeAction, () => true)
        {
        }

        /// <summary>
        /// Check whether the command could be executed.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>        
        public override bool CanExecute(object parameter)
        {
            // Parameter is ignored; a null predicate set after construction makes this throw.
            return CanExecuteFunc();
        }
        
        /// <summary>
        /// Execute command.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>        
        public override void Execute(object parameter)
        {
            // Parameter is ignored; a null action makes this throw.
            ExecuteAction();
        }
    }

    /// <summary>
    /// Describes generic <b>ICommand</b> implementation.
    /// </summary>
    public class DelegatingCommand<T> : DelegatingCommandBase
    {
        /// <summary>
        /// Gets or sets a command execution <see cref="Action"/>.
        /// </summary>
        public Action<T> ExecuteAction { get; set; }

        /// <summary>
        /// Predicate receives the command parameter cast to T.
        /// </summary>
        private Func<T, bool> _canExecuteFunc;

        /// <summary>
        /// Gets or sets a command execution predicate.
        /// </summary>
        public Func<T, bool> CanExecuteFunc
        {
            get => _canExecuteFunc;
            set
            {
                _canExecuteFunc = value;
                RaiseNotifyPropertyChanged(nameof(CanExecuteFunc));
            }
        }

        /// <summary>
        /// Constructs a new <see cref="DelegatingCommand"/> instance.
        /// </summary>
        /// <param name="executeAction">Defines a command execution method.</param>
        /// <param name="canExecuteFunc">Defines a command execution predicate.</param>
        public DelegatingCommand(Action<T> executeAction, Func<T, bool> canExecuteFunc)
        {
            ExecuteAction = executeAction;
            CanExecuteFunc = canExecuteFunc;
        }

        /// <summary>
        /// Constructs a new <see cref="DelegatingCommand"/> instance.
        /// </summary>
        /// <param name="executeAction">Defines a command execution method.</param>
        public DelegatingCommand(Action<T> executeAction) : this(executeAction, parameter => true)
        {
        }

        /// <summary>
        /// Check whether the command could be executed.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>        
        public override bool CanExecute(object parameter)
        {
            // The cast throws if the parameter is not a T; a null parameter with a value-type T
            // also throws.
            return CanExecuteFunc((T)parameter);
        }
        
        /// <summary>
        /// Execute command.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>        
        public override void Execute(object parameter)
        {
            // Same cast rule as CanExecute; a null parameter reaches the action only when T is a
            // reference or nullable type.
            ExecuteAction((T)parameter);
        }
    }
}
