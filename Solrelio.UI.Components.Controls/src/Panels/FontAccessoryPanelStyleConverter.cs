/*
 * Picks one of four styles for a FontAccessoryPanelMode value, for one-way bindings only. Unlike a
 * DependencyObject converter, its styles are plain auto-properties, so markup can assign them
 * values but they cannot be binding targets.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Solrelio.UI.Common.Components;

namespace Solrelio.UI.Components.Controls.Panels
{
    public sealed class FontAccessoryPanelStyleConverter : IValueConverter
    {
        /// <summary>
        /// Each style is null until it is assigned, so a mode whose style was never set converts to
        /// null.
        /// </summary>
        public Style ExpandedMainStyle { get; set; }
        public Style ExpiringMainStyle { get; set; }
        public Style DefaultSideAndDefaultMainStyle { get; set; }
        public Style ExpiringSideAndDefaultMainStyle { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is FontAccessoryPanelMode))
                return null;

            switch ((FontAccessoryPanelMode)value)
            {
                case FontAccessoryPanelMode.None:
                    // None gives no style, the same result as input that is not a mode.
                    return null;
                case FontAccessoryPanelMode.ExpandedMain:
                    return ExpandedMainStyle;
                case FontAccessoryPanelMode.ExpiringMain:
                    return ExpiringMainStyle;
                case FontAccessoryPanelMode.DefaultSideAndDefaultMain:
                    return DefaultSideAndDefaultMainStyle;
                case FontAccessoryPanelMode.ExpiringSideAndDefaultMain:
                    return ExpiringSideAndDefaultMainStyle;
                default:
                    // A numeric value outside the listed modes throws here instead of returning
                    // null.
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Because ConvertBack throws, this converter can serve only one-way bindings.
            throw new NotSupportedException();
        }
    }
}
