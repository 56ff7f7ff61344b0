using System;
using System.Linq;
using SyteTra.Core.Utilities;
using SyteTra.Core.Services;
using SyteTra.Core.ViewModels;
using Plugin.PushNotification;
using Prism.Events;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyteTra.Core.Views
{
    public partial class SyteTraLicenseViewPage : ContentPageBase
    {
        #region private varibles

        private double width;
        private double height;

        readonly ScrollView barcodeScrollView;
        readonly bool ShowNativeView;
        readonly Label customerDetailsPortrait;
        readonly Label customerDetailsHorizontal;
        readonly Label customerNamePortrait;
        readonly Label customerNameHorizontal;
        readonly Button waterfowlBlindsButton;

        #endregion private varibles

        public SyteTraLicenseViewPage(object args)
        {
            InitializeComponent();

            var context = BindingContext;
            NavigationPage.SetBackButtonTitle(this, " ");

            var config = ConfigService.GetLocalConfigurationStatic();
            ShowNativeView = config.NativeLicenseView;
            // The controls are built in code by InitializeComponent.
            barcodeScrollView = BarcodeScrollView;
            barcodeScrollView.IsVisible = ShowNativeView;
            customerDetailsPortrait = CustomerDetailsPortait;
            customerDetailsHorizontal = CustomerDetailsLandscape;
            customerNamePortrait = CustomerNamePortrait;
            customerNameHorizontal = CustomerNameLandscape;
            waterfowlBlindsButton = WaterfowlBlindsButton;

            // Matching is case-insensitive, so any casing of "virginia" in the URL shows the
            // button.
            if (config.Urls["LICENSEDATAURL"].ToLower().Contains("virginia"))
            {
                waterfowlBlindsButton.IsVisible = true;
            }
            else
            {
                waterfowlBlindsButton.IsVisible = false;
            }
        }

        private object LoadLicenseTemplate() => CreateLicenseTemplate().CreateContent();

        private object LoadWaterfowlBlindTemplate() => new dn().LoadDataTemplate();

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            {
                // Runs on every allocation, even when the size is unchanged.
                barcodeScrollView.IsVisible = ShowNativeView;
            }
            // Size allocation can repeat with unchanged dimensions, so labels are toggled only
            // when the size differs from the last one seen. The stored size starts at zero, so the
            // first real allocation always applies.
            if (width != this.width || height != this.height)
            {
                this.width = width;
                this.height = height;

                // A square screen counts as portrait, because equal width and height take the
                // narrow branch.
                if (width > height)
                {

                    customerDetailsPortrait.IsVisible = false;
                    customerDetailsHorizontal.IsVisible = true;
                    customerNamePortrait.IsVisible = false;
                    customerNameHorizontal.IsVisible = true;
                }
                else
                {
                    customerDetailsPortrait.IsVisible = true;
                    customerDetailsHorizontal.IsVisible = false;
                    customerNamePortrait.IsVisible = true;
                    customerNameHorizontal.IsVisible = false;
                }
            }
        }
    }
}
