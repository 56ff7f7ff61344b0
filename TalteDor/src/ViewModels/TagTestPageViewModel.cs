/*
 * Prepares a tag check screen. On each navigation to the page it loads stored licenses and shows a
 * blocking full-page message when there are none. It selects the license automatically when
 * exactly one exists, then tries to get the current position. Finally it loads harvest tags, first
 * refreshing them from the service when a harvest tags URL is configured and the device is online.
 * Position updates and location errors arrive through MessagingCenter subscriptions made in the
 * constructor. Tapping a tag opens the check page with that tag as a navigation parameter.
 */
using SyteTra.Core;
using SyteTra.Core.Models;
using System;
using Xamarin.Forms;
using SyteTra.Core.Interfaces;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Prism.Navigation;
using System.Collections.Generic;
using Prism.Services;
using Xamarin.Forms.Maps;
using Plugin.Connectivity;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Events;

namespace TalteDor.ViewModels
{
    public class TagTestPageViewModel : SyteTra.Core.ViewModels.LocationViewModelBase
    {
        LocationModel _locationModel;
        public LocationModel locationModel
        {
            get => _locationModel;
            set
            {
                if (Equals(_locationModel, value)) return;
                _locationModel = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Starts as an empty collection from the constructor and is replaced as a whole, so
        /// bindings see a new collection rather than item changes.
        /// </summary>
        ObservableCollection<StoredLicenseMini> _existingLicenses;
        public ObservableCollection<StoredLicenseMini> ExistingLicenses
        {
            get => _existingLicenses;
            set
            {
                if (Equals(_existingLicenses, value)) return;
                _existingLicenses = value;
                RaisePropertyChanged();
            }
        }

        StoredLicenseMini _selectedLicense;
        public StoredLicenseMini SelectedLicense
        {
            get => _selectedLicense;
            set
            {
                if (Equals(_selectedLicense, value)) return;
                _selectedLicense = value;
                RaisePropertyChanged();
            }
        }

        ObservableCollection<StoredHarvestTag> _harvestTags;
        public ObservableCollection<StoredHarvestTag> HarvestTags
        {
            get => _harvestTags;
            set
            {
                if (Equals(_harvestTags, value)) return;
                _harvestTags = value;
                RaisePropertyChanged();
            }
        }

        ICommand _onNotchCommand;
        public ICommand OnNotchCommand
        {
            get => _onNotchCommand;
            set
            {
                if (Equals(_onNotchCommand, value)) return;
                _onNotchCommand = value;
                RaisePropertyChanged();
            }
        }

        ILocationService _locationService;
        ILicenseService _licenseService;
        INavigationService _navigationService;
        IPageDialogService _dialogService;

        public TagTestPageViewModel(ILicenseService licenseService, ILocationService locationService, INavigationService navigationService, IPageDialogService dialogService
            , IConfigService configService, IEventAggregator eventAggregator) : base(configService, eventAggregator)
        {
            _licenseService = licenseService;
            _locationService = locationService;
            _navigationService = navigationService;
            _dialogService = dialogService;

            ExistingLicenses = new ObservableCollection<StoredLicenseMini>();

                // Default handler for the full-page message button; DoNavigatedTo swaps in its own
                // handler when no licenses are stored.
                FullPageMessageButtonCommand = new DelegateCommand(OnFullPageMessageOkCommand); //fires when ok button is pressed to clear message

                MessagingCenter.Subscribe<IGeoLocation, Position>(this, "LocationChanged", (sender, args) =>
                {
                    try
                    {
                        // The non-short-circuit & still requires both coordinates to be nonzero,
                        // so a position such as (45.5, 0) is ignored and CurrentPosition keeps its
                        // previous value.
                        if (args.Latitude != 0 & args.Longitude != 0)
                        {
                            CurrentPosition = args;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception while storing the position shows the generic error message
                        // instead of escaping the messaging callback.
                        ShowPrimaryErrorMessage();
                    }

                });

                MessagingCenter.Subscribe<IGeoLocation, Position>(this, "LocationError", (sender, args) =>
                {
                    // The Position payload sent with these error messages is not used.
                    ShowLocationErrorMessage();
                });

                MessagingCenter.Subscribe<IGeoLocation, Position>(this, "LocationServiceNotEnabled", (sender, args) =>
                {
                    ShowLocationServiceErrorMessage();
                });
        }

        StoredHarvestTag _selectedItem;
        public StoredHarvestTag SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Equals(_selectedItem, value)) return;

                // Null assignments are ignored and leave the current tag in place.
                if (value == null) return;

                _selectedItem = value;
                RaisePropertyChanged();
                SelectedItem = null;

                var parameters = new NavigationParameters();
                // The tapped tag travels under the key "harvestTag"; the navigation itself is
                // queued on the main thread.
                parameters.Add("harvestTag", _selectedItem);

                Device.BeginInvokeOnMainThread(async () => { await _navigationService.NavigateAsync("BriveLiomeCheckPage", parameters); });
            }
        }

