using System;
using System.Globalization;
using Xamarin.Forms;
using SyteTra.Core.Models;

namespace SyteTra.Core.Converters
{
    /// <summary>
    /// A day of sun and moon data to the name of its place: CityStateString, or "city, state"
    /// when that is empty. Any other value is shown as its text.
    /// </summary>
    public class LocationNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var data = value as FeedingTimesObject;
            if (data == null)
                return value?.ToString();

            if (!string.IsNullOrEmpty(data.CityStateString))
                return data.CityStateString;

            if (string.IsNullOrEmpty(data.state))
                return data.city;

            return string.Format("{0}, {1}", data.city, data.state);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
