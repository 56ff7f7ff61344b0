/*
 * Code-behind for the mentors page: builds its compiled XAML layout, then adjusts navigation-bar
 * display.
 */
namespace SyteTra.Core.Views
{
    using Behaviors;
    using Controls;
    using Prism.Mvvm;
    using Xamarin.Forms;
    using Xamarin.Forms.Maps;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyteTraMentorsPage : ContentPage
    {
        public SyteTraMentorsPage()
        {
            // The XAML layout is built before the page's navigation settings are applied below.
            InitializeComponent();
            // Empty back button title on iOS
            NavigationPage.SetBackButtonTitle(this, " ");
        }
    }
}
