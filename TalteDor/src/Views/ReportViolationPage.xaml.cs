/*
 * Code-behind for a page that loads its layout from XAML markup.
 */
namespace TalteDor.Views
{
	public partial class ReportViolationPage
	{
		public ReportViolationPage()
		{
			// Named XAML elements stay unset until this call runs.
			this.InitializeComponent();
        }
	}
}
