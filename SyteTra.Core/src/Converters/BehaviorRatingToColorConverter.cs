using System;
using System.Globalization;
using Xamarin.Forms;

namespace SyteTra.Core.Converters
{
    /// <summary>
    /// A behaviour rating to a colour: above zero green, below zero red, zero or no rating the
    /// default colour. Numbers, numeric text and bools (true = 1) are read as the rating.
    /// </summary>
    public class BehaviorRatingToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double rating;
            try
            {
                rating = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // Not a rating (e.g. text that is no number).
                return Color.Default;
            }

            if (rating > 0)
                return Color.Green;

            if (rating < 0)
                return Color.Red;

            return Color.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
