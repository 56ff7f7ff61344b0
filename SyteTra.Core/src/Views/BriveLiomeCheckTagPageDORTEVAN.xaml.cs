/*
 * Toggles two tab-like buttons on a page: after either click, the clicked button gets the primary
 * button colors and the other gets the secondary colors. Colors are read from application-wide
 * resources by key on every click.
 */
using Xamarin.Forms;

namespace SyteTra.Core.Views
{
    public partial class BriveLiomeCheckTagPageDORTEVAN : ContentPageBase
    {

        public BriveLiomeCheckTagPageDORTEVAN()
        {
            // Must run before either handler, since it creates the named buttons they restyle.
            InitializeComponent();
        }

        private void AvailableClicked(object sender, System.EventArgs e)
        {
            // Each cast assumes the resource key exists and holds a Color.
            AvailableTagsButton.TextColor = (Color)Application.Current.Resources["PrimaryButtonTextColor"];
            AvailableTagsButton.BackgroundColor = (Color)Application.Current.Resources["PrimaryButtonBackgroundColor"];
            SubmittedTagsButton.TextColor = (Color)Application.Current.Resources["SecondaryButtonTextColor"];
            SubmittedTagsButton.BackgroundColor = (Color)Application.Current.Resources["SecondaryButtonBackgroundColor"];
        }

        private void SubmittedClicked(object sender, System.EventArgs e)
        {
            // Mirrors AvailableClicked with the roles swapped, so the two handlers must be kept in
            // step.
            SubmittedTagsButton.TextColor = (Color)Application.Current.Resources["PrimaryButtonTextColor"];
            SubmittedTagsButton.BackgroundColor = (Color)Application.Current.Resources["PrimaryButtonBackgroundColor"];
            AvailableTagsButton.TextColor = (Color)Application.Current.Resources["SecondaryButtonTextColor"];
            AvailableTagsButton.BackgroundColor = (Color)Application.Current.Resources["SecondaryButtonBackgroundColor"];
        }
    }
}
