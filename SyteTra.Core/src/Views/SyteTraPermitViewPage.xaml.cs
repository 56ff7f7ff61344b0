/*
 * Code-behind for a Xamarin.Forms page that builds its layout from compiled XAML and sets its
 * back-button title.
 */
using SyteTra.Core.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyteTra.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyteTraPermitViewPage : ContentPageBase
    {
        public SyteTraPermitViewPage()
        {
            InitializeComponent();
            // A single space becomes the back-button label shown on pages pushed on top of this
            // one.
            NavigationPage.SetBackButtonTitle(this, " ");
        }
    }
}
