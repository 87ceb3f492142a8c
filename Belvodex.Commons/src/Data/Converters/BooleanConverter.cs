/*
 * Maps a bool to one of two values fixed by the derived class for WPF bindings, and maps those
 * values back to a bool.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Belvodex.Commons.Data.Converters
{
    /// <summary>
    /// Converts a bool to one of two values of <typeparamref name="T" />, and back.
    /// </summary>
    public abstract class BooleanConverter<T> : IValueConverter
    {
        private readonly T _trueValue;
        private readonly T _falseValue;

        protected BooleanConverter(T trueValue, T falseValue)
        {
            _trueValue = trueValue;
            _falseValue = falseValue;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a boxed true, null included, gives the false value.
            return value is bool b && b ? _trueValue : _falseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Always returns a bool: true only when the value equals the true value, so null or a
            // value of another type gives false.
            return value is T t && Equals(t, _trueValue);
        }
    }
}
