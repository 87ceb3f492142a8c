/*
 * Holds one swappable view model and its located view for binding, keeping their activation in
 * step. Setting ViewModel deactivates the previous view model, stores and announces the new one,
 * and asks the IMvvmViewLocator for its view. It then puts that view into Content and activates
 * the new view model. When the owner passed to the constructor is IActiveAware, the owner's
 * deactivation is forwarded to the current view model, but its reactivation is not.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Belvodex.MVVM.Core
{
    /// <summary>
    /// Represents a MVVM view region.
    /// </summary>
    public class MvvmViewRegion : INotifyPropertyChanged
    {
        #region Instance Fields

        private IMvvmViewModel _currentViewModel;
        private object _content;
        private readonly IMvvmViewLocator _viewLocator;

        #endregion Instance Fields

        #region Events

        /// <summary>
        /// Occurs when the value of a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        /// <summary>
        /// Initializes a new instance of the <see cref="MvvmViewRegion" /> class.
        /// </summary>
        public MvvmViewRegion(IMvvmViewModel owner, IMvvmViewLocator viewLocator)
        {
            _viewLocator = viewLocator;

            // Owners that are not IActiveAware get no subscription, so the region's view model is
            // then only deactivated by being replaced.
            if (owner is IActiveAware)
            {
                ((IActiveAware)owner).IsActiveChanged += (sender, args) =>
                                                         {
                                                             var activeAware = (IActiveAware)sender;
                                                             if (!activeAware.IsActive)
                                                             {
                                                                 var viewModelActiveAware = ViewModel as IActiveAware;
                                                                 if (viewModelActiveAware != null)
                                                                 {
                                                                     viewModelActiveAware.IsActive = false;
                                                                 }
                                                             }
                                                         };
            }
        }

        public virtual IMvvmViewModel ViewModel
        {
            get
            {
                return _currentViewModel;
            }
            set
            {
                // Assigning the same instance again does nothing, so no view lookup or activation
                // happens.
                if (_currentViewModel != value)
                {
                    IActiveAware previousViewModelActiveAware = _currentViewModel as IActiveAware;
                    if (previousViewModelActiveAware != null)
                    {
                        previousViewModelActiveAware.IsActive = false;
                    }

                    _currentViewModel = value;
                    RaiseNotifyPropertyChanged();

                    // With null, the previous view model is still deactivated and PropertyChanged
                    // is raised, but Content keeps the old view.
                    if (_currentViewModel != null)
                    {
                        // Content is set before activation, so the new view model's Activated
                        // handlers run with the region's Content already holding its view.
                        Content = _viewLocator.Locate(_currentViewModel);

                        IActiveAware currentViewModelActiveAware = _currentViewModel as IActiveAware;
                        if (currentViewModelActiveAware != null)
                        {
                            currentViewModelActiveAware.IsActive = true;
                        }
                    }
                }
            }
        }

        public object Content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
                RaiseNotifyPropertyChanged();
            }
        }

        protected void RaiseNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Raised on the caller's thread, unlike MvvmViewModelBase, which marshals
            // notifications to its view's dispatcher.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
