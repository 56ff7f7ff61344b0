/*
 * Code-behind for a XAML-defined page, compiled at build time; the constructor only builds its UI.
 */
using SyteTra.Core.Converters;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyteTra.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyteTraSearchPage : ContentPageBase
    {
        public SyteTraSearchPage()
        {
            // Builds the elements declared in the paired XAML, so they exist only after this call.
            InitializeComponent();
        }
    }
}
