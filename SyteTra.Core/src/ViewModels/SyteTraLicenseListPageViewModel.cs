/*
 * A view model for the license list page: it loads stored licenses on a background task when built
 * and again on every RefreshLicensesEvent, and exposes them for binding. Picking a license opens a
 * detail page, and the add command opens a lookup form once API and network checks pass. Each time
 * the page is navigated to, it makes sure a primary user exists, taking the first stored license
 * and optionally enrolling biometrics. It then turns a "lookupResult" parameter into one chosen
 * customer, registers the device for notifications and moves on to the add page. Error screens use
 * the base class's full-page message properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Net.Http;

using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;
using SyteTra.Logging.Interfaces;

using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;

using Plugin.Connectivity;
using Plugin.Settings;

using Xamarin.Forms;
using System.Net.Http.Headers;
using SyteTra.Core.Services;
using SyteTra.Core.Views;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace SyteTra.Core.ViewModels {
	public class SyteTraLicenseListPageViewModel : ViewModelBase {
		/// <summary>
		/// Source tag passed to _logService.Track when the page is constructed.
		/// </summary>
		protected const string LOG_SOURCE = "LIC_LIST";

		// Page Background
		private string _pageBackgroundImage;
		public string PageBackgroundImage {
			get { return _pageBackgroundImage; }
			// The ordinal comparison skips the change notification when the same path is set
			// again; the setter is private, so only the constructor fills it.
			private set { if (string.Equals(_pageBackgroundImage, value, StringComparison.Ordinal)) return; _pageBackgroundImage = value; OnPropertyChanged(nameof(PageBackgroundImage)); }
			}

		private Config _appConfig;
		public Config AppConfig {
			get { return _appConfig; }
			set { if (object.Equals(_appConfig, value)) return; _appConfig = value; OnPropertyChanged(nameof(AppConfig)); }
		}

		private Color _pageBackgroundFilter;
		public Color PageBackgroundFilter {
			get { return _pageBackgroundFilter; }
			set { if (_pageBackgroundFilter == value) return; _pageBackgroundFilter = value; OnPropertyChanged(nameof(PageBackgroundFilter)); }
		}

		private ILicenseService _licenseService;
		private IBiometricsService _biometricsService;
		private INotificationService _notificationService;
		private ILogService _logService;
		private INavigationService _navigationService;
		private IPageDialogService _dialogService;

		private DelegateCommand _addLicenseCommand;
		public DelegateCommand AddLicenseCommand {
			get { return _addLicenseCommand; }
			set { if (object.Equals(_addLicenseCommand, value)) return; _addLicenseCommand = value; OnPropertyChanged(nameof(AddLicenseCommand)); }
		}
		/// <summary>
		/// Public fields set once in the constructor; NoConnectivityCommand is the button command
		/// of both error screens in ShowAddLicensePage.
		/// </summary>
		public DelegateCommand TlsButtonCommand;
		public DelegateCommand NoConnectivityCommand;

		private bool _showPermits;
		public bool ShowPermits {
			get { return _showPermits; }
			set { if (_showPermits == value) return; _showPermits = value; OnPropertyChanged(nameof(ShowPermits)); }
		}
		private bool _hasPermits;
		public bool HasPermits {
			get { return _hasPermits; }
			set { if (_hasPermits == value) return; _hasPermits = value; OnPropertyChanged(nameof(HasPermits)); }
		}

		private ObservableCollection<StoredPermit> _storedPermits;
		public ObservableCollection<StoredPermit> StoredPermits {
			get { return _storedPermits; }
			set { if (object.Equals(_storedPermits, value)) return; _storedPermits = value; OnPropertyChanged(nameof(StoredPermits)); }
		}

		/// <summary>
		/// GetLicenses writes this on every load, but it replaces StoredLicenses only when it is
		/// true, so a load that finds no licenses leaves the previous collection in place.
		/// </summary>
		private bool _hasLicenses;
		public bool HasLicenses {
			get { return _hasLicenses; }
			set { if (_hasLicenses == value) return; _hasLicenses = value; OnPropertyChanged(nameof(HasLicenses)); }
		}

		private ObservableCollection<StoredLicense> _storedLicenses;
		public ObservableCollection<StoredLicense> StoredLicenses {
			get { return _storedLicenses; }
			set { if (object.Equals(_storedLicenses, value)) return; _storedLicenses = value; OnPropertyChanged(nameof(StoredLicenses)); }
		}

		private string _pageTitle;
		public string pageTitle {
			get { return _pageTitle; }
			set { if (string.Equals(_pageTitle, value, StringComparison.Ordinal)) return; _pageTitle = value; OnPropertyChanged(nameof(pageTitle)); }
		}

		private string _buttonTitle;
		public string buttonTitle {
			get { return _buttonTitle; }
			set { if (string.Equals(_buttonTitle, value, StringComparison.Ordinal)) return; _buttonTitle = value; OnPropertyChanged(nameof(buttonTitle)); }
	}

		private string _noLicenseString;
		public string noLicenseString {
			get { return _noLicenseString; }
			set { if (string.Equals(_noLicenseString, value, StringComparison.Ordinal)) return; _noLicenseString = value; OnPropertyChanged(nameof(noLicenseString)); }
		}

		//Needed to check on whether the api is live
		private bool _isApiAvailable = true;
		/// <summary>
		/// Starts true and is the first gate in ShowAddLicensePage, checked before connectivity.
		/// </summary>
		public bool IsApiAvailable
		{
			get { return _isApiAvailable; }

			set { if (_isApiAvailable == value) return; _isApiAvailable = value; OnPropertyChanged(nameof(IsApiAvailable)); }
		}

		private string _myLicenseHeader;
		public string MyLicenseHeader
		{
			get { return _myLicenseHeader; }
			set { if (string.Equals(_myLicenseHeader, value, StringComparison.Ordinal)) return; _myLicenseHeader = value; OnPropertyChanged(nameof(MyLicenseHeader)); }
		}

		public SyteTraLicenseListPageViewModel(ILicenseService licenseService, IBiometricsService biometricsService, INotificationService notificationService, IConfigService configService, ILogService logService, INavigationService navigationService, IPageDialogService dialogService, IEventAggregator eventAggregator) : 
			base(configService, eventAggregator) {
			_licenseService = licenseService;
			_biometricsService = biometricsService;
			_notificationService = notificationService;
			_logService = logService;
			_navigationService = navigationService;
			_dialogService = dialogService;

			// Builds an embedded-resource style name from the app name and the app-level resource
			// value, e.g. AppName "App" and resource "bg.png" give "App.Resources.bg.png"; a
			// missing resource key throws here.
			PageBackgroundImage = $"{CoreApp.AppName}.Resources.{((Application)CoreApp.App).Resources["MyLicensesPageBackgroundImage"]}";

			_logService.Track(LOG_SOURCE, " List Licenses Page", null);

			AddLicenseCommand = new DelegateCommand(OnAddLicense);
			// Hides the message before going back so the overlay is not left showing.
			TlsButtonCommand = new DelegateCommand(async () => {ShowingFullPageMessage = false; await _navigationService.GoBackAsync(); }); // closes license screen
			NoConnectivityCommand = new DelegateCommand(() => ShowingFullPageMessage = false);

			PageTitle = configService.Config.LicensingConfig.PageTitle;
			buttonTitle = configService.Config.LicensingConfig.ButtonTitle;
			noLicenseString = configService.Config.LicensingConfig.NoLicenseString;
			MyLicenseHeader = configService.Config.LicensingConfig.MyLicensesHeader;

			// Runs the first load on the thread pool so the constructor does not wait; the
			// property changes it makes are raised off the UI thread.
			Task.Run(async () => { await this.GetLicenses(); });
			// The handler runs on the UI thread but hands the load to the thread pool again, so
			// each event starts its own load; overlapping loads set StoredLicenses in whatever
			// order they finish.
			_eventAggregator.GetEvent<RefreshLicensesEvent>().Subscribe(() => { Task.Run(async () => { await this.GetLicenses(); }); }, ThreadOption.UIThread);

		}

		/// <summary>
		/// Wraps the task-returning method so it fits DelegateCommand's Action.
		/// </summary>
		private async void OnAddLicense() { await ShowAddLicensePage(); }

		/// <summary>
		/// Shows the API-unavailable message first, then checks the network; it navigates only when
		/// both checks pass.
		/// </summary>
		private async Task ShowAddLicensePage() {
			if (!IsApiAvailable)				
				{
					FullPageMessageTitle = "Error";
					FullPageMessageText = "Sorry, the account search is unavailable. Please try again later.";
					FullPageMessageButtonText = "OK";
					FullPageMessageButtonCommand = NoConnectivityCommand;
					ShowingFullPageMessage = true;
					return;
				}
			
			var baseUrl = _configService.Config.GetUrl("FORMSBASEURL");
			// This is the plugin's current network state, not proof that the server can be
			// reached.
			var isUp = CrossConnectivity.Current.IsConnected;
			if (isUp) { 
				// The form name travels as a query parameter; a "lookupResult" parameter arriving
				// back on this page is handled in OnNavigatedTo.
				await _navigationService.NavigateAsync("SyteTraFormPage?FormName=LicenseLookup");
			}
			else {
				FullPageMessageTitle = "No Internet Connection";
				FullPageMessageText = "Sorry, this feature requires an internet connection.";
				FullPageMessageButtonText = "OK";
				FullPageMessageButtonCommand = NoConnectivityCommand;
				ShowingFullPageMessage = true;
			}
		}

		private StoredLicense _selectedItem;
		public StoredLicense SelectedItem {
			get { return _selectedItem; }
			// Resetting the selection to null right after it is set re-enters this setter, which
			// stops at the null check, so no row stays highlighted and the same license can be
			// picked again; the navigation uses the captured value, not the cleared field.
			set {
				if (object.Equals(_selectedItem, value)) return; _selectedItem = value;
				OnPropertyChanged(nameof(SelectedItem));

				if (_selectedItem != null) {
					SelectedItem = null;
					Task.Run(async () => await NavigateToItem(value));
				}
			}

		}

		/// <summary>
		/// Marshals navigation onto the main thread; the returned task completes once the work is
		/// queued, not when the page has opened, and the false argument asks for non-modal
		/// navigation.
		/// </summary>
		private async Task NavigateToItem(StoredLicense license) {
			await Task.Run(() => {
				Device.BeginInvokeOnMainThread(async () => {
					var p = new NavigationParameters();
					p.Add("license", license);

					await _navigationService.NavigateAsync(nameof(SyteTraLicenseViewPage), p, false);
				});
			});
		}

		/// <summary>
		/// Asks the service whether any licenses exist before fetching them, and sends the tracking
		/// event only when a primary user is found.
		/// </summary>
		private async Task GetLicenses() {
			HasLicenses = await _licenseService.ExistingLicenses();
			if (HasLicenses) {
				var licenses = await _licenseService.GetExistingLicenses();
				StoredLicenses = new ObservableCollection<StoredLicense>(licenses);
				var user = await _licenseService.GetPrimaryUser();
				if (user != null) {
					var customerId = user.customerId;

					// Sends "my_licenses" with the full license list and the primary user's
					// customer id.
					_licenseService.TrackTealiumEvent("my_licenses", licenses, customerId);
				}
			}
		}

#pragma warning disable PCS0006 // Generated code has been disabled from analysis by Prism Code Style Analysis
		/// <summary>
		/// Called on every navigation to the page; setup runs only while the service has no primary
		/// user.
		/// </summary>
		public async Task CheckForPrimaryUserAsync() {
			var user = await _licenseService.GetPrimaryUser();

			if (user == null)
				await SetPrimaryUserAsync();
		}

		/// <summary>
		/// Ignores cid and returns a fresh random GUID string on each call.
		/// </summary>
		public string GenerateNewBiometricsToken(string cid) {
			return Guid.NewGuid().ToString();
		}

		/// <summary>
		/// Does nothing when there are no licenses; otherwise the first license in the list becomes
		/// the primary user, then other subscribers are told and biometrics may be offered.
		/// </summary>
		public async Task SetPrimaryUserAsync() {
			var licenses = await _licenseService.GetExistingLicenses();
			if ((licenses != null) && (licenses.Count > 0)) {
				var userChosen = licenses[0];

				await _licenseService.UpdatePrimaryUser(userChosen);
				await _dialogService.DisplayAlertAsync("Primary User Set", $"{userChosen.Name}  was set as the primary user.\n\nYou can edit who the primary user is by selecting a name then navigating to the options list.", "Okay");
				// Sent with this view model as sender under the "PrimaryUserUpdated" message name.
				MessagingCenter.Send<SyteTraLicenseListPageViewModel>(this, "PrimaryUserUpdated");

				// Biometrics are offered only when config enables them and the device reports them
				// as available; platforms other than iOS and Android skip the offer.
				if (_configService.Config.UseBiometrics) {
					var isBiometricAvailable = await DependencyService.Get<IBiometricAuthenticateService>().isBiometricsAvailableAsync();
					if (isBiometricAvailable) {
						if (Device.RuntimePlatform == @"iOS") { 
							var isConfirmed = await _dialogService.DisplayAlertAsync("Enable Face ID or Touch ID", "Enable biometrics to quickly log into your SyteTra account next time!", "Yes", "No");
							if (isConfirmed) {
								// On iOS the customer flag is set to true before authentication,
								// so a failed authentication leaves it true while
								// IsBiometricsEnabled stays as it was.
								CrossSettings.Current.AddOrUpdateValue(userChosen.customerId, true);
								var authed = await DependencyService.Get<IBiometricAuthenticateService>().DoBiometricsAsync();
								if (authed) {
									// The random token is stored as DeviceId, then serialized
									// together with the customer id as indented JSON under
									// BiometricToken before the model is handed to the biometrics
									// service.
									var baseString = GenerateNewBiometricsToken(userChosen.customerId);
									CrossSettings.Current.AddOrUpdateValue("DeviceId", baseString);

									BiometricsModel model = new BiometricsModel {
										DeviceId = baseString,
										CustomerID = userChosen.customerId
									};


									var serializedModel = JsonConvert.SerializeObject(model, Formatting.Indented);
									CrossSettings.Current.AddOrUpdateValue("BiometricToken", serializedModel.ToString());

									var settingsValue = CrossSettings.Current.GetValueOrDefault("BiometricToken", "");
									var rehydratedValue = JsonConvert.DeserializeObject<BiometricsModel>(settingsValue);
									_biometricsService.SetUserToken(model);

									// Both flags become true only after a successful
									// authentication.
									CrossSettings.Current.AddOrUpdateValue("IsBiometricsEnabled", true);
									CrossSettings.Current.AddOrUpdateValue(userChosen.customerId, true);
								}
							}
							else {
								// Declining clears both flags; a failed authentication after
								// accepting leaves them unchanged.
								CrossSettings.Current.AddOrUpdateValue("IsBiometricsEnabled", false);
								CrossSettings.Current.AddOrUpdateValue(userChosen.customerId, false);
							}
						}
						else if (Device.RuntimePlatform == @"Android") {
							var isConfirmed = await _dialogService.DisplayAlertAsync("Enable fingerprint or facial ID.", "Enable biometrics to quickly log into your SyteTra account next time!    ", "Yes", "No"); //spaces intentionally added to widen the dialog box for spacing
							if (isConfirmed) {
								// Same flow as iOS, except nothing is written before
								// authentication succeeds.
								var authed = await DependencyService.Get<IBiometricAuthenticateService>().DoBiometricsAsync();
								if (authed) {
									var baseString = GenerateNewBiometricsToken(userChosen.customerId);
									CrossSettings.Current.AddOrUpdateValue("DeviceId", baseString);

									BiometricsModel model = new BiometricsModel {
										DeviceId = baseString,
										CustomerID = userChosen.customerId
									};


									var serializedModel = JsonConvert.SerializeObject(model, Formatting.Indented);
									CrossSettings.Current.AddOrUpdateValue("BiometricToken", serializedModel.ToString());

									var settingsValue = CrossSettings.Current.GetValueOrDefault("BiometricToken", "");
									var rehydratedValue = JsonConvert.DeserializeObject<BiometricsModel>(settingsValue);
									_biometricsService.SetUserToken(model);

									CrossSettings.Current.AddOrUpdateValue("IsBiometricsEnabled", true);
									CrossSettings.Current.AddOrUpdateValue(userChosen.customerId, true);
								}
							}
							else {
								CrossSettings.Current.AddOrUpdateValue("IsBiometricsEnabled", false);
								CrossSettings.Current.AddOrUpdateValue(userChosen.customerId, false);
							}
						}
					}
				}
			}
		}
#pragma warning restore PCS0006 // Generated code has been disabled from analysis by Prism Code Style Analysis

		// Fires as soon as this page comes into view
		public override void OnNavigatingTo(NavigationParameters parameters) {
			base.OnNavigatingTo(parameters);
			// An eight-digit hex such as "#80000000" gives half-transparent black; an empty or
			// whitespace value leaves the current filter in place.
			var _filter = _configService.Config.LicensingConfig.BackgroundFilter;
			if (!string.IsNullOrWhiteSpace(_filter))
				PageBackgroundFilter = Color.FromHex(_filter);
		}

		// Fires after this page has loaded
		public override async void OnNavigatedTo(NavigationParameters parameters) {
			base.OnNavigatedTo(parameters);

			// Awaited first, so any primary-user and biometrics dialogs appear before the lookup
			// result is handled.
			await CheckForPrimaryUserAsync();

			if (parameters.ContainsKey("lookupResult")) {
				// The direct cast throws if the parameter holds another type.
				var lookupResult = (CustomerInformation)parameters["lookupResult"];
				if (lookupResult != null) {
					CustomerInfo customer = null;
					if (lookupResult.Customers.Count > 1) {
						// Each label is "First Last Ind" or "First Last Non-Ind", e.g. "A B Ind";
						// the choice is matched back by rebuilding the same label, so two
						// customers with equal labels resolve to the first one.
						var selection = await _dialogService.DisplayActionSheetAsync("Please select which account from the list below", "Cancel", null, lookupResult.Customers.Select(x => x.FirstName + " " + x.LastName + " " + (x.IsIndividual ? "Ind" : "Non-Ind")).ToArray());
						// A null answer or one that matches no label leaves customer null, and the
						// handler then ends.
						if (selection != null)
							customer = lookupResult.Customers.FirstOrDefault(x => x.FirstName + " " + x.LastName + " " + (x.IsIndividual ? "Ind" : "Non-Ind") == selection);
					}
					else
						customer = lookupResult.Customers.FirstOrDefault();

					if (customer != null) {
						var isRegistered = false;
						// A customer with no name at all gets the license Name as FirstName, but
						// only when the lookup returns a non-empty name.
						if ((customer.FirstName == null) && (customer.LastName == null)) {
							var cid = await _licenseService.GetCustomerLicenseByID(customer.CustomerId.ToString());
							if ((cid != null) && (cid.Name != "")) customer.FirstName = cid.Name;
						}

						// isRegistered is true only when a stored device token exists and the
						// registration call completes without throwing.
						var token = CrossSettings.Current.GetValueOrDefault("DeviceToken", null);
						if (!String.IsNullOrWhiteSpace(token)) {
							await _notificationService.RegisterDeviceForCustomerId(token, Device.RuntimePlatform.ToString(), customer.CustomerId);
							isRegistered = true;
						}
						var navParms = new NavigationParameters();
						navParms.Add("customer", customer);
						navParms.Add("registered", isRegistered);
						// The add page receives the chosen customer and whether the device was
						// registered for it.
						await _navigationService.NavigateAsync(nameof(SyteTraLicenseAddPage), navParms);


					}
				}
			}
		}
	}
}
