/*
 * Drives a page showing sun and moon times for a location. At construction it reuses cached day
 * records from CoreApp.UserAppData when online, and it subscribes to location messages so that a
 * first valid position triggers LoadSunMoonTimes. LoadSunMoonTimes fetches a list of
 * FeedingTimesObject records, caches it both here and in CoreApp.UserAppData, and shows the first
 * one through BuildDisplay. SelectedDate and DateSelected pick the record whose datadate matches,
 * while SaveLocation turns a typed zip code or address into a position and reloads. IsBusy gates
 * each load started here, so overlapping requests are dropped rather than queued.
 */
using System;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Xamarin.Forms.Maps;
using System.Collections.Generic;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Prism.Commands;
using System.Linq;
using Acr.UserDialogs;
using SyteTra.Core.Utilities;
using Xamarin.Forms;
using Plugin.DeviceInfo;
using Prism.Services;
using SyteTra.Core.Models;
using SyteTra.Core.Interfaces;
using Prism.Navigation;
using Prism.Mvvm;
using Prism.Events;
using System.Threading.Tasks;
using SyteTra.Logging.Interfaces;
using SyteTra.Core.ZipcodeInfo;

namespace SyteTra.Core.ViewModels
{
	public class SyteTraSolarLunarPageViewModel : LocationViewModelBase
	{
		private IConnectivity _connectivity;
		private WebUtilities webUtil;
		/// <summary>
		/// Cached day records. They are null until the first load or the constructor's copy from
		/// CoreApp.UserAppData, and RequestTimeData only fetches while this is still null.
		/// </summary>
		List<FeedingTimesObject> sunmoonTimesData;

		private int recursionCount;

		private bool _loading;

		string LOG_SOURCE = "SOLAR";

		Geocoder geocoder;

		INavigationService _navigationService;
		IPageDialogService _dialogService;
		ILocationService _locationService;
		ILogService _logService;

		/// <summary>
		/// Latitude/longitude box used by SaveLocation for geocoded addresses. A position must
		/// satisfy bottom &lt;= latitude &lt;= top and left &lt;= longitude &lt;= right; west
		/// longitudes are negative, so left is the smaller value.
		/// </summary>
		double top = 49.3457868;
		double left = -124.7844079;
		double right = -66.9513812;
		double bottom = 24.7433195;

		public DelegateCommand ChangeDateCommand
		{
			get => _changeDateCommand;
			private set
			{
				if (Equals(_changeDateCommand, value))
				{
					return;
				}

				_changeDateCommand = value;
				OnPropertyChanged(nameof(ChangeDateCommand));
			}
		}
		DelegateCommand _changeDateCommand;

		public DelegateCommand SunMoonSwitchCommand
		{
			get => _sunMoonSwitchCommand;
			private set
			{
				if (Equals(_sunMoonSwitchCommand, value))
				{
					return;
				}

				_sunMoonSwitchCommand = value;
				OnPropertyChanged(nameof(SunMoonSwitchCommand));
			}
		}
		DelegateCommand _sunMoonSwitchCommand;

		public DelegateCommand ChangeLocationCommand
		{
			get => _changeLocationCommand;
			set
			{
				if (Equals(_changeLocationCommand, value))
				{
					return;
				}

				_changeLocationCommand = value;
				OnPropertyChanged(nameof(ChangeLocationCommand));
			}
		}
		DelegateCommand _changeLocationCommand;

		public DelegateCommand SaveNewLocationCommand
		{
			get => _saveNewLocationCommand;
			set
			{
				if (Equals(_saveNewLocationCommand, value))
				{
					return;
				}

				_saveNewLocationCommand = value;
				OnPropertyChanged(nameof(SaveNewLocationCommand));
			}
		}
		DelegateCommand _saveNewLocationCommand;

