using Prism.Navigation;
using Xamarin.Forms;
using SyteTra.Core.ViewModels;
using SyteTra.Logging;
using SyteTra;

namespace SyteTra.Core.Views {
	public partial class BriveLiomeCheckPage : ContentPageBase {
		/// <summary>
		/// Wires up the XAML layout; the view model is attached by Prism autowiring.
		/// </summary>
		public BriveLiomeCheckPage () {
			// Must run first: named elements and bindings exist only afterward.
			InitializeComponent ();
		}
	}
}
