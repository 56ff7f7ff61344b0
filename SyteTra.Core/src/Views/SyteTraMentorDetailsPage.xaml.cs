/*
 * Builds the page from its XAML markup, then gives it a blank back-button title.
 */
using Xamarin.Forms;
using NodaTime;

namespace SyteTra.Core.Views
{
    public partial class SyteTraMentorDetailsPage : ContentPage
    {
        public SyteTraMentorDetailsPage()
        {
            InitializeComponent();

            // The title appears on the back button of pages pushed above this one.
            NavigationPage.SetBackButtonTitle(this, " ");
        }
    }
}
