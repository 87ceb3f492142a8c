/*
 * Holds three flags that progress indicators bind to: processing, indeterminate and completed.
 * Each setter goes through SetField, which raises PropertyChanged only when the value actually
 * changes. An operation calls BeginProcessing, then either EndProcessing or SetCompleted.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Belvodex.Commons.Data
{
    /// <summary>
    /// Busy / completed state of an operation, for binding progress indicators.
    /// </summary>
    public class ObservableProgressTracker : INotifyPropertyChanged
    {
        private bool _isProcessing;
        private bool _isIndeterminate;
        private bool _isCompleted;

        /// <param name="initialIsIndeterminate">True shows an indeterminate indicator until the first completion.</param>
        public ObservableProgressTracker(bool initialIsIndeterminate = false)
        {
            // The field is set directly, so construction raises no PropertyChanged.
            _isIndeterminate = initialIsIndeterminate;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsProcessing
        {
            get => _isProcessing;
            private set => SetField(ref _isProcessing, value);
        }

        public bool IsIndeterminate
        {
            get => _isIndeterminate;
            private set => SetField(ref _isIndeterminate, value);
        }

        public bool IsCompleted
        {
            get => _isCompleted;
            private set => SetField(ref _isCompleted, value);
        }

        public void BeginProcessing()
        {
            // The completed flag is cleared before processing turns on, so listeners never see
            // both flags true.
            IsCompleted = false;
            IsProcessing = true;
        }

        public void EndProcessing()
        {
            // Unlike SetCompleted, this leaves IsCompleted and IsIndeterminate as they were.
            IsProcessing = false;
        }

        /// <summary>
        /// Ends the processing and records whether the operation completed.
        /// </summary>
        public void SetCompleted(bool isCompleted = true)
        {
            IsProcessing = false;
            // This is the only place IsIndeterminate changes; nothing sets it back to true
            // afterwards.
            IsIndeterminate = false;
            IsCompleted = isCompleted;
        }

        /// <summary>
        /// CallerMemberName fills propertyName with the calling property's name, for example
        /// "IsCompleted". Assigning an equal value raises no event.
        /// </summary>
        private void SetField(ref bool field, bool value, [CallerMemberName] string propertyName = null)
        {
            if (field != value)
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
