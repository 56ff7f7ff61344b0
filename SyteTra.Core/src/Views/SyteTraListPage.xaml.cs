/*
 * Code-behind for a Xamarin.Forms page that builds its compiled XAML layout and sets its
 * back-button title.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyteTra.Core.ViewModels;
using SyteTra.Core.Controls;

namespace SyteTra.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyteTraListPage : ContentPageBase
    {
        public SyteTraListPage()
        {
            InitializeComponent();

            // A single space as the title keeps pages pushed on top from showing this page's title
            // on their back button.
            NavigationPage.SetBackButtonTitle(this, " ");
        }
	}
}
