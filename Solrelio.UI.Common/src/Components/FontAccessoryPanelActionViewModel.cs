/*
 * Holds the bindable state for one action entry of a font accessory panel: titles, a primary
 * command and its parameter, an options command and its parameter, display flags, and a two-digit
 * expiring counter. Every property is a field-backed pair. Its setter stores the value and then
 * calls RaiseNotifyPropertyChanged with the property name as a string literal. It does so on each
 * assignment, even when the new value equals the old one. Nothing here runs the commands; callers
 * assign them together with their parameters.
 */
using System.Windows.Input;
using Belvodex.Commons.Extensions;
using Belvodex.MVVM.Core;

namespace Solrelio.UI.Common.Components
{
    public sealed class FontAccessoryPanelActionViewModel : AbstractViewModel
    {
        /// <summary>
        /// Starts at the enum's zero value, because the empty constructor assigns nothing.
        /// </summary>
        private ActionTypes _actionType;
        public ActionTypes ActionType
        {
            get { return this._actionType; }
            set
            {
                this._actionType = value;
                // The notified name is a literal, so renaming a property means editing this string
                // in its setter too. A mismatch leaves bindings showing the old value.
                this.RaiseNotifyPropertyChanged("ActionType");
            }
        }

        private string _actionTitle;
        public string ActionTitle
        {
            get { return this._actionTitle; }
            set
            {
                this._actionTitle = value;
                this.RaiseNotifyPropertyChanged("ActionTitle");
            }
        }

        /// <summary>
        /// ActionCommand and ActionCommandParameter are set independently, so assigning one never
        /// clears or replaces the other.
        /// </summary>
        private ICommand _actionCommand;
        public ICommand ActionCommand
        {
            get { return this._actionCommand; }
            set
            {
                this._actionCommand = value;
                this.RaiseNotifyPropertyChanged("ActionCommand");
            }
        }

        private object _actionCommandParameter;
        public object ActionCommandParameter
        {
            get { return this._actionCommandParameter; }
            set
            {
                this._actionCommandParameter = value;
                this.RaiseNotifyPropertyChanged("ActionCommandParameter");
            }
        }

        /// <summary>
        /// Only stored and notified: nothing in this class derives it from ActionCommand or checks
        /// it before use.
        /// </summary>
        private bool _isActionEnabled;
        public bool IsActionEnabled
        {
            get { return this._isActionEnabled; }
            set
            {
                this._isActionEnabled = value;
                this.RaiseNotifyPropertyChanged("IsActionEnabled");
            }
        }

        private string _actionUptitle;
        public string ActionUptitle
        {
            get { return this._actionUptitle; }
            set
            {
                this._actionUptitle = value;
                this.RaiseNotifyPropertyChanged("ActionUptitle");
            }
        }

        private string _actionSubtitle;
        public string ActionSubtitle
        {
            get { return this._actionSubtitle; }
            set
            {
                this._actionSubtitle = value;
                this.RaiseNotifyPropertyChanged("ActionSubtitle");
            }
        }

        private string _subtitle;
        public string Subtitle
        {
            get { return this._subtitle; }
            set
            {
                this._subtitle = value;
                this.RaiseNotifyPropertyChanged("Subtitle");
            }
        }

        /// <summary>
        /// Feeds ExpiringValueString, which has no backing field of its own.
        /// </summary>
        private int _expiringValue;
        public int ExpiringValue
        {
            get { return _expiringValue; }
            set
            {
                _expiringValue = value;
                RaiseNotifyPropertyChanged("ExpiringValue");
                // ExpiringValueString is computed from _expiringValue, so its change must be
                // announced here as well, or bound text would keep the old digits.
                RaiseNotifyPropertyChanged("ExpiringValueString");
            }
        }

        private ExpiringCounterTypes _expiringCounterType;
        public ExpiringCounterTypes ExpiringCounterType
        {
            get { return this._expiringCounterType; }
            set
            {
                this._expiringCounterType = value;
                this.RaiseNotifyPropertyChanged("ExpiringCounterType");
            }
        }

        /// <summary>
        /// Formats with at least two digits, padded with leading zeros: 7 gives "07", 42 gives
        /// "42", 123 gives "123" and -5 gives "-05". A fresh instance shows "00".
        /// </summary>
        public string ExpiringValueString { get { return _expiringValue.ToString("D2"); } }

        private string _expiringUnitInfo;
        public string ExpiringUnitInfo
        {
            get { return this._expiringUnitInfo; }
            set
            {
                this._expiringUnitInfo = value;
                this.RaiseNotifyPropertyChanged("ExpiringUnitInfo");
            }
        }
        
        private string _expiringTypeInfo;
        public string ExpiringTypeInfo
        {
            get { return this._expiringTypeInfo; }
            set
            {
                this._expiringTypeInfo = value;
                this.RaiseNotifyPropertyChanged("ExpiringTypeInfo");
            }
        }

        private string _sharingInfo;
        public string SharingInfo
        {
            get { return this._sharingInfo; }
            set
            {
                this._sharingInfo = value;
                this.RaiseNotifyPropertyChanged("SharingInfo");
            }
        }
        
        /// <summary>
        /// Both flags are stored and notified with no effect on other properties, and both start
        /// false.
        /// </summary>
        private bool _isOptionsButton;
        public bool IsOptionsButton
        {
            get { return this._isOptionsButton; }
            set
            {
                this._isOptionsButton = value;
                this.RaiseNotifyPropertyChanged("IsOptionsButton");
            }
        }

        private bool _isWebfontBadge;
        public bool IsWebfontBadge
        {
            get { return this._isWebfontBadge; }
            set
            {
                this._isWebfontBadge = value;
                this.RaiseNotifyPropertyChanged("IsWebfontBadge");
            }
        }

        /// <summary>
        /// A second command and parameter pair, fully independent of ActionCommand and
        /// ActionCommandParameter.
        /// </summary>
        private ICommand _optionsCommand;
        public ICommand OptionsCommand
        {
            get { return this._optionsCommand; }
            set
            {
                this._optionsCommand = value;
                this.RaiseNotifyPropertyChanged("OptionsCommand");
            }
        }

        private object _optionsCommandParameter;
        public object OptionsCommandParameter
        {
            get { return this._optionsCommandParameter; }
            set
            {
                this._optionsCommandParameter = value;
                this.RaiseNotifyPropertyChanged("OptionsCommandParameter");
            }
        }


        /// <summary>
        /// Leaves every field at its default: strings and commands null, flags false, and
        /// ExpiringValue 0.
        /// </summary>
        public FontAccessoryPanelActionViewModel()
        {
        }
    }
}
