/*
 * Converts a RentalDialogSections value to Visibility so each part of the dialog can be shown or
 * collapsed, with the binding parameter naming the required section flags. For example,
 * ContentSection | ShareWithBox with parameter ShareWithBox gives Visible. The conversion is
 * one-way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Solrelio.Rentals.Dialogs
{
    public class RentalDialogSectionsToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is RentalDialogSections))
            {
                return Visibility.Collapsed;
            }

            var sections = (RentalDialogSections)value;

            if (!(parameter is RentalDialogSections))
            {
                return Visibility.Collapsed;
            }

            var parameterSections = (RentalDialogSections)parameter;

            // Visible only when every flag in the parameter is set in the value. A wrong value or
            // parameter type gives Collapsed.
            return (sections & parameterSections) == parameterSections ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Visibility cannot be mapped back to section flags, so only one-way bindings can use this
        /// converter.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The converter keeps no state, so one shared instance can serve every binding.
        /// </summary>
        public static readonly RentalDialogSectionsToVisibilityConverter Instance =
            new RentalDialogSectionsToVisibilityConverter();
    }
}
