/*
 * Adds a bindable IsActive flag and an ActiveBackground colour to a rounded button whose look is
 * defined in its XAML. The code-behind only registers these properties and loads that markup.
 */
using System.Windows;
using System.Windows.Media;

namespace Solrelio.UI.Components.Controls.Buttons
{
    /// <summary>
    /// RoundedButton is a rounded button with rounded corners.
    /// </summary>
    public partial class RoundedButton
    {
        /// <summary>
        /// Default for ActiveBackground: a mid grey with each channel set to 110.
        /// </summary>
        private static readonly Color DEFAULT_ACTIVE_BACKGROUND_COLOR = Color.FromRgb( 110, 110, 110 );

        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register( "IsActive", typeof(bool), typeof(RoundedButton), new PropertyMetadata( false ) );
        /// <summary>
        /// ActiveBackground is a Color, not a Brush, so XAML that paints with it has to wrap it in
        /// a brush.
        /// </summary>
        public static readonly DependencyProperty ActiveBackgroundProperty = DependencyProperty.Register( "ActiveBackground", typeof(Color), typeof(RoundedButton), new PropertyMetadata( DEFAULT_ACTIVE_BACKGROUND_COLOR ) );

        public bool IsActive
        {
            get => (bool) ( GetValue( IsActiveProperty ) ?? false );
            set => SetValue( IsActiveProperty, value );
        }

        public Color ActiveBackground
        {
            get => (Color) GetValue( ActiveBackgroundProperty );
            set => SetValue( ActiveBackgroundProperty, value );
        }

        public RoundedButton()
        {
            InitializeComponent();
        }
    }
}
