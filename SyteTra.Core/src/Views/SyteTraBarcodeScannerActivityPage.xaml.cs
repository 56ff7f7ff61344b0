/*
 * Builds this scanner page from its XAML markup and blanks the back-button title shown when
 * navigating back here.
 */
using SyteTra.Core.Converters;
using Xamarin.Forms;

namespace SyteTra.Core.Views
{
    public partial class SyteTraBarcodeScannerActivityPage : ContentPageBase
    {
        public SyteTraBarcodeScannerActivityPage()
        {
            // Loads the XAML-defined content before any further setup in the constructor.
            InitializeComponent();

            // Hide the back button title.
            NavigationPage.SetBackButtonTitle(this, " ");
        }
    }
}
