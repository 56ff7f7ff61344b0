/*
 * Code-behind for a Xamarin.Forms view whose layout is defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyteTra.Core.Controls.Forms {
    public partial class QuestionLandTypeView : ContentView {
        public QuestionLandTypeView() {
            // Builds the child controls declared in the paired XAML.
            InitializeComponent();
        }
    }
}
