namespace SyteTra.Core.Views
{
	using Xamarin.Forms;


	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SyteTraLicenseAddPage : ContentPageBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:SyteTra.Core.Views.SyteTraLicenseAddPage"/> class.
		/// </summary>
		public SyteTraLicenseAddPage()
		{
			InitializeComponent();

			// Pages pushed on top of this one show a blank back-button title beside the arrow.
			NavigationPage.SetBackButtonTitle(this, " ");
		}
	}
}
