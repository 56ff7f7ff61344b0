/*
 * Code-behind for a XAML-defined view that adds no behavior of its own.
 */
using Xamarin.Forms;

namespace SyteTra.Core.Controls
{
    public partial class QuestionInfoView : ContentView
    {
        public QuestionInfoView()
        {
            // Loads the child elements declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
