/*
 * Base view model that ties activation to its attached view and runs notifications on that view's
 * dispatcher. Assigning View turns IsActive on. Each real change of IsActive goes through
 * RaiseIsActiveChanged, which raises IsActiveChanged, then FirstTimeActivated once plus Activated,
 * or else Deactivated. ViewInvoke runs actions inline when the view is not a DispatcherObject, and
 * otherwise through the blocking Dispatcher.Invoke, so handlers finish before setters return.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using log4net;

namespace Belvodex.MVVM.Core
{
    public abstract class MvvmViewModelBase : AbstractViewModel, IMvvmViewModel, IActiveAware
    {
        #region Instance Fields

        private static readonly ILog Logger = LogManager.GetLogger(typeof (MvvmViewModelBase));
        private bool _isActive;
        private object _view;
        /// <summary>
        /// Starts true and is cleared the first time activation is handled, so FirstTimeActivated
        /// fires at most once per instance.
        /// </summary>
        private bool _isFirstTimeActive = true;

        #endregion Instance Fields

        #region Events

        /// <summary>
        /// Occurs when the <see cref="IsActive"/> property has changed.
        /// </summary>
        public event EventHandler IsActiveChanged;

        /// <summary>
        /// Occurs when the <see cref="IsActive"/> property has been set to <c>true</c> 
        /// for the first time.
        /// </summary>
        public event EventHandler FirstTimeActivated;

        /// <summary>
        /// Occurs after the <see cref="IsActive"/> property has been set to <c>true</c>.
        /// </summary>
        public event EventHandler Activated;

        /// <summary>
        /// Occurs after the <see cref="IsActive"/> property has been set to <c>false</c>.
        /// </summary>
        public event EventHandler Deactivated;

        #endregion Events

        #region Properties

        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                // Setting the same value is a no-op, so no events are raised and nothing is
                // logged.
                if (value != _isActive)
                {
                    _isActive = value;
                    RaiseIsActiveChanged();
                    Logger.DebugFormat("MVVM: {0}: IsActive={1}", GetType().Name, _isActive);
                }
            }
        }

        public object View
        {
            get
            {
                return _view;
            }
            set
            {
                // A null view throws before anything changes. Because IsActive is set to true
                // here, the first assigned view triggers activation events, while assigning
                // another view when already active raises none.
                _view = value ?? throw new ArgumentNullException("value");
                RaiseNotifyPropertyChanged(nameof(View));
                IsActive = true;
                Logger.DebugFormat("MVVM: {0}: View={1}", GetType().Name, _view);
            }
        }

        public Dispatcher ViewDispatcher
        {
            get
            {
                // Returns null when there is no view or the view is not a WPF DispatcherObject,
                // which makes ViewInvoke run actions inline.
                DispatcherObject viewObject = View as DispatcherObject;
                return viewObject?.Dispatcher;
            }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Passes the message to the view if it implements IMvvmControlMessageAware and returns the
        /// view's answer, or false when it does not. With invoke true, the call is made
        /// synchronously on the view's dispatcher.
        /// </summary>
        public bool SendControlMessage(string message, object parameter = null, bool invoke = true)
        {
            IMvvmControlMessageAware messageAware = View as IMvvmControlMessageAware;
            if (messageAware != null)
            {
                if (!invoke)
                {
                    return messageAware.HandleControlMessage(message, parameter);
                }
                return ViewDispatcher.Invoke(() => messageAware.HandleControlMessage(message, parameter));
            }

            return false;
        }

        #endregion Public Methods

        #region Protected Methods

        protected override void RaiseNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            ViewInvoke(() => base.RaiseNotifyPropertyChanged(propertyName));
        }

        protected void RaiseIsActiveChanged()
        {
            ViewInvoke(() =>
                       {
                           OnIsActiveChanged();

                           // IsActive is read when the action actually runs on the dispatcher, not
                           // captured when the setter ran.
                           if (IsActive)
                           {
                               if (_isFirstTimeActive)
                               {
                                   _isFirstTimeActive = false;
                                   OnFirstTimeActivate();
                               }
                               OnActivate();
                           }
                           else
                           {
                               OnDeactivate();
                           }
                       });
        }

        protected virtual void OnIsActiveChanged()
        {
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnFirstTimeActivate()
        {
            FirstTimeActivated?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnActivate()
        {
            Activated?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnDeactivate()
        {
            Deactivated?.Invoke(this, EventArgs.Empty);
        }

        protected void ViewInvoke(Action invokedAction)
        {
            // ViewDispatcher is looked up on each call, so the choice follows whichever View is
            // assigned at that moment.
            if (ViewDispatcher == null)
            {
                invokedAction.Invoke();
            }
            else
            {
                ViewDispatcher.Invoke(invokedAction);
            }
        }

        #endregion Protected Methods
    }
}
