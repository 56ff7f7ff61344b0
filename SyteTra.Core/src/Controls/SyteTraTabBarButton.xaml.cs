/*
 * Code-behind for a Xamarin.Forms content view whose layout is defined in XAML.
 */
using Xamarin.Forms;

namespace SyteTra.Core.Controls
{
    public partial class SyteTraTabBarButton : ContentView
    {
        public SyteTraTabBarButton()
        {
            // Loads the paired XAML markup and builds its child views.
            InitializeComponent();
        }
    }
}
