/*
 * Turns the customer info passed in navigation into a 300-by-300 QR code view, holding either the
 * text as given or an encoded form of the customer id, depending on the licensing config.
 * OnNavigatedTo does all the work: it reads the "customerInfo" parameter, sends it through
 * EncryptBarcode when encryption is on, stores the result in CustomerInfo and then builds the
 * barcode view from that text.
 */
using System;
using SyteTra.Core.Interfaces;
using Prism.Events;
using ZXing.Net.Mobile.Forms;
using Prism.Navigation;
using Xamarin.Forms;
using System.Linq;
using Newtonsoft.Json;

namespace SyteTra.Core.ViewModels
{
	public class SyteTraQRCodePageViewModel : ViewModelBase
	{   
		private ZXingBarcodeImageView _barcode;
		
		public ZXingBarcodeImageView barcode
		{
			get { return _barcode; }
			private set
			{
				if (Equals(_barcode, value))
					return;
				_barcode = value;
				OnPropertyChanged();
			}
		}
		private string _customerInfo;
		
		public string CustomerInfo
		{
			get { return _customerInfo; }
			private set
			{
				if (string.Equals(_customerInfo, value))
					return;

				_customerInfo = value;
				OnPropertyChanged();
			}
		}
		
		public SyteTraQRCodePageViewModel(IConfigService configService, IEventAggregator eventAggregator) : base(configService, eventAggregator){}
		public override void OnNavigatedTo(NavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);
			if (parameters == null)
				return;
			if (parameters.ContainsKey("customerInfo"))
			{
				var customerInfo = parameters["customerInfo"].ToString();
				if(_configService.Config.LicensingConfig.EncryptBarcode)
				{
					// Only the text before the first comma is used as the id; with no comma the
					// whole string is taken, and Convert.ToInt32 throws if that text is not an
					// integer.
					var customerId = customerInfo.Split(',')[0];
					CustomerInfo = EncryptBarcode(Convert.ToInt32(customerId));
				}
				else
				{
					CustomerInfo = customerInfo;
				}
				
				// The view is assigned first, which raises its change notification, and is then
				// configured in place, with the barcode value set last from CustomerInfo.
				barcode = new ZXingBarcodeImageView
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					AutomationId = "zxingBarcodeImageView"
				};
				barcode.BarcodeFormat = ZXing.BarcodeFormat.QR_CODE;
				barcode.BarcodeOptions.Width = 300;
				barcode.BarcodeOptions.Height = 300;
				barcode.BarcodeOptions.Margin = 10;
				barcode.BarcodeValue = CustomerInfo;
			}
		}
		
		/// <summary>
		/// XORs the id with a fixed mask, writes the result as decimal text, Base64-encodes its
		/// UTF-8 bytes and reverses the characters. The result is then inserted into the configured
		/// EncryptionFormat, or used on its own when that format is null or empty.
		/// </summary>
		private string EncryptBarcode(int customerId)
		{
			//xor customer id
			int mask = 161582093;
			int encryption = customerId ^ mask;
			//convert encryption to base64, then char array
			//then reverse the char array and convert back to string
			string reverse =new string(System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(encryption.ToString())).ToCharArray().Reverse().ToArray());
			return string.Format(!string.IsNullOrEmpty(_configService.Config.LicensingConfig.EncryptionFormat) ? _configService.Config.LicensingConfig.EncryptionFormat : "{0}", reverse);
		}
	}
}
