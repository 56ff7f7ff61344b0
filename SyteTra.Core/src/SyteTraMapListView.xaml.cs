/*
 * Code-behind for a ContentView whose content InitializeComponent builds from its XAML.
 */
namespace SyteTra.Core {
	using System.Runtime.CompilerServices;
	using Xamarin.Forms;

	public partial class SyteTraMapListView : ContentView {
		public SyteTraMapListView() {
			InitializeComponent();
		}
	}
}
