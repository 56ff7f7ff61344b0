/*
 * Drives the trail list page: each time the page is navigated to, it loads trail data from an
 * embedded JSON resource, shows the stops both as a bindable list and as map pins, and moves the
 * map to a region. Picking a list item and clicking a pin both go through NavigateToInfoPage,
 * which opens the stop info page on the main thread and passes the chosen stop. A pin click stores
 * that pin in p and the map's visible radius in Radius, so a later OnNavigatedTo centres on that
 * pin at that zoom instead of on the average of all stops. The list, map and info-page commands
 * are created only in OnNavigatedTo, so they stay null until the first navigation has run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;
using SyteTra.Logging.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace SyteTra.Core.ViewModels
{
	public class SyteTraTrailListPageViewModel : ViewModelBase
	{
        private string LOG_SOURCE = "TrailList";

        private INavigationService _navigationService;
        private IPageDialogService _dialogService;
        private ILocationService _locationService;
        private ILogService _logService;

		/// <summary>
		/// The full-page message starts shown and getBirdData hides it once the data is loaded.
		/// ItemList starts empty so bindings have a collection before OnNavigatedTo replaces it.
		/// </summary>
		public SyteTraTrailListPageViewModel(ILocationService locationService, IConfigService configService, ILogService logService, INavigationService navigationService, IPageDialogService dialogService,
            IEventAggregator eventAggregator) : base(configService, eventAggregator)
		{
            _navigationService = navigationService;
            _dialogService = dialogService;
            _locationService = locationService;
            _logService = logService;
            _logService.Track(LOG_SOURCE, "BirdTrailList");
            ShowingFullPageMessage = true;
            Config = configService.GetLocalConfiguration();
            FullPageMessageButtonCommand = new DelegateCommand(OnFullPageMessageButtonCommand);

            ItemList = new ObservableCollection<TrailStops>();
		}

		private Config _config;

		public Config Config
		{
			get { return _config; }
			set
			{
				if (Equals(_config, value))
				{
					return;
				}
				_config = value;
				OnPropertyChanged();
			}
		}

		private BirdTrailConfig _birdConfig;

		public BirdTrailConfig BirdConfig
		{
			get { return _birdConfig; }
			set
			{
				if (Equals(_birdConfig, value))
				{
					return;
				}
				_birdConfig = value;
				OnPropertyChanged();
			}
		}

        private List<TrailStops> _birdStops;

		public List<TrailStops> BirdStops
		{
			get { return _birdStops; }
			set
			{
				if (Equals(_birdStops, value))
				{
					return;
				}
				_birdStops = value;
				OnPropertyChanged();
			}
		}

		private string _pageBackgroundImage;

		public string PageBackgroundImage
		{
			get { return _pageBackgroundImage; }
			set
			{
				if (string.Equals(_pageBackgroundImage, value, StringComparison.Ordinal))
				{
					return;
				}
				_pageBackgroundImage = value;
				OnPropertyChanged();
			}
		}

		private string _homePageLogoImage;

		public string HomePageLogoImage
		{
			get { return _homePageLogoImage; }
			set
			{
				if (string.Equals(_homePageLogoImage, value, StringComparison.Ordinal))
				{
					return;
				}
				_homePageLogoImage = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Starts partly transparent at 0.35. Toggling the info page sets it to 1, and nothing here
		/// sets it back.
		/// </summary>
		private double _bgImageOpacity = 0.35d;

		public double BgImageOpacity
		{
			get { return _bgImageOpacity; }
			set
			{
				if (_bgImageOpacity.Equals(value))
				{
					return;
				}
				_bgImageOpacity = value;
				OnPropertyChanged();
			}
		}

		private List<TrailLocations> _trailLocations;

		public List<TrailLocations> TrailLocations
		{
			get { return _trailLocations; }
			set
			{
				if (Equals(_trailLocations, value))
				{
					return;
				}
				_trailLocations = value;
				OnPropertyChanged();
			}
		}

		private ObservableCollection<TrailStops> _itemList;

		public ObservableCollection<TrailStops> ItemList
		{
			get { return _itemList; }
			private set
			{
				if (Equals(_itemList, value))
				{
					return;
				}
				_itemList = value;
				OnPropertyChanged();
			}
		}

		private CustomMap _map;

		public CustomMap Map
		{
			get { return _map; }
			set
			{
				if (Equals(_map, value))
				{
					return;
				}
				_map = value;
				OnPropertyChanged();
			}
		}

        /// <summary>
        /// Together with p, this holds the view at the moment of the last pin click, and
        /// OnNavigatedTo uses both to restore the map region.
        /// </summary>
        private Distance _radius;

		public Distance Radius
		{
			get { return _radius; }
			set
			{
                if (_radius == value)
				{
					return;
				}
				_radius = value;
				OnPropertyChanged();
			}
		}

		private Pin _pin;

		public Pin p
		{
			get { return _pin; }
			set
			{
                if (_pin == value)
				{
					return;
				}
				_pin = value;
				OnPropertyChanged();
			}
		}

		private bool _showMap;

		public bool ShowMap
		{
			get { return _showMap; }
			set
			{
				if (_showMap.Equals(value))
				{
					return;
				}
				_showMap = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Stays true until the first region move, so only the first navigation always centres on
		/// the average of all stops.
		/// </summary>
		private bool _isInitialLaunch = true;

		public bool IsInitialLaunch
		{
			get { return _isInitialLaunch; }
			set
			{
				if (_isInitialLaunch.Equals(value))
				{
					return;
				}
				_isInitialLaunch = value;
				OnPropertyChanged();
			}
		}

		private bool _showingInfoPage = true;

		public bool ShowingInfoPage
		{
			get { return _showingInfoPage; }
			set
			{
				if (_showingInfoPage.Equals(value))
				{
					return;
				}
				_showingInfoPage = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The private setter is used only by OnNavigatedTo, which builds a new command on each
		/// navigation.
		/// </summary>
		private DelegateCommand _pressListCommand;

		public DelegateCommand PressListCommand
		{
			get { return _pressListCommand; }
			private set
			{
				if (Equals(_pressListCommand, value))
				{
					return;
				}
				_pressListCommand = value;
				OnPropertyChanged();
			}
		}

        private DelegateCommand _pressMapCommand;

		public DelegateCommand PressMapCommand
		{
			get { return _pressMapCommand; }
			private set
			{
				if (Equals(_pressMapCommand, value))
				{
					return;
				}
				_pressMapCommand = value;
				OnPropertyChanged();
			}
		}

		private DelegateCommand _toggleShowingInfoPage;

		public DelegateCommand ToggleShowingInfoPage
		{
			get { return _toggleShowingInfoPage; }
			private set
			{
				if (Equals(_toggleShowingInfoPage, value))
				{
					return;
				}
				_toggleShowingInfoPage = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Has the same effect as the action of PressListCommand, which is built in OnNavigatedTo.
		/// </summary>
		private void SelectList()
		{
			ListButtonBorder = Color.White;
			MapButtonBorder = Color.Black;
			ShowMap = false;
		}

		private void SelectMap()
		{
			ListButtonBorder = Color.Black;
			MapButtonBorder = Color.White;
			ShowMap = true;
		}

		private void ToggleInfoPage()
		{
			ShowingInfoPage = !ShowingInfoPage;
			BgImageOpacity = 1d;
		}

		private Color _listButtonBorder = Color.White;
		public Color ListButtonBorder
		{
			get { return _listButtonBorder; }
			set
			{
				if (_listButtonBorder.Equals(value))
				{
					return;
				}
				_listButtonBorder = value;
				OnPropertyChanged();
			}
		}

		private Color _mapButtonBorder = Color.Black;
		public Color MapButtonBorder
		{
			get { return _mapButtonBorder; }
			set
			{
				if (_mapButtonBorder.Equals(value))
				{
					return;
				}
				_mapButtonBorder = value;
				OnPropertyChanged();
			}
		}

        /// <summary>
        /// Hides the message before going back, so it is no longer shown while the navigation runs.
        /// </summary>
        async void OnFullPageMessageButtonCommand()
        {
			ShowingFullPageMessage = false;
			await _navigationService.GoBackAsync();
        }

		/// <summary>
		/// Runs on every navigation to this page, so the data, pins, commands and ItemList are all
		/// rebuilt each time.
		/// </summary>
		public override async void OnNavigatedTo(NavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);

			var data = await getBirdData();
			BirdConfig = data;
			PageBackgroundImage = BirdConfig.BackgroundImage;
			HomePageLogoImage = BirdConfig.LogoImage;
			// Runs before BirdStops is taken from BirdConfig.Stops, so the stops shown are read
			// after this call.
			BirdConfig.SetBirdsToStops();
			BirdStops = BirdConfig.Stops;
			TrailLocations = BirdConfig.Locations;
			PageTitle = "Trail Locations";

            if (Map == null)
			{
				Map = new CustomMap();
			}
			// OnNavigatedTo can run more than once on the same Map, and without this clear each
			// pin would be added again.
			Map.Pins.Clear();

			// These sums give the mean position of all stops. For example, stops at latitudes 30
			// and 32 give a centre latitude of 31. With no stops, Count is 0 and the division
			// gives NaN.
			var totalLat = 0d;
			var totalLong = 0d;

			foreach (TrailStops stop in BirdStops)
			{
				var pin = new CustomPin()
				{
					Position = new Xamarin.Forms.Maps.Position(stop.Latitude, stop.Longitude),
					Label = stop.Name,
					Address = "*Click here for more information",
					Type = PinType.Place,
					Url = "https://www.google.com/maps/@30.4596598,-84.2805375,15z"
				};
				// Each handler captures its own pin and stop. It saves the current zoom and the
				// pin before navigating, so coming back can restore that view.
				pin.Clicked += async (s, args) =>
				{
					Radius = Map.VisibleRegion.Radius;
					p = pin;
					// send to page
					await NavigateToInfoPage(stop);
				};
				Map.Pins.Add(pin);

				totalLat += stop.Latitude;
				totalLong += stop.Longitude;
			}

			totalLat = totalLat / BirdStops.Count;
			totalLong = totalLong / BirdStops.Count;

			// For example, the first visit centres on the mean with a 100-mile radius. After a pin
			// clicked while the visible radius was 2 miles, the next visit centres on that pin at
			// 2 miles.
			if (IsInitialLaunch || p == null)
			{
				Map.MoveToRegion(MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(totalLat, totalLong), Distance.FromMiles(100)));
				IsInitialLaunch = false;
			}
			else
			{
				Map.MoveToRegion(MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(p.Position.Latitude, p.Position.Longitude), Distance.FromMiles(Radius.Miles)));
			}

			PressListCommand = new DelegateCommand(() =>
			{
				ListButtonBorder = Color.White;
				MapButtonBorder = Color.Black;
				ShowMap = false;

			});

			PressMapCommand = new DelegateCommand(() =>
			{
				ListButtonBorder = Color.Black;
				MapButtonBorder = Color.White;
				ShowMap = true;

			});

			ToggleShowingInfoPage = new DelegateCommand(() =>
			{
				ShowingInfoPage = !ShowingInfoPage;
				BgImageOpacity = 1d;
            });

            // Assigning a new collection raises PropertyChanged for ItemList, so the list binding
            // picks up the fresh stops.
            ItemList = new ObservableCollection<TrailStops>(BirdStops);
		}
        TrailStops _selectedItem;

        public TrailStops SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (Equals(_selectedItem, value))
                {
                    return;
                }

#pragma warning disable CS4014
                // Navigation starts on a background task and is not awaited, so PropertyChanged is
                // raised before the navigation finishes.
                System.Threading.Tasks.Task.Run(async () => await NavigateToInfoPage(value));
#pragma warning restore CS4014

				OnPropertyChanged();
            }
        }

		async Task NavigateToInfoPage(TrailStops item)
		{
			// The page navigation has to run on the UI thread. The returned task completes once
			// the work is queued on the main thread, not when navigation ends.
			await Task.Run(() =>
													   {
														   Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
																													{
																														try
																														{
																						// Sends the stop under the key TrailStop and this
																						// page's name under from.
																						var p = new NavigationParameters();
																						p.Add("from", "SyteTraTrailListPage");
																						p.Add("TrailStop", item);
																						await _navigationService.NavigateAsync("SyteTraTrailStopInfoPage", p);
																													}
																													catch (Exception ex)
																													{
																														// Navigation failures are logged at debug level and
																														// not rethrown, so the caller never sees them.
																														_logService.LogDebug(nameof(SyteTraTrailListPageViewModel), ex.ToString());
																													}
																												});
													   });
		}

        /// <summary>
        /// The full-page message doubles as the loading indicator.
        /// </summary>
        public void ShowLoad(bool show)
        {
            ShowingFullPageMessage = show;
        }

		/// <summary>
		/// If GetBirdTrailData throws, ShowLoad(false) is skipped and the message stays shown.
		/// </summary>
		async Task<BirdTrailConfig> getBirdData()
		{
			ShowLoad(true);
			var jsonData = GetJsonData();
			var operationResult = await CoreApp.AppUtilities.GetBirdTrailData(jsonData);
			ShowLoad(false);
			return operationResult;
		}

		/// <summary>
		/// Reads the whole embedded manifest resource from CoreApp.StateAssembly into one string.
		/// If no resource has that name, the stream is null and the StreamReader constructor
		/// throws.
		/// </summary>
		private string GetJsonData()
		{
			var returnString = string.Empty;

			var _assembly = CoreApp.StateAssembly;

			using (var stream = _assembly.GetManifestResourceStream("BriveLio.Data.birdtrail.json"))
			{
				using (var reader = new StreamReader(stream))
				{
					returnString = reader.ReadToEnd();
				}
			}

			return returnString;
		}
    }
}
