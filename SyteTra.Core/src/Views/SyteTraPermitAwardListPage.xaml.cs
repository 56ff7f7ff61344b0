/*
 * Code-behind for a Xamarin.Forms page that loads its XAML content and blanks its back-button
 * label.
 */
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace SyteTra.Core.Views
{
    public partial class SyteTraPermitAwardListPage : ContentPageBase
    {
        public SyteTraPermitAwardListPage()
        {
            InitializeComponent();

            // Pages pushed on top of this one show a back button titled with one space instead of
            // this page's title.
            NavigationPage.SetBackButtonTitle(this, " ");
        }
    }
}
