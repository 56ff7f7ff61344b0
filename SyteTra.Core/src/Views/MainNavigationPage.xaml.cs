/*
 * Defines a XAML-compiled navigation page with two constructors, one empty and one taking a root
 * ContentPage; each loads the markup and enables iOS safe-area insets.
 */
using Prism.Unity;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace SyteTra.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainNavigationPage : Xamarin.Forms.NavigationPage
    {
        public MainNavigationPage()
        {
            InitializeComponent();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }
        
        /// <summary>
        /// The base constructor pushes page as the root before the body runs, so the markup loads
        /// after the root is set.
        /// </summary>
        public MainNavigationPage(ContentPage page) : base(page)
        {
            InitializeComponent();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }
    }
}
