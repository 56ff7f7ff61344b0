using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms.Maps;
using Prism.Commands;
using Prism.Navigation;
using Newtonsoft.Json.Linq;
using System.IO;
using SyteTra.Core.Models;
using Prism.Services;
using Newtonsoft.Json;
using Plugin.Connectivity;
using SyteTra.Core.Interfaces;
using SyteTra.Logging.Interfaces;
using SyteTra.Core.Services;
using Prism.Events;
using Xamarin.Forms;

namespace SyteTra.Core.ViewModels
{
    /// <summary>
    /// Page view model for the map list page. This page displays a Google Map showing any locations of interest as
    /// configured in the SyteTraConfig.json.
    /// 
    /// This view model contains all the business logic for displaying the list of locations, with responsibility for
    /// loading the configuration based on the page parameter, internet verification for data content and implementing
    /// the custom tap event for each pin.
    ///
    /// The view model is bound to the Xamarin SyteTraMapPage, which automatically renders a platform specific map,
    /// and populates the map with any viewmodels in the Items collection instance.
    /// </summary>
    public class SyteTraMapPageViewModel : LocationViewModelBase
    {
        #region fields

        /// <summary>
        /// The map pins log source name.
        /// </summary>
        private string LOG_SOURCE = "MAP_PAGE";
        private INavigationService _navigationService;
        private IPageDialogService _dialogService;
        private ILogService _logService;
        private ILocationService _locationService;

        #endregion

        #region properties

        ///<summary>
        ///Gets or sets the <see cref="Xamarin.Forms.Maps.MapType"/>.
        ///</summary>
        private MapType myProperty;
        public MapType Mode
        {
            get { return myProperty; }
            set
            {
                // An unchanged value raises no PropertyChanged, so the bound map does not redraw
                // for a repeated mode. The other setters follow the same rule.
                if (myProperty == value)
                    return;

                myProperty = value;
                OnPropertyChanged(nameof(Mode));
            }
        }

        ///<summary>
        ///Gets or sets the <see cref="LocationModel"/> for the page.
        ///</summary>
        private LocationModel _locationModel;
        public LocationModel locationModel
        {
            get { return _locationModel; }
            set
            {
                if (object.Equals(_locationModel, value))
                    return;

                _locationModel = value;
                OnPropertyChanged(nameof(locationModel));
            }
        }

        ///<summary>
        ///Gets or sets the <see cref="DelegateCommand"/> for a pin `tap`.
        ///</summary>
        private DelegateCommand<IMapPinViewModel> _pinCommand;
        public DelegateCommand<IMapPinViewModel> PinCommand
        {
            get { return _pinCommand; }
            private set
            {
                if (object.Equals(_pinCommand, value))
                    return;

                _pinCommand = value;
                OnPropertyChanged(nameof(PinCommand));
            }
        }

        ///<summary>
        ///Gets or sets the <see cref="DelegateCommand"/> for the map `mode` commands.
        ///</summary>
        private DelegateCommand<string> _changeModeCommand;
        public DelegateCommand<string> ChangeModeCommand
        {
            get { return _changeModeCommand; }
            private set
            {
                if (object.Equals(_changeModeCommand, value))
                    return;

                _changeModeCommand = value;
                OnPropertyChanged(nameof(ChangeModeCommand));
            }
        }

        ///<summary>
        ///Gets or sets the <see cref="SyteTra.Core.Models.MapConfig"/> used to get page configuration settings.
        ///</summary>
        private MapConfig _config;
        public MapConfig Config
        {
            get { return _config; }
            private set
            {
                if (object.Equals(_config, value))
                    return;

                _config = value;
                OnPropertyChanged(nameof(Config));
            }
        }

