/*
 * Welcome page that reads its own entry from the injected config service and uses its ShowPageBack
 * flag to show or hide the navigation bar.
 */
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyteTra.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyteTraWelcomePage : ContentPageBase
    {
        private Interfaces.IConfigService _configService;
        public SyteTraWelcomePage(Interfaces.IConfigService configService)
        {
            _configService = configService;
            var showPageBackAction = _configService.Config.PageConfigs["WelcomePage"].ShowPageBack;

            InitializeComponent();
            // Applied after InitializeComponent, so this configured value overrides any navigation
            // bar setting in the page markup.
            NavigationPage.SetHasNavigationBar(this, showPageBackAction);
        }
    }
}
