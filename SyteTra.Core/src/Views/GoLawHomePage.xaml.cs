using Xamarin.Forms;

namespace SyteTra.Core.Views
{
    /// <summary>
    /// Configured list page with offline data sync (GoLawHomePageViewModel): list items and bar
    /// buttons from the page config of its "key" (e.g. GoLawHomePage?key=HomeListPage), the last
    /// sync time, the sync button and the full-page update prompt. An item or bar button linking
    /// to SyteTraBarcodeScanner opens the scanner, whose result the view model reads on return.
    /// </summary>
    public partial class GoLawHomePage : ContentPageBase
    {
        public GoLawHomePage()
        {
            InitializeComponent();

            // Pages pushed from here get a back button without this page's title.
            NavigationPage.SetBackButtonTitle(this, " ");
        }
    }
}
