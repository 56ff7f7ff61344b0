using System;
using System.Globalization;
using Xamarin.Forms;

namespace SyteTra.Core.Converters
{
    /// <summary>
    /// The tag page's current filter button ("0" available, "1" notched, "2" all) to the message
    /// shown when that filter finds no tags.
    /// </summary>
    public class NoTagsMessageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value as string)
            {
                case "0":
                    return "There are no available tags for this license.";
                case "1":
                    return "There are no notched tags for this license.";
                default:
                    return "There are no tags for this license.";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
