/*
 * Backs the page that lists the user's stored licenses and permits, lets the user switch between
 * the two lists, open an item, and start adding a license. The constructor wires up the commands,
 * starts both list loads on background tasks, and subscribes to refresh events so other code can
 * reload either list. Selecting an item clears the selection and navigates to that item's page on
 * the main thread. Each time the page is shown, it first makes sure a primary user exists,
 * offering biometric sign-in setup when it sets one, and then handles any account lookup result
 * passed in the navigation parameters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;
using SyteTra.Logging.Interfaces;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Settings;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace SyteTra.Core.ViewModels
{
    /// <summary>
    /// Relies on ViewModelBase for _configService, _eventAggregator, PageTitle and the full-page
    /// message properties, none of which are declared here.
    /// </summary>
    public class SyteTraAccountPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Tag passed to the log service for this page's events.
        /// </summary>
        protected const string LOG_SOURCE = "ACCOUNT_PAGE";

        private string _pageBackgroundImage;
        /// <summary>
        /// Set only by the constructor, because the setter is private; the ordinal comparison skips
        /// the change notification when the value is unchanged.
        /// </summary>
        public string PageBackgroundImage
        {
            get
            {
                return _pageBackgroundImage;
            }
            private set
            {
                if (string.Equals(_pageBackgroundImage, value, StringComparison.Ordinal))
                    return;

                _pageBackgroundImage = value;
                OnPropertyChanged(nameof(PageBackgroundImage));
            }
        }

        private Xamarin.Forms.Color _pageBackgroundFilter;
        /// <summary>
        /// Colour overlay for the background. OnNavigatingTo sets it from the licensing config.
        /// </summary>
        public Xamarin.Forms.Color PageBackgroundFilter
        {
            get
            {
                return _pageBackgroundFilter;
            }
            set
            {
                if (_pageBackgroundFilter == value)
                    return;

                _pageBackgroundFilter = value;
                OnPropertyChanged(nameof(PageBackgroundFilter));
            }
        }

        /// <summary>
        /// Starts at "0", the license tab, which matches ShowLicenses being set to true at the end
        /// of the constructor.
        /// </summary>
        private string _currentFilterButton = "0";

        public string CurrentFilterButton
        {
            get
            {
                return _currentFilterButton;
            }
            set
            {
                if (string.Equals(_currentFilterButton, value, StringComparison.Ordinal))
                    return;

                _currentFilterButton = value;
                OnPropertyChanged(nameof(CurrentFilterButton));
            }
        }

        private readonly ILicenseService _licenseService;
        private readonly IBiometricsService _biometricsService;
        private readonly IPermitService _permitService;
        private readonly INotificationService _notificationService;
        private readonly ILogService _logService;
        private readonly INavigationService _navigationService;
        private readonly IPageDialogService _dialogService;

        /// <summary>
        /// The order matters only in that the commands exist before any binding reads them. The two
        /// loads started here are not awaited, so the constructor returns before the lists are
        /// filled.
        /// </summary>
        public SyteTraAccountPageViewModel(ILicenseService licenseService, IBiometricsService biometricsService, IPermitService permitService, INotificationService notificationService, IConfigService configService, ILogService logService, INavigationService navigationService, IPageDialogService dialogService, IEventAggregator eventAggregator) : base(configService, eventAggregator)
        {
            _licenseService = licenseService;
            _biometricsService = biometricsService;
            _permitService = permitService;
            _notificationService = notificationService;
            _logService = logService;

            //Prism
            _navigationService = navigationService;
            _dialogService = dialogService;

            // Builds an embedded resource path: with AppName "SyteTra" and resource value "bg.png"
            // this gives "SyteTra.Resources.bg.png". The resource key must exist, or the indexer
            // throws.
            PageBackgroundImage = $"{CoreApp.AppName}.Resources.{((Application)CoreApp.App).Resources["MyLicensesPageBackgroundImage"]}";

            // Records one page-open event under LOG_SOURCE.
            _logService.Track(LOG_SOURCE, " Page", null);

            AddLicenseCommand = new DelegateCommand(OnAddLicense);
            FilterButtonCommand = new DelegateCommand<string>(OnFilterButtonCommand);
            // Hides any full-page message before popping back one page, so the message is gone if
            // this page is shown again.
            TlsButtonCommand = new DelegateCommand(async () =>
            {
                ShowingFullPageMessage = false;
                await _navigationService.GoBackAsync();
            });
            // Only hides the message. ShowAddLicensePage installs it as the button command of the
            // offline message.
            NoConnectivityCommand = new DelegateCommand(() => ShowingFullPageMessage = false);

            PageTitle = "Licenses & Permits";

            // Each load runs on the thread pool, and its results reach the view through property
            // change notifications raised from that thread.
            Task.Run(async () => await GetLicenses());
            Task.Run(async () => await GetPermits());

            // Each refresh event starts a new background reload, so two quick events can run two
            // loads of the same list at once.
            _eventAggregator.GetEvent<RefreshLicensesEvent>().Subscribe(() => Task.Run(async () => await GetLicenses()));
            _eventAggregator.GetEvent<RefreshPermitsEvent>().Subscribe(() => Task.Run(async () => await GetPermits()));

            ShowLicenses = true;
        }

        /// <summary>
        /// "0" shows licenses and any other string shows permits; for example "1" sets ShowLicenses
        /// to false.
        /// </summary>
        private async void OnFilterButtonCommand(string button)
        {
            CurrentFilterButton = button;
            ShowLicenses = button == "0";
        }

        private DelegateCommand _addLicenseCommand;
        public DelegateCommand AddLicenseCommand
        {
            get
            {
                return _addLicenseCommand;
            }
            set
            {
                if (Equals(_addLicenseCommand, value))
                    return;

                _addLicenseCommand = value;
                OnPropertyChanged(nameof(AddLicenseCommand));
            }
        }
        public DelegateCommand TlsButtonCommand;
        public DelegateCommand NoConnectivityCommand;
        private DelegateCommand<string> _filterButtonCommand;
        public DelegateCommand<string> FilterButtonCommand
        {
            get
            {
                return _filterButtonCommand;
            }
            set
            {
                if (Equals(_filterButtonCommand, value))
                    return;

                _filterButtonCommand = value;
                OnPropertyChanged(nameof(FilterButtonCommand));
            }
        }

        private bool _showLicenses;

        public bool ShowLicenses
        {
            get
            {
                return _showLicenses;
            }
            set
            {
                if (_showLicenses == value)
                    return;

                _showLicenses = value;
                OnPropertyChanged(nameof(ShowLicenses));
            }
        }

        /// <summary>
        /// Computed from HasLicenses and HasPermits with no field of its own; those two setters
        /// raise its change notification.
        /// </summary>
        public bool HasAccounts
        {
            get
            {
                return HasLicenses || HasPermits;
            }
            set
            {
                if (HasAccounts == value)
                    return;

                HasAccounts = value;
                OnPropertyChanged(nameof(HasAccounts));
            }
        }

        private bool _hasPermits;

        public bool HasPermits
        {
            get
            {
                return _hasPermits;
            }
            set
            {
                if (_hasPermits == value)
                    return;

                _hasPermits = value;
                // HasAccounts depends on this value, so its binding must be told to re-read as
                // well.
                OnPropertyChanged(nameof(HasAccounts));
                OnPropertyChanged(nameof(HasPermits));
            }
        }

        /// <summary>
        /// Replaced only when a load finds permits. A reload that finds none leaves the earlier
        /// collection in place.
        /// </summary>
        private ObservableCollection<StoredPermit> _storedPermits;

        public ObservableCollection<StoredPermit> StoredPermits
        {
            get
            {
                return _storedPermits;
            }
            set
            {
                if (Equals(_storedPermits, value))
                    return;

                _storedPermits = value;
                OnPropertyChanged(nameof(StoredPermits));
            }
        }

        private bool _hasLicenses;

        public bool HasLicenses
        {
            get
            {
                return _hasLicenses;
            }
            set
            {
                if (_hasLicenses == value)
                    return;

                _hasLicenses = value;
                // Raised for the same reason as in HasPermits: HasAccounts reads this flag.
                OnPropertyChanged(nameof(HasAccounts));
                OnPropertyChanged(nameof(HasLicenses));
            }
        }

        /// <summary>
        /// Like StoredPermits, assigned only when HasLicenses is true after a load.
        /// </summary>
        private ObservableCollection<StoredLicense> _storedLicenses;

        public ObservableCollection<StoredLicense> StoredLicenses
        {
            get
            {
                return _storedLicenses;
            }
            set
            {
                if (Equals(_storedLicenses, value))
                    return;

                _storedLicenses = value;
                OnPropertyChanged(nameof(StoredLicenses));
            }
        }

        private StoredLicense _selectedLicense;
        public StoredLicense SelectedLicense
        {
            get { return _selectedLicense; }
            // Acts as a tap handler: after notifying, a non-null choice is reset to null and the
            // captured value is opened.
            set
            {
                if (Equals(_selectedLicense, value))
                    return;

                _selectedLicense = value;
                OnPropertyChanged(nameof(SelectedLicense));

                if (_selectedLicense == null)
                    return;

                // Re-enters this setter with null, which notifies and returns early. The list
                // selection clears, so tapping the same license again counts as a change.
                SelectedLicense = null;
                Task.Run(async () => await NavigateToItem(value));
            }
        }

        /// <summary>
        /// Writes the license to currentLicense.json, then opens the license view page with the
        /// license as the "license" parameter.
        /// </summary>
        private async Task NavigateToItem(StoredLicense license)
        {
            var p = new NavigationParameters();
            p.Add("license", license);
            SaveCurrentLicenseInfo(license);

            // BeginInvokeOnMainThread only queues the work, so awaiting r waits for the queuing
            // and not for the navigation. The false/true arguments request non-modal, animated
            // navigation.
            Task r = Task.Run(() => Device.BeginInvokeOnMainThread(async () =>
            {
                await _navigationService.NavigateAsync("SyteTraLicenseViewPage", p, false, true);
            }));

            await r;
        }

        /// <summary>
        /// Runs on every OnNavigatedTo. It calls SetPrimaryUserAsync only when the license service
        /// returns no primary user.
        /// </summary>
        public async Task CheckForPrimaryUserAsync()
        {
            var primaryUser = await _licenseService.GetPrimaryUser();
            if (primaryUser == null)
            {
                await SetPrimaryUserAsync();
            }

        }

        /// <summary>
        /// Returns a new random GUID string, which becomes both the stored DeviceId and the
        /// DeviceId inside the biometric token.
        /// </summary>
        public string GenerateNewBiometricsToken(string cid)
        {
            var deviceId = Guid.NewGuid().ToString();
            return deviceId;
        }

        /// <summary>
        /// Does nothing if the license list is null or empty.
        /// </summary>
        public async Task SetPrimaryUserAsync()
        {
            var licenses = await _licenseService.GetExistingLicenses();
            if (licenses != null && licenses.Count > 0)
            {
                // The first license in the list becomes the primary user, with no prompt asking
                // which one.
                var existingLicense = licenses[0];

                await _licenseService.UpdatePrimaryUser(existingLicense);

                await _dialogService.DisplayAlertAsync("Primary User Set", existingLicense.Name + "  was set as the primary user.\n\nYou can edit who the primary user is by selecting a name then navigating to the options list.", "Okay");

                // Uses this view model as the sender, so MessagingCenter subscribers must
                // subscribe for SyteTraAccountPageViewModel to receive it.
                Xamarin.Forms.MessagingCenter.Send(this, "PrimaryUserUpdated");



                // Biometrics are offered only when the config enables them and the platform
                // service reports them available.
                if (_configService.Config.UseBiometrics)
                {
                    var currentService = Xamarin.Forms.DependencyService.Get<IBiometricAuthenticateService>();


                    if (await currentService.isBiometricsAvailableAsync())
                    {
                        // The iOS and Android branches differ only in the prompt text. Any other
                        // platform gets no prompt and no settings are written.
                        if (Device.RuntimePlatform == "iOS")
                        {

                            if (await _dialogService.DisplayAlertAsync("Enable Face ID or Touch ID", "Enable biometrics to quickly log into your SyteTra account next time!", "Yes", "No"))
                            {

                                // Settings are written only after a successful biometric check.
                                // Saying Yes and then failing the check leaves every setting as it
                                // was.
                                if (await currentService.DoBiometricsAsync())
                                {
                                    string guid = GenerateNewBiometricsToken(existingLicense.customerId);
                                    CrossSettings.Current.AddOrUpdateValue("DeviceId", guid);

                                    BiometricsModel biometricToSave = new BiometricsModel()
                                    {
                                        DeviceId = guid,
                                        CustomerID = existingLicense.customerId
                                    };

                                    var jsonToSave = JsonConvert.SerializeObject(biometricToSave, Formatting.Indented);


                                    // The same model is saved as indented JSON under
                                    // "BiometricToken" and passed to the biometrics service on the
                                    // next line.
                                    CrossSettings.Current.AddOrUpdateValue("BiometricToken", jsonToSave);




                                    _biometricsService.SetUserToken(biometricToSave);

                                    CrossSettings.Current.AddOrUpdateValue("IsBiometricsEnabled", true);
                                    // A second flag is stored under a key equal to the customer
                                    // id, so each customer has its own enabled state.
                                    CrossSettings.Current.AddOrUpdateValue(existingLicense.customerId, true);
                                }
                            }
                            else
                            {
                                // Declining writes false to both the global flag and the
                                // per-customer flag.
                                CrossSettings.Current.AddOrUpdateValue("IsBiometricsEnabled", false);
                                CrossSettings.Current.AddOrUpdateValue(existingLicense.customerId, false);
                            }
                        }
                        else if (Device.RuntimePlatform == "Android")
                        {

                            if (await _dialogService.DisplayAlertAsync("Enable fingerprint or facial ID.", "Enable biometrics to quickly log into your SyteTra account next time!    ", "Yes", "No"))
                            {

                                // Same token creation and storage as the iOS branch above.
                                if (await currentService.DoBiometricsAsync())
                                {
                                    string guid = GenerateNewBiometricsToken(existingLicense.customerId);
                                    CrossSettings.Current.AddOrUpdateValue("DeviceId", guid);

                                    BiometricsModel biometricToSave = new BiometricsModel()
                                    {
                                        DeviceId = guid,
                                        CustomerID = existingLicense.customerId
                                    };

                                    var jsonToSave = JsonConvert.SerializeObject(biometricToSave, Formatting.Indented);


                                    CrossSettings.Current.AddOrUpdateValue("BiometricToken", jsonToSave);




                                    _biometricsService.SetUserToken(biometricToSave);

                                    CrossSettings.Current.AddOrUpdateValue("IsBiometricsEnabled", true);
                                    CrossSettings.Current.AddOrUpdateValue(existingLicense.customerId, true);
                                }
                            }
                            else
                            {
                                CrossSettings.Current.AddOrUpdateValue("IsBiometricsEnabled", false);
                                CrossSettings.Current.AddOrUpdateValue(existingLicense.customerId, false);
                            }
                        }
                    }
                }
                existingLicense = null;
            }
        }

        /// <summary>
        /// Always writes to the fixed name currentLicense.json through the platform IFileService,
        /// with the whole license serialized as JSON.
        /// </summary>
        public void SaveCurrentLicenseInfo(StoredLicense license)
        {
            var fileName = "currentLicense.json";
            DependencyService.Get<IFileService>().SaveFile(fileName, JsonConvert.SerializeObject(license));
        }

        private StoredPermit _selectedPermit;
        public StoredPermit SelectedPermit
        {
            get { return _selectedPermit; }
            // Same tap-handler pattern as SelectedLicense: notify, reset to null, then open the
            // captured permit.
            set
            {
                if (Equals(_selectedPermit, value))
                    return;

                _selectedPermit = value;
                OnPropertyChanged(nameof(SelectedPermit));

                if (_selectedPermit == null)
                    return;

                SelectedPermit = null;
                Task.Run(async () => await NavigateToPermits(value));
            }
        }

        /// <summary>
        /// Passes only the permit's CustomerId to the permit list page, using the same main-thread
        /// queuing as NavigateToItem.
        /// </summary>
        private async Task NavigateToPermits(StoredPermit permit)
        {
            var p = new NavigationParameters();
            p.Add("customerId", permit.CustomerId);

            Task r = Task.Run(() => Device.BeginInvokeOnMainThread(async () =>
            {
                await _navigationService.NavigateAsync("SyteTraPermitListPage", p, false, true);
            }));

            await r;
        }

        private async void OnAddLicense()
        {
            await ShowAddLicensePage();
        }

        /// <summary>
        /// The add flow needs a network connection. Offline, it shows a full-page message instead
        /// of navigating.
        /// </summary>
        private async Task ShowAddLicensePage()
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                // The query string hands FormName=LicenseLookup to the form page.
                await _navigationService.NavigateAsync("SyteTraFormPage?FormName=LicenseLookup");
            }
            else
            {
                FullPageMessageTitle = "No Internet Connection";
                FullPageMessageText = "Sorry, this feature requires an internet connection.";
                FullPageMessageButtonText = "OK";
                // The OK button runs NoConnectivityCommand, which only hides this message.
                FullPageMessageButtonCommand = NoConnectivityCommand;

                ShowingFullPageMessage = true;
            }
        }

        /// <summary>
        /// Sets HasLicenses before the list, so the view can show the empty or non-empty state
        /// before the items arrive.
        /// </summary>
        private async Task GetLicenses()
        {
            HasLicenses = await _licenseService.ExistingLicenses();

            if (HasLicenses)
            {
                var licenses = await _licenseService.GetExistingLicenses();
                StoredLicenses = new ObservableCollection<StoredLicense>(licenses);

                // The tracking event is sent with the primary user's customer id alongside the
                // full license list.
                var existingLicense = await _licenseService.GetPrimaryUser();
                var cid = existingLicense.customerId;
                _licenseService.TrackTealiumEvent("my_licenses", licenses, cid);
                licenses = null;
            }
        }

        /// <summary>
        /// Unlike GetLicenses, this reads the list from the permit service's Permits property
        /// instead of awaiting a fetch.
        /// </summary>
        private async Task GetPermits()
        {
            HasPermits = await _permitService.HasExistingPermits();

            if (HasPermits)
            {
                // Entries whose Permits list is empty are dropped; for example, three entries with
                // counts 2, 0 and 1 give a collection of two.
                StoredPermits = new ObservableCollection<StoredPermit>(_permitService.Permits.Where(x => x.Permits.Count > 0));
            }
        }

        /// <summary>
        /// A blank or missing BackgroundFilter leaves the current colour unchanged.
        /// </summary>
        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            var backGroundFilter = _configService.Config.LicensingConfig.BackgroundFilter;
            if (!string.IsNullOrWhiteSpace(backGroundFilter))
            {
                // The config holds a hex string; for example "#FF0000" gives opaque red.
                PageBackgroundFilter = Xamarin.Forms.Color.FromHex(backGroundFilter);
            }
        }

        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // The primary-user check, including its dialogs, finishes before any lookup result is
            // handled.
            await CheckForPrimaryUserAsync();

            if (parameters.ContainsKey("lookupResult"))
            {
                // A direct cast, so a "lookupResult" value of another type throws
                // InvalidCastException.
                var result = (CustomerInformation)parameters["lookupResult"];

                if (result != null)
                {
                    CustomerInfo selectedAccount = null;
                    // With more than one customer the user picks one from an action sheet; with
                    // one customer it is taken directly, and with none selectedAccount stays null.
                    if (result.Customers.Count > 1)
                    {
                        // Each label is first name, last name and a type tag; for example
                        // FirstName "A", LastName "B" and IsIndividual true give "A B Ind".
                        var ids = result.Customers.Select(x => x.FirstName + " " + x.LastName + " " + (x.IsIndividual ? "Ind" : "Non-Ind")).ToArray();

                        var selection = await _dialogService.DisplayActionSheetAsync("Please select which account from the list below", "Cancel", null, ids);

                        if (selection != null)
                        {
                            // Maps the chosen text back by rebuilding each label. Two customers
                            // with identical labels resolve to the first one, and text that
                            // matches no label leaves selectedAccount null.
                            selectedAccount = result.Customers.FirstOrDefault(x => x.FirstName + " " + x.LastName + " " + (x.IsIndividual ? "Ind" : "Non-Ind") == selection);
                        }
                    }
                    else
                    {
                        selectedAccount = result.Customers.FirstOrDefault();
                    }

                    if (selectedAccount != null)
                    {
                        var registered = false;
                        // Registers this device for the chosen customer only if a "DeviceToken"
                        // setting holds a non-blank value.
                        var token = CrossSettings.Current.GetValueOrDefault("DeviceToken", null);
                        if (!string.IsNullOrWhiteSpace(token))
                        {
                            var result2 = await _notificationService.RegisterDeviceForCustomerId(token, Device.RuntimePlatform.ToString(), selectedAccount.CustomerId);
                            // Becomes true once the call returns without throwing, whatever it
                            // returns.
                            registered = true;
                        }

                        var p = new NavigationParameters();
                        p.Add("customer", selectedAccount);
                        p.Add("registered", registered);
                        // The add page receives the chosen customer and whether device
                        // registration took place.
                        await _navigationService.NavigateAsync("SyteTraLicenseAddPage", p, animated: true);
                    }
                    selectedAccount = null;
                }
                result = null;
            }
        }
    }
}
