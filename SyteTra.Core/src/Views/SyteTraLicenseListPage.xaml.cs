/*
 * Builds one button per stored license each time the page appears. Tapping a button writes that
 * license as JSON through the file service and then pushes a view page for it. OnAppearing clears
 * the stack layout, reloads licenses from LicenseService and gives primary-user licenses a border
 * color taken from the app resources. "PrimaryUserUpdated" messages from two view models rerun
 * OnAppearing so the borders refresh.
 */
using System;
using System.Collections.Generic;
using SyteTra.Core.Services;
using Xamarin.Forms;
using Newtonsoft.Json;
using SyteTra.Core.Interfaces;
using Prism.Commands;
using SyteTra.Logging;
using SyteTra.Core.ViewModels;
using SyteTra.Core.Models;



namespace SyteTra.Core.Views
{
		public partial class SyteTraLicenseListPage : ContentPageBase
		{

		List<StoredLicense> storedLicenses;
			
			public List<StoredLicense> StoredLicenses {
				get { return storedLicenses; }
				set {
					// For lists, Equals compares references, so each new list returned by
					// GetStoredLicenses raises the change notification.
					if (Equals (storedLicenses, value))
						return;
					storedLicenses = value;
					OnPropertyChanged ("StoredLicenses");
				}
			}

 		public DelegateCommand<object> LicenseButtonClicked;

				public SyteTraLicenseListPage ()
				{
					InitializeComponent ();
					NavigationPage.SetBackButtonTitle(this, " ");

					MessagingCenter.Subscribe<SyteTraLicenseAddPageViewModel> (this, "PrimaryUserUpdated", (sender) => {

	OnAppearing();
	});
					MessagingCenter.Subscribe<SyteTraLicenseListPageViewModel> (this, "PrimaryUserUpdated", (sender) => {

					OnAppearing();
					});
				}
				protected override void OnAppearing()
				{
				base.OnAppearing ();


				var licensStackLayout = this.FindByName<StackLayout>("LicenseStackLayout");

				// Clearing first keeps repeated OnAppearing calls, including those triggered by
				// messages, from stacking duplicate buttons.
				licensStackLayout.Children.Clear();

				StoredLicenses = GetStoredLicenses ();

				if (StoredLicenses != null) {
					foreach (StoredLicense license in StoredLicenses) {
						Button licenseView = new Button () {
							Text = license.licenseLabel,
						};
						// The field is replaced on each pass of the loop, and each button keeps
						// the command it was given. CommandParameter carries that button's license
						// to the handler.
						LicenseButtonClicked = new DelegateCommand<object> (OnLicenseButtonClicked);

						licenseView.BackgroundColor = Color.White;
						licenseView.CommandParameter = license;
						licenseView.Command = LicenseButtonClicked;
						licenseView.HeightRequest = 48;
						licenseView.Opacity = 0.85;
						licenseView.FontSize = 16;
						licenseView.CornerRadius = 5;
						licenseView.TextColor = Color.Black;
						Color isPrimaryUserColor;
						if (license.isPrimaryUser == true) {
							// The cast needs a Color resource stored under this key, and a missing
							// key throws.
							isPrimaryUserColor = (Color)Xamarin.Forms.Application.Current.Resources ["PrimaryUserButtonBorderColor"];
						} else {
							isPrimaryUserColor = Color.Transparent;
						}
						licenseView.BorderColor = isPrimaryUserColor;
						// Every button gets this width; non-primary licenses draw the border as
						// transparent.
						licenseView.BorderWidth = 2;

						licensStackLayout.Children.Add (licenseView);
					}
				}



			}


			public void OnLicenseButtonClicked(object args)
			{
				// args is the CommandParameter set in OnAppearing, so the cast holds; the same
				// object goes on to the view page.
				SaveCurrentLicenseInfo((StoredLicense)args);
				Navigation.PushAsync(new SyteTraLicenseViewPage(args));

			}

			public void SaveCurrentLicenseInfo(StoredLicense license){
			
				string filename = "currentLicense.json";

				var jsonToSave = JsonConvert.SerializeObject(license);

				DependencyService.Get<IFileService>().SaveFile(filename, jsonToSave);
			}

		public List<StoredLicense> GetStoredLicenses () {
			return LicenseService.GetExistingLicensesStatic ();
		}
	

				}
				}
