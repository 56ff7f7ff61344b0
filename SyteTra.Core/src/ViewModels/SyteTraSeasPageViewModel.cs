/*
 * Loads sea station locations from a JSON resource embedded in the app's state assembly, turns
 * each station into a map pin, and publishes the pins as Items for the bound map page. The
 * constructor sets Config before loading, because the resource name comes from Config.DataFile,
 * and creates PinCommand first, because every pin is given that command. When the device reports a
 * connection, loading runs on a background task, and the results or a failure message are applied
 * on the main thread. Offline, a full-page message appears instead, and its button hides the
 * message and navigates back.
 */
using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;
using SyteTra.Logging.Interfaces;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;

namespace SyteTra.Core.ViewModels {
    public class SyteTraSeasPageViewModel : ViewModelBase {

        DelegateCommand<ILocationViewModel> _pinCommand;
        MapConfig _config;
        ObservableCollection<ILocationViewModel> _items;

        INavigationService _navigationService;
        IPageDialogService _dialogService;
        ILogService _logService;

        public DelegateCommand<ILocationViewModel> PinCommand {
            get { return _pinCommand; }
            private set {
                if (object.Equals(_pinCommand, value)) {
                    return;
                }
                _pinCommand = value;
                OnPropertyChanged(nameof(PinCommand));
            }
        }

        public MapConfig Config {
            get { return _config; }
            private set {
                if (object.Equals(_config, value)) {
                    return;
                }
                _config = value;
                OnPropertyChanged(nameof(Config));
            }
        }

        public ObservableCollection<ILocationViewModel> Items {
            get { return _items; }
            private set {
                if (object.Equals(_items, value)) {
                    return;
                }
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        /// <summary>
        /// Source tag passed to both Track calls in this class.
        /// </summary>
        string LOG_SOURCE = "SEA_PAGE";

        public SyteTraSeasPageViewModel(
            IConfigService configService,
            ILogService logService,
            INavigationService navigationService,
            IPageDialogService dialogService,
            IEventAggregator eventAggregator
        ) : base(configService, eventAggregator) {

            _navigationService = navigationService;
            _dialogService = dialogService;
            _logService = logService;

            // Must be assigned before loading starts, since GetJsonData reads Config.DataFile to
            // find the resource.
            Config = _configService.Config.SeasConfig;

            PinCommand = new DelegateCommand<ILocationViewModel>(OnPinCommand);
            PageTitle = "Seas";

            _logService.Track(LOG_SOURCE, "Seas Page", null);

            if (CrossConnectivity.Current.IsConnected) {
                // The constructor returns without waiting for this task, so Items stays null until
                // the queued main-thread assignment runs.
                var task = Task.Run(async () => {
                    // Assigning a new collection through the setter raises the Items change
                    // notification, so the map gets the whole list in one update.
                    // Both outcomes are shown on the main thread, as the bound page reads them there.
                    try {
                        var items = await GetSeaStationData();
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Items = new ObservableCollection<ILocationViewModel>(items));
                    } catch (Exception ex) {
                        _logService.Track(LOG_SOURCE, "Seas Page load failed: " + ex.Message, null);

                        Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                            FullPageMessageTitle = "Unable to Load Data";
                            FullPageMessageText = "Sorry, the station data could not be loaded.";
                            FullPageMessageButtonText = "OK";
                            FullPageMessageButtonCommand = new DelegateCommand(async () => {
                                ShowingFullPageMessage = false;
                                await _navigationService.GoBackAsync();
                            });

                            ShowingFullPageMessage = true;
                        });
                    }
                    return Items;
                });
            } else {

                // Offline, no load is attempted, so Items stays null and only this message is
                // shown.
                FullPageMessageTitle = "No Internet Connection";
                FullPageMessageText = "Sorry, this feature requires an internet connection.";
                FullPageMessageButtonText = "OK";
                FullPageMessageButtonCommand = new DelegateCommand(async () => {
                    ShowingFullPageMessage = false;
                    await _navigationService.GoBackAsync();
                });

                ShowingFullPageMessage = true;
            }
        }

        /// <summary>
        /// Runs when a pin's Command fires, receiving that pin's view model.
        /// </summary>
        async void OnPinCommand(ILocationViewModel vm) {
            await NavigateToPage(vm);
        }

        async Task NavigateToPage(ILocationViewModel vm) {
            var parameters = new NavigationParameters();
            // The tapped pin's view model is sent under the key "location", so the detail page
            // reads it by that key.
            parameters.Add("location", vm);
            await _navigationService.NavigateAsync("SyteTraSeasDetailPage", parameters);
        }

        /// <summary>
        /// Builds one LocationViewModel per station, in the order GetSeaStations returns them.
        /// Fields cross over: a station with id "A1" and description "North Buoy" becomes a pin
        /// titled "North Buoy" whose Description is "A1". An empty station list yields an empty
        /// list, which leaves the map with no pins.
        /// </summary>
        async Task<List<ILocationViewModel>> GetSeaStationData() {
            var jsonData = GetJsonData();

            var stations = await CoreApp.AppUtilities.GetSeaStations(jsonData);

            var items = new List<ILocationViewModel>();

            foreach (var station in stations) {
                var item = new LocationViewModel {
                    Command = PinCommand,
                    Description = station.id,
                    Latitude = station.latitude,
                    Longitude = station.longitude,
                    Title = station.description
                };
                items.Add(item);
            }

            return items;
        }

        string GetJsonData() {
            string jsonData = string.Empty;
            // If no embedded resource matches Config.DataFile, GetManifestResourceStream returns
            // null and the StreamReader constructor throws ArgumentNullException. During the load,
            // that exception reaches the catch block, which shows the failure message.
            var assembly = CoreApp.StateAssembly;

            using (var stream = new StreamReader(assembly.GetManifestResourceStream(Config.DataFile)))
                jsonData = stream.ReadToEnd();

            return jsonData;
        }
    }
}
