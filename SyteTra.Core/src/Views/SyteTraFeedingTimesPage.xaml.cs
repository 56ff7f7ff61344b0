/*
 * Code-behind for a Xamarin.Forms page that builds its compiled XAML layout and sets its
 * back-button title.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyteTra.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyteTraFeedingTimesPage : ContentPageBase
    {
		public SyteTraFeedingTimesPage()
		{
			InitializeComponent();
			// The single-space title applies to the back button on pages pushed from this one,
			// leaving it without visible text.
			NavigationPage.SetBackButtonTitle(this, " ");
		}
    }
}
