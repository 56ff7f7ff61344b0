using System;
using System.Globalization;
using Xamarin.Forms;
using SyteTra.Core.Extensions;

namespace SyteTra.Core.Converters
{
    /// <summary>
    /// Embedded image id without extension (e.g. "CyroRex.Resources.bg_basic") to an image from the
    /// app assembly or this one. Null or empty gives null, so no image is shown.
    /// </summary>
    public class ImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return EmbeddedImage.FromId(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Images are only shown, never edited.
            throw new NotSupportedException();
        }
    }
}
