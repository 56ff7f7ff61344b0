using System;
using System.Globalization;
using Xamarin.Forms;

namespace SyteTra.Core.Converters
{
    /// <summary>
    /// A tab item's Id to its label colour: SelectedTabBarButtonTextColor for the active tab,
    /// TabBarButtonTextColor for the others.
    /// </summary>
    public class ActiveTabBarTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return AppResource.Get(ActiveTab.IsActive(value) ? "SelectedTabBarButtonTextColor" : "TabBarButtonTextColor");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
