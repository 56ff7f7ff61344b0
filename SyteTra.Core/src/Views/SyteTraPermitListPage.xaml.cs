/*
 * Code-behind for a Xamarin.Forms page that builds its XAML layout and blanks the back-button
 * title.
 */
using SyteTra.Core.ViewModels;
using Xamarin.Forms;

namespace SyteTra.Core.Views
{
    public partial class SyteTraPermitListPage : ContentPageBase
    {
        public SyteTraPermitListPage()
        {
            InitializeComponent();
            // In Xamarin.Forms this title applies to the back button on pages pushed above this
            // one.
            NavigationPage.SetBackButtonTitle(this, " ");
        }
    }
}