		public string LocationUpdateValue
		{
			get => _locationUpdateValue;
			set
			{
				if (string.Equals(_locationUpdateValue, value, StringComparison.Ordinal))
				{
					return;
				}

				_locationUpdateValue = value;
				OnPropertyChanged(nameof(LocationUpdateValue));
			}
		}

		public bool IsChangingLocation
		{
			get => _isChangingLocation;
			set
			{
				if (_isChangingLocation == value)
				{
					return;
				}

				_isChangingLocation = value;
				OnPropertyChanged(nameof(IsChangingLocation));
			}
		}
		bool _isChangingLocation;

		private string _locationUpdateValue = "";

		public bool ChangeDateButtonVisible
		{
			get => _changeDateButtonVisible;
			set
			{
				if (_changeDateButtonVisible == value)
				{
					return;
				}
				_changeDateButtonVisible = value;
				OnPropertyChanged(nameof(ChangeDateButtonVisible));
			}
		}
		bool _changeDateButtonVisible = true;

		public int MoonriseRow
		{
			get => _moonriseRow;
			set
			{
				if (_moonriseRow == value)
				{
					return;
				}

				_moonriseRow = value;
				OnPropertyChanged(nameof(MoonriseRow));
			}
		}
		int _moonriseRow = 1;

		public int MoonriseColumn
		{
			get => _moonriseColumn;
			set
			{
				if (_moonriseColumn == value)
				{
					return;
				}

				_moonriseColumn = value;
				OnPropertyChanged(nameof(MoonriseColumn));
			}
		}
		int _moonriseColumn = 0;

		public string MoonTitleBgColor
		{
			get => _moonTitleBgColor;
			set
			{
				if (string.Equals(_moonTitleBgColor, value, StringComparison.Ordinal))
				{
					return;
				}

				_moonTitleBgColor = value;
				OnPropertyChanged(nameof(MoonTitleBgColor));
			}
		}
		string _moonTitleBgColor = "#11FFFFFF";


		public string SunTitleBgColor
		{
			get => _sunTitleBgColor;
			set
			{
				if (string.Equals(_sunTitleBgColor, value, StringComparison.Ordinal))
				{
					return;
				}

				_sunTitleBgColor = value;
				OnPropertyChanged(nameof(SunTitleBgColor));
			}
		}
		string _sunTitleBgColor = "#11000000";

		public int MoonriseRowHeight
		{
			get => _moonriseRowHeight;
			set
			{
				if (_moonriseRowHeight == value)
				{
					return;
				}

				_moonriseRowHeight = value;
				OnPropertyChanged(nameof(MoonriseRowHeight));
			}
		}
		int _moonriseRowHeight = 90;

		public DateTime SelectedDate
		{
			get => _selectedDate;
			set
			{
				if (DateTime.Equals(_selectedDate, value))
				{
					return;
				}

				_selectedDate = value;
				OnPropertyChanged(nameof(SelectedDate));
				// Setting the date also replaces SelectedData. A date with no matching record sets
				// it to null, because GetDataForSelectedDate compares full DateTime values,
				// including the time part.
				SelectedData = GetDataForSelectedDate(value);
			}
		}
		DateTime _selectedDate;

