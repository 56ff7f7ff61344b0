/*
 * Xamarin.Forms content view whose layout comes from its paired XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyteTra.Core.Models;

namespace SyteTra.Core.Controls.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionWMAView : ContentView
    {

        public QuestionWMAView()
        {
            // Builds the XAML-declared child elements; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
