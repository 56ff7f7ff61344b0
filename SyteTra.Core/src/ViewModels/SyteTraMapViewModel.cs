/*
 * Lets the user pick a location on a map and passes it back to the previous page. On construction
 * it centres the map on the device location when online, or on a fixed default position when
 * offline, and drops a single pin there. Positions sent by the custom map renderer replace the
 * pin, and the first non-zero location fix re-centres the map once. When the page is left, the
 * first pin's position, or the default if there is none, goes into the navigation parameters as
 * GPSCoordinates.
 */
using System;
using System.Collections.Generic;
using SyteTra.Core.Interfaces;
using Prism.Commands;
using SyteTra.Core.Models;
using System.Collections.ObjectModel;
using Xamarin.Forms.Maps;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;
using Plugin.Media;
using Plugin.Connectivity;
using SyteTra.Logging.Interfaces;

namespace SyteTra.Core.ViewModels
{
    public class SyteTraMapViewModel : LocationViewModelBase
    {
        IFormsService _formsService;
        ILogService _logService;
        INavigationService _navigationService;
        ILocationService _locationService;

        string LOG_SOURCE = "MapPage";


        private MapType _Mode;
        public MapType Mode
        {
            get { return _Mode; }
            set { SetProperty(ref _Mode, value); }
        }

        private DelegateCommand<string> _ChangeModeCommand;
        public DelegateCommand<string> ChangeModeCommand
        {
            get { return _ChangeModeCommand; }
            private set { SetProperty(ref _ChangeModeCommand, value); }
        }

        private MapConfig _ConfigMap;
        public MapConfig ConfigMap
        {
            get { return _ConfigMap; }
            private set { SetProperty(ref _ConfigMap, value); }
        }


        private PageConfig _Config;
        public PageConfig Config
        {
            get { return _Config; }
            private set { SetProperty(ref _Config, value); }
        }

        private Config _AppConfig;
        public Config AppConfig
        {
            get { return _AppConfig; }
            private set { SetProperty(ref _AppConfig, value); }
        }

        /// <summary>
        /// Filled from the location service after the permission check, then overwritten on
        /// navigation away from the first pin or the default position.
        /// </summary>
        Position _HarvestCoordinates;
        public Position HarvestCoordinates
        {
            get {
                return _HarvestCoordinates; }
            set { SetProperty(ref _HarvestCoordinates, value); }
        }

        /// <summary>
        /// Used in place of a real fix when there is no internet connection, and as the result when
        /// no pin exists on leaving.
        /// </summary>
        Position DefaultPosition = new Position(36.162663, -86.781601);//default position for now



        public event EventHandler<MapTapEventArgs> Tapped;

        private LocationModel _locationModel;
        public LocationModel locationModel
        {
            get { return _locationModel; }
            set { SetProperty(ref _locationModel, value); }
        }

        /// <summary>
        /// setPin rebuilds this list with exactly one entry when it is called with the default
        /// position.
        /// </summary>
        private ObservableCollection<ILocationViewModel> _Items;
        public ObservableCollection<ILocationViewModel> Items
        {
            get { return _Items; }
            private set { SetProperty(ref _Items, value); }
        }

        private DelegateCommand _GetGPSCommand;
        public DelegateCommand GetGPSCommand
        {
            get { return _GetGPSCommand; }
            set { SetProperty(ref _GetGPSCommand, value); }
        }

        private CustomMap _Map;
        public CustomMap Map
        {
            get { return _Map; }
            private set { SetProperty(ref _Map, value); }
        }

        /// <summary>
        /// Becomes true after the first non-zero LocationChanged fix, so later fixes no longer move
        /// the map or the pin.
        /// </summary>
        public bool isInitialized;

        public async void GetInitialLocation()
        {
            await locationModel.GetLocation();
        }

        public SyteTraMapViewModel
        (
            IFormsService formsService,
            ILogService logService,
            IEventAggregator eventAggregator,
            Interfaces.IConfigService configService,
            INavigationService navigationService,
            ILocationService locationService) : base(configService, eventAggregator)
        {

            _locationService = locationService;
            _formsService = formsService;
            _logService = logService;
            _navigationService = navigationService;
            isInitialized = false;

            GetGPSCommand = new DelegateCommand(ClickGetCoordinates);
            ChangeModeCommand = new DelegateCommand<string>(OnChangeModeCommand);
            AppConfig = configService.GetLocalConfiguration();
            Map = new CustomMap();
            locationModel = new LocationModel();
            // SetCurrentLocation is async void, so the subscriptions below are registered before
            // the location lookup finishes. Its exceptions are handled inside it.
            SetCurrentLocation();
            _logService.LogDebug(LOG_SOURCE, "Navigated to MapViewModel");
           
            MessagingCenter.Subscribe<ICustomMapRenderer, Position>(this, "SendPosition", (sender, arg) =>
            {
                _logService.LogDebug(LOG_SOURCE, "Hit messagingcenter subscription");
                // Every position sent by the renderer replaces the single pin and zooms to it.
                setPin(new Position(arg.Latitude, arg.Longitude));
            });

            MessagingCenter.Subscribe<IGeoLocation, Position>(this, "LocationChanged", (sender,arg) =>
            {

                // Only a fix of exactly (0, 0) is skipped. For example, (0, 5) passes because its
                // longitude is non-zero.
                if (arg.Latitude != 0 || arg.Longitude != 0)
                {
                    if (!isInitialized)
                    {
                        locationModel.Location = arg;
                        SetCurrentLocation();
                        isInitialized = true;
                    }                        
                }

            });


            // Runs alongside SetCurrentLocation. Each of them can set the pin, and whichever
            // finishes last decides what is shown.
            SetupLocationPermission();  

            

        }

