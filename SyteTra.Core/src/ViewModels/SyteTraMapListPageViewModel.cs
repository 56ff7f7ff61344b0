/*
 * Backs a map list page. On navigation it reads a MapConfig and a map pin from the navigation
 * parameters, and once both are set it builds Items by looking up each configured list item's data
 * key in the pin's JSON data. A directions command opens a maps URL built from the pin's
 * coordinates. Both the list and the command read MapPinVM, so the command depends on a pin having
 * been passed in by OnNavigatedTo first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using SyteTra.Core.Events;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;
using SyteTra.Logging.Interfaces;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace SyteTra.Core.ViewModels
{
    public class SyteTraMapListPageViewModel : ViewModelBase
    {
        private INavigationService _navigationService;
        private IPageDialogService _dialogService;
        private ILogService _logService;

        //#### BINDINGS ####
        MapConfig _config;
        /// <summary>
        /// Each setter raises OnPropertyChanged only when the new value differs from the stored
        /// one, so reassigning the same object does not refresh bindings.
        /// </summary>
        public MapConfig Config
        {
            get { return _config; }
            private set
            {
                if (Equals(_config, value))
                    return;

                _config = value;
                OnPropertyChanged();
            }
        }

        IMapPinViewModel _mapPinVM;
        public IMapPinViewModel MapPinVM
        {
            get { return _mapPinVM; }
            private set
            {
                if (Equals(_mapPinVM, value)) return;

                _mapPinVM = value;
                OnPropertyChanged();
            }
        }

        ObservableCollection<MapListKeyValuePair> _items;
        public ObservableCollection<MapListKeyValuePair> Items
        {
            get { return _items; }
            set
            {
                if (Equals(_items, value))
                    return;

                _items = value;
                OnPropertyChanged();
            }
        }

        DelegateCommand _getDirectionsCommand;
        public DelegateCommand GetDirectionsCommand
        {
            get { return _getDirectionsCommand; }
            private set
            {
                if (Equals(_getDirectionsCommand, value)) return;

                _getDirectionsCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds "MAP_LIST" until a config arrives; OnNavigatedTo then replaces it with the
        /// upper-cased page title for tracking.
        /// </summary>
        private string LOG_SOURCE = "MAP_LIST";

        public SyteTraMapListPageViewModel(IConfigService configService, ILogService logService, INavigationService navigationService,
                                              IPageDialogService dialogService, IEventAggregator eventAggregator)
            : base(configService, eventAggregator)
        {
            _navigationService = navigationService;
            _dialogService = dialogService;
            _logService = logService;

            GetDirectionsCommand = new DelegateCommand(OnGetDirectionsCommand);
        }

        /// <summary>
        /// DelegateCommand takes an Action, so this async void handler awaits the Task-returning
        /// method.
        /// </summary>
        async void OnGetDirectionsCommand()
        {
            await GetDirections();
        }

        async Task GetDirections()
        {
            await Task.Run(() => {
                // The URL is built and opened inside BeginInvokeOnMainThread, so MapPinVM is read
                // and the URI is launched on the main thread; Task.Run only queues that call.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // With latitude 51.5 and longitude -0.12 this gives q=51.5%09-0.12 and
                    // sll=51.5,-0.12. InvariantCulture keeps the dot as the decimal separator on
                    // every device locale, so a locale that writes 51,5 cannot break the
                    // comma-separated sll pair.
                    string url = "https://maps.google.com/maps?q=" + MapPinVM.Latitude.ToString(CultureInfo.InvariantCulture) + "%09" + MapPinVM.Longitude.ToString(CultureInfo.InvariantCulture) + "&hl=en"
                        + "&sll=" + MapPinVM.Latitude.ToString(CultureInfo.InvariantCulture) + "," + MapPinVM.Longitude.ToString(CultureInfo.InvariantCulture) + "&t=k&17z";
                    var uri = new Uri(url);
                    Device.OpenUri(uri);
                });

            });
        }

        async public override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Check for incoming parameters
            if (parameters.ContainsKey("mapconfig"))
            {
                Config = (MapConfig)parameters["mapconfig"];
                // PageTitle must be non-null here, or ToUpper throws before the page view is
                // tracked.
                LOG_SOURCE = Config.PageTitle.ToUpper();

                _logService.Track(LOG_SOURCE, "GOMapListPage: " + Config.PageTitle, null);
            }
            if (parameters.ContainsKey("location"))
            {
                MapPinVM = (IMapPinViewModel)parameters["location"];
            }

            // Items is built only when both values are set. The fields keep values from earlier
            // navigations, so a navigation that carries only one parameter can still complete the
            // pair.
            if (Config != null && MapPinVM != null)
            {
                Items = await GenerateKeyValuePairs();
            }
        }

        async Task<ObservableCollection<MapListKeyValuePair>> GenerateKeyValuePairs()
        {
            List<MapListKeyValuePair> list = new List<MapListKeyValuePair>();

            // The loop fills a local list on a thread-pool thread. Only the finished list is
            // wrapped and assigned to Items, so the bound collection is never changed item by
            // item.
            await Task.Run(() =>
            {
                foreach (MapListItem item in Config.ListPageItems)
                {
                    var kvp = new MapListKeyValuePair();

                    // When the lookup yields null, the data becomes an empty string, so the
                    // branches below never see null.
                    string data = MapPinVM.JsonData[item.DataKey]?.Value<string>() ?? "";
                    kvp.Title = item.Title;
                    switch (item.Type)
                    {
                        case MapListItemType.Phone:
                            kvp.Color = Color.Blue;
                            kvp.Data = data;
                            break;
                        case MapListItemType.YesNo:
                            // Case is ignored: "y" becomes "Yes" and "n" becomes "No". Empty,
                            // whitespace or any other text such as "maybe" stays "Unknown".
                            kvp.Data = "Unknown";
                            if (!string.IsNullOrWhiteSpace(data))
                            {
                                if (data.ToUpper() == "Y")
                                {
                                    kvp.Data = "Yes";
                                }
                                else if (data.ToUpper() == "N")
                                {
                                    kvp.Data = "No";
                                }
                            }
                            break;
                        default:
                            kvp.Data = data;
                            break;
                    }

                    list.Add(kvp);
                }
            });

            return new ObservableCollection<MapListKeyValuePair>(list);
        }
    }
}
