/*
 * Shows a list of feeding times for a location and keeps it in step with where the device is or
 * what the user types. The constructor sets up commands and MessagingCenter subscriptions, and
 * fills the list from CoreApp.UserAppData when online. Device location changes go to
 * DrawNewListAsync, which reuses that cache or calls LoadFeedingTimes to fetch for
 * CurrentPosition. Typed locations go through SaveLocation: digits are looked up as a zip code,
 * anything else is geocoded and checked against a bounding box, then LoadSunMoonTimes fetches and
 * caches the result. feedingTimes, CoreApp.UserAppData, SelectedData, ItemList and IsBusy are
 * shared by all these paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;
using SyteTra.Core.ZipcodeInfo;
using SyteTra.Core.Utilities;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using MessagingCenter = Xamarin.Forms.MessagingCenter;
using Xamarin.Forms.Maps;
using Geocoder = Xamarin.Forms.Maps.Geocoder;
using Plugin.Connectivity.Abstractions;
using Plugin.Connectivity;
using SyteTra.Logging.Interfaces;
using System.Collections.ObjectModel;

namespace SyteTra.Core.ViewModels
{
    public class SyteTraFeedingTimesPageViewModel : LocationViewModelBase
    {
        #region Lists
        /// <summary>
        /// Backing list for the page; ItemList and SelectedData are rebuilt from it, and it is
        /// replaced from CoreApp.UserAppData or by LoadFeedingTimes.
        /// </summary>
        private List<FeedingTimesObject> feedingTimes;

        #endregion 

        private IConnectivity _connectivity;
        private WebUtilities webUtil;
        List<FeedingTimesObject> sunmoonTimesData;
        private readonly Geocoder geocoder;
        string LOG_SOURCE = "FEEDING";
        /// <summary>
        /// Latitude and longitude limits for a geocoded position in SaveLocation; for example a
        /// latitude of 51.5 is above top (49.3457868) and is rejected with a prompt for a US city
        /// and state.
        /// </summary>
        double top = 49.3457868;
        double left = -124.7844079;
        double right = -66.9513812;
        double bottom = 24.7433195;
        private INavigationService _navigationService;
        private IPageDialogService _dialogService;
        private ILocationService _locationService;
        private ILogService _logService;

        private DelegateCommand _chengeLocationCommand;
        public DelegateCommand ChangeLocationCommand
        {
            get => _chengeLocationCommand;
            set
            {
                if (Equals(_chengeLocationCommand, value))
                    return;

                _chengeLocationCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _saveNewLocationCommand;
        public DelegateCommand SaveNewLocationCommand
        {
            get => _saveNewLocationCommand;
            set
            {
                if (Equals(_saveNewLocationCommand, value))
                    return;

                _saveNewLocationCommand = value;
                OnPropertyChanged();
            }
        }

        private string _locationUpdateValue = "";
        public string LocationUpdateValue
        {
            get => _locationUpdateValue;
            set
            {
                if (string.Equals(_locationUpdateValue, value, StringComparison.Ordinal))
                    return;

                _locationUpdateValue = value;
                OnPropertyChanged();
            }
        }

        private bool _isChangingLocation;
        public bool IsChangingLocation
        {
            get => _isChangingLocation;
            set
            {
                if (_isChangingLocation == value)
                    return;

                _isChangingLocation = value;
                OnPropertyChanged();
            }
        }

        private bool _changeLocationVisible = true;
        public bool ChangeLocationVisible
        {
            get => _changeLocationVisible;
            set
            {
                if (_changeLocationVisible == value)
                    return;

                _changeLocationVisible = value;
                OnPropertyChanged();
            }
        }

        private string _statusLabelText;
        public string StatusLabelText
        {
            get => _statusLabelText;
            set
            {
                if (string.Equals(_statusLabelText, value, StringComparison.Ordinal))
                    return;

                _statusLabelText = value;
                OnPropertyChanged();
            }
        } 

        private string _locationNameText;
        public string LocationNameText
        {
            get => _locationNameText;
            set
            {
                if (string.Equals(_locationNameText, value, StringComparison.Ordinal))
                    return;

                _locationNameText = value;
                OnPropertyChanged();
            }
        }

        private LocationModel _locationModel;
        public LocationModel locationModel
        {
            get => _locationModel;
            set
            {
                if (Equals(_locationModel, value))
                    return;

                _locationModel = value;
                OnPropertyChanged();
            }
        }

        private FeedingTimesObject _selectedData;
        public FeedingTimesObject SelectedData
        {
            get => _selectedData;
            private set
            {
                if (Equals(_selectedData, value))
                    return;

                _selectedData = value;
                OnPropertyChanged();
            }
        }

        private FeedingTimesObject _selectedItem;
        /// <summary>
        /// Any non-null value is stored, raises a change, then is set straight back to null by the
        /// recursive call, so the property reads null again afterwards.
        /// </summary>
        public FeedingTimesObject SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Equals(_selectedItem, value))
                    return;

                _selectedItem = value;
                OnPropertyChanged();
                if (_selectedItem == null)
                    return;

                SelectedItem = null;
            }
        }

        private ObservableCollection<FeedingTimesObject> _itemList;
        public ObservableCollection<FeedingTimesObject> ItemList
        {
            get => _itemList;
            private set
            {
                if (Equals(_itemList, value))
                    return;

                _itemList = value;
                OnPropertyChanged();
            }
        }
             





        public SyteTraFeedingTimesPageViewModel(ILocationService locationService, SyteTra.Core.Interfaces.IConfigService configService, ILogService logService, INavigationService navigationService, IPageDialogService dialogService, IEventAggregator eventAggregator) : base(configService, eventAggregator)
        {
           
            _navigationService = navigationService;
            _dialogService = dialogService;
            _locationService = locationService;
            _logService = logService;
            _logService.Track(LOG_SOURCE, "Feeding Times Page", null);
            this.PageTitle = "30 Day Feeding Times";
            geocoder = new Geocoder();
            webUtil = new WebUtilities();
           
            SaveNewLocationCommand = new DelegateCommand(SaveLocation);

            ChangeLocationCommand = new DelegateCommand(OnChangeLocationCommand);

            FullPageMessageButtonCommand = new DelegateCommand(OnFullPageMessageButtonCommand);

            // Ignores a position equal to CurrentPosition; otherwise stores it, records it as
            // "lat,long" text and redraws. When CoreApp.UserAppData is already set,
            // DrawNewListAsync reuses it instead of fetching for the new position.
            MessagingCenter.Subscribe<IGeoLocation, Position>(this, "LocationChanged", async (sender, args) =>
            {

                bool isDefaultLocation = false;

                if (CurrentPosition.Latitude == args.Latitude && CurrentPosition.Longitude == args.Longitude)
                    isDefaultLocation = true;

                if (!isDefaultLocation)
                {
                    CurrentPosition = args;
                    CoreApp.UserLocation = string.Format("{0},{1}", args.Latitude, args.Longitude);
                    await DrawNewListAsync();
                }
            });

            MessagingCenter.Subscribe<IGeoLocation, Position>(this, "LocationError", (sender, args) =>
            {
                ShowLocationErrorMessage();
            });

            MessagingCenter.Subscribe<IGeoLocation, Position>(this, "LocationServiceNotEnabled", (sender, args) =>
            {
                ShowLocationServiceErrorMessage();
            });

            locationModel = new LocationModel();

            // If UserAppData is non-null but empty, First() throws, the exception is swallowed,
            // and ItemList stays unset.
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    if (CoreApp.UserAppData != null)
                    {
                        feedingTimes = CoreApp.UserAppData;
                        SelectedData = feedingTimes.First();
                        ItemList = new ObservableCollection<FeedingTimesObject>(feedingTimes);
                    }
                }
                catch (Exception ex)
                {
                    var message = ex.Message;
                }
            }
            else
            {
                ShowNoConnectionErrorMessage();
            }

         
        }

        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // On Android with location services off, only the message is shown and no location is
            // requested.
            if (Xamarin.Forms.Device.RuntimePlatform == "Android" && !this._locationService.IsLocationEnabled)
            {
                ShowLocationServiceErrorMessage();

                return;
            }

            if (await GetLocationPermission())
                await locationModel.GetLocation();
        }

        /// <summary>
        /// Toggles the edit state and starts DrawNewListAsync without awaiting it, so the redraw
        /// may still be running when this returns.
        /// </summary>
        public void OnChangeLocationCommand()
        {
            IsChangingLocation = !IsChangingLocation;
            DrawNewListAsync();
        }

        private async void OnFullPageMessageButtonCommand()
        {
            ShowingFullPageMessage = false;
            await _navigationService.GoBackAsync();
        }

        /// <summary>
        /// Checks ASCII digits only; an empty string returns true, and a value with spaces around
        /// it returns false and so goes to the geocoder.
        /// </summary>
        private bool IsDigitsOnly(string str)
        {
            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                    return false;
            }

            return true;
        }


        /// <summary>
        /// Fetches the list for a given position; the change-location control is hidden while
        /// loading and restored from config afterwards, whether the fetch worked or failed.
        /// </summary>
        public async Task LoadSunMoonTimes(Position newPos)
        {
            List<FeedingTimesObject> sunMoonTimeList = null;

            try
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Loading", MaskType.Black);
                ChangeLocationVisible = false;

                sunMoonTimeList = await CoreApp.AppUtilities.GetFeedingTimes(newPos.Latitude, newPos.Longitude);

                this.sunmoonTimesData = sunMoonTimeList;

                // A null or empty result shows the error; seven or more entries are cached and
                // displayed; one to six entries are neither cached nor shown, leaving the previous
                // list in place.
                if (this.sunmoonTimesData == null || sunmoonTimesData.Count == 0)
                {
                    ShowPrimaryErrorMessage();
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                } else if (sunmoonTimesData != null && sunmoonTimesData.Count >= 7)
                {
                    // The cache must be set before BuildDisplay, because DrawNewListAsync copies
                    // it into feedingTimes.
                    CoreApp.UserAppData = sunmoonTimesData;
                    BuildDisplay(sunmoonTimesData.First());
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                }

                Acr.UserDialogs.UserDialogs.Instance.HideLoading();

                ChangeLocationVisible = _configService.Config.ChangeSunMoonLocation;
            }
            catch (Exception ex)
            {
                // Failures are logged rather than rethrown, so SaveLocation carries on and sets
                // the input text after this returns.
                _logService.Track(LOG_SOURCE, string.Format("{0}", ex), null);
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                ChangeLocationVisible = _configService.Config.ChangeSunMoonLocation;
                await Task.Delay(1);
            }
        }

        /// <summary>
        /// DrawNewListAsync takes its cached branch here, which has no await, so feedingTimes is
        /// already replaced when the next two lines run.
        /// </summary>
        private void BuildDisplay(FeedingTimesObject timesData)
        {
            if (timesData != null)
            {
                DrawNewListAsync();
                SelectedData = timesData;
                ItemList = new ObservableCollection<FeedingTimesObject>(feedingTimes);

                return;
            }
        }

        /// <summary>
        /// Applies the text the user typed as a new location. Blank input just closes the editor
        /// and restores the current city and state text.
        /// </summary>
        public async void SaveLocation()
        {
            List<ZipCodeInfo> resZip = null;

            if (!string.IsNullOrWhiteSpace(LocationUpdateValue))
            {
                try
                {

                    // zip code search
                    if (IsDigitsOnly(LocationUpdateValue))
                    {

                        // The text is parsed as an int, so leading zeros are dropped ("02134" is
                        // sent as 2134) and a digit string too long for an int throws, which the
                        // outer catch logs.
                        resZip = await webUtil.MakeZipCodeInfoWebRequest(Convert.ToInt32(LocationUpdateValue.Trim()));

                        if (resZip == null || resZip.Count == 0)
                        {
                            await _dialogService.DisplayAlertAsync("Unable to find location", "Unable to find the location entered. Please try again.", "Ok");
                            return;
                        }

                        // Only the first zip code of the first result is used.
                        var newPos = new Position(Convert.ToDouble(resZip[0].Zipcodes[0].Latitude), Convert.ToDouble(resZip[0].Zipcodes[0].Longitude));
                        var zipcode = resZip[0].Zipcodes[0].ZipcodeZipcode;

                        _logService.Track(LOG_SOURCE, "Called OnChangeLocationCommand", null);

                        // If a load is already running, nothing is fetched, but the editor is
                        // still toggled closed below.
                        if (!IsBusy)
                        {
                            IsBusy = true;

                            await LoadSunMoonTimes(newPos);

                            IsBusy = false;

                            // Replaces the typed text with the zip code of the result that was
                            // loaded.
                            this.LocationUpdateValue = zipcode.ToString();


                            ItemList = new ObservableCollection<FeedingTimesObject>(feedingTimes);
                        }


                    }
                    else
                    {
                        IEnumerable<Position> nonZipCode = null;
                        //non zip code search
                        nonZipCode = await geocoder.GetPositionsForAddressAsync(LocationUpdateValue);

                        // Not-found paths return here, skipping the toggle at the end, so the
                        // editor stays open for another try.
                        if (nonZipCode.Count() == 0) //no results returned
                        {
                            await _dialogService.DisplayAlertAsync("Unable to find location", "Unable to find the location entered. Please try again.", "Ok");
                            return;
                        }

                        Position result = nonZipCode.FirstOrDefault();

                        // A result outside the box clears the input and loads nothing.
                        if (result.Latitude < bottom || result.Latitude > top || result.Longitude < left || result.Longitude > right)
                        {
                            _logService.Track(LOG_SOURCE, "Attempted to go out of bounds location (nonUS)", null);
                            await _dialogService.DisplayAlertAsync("Please Specify a US City and State", "Formatted: City, State", "Ok");

                            this.LocationUpdateValue = "";
                        }
                        else
                        {
                            _logService.Track(LOG_SOURCE, "Called OnChangeLocationCommand", null);

                            if (!IsBusy)
                            {
                                IsBusy = true;

                                await LoadSunMoonTimes(result);

                                IsBusy = false;

                                // Shows the city and state of the first entry after loading;
                                // SelectedData is only replaced when seven or more entries came
                                // back.
                                this.LocationUpdateValue = SelectedData.CityStateString;

                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    _logService.Track(LOG_SOURCE, string.Format("{0}", ex), null);
                    _logService.Track(LOG_SOURCE, "Error pulling coordinates", null);
                }

                // Runs after both the zip code and the geocoder searches, including when an
                // exception was caught, and closes the editor by flipping IsChangingLocation.
                OnChangeLocationCommand();
            }
            else
            {
                OnChangeLocationCommand();

                LocationUpdateValue = SelectedData?.CityStateString;
            }




        }

        /// <summary>
        /// Fetches the list for CurrentPosition and, with seven or more entries, caches it, selects
        /// the first entry and rebuilds ItemList.
        /// </summary>
        public async Task LoadFeedingTimes()
        {
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Loading", MaskType.Black);
            try
            {
                feedingTimes = await CoreApp.AppUtilities.GetFeedingTimes(CurrentPosition.Latitude, CurrentPosition.Longitude);
            }
            catch
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                throw;
            }

            if (feedingTimes == null || feedingTimes.Count == 0)
            {
                ShowPrimaryErrorMessage();
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
            else if (feedingTimes != null && feedingTimes.Count >= 7)
            {
                CoreApp.UserAppData = feedingTimes;
                SelectedData = feedingTimes.First();
                ItemList = new ObservableCollection<FeedingTimesObject>(feedingTimes);
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
            else
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Uses the cached list when there is one and fetches only when the cache is null; any
        /// exception, including one rethrown by LoadFeedingTimes, ends in the primary error
        /// message.
        /// </summary>
        public async Task DrawNewListAsync()
        {
            try
            {
                if (CoreApp.UserAppData != null)
                {
                    // This branch updates feedingTimes and SelectedData but not ItemList; callers
                    // such as BuildDisplay rebuild ItemList themselves.
                    feedingTimes = CoreApp.UserAppData;
                    SelectedData = feedingTimes.First();
                    return;
                }

                await LoadFeedingTimes(); 

            }
            catch (Exception ex)
            {
                ShowPrimaryErrorMessage();
            }

        }

    }
}
