using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;

namespace Solrelio.UI.Components.Controls
{
    /// <summary> A popover. </summary>
    /// <seealso cref="System.Windows.Controls.Primitives.Popup"/>
    /// <seealso cref="System.Windows.Markup.IComponentConnector"/>
    [ContentProperty("Content")]
    public partial class Popover : Popup
    {
        /// <summary> Width of the popup arrow. </summary>
        private const float POPUP_ARROW_WIDTH = 20.0f;

        /// <summary> Height of the popup arrow. </summary>
        private const float POPUP_ARROW_HEIGHT = 14.0f;

        /// <summary> The popup offset. </summary>
        private const float POPUP_OFFSET = 15.0f;

        /// <summary> The popup margin. </summary>
        private const float POPUP_MARGIN = 13.0f;

        /// <summary> The Content dependency property. </summary>
        public static readonly DependencyProperty ContentProperty
            = DependencyProperty.Register("Content", typeof(object), typeof(Popover), new FrameworkPropertyMetadata());

        /// <summary> The popup background dependency property. </summary>
        private static readonly DependencyProperty PopupBackgroundProperty
            = DependencyProperty.Register("PopupBackground", typeof(Brush), typeof(Popover), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0xEE, 0xEE, 0xEE))));

        /// <summary> The popup placement dependency property. </summary>
        private static readonly DependencyProperty PopupPlacementProperty
            = DependencyProperty.Register("PopupPlacement", typeof(PopupPlacements), typeof(Popover), new FrameworkPropertyMetadata(PopupPlacements.Any));

        /// <summary> Gets or sets the content. </summary>
        /// <value> The content. </value>
        public object Content
        {
            get => GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        /// <summary> Gets or sets the popup background. </summary>
        /// <value> The popup background. </value>
        public Brush PopupBackground
        {
            get => (Brush)(GetValue(PopupBackgroundProperty) ?? new SolidColorBrush(Color.FromRgb(0xEE, 0xEE, 0xEE)));
            set => SetValue(PopupBackgroundProperty, value);
        }

        /// <summary> Gets or sets the popup placement. </summary>
        /// <value> The popup placement. </value>
        public PopupPlacements PopupPlacement
        {
            get => (PopupPlacements)(GetValue(PopupPlacementProperty) ?? PopupPlacements.Any);
            set => SetValue(PopupPlacementProperty, value);
        }

        /// <summary> Initializes a new instance of the Popover class. </summary>
        public Popover()
        {
            // Load XAML-defined resources
            InitializeComponent();

            // Setup custom placement callback
            this.Placement = PlacementMode.Custom;
            // WPF consults this callback only while Placement is Custom, which is why both are set
            // here.
            this.CustomPopupPlacementCallback += this.Popup_CustomPopupPlacementCallback;

            // Nudge the offset so the popup repositions when its child is resized
            if (Child is FrameworkElement fChild)
                fChild.SizeChanged += (sender, args) =>
                    {
                        // The two steps cancel out and leave the offset unchanged. The hook is
                        // attached only if Child is already set once InitializeComponent has run;
                        // a child assigned later gets no resize handling.
                        this.PART_PopupEx.HorizontalOffset += 0.001;
                        this.PART_PopupEx.HorizontalOffset -= 0.001;
                        UpdatePopupLayout();
                    };
        }

        /// <summary> Opens at element. </summary>
        /// <param name="targetElement"> Target for the element. </param>
        public void OpenAtElement(FrameworkElement targetElement)
        {
            // An open popover is closed before moving to a new target, so opening again reruns
            // placement for that target. If the target is the same, it simply stays open.
            if (IsOpen && !(Equals(targetElement, PlacementTarget)))
                Close();

            // A null target throws, but only after an open popover on another target has already
            // been closed.
            PlacementTarget = targetElement ?? throw new ArgumentNullException(nameof(targetElement));
            IsOpen = true;
        }

        /// <summary> Closes this object. </summary>
        public void Close()
        {
            if (IsOpen)
                IsOpen = false;
        }

        /// <summary> Handles the custom placement callback for the popup. </summary>
        /// <param name="popupSize"> Size of the popup. </param>
        /// <param name="targetSize"> Size of the target. </param>
        /// <param name="offset"> The offset. </param>
        /// <returns> The allocated custom popup placement. </returns>
        private CustomPopupPlacement[] Popup_CustomPopupPlacementCallback(Size popupSize, Size targetSize, Point offset)
        {
            // WPF tries these placements in array order and uses the first that fits on screen.
            // The order of the checks below, Bottom, Top, Right, Left, is therefore the order of
            // preference.
            var placements = new List<CustomPopupPlacement>();

            // Points are relative to the target's top-left corner. OFFSET minus MARGIN is 2. For a
            // 100x30 target and a 200x80 popup this gives (-50, 32): centred, 2 units below the
            // target.
            if ((PopupPlacement & PopupPlacements.Bottom) == PopupPlacements.Bottom)
                placements.Add(new CustomPopupPlacement(new Point((targetSize.Width / 2.0f) - (popupSize.Width / 2.0f), targetSize.Height + POPUP_OFFSET - POPUP_MARGIN), PopupPrimaryAxis.Vertical));
            // With the same sizes this gives (-50, -82), which puts the popup's bottom edge 2
            // units above the target.
            if ((PopupPlacement & PopupPlacements.Top) == PopupPlacements.Top)
                placements.Add(new CustomPopupPlacement(new Point((targetSize.Width / 2.0f) - (popupSize.Width / 2.0f), -popupSize.Height - POPUP_OFFSET + POPUP_MARGIN), PopupPrimaryAxis.Vertical));
            if ((PopupPlacement & PopupPlacements.Right) == PopupPlacements.Right)
                placements.Add(new CustomPopupPlacement(new Point(targetSize.Width + POPUP_OFFSET - POPUP_MARGIN, (targetSize.Height / 2.0f) - (popupSize.Height / 2.0f)), PopupPrimaryAxis.Vertical));
            if ((PopupPlacement & PopupPlacements.Left) == PopupPlacements.Left)
                placements.Add(new CustomPopupPlacement(new Point(-popupSize.Width - POPUP_OFFSET + POPUP_MARGIN, (targetSize.Height / 2.0f) - (popupSize.Height / 2.0f)), PopupPrimaryAxis.Vertical));

            return placements.ToArray();
        }

        /// <summary> Executes the opened action. </summary>
        /// <param name="e"> Event information to send to registered event handlers. </param>
        protected override void OnOpened(EventArgs e)
        {
            // Update the layout manually
            UpdatePopupLayout();

            // Call the base class handler
            base.OnOpened(e);
        }

        /// <summary> Updates the popup layout. </summary>
        /// <exception cref="ArgumentException"> Thrown when one or more arguments have unsupported or illegal values. </exception>
        /// <exception cref="InvalidOperationException"> Thrown when the requested operation is invalid. </exception>
        private void UpdatePopupLayout()
        {
            // Check that the PlacementTarget was specified.
            if (!(PlacementTarget is FrameworkElement popupTarget))
                throw new ArgumentException("Placement target must be specified.");

            // Compute the middle point of the PlacementTarget
            var targetParentPointInTarget = Child.TranslatePoint(new Point(0.0f, 0.0f), popupTarget);
            // The popup's top-left corner in target coordinates, combined with both sizes, gives
            // how far the popup's centre lies from the target's centre. A value of 0 means centred
            // on that axis.
            var targetSize = new Size(popupTarget.ActualWidth, popupTarget.ActualHeight);

            // Check that the Child of the Popup is specified
            if (!(Child is FrameworkElement popupChild))
                throw new InvalidOperationException("Popup must have a Child FrameworkElement.");

            // Compute pupup size
            var popupSize = new Size(popupChild.ActualWidth, popupChild.ActualHeight);

            // Figure out center offsets before going any further.
            var centerOffsetX = targetParentPointInTarget.X + (popupSize.Width / 2.0f) - (targetSize.Width / 2.0f);
            // Example: a popup placed at Y 32 below a 30-high target, with height 80, gives 32 +
            // 40 - 15 = 57. That is positive, so the popup is below the target.
            var centerOffsetY = targetParentPointInTarget.Y + (popupSize.Height / 2.0f) - (targetSize.Height / 2.0f);
            Console.WriteLine($"{centerOffsetY} = {targetParentPointInTarget.Y} + ({popupSize.Height} / 2.0f) - ({targetSize.Height} / 2.0f)");

            // Now do collision checks on both axis and reposition the popup positions and arrow.
            // A side is taken only when the popup overlaps the target's height, so a popup below or
            // above that the screen edge shifted sideways keeps its arrow on top or bottom.
            var isBeside = Math.Abs(centerOffsetY) < (popupSize.Height + targetSize.Height) / 2.0f;
            // Negative X means the popup's centre lies left of the target's. In that case the
            // arrow sits at the popup's right edge, facing the target, and is moved vertically by
            // -centerOffsetY so it stays level with the target's centre.
            if (isBeside && centerOffsetX < 0 && (PopupPlacement & PopupPlacements.Left) == PopupPlacements.Left)
            {
                // Set the arrow to the left
                PART_PopupArrow.SetValue(Canvas.TopProperty, -centerOffsetY + (popupSize.Height / 2.0f) - (POPUP_ARROW_WIDTH / 2.0f) + 3.0f);
                PART_PopupArrow.SetValue(Canvas.LeftProperty, popupSize.Width - POPUP_ARROW_HEIGHT - 3.0f);
                // The rotation centre (10, 7) is the middle of a 20x14 arrow, so the arrow turns
                // in place.
                PART_PopupArrow.RenderTransform = new RotateTransform(90, 10, 7);
            }
            else if (isBeside && centerOffsetX > 0 && (PopupPlacement & PopupPlacements.Right) == PopupPlacements.Right)
            {
                // Set the arrow to the right
                PART_PopupArrow.SetValue(Canvas.TopProperty, -centerOffsetY + (popupSize.Height / 2.0f) - (POPUP_ARROW_WIDTH / 2.0f) + 3.0f);
                PART_PopupArrow.SetValue(Canvas.LeftProperty, -3.0);
                PART_PopupArrow.RenderTransform = new RotateTransform(-90, 10, 7);
            }
            else if (centerOffsetY < 0 && (PopupPlacement & PopupPlacements.Top) == PopupPlacements.Top)
            {
                // Set the arrow to the bottom
                PART_PopupArrow.SetValue(Canvas.TopProperty, popupSize.Height - POPUP_ARROW_HEIGHT);
                // Subtracting centerOffsetX keeps the arrow aimed at the target when the screen
                // edge has shifted the popup sideways. Width 200 with an offset of 30 gives 60
                // instead of 90.
                PART_PopupArrow.SetValue(Canvas.LeftProperty, -centerOffsetX + (popupSize.Width / 2.0f) - (POPUP_ARROW_WIDTH / 2.0f));
                PART_PopupArrow.RenderTransform = new RotateTransform(180, 10, 7);
            }
            else
            {
                // Set the arrow to the top
                PART_PopupArrow.SetValue(Canvas.TopProperty, 0.0);
                PART_PopupArrow.SetValue(Canvas.LeftProperty, -centerOffsetX + (popupSize.Width / 2.0f) - (POPUP_ARROW_WIDTH / 2.0f));
                PART_PopupArrow.RenderTransform = null;
            }
        }
    }
}
