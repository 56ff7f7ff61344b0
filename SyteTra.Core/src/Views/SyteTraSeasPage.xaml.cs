/*
 * Loads the seas page's XAML layout and sets a blank back-button caption for pages pushed above
 * it.
 */
using Xamarin.Forms;

using SyteTra.Core.ViewModels;

namespace SyteTra.Core.Views
{
    public partial class SyteTraSeasPage : ContentPage
    {
        public SyteTraSeasPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, " ");
        }
    }
}
