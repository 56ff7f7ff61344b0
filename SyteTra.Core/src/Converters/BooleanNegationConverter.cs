using System;
using System.Globalization;
using Xamarin.Forms;

namespace SyteTra.Core.Converters
{
    /// <summary>
    /// Flips a bool in both directions; a value that is not a bool counts as false, so it gives
    /// true.
    /// </summary>
    public class BooleanNegationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
