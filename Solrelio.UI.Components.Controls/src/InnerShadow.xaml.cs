using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Solrelio.UI.Components.Controls
{
    /// <summary> An inner shadow. </summary>
    /// <seealso cref="System.Windows.Controls.ContentControl"/>
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged"/>
    public class InnerShadow : ContentControl, INotifyPropertyChanged
    {
        /// <summary>
        /// One dictionary is loaded for the type, and every instance gets that same object as its
        /// Resources, so a change made through one control shows in all of them.
        /// </summary>
        private static readonly ResourceDictionary StaticResources = new ResourceDictionary
            {
                Source = new System.Uri("/Solrelio.UI.Components;component/Controls/InnerShadow.ResourceDictionary.xaml", System.UriKind.RelativeOrAbsolute)
            };

        /// <summary> The computed border thickness. </summary>
        private Thickness _computedBorderThickness;

        /// <summary> The computed border margin. </summary>
        private Thickness _computedBorderMargin;

        /// <summary> Initializes a new instance of the InnerShadow class. </summary>
        public InnerShadow()
        {
            this.InitializeComponent();
            // Property-changed callbacks fire only on changes, not for registered defaults. This
            // call fills the computed values up front: placement 1 and radius 20 give a thickness
            // of 20 and a margin of -21 on every side.
            this.RecomputeThicknessAndMargin();
        }

        // Event raised when property values are changed
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary> The ShadowColor dependency property. </summary>
        public static readonly DependencyProperty ShadowColorProperty
            = DependencyProperty.Register(nameof(ShadowColor), typeof(Color), typeof(InnerShadow), new FrameworkPropertyMetadata(Colors.Black));

        /// <summary> The ShadowDepth dependency property. </summary>
        public static readonly DependencyProperty ShadowDepthProperty
            = DependencyProperty.Register(nameof(ShadowDepth), typeof(int), typeof(InnerShadow), new FrameworkPropertyMetadata(0));

        /// <summary> The ShadowRadius dependency property. </summary>
        public static readonly DependencyProperty ShadowRadiusProperty
            = DependencyProperty.Register(nameof(ShadowRadius), typeof(int), typeof(InnerShadow), new FrameworkPropertyMetadata(20, ShadowRadius_PropertyChanged));

        /// <summary> The ShadowOpacity dependency property. </summary>
        public static readonly DependencyProperty ShadowOpacityProperty
            = DependencyProperty.Register(nameof(ShadowOpacity), typeof(double), typeof(InnerShadow), new FrameworkPropertyMetadata(0.50));

        /// <summary> The ShadowPlacement dependency property. </summary>
        public static readonly DependencyProperty ShadowPlacementProperty
            = DependencyProperty.Register(nameof(ShadowPlacement), typeof(Thickness), typeof(InnerShadow), new FrameworkPropertyMetadata(new Thickness(1.0), ShadowPlacement_PropertyChanged));

        /// <summary> Gets or sets the shadow color. </summary>
        /// <value> The shadow color. </value>
        public Color ShadowColor
        {
            // Each getter's fallback repeats the registered default. Keep the two in step if a
            // default changes.
            get => (Color)(this.GetValue(ShadowColorProperty) ?? Colors.Black);
            set => this.SetValue(ShadowColorProperty, value);
        }

        /// <summary> Gets or sets the shadow depth. </summary>
        /// <value> The shadow depth. </value>
        public int ShadowDepth
        {
            get => (int)(this.GetValue(ShadowDepthProperty) ?? 0);
            set => this.SetValue(ShadowDepthProperty, value);
        }

        /// <summary> Gets or sets the shadow radius. </summary>
        /// <value> The shadow radius. </value>
        public int ShadowRadius
        {
            get => (int)(this.GetValue(ShadowRadiusProperty) ?? 20);
            set => this.SetValue(ShadowRadiusProperty, value);
        }

        /// <summary> Gets or sets the shadow opacity. </summary>
        /// <value> The shadow opacity. </value>
        public double ShadowOpacity
        {
            get => (double)(this.GetValue(ShadowOpacityProperty) ?? 0.50);
            set => this.SetValue(ShadowOpacityProperty, value);
        }

        /// <summary> Gets or sets the sides on which the shadow is placed. </summary>
        /// <value> The shadow placement. </value>
        public Thickness ShadowPlacement
        {
            get => (Thickness)(this.GetValue(ShadowPlacementProperty) ?? new Thickness(1.0));
            set => this.SetValue(ShadowPlacementProperty, value);
        }

        /// <summary> Gets the computed border thickness. </summary>
        /// <value> The computed border thickness. </value>
        public Thickness ComputedBorderThickness
        {
            get => _computedBorderThickness;
            private set
            {
                _computedBorderThickness = value;
                // CallerMemberName makes the event carry "ComputedBorderThickness", so bindings to
                // this property refresh.
                RaiseNotifyPropertyChanged();
            }
        }

        /// <summary> Gets the computed border margin. </summary>
        /// <value> The computed border margin. </value>
        public Thickness ComputedBorderMargin
        {
            get => _computedBorderMargin;
            private set
            {
                _computedBorderMargin = value;
                RaiseNotifyPropertyChanged();
            }
        }

        /// <summary> Loads the shared resources. </summary>
        private void InitializeComponent()
        {
            this.Resources = StaticResources;
        }

        /// <summary> Recomputes the border thickness and margin from the placement and radius. </summary>
        private void RecomputeThicknessAndMargin()
        {
            // Each placement side acts as a factor on the radius. For example, placement (1,0,1,0)
            // with radius 20 gives a thickness of (20,0,20,0), so only the left and right sides
            // draw.
            this.ComputedBorderThickness = new Thickness(
                ShadowPlacement.Left * ShadowRadius,
                ShadowPlacement.Top * ShadowRadius,
                ShadowPlacement.Right * ShadowRadius,
                ShadowPlacement.Bottom * ShadowRadius);

            // The margin is one unit larger than the thickness and negative, so the border extends
            // past the control's edge. Left 1 with radius 20 gives -21; a side with placement 0
            // stays at 0.
            this.ComputedBorderMargin = new Thickness(
                -ShadowPlacement.Left * (ShadowRadius + 1),
                -ShadowPlacement.Top * (ShadowRadius + 1),
                -ShadowPlacement.Right * (ShadowRadius + 1),
                -ShadowPlacement.Bottom * (ShadowRadius + 1));
        }

        /// <summary> Handles changes of the shadow radius. </summary>
        private static void ShadowRadius_PropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            // Only radius and placement feed the computed values. Color, depth and opacity have no
            // callback, and changing them triggers no recompute.
            if (dependencyObject is InnerShadow innerShadow)
                innerShadow.RecomputeThicknessAndMargin();
        }

        /// <summary> Handles changes of the shadow placement. </summary>
        private static void ShadowPlacement_PropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (dependencyObject is InnerShadow innerShadow)
                innerShadow.RecomputeThicknessAndMargin();
        }

        /// <summary> Raises the notify property changed event. </summary>
        /// <param name="propertyName"> (Optional) Name of the property. </param>
        private void RaiseNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
