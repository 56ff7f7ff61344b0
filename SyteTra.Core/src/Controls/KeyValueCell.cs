/*
 * Builds a one-row table cell with the key label on the left and its value on the right in a
 * horizontal stack. When the key is exactly "Phone Number", the value is shown blue and bold, and
 * tapping it opens a tel: URI built from the value.
 */
using System;
using Xamarin.Forms;

namespace SyteTra.Core.Controls
{
    public class KeyValueCell : ViewCell
    {
        TapGestureRecognizer phoneTap;

        public KeyValueCell(string key, string value)
        {
            var keyLabel = new Label() { Text = key, FontSize = 11, VerticalTextAlignment = TextAlignment.Center, TextColor = Color.Black, HorizontalOptions = LayoutOptions.StartAndExpand };
            var valueLabel = new Label() { Text = value, FontSize = 12, TextColor = Color.Gray, HorizontalOptions = LayoutOptions.EndAndExpand };

            if (key == "Phone Number")
            {
                // The raw value is appended to "tel:", so on tap the Uri constructor throws if the
                // result is not a valid URI.
                phoneTap = new TapGestureRecognizer((x) => {Device.OpenUri(new Uri("tel:" + value)); });

                valueLabel.GestureRecognizers.Add(phoneTap);

                valueLabel.TextColor = Color.Blue;
                valueLabel.FontAttributes = FontAttributes.Bold;
            }

            var layout = new StackLayout
            {
                Padding = new Thickness(15,10),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                IsClippedToBounds = false
            };

            layout.Children.Add(keyLabel);
            layout.Children.Add(valueLabel);

            View = layout;
        }
    }

}
