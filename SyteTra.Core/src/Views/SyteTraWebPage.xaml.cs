/*
 * Code-behind that builds the page from its compiled XAML and sets a single-space back-button
 * title, so the navigation bar's back button shows no visible text.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyteTra.Core.Controls;
using SyteTra.Core.Converters;
using Prism.Mvvm;

namespace SyteTra.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyteTraWebPage : ContentPageBase
    {
        public SyteTraWebPage()
        {
            InitializeComponent();

            // Remove back-button title
            NavigationPage.SetBackButtonTitle(this, " ");
        }
    }
}
