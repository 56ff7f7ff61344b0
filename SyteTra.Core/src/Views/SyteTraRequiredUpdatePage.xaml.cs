/*
 * Loads this page's compiled XAML layout, then hides the navigation bar whenever the page sits
 * inside a NavigationPage.
 */
using SyteTra.Core.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyteTra.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyteTraRequiredUpdatePage : ContentPageBase
    {
        public SyteTraRequiredUpdatePage()
		{
            InitializeComponent();
            // Hiding the bar also removes its back button from this page.
            NavigationPage.SetHasNavigationBar(this, false);
        }
	}
}
