using Xamarin.Forms;

using SyteTra.Core.Utilities;
using SyteTra.Core.Models;
using SyteTra.Core.Controls;

namespace SyteTra.Core.Views
{
    public partial class SyteTraLicenseViewPage : ContentPageBase
    {
        /// <summary>
        /// Creates the cell template that shows a license's description and duration.
        /// </summary>
        /// <returns>The license cell template.</returns>
        private DataTemplate CreateLicenseTemplate()
        {
            // The factory runs for each cell the list creates, so every cell gets its own grid and
            // labels instead of sharing one instance.
            return new DataTemplate(() =>
            {
                var licenseGrid = new Grid
                {
                    StyleId = "LicenseGrid",
                    Margin = new Thickness(8)
                };
                licenseGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                licenseGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // If "BoldFont" is absent, the cast yields null and the default font applies; a
                // non-string value throws InvalidCastException.
                var licenseTitleLabel = new Label
                {
                    StyleId = "LicenseTitleLabel",
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = (string)FindResource("BoldFont"),
                    FontSize = 18
                };
                Grid.SetRow(licenseTitleLabel, 0);
                licenseTitleLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                // A dynamic resource stays tied to its key, so replacing the colour later
                // recolours existing cells; the font above is read only once.
                licenseTitleLabel.SetDynamicResource(Label.TextColorProperty, "LicenseTitleTextColor");
                licenseGrid.Children.Add(licenseTitleLabel);

                var licenseDurationLabel = new Label
                {
                    FontSize = 17
                };
                Grid.SetRow(licenseDurationLabel, 1);
                licenseDurationLabel.SetBinding(Label.TextProperty, new Binding("Duration"));
                licenseDurationLabel.SetDynamicResource(Label.TextColorProperty, "LicenseDetailsTextColor");
                licenseGrid.Children.Add(licenseDurationLabel);

                return new ViewCell { View = licenseGrid };
            });
        }

        /// <summary>
        /// Looks up a resource on the page first and then on the application.
        /// </summary>
        /// <param name="key">Resource key.</param>
        /// <returns>The resource, or null when it is not found.</returns>
        private object FindResource(string key)
        {
            object value;
            // A page resource wins over an application resource with the same key.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;

            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            return null;
        }
    }
}
