using System;
using System.Globalization;
using System.Windows.Data;

namespace Solrelio.Controls
{
    /// <summary>
    /// Highlights a user collection in the main menu: true when the menu's current item id is the
    /// one the collection page reports for that collection id (CollectionBrowserViewModel.MenuItemId).
    /// </summary>
    public sealed class CollectionMenuItemConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.Length == 2 && values[1] is string currentMenuItemId && currentMenuItemId == "CollectionBrowser#" + values[0];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
