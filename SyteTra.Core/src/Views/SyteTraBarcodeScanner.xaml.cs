using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing;
using ZXing.Mobile;

namespace SyteTra.Core.Views {
	public partial class SyteTraBarcodeScanner : ContentPage {
		public SyteTraBarcodeScanner() {
			InitializeComponent();

			// A single space gives the next page's back button a blank title.
			NavigationPage.SetBackButtonTitle(this, " ");

			zxing.IsVisible = true;

			// Frames are analysed every 250 ms, and after a hit another result waits 3000 ms.
			zxing.Options = new MobileBarcodeScanningOptions {
				DelayBetweenAnalyzingFrames = 250,
				DelayBetweenContinuousScans = 3000,
				TryHarder = true
			};

			zxing.OnScanResult += (result) => {
				Device.BeginInvokeOnMainThread(async () => {
					// AnimateFlash only queues the fade, so the result is sent without waiting for
					// it.
					await Task.Run(new Action(AnimateFlash));
					// Subscribers must use this "OnScanResult" key with object and Result types.
					MessagingCenter.Send<object, Result>(this, "OnScanResult", result);
				});
			};
		}

		private void AnimateFlash() {
			Device.BeginInvokeOnMainThread(async () => {
				await flash.FadeTo(1d, 250u, Easing.CubicInOut); // Fade is to full in 250 milliseconds
				// The instant reset makes the flash a brief pulse.
				flash.Opacity = 0;
			});
		}
	}
}
