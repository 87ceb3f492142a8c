/*
 * Holds one preview option, shown as either a check box or a radio item, and reports its Value and
 * check state to an optional update callback. The callback fires once during construction and
 * again each time CheckedCommand runs. The command can execute only while IsEnabled is true.
 */
using System;
using System.Windows.Input;
using Belvodex.MVVM.Core;

namespace Solrelio.UI.Pages.Store
{
    public sealed class CustomPreviewOptionViewModel : AbstractViewModel
    {
        private bool _isEnabled;
        private bool _isChecked;

        /// <summary>
        /// Receives (Value, IsChecked). It may be null, in which case updates go nowhere.
        /// </summary>
        private readonly Action<string, bool> _updateCallback;

        public string Value { get; }
        public string Caption { get; }
        public string GroupName { get; internal set; }
        public bool IsCheckBox { get; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                RaiseNotifyPropertyChanged("IsEnabled");
            }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaiseNotifyPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// Gets a command that checks the option.
        /// </summary>
        public ICommand CheckedCommand => new DelegatingCommand(
            () =>
            {
                // This does not change IsChecked itself, so the callback receives whatever
                // IsChecked holds when the command runs. Each read of CheckedCommand builds a new
                // command.
                InvokeUpdateCallback();
            },
            () => IsEnabled
        );

        /// <summary>
        /// Initializes a new <see cref="CustomPreviewOptionViewModel"/> view model.
        /// </summary>
        internal CustomPreviewOptionViewModel(string value, string caption, bool isCheckBox, bool isChecked = false, bool isEnabled = false, Func<string, bool> enabledCallback = null, Action<string, bool> updateCallback = null)
        {
            Value = value;
            Caption = caption;
            IsCheckBox = isCheckBox;
            IsChecked = isChecked;
            // When an enabled callback is given, it decides IsEnabled from Value and overrides the
            // isEnabled argument.
            IsEnabled = enabledCallback != null ? enabledCallback(value) : isEnabled;
            _updateCallback = updateCallback;

            // Reports the initial Value and IsChecked to the owner as soon as the option is built,
            // before any user action.
            InvokeUpdateCallback();
        }


        /// <summary>
        /// Invokes the update callback.
        /// </summary>
        private void InvokeUpdateCallback()
        {
            _updateCallback?.Invoke(Value, IsChecked);
        }

    }
}
