/*
 * A XAML-compiled content page whose constructor builds its layout and sets its back-button title.
 */
namespace SyteTra.Core.Views
{
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyteTraFormHistoryPage : ContentPageBase
    {
		public SyteTraFormHistoryPage()
        {
            InitializeComponent();

			// Pages pushed above this one use this text as their back-button label.
			NavigationPage.SetBackButtonTitle(this, " ");
        }
    }
}
