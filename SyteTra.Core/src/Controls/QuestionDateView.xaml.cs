/*
 * Xamarin.Forms content view whose layout comes entirely from its paired XAML markup.
 */
using Xamarin.Forms;

namespace SyteTra.Core.Controls
{
    public partial class QuestionDateView : ContentView
    {
        public QuestionDateView()
        {
            // Builds the XAML-declared child controls; without it the view stays empty.
            this.InitializeComponent();
        }
    }
}
