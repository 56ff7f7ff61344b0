using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace SyteTra.Core.Converters
{
    /// <summary>
    /// A species id to the species' name from CoreApp.Config.GameCheckData.Species. An unknown id,
    /// or no config, gives an empty string.
    /// </summary>
    public class GameCheckSpeciesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var species = CoreApp.Config?.GameCheckData?.Species;
            if (!(value is int id) || species == null)
                return string.Empty;

            return species.FirstOrDefault(s => s.Id == id)?.Name ?? string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