        ///<summary>
        ///Gets or sets the <see cref="ObservableCollection<IMapPinViewModel>"/> the items rendered by the map.
        ///</summary>
        private ObservableCollection<IMapPinViewModel> _items;
        public ObservableCollection<IMapPinViewModel> Items
        {
            get { return _items; }
            private set
            {
                if (object.Equals(_items, value))
                    return;

                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        ///<summary>
        ///Gets or sets a value indicating whether map content would be shown or not.
        ///</summary>
        private bool _showItems = true;
        /// <summary>
        /// The map starts visible; it is hidden only when the config shows the user.
        /// </summary>
        public bool ShowMap
        {
            get { return _showItems; }
            set
            {
                if (_showItems == value)
                    return;

                _showItems = value;
                OnPropertyChanged(nameof(ShowMap));
            }
        }

        #endregion

        #region construction

        public SyteTraMapPageViewModel(ILocationService locationService, IConfigService configService, ILogService logService, INavigationService navigationService, IPageDialogService dialogService, IEventAggregator eventAggregator)
            : base(configService, eventAggregator)
        {
            _navigationService = navigationService;
            _dialogService = dialogService;
            _logService = logService;
            _locationService = locationService;

            PinCommand = new DelegateCommand<IMapPinViewModel>(OnPinCommand);
            ChangeModeCommand = new DelegateCommand<string>(OnChangeModeCommand);
            FullPageMessageButtonCommand = new DelegateCommand(async () =>
            {
                // The message is hidden before going back, so it is already cleared when the
                // navigation completes.
                ShowingFullPageMessage = false;
                await this._navigationService.GoBackAsync();
            });
            // Only a position whose latitude and longitude are both non-zero is accepted; any
            // other position leaves CurrentPosition and the map's visibility unchanged. Accepting
            // one also reveals a map that OnNavigatingTo hid while waiting for the user's
            // position.
            MessagingCenter.Subscribe<IGeoLocation, Position>(this, "LocationChanged", (sender, args) => //New CurrentPosition and Address Loaded
            {
                try
                {
                    if (args.Latitude != 0 && args.Longitude != 0)
                    {
                        CurrentPosition = args;
                        ShowMap = true;
                    }

                }

                catch (Exception)
                {
                    ShowPrimaryErrorMessage();
                }
                

            });

            MessagingCenter.Subscribe<IGeoLocation, Position>(this, "LocationError", (sender, args) => // get current position error
            {
                ShowLocationErrorMessage();
            });

            MessagingCenter.Subscribe<IGeoLocation, Position>(this, "LocationServiceNotEnabled", (sender, args) => // location service not enabled
            {
                ShowLocationServiceErrorMessage();
            });
            // locationModel starts as an empty LocationModel rather than null.
            locationModel = new LocationModel();

        }


        #endregion

        #region Event Handlers

        /// <summary>
        /// Invoke method for the `ChangeModeCommand`. The `Map` control binds its `MapType` to the `Mode` property.
        /// </summary>
        /// <param name="mode">string representing the map mode. values are: "STREET", "SATELLITE", "HYBRID", <see cref="Xamarin.Forms.Maps.MapType" /></param>
        private void OnChangeModeCommand(string mode)
        {
            // The match ignores case. "STREET" and any unrecognised value both give the street
            // map.
            switch (mode.ToUpper())
            {
                case "HYBRID":
                    this.Mode = MapType.Hybrid;
                    break;
                case "SATELLITE":
                    this.Mode = MapType.Satellite;
                    break;
                case "STREET":
                default:
                    this.Mode = MapType.Street;
                    break;

            }
        }

        /// <summary>
        /// Performs navigation to a <see cref="IMapPinViewModel"/> instance that displays the web site points of interest.
        /// </summary>
        /// <param name="vm"><see cref="IMapPinViewModel"/> instance, acquired from binding or otherwise, that represents the item the user `taps` on.</param>
        private async void OnPinCommand(IMapPinViewModel vm)
        {
            await NavigateToPage(vm);
        }

        /// <summary>
        /// Performs navigation to a <see cref="IMapPinViewModel"/> instance that displays the web site points of interest.
        /// </summary>
        /// <param name="vm"><see cref="IMapPinViewModel"/> instance, acquired from binding or otherwise, that represents the item the user `taps` on.</param>
        private async Task NavigateToPage(IMapPinViewModel vm)
        {
            var param = new NavigationParameters();
            // The tapped pin and the active map config travel under the keys "location" and
            // "mapconfig".
            param.Add("location", vm);
            param.Add("mapconfig", Config);
            await _navigationService.NavigateAsync("SyteTraMapListPage", param);
        }

            /// <summary>
            /// Performs work to initialize the view model when the page to which it is bound is navigated to.
            /// 
            /// This method ensures a connection and, when the configuration shows the user, checks the location
            /// service and permission and adds the current position to the `Items` collection if it is empty.
            /// </summary>
            /// <remarks>
            /// If an internet connection or the location service is not present, a friendly error message is shown.
            /// </remarks>
            /// <param name="parameters">Navigation parameters. Required.</param>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // With no connection, the message page replaces everything else and the location steps
            // are skipped. Its button hides the message and goes back.
            if (!CrossConnectivity.Current.IsConnected)
            {

                FullPageMessageTitle = "No Internet Connection";
                FullPageMessageText = "Sorry, this feature requires an internet connection.";
                FullPageMessageButtonText = "OK";
                ShowingFullPageMessage = true;
                return;
            }

            // Config is set in OnNavigatingTo from the "key" parameter, which runs before this
            // method.
            if (Config.IsShowingUser)
            {
                // On Android the location service is checked before asking for permission, so no
                // permission prompt appears while the service is off. Other platforms go straight
                // to the permission request.
                if (Device.RuntimePlatform == Device.Android && _locationService.IsLocationEnabled == false)
                {
                    ShowLocationServiceErrorMessage();
                    return;
                }

                var havePermission = await GetLocationPermission();
                // IsLocationEnabled is checked again here because on non-Android platforms it has
                // not been checked yet.
                if (havePermission && _locationService.IsLocationEnabled)
                {
                    await locationModel.GetLocation();
                    // Only an empty or unset pin list is replaced by a single "My Location" pin.
                    // When the data file already supplied pins, no user pin is added here, and the
                    // map is revealed only by a LocationChanged message.
                    if (Items == null || Items.Count == 0)
                    {
                        var cp = await _locationService.GetCurrentPosition();
                        CurrentPosition = cp;
                        Items = new ObservableCollection<IMapPinViewModel>(
                            new List<MapPinViewModel>(new MapPinViewModel[]
                            {
                                new MapPinViewModel()
                                {
                                    // The position fetched just above is read back from
                                    // CurrentPosition.
                                    Latitude = CurrentPosition.Latitude,
                                    Longitude = CurrentPosition.Longitude,
                                    Title = "My Location"
                                }
                            }));
                        ShowMap = true;
                    }
                }
            }
        }

        /// <summary>
        /// Performs work to initialize view model when the page to which it is bound is navigating to this instance.
        /// </summary>
        /// <param name="parameters">Navigation parameters. Required.</param>
        ///
        /// <remarks>
        /// If a `key` is present, the configuration section with the same name is adopted, the map mode is set and
        /// the items collection is loaded from the configured data file when an internet connection is present.
        /// </remarks>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
        
            if (parameters.ContainsKey("key"))
            {
                var key = (string)parameters["key"];
                this.Config = this._configService.Config.GetMapConfig((string)parameters["key"]);
                // From here on, log entries use the upper-cased key as their source, for example
                // "stores" becomes "STORES", instead of "MAP_PAGE".
                LOG_SOURCE = key.ToUpper();
                _logService.Track(LOG_SOURCE, $"GOMapPage: {this.Config.PageTitle}");

                if (Config.IsShowingUser)
                {
                    // When the user is shown, the map stays hidden until a usable position
                    // arrives, either from the LocationChanged message or from the empty-Items
                    // branch of OnNavigatedTo.
                    ShowMap = false;
                }
                this.Mode = this.Config.Type;
                // Pins are loaded only when online and a data file is named. Otherwise Items keeps
                // its previous value, which is null on first use.
                if (CrossConnectivity.Current.IsConnected && !String.IsNullOrWhiteSpace(this.Config.DataFile))
                    this.Items = new ObservableCollection<IMapPinViewModel>(this.GetMapData());
            }
        }

#endregion

