/*
 * Finds mentors near the device and shows them as map pins. On navigation the page checks that
 * location services are on (Android only) and that permission is granted. It then reads the
 * current position and fetches mentor data for that latitude and longitude. The response is kept
 * in powderhookData and turned into one LocationViewModel per entry in Items, each pin carrying
 * PinCommand. Tapping a pin looks its entry up by id in powderhookData and navigates to
 * SyteTraMentorDetailsPage with that entry under the "mentor" key.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using SyteTra.Core.Interfaces;
using Xamarin.Forms.Maps;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SyteTra.Core.Models.Powderhook;
using Prism.Commands;
using SyteTra.Logging;
using SyteTra.Logging.Interfaces;
using SyteTra.Core.Models;

namespace SyteTra.Core.ViewModels
{
    public class SyteTraMentorsPageViewModel : LocationViewModelBase
    {

        INavigationService _navigationService;
        IPageDialogService _dialogService;
        ILocationService _locationService;
		ILogService _logService;

        /// <summary>
        /// Written by LoadMentors and read by LoadMapPins and NavigateToPage. Pins exist only after
        /// it is set, so a tap always finds it filled.
        /// </summary>
        PowderhookResponse powderhookData;

        LocationModel _focusItem;
        public LocationModel locationModel
        {
            get { return _focusItem; }
            set
            {
                if (Equals(_focusItem, value))
                {
                    return;
                }

                _focusItem = value;
                OnPropertyChanged(nameof(locationModel));
            }
        }

        /// <summary>
        /// Shared by every pin, so a tap on any pin calls OnPinCommand with that pin's own view
        /// model.
        /// </summary>
        DelegateCommand<ILocationViewModel> _pinCommand;
        public DelegateCommand<ILocationViewModel> PinCommand
        {
            get { return _pinCommand; }
            private set
            {
                if (Equals(_pinCommand, value))
                {
                    return;
                }

                _pinCommand = value;
                OnPropertyChanged(nameof(PinCommand));
            }
        }

        ObservableCollection<ILocationViewModel> _items;
        public ObservableCollection<ILocationViewModel> Items {
            get { return _items; }
            // The collection is replaced as a whole rather than mutated, so bound views get one
            // notification per load.
            private set
            {
                if (Equals(_items, value))
                {
                    return;
                }

                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        bool _showMap;
        public bool ShowMap 
        {
            get { return _showMap; }
            set
            {
                if (_showMap == value)
                {
                    return;
                }

                _showMap = value;
                OnPropertyChanged(nameof(ShowMap));
            }
        }

        MapConfig _config;
        public MapConfig Config
        {
            get {return _config;}
            private set
            {
                if (Equals(_config, value))
                {
                    return;
                }

                _config = value;
                OnPropertyChanged(nameof(Config));
            }
        }

        Position _position;
        public Position currentPosition 
        {
            get { return _position; }
            set
            {
                // Position is a value type compared by its coordinates, so re-reading an unchanged
                // location raises no notification.
                if (_position == value)
                {
                    return;
                }

                _position = value;
                OnPropertyChanged(nameof(currentPosition));
            }
        }

        public SyteTraMentorsPageViewModel(
            ILocationService locationService,
            IConfigService configService,
            ILogService logService,
            INavigationService navigationService,
            IPageDialogService dialogService,
            IEventAggregator eventAggregator) : base(configService, eventAggregator)
        {
            _navigationService = navigationService;
            _dialogService = dialogService;

            _locationService = locationService;
			_logService = logService;

            // Wired before any navigation, because LoadMapPins hands this same instance to every
            // pin.
            PinCommand = new DelegateCommand<ILocationViewModel>(OnPinCommand);
        }

        public async override void OnNavigatedTo(NavigationParameters parameters) {
            base.OnNavigatedTo(parameters);

            // Other platforms skip this check and go straight to the permission request. The
            // return means no position is read and nothing loads.
            if(Device.RuntimePlatform == "Android" && !_locationService.IsLocationEnabled) {
                //display location services error message
                ShowLocationServiceErrorMessage();
                return;
            }

            // When permission is refused, nothing loads and ShowMap stays false.
            if(await GetLocationPermission()) {
                // The position must be read before LoadMentors, because that method queries by
                // currentPosition.
                currentPosition = await _locationService.GetCurrentPosition();
                // LoadMentors is async void and is not awaited, so OnNavigatedTo returns before
                // the mentors arrive.
                LoadMentors();
            }
        }

        /// <summary>
        /// Any exception from the fetch, the pin building or the alert is only written to debug
        /// output, and the map stays hidden.
        /// </summary>
        async void LoadMentors() {
            try {
                // fetch locations from powderhook data source
                var list = await CoreApp.AppUtilities.GetMentorLocations(currentPosition.Latitude, currentPosition.Longitude);
                powderhookData = list;

                // A null response or a null data list shows the alert. A non-null but empty list
                // still shows the map, with zero pins.
                if(powderhookData != null && powderhookData.data != null) {
                    // set locations to display on map
                    await LoadMapPins();
                    ShowMap = true;
                } else {
                    //display message saying there are no locations nearby
                    await _dialogService.DisplayAlertAsync("No Mentors Found", "There are no Mentors available near your current location", "Okay");
                }
            } catch(Exception e) {
                Debug.WriteLine(e);
            }
        }

        async Task LoadMapPins() {
            // Pins are collected in a plain list first so that Items is assigned once.
            var items = new List<ILocationViewModel>();
            foreach (Data d in powderhookData.data) {
                // Missing coordinates fall back to the device position. A mentor with latitude
                // null and longitude -105.2 is pinned at the device's latitude and -105.2.
                items.Add(new LocationViewModel {
                    Id = d.id,
                    Latitude = d.latitude ?? currentPosition.Latitude,
                    Longitude = d.longitude ?? currentPosition.Longitude,
                    Title = d.name,
                    Command = PinCommand,
                    Description = d.camp_link
                });
            }

            Items = new ObservableCollection<ILocationViewModel>(items);
        }

        async void OnPinCommand(ILocationViewModel vm) {
            await NavigateToPage(vm);
        }

        async Task NavigateToPage(ILocationViewModel vm) {
            NavigationParameters parameters = new NavigationParameters();
            // Matching is by id. With duplicate ids the first entry wins, and with no match null
            // is passed.
            parameters.Add("mentor", powderhookData.data.FirstOrDefault(x => x.id == vm.Id));
            // The "mentor" key must match the key SyteTraMentorDetailsPageViewModel.OnNavigatedTo
            // reads.
            await _navigationService.NavigateAsync("SyteTraMentorDetailsPage", parameters);
        }
    }
}
