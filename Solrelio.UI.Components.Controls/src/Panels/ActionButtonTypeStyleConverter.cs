/*
 * Converts an ActionTypes value into one of four styles, for one-way bindings only. The class
 * derives from DependencyObject so that each style is a dependency property and can be filled in
 * markup by bindings or resource references. Any input that is not an ActionTypes value gives
 * null, and so does Default. An enum value outside the handled cases throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Solrelio.UI.Common.Components;

namespace Solrelio.UI.Components.Controls.Panels
{
    public sealed class ActionButtonTypeStyleConverter : DependencyObject, IValueConverter
    {
        /// <summary>
        /// None of the style properties registers a default value, so each style is null until it
        /// is set, and Convert then returns null for its action type.
        /// </summary>
        public static DependencyProperty FreeTrialStyleProperty = DependencyProperty.Register(
            nameof(FreeTrialStyle), typeof(Style), typeof(ActionButtonTypeStyleConverter));

        public Style FreeTrialStyle
        {
            get { return (Style)GetValue(FreeTrialStyleProperty); }
            set { SetValue(FreeTrialStyleProperty, value); }
        }

        public static DependencyProperty RentalWithWebfontStyleProperty = DependencyProperty.Register(
            nameof(RentalWithWebfontStyle), typeof(Style), typeof(ActionButtonTypeStyleConverter));

        public Style RentalWithWebfontStyle
        {
            get { return (Style)GetValue(RentalWithWebfontStyleProperty); }
            set { SetValue(RentalWithWebfontStyleProperty, value); }
        }

        public static DependencyProperty RentalDesktopOnlyStyleProperty = DependencyProperty.Register(
            nameof(RentalDesktopOnlyStyle), typeof(Style), typeof(ActionButtonTypeStyleConverter));

        public Style RentalDesktopOnlyStyle
        {
            get { return (Style)GetValue(RentalDesktopOnlyStyleProperty); }
            set { SetValue(RentalDesktopOnlyStyleProperty, value); }
        }

        public static DependencyProperty DownloadStyleProperty = DependencyProperty.Register(
            nameof(DownloadStyle), typeof(Style), typeof(ActionButtonTypeStyleConverter));

        public Style DownloadStyle
        {
            get { return (Style)GetValue(DownloadStyleProperty); }
            set { SetValue(DownloadStyleProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, or a value of any other type, returns null, so the target gets no style.
            if (!(value is ActionTypes))
                return null;

            switch ((ActionTypes)value)
            {
                case ActionTypes.Default:
                    // The initial type of every action, before a subscription sets one: no style.
                    return null;
                case ActionTypes.FreeTrial:
                    return FreeTrialStyle;
                case ActionTypes.RentalWithWebfont:
                    return RentalWithWebfontStyle;
                case ActionTypes.RentalDesktopOnly:
                // RentalPending falls through to the same case as RentalDesktopOnly, so both types
                // share the desktop-only style.
                case ActionTypes.RentalPending:
                    return RentalDesktopOnlyStyle;
                case ActionTypes.Download:
                    return DownloadStyle;
                default:
                    // An ActionTypes member not listed above, or an undefined number cast to the
                    // enum, throws here instead of returning null.
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Because ConvertBack throws, a two-way binding through this converter fails whenever
            // the target value is written back.
            throw new NotSupportedException();
        }
    }
}
