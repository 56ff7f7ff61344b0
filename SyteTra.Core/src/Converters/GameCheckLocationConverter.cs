using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace SyteTra.Core.Converters
{
    /// <summary>
    /// A county id to the county's name from CoreApp.Config.Counties. An unknown id, or no
    /// config, gives an empty string.
    /// </summary>
    public class GameCheckLocationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is int id) || CoreApp.Config?.Counties == null)
                return string.Empty;

            return CoreApp.Config.Counties.FirstOrDefault(c => c.Id == id)?.Name ?? string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
