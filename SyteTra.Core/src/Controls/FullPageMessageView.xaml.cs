/*
 * A Xamarin.Forms content view whose layout is defined in its paired XAML markup.
 */
using Xamarin.Forms;

namespace SyteTra.Core.Controls
{
    public partial class FullPageMessageView : ContentView
    {
        public FullPageMessageView()
        {
            // Builds the XAML layout; named child elements are usable only after this call.
            InitializeComponent();
        }
    }
}
