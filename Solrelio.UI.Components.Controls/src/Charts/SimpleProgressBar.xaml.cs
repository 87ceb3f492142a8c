/*
 * Displays a progress bar whose fill width is derived from two integer dependency properties.
 * BarValue and BarMaxValue share one change callback that recomputes BarWidth as a percentage of
 * the maximum. BarWidth is an ordinary property that raises PropertyChanged so the view can bind
 * to it, and BarBrush only carries the fill brush.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Solrelio.UI.Components.Controls.Charts
{
    /// <summary>
    /// Interaktionslogik für SimpleProgressBar.xaml
    /// </summary>
    public partial class SimpleProgressBar : UserControl, INotifyPropertyChanged
    {
        #region Fields

        public static readonly DependencyProperty BarBrushProperty
            = DependencyProperty.Register(nameof(BarBrush), typeof(Brush),
                typeof(SimpleProgressBar),
                new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Blue)));

        /// <summary>
        /// Both value properties register the same callback, so changing either one recomputes
        /// BarWidth. The callback runs only on changes, so with the defaults 0 and 100 the width
        /// stays at its initial 0.
        /// </summary>
        public static readonly DependencyProperty BarValueProperty
            = DependencyProperty.Register(nameof(BarValue), typeof(int),
                typeof(SimpleProgressBar),
                new FrameworkPropertyMetadata(0, BarValue_PropertyChanged));

        public static readonly DependencyProperty BarMaxValueProperty
            = DependencyProperty.Register(nameof(BarMaxValue), typeof(int),
                typeof(SimpleProgressBar),
                new FrameworkPropertyMetadata(100, BarValue_PropertyChanged));

        private float _barWidth;

        #endregion

        #region Properties

        public Brush BarBrush
        {
            get => (Brush)GetValue(BarBrushProperty);
            set => SetValue(BarBrushProperty, value);
        }

        public int BarValue
        {
            get => (int?)GetValue(BarValueProperty) ?? 0;
            set => SetValue(BarValueProperty, value);
        }

        public int BarMaxValue
        {
            get => (int?)GetValue(BarMaxValueProperty) ?? 100;
            set => SetValue(BarMaxValueProperty, value);
        }

        public float BarWidth
        {
            get => _barWidth;
            set
            {
                // Raises PropertyChanged on every set, even when the value is unchanged.
                _barWidth = value;

                RaiseNotifyPropertyChanged(nameof(BarWidth));
            }
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructors

        public SimpleProgressBar()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Invokers

        private void RaiseNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Event Handlers

        private static void BarValue_PropertyChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (depObject is SimpleProgressBar control)
            {
                // A zero maximum would divide by zero, so the width is forced to 0 instead.
                if (control.BarMaxValue == 0f)
                {
                    control.BarWidth = 0f;
                }
                else
                {
                    // Dividing the maximum by 100f makes the result a percentage: BarValue 30 with
                    // BarMaxValue 200 gives 30 / 2 = 15. The result is not clamped, so 150 of 100
                    // gives 150, and a negative value gives a negative width.
                    control.BarWidth = control.BarValue / (control.BarMaxValue / 100f);
                }
            }
        }

        #endregion
    }
}
