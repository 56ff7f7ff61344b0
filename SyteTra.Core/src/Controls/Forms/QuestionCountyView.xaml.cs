/*
 * Code-behind for a Xamarin.Forms content view; its constructor just loads the view's XAML.
 */
using SyteTra.Core.Behaviors;
using Xamarin.Forms;

namespace SyteTra.Core.Controls.Forms
{
	public partial class QuestionCountyView : ContentView
	{
		public QuestionCountyView()
		{
			// Without this call, the XAML-declared children are never created.
			InitializeComponent();
		}		
	}
}
