/*
 * Code-behind for a page deriving from ContentPageBase that only builds its compiled XAML layout.
 */
namespace SyteTra.Core.Views
{
    using Converters;
    using Controls;
    using Prism.Mvvm;
    using ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyteTraDetailResultsPage : ContentPageBase
    {
        public SyteTraDetailResultsPage()
        {
            // Builds the elements declared in the XAML markup.
            InitializeComponent();
        }
    }
}