		public SyteTraSolarLunarPageViewModel(ILocationService locationService,
		   IConfigService configService,
		   ILogService logService,
		   INavigationService navigationService,
		   IPageDialogService dialogService,
		   IEventAggregator eventAggregator) : base(configService, eventAggregator)
		{
			_configService = configService;
			_navigationService = navigationService;
			_dialogService = dialogService;
			_locationService = locationService;
			_logService = logService;

			geocoder = new Geocoder();

			webUtil = new WebUtilities();

			SaveNewLocationCommand = new DelegateCommand(SaveLocation);

			ChangeDateCommand = new DelegateCommand(() =>
			{
				ChangeDateButtonVisible = false;
				ShowDatePicker = true;
			});


			// Phase text is computed when switching to the moon view because BuildDisplay skips it
			// while the sun view is showing.
			SunMoonSwitchCommand = new DelegateCommand(() =>
			{
				ShowingSunrise = !ShowingSunrise;
				if (!ShowingSunrise && SelectedData != null)
				{
					GetPhaseFromData(SelectedData);
				}
			});

			ChangeLocationCommand = new DelegateCommand(OnChangeLocationCommand);

			FullPageMessageButtonCommand = new DelegateCommand(OnNoConnectivityOkCommand);

			_logService.Track(LOG_SOURCE, "Solar/Lunar Times Page", null);

			// Only a position with both coordinates nonzero is accepted. The load is marshalled to
			// the main thread because RequestTimeData updates bound properties and shows loading
			// dialogs.
			MessagingCenter.Subscribe<IGeoLocation, Position>(this, "LocationChanged", async (sender, args) =>
			{
				try
				{
					if (args.Latitude != 0 && args.Longitude != 0)
					{
						CurrentPosition = args;
						Device.BeginInvokeOnMainThread(() =>
						{
							RequestTimeData();
						});
					}
				}
				catch (Exception ex)
				{
					ShowPrimaryErrorMessage();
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

			ShowingSunrise = true;

			// The background depends on whether the configured license data URL contains the
			// checked substring. The same test in ShowingSunrise keeps this single background for
			// that case, whichever of sun or moon is shown.
			if (_configService.Config.Urls["LICENSEDATAURL"].ToLower().Contains("bahamas"))
			{
				SunMoonBackgroundImage = "SyteTra.Core.Resources.BG_Sunrise_Sunset_BHS";
			}
			else
			{
				SunMoonBackgroundImage = "SyteTra.Core.Resources.BG_Sunrise_Sunset";
			}

			locationModel = new LocationModel();

			_connectivity = CrossConnectivity.Current;

			// When online and a cached list exists, the first record is shown immediately. This
			// makes sunmoonTimesData non-null, so later LocationChanged messages do not fetch.
			// First() throws on an empty list, which lands in the catch.
			if (_connectivity.IsConnected)
			{
				if (CoreApp.UserAppData != null)
				{
					try
					{
						sunmoonTimesData = CoreApp.UserAppData;
						SelectedData = sunmoonTimesData.First();
					}
					catch (Exception ex)
					{
						ShowPrimaryErrorMessage();
					}
				}
			}
			else
			{
				ShowNoConnectionErrorMessage();
			}

			ChangeLocationVisible = _configService.Config.ChangeSunMoonLocation;
		}

		/// <summary>
		/// Returns whether the string consists of digits only.
		/// </summary>
		bool IsDigitsOnly(string str)
		{
			// Only ASCII '0' to '9' count, and an empty string returns true because the loop never
			// runs. Input with surrounding spaces therefore takes the geocoder path.
			foreach (char c in str)
			{
				if (c < '0' || c > '9')
				{
					return false;
				}
			}

			return true;
		}


		public async void SaveLocation()
		{
			// Blank input cancels the edit: it toggles change-location mode back and restores the
			// field to the current record's city/state text.
			if (string.IsNullOrEmpty(LocationUpdateValue?.Trim()))
			{
				OnChangeLocationCommand();
				LocationUpdateValue = SelectedData?.CityStateString;
			}
			else
			{
				try
				{
					if (IsDigitsOnly(LocationUpdateValue))
					{
						// Digit-only input is treated as a zip code. Convert.ToInt32 drops leading
						// zeros, so '02134' becomes 2134, and it throws for values beyond int
						// range, which ends in the catch.
						Task<List<ZipCodeInfo>> zipCodeInfoTask = webUtil.MakeZipCodeInfoWebRequest(Convert.ToInt32(LocationUpdateValue.Trim()));
						List<ZipCodeInfo> zipCodeInfo = await zipCodeInfoTask;
						// An empty result shows an alert and returns early, skipping the
						// OnChangeLocationCommand call at the end, so the editing layout stays
						// open for another try.
						if (zipCodeInfo == null || zipCodeInfo.Count == 0)
						{
							await _dialogService.DisplayAlertAsync("Unable to find location", "Unable to find the location entered. Please try again.", "Ok");
							return;
						}

						// Only the first zip code of the first result is used; its latitude and
						// longitude are converted to doubles.
						Position userPosition = new Xamarin.Forms.Maps.Position(Convert.ToDouble(zipCodeInfo[0].Zipcodes[0].Latitude), Convert.ToDouble(zipCodeInfo[0].Zipcodes[0].Longitude));

						long zip = zipCodeInfo[0].Zipcodes[0].ZipcodeZipcode;

						_logService.Track(LOG_SOURCE, "Called OnChangeLocationCommand", null);
						// If a load is already running, this request is dropped and the field
						// keeps the typed text.
						if (!IsBusy)
						{
							IsBusy = true;
							await LoadSunMoonTimes(userPosition);
							IsBusy = false;
							LocationUpdateValue = zip.ToString();
						}
					}
					else
					{
						var positionEnum = await geocoder.GetPositionsForAddressAsync(LocationUpdateValue);
						// As in the zip path, an empty geocoder result returns early and leaves
						// editing mode open.
						if (positionEnum.Count() == 0)
						{
							await _dialogService.DisplayAlertAsync("Unable to find location", "Unable to find the location entered. Please try again.", "Ok");
							return;
						}

						Position userPosition = positionEnum.FirstOrDefault();

						// Example: latitude 30 with longitude -90 falls inside the box; longitude
						// -60 is greater than right and is rejected.
						if (userPosition.Latitude >= bottom && userPosition.Latitude <= top && userPosition.Longitude >= left && userPosition.Longitude <= right)
						{
							_logService.Track(LOG_SOURCE, "Called OnChangeLocationCommand", null);
							if (!IsBusy)
							{
								IsBusy = true;
								await LoadSunMoonTimes(userPosition);
								IsBusy = false;
								LocationUpdateValue = SelectedData.CityStateString;
							}
						}
						else
						{
							_logService.Track(LOG_SOURCE, "Attempted to go out of bounds location (nonUS)", null);
							await _dialogService.DisplayAlertAsync("Please Specify a US City and State", "Formatted: City, State", "Ok");
							LocationUpdateValue = "";
						}
					}
				}
				catch (Exception e)
				{
					// Exceptions, including the zip conversion overflow, are only logged.
					// Execution then continues to close editing mode.
					_logService.Track(LOG_SOURCE, $"{e}", null);
					_logService.Track(LOG_SOURCE, "Error pulling coordinates", null);
				}
				// This is reached after a successful load, an address outside the box, a busy skip
				// or a logged exception, and it flips the layout back out of editing mode.
				OnChangeLocationCommand();
			}
		}

		public void OnChangeLocationCommand()
		{
			// Each toggle flips between two fixed states: tints versus Transparent, moonrise cell
			// (1,0) versus (0,1), row height 90 versus 0, and span 1 versus 3. The layout stays
			// consistent only while every change goes through this method.
			IsChangingLocation = !IsChangingLocation;
			ToggleMoonBgColor();
			ToggleSunBgColor();
			ToggleMoonriseGridLocation();
			ToogleMoonriseRowHeight();

			if (SecondRowSpan == 3)
			{
				SecondRowSpan = 1;
			}
			else
			{
				SecondRowSpan = 3;
			}
		}

		public override async void OnNavigatedTo(NavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);
			// On Android, a disabled location service stops navigation handling here, before any
			// permission request.
			if (Device.RuntimePlatform == Device.Android && !_locationService.IsLocationEnabled)
			{
				ShowLocationServiceErrorMessage();
				return;
			}
			if (await GetLocationPermission())
			{
				await locationModel.GetLocation();
			}
		}

		async void OnNoConnectivityOkCommand()
		{
			ShowingFullPageMessage = false;
			await _navigationService.GoBackAsync();
		}

		async void OnDateSelected(object date)
		{
			// The object parameter is cast directly to DateTime, so any other argument type throws
			// InvalidCastException.
			await DateSelected((DateTime)date);
		}

		public bool ShowingSunrise
		{
			get => _showingSunrise;
			set
			{
				if (_showingSunrise == value)
				{
					return;
				}

				// SetProperty raises the change notification. The background then follows the
				// view, using the sunrise image when true and the moonrise image when false,
				// unless the license URL check selects the fixed alternate image.
				this.SetProperty(ref _showingSunrise, value);

				if (_configService.Config.Urls["LICENSEDATAURL"].ToLower().Contains("bahamas"))
				{
					SunMoonBackgroundImage = "SyteTra.Core.Resources.BG_Sunrise_Sunset_BHS";
				}
				else
				{
					SunMoonBackgroundImage = (_showingSunrise ?
						  "SyteTra.Core.Resources.BG_Sunrise_Sunset" :
								  "SyteTra.Core.Resources.BG_Moonrise_Moonset");
				}
			}
		}
		bool _showingSunrise = true;

		public void ToggleMoonBgColor()
		{
			// Flips between the faint tint and Transparent. Any other value set from outside is
			// reset to the tint on the next call.
			if (MoonTitleBgColor == "#11FFFFFF")
			{
				MoonTitleBgColor = "Transparent";
			}
			else
			{
				MoonTitleBgColor = "#11FFFFFF";
			}
		}

		public void ToggleSunBgColor()
		{
			if (SunTitleBgColor == "#11000000")
			{
				SunTitleBgColor = "Transparent";
			}
			else
			{
				SunTitleBgColor = "#11000000";
			}
		}

		public void ToggleMoonriseGridLocation()
		{
			// Row and column swap together, moving the moonrise cell between row 1, column 0 and
			// row 0, column 1.
			if (MoonriseRow == 1)
			{
				MoonriseRow = 0;
			}
			else
			{
				MoonriseRow = 1;
			}

			if (MoonriseColumn == 0)
			{
				MoonriseColumn = 1;
			}
			else
			{
				MoonriseColumn = 0;
			}
		}

		public void ToogleMoonriseRowHeight()
		{
			// Collapses the row to 0 while editing and restores 90 afterwards.
			if (MoonriseRowHeight == 90)
			{
				MoonriseRowHeight = 0;
			}
			else
			{
				MoonriseRowHeight = 90;
			}
		}

		#region "Visible Properties"
		public bool ChangeLocationVisible
		{
			get => _changeLocationVisible;
			set
			{
				if (_changeLocationVisible == value)
				{
					return;
				}
				_changeLocationVisible = value;
				OnPropertyChanged(nameof(ChangeLocationVisible));
			}
		}
		bool _changeLocationVisible;
		#endregion

		public string SunMoonBackgroundImage
		{
			get => _sunMoonBackgroundImage;
			set
			{
				if (string.Equals(_sunMoonBackgroundImage, value, StringComparison.Ordinal))
				{
					return;
				}

				_sunMoonBackgroundImage = value;
				OnPropertyChanged(nameof(SunMoonBackgroundImage));
			}
		}
		string _sunMoonBackgroundImage;

		public string StatusLabelText
		{
			get => _statusLabelText;
			set
			{
				if (string.Equals(_statusLabelText, value, StringComparison.Ordinal))
				{
					return;
				}

				_statusLabelText = value;
				OnPropertyChanged(nameof(StatusLabelText));
			}
		}
		string _statusLabelText;

		public int SecondRowSpan
		{
			get => _secondRowSpan;
			set
			{
				if (_secondRowSpan == value)
				{
					return;
				}

				_secondRowSpan = value;
				OnPropertyChanged(nameof(SecondRowSpan));
			}
		}

		int _secondRowSpan = 1;

		public string LocationNameText
		{
			get => _locationNameText;
			set
			{
				if (string.Equals(_locationNameText, value, StringComparison.Ordinal))
				{
					return;
				}

				_locationNameText = value;
				OnPropertyChanged(nameof(LocationNameText));
			}
		}
		string _locationNameText;

		public LocationModel locationModel
		{
			get => _locationModel;
			set
			{
				if (Equals(_locationModel, value))
				{
					return;
				}

				_locationModel = value;
				OnPropertyChanged(nameof(locationModel));
			}
		}
		LocationModel _locationModel;

		public FeedingTimesObject SelectedData
		{
			get => _selectedData;
			set
			{
				if (Equals(_selectedData, value))
				{
					return;
				}

				_selectedData = value;
				OnPropertyChanged(nameof(SelectedData));
			}
		}
		FeedingTimesObject _selectedData;

		public DateTime MinDate
		{
			get => _minDate;
			private set
			{
				if (DateTime.Equals(_minDate, value))
				{
					return;
				}

				_minDate = value;
				OnPropertyChanged(nameof(MinDate));
			}
		}
		/// <summary>
		/// The picker range starts at the moment the view model is created and spans 29 days ahead;
		/// both bounds are captured once.
		/// </summary>
		DateTime _minDate = DateTime.Now;

		public DateTime MaxDate
		{
			get => _maxDate;
			private set
			{
				if (DateTime.Equals(_maxDate, value))
				{
					return;
				}

				_maxDate = value;
				OnPropertyChanged(nameof(MaxDate));
			}
		}
		DateTime _maxDate = DateTime.Now.AddDays(29);

		public string PhaseText
		{
			get => _phaseText;
			set
			{
				if (string.Equals(_phaseText, value, StringComparison.Ordinal))
				{
					return;
				}
				_phaseText = value;
				OnPropertyChanged(nameof(PhaseText));
			}
		}
		string _phaseText;

		public string PhaseFileName
		{
			get => _phaseFileName;
			set
			{
				if (string.Equals(_phaseFileName, value, StringComparison.Ordinal))
				{
					return;
				}
				_phaseFileName = value;
				OnPropertyChanged(nameof(PhaseFileName));
			}
		}
		string _phaseFileName;

		public bool ShowDatePicker
		{
			get => _showDatePicker;
			set
			{
				if (_showDatePicker == value)
				{
					return;
				}
				_showDatePicker = value;
				OnPropertyChanged(nameof(ShowDatePicker));
			}
		}
		bool _showDatePicker = false;

		public async Task LoadSunMoonTimes(Position newPos)
		{
			List<FeedingTimesObject> times;

			try
			{
				// The loading overlay blocks the page and the change-location button is hidden
				// during the fetch. Both are restored in the try and in the catch, so a failed
				// fetch does not leave them stuck.
				UserDialogs.Instance.ShowLoading("Loading", MaskType.Black);

				ChangeLocationVisible = false;

				times = await CoreApp.AppUtilities.GetFeedingTimes(newPos.Latitude, newPos.Longitude);

				sunmoonTimesData = times;
				// A null or empty result shows the error message and keeps the old
				// CoreApp.UserAppData. sunmoonTimesData has already been overwritten, so a null
				// result lets RequestTimeData fetch again, while an empty list does not.
				if ((sunmoonTimesData == null) || (sunmoonTimesData.Count == 0))
				{
					ShowPrimaryErrorMessage();

					UserDialogs.Instance.HideLoading();
				}
				else if (sunmoonTimesData.Count >= 1)
				{
					// A successful result replaces the app-wide cache, which the constructor of a
					// new instance reads instead of fetching.
					CoreApp.UserAppData = sunmoonTimesData;
					BuildDisplay(sunmoonTimesData.First());

					UserDialogs.Instance.HideLoading();

					recursionCount = 0;
				}
				else
				{
					UserDialogs.Instance.HideLoading();
				}

				UserDialogs.Instance.HideLoading();

				ChangeLocationVisible = _configService.Config.ChangeSunMoonLocation;
			}
			catch (Exception e)
			{
				// Failures are not reported to the user; the catch only clears the overlay and
				// restores the button.
				await Task.Delay(1);

				UserDialogs.Instance.HideLoading();

				ChangeLocationVisible = _configService.Config.ChangeSunMoonLocation;
			}
		}

		private FeedingTimesObject GetDataForSelectedDate(DateTime selectedDate)
		{
			// Exact DateTime equality is used, so a picker date at midnight matches only a record
			// whose datadate is also at midnight. Returns null when no data is loaded or nothing
			// matches.
			return sunmoonTimesData?.FirstOrDefault(x => x.datadate == selectedDate);
		}

		private async Task DateSelected(DateTime date)
		{
			SelectedData = GetDataForSelectedDate(date);
		}

		async Task UpdateDisplay(FeedingTimesObject timesData)
		{
			try
			{
				BuildDisplay(timesData);
			}
			catch (Exception ex)
			{
				ShowPrimaryErrorMessage();
			}
		}

		private async void RequestTimeData()
		{
			// Fetches only while no list is held. After any load assigns a non-null list, even an
			// empty one, further location messages do nothing.
			if (sunmoonTimesData == null)
			{
				if (!IsBusy)
				{
					IsBusy = true;
					await LoadSunMoonTimes(CurrentPosition);
					IsBusy = false;
				}
			}
		}

		private void BuildDisplay(FeedingTimesObject timesData)
		{
			if (timesData == null)
			{
				return;
			}

			// Moon phase fields are refreshed here only in the moon view; SunMoonSwitchCommand
			// fills them when the user switches later.
			SelectedData = timesData;

			// moonrise/moonset things
			if (!ShowingSunrise)
			{
				GetPhaseFromData(timesData);
			}
		}
		private void GetPhaseFromData(FeedingTimesObject data)
		{
			// Display the Moon Phases.
			PhaseFileName = data.MoonPhaseText;
			// Maps the feed's phase keys to an image name and a label. Several keys share the
			// waning quarter image with different labels. An unknown key leaves PhaseFileName as
			// the raw key and PhaseText unchanged from the previous record.
			switch (data.MoonPhaseText)
			{
				case "waxing_quarter":
				case "first_quarter":
					PhaseFileName = "moon_waxing_quarter";
					PhaseText = "First Quarter";
					break;

				case "last_quarter":
					PhaseFileName = "moon_waning_quarter";
					PhaseText = "Last Quarter";
					break;

				case "waxing_gibbous":
					PhaseFileName = "moon_waxing_gibbous";
					PhaseText = "Waxing Gibbous";
					break;

				case "waxing_crescent":
					PhaseFileName = "moon_waxing_crescent";
					PhaseText = "Waxing Crescent";
					break;

				case "waning_quarter":
					PhaseFileName = "moon_waning_quarter";
					PhaseText = "Last Quarter";
					break;


				case "third_quarter":
					PhaseFileName = "moon_waning_quarter";
					PhaseText = "Third Quarter";
					break;

				case "waning_gibbous":
					PhaseFileName = "moon_waning_gibbous";
					PhaseText = "Waning Gibbous";
					break;

				case "waning_crescent":
					PhaseFileName = "moon_waning_crescent";
					PhaseText = "Waning Crescent";
					break;

				case "new":
					PhaseFileName = "moon_new";
					PhaseText = "New Moon";
					break;

				case "full":
					PhaseFileName = "moon_full";
					PhaseText = "Full Moon";
					break;
			}
			// Prefixes the resource namespace; for example, 'full' becomes
			// 'SyteTra.Core.Resources.moon_full'.
			PhaseFileName = "SyteTra.Core.Resources." + PhaseFileName;
		}
	}
}
