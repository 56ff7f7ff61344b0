/*
 * Landscape-only page that sends a "RotatedPortrait" message through MessagingCenter when it is
 * laid out taller than wide and its close button is hidden. The boolean constructor makes that
 * button visible, which stops the message.
 */
using SyteTra.Core.Interfaces;
using SyteTra.Logging;
using Plugin.Settings.Abstractions;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyteTra.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyteTraHardCardPage : ContentPageBase
    {       
        public SyteTraHardCardPage()
        {
            InitializeComponent();
            DependencyService.Get<IOrientationHandler>().ForceLandscape();

            // A single-space title keeps the back button shown on pages pushed above this one
            // without visible text.
            NavigationPage.SetBackButtonTitle(this, " ");
        }

        public SyteTraHardCardPage(bool fromButtonClick) : this()
        {
            // Opening from a button click shows the close button.
            if (fromButtonClick && CloseButton != null)
            {
                CloseButton.IsVisible = true;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // A 400 by 800 allocation counts as portrait.
            if (height > width && !CloseButton.IsVisible)
            {
                MessagingCenter.Send(this, "RotatedPortrait");
            }
        }
    }
}
