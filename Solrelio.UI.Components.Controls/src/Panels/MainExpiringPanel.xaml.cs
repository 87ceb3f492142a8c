/*
 * Holds state for a panel about something that is expiring; all of it sits in dependency
 * properties for the panel's markup to bind and display. This state covers two display flags, an
 * options command with its parameter, an expiring counter described by a type, an integer value
 * and two texts, and three detail texts. Every property is registered with
 * FrameworkPropertyMetadata that has a default but no option flags. The class holds no logic
 * beyond storing these values, and its constructor only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Solrelio.UI.Common.Components;

namespace Solrelio.UI.Components.Controls.Panels
{
    public partial class MainExpiringPanel
    {
        /// <summary>
        /// No options are passed, so no AffectsMeasure, AffectsRender or Inherits flag is set. A
        /// change does not by itself force a layout pass, but bindings on the property still
        /// update.
        /// </summary>
        public static readonly DependencyProperty IsOptionsButtonProperty
            = DependencyProperty.Register(nameof(IsOptionsButton), typeof(bool), typeof(MainExpiringPanel), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// The webfont badge flag defaults to false, the same as the options button flag.
        /// </summary>
        public static readonly DependencyProperty IsWebfontBadgeProperty
            = DependencyProperty.Register(nameof(IsWebfontBadge), typeof(bool), typeof(MainExpiringPanel), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// This class only stores OptionsCommand and its parameter and never calls Execute or
        /// CanExecute.
        /// </summary>
        public static readonly DependencyProperty OptionsCommandProperty =
            DependencyProperty.Register(nameof(OptionsCommand), typeof(ICommand), typeof(MainExpiringPanel), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty OptionsCommandParameterProperty =
            DependencyProperty.Register(nameof(OptionsCommandParameter), typeof(object), typeof(MainExpiringPanel), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The counter type starts as NoExpiring until a value is set or bound.
        /// </summary>
        public static readonly DependencyProperty ExpiringCounterTypeProperty
            = DependencyProperty.Register(nameof(ExpiringCounterType), typeof(ExpiringCounterTypes), typeof(MainExpiringPanel), new FrameworkPropertyMetadata(ExpiringCounterTypes.NoExpiring));

        /// <summary>
        /// The value is an int with a default of 0. It is not range-checked, so a negative number
        /// is stored exactly as given.
        /// </summary>
        public static readonly DependencyProperty ExpiringValueProperty
            = DependencyProperty.Register(nameof(ExpiringValue), typeof(int), typeof(MainExpiringPanel), new FrameworkPropertyMetadata(0));

        /// <summary>
        /// The unit and type texts are null by default and kept apart from ExpiringValue. This
        /// class never combines them with the number.
        /// </summary>
        public static readonly DependencyProperty ExpiringUnitInfoProperty
            = DependencyProperty.Register(nameof(ExpiringUnitInfo), typeof(string), typeof(MainExpiringPanel), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty ExpiringTypeInfoProperty
            = DependencyProperty.Register(nameof(ExpiringTypeInfo), typeof(string), typeof(MainExpiringPanel), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// DetailText, OtherDetailText and SharingDetailText are all null by default, and nothing
        /// here derives one from another.
        /// </summary>
        public static readonly DependencyProperty DetailTextProperty =
            DependencyProperty.Register(nameof(DetailText), typeof(string), typeof(MainExpiringPanel), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty OtherDetailTextProperty =
            DependencyProperty.Register(nameof(OtherDetailText), typeof(string), typeof(MainExpiringPanel), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty SharingDetailTextProperty =
            DependencyProperty.Register(nameof(SharingDetailText), typeof(string), typeof(MainExpiringPanel), new FrameworkPropertyMetadata(null));

        public bool IsOptionsButton
        {
            get { return (bool)(GetValue(IsOptionsButtonProperty) ?? false); }
            set { SetValue(IsOptionsButtonProperty, value); }
        }

        public bool IsWebfontBadge
        {
            get { return (bool)(GetValue(IsWebfontBadgeProperty) ?? false); }
            set { SetValue(IsWebfontBadgeProperty, value); }
        }

        public ICommand OptionsCommand
        {
            get { return (ICommand)GetValue(OptionsCommandProperty); }
            set { SetValue(OptionsCommandProperty, value); }
        }

        public object OptionsCommandParameter
        {
            get { return GetValue(OptionsCommandParameterProperty); }
            set { SetValue(OptionsCommandParameterProperty, value); }
        }

        public ExpiringCounterTypes ExpiringCounterType
        {
            // The fallback after ?? is the same NoExpiring value as the registered default.
            get { return (ExpiringCounterTypes)(GetValue(ExpiringCounterTypeProperty) ?? ExpiringCounterTypes.NoExpiring); }
            set { SetValue(ExpiringCounterTypeProperty, value); }
        }

        public int ExpiringValue
        {
            get { return (int)(GetValue(ExpiringValueProperty) ?? 0); }
            set { SetValue(ExpiringValueProperty, value); }
        }

        public string ExpiringUnitInfo
        {
            get { return (string)GetValue(ExpiringUnitInfoProperty); }
            set { SetValue(ExpiringUnitInfoProperty, value); }
        }

        public string ExpiringTypeInfo
        {
            get { return (string)GetValue(ExpiringTypeInfoProperty); }
            set { SetValue(ExpiringTypeInfoProperty, value); }
        }

        public string DetailText
        {
            get { return (string)GetValue(DetailTextProperty); }
            set { SetValue(DetailTextProperty, value); }
        }

        public string OtherDetailText
        {
            get { return (string)GetValue(OtherDetailTextProperty); }
            set { SetValue(OtherDetailTextProperty, value); }
        }

        public string SharingDetailText
        {
            get { return (string)GetValue(SharingDetailTextProperty); }
            set { SetValue(SharingDetailTextProperty, value); }
        }

        public MainExpiringPanel()
        {
            // The constructor only loads the markup, and no further code-behind work follows.
            InitializeComponent();
        }
    }
}
