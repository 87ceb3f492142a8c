/*
 * Hosts a button whose click toggles a popup, places the popup beside the button on the sides
 * allowed by the PopupPlacement flags, and points an arrow from the popup back at the button.
 * Button_OnClick sets up custom placement and opens the popup. WPF then asks
 * Popup_CustomPopupPlacementCallback for candidate positions and picks one. Once the popup is
 * open, PART_Popup_Opened works out where it landed relative to the button and decides which edge
 * gets the arrow and how the arrow is turned. Every close, whether from a second click or
 * otherwise, runs ClosedCommand through PART_Popup_Closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace Solrelio.UI.Components.Controls.Buttons
{
    /// <summary>
    /// PopupButton is a Button wrapper that provides a popup window when the Button is clicked.
    /// </summary>
    [ContentProperty( "ButtonContent" )]
    public partial class PopupButton
    {
        /// <summary>
        /// Size of the arrow shape before it is rotated. Every rotation below turns it about its
        /// centre, (POPUP_ARROW_WIDTH / 2, POPUP_ARROW_HEIGHT / 2), so these sizes also decide
        /// where it ends up on each edge.
        /// </summary>
        private const float POPUP_ARROW_WIDTH = 20f;
        private const float POPUP_ARROW_HEIGHT = 14f;
        /// <summary>
        /// POPUP_OFFSET minus POPUP_MARGIN is 2, so top and left placements leave the same 2-unit
        /// gap from the button as the +2 used for bottom and right placements.
        /// </summary>
        private const float POPUP_OFFSET = 15f;
        private const float POPUP_MARGIN = 13f;

        /// <summary>
        /// The metadata defaults here match the fallbacks used in the property getters below.
        /// </summary>
        private static readonly DependencyProperty PopupBackgroundProperty = DependencyProperty.Register( "PopupBackground", typeof(Brush), typeof(PopupButton), new FrameworkPropertyMetadata( new SolidColorBrush( Color.FromRgb( 0xEE, 0xEE, 0xEE ) ) ) );
        private static readonly DependencyProperty PopupWidthProperty = DependencyProperty.Register( "PopupWidth", typeof(int), typeof(PopupButton), new FrameworkPropertyMetadata( 300 ) );
        private static readonly DependencyProperty PopupHeightProperty = DependencyProperty.Register( "PopupHeight", typeof(int), typeof(PopupButton), new FrameworkPropertyMetadata( 100 ) );
        private static readonly DependencyProperty PopupContentProperty = DependencyProperty.Register( "PopupContent", typeof(object), typeof(PopupButton), new FrameworkPropertyMetadata( null ) );
        private static readonly DependencyProperty PopupPlacementProperty = DependencyProperty.Register( "PopupPlacement", typeof(PopupPlacements), typeof(PopupButton), new FrameworkPropertyMetadata( PopupPlacements.Any ) );
        private static readonly DependencyProperty ButtonContentProperty = DependencyProperty.Register( "ButtonContent", typeof(object), typeof(PopupButton), new FrameworkPropertyMetadata( null ) );
        private static readonly DependencyProperty ButtonStyleProperty = DependencyProperty.Register( "ButtonStyle", typeof(Style), typeof(PopupButton), new FrameworkPropertyMetadata( null ) );
        private static readonly DependencyProperty ClosedCommandProperty = DependencyProperty.Register( "ClosedCommand", typeof(ICommand), typeof(PopupButton), new FrameworkPropertyMetadata( null ) );

        public object PopupContent
        {
            get => GetValue( PopupContentProperty );
            set => SetValue( PopupContentProperty, value );
        }

        public Brush PopupBackground
        {
            get => GetValue( PopupBackgroundProperty ) as Brush ?? new SolidColorBrush( Color.FromRgb( 0xEE, 0xEE, 0xEE ) );
            set => SetValue( PopupBackgroundProperty, value );
        }

        public int PopupWidth
        {
            get => (int) ( GetValue( PopupWidthProperty ) ?? 300 );
            set => SetValue( PopupWidthProperty, value );
        }

        public int PopupHeight
        {
            get => (int) ( GetValue( PopupHeightProperty ) ?? 100 );
            set => SetValue( PopupHeightProperty, value );
        }

        public PopupPlacements PopupPlacement
        {
            get => (PopupPlacements) ( GetValue( PopupPlacementProperty ) ?? PopupPlacements.Any );
            set => SetValue( PopupPlacementProperty, value );
        }

        public object ButtonContent
        {
            get => GetValue( ButtonContentProperty );
            set => SetValue( ButtonContentProperty, value );
        }

        public Style ButtonStyle
        {
            get => (Style) GetValue( ButtonStyleProperty );
            set => SetValue( ButtonStyleProperty, value );
        }

        public ICommand ClosedCommand
        {
            get => (ICommand) GetValue( ClosedCommandProperty );
            set => SetValue( ClosedCommandProperty, value );
        }

        public PopupButton()
        {
            // InitializeComponent assigns the PART_ fields from the XAML, so the popup events can
            // only be hooked after it runs.
            InitializeComponent();

            PART_Popup.Opened += PART_Popup_Opened;
            PART_Popup.Closed += PART_Popup_Closed;
        }

        private void PART_Popup_Opened( object sender, EventArgs e )
        {
            var rootElement = VisualTreeHelper.GetParent( PART_Popup ) as UIElement;
            // popupPosition is the top-left corner of the popup's content, in rootElement
            // coordinates.
            var popupPosition = PART_Popup.Child.TranslatePoint( new Point( 0, 0 ), rootElement );
            var targetSize = new Size( PART_Button.ActualWidth, PART_Button.ActualHeight );
            // This uses the configured PopupWidth and PopupHeight, not the measured size, so the
            // arrow math assumes the popup is drawn at exactly that size.
            var popupSize = new Size( PopupWidth, PopupHeight );
            // x and y measure the popup centre from a point half the button's size in from
            // rootElement's origin. Example: an 80x30 button with a 300x100 popup placed below at
            // (-110, 32) gives x = -110 + 150 - 40 = 0 and y = 32 + 50 - 15 = 67.
            double x = popupPosition.X + ( popupSize.Width / 2 ) - ( targetSize.Width / 2 );
            double y = popupPosition.Y + ( popupSize.Height / 2 ) - ( targetSize.Height / 2 );

            // Horizontal sides are tested before vertical ones, and a side is only chosen if its
            // flag is set in PopupPlacement and the popup overlaps the button's height, so a popup
            // below or above that the screen edge shifted sideways keeps its arrow on top or bottom.
            var isBeside = Math.Abs( y ) < ( popupSize.Height + targetSize.Height ) / 2;

            // Popup to the left of the button: the arrow goes on the popup's right edge at Left =
            // 300 - 14 - 3 = 283 for a 300-wide popup, turned 90 degrees to point at the button.
            // Its Top uses -y so it stays level with the button's middle.
            if ( isBeside && x < 0 && ( PopupPlacement & PopupPlacements.Left ) == PopupPlacements.Left )
            {
                PART_PopupArrow.SetValue( Canvas.TopProperty, -y + ( popupSize.Height / 2 ) - ( POPUP_ARROW_WIDTH / 2 ) + 3.0 );
                PART_PopupArrow.SetValue( Canvas.LeftProperty, popupSize.Width - POPUP_ARROW_HEIGHT - 3.0 );
                PART_PopupArrow.RenderTransform = new RotateTransform( 90, POPUP_ARROW_WIDTH / 2, POPUP_ARROW_HEIGHT / 2 );
            }

            else if ( isBeside && x > 0 && ( PopupPlacement & PopupPlacements.Right ) == PopupPlacements.Right )
            {
                // Popup to the right of the button, for example placed at (82, -35) beside the
                // 80x30 button: x = 192 and y = 0, so the arrow sits on the left edge, turned -90
                // degrees, with Top = 0 + 50 - 10 + 3 = 43.
                PART_PopupArrow.SetValue( Canvas.TopProperty, -y + ( popupSize.Height / 2 ) - ( POPUP_ARROW_WIDTH / 2 ) + 3.0 );
                PART_PopupArrow.SetValue( Canvas.LeftProperty, -3.0 );
                PART_PopupArrow.RenderTransform = new RotateTransform( -90, POPUP_ARROW_WIDTH / 2, POPUP_ARROW_HEIGHT / 2 );
            }

            else if ( y < 0 && ( PopupPlacement & PopupPlacements.Top ) == PopupPlacements.Top )
            {
                // Popup above the button: the arrow sits on the bottom edge at Top = height - 14
                // and is flipped 180 degrees. Left subtracts x, so a popup shifted sideways by the
                // screen edge still has its arrow over the button.
                PART_PopupArrow.SetValue( Canvas.TopProperty, popupSize.Height - POPUP_ARROW_HEIGHT );
                PART_PopupArrow.SetValue( Canvas.LeftProperty, -x + ( popupSize.Width / 2 ) - ( POPUP_ARROW_WIDTH / 2 ) );
                PART_PopupArrow.RenderTransform = new RotateTransform( 180, POPUP_ARROW_WIDTH / 2, POPUP_ARROW_HEIGHT / 2 );
            }

            else
            {
                // Popup below the button, and any case where no flagged side matched: the arrow
                // sits unrotated on the top edge. In the 300x100 example, y = 67 exceeds the
                // isBeside limit of (100 + 30) / 2 = 65 by exactly the 2-unit gap, so the case
                // lands here with Left = 150 - 10 = 140.
                PART_PopupArrow.SetValue( Canvas.TopProperty, 0.0 );
                PART_PopupArrow.SetValue( Canvas.LeftProperty, -x + ( popupSize.Width / 2 ) - ( POPUP_ARROW_WIDTH / 2 ) );
                // The same arrow element is reused on every opening, so any rotation left over
                // from an earlier placement has to be cleared.
                PART_PopupArrow.RenderTransform = null;
            }
        }

        private void PART_Popup_Closed( object sender, EventArgs e )
        {
            // ClosedCommand runs with a null parameter, and only when it is set and
            // CanExecute(null) returns true.
            if ( ClosedCommand?.CanExecute( null ) == true )
            {
                ClosedCommand?.Execute( null );
            }
        }

        private void Button_OnClick( object sender, RoutedEventArgs e )
        {
            // A click while the popup is open only closes it, which makes the button a toggle.
            if ( PART_Popup.IsOpen )
            {
                PART_Popup.IsOpen = false;
                return;
            }

            // All placement settings are applied before IsOpen is set, because the popup positions
            // itself at the moment it opens.
            PART_Popup.CustomPopupPlacementCallback = Popup_CustomPopupPlacementCallback;
            // The clicked button becomes the placement target, so targetSize in the callback is
            // that button's size.
            PART_Popup.PlacementTarget = sender as UIElement;
            PART_Popup.Placement = PlacementMode.Custom;
            PART_Popup.IsOpen = true;
        }

        private CustomPopupPlacement[] Popup_CustomPopupPlacementCallback( Size popupSize, Size targetSize, Point offset )
        {
            // Candidates are added in the order bottom, top, right, left, and WPF tries them in
            // that order. Each one is centred on the button along the other axis. For an 80x30
            // button and a 300x100 popup, the bottom candidate is (40 - 150, 30 + 2) = (-110, 32).
            var placements = new List<CustomPopupPlacement>();

            if ( ( PopupPlacement & PopupPlacements.Bottom ) == PopupPlacements.Bottom )
            {
                placements.Add( new CustomPopupPlacement( new Point( ( targetSize.Width / 2 ) - ( popupSize.Width / 2 ), targetSize.Height + 2 ), PopupPrimaryAxis.Vertical ) );
            }

            if ( ( PopupPlacement & PopupPlacements.Top ) == PopupPlacements.Top )
            {
                placements.Add( new CustomPopupPlacement( new Point( ( targetSize.Width / 2 ) - ( popupSize.Width / 2 ), -popupSize.Height - POPUP_OFFSET + POPUP_MARGIN ), PopupPrimaryAxis.Vertical ) );
            }

            if ( ( PopupPlacement & PopupPlacements.Right ) == PopupPlacements.Right )
            {
                placements.Add( new CustomPopupPlacement( new Point( targetSize.Width + 2, ( targetSize.Height / 2 ) - ( popupSize.Height / 2 ) ), PopupPrimaryAxis.Vertical ) );
            }

            if ( ( PopupPlacement & PopupPlacements.Left ) == PopupPlacements.Left )
            {
                placements.Add( new CustomPopupPlacement( new Point( -popupSize.Width - POPUP_OFFSET + POPUP_MARGIN, ( targetSize.Height / 2 ) - ( popupSize.Height / 2 ) ), PopupPrimaryAxis.Vertical ) );
            }

            // If PopupPlacement has none of the four flags set, the array is empty.
            return placements.ToArray();
        }
    }
}
