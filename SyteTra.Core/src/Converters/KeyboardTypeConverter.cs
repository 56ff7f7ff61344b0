using System;
using System.Globalization;
using Xamarin.Forms;

namespace SyteTra.Core.Converters
{
    /// <summary>
    /// A question's keyboard name (Question.Keyboard, e.g. "Numeric", "Email") to the keyboard of
    /// its entry. The name is matched without regard to case; a missing or unknown name gives the
    /// default keyboard.
    /// </summary>
    public class KeyboardTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var name = value as string;
            if (string.IsNullOrWhiteSpace(name))
                return Keyboard.Default;

            switch (name.Trim().ToLowerInvariant())
            {
                case "numeric":
                case "number":
                    return Keyboard.Numeric;
                case "telephone":
                case "phone":
                    return Keyboard.Telephone;
                case "email":
                    return Keyboard.Email;
                case "url":
                    return Keyboard.Url;
                case "text":
                    return Keyboard.Text;
                case "chat":
                    return Keyboard.Chat;
                case "plain":
                    return Keyboard.Plain;
                default:
                    return Keyboard.Default;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
