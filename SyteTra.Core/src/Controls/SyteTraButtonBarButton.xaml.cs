using Xamarin.Forms;

namespace SyteTra.Core.Controls
{
    public partial class SyteTraButtonBarButton : ContentView
    {
        public SyteTraButtonBarButton()
        {
            // Builds the XAML tree; bindings read Item (a ListPageItem) and ButtonCommand from
            // the ButtonHelper set as BindingContext by SyteTraButtonBar.
            InitializeComponent();
        }
    }
}
