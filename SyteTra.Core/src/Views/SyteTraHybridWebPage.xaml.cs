using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyteTra.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyteTraHybridWebPage : ContentPageBase
    {
        public SyteTraHybridWebPage()
        {
            // Builds the XAML layout, where Prism also autowires the view model.
            InitializeComponent();

            // Getting rid of any space after back button
            NavigationPage.SetBackButtonTitle(this, " ");
        }
    }
}
