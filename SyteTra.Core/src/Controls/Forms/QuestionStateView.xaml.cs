/*
 * XAML-compiled content view whose constructor only loads its markup-defined contents.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyteTra.Core.Controls.Forms
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QuestionStateView : ContentView
	{
		public QuestionStateView ()
		{
			// Named child elements are null until this call builds them.
			InitializeComponent ();
		}
	}
}
