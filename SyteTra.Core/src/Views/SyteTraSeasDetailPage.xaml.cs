using Xamarin.Forms;

namespace SyteTra.Core.Views
{
    /// <summary>
    /// Marine forecast of one station: SeasPageLink in a web view with the web bar.
    /// </summary>
    public partial class SyteTraSeasDetailPage : ContentPageBase
    {
        public SyteTraSeasDetailPage()
        {
            InitializeComponent();

            // Remove back-button title
            NavigationPage.SetBackButtonTitle(this, " ");
        }
    }
}
