/*
 * Provides a menu button whose caption, padding, badge, icon, active and loading flags, and
 * command are all dependency properties for its markup to bind or style. BadgeColor and BadgeBrush
 * are linked only one way, through BadgeColor's change callback: a new color replaces the brush,
 * while a brush set directly leaves the color as it was. Whichever of the two is written last
 * decides the badge brush. The constructor gives the button a white foreground before it loads its
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Solrelio.UI.Components.Controls.MainMenu
{
    public partial class MenuButton
    {
        public static readonly DependencyProperty CaptionProperty
            = DependencyProperty.Register(nameof(Caption), typeof(string), typeof(MenuButton), new PropertyMetadata("Caption"));

        /// <summary>
        /// The default is a zero Thickness on all four sides.
        /// </summary>
        public static readonly DependencyProperty InnerPaddingProperty =
            DependencyProperty.Register(nameof(InnerPadding), typeof(Thickness), typeof(MenuButton), new PropertyMetadata(new Thickness(0.0)));

        /// <summary>
        /// BadgeColor and BadgeBrush are separate properties; every change of BadgeColor, by the
        /// CLR setter, markup, a binding or a style, rebuilds BadgeBrush from the new color.
        /// </summary>
        public static readonly DependencyProperty BadgeColorProperty =
            DependencyProperty.Register(nameof(BadgeColor), typeof(Color), typeof(MenuButton), new PropertyMetadata(Colors.DarkGray,
                (d, e) => ((MenuButton)d).BadgeBrush = new SolidColorBrush((Color)e.NewValue)));

        /// <summary>
        /// The default brush matches BadgeColor's default of DarkGray, so the two agree before any
        /// change. Change callbacks fire only when a value actually changes, so setting BadgeColor
        /// to DarkGray while it is still the default does not rebuild the brush. A default value in
        /// metadata is a single instance shared by every MenuButton.
        /// </summary>
        public static readonly DependencyProperty BadgeBrushProperty =
            DependencyProperty.Register(nameof(BadgeBrush), typeof(Brush), typeof(MenuButton),
                new PropertyMetadata(new SolidColorBrush(Colors.DarkGray)));

        /// <summary>
        /// The badge is Hidden by default. Unlike Collapsed, Hidden still keeps the badge's layout
        /// space.
        /// </summary>
        public static readonly DependencyProperty BadgeVisibilityProperty =
            DependencyProperty.Register(nameof(BadgeVisibility), typeof(Visibility), typeof(MenuButton),
                new PropertyMetadata(Visibility.Hidden));

        /// <summary>
        /// The badge value is text with a default of "0", and no numeric check is made on it here.
        /// </summary>
        public static readonly DependencyProperty BadgeValueProperty =
            DependencyProperty.Register(nameof(BadgeValue), typeof(string), typeof(MenuButton), new PropertyMetadata("0"));

        public static readonly DependencyProperty IconGlyphProperty =
            DependencyProperty.Register(nameof(IconGlyph), typeof(string), typeof(MenuButton), new PropertyMetadata(null));

        /// <summary>
        /// IsActive and IsLoading both default to false, and this class only stores them.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(MenuButton), new PropertyMetadata(false));

        public static readonly DependencyProperty IsLoadingProperty =
            DependencyProperty.Register(nameof(IsLoading), typeof(bool), typeof(MenuButton), new PropertyMetadata(false));

        /// <summary>
        /// This class only stores Command and CommandParameter and never invokes the command
        /// itself.
        /// </summary>
        public static readonly DependencyProperty CommandProperty
            = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(MenuButton), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty
            = DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(MenuButton), new PropertyMetadata(null));

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public Thickness InnerPadding
        {
            get { return (Thickness)GetValue(InnerPaddingProperty); }
            set { SetValue(InnerPaddingProperty, value); }
        }

        public Color BadgeColor
        {
            get { return (Color)(GetValue(BadgeColorProperty) ?? Colors.DarkGray); }
            // BadgeBrush is rebuilt by BadgeColorProperty's change callback.
            set { SetValue(BadgeColorProperty, value); }
        }

        public Brush BadgeBrush
        {
            // If BadgeBrush is set to null, this getter returns a new DarkGray brush on every
            // call. Bindings read the stored value through the dependency property, so they still
            // see null.
            get { return (Brush)GetValue(BadgeBrushProperty) ?? new SolidColorBrush(Colors.DarkGray); }
            set { SetValue(BadgeBrushProperty, value); }
        }

        public Visibility BadgeVisibility
        {
            get { return (Visibility)(GetValue(BadgeVisibilityProperty) ?? Visibility.Hidden); }
            set { SetValue(BadgeVisibilityProperty, value); }
        }

        public string BadgeValue
        {
            get { return (string)GetValue(BadgeValueProperty); }
            set { SetValue(BadgeValueProperty, value); }
        }

        public string IconGlyph
        {
            get { return (string)GetValue(IconGlyphProperty); }
            set { SetValue(IconGlyphProperty, value); }
        }

        public bool IsActive
        {
            get { return (bool)(GetValue(IsActiveProperty) ?? false); }
            set { SetValue(IsActiveProperty, value); }
        }

        public bool IsLoading
        {
            get { return (bool)(GetValue(IsLoadingProperty) ?? false); }
            set { SetValue(IsLoadingProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public MenuButton()
        {
            // This is a local value, so it takes precedence over any style setter for Foreground.
            // It is set before InitializeComponent, so a Foreground set in the markup or by the
            // caller afterwards replaces it.
            Foreground = new SolidColorBrush(Colors.White);
            InitializeComponent();
        }
    }
}
