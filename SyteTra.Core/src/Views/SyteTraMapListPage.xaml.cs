/*
 * Builds the page from its compiled XAML and blanks the back-button caption shown on pages pushed
 * above it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyteTra.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SyteTraMapListPage : ContentPageBase
	{
		public SyteTraMapListPage()
		{
			InitializeComponent();
			
			NavigationPage.SetBackButtonTitle(this, " ");
		}
	}
}
