using System;
using System.Globalization;
using Xamarin.Forms;

namespace SyteTra.Core.Converters
{
    /// <summary>
    /// Whether a web bar button (back, forward) can be used to its text colour: the bar's
    /// SelectedTabBarButtonTextColor when enabled, the same colour faded when not.
    /// </summary>
    public class ActiveButtonTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var color = AppResource.Get("SelectedTabBarButtonTextColor");
            var enabled = value is bool b && b;

            if (!enabled && color is Color c)
                return c.MultiplyAlpha(0.4);

            return color;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
