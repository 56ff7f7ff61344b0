using SyteTra.Core;

namespace TalteDor.Views
{
	/// <summary>
	/// Stored licences and all stored harvest tags (TagTestPageViewModel); tapping a tag opens the
	/// game check page for it.
	/// </summary>
	public partial class TagTestPage : ContentPageBase
	{
		public TagTestPage()
		{
			// Builds the XAML tree; the view model is wired there via AutowireViewModel.
			this.InitializeComponent();
		}
	}
}
