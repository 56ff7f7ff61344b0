/*
 * A Xamarin.Forms content view whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyteTra.Core.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionNumberView : ContentView
    {
        public QuestionNumberView()
        {
            // Creates the children declared in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