        void OnChangeModeCommand(string mode)
        {
            // Matching ignores case through ToUpper, so "satellite" selects Satellite. Any other
            // string, such as "terrain", falls through to Street.
            switch (mode.ToUpper())
            {
                case "HYBRID":
                    Map.MapType = MapType.Hybrid;
                    break;

                case "SATELLITE":
                    Map.MapType = MapType.Satellite;
                    break;

                case "STREET":
                default:
                    Map.MapType = MapType.Street;
                    break;

            }

        }



        /// <summary>
        /// Centres the map and places the pin. It uses locationModel's fix when connected and
        /// DefaultPosition otherwise.
        /// </summary>
        public async void SetCurrentLocation()
        {
            try
            {
                 Position pos;

                if (CrossConnectivity.Current.IsConnected)
                {
                    _logService.LogDebug(LOG_SOURCE, "User has internet connection");
                    await locationModel.GetLocation();
                    pos = locationModel.Location;
                } else
                {
                    _logService.LogDebug(LOG_SOURCE, "User does not have internet connection");
                    pos = DefaultPosition;
                }

                 


                // Frames a 20-mile radius first. The setPin call then narrows this to 1 mile
                // around the same point.
                Map.MoveToRegion(MapSpan.FromCenterAndRadius(pos, Distance.FromMiles(20)));

                
                //Insert or replace the current position as the center of the map
                setPin(pos);
            }
            catch (Exception)
            {
                // Catching here matters because exceptions from an async void method cannot be
                // caught by its caller. Any failure, including in the location lookup, only shows
                // the generic error.
                ShowPrimaryErrorMessage();
            }
        }


        public async void SetupLocationPermission()
        {


            try
            {
            // When permission is denied, neither HarvestCoordinates nor Items changes.
            bool hasPermission = await GetLocationPermission();
            if (hasPermission)
            {
                Position initPos = await _locationService.GetCurrentPosition();
                HarvestCoordinates = initPos;
                // setPin replaces the bound Items collection, so it is run on the main thread
                // after the awaited calls.
                Device.BeginInvokeOnMainThread(() =>
                {
                    setPin();
                });

            }
            }
            catch (Exception)
            {
                ShowPrimaryErrorMessage();
            }
        }



        /// <summary>
        /// Works in two modes. With the default position it rebuilds Items from HarvestCoordinates
        /// and leaves the map alone. With any other position it makes that position the map's only
        /// pin and zooms to it.
        /// </summary>
        public void setPin(Position x = default(Position))
        {

            // Position's default is latitude 0, longitude 0, so a real position at exactly (0, 0)
            // also takes this branch.
            if (x == default(Position))
            {
                Items = new ObservableCollection<ILocationViewModel>(new List<ILocationViewModel> {
                        new LocationViewModel
                        {
                            Command = null,
                            Description = HarvestCoordinates.Latitude.ToString() +", "+HarvestCoordinates.Longitude.ToString(),
                            Latitude = HarvestCoordinates.Latitude,
                            Longitude = HarvestCoordinates.Longitude,
                            Title = "Deer Killed at this Location"
                        }
                    });
                return;
            }


            var pin = new CustomPin
            {
                Position = x,
                Label = "Deer was killed at this location",
                Type = PinType.Place

            };

            // Clearing first keeps the map at one pin at most.
            if (Map.Pins.Count > 0)
            {
                Map.Pins.Clear();
            }

            // CustomPins and Pins both receive the same pin instance.
            Map.CustomPins = new List<CustomPin> { pin };

            Map.Pins.Add(pin);

            Map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(x.Latitude, x.Longitude), Distance.FromMiles(1)));
        }

        public void ClickGetCoordinates()
        {
            // GoBackAsync is not awaited. Going back runs OnNavigatedFrom, which records the pin's
            // coordinates.
            _navigationService.GoBackAsync();
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);            

            //return to the card page, with the gps coordinates
            if (Map.Pins.Count > 0)
            {
                // Pins[0] is the single pin setPin leaves on the map.
                HarvestCoordinates = Map.Pins[0].Position;
            } else
            {
                HarvestCoordinates = DefaultPosition;
            }
            
                if (parameters == null)
                    parameters = new NavigationParameters();
            
            // Stored under the key GPSCoordinates.
            parameters.Add("GPSCoordinates", HarvestCoordinates);
        }


        private void ClearPin()
        {
            // Passing the default position sends setPin down its Items branch, so Map.Pins is left
            // unchanged.
            setPin(default(Position));
        }

    }
}
