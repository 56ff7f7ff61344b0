using Xamarin.Forms;

namespace SyteTra.Core.Views
{
    /// <summary>
    /// Today's high and low tides of one station; the view model loads them when navigated to with
    /// a "location".
    /// </summary>
    public partial class SyteTraTidesDetailPage : ContentPage
    {
        public SyteTraTidesDetailPage()
        {
            InitializeComponent();
            // A one-space title leaves the back button of pages pushed above this one without
            // text.
            NavigationPage.SetBackButtonTitle(this, " ");
        }
    }
}
