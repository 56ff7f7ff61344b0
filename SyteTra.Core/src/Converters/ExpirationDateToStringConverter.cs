using System;
using System.Globalization;
using Xamarin.Forms;

namespace SyteTra.Core.Converters
{
    /// <summary>
    /// A date (tag expiration, notch date, scan date) to "MM/dd/yyyy". An unset date
    /// (DateTime.MinValue) or null gives an empty string.
    /// </summary>
    public class ExpirationDateToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime date;
            if (value is DateTime dateTime)
                date = dateTime;
            else if (value is DateTimeOffset dateTimeOffset)
                date = dateTimeOffset.DateTime;
            else
                return string.Empty;

            if (date == DateTime.MinValue)
                return string.Empty;

            return date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
