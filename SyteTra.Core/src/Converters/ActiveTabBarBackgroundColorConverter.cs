using System;
using System.Globalization;
using Xamarin.Forms;

namespace SyteTra.Core.Converters
{
    /// <summary>
    /// A tab item's Id to its background: SelectedTabBarButtonBackgroundColor for the active tab,
    /// TabBarButtonBackgroundColor for the others.
    /// </summary>
    public class ActiveTabBarBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return AppResource.Get(ActiveTab.IsActive(value) ? "SelectedTabBarButtonBackgroundColor" : "TabBarButtonBackgroundColor");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
