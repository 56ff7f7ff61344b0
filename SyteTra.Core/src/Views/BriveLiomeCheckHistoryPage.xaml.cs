/*
 * Code-behind for a compiled-XAML page whose constructor loads its markup and sets a blank
 * back-button title.
 */
namespace SyteTra.Core.Views
{
    using SyteTra.Core.Controls;
    using SyteTra.Core.Converters;
    using Prism.Mvvm;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BriveLiomeCheckHistoryPage : ContentPageBase
    {
        public BriveLiomeCheckHistoryPage()
        {
            this.InitializeComponent();
            // Pages pushed on top of this one show a single space as their back-button text.
            NavigationPage.SetBackButtonTitle(this, " ");
        }
    }
}
