using System;
using System.Globalization;
using Xamarin.Forms;
using SyteTra.Core.Extensions;
using SyteTra.Core.Models;

namespace SyteTra.Core.Converters
{
    /// <summary>
    /// A tab item to its icon: ActiveIcon for the active tab (Icon when it has no ActiveIcon),
    /// Icon for the others. Icons are embedded image ids without extension.
    /// </summary>
    public class ActiveTabBarIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var item = value as TabBarItem;
            if (item == null)
                return null;

            if (ActiveTab.IsActive(item.Id) && !string.IsNullOrEmpty(item.ActiveIcon))
                return EmbeddedImage.FromId(item.ActiveIcon);

            return EmbeddedImage.FromId(item.Icon);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
