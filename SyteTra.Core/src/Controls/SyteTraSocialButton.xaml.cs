/*
 * Code-behind for a compiled XAML view whose constructor only loads the XAML-defined content.
 */
namespace SyteTra.Core.Controls
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyteTraSocialButton : ContentView
    {
        public SyteTraSocialButton()
        {
            InitializeComponent();
        }
    }
}
