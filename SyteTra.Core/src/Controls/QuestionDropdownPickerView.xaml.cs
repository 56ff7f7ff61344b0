/*
 * Code-behind for a content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyteTra.Core.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QuestionDropdownPickerView : ContentView
	{
		public QuestionDropdownPickerView()
		{
			// Loads the compiled XAML; named elements stay unset until this runs.
			InitializeComponent();
		}
	}
}