        /// <summary>
        /// Hides the message and returns to the previously viewed page.
        /// </summary>
        async void OnFullPageMessageOkCommand()
        {
            ShowingFullPageMessage = false;
            await _navigationService.GoBackAsync();//back to last viewed page
        }

        /// <summary>
        /// As async void, this returns to the navigation service before loading finishes, and the
        /// base handler runs first.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            await DoNavigatedTo();
        }

        /// <summary>
        /// Each step depends on the one before: no licenses, or a disabled location service on
        /// Android, ends the method before harvest tags are loaded.
        /// </summary>
        async System.Threading.Tasks.Task DoNavigatedTo()
        {
            List<StoredLicenseMini> tempList = null;
            try
            {
                //get existing licenses

                tempList = await _licenseService.GetExistingLicensesMini();

                // A null result or an exception, which the empty catch swallows, leaves the
                // previous collection in place; on first visit that is the empty one, which leads
                // to the no-licenses message.
                if (tempList != null)
                    ExistingLicenses = new ObservableCollection<StoredLicenseMini>(tempList);
            }
            catch { }

            if (ExistingLicenses?.Count < 1)//no stored licenses
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    FullPageMessageTitle = "No Stored Licenses";
                    FullPageMessageText = "You must have a license stored in order to perform a game check";
                    FullPageMessageButtonText = "OK";
                    FullPageMessageButtonCommand = new DelegateCommand(() => //fires when ok button is pressed to clear message
                    {
                        ShowingFullPageMessage = false;

                        var parameters = new NavigationParameters();
                        parameters.Add("from", "Home");

                        _navigationService.GoBackAsync(); //return to home page
                    });

                    ShowingFullPageMessage = true;
                });
                // Skips location and tag loading entirely while the message is shown.
                return;
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // With two or more licenses nothing is preselected and the choice is left to
                    // the user.
                    if (ExistingLicenses.Count == 1)
                        SelectedLicense = ExistingLicenses[0];
                });
            }

            // A fresh location model is created on every navigation to the page.
            locationModel = new LocationModel();

            if(Device.RuntimePlatform == "Android")
            {
                if (!_locationService.IsLocationEnabled) { ShowLocationServiceErrorMessage(); return; }
            }

            // The && short-circuits, so GetLocationEnabled is not checked when permission is
            // refused; neither failure stops tag loading.
            if (await GetLocationPermission() && GetLocationEnabled()) await locationModel.GetLocation(); //get the current location

            // When the URL is missing or empty, both the refresh and the read of stored tags are
            // skipped, so HarvestTags keeps its earlier value.
            if (!string.IsNullOrEmpty(_configService.Config.GetUrl("HARVESTTAGSURL"))) //nothing to return if missing url
            {
                // When offline, the refresh is skipped but already stored tags are still read
                // below.
                if (CrossConnectivity.Current.IsConnected) //only refresh when connected
                {
                    UserDialogs.Instance.ShowLoading("Updating Harvest Tags...");
                    await _licenseService.RefreshHarvestTags();
                    UserDialogs.Instance.HideLoading();
                }

                List<StoredHarvestTag> tempListTags = _licenseService.GetExistingHarvestTags(); //get the existing harvest tags

                // A null result leaves the previous tag collection unchanged.
                if (tempListTags != null) HarvestTags = new ObservableCollection<StoredHarvestTag>(tempListTags);
            }
        }
    }
}
