/*
 * Drives a tides map page. It takes the tides map settings from configuration and, when online,
 * fills Items on a background task with one pin per tide station parsed from an embedded JSON
 * resource. Each pin carries the shared PinCommand, which opens the detail page for that station.
 * When offline, it shows a full-page message whose button goes back.
 */
using System;
using System.IO;
using Prism.Navigation;
using Prism.Services;
using static SyteTra.Core.CoreApp;
using Prism.Commands;
using SyteTra.Logging.Interfaces;
using SyteTra.Core.Interfaces;
using System.Collections.Generic;
using SyteTra.Core.Models;
using System.Collections.ObjectModel;
using Plugin.Connectivity;
using System.Threading.Tasks;
using Prism.Events;

namespace SyteTra.Core.ViewModels
{
    public class SyteTraTidesPageViewModel : ViewModelBase
    {

        private INavigationService _navigationService;
        private IPageDialogService _dialogService;
        private ILogService _logService;
		private DelegateCommand<ILocationViewModel> _pinCommand;
		private MapConfig _config;
		private ObservableCollection<ILocationViewModel> _items;

		public DelegateCommand<ILocationViewModel> PinCommand
		{
			get { return _pinCommand; }
			private set
			{
				if (Equals(_pinCommand, value)) return;
				_pinCommand = value;
				OnPropertyChanged();
			}
		}

		public MapConfig Config
		{
			get { return _config; }
			private set
			{
				if (Equals(_config, value)) return;
				_config = value;
				OnPropertyChanged();
			}
		}

		public ObservableCollection<ILocationViewModel> Items
		{
			get { return _items; }
			private set
			{
				// Items is replaced as a whole rather than filled in place, so this setter's
				// notification is what tells the view that the stations have arrived.
				if (Equals(_items, value)) return;
				_items = value;
				OnPropertyChanged();
			}
		}

		string LOG_SOURCE = "TIDE_PAGE";
        public SyteTraTidesPageViewModel(IConfigService configService, ILogService logService, INavigationService navigationService, IPageDialogService dialogService, IEventAggregator eventAggregator)
			: base(configService, eventAggregator)
        {
			_navigationService = navigationService;
			_dialogService = dialogService;
			_eventAggregator = eventAggregator;

			_configService = configService;
            _logService = logService;

			Config = _configService.Config.TidesConfig;
			// This is created before loading starts because each station pin built in
			// GetTideStationData copies this command; if it were set later, the pins would carry
			// null.
			PinCommand = new DelegateCommand<ILocationViewModel>(OnPinCommand);

			PageTitle = "Tides";
			_logService.Track(LOG_SOURCE, "Tides Page");


			if (CrossConnectivity.Current.IsConnected)
			{
				// Loading runs off the constructor, so Items is set later, on the main thread,
				// once parsing finishes.
				Task.Run(async () =>
				{
					var items = await GetTideStationData();
					Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Items = new ObservableCollection<ILocationViewModel>(items));
				});
			}
			else
			{
				FullPageMessageTitle = "No Internet Connection";
				FullPageMessageText = "Sorry, this feature requires an internet connection.";
				FullPageMessageButtonText = "OK";
				// The message is dismissed first, and then the page is popped off the navigation
				// stack.
				FullPageMessageButtonCommand = new DelegateCommand(async () => {
					ShowingFullPageMessage = false;
					await _navigationService.GoBackAsync();
				});
				ShowingFullPageMessage = true;
			}


        }

		/// <summary>
		/// Wraps the awaitable navigation so it fits the command's void callback.
		/// </summary>
		async void OnPinCommand(ILocationViewModel vm)
		{
			await NavigateToPage(vm);
		}

		async Task NavigateToPage(ILocationViewModel vm)
        {
			var nav = new NavigationParameters();
			nav.Add("location", vm);
			await _navigationService.NavigateAsync("SyteTraTidesDetailPage", nav);
        }

		async Task<List<ILocationViewModel>> GetTideStationData()
		{
			var json = GetJsonData();

			var data = await AppUtilities.GetTideStations(json);

			var items = new List<ILocationViewModel>();
			foreach (var station in data)
			{
				// Description holds the station id rather than a description, while Title holds
				// the station name.
				items.Add(new LocationViewModel
				{
					Command = PinCommand,
					Description = station.id,
					Latitude = station.latitude,
					Longitude = station.longitude,
					Title = station.name
				});
			}

			return items;
		}

		string GetJsonData()
        {
			var str = string.Empty;
			// Config.DataFile names a manifest resource in StateAssembly; the whole resource is
			// read as text, and the reader is disposed before the JSON is returned.
			using (var stream = new StreamReader(StateAssembly.GetManifestResourceStream(Config.DataFile)))
			{
				str = stream.ReadToEnd();
			}
			return str;
        }
    }
}
