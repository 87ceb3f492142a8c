/*
 * Provides a WPF user control whose public surface is a set of dependency properties: an accessory
 * element, the main content, a style choice for the accessory, and a command with its parameter,
 * so each can be set or bound from markup. The ContentProperty attribute sends XAML child content
 * into ButtonContent rather than into the UserControl's own Content. The companion converter turns
 * an AccessoryViewButtonStyle value into one of three Style objects assigned to it, so a binding
 * on AccessoryViewStyle can switch the look.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Wpf;
using Solrelio.UI.Common.Components;
using Solrelio.UI.Common.Support;

namespace Solrelio.UI.Components.Controls.Buttons
{
    /// <summary>
    /// Interaktionslogik für AccessoryViewButton.xaml
    /// </summary>
    [System.Windows.Markup.ContentProperty("ButtonContent")]
    public partial class AccessoryViewButton : UserControl
    {
        #region Fields

        #region AccessoryView

        /// <summary>
        /// Registered without metadata, so it defaults to null until an element is assigned.
        /// </summary>
        public static readonly DependencyProperty AccessoryViewProperty
            = DependencyProperty.Register(nameof(AccessoryView), typeof(UIElement),
                typeof(AccessoryViewButton));

        public UIElement AccessoryView
        {
            get => (UIElement)GetValue(AccessoryViewProperty);
            set => SetValue(AccessoryViewProperty, value);
        }
        #endregion

        #region ButtonContent

        /// <summary>
        /// Target of the ContentProperty attribute: elements written between the control's tags in
        /// XAML are stored here.
        /// </summary>
        public static readonly DependencyProperty ButtonContentProperty
            = DependencyProperty.Register(nameof(ButtonContent), typeof(UIElement),
                typeof(AccessoryViewButton));

        public UIElement ButtonContent
        {
            get => (UIElement)GetValue(ButtonContentProperty);
            set => SetValue(ButtonContentProperty, value);
        }
        #endregion

        #region AccessoryViewStyle

        /// <summary>
        /// Defaults to HidingAccessoryView; the getter falls back to the same value.
        /// </summary>
        public static readonly DependencyProperty AccessoryViewStyleProperty
            = DependencyProperty.Register(nameof(AccessoryViewStyle), typeof(AccessoryViewButtonStyle),
                typeof(AccessoryViewButton),
                new PropertyMetadata(AccessoryViewButtonStyle.HidingAccessoryView));

        public AccessoryViewButtonStyle AccessoryViewStyle
        {
            get => (AccessoryViewButtonStyle?)GetValue(AccessoryViewStyleProperty) ?? AccessoryViewButtonStyle.HidingAccessoryView;
            set => SetValue(AccessoryViewStyleProperty, value);
        }
        #endregion

        #region Command

        /// <summary>
        /// Command and CommandParameter default to null, and this class only holds them as bindable
        /// values.
        /// </summary>
        public static readonly DependencyProperty CommandProperty
            = DependencyProperty.Register(nameof(Command), typeof(ICommand),
                typeof(AccessoryViewButton),
                new FrameworkPropertyMetadata(null));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
        #endregion

        #region CommandParameter

        public static readonly DependencyProperty CommandParameterProperty
            = DependencyProperty.Register(nameof(CommandParameter), typeof(object),
                typeof(AccessoryViewButton),
                new FrameworkPropertyMetadata(null));

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }
        #endregion
        #endregion
        #region Constructors

        public AccessoryViewButton()
        {
            // InitializeComponent loads the associated XAML and must run before any named element
            // of that markup is used.
            InitializeComponent();
        }

        #endregion
    }

    /// <summary>
    /// Switches a button's visibility state.
    /// </summary>
    public class AccessoryViewButtonStyleToStyleConverter : IValueConverter
    {
        #region Fields

        /// <summary>
        /// Convert returns each style for its matching enum member, so any style left unset yields
        /// null for that case.
        /// </summary>
        public Style HidingStyle { get; set; }

        public Style HiddenStyle { get; set; }

        public Style VisibleStyle { get; set; }

        #endregion
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value returns null. A non-null value is unboxed straight to the enum, so a
            // boxed value of an unrelated type throws InvalidCastException, and a number outside
            // the three named members falls through the switch to the final null.
            if (value != null)
            {
                switch ((AccessoryViewButtonStyle)value)
                {
                    case AccessoryViewButtonStyle.HidingAccessoryView:
                        return HidingStyle;
                    case AccessoryViewButtonStyle.HiddenAccessoryView:
                        return HiddenStyle;
                    case AccessoryViewButtonStyle.VisibleAccessoryView:
                        return VisibleStyle;
                }
            }

            return null;
        }

        /// <summary>
        /// Conversion back is not supported, so bindings using this converter must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
