using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Solrelio.UI.Components.Controls.Panels
{
    using System.Windows.Data;
    using UI.Common.Components;

    /// <summary>
    ///     Interaction logic for ExpiringValueCounter.xaml
    /// </summary>
    public partial class ExpiringValueCounter : UserControl
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value),
                typeof(int),
                typeof(ExpiringValueCounter),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.None, ValueProperty_PropertyChanged));

        public static readonly DependencyProperty CounterTypeProperty =
            DependencyProperty.Register(nameof(CounterType),
                typeof(ExpiringCounterTypes),
                typeof(ExpiringValueCounter),
                new FrameworkPropertyMetadata(ExpiringCounterTypes.FreeTrial));
        
        public int Value
        {
            get => (int) (GetValue(ValueProperty) ?? 0);
            set => SetValue(ValueProperty, value);
        }
        
        public ExpiringCounterTypes CounterType
        {
            get => (ExpiringCounterTypes) (GetValue(CounterTypeProperty) ?? ExpiringCounterTypes.FreeTrial);
            set => SetValue(CounterTypeProperty, value);
        }
        
        private static void ValueProperty_PropertyChanged(DependencyObject depObj,
            DependencyPropertyChangedEventArgs eventArgs)
        {
            if (depObj is ExpiringValueCounter counter)
            {
                // Rebuilt from scratch, so the displayed digits always match the latest value.
                counter.ValueItems.Clear();

                // Always at least two digits: 7 gives "07"; 123 gives three characters and -5
                // gives "-05".
                var value = (int) eventArgs.NewValue;
                
                var digits = value.ToString("D2");
                
                for (var i = 0; i < digits.Length; i++)
                {
                    var digit = digits[i];
                    
                    counter.ValueItems.Add(digit);
                }
            }
        }

        /// <summary>
        /// Starts with the digits of the default 0: a bound 0 raises no change.
        /// </summary>
        public ObservableCollection<char> ValueItems { get; } = new ObservableCollection<char> { '0', '0' };


        public ExpiringValueCounter()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    ///     Simple style selecting converter allowing the parent XAML to wire up which styles are used for which
    ///     counter types.
    /// </summary>
    public class CounterTypesToStyleConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        ///     Style for rendering a counter for free trial counters
        /// </summary>
        public Style FreeTrialStyle { get; set; }
        
        /// <summary>
        ///     Style for rendering a counter for rental counters with web font counting
        /// </summary>
        public Style RentalWithWebfontStyle { get; set; }
        
        /// <summary>
        ///     Style for rendering a counter for rental counters without web font counting
        /// </summary>
        public Style RentalDesktopOnlyStyle { get; set; }
        
        /// <summary>
        ///     Style for rendering a counter for shared counters
        /// </summary>
        public Style SharedStyle { get; set; }
        
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ExpiringCounterTypes expiringCounterType)
            {
                switch (expiringCounterType)
                {
                    case ExpiringCounterTypes.FreeTrial:
                        return FreeTrialStyle;
                    
                    case ExpiringCounterTypes.RentalWithWebfont:
                        return RentalWithWebfontStyle;
                    
                    case ExpiringCounterTypes.RentalDesktopOnly:
                        return RentalDesktopOnlyStyle;
                    
                    case ExpiringCounterTypes.Shared:
                        return SharedStyle;

                    case ExpiringCounterTypes.NoExpiring:
                        // A panel without a counter: no style.
                        return null;

                    default:
                        // Any other enum value throws rather than falling back to a style; a
                        // non-enum value returns null.
                        throw new ArgumentOutOfRangeException();
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
