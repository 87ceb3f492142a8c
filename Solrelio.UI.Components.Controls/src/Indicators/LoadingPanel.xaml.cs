/*
 * UserControl that exposes IndicatorWidth and IndicatorHeight as dependency properties, each 24.0
 * by default.
 */
using System.Windows;
using System.Windows.Controls;

namespace Solrelio.UI.Components.Controls.Indicators
{
    public partial class LoadingPanel : UserControl
    {
        /// <summary>
        /// The default has to be a double literal, because the property type is double. No metadata
        /// options are given, so a change does not by itself request a new measure or arrange.
        /// </summary>
        public static readonly DependencyProperty IndicatorWidthProperty = DependencyProperty.Register(nameof(IndicatorWidth), typeof(double), typeof(LoadingPanel), new FrameworkPropertyMetadata(24.0));

        public static readonly DependencyProperty IndicatorHeightProperty = DependencyProperty.Register(nameof(IndicatorHeight), typeof(double), typeof(LoadingPanel), new FrameworkPropertyMetadata(24.0));

        public double IndicatorWidth
        {
            get => (double)GetValue(IndicatorWidthProperty);
            set => SetValue(IndicatorWidthProperty, value);
        }

        public double IndicatorHeight
        {
            get => (double)GetValue(IndicatorHeightProperty);
            set => SetValue(IndicatorHeightProperty, value);
        }
        
        public LoadingPanel()
        {
            InitializeComponent();
        }
    }
}
