/*
 * Code-behind for a page with a tappable sun/moon image that toggles between two pictures and
 * passes the current choice to its view model's ShowingSunrise. The constructor wires the tap
 * handler, and OnBindingContextChanged caches the view model that the handler writes to.
 */
using Xamarin.Forms.Xaml;
using Forms9Patch;
using Xamarin.Forms;
using SyteTra.Core.ViewModels;
using SyteTra.Core.Converters;

namespace SyteTra.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyteTraSolarLunarPage : ContentPageBase
    {
        SyteTraSolarLunarPageViewModel vm;
        /// <summary>
        /// Starts true to match the sun image set in the constructor.
        /// </summary>
        bool _showingSun = true;

        public SyteTraSolarLunarPage()
		{
            InitializeComponent();

            //Make sun/moon image clickable
            sunMoonSwitch.Source = Forms9Patch.ImageSource.FromMultiResource("SyteTra.Core.Resources.SunMoonSwitch.btn_switch_sun");
            var tgr = new TapGestureRecognizer();
            tgr.Tapped += (s, e) =>
            {
                // Flips before choosing the picture, so a first tap sets false and shows the moon.
                _showingSun = !_showingSun;
                if (_showingSun)
                {
                    sunMoonSwitch.Source = Forms9Patch.ImageSource.FromMultiResource("SyteTra.Core.Resources.SunMoonSwitch.btn_switch_sun");
                }
                else
                {
                    sunMoonSwitch.Source = Forms9Patch.ImageSource.FromMultiResource("SyteTra.Core.Resources.SunMoonSwitch.btn_switch_moon");
                }

                // Writes to the view model cached by OnBindingContextChanged.
                vm.ShowingSunrise = _showingSun;
            };
            sunMoonSwitch.GestureRecognizers.Add(tgr);
		}

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The "as" cast gives null when the binding context is another type.
            vm = BindingContext as SyteTra.Core.ViewModels.SyteTraSolarLunarPageViewModel;
        }
    }
}
