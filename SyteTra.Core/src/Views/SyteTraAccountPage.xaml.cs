using System;
using System.Collections.Generic;
using System.Linq;
using ModernHttpClient;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using SyteTra.Core.ViewModels;
using SyteTra.Core.Models;
using Microsoft.Practices.Unity;
using SyteTra.Core.Controls;
using SyteTra.Core.Interfaces;

using Prism.Commands;
using SyteTra.Core.Services;
using Newtonsoft.Json;

using Prism.Behaviors;

using Microsoft.AppCenter.Crashes;

namespace SyteTra.Core.Views   
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyteTraAccountPage : ContentPageBase
    {
        public DelegateCommand<object> LicenseButtonClicked;

        public List<StoredLicense> StoredLicenses
        {
            // set to check if license has been added to list.
            set
            {
                // Equals on a List compares references, so a new list with the same contents still
                // raises the change.
                if (Equals(storedLicenses, value))
                    return;

                storedLicenses = value;
                OnPropertyChanged();
            }

            get { return storedLicenses; }
        }

        List<StoredLicense> storedLicenses;


        public SyteTraAccountPage()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, " ");

            // must subscribe to messagingcenter of lic add page and restart navigation to this page to refresh
            MessagingCenter.Subscribe<SyteTraLicenseAddPageViewModel>(this, "PrimaryUserUpdated",
                (SyteTraLicenseAddPageViewModel sender) =>
                {
                    // OnAppearing is called directly so the license buttons are rebuilt while the
                    // page is already showing.
                    OnAppearing();

                });

            // The message name is the same as above but the sender type differs, so each view
            // model needs its own subscription.
            MessagingCenter.Subscribe<SyteTraAccountPageViewModel>(this, "PrimaryUserUpdated",
                (SyteTraAccountPageViewModel sender) =>
                {
                    // app reset so refresh this page
                    OnAppearing();
                });

            NavigationPage.SetBackButtonTitle(this, " ");
        }

        protected override void OnAppearing()
        {
            // this gets called when we navigate to account page which is good
            // but it doesnt get called when logging out which is bad
            // so I have to use PRIMARY_USER_UPDATED messaging central properly to listen for specific updates

            base.OnAppearing();
            StackLayout licenseStackLayout = (StackLayout)this.FindByName("LicenseStackLayout");

            // Clear first because OnAppearing also runs from the message handlers, so without this
            // each refresh would add a second set of buttons.
            licenseStackLayout.Children.Clear();

            // can't call async from here so http calls moved to AFLVM
            StoredLicenses = GetStoredLicenses(); // sets storedLicenses to member variable


            // When this is null the layout stays empty after the clear above.
            if (StoredLicenses != null)
            {
                // Build the buttons:
                foreach (StoredLicense license in StoredLicenses)
                {
                    Button licenseButton = new Xamarin.Forms.Button();
                    licenseButton.Text = license.licenseLabel;

                    // Each button gets a new command that calls the same handler, and the field
                    // ends up holding the last one. The license is told apart only by
                    // CommandParameter.
                    LicenseButtonClicked = new DelegateCommand<object>(this.OnLicenseButtonClicked);

                    licenseButton.BackgroundColor = Xamarin.Forms.Color.White;

                    licenseButton.CommandParameter = license;
                    licenseButton.Command = LicenseButtonClicked;

                    licenseButton.HeightRequest = 48;
                    licenseButton.Opacity = 0.85;
                    licenseButton.FontSize = 16;
                    licenseButton.CornerRadius = 5;
                    licenseButton.TextColor = Xamarin.Forms.Color.Black;

                    // Every button gets BorderWidth 2, and non-primary ones use a transparent
                    // border, so all buttons keep the same size.
                    var defaultBorderColor = license.isPrimaryUser ? (Color)Application.Current.Resources["PrimaryUserButtonBorderColor"] : Color.Transparent;

                    licenseButton.BorderColor = defaultBorderColor;
                    licenseButton.BorderWidth = 2;

                    licenseStackLayout.Children.Add(licenseButton);
                }
            }

        }

        public void OnLicenseButtonClicked(object args)
        {
            // The license is saved before the push because the view page reads the selection from
            // currentLicense.json.
            SaveCurrentLicenseInfo((StoredLicense)args);
            this.Navigation.PushAsync(new SyteTraLicenseViewPage(args));
        }


        // Helper:
        public void SaveCurrentLicenseInfo(StoredLicense license)
        {
            // this is to be used by LicenseViewPage to set the selected license for status
            string filename = "currentLicense.json";

            var myFileInterface = DependencyService.Get<IFileService>();
            // This overwrites the previous selection, so only the last tapped license is kept.
            myFileInterface.SaveFile(filename, JsonConvert.SerializeObject(license));
        }

        public List<StoredLicense> GetStoredLicenses()
        {
            // these need to be static, converting this call to return a list

            return LicenseService.GetExistingLicensesStatic();

        }


        /// <summary>
        /// This only swaps the tab colors. The bound FilterButtonCommand with parameter 0 does the
        /// switch itself.
        /// </summary>
        void Handle_Clicked_0(object sender, System.EventArgs e)
        {
            LicenseButton.TextColor =
                (Color) Application.Current.Resources["PrimaryButtonTextColor"];
            LicenseButton.BackgroundColor =
                (Color)Application.Current.Resources["PrimaryButtonBackgroundColor"];

            PermitButton.TextColor =
                (Color)Application.Current.Resources["SecondaryButtonTextColor"];
            PermitButton.BackgroundColor =
                (Color)Application.Current.Resources["SecondaryButtonBackgroundColor"];
        }

        void Handle_Clicked_1(object sender, System.EventArgs e)
        {
            LicenseButton.TextColor =
                (Color)Application.Current.Resources["SecondaryButtonTextColor"];
            LicenseButton.BackgroundColor =
                (Color)Application.Current.Resources["SecondaryButtonBackgroundColor"];

            PermitButton.TextColor =
                (Color)Application.Current.Resources["PrimaryButtonTextColor"];
            PermitButton.BackgroundColor =
                (Color)Application.Current.Resources["PrimaryButtonBackgroundColor"];
        }
    }
}
