using System;
using System.Threading.Tasks;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using SyteTra.Core.Interfaces;
using SyteTra.Core.ViewModels;
using Prism.Services;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using SyteTra.Core.Models;

namespace SyteTra.Core.Views
{
    public partial class MainMasterDetail :
        Xamarin.Forms.MasterDetailPage, IMasterDetailPageOptions
    {
        private bool isLandscape;
        private double _width;
        private double _height;

        private bool showHardCardClicked;

        private IConfigService _configService;
        private IPageDialogService _dialogService;
        private ILicenseService _licenseService;

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // this is a simple way to check orientation in a forms app
            // there are more rigorous ways using events, and it might even be possible to do it in Prism somehow out of the box
            // but this will get the job done for now
            if (_width != width && _height != height)
            {
                // screen rotated, either landscape to portrait or the opposite
                isLandscape = (width > height);

                // Stored only when both dimensions change together, so a change to just one of
                // them leaves isLandscape as it was.
                _width = width;
                _height = height;
            }
        }

        public MainMasterDetail(
            IConfigService configService,
            IPageDialogService dialogService,
            ILicenseService licenseService)
        {
            InitializeComponent();

            // Handles iOS11 ContentView position on Master/Detail Page
            On<Xamarin.Forms.PlatformConfiguration.iOS>()
                .SetUseSafeArea(false);

            // setup the hard card button
            _configService = configService;
            _dialogService = dialogService;
            _licenseService = licenseService;
            // The services must be assigned first, because this reads _configService.
            SetHardCardButton();

            // This will close the GOHardCardPage if we rotate in landscape mode
            // We need the hard card to display only in portrait mode
            MessagingCenter.Subscribe<SyteTraHardCardPageViewModel>(this, "RotatedPortrait",
                (sender) =>
                {
                    CloseHardCard();
                });

            // just in case we call this but aren't on the viewModel page for some reason
            MessagingCenter.Subscribe<SyteTraHardCardPage>(this, "RotatedPortrait",
                (sender) =>
                {
                    // Same message from the page itself, so the card closes whichever side sends
                    // it.
                    CloseHardCard();
                });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public void CloseHardCard()
        {
            // Force the device into portrait mode
            if (showHardCardClicked)
            {
                // Forced back to portrait only when the card was opened from the toolbar button.
                DependencyService.Get<IOrientationHandler>().ForcePortrait();
            }

            // close the modal
            Navigation.PopModalAsync();

            // Reset after closing so a later close without the button does not force portrait.
            showHardCardClicked = false;
            SetHardCardButton();
        }

        public bool IsPresentedAfterNavigation
        {
            // Keeps the side menu closed after each navigation.
            get { return false; }
        }

        private void SetHardCardButton()
        {
            if (_configService.Config.ShowHardCard)
            {
                // Clears every toolbar item before adding, so repeated calls never stack duplicate
                // card buttons. When ShowHardCard is off, the toolbar is left untouched.
                if (ToolbarItems.Count > 0)
                {
                    ToolbarItems.Clear();
                }

                ToolbarItems.Add(new ToolbarItem
                {
                    Icon = (FileImageSource)"icon_hard_card",
                    Command = new Command(ShowHardCardCommand)
                });
            }
        }

        public async void ShowHardCardCommand()
        {
            // Trying to break this up a bit
            var storedLicenses = await _licenseService.GetExistingLicensesMini();
            // A null result is treated like an empty list, so it leads to the purchase prompt.
            var anyLicense = storedLicenses != null && storedLicenses.Any();
            var any = storedLicenses != null && storedLicenses.Any(x => x.HasHardCard);

            // No licenses at all
            if (!anyLicense)
            {
                // Ask to purchase a license
                var purchaseLicense = await _dialogService.DisplayAlertAsync(
                    "No Licenses Found",
                    "You don't have a hard card synced to your phone! Click Purchase Now to upgrade your profile to a hard card",
                    "  Purchase Now  ",
                    "  Cancel  ");

                if (purchaseLicense)
                {
                    MessagingCenter.Send(this, "PurchaseLicense");
                }
            }
            // Got at least one license, but no hard card 
            else if (!any)
            {
                // Get them to either Sync their Profile or Buy a license
                var addLicense = await _dialogService.DisplayAlertAsync(
                    "No Hard Card Found",
                    "You don't have a hard card synced to your phone! Click Sync Profile to add a profile with a hard card to this phone.",
                    "  Sync Profile  ",
                    "  Cancel  ");

                if (addLicense)
                {
                    MessagingCenter.Send(this, "AddLicense");
                }
            }
            else // have at least one hard card, let's make sure it's still valid
            {
                // Figure out if any are expired
                List<string> nameList = await GetExpiredLicensesAsync(storedLicenses);

                // This alert does not return. Execution falls through to the all-expired check
                // below.
                if (nameList.Count > 0) // At least one person has no valid license left
                {
                    // Find out if its for one person or more than one
                    string personString;

                    if (nameList.Count == 1)
                    {
                        personString = "All licenses have expired for the following person:";
                    }
                    else
                    {
                        personString = "All licenses have expired for the following people:";
                    }

                    // Join the name list together
                    string names = string.Join("\n", nameList);

                    // Get them to renew the license
                    var renewLicense = await _dialogService.DisplayAlertAsync(
                        "Licenses are expired.",
                        personString + "\n\n" + names + "\n\nPlease click Purchase Now to buy a license.",
                        "  Purchase Now  ",
                        "  Cancel  ");

                    if (renewLicense)
                    {
                        MessagingCenter.Send(this, "PurchaseLicense");
                    }
                }

                // Only when every stored profile has no unexpired license is the card withheld. If
                // just some expired, the alert above is shown and the card still opens afterwards.
                if ((nameList.Count == storedLicenses.Count))
                {
                    // We couldn't find ANY valid hard cards so DON'T show the card
                    return;
                }
                else
                { 
                    // Set before ShowHardCard because the modal page is constructed with this
                    // flag.
                    showHardCardClicked = true;

                    ShowHardCard();
                }
            }
        }

        public async Task<List<string>> GetExpiredLicensesAsync(List<StoredLicenseMini> licenses)
        {
            var expiredLicenses = new List<string>();
            var now = DateTime.Now;

            foreach (var license in licenses)
            {
                // One lookup per stored profile, awaited in turn, so the prompt waits on all of
                // them.
                var cl = await _licenseService.GetCustomerLicenseByID(license.CustomerId);

                // Look for valid licenses
                int count = 0;
                // Stops at the first license that expires after now, so count is only ever 0 or 1.
                // A license expiring exactly at now counts as expired, and the comparison uses
                // local time.
                foreach (var l in cl.Licenses)
                {
                    if (count > 0)
                    {
                        break;
                    }

                    if (DateTime.Compare(l.ExpirationDate, now) > 0)
                    {
                        count += 1;
                    }
                }

                // Found no valid licenses
                if (count == 0)
                {
                    expiredLicenses.Add(license.NameWithId);
                }
            }

            // Dump the ": customerID" part of the name
            var regEx = new Regex(": \\d+$");
            var temp = new List<string>();

            foreach (var name in expiredLicenses)
            {
                // Strips a trailing ": <digits>", e.g. "Sam Lee: 4821" becomes "Sam Lee". Names
                // without that suffix pass through unchanged.
                var t = regEx.Replace(name, "");
                temp.Add(t);
            }

            return temp;
        }


        public void ShowHardCard()
        {
            Navigation.PushModalAsync(new SyteTraHardCardPage(showHardCardClicked));
        }
    }
}