        #region ink read from the embedded resource

        /// <summary>
        /// Using the `MapConfig`, reads a products list from a json file into an instance of `MapPinViewModel`. 
        /// </summary>
        /// <returns>An instance of `List<IMapPinViewModel>` .</returns>
        private List<IMapPinViewModel> GetMapData()
        {
            var obj = this.GetJsonData();

            var items = new List<IMapPinViewModel>();

            // The list is found under the configured JsonListName, and its title and description
            // fields use the configured names. Each entry must also have "latitude" and
            // "longitude" fields.
            foreach (var item in obj[this.Config.JsonListName])
            {
                var m = new MapPinViewModel();
                m.Title = item[this.Config.TitleFieldName].Value<string>();
                m.Description = item[this.Config.DescriptionFieldName].Value<string>();
                m.Latitude = item["latitude"].Value<double>();
                m.Longitude = item["longitude"].Value<double>();
                // "link" is optional; an entry without it gets an empty string.
                m.Link = item["link"] != null ? item["link"].Value<string>() : "";
                m.JsonData = item;
                // Each pin shares this view model's PinCommand, so tapping any pin runs
                // NavigateToPage with that pin.
                m.Command = this.PinCommand;
                items.Add(m);
            }
            return items;
        }

        /// <summary>
        /// Gets the data for the map, ready to be inserted into the map control.
        /// </summary>
        /// <returns>The json data.</returns>
        private JObject GetJsonData()
        {
            var text = String.Empty;

            // DataFile is used as the manifest resource name and must match a resource embedded in
            // CoreApp.StateAssembly.
            var manifestResourceStream = CoreApp.StateAssembly.GetManifestResourceStream(this.Config.DataFile);
            using (var reader = new StreamReader(manifestResourceStream))
            {
                text = reader.ReadToEnd();
            }

            manifestResourceStream.Dispose();

            // The file's root must be a JSON object, because GetMapData looks up the list by
            // property name.
            return JsonConvert.DeserializeObject<JObject>(text);
        }

        #endregion
    }
}
