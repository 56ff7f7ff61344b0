/*
 * Backs a Xamarin.Forms content view whose layout InitializeComponent builds from its XAML markup.
 */
using Xamarin.Forms;

namespace SyteTra.Core.Controls
{
    public partial class QuestionTextView : ContentView
    {
        public QuestionTextView()
        {
            InitializeComponent();
        }
    }
}
