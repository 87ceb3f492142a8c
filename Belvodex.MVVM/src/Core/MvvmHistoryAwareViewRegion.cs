using System;
using System.Collections.Generic;
using System.Linq;
using Belvodex.Commons.Collections;
using log4net;

namespace Belvodex.MVVM.Core
{
    /// <summary>
    /// Describes a view region which manages its history.
    /// The back/forward history is linear and capped at a fixed number of entries; pushing
    /// after going back drops the forward entries.
    /// </summary>
    public class MvvmHistoryAwareViewRegion : MvvmViewRegion
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(MvvmHistoryAwareViewRegion));

        private readonly LinkedList<IMvvmViewModel> _viewModelHistory;
        private readonly Int32 _maximumCapacity;
        private LinkedListNode<IMvvmViewModel> _currentHistoryNode;

        private Boolean _isBackAvailable;

        /// <summary>
        /// Gets a value indicating whether the history allows to go backward or not.
        /// </summary>
        public Boolean IsBackAvailable
        {
            get => _isBackAvailable;
            private set
            {
                _isBackAvailable = value; 
                RaiseNotifyPropertyChanged(nameof(IsBackAvailable));
            }
        }

        private Boolean _isForwardAvailable;
        
        /// <summary>
        /// Gets a value indicating whether the history allows to go forward or not.
        /// </summary>
        public Boolean IsForwardAvailable
        {
            get => _isForwardAvailable;
            private set
            {
                _isForwardAvailable = value;
                RaiseNotifyPropertyChanged(nameof(IsForwardAvailable));
            }
        }

        public override IMvvmViewModel ViewModel
        {
            get => _currentHistoryNode?.Value;
            set
            {
                // Re-assigning the current view model is a no-op, so repeated navigation to it
                // adds no history entry.
                if (_currentHistoryNode?.Value == value)
                {
                    // When no entry exists and null is assigned, this compares equal too.
                    Logger.Debug($"CurrentHistoryNode is the same as ViewModel ({value}#{value?.GetHashCode()}), ignoring.");
                    return;
                }

                PushViewModel(value);
            }
        }

        private LinkedListNode<IMvvmViewModel> CurrentHistoryNode
        {
            get => _currentHistoryNode;
            set
            {
                // Every navigation goes through here so the base region shows the node's view
                // model and button state stays in sync.
                _currentHistoryNode = value ?? throw new ArgumentNullException(nameof(value));
                base.ViewModel = _currentHistoryNode.Value;

                UpdateHistoryButtonsEnabledState();
                Logger.Debug($"Current history node view model is ({_currentHistoryNode.Value}#{_currentHistoryNode.Value?.GetHashCode()}).");
            }
        }

        /// <summary>
        /// Constructs a new <see cref="MvvmHistoryAwareViewRegion" /> instance.
        /// </summary>
        /// <param name="owner">View region owner.</param>
        /// <param name="viewLocator">View locator instance.</param>
        /// <param name="maximumCapacity">Maximum view model history capacity.</param>
        public MvvmHistoryAwareViewRegion(IMvvmViewModel owner, IMvvmViewLocator viewLocator, Int32 maximumCapacity = 10) : base(owner, viewLocator)
        {
            // Capacity must be at least 1 so the removal before adding always leaves room for the
            // new entry.
            if (maximumCapacity < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(maximumCapacity));
            }

            _currentHistoryNode = null;
            _viewModelHistory = new LinkedList<IMvvmViewModel>();
            _maximumCapacity = maximumCapacity;
        }

        /// <summary>
        /// Pushes a new view model to the history list.
        /// </summary>
        /// <param name="viewModel">View model to push to history.</param>
        public void PushViewModel(IMvvmViewModel viewModel)
        {
            // Discards forward history: with entries A,B,C and current at A, pushing D leaves A,D.
            _viewModelHistory.RemoveAllAfter(CurrentHistoryNode);

            // Evicts the oldest entry to keep the count at the cap: with cap 10 and 10 entries,
            // the first is removed before adding.
            if (_maximumCapacity == _viewModelHistory.Count)
            {
                Logger.Debug($"History is at maximum capacity ({_maximumCapacity}), will remove first item before pushing new.");
                _viewModelHistory.RemoveFirst();
            }

            CurrentHistoryNode = _viewModelHistory.AddLast(viewModel);
            Logger.Debug($"Added new ViewModel ({viewModel}#{viewModel?.GetHashCode()}) to History (history now contains {_viewModelHistory.Count} items).");
        }

        /// <summary>
        /// Navigates back in the history.
        /// </summary>
        public void HistoryBack()
        {
            // An interceptor that handles Back keeps the current entry; only the button state is
            // refreshed.
            if (CurrentHistoryNode?.Value is IHistoryAwareInterceptor historyAware 
                && historyAware.InterceptHistoryBack())
            {
                UpdateHistoryButtonsEnabledState();
                return;
            }

            if (CurrentHistoryNode?.Previous != null)
            {
                CurrentHistoryNode = CurrentHistoryNode.Previous;
            }
        }

        /// <summary>
        /// Navigates forward in the history.
        /// </summary>
        public void HistoryForward()
        {
            if (CurrentHistoryNode?.Value is IHistoryAwareInterceptor historyAware
                && historyAware.InterceptHistoryForward())
            {
                UpdateHistoryButtonsEnabledState();
                return;
            }

            if (CurrentHistoryNode?.Next != null)
            {
                CurrentHistoryNode = CurrentHistoryNode.Next;
            }
        }

        /// <summary>
        /// Clears a view region history.
        /// </summary>
        public void HistoryClear()
        {
            // Bypasses the CurrentHistoryNode setter (it takes no null), so the base region and
            // the button flags are cleared here.
            _currentHistoryNode = null;
            _viewModelHistory.Clear();
            base.ViewModel = null;
            UpdateHistoryButtonsEnabledState();
        }

        /// <summary>
        /// Buttons are enabled either by a neighbouring entry or by the current view model's
        /// ability to intercept the move.
        /// </summary>
        public void UpdateHistoryButtonsEnabledState()
        {
            if (CurrentHistoryNode?.Value is IHistoryAwareInterceptor historyAware)
            {
                IsBackAvailable = CurrentHistoryNode?.Previous != null || historyAware.CanInterceptHistoryBack;
                IsForwardAvailable = CurrentHistoryNode?.Next != null || historyAware.CanInterceptHistoryForward;
            } else {
                IsBackAvailable = CurrentHistoryNode?.Previous != null;
                IsForwardAvailable = CurrentHistoryNode?.Next != null;
            }
        }
    }
}
