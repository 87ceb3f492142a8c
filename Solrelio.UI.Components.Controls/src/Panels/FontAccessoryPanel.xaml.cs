/*
 * Backs a XAML panel with three dependency properties: a display mode and two optional action view
 * models, each settable or bindable from markup. The mode value is what
 * FontAccessoryPanelStyleConverter turns into one of its four styles. The constructor only loads
 * the markup, so every property starts at its registered default.
 */
using System.Windows;
using System.Windows.Controls;
using Solrelio.UI.Common.Components;

namespace Solrelio.UI.Components.Controls.Panels
{
    public partial class FontAccessoryPanel
    {
        /// <summary>
        /// Mode defaults to FontAccessoryPanelMode.None, which FontAccessoryPanelStyleConverter
        /// maps to no style at all.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(nameof(Mode), typeof(FontAccessoryPanelMode), typeof(FontAccessoryPanel), new FrameworkPropertyMetadata(FontAccessoryPanelMode.None));
        /// <summary>
        /// MainAction and SideAction both default to null, so a panel may carry either action, both
        /// or neither.
        /// </summary>
        public static readonly DependencyProperty MainActionProperty = DependencyProperty.Register(nameof(MainAction), typeof(FontAccessoryPanelActionViewModel), typeof(FontAccessoryPanel), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty SideActionProperty = DependencyProperty.Register(nameof(SideAction), typeof(FontAccessoryPanelActionViewModel), typeof(FontAccessoryPanel), new FrameworkPropertyMetadata(null));

        public FontAccessoryPanelMode Mode
        {
            // The null fallback returns the same None value the property is registered with, so
            // the cast to the enum never meets null.
            get { return (FontAccessoryPanelMode)(GetValue(ModeProperty) ?? FontAccessoryPanelMode.None); }
            set { SetValue(ModeProperty, value); }
        }

        public FontAccessoryPanelActionViewModel MainAction
        {
            // A plain cast, so an unset action comes back as null and code reading MainAction or
            // SideAction must handle that case.
            get { return (FontAccessoryPanelActionViewModel)(GetValue(MainActionProperty)); }
            set { SetValue(MainActionProperty, value); }
        }

        public FontAccessoryPanelActionViewModel SideAction
        {
            get { return (FontAccessoryPanelActionViewModel)(GetValue(SideActionProperty)); }
            set { SetValue(SideActionProperty, value); }
        }

        public FontAccessoryPanel()
        {
            InitializeComponent();
        }
    }
}
