/*
 * Backs the app's side drawer. It shows the drawer's logo, menu items and version text from the
 * loaded config, and turns menu picks and tab-bar events into navigation or into actions looked up
 * in the shared CoreApp.ItemActions table. It listens on the event aggregator for app start, app
 * resume, connectivity changes and explicit requests, and each of these can push offline game
 * checks and forms. Notifications and MessagingCenter license messages are routed to the license
 * add or sync actions. A hidden path switches between test and production configs, and each config
 * it downloads is applied, saved as a JSON file named after the app and announced through
 * RefreshConfigEvent.
 */
namespace SyteTra.Core.ViewModels
{
    using Prism.Navigation;
    using Prism.Commands;
    using System;
    using System.Collections.ObjectModel;
    using SyteTra.Logging.Interfaces;
    using Xamarin.Forms;
    using SyteTra.Core.Models;
    using System.Linq;
    using Prism.Events;
    using Acr.UserDialogs;
    using SyteTra.Core.Interfaces;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using Plugin.Settings;
    using SyteTra.Core.Email.Interfaces;
    using System.Threading.Tasks;
    using Plugin.Connectivity;
    using SyteTra.Core.Events;
    using SyteTra.Core.Views;
    using Prism.Services;

    public class MainMasterDetailViewModel : ViewModelBase
    {
        private INavigationService _navigationService;
        private ILogService _logService;
        private IPageDialogService _pageDialogService;
        private IFormsService _formsService;
        private IGameCheckService _gameCheckService;
        private IEmailService _emailService;
        private ILicenseService _licenseService;
        /// <summary>
        /// Backs IsShowing, which is cleared after a menu pick, a secret-code attempt or a switch
        /// back to production.
        /// </summary>
        private bool _isShowing;
        /// <summary>
        /// Raised on the ninth version tap while not in test mode, and cleared by either test-mode
        /// path, so the UI knows when to ask for the secret code.
        /// </summary>
        private bool _gettingSecretCode;
        /// <summary>
        /// Text entered for the secret code. DoSecretButton compares it with a code built from the
        /// date and then clears it.
        /// </summary>
        private string _secretCodeText;
        /// <summary>
        /// Rebuilt as a new collection from the config's DrawerMenuData on every SetupPage call.
        /// </summary>
        private ObservableCollection<DrawerMenuItem> _drawerMenuList;
        private string _versionString;
        /// <summary>
        /// Set true for the length of one CheckForUpdatedConfig run started by
        /// RefreshConfigCommand.
        /// </summary>
        private bool _isRefreshing;
        private string _drawerLogoImage;
        private DelegateCommand _versionTappedCommand;
        private DelegateCommand _secretButtonCommand;
        private DelegateCommand _refreshConfigCommand;
        private DelegateCommand _emailTokenCommand;
        private DelegateCommand _syncConfigCommand;

        public bool IsShowing
        {
            get
            {
                return _isShowing;
            }
            set
            {
                if (_isShowing == value)
                {
                    return;
                }
                _isShowing = value;
                OnPropertyChanged();
            }
        }

        public bool GettingSecretCode
        {
            get
            {
                return _gettingSecretCode;
            }
            set
            {
                if (_gettingSecretCode == value)
                {
                    return;
                }
                _gettingSecretCode = value;
                OnPropertyChanged();
            }
        }

        public string SecretCodeText
        {
            get
            {
                return _secretCodeText;
            }
            set
            {
                if (String.Equals(_secretCodeText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _secretCodeText = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<DrawerMenuItem> DrawerMenuList
        {
            get
            {
                return _drawerMenuList;
            }
            set
            {
                if (Object.Equals(_drawerMenuList, value))
                {
                    return;
                }
                _drawerMenuList = value;
                OnPropertyChanged();
            }
        }

        public string VersionString
        {
            get
            {
                return _versionString;
            }
            set
            {
                if (String.Equals(_versionString, value, StringComparison.Ordinal))
                {
                    return;
                }
                _versionString = value;
                OnPropertyChanged();
            }
        }

        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }
            set
            {
                if (_isRefreshing == value)
                {
                    return;
                }
                _isRefreshing = value;
                OnPropertyChanged();
            }
        }

        public string DrawerLogoImage
        {
            get
            {
                return _drawerLogoImage;
            }
            set
            {
                if (String.Equals(_drawerLogoImage, value, StringComparison.Ordinal))
                {
                    return;
                }
                _drawerLogoImage = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand VersionTappedCommand
        {
            get
            {
                return _versionTappedCommand;
            }
            private set
            {
                if (Object.Equals(_versionTappedCommand, value))
                {
                    return;
                }
                _versionTappedCommand = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand SecretButtonCommand
        {
            get
            {
                return _secretButtonCommand;
            }
            private set
            {
                if (Object.Equals(_secretButtonCommand, value))
                {
                    return;
                }
                _secretButtonCommand = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand RefreshConfigCommand
        {
            get
            {
                return _refreshConfigCommand;
            }
            private set
            {
                if (Object.Equals(_refreshConfigCommand, value))
                {
                    return;
                }
                _refreshConfigCommand = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand EmailTokenCommand
        {
            get
            {
                return _emailTokenCommand;                
            }
            set
            {
                if (Object.Equals(_emailTokenCommand, value))
                {
                    return;
                }
                _emailTokenCommand = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand SyncConfigCommand
        {
            get
            {
                return _syncConfigCommand;
            }
            set
            {
                if (Object.Equals(_syncConfigCommand, value))
                {
                    return;
                }
                _syncConfigCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Counts taps on the version text. DoVersionTapped resets it to 0 once it goes past 8, so
        /// every ninth tap triggers the mode switch.
        /// </summary>
        private int _versionTapCount;

        private string LOG_SOURCE = "MASTER_DETAIL";

        /// <summary>
        /// All services are injected. The base class keeps configService and eventAggregator, which
        /// are used here as _configService and _eventAggregator.
        /// </summary>
        public MainMasterDetailViewModel(
            IFormsService formsService, 
            IConfigService configService, 
            ILogService logService,
            IVersionService versionService, 
            INavigationService navigationService,
            IEventAggregator eventAggregator,
            IPageDialogService pageDialogService,
            IGameCheckService gameCheckService,
            IEmailService emailService,
            ILicenseService licenseService
            ) : base(configService, eventAggregator)
        {
            this._navigationService = navigationService;
            _logService = logService;
            _pageDialogService = pageDialogService;
            _formsService = formsService;
            _gameCheckService = gameCheckService;
            _emailService = emailService;
            _licenseService = licenseService;

            // Runs before any subscription so the drawer is filled from the config already loaded.
            SetupPage();

            // Tab-bar presses published elsewhere are handled here so the tab's state and the
            // navigation stay in one place.
            _eventAggregator.GetEvent<TabBarButtonEvent>().Subscribe(OnTabBarButtonEvent);
            VersionString = versionService.GetAppVersion();

            // Commands are created after SetupPage, so the bound view sees them through their
            // property-changed events.
            VersionTappedCommand = new DelegateCommand(OnVersionTapped);
            SecretButtonCommand = new DelegateCommand(OnSecretButton);
            RefreshConfigCommand = new DelegateCommand(OnRefreshConfigCommand);
            EmailTokenCommand = new DelegateCommand(OnEmailTokenCommand);
            SyncConfigCommand = new DelegateCommand(OnSyncConfigCommand);

            // Four separate events all lead to ProcessUnsentData. Only ApplicationStartEvent also
            // fetches the CWD data.
            _eventAggregator.GetEvent<ProcessUnsentDataEvent>().Subscribe(OnProcessUnsentData);
            _eventAggregator.GetEvent<ApplicationStartEvent>().Subscribe(OnApplicationStart);
            _eventAggregator.GetEvent<ApplicationResumeEvent>().Subscribe(OnApplicationResume);
            _eventAggregator.GetEvent<ConnectivityChangedEvent>().Subscribe(OnConnectivityChanged);

            // The payload is expected to be a string-keyed dictionary of notification fields.
            _eventAggregator.GetEvent<NotificationReceivedEvent>().Subscribe(OnNotificationReceived);

            // Two "AddLicense" subscriptions exist. This one carries a customer id as a string
            // argument; the MainMasterDetail one below has no argument. MessagingCenter keeps them
            // apart by their sender and argument types.
            // A licence already on the phone is synced rather than added again.
            CoreApp.ItemActions["LICENSESYNC"] = (nav, customerId) => { SyncLicense(customerId); return System.Threading.Tasks.Task.CompletedTask; };

            // Runs on the main thread because the branches may navigate or show pages.
            // HasExistingLicense is blocked on through .Result before either action is chosen.
            MessagingCenter.Subscribe<Object, String>(this, "AddLicense", (sender, args) =>
            {
                Device.BeginInvokeOnMainThread(async () => {

                    try
                    {
                        if(_licenseService.HasExistingLicense(args).Result == false)
                        {
                            await CoreApp.ItemActions["ADDLICENSE"](_navigationService, args);
                        }
                        else
                        {
                            // the license is already on this phone

                            await CoreApp.ItemActions["LICENSESYNC"](_navigationService, args);
                        }
                    }
                    catch
                    {
                    }
                });
            });


            // MainMasterDetail can ask for the purchase flow. No argument is passed on to the
            // PURCHASE action.
            MessagingCenter.Subscribe<MainMasterDetail>(this, "PurchaseLicense", (sender) =>
            {
                Device.BeginInvokeOnMainThread(async () => await CoreApp.ItemActions["PURCHASE"](_navigationService, null));
            });

            // This is the argument-less "AddLicense" from MainMasterDetail, and it runs the
            // LICENSEADD action with no customer id.
            MessagingCenter.Subscribe<MainMasterDetail>(this, "AddLicense", (sender) =>
            {
                Device.BeginInvokeOnMainThread(async () => await CoreApp.ItemActions["LICENSEADD"](_navigationService, null));
            });

            // Handles a license identified by an OID. It is first turned into a customer id, and
            // nothing more happens when that lookup returns null.
            MessagingCenter.Subscribe<Object, String>(this, "AddLicenseOid", (sender, args) =>
            {
                Device.BeginInvokeOnMainThread(async () => {

                    try
                    {
                        // convert OID to CID

                        var faCid = await _licenseService.GetCIDFromOID(args);
                        if (faCid != null)
                        {
                            // A new customer id is added only after the user answers Yes.
                            // Answering No leaves the device unchanged.
                            if (_licenseService.HasExistingLicense(faCid).Result == false)
                            {
                                // ask if they want to add this account to their existing device
                                var result = await _pageDialogService.DisplayAlertAsync("", "Would you like to add your account to this device?", "Yes", "No");
                                if (result)
                                {
                                    await CoreApp.ItemActions["ADDLICENSE"](_navigationService, faCid);
                                }
                            }
                            else
                            {
                                // the license is already on the phone, sync it

                                var storedLicenses = await _licenseService.GetExistingLicenses();

                                StoredLicense cLicense = null;

                                // The loop does not break, so if several stored licenses share the
                                // customer id, the last one found is synced.
                                foreach(var license in storedLicenses)
                                {
                                    if(license.customerId == faCid)
                                    {
                                        cLicense = license;
                                    }
                                }

                                if(cLicense != null)
                                {
                                    await _licenseService.SyncLicense(cLicense);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }

                });
            });
        }

        /// <summary>
        /// Works only when the device reports a connection. It starts a background task without
        /// waiting for it, which fetches harvest sample locations and then CWD counties, so
        /// OnApplicationStart returns at once.
        /// </summary>
        private async void GetLatestCwdData()
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                Task.Run(async () =>
                {
                    var samples = await _gameCheckService.GetHarvestSampleLocations();
                    var cwdCounties = await _gameCheckService.GetCWDCounties();
                });
            }
        }

        /// <summary>
        /// Reads each field from a flat key and from an "aps.alert." key. The "aps.alert." key is
        /// checked second, so it wins when both are present. For example, "title"="A" with
        /// "aps.alert.title"="B" gives the title "B".
        /// </summary>
        private void OnNotificationReceived(object obj)
        {
            string title = null;
            string message = null;
            string action = null;
            string customerId = null;
            var data = obj as System.Collections.Generic.IDictionary<string, object>;

            if (data.ContainsKey("title"))
            {
                title = data["title"].ToString();
            }
            if (data.ContainsKey("aps.alert.title"))
            {
                title = data["aps.alert.title"].ToString();
            }

            if (data.ContainsKey("body"))
            {
                message = data["body"].ToString();
            }
            if (data.ContainsKey("aps.alert.body"))
            {
                message = data["aps.alert.body"].ToString();
            }

            if (data.ContainsKey("action"))
            {
                action = data["action"].ToString();
            }
            if (data.ContainsKey("aps.alert.action"))
            {
                action = data["aps.alert.action"].ToString();
            }

            if (data.ContainsKey("customer"))
            {
                customerId = data["customer"].ToString();
            }
            if (data.ContainsKey("aps.alert.customer"))
            {
                customerId = data["aps.alert.customer"].ToString();
            }

            // The final copies are what the main-thread lambda below captures.
            string finalTitle = title;
            string finalMessage = message;
            string finalAction = action;
            string finalCustomerId = customerId;

            // A notification without a non-blank body shows nothing and runs no action, even when
            // an action key is present.
            if (!string.IsNullOrWhiteSpace(finalMessage))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The action runs only after the user dismisses the alert. A missing title
                    // falls back to "Notification Received".
                    await UserDialogs.Instance.AlertAsync(finalMessage, finalTitle ?? "Notification Received", "OK");

                    // Action names are upper-cased before lookup, so "licensesync" from a payload
                    // matches the "LICENSESYNC" key registered in the constructor. Unknown actions
                    // are ignored.
                    if (!string.IsNullOrWhiteSpace(finalAction) && CoreApp.ItemActions.ContainsKey(finalAction.ToUpper()))
                    {
                        // The flag is raised only while the notification's action runs and is
                        // lowered after it completes.
                        CoreApp.IsProcessingNotification = true;
                        await CoreApp.ItemActions[finalAction.ToUpper()]((INavigationService)_navigationService, finalCustomerId);
                        CoreApp.IsProcessingNotification = false;
                    }

                });
            }

        }

        private void OnApplicationStart()
        {
            _logService.LogDebug(LOG_SOURCE, "OnApplicationStart: ProcessUnsentData");
            ProcessUnsentData();

            // Only start-up refreshes the CWD data. Resume and the other events only push unsent
            // data.
            GetLatestCwdData();
        }

        private void OnApplicationResume()
        {
            _logService.LogDebug(LOG_SOURCE, "OnApplicationResume: ProcessUnsentData");
            ProcessUnsentData();
        }

        private void OnConnectivityChanged()
        {
            _logService.LogDebug(LOG_SOURCE, "OnConnectivityChanged: ProcessUnsentData");
           

            // The change is always logged, but unsent data is pushed only when the new state is
            // connected.
            if (CrossConnectivity.Current.IsConnected)
            {
                ProcessUnsentData();
            }
        }

        private void OnProcessUnsentData()
        {
            _logService.LogDebug(LOG_SOURCE, "OnProcessUnsentData: ProcessUnsentData");
            ProcessUnsentData();
        }




        /// <summary>
        /// Reads the logo and menu from _configService.Config, so after a config swap it must be
        /// called again. RefreshConfig does this.
        /// </summary>
        private void SetupPage()
        {
            DrawerLogoImage = _configService.Config.DrawerLogoImage;

            DrawerMenuList = new ObservableCollection<DrawerMenuItem>(_configService.Config.DrawerMenuData);
        }


        /// <summary>
        /// Falls back to "Not Registered?" when no "DeviceToken" setting is stored, so the draft
        /// always has some text after "Device Token = ".
        /// </summary>
        private void OnEmailTokenCommand()
        {
            String token = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("DeviceToken", "Not Registered?");
             
            _emailService.ShowDraft("Device Token", "Device Token = " + token, false, "");
        }

        private async void OnVersionTapped()
        {
            await DoVersionTapped();

        }

        /// <summary>
        /// On the ninth tap the counter is reset before the connectivity check, so an offline
        /// attempt needs another nine taps. In production mode it only raises GettingSecretCode,
        /// and the code is checked later by DoSecretButton.
        /// </summary>
        private async Task DoVersionTapped()
        {
            _versionTapCount++;

            if (_versionTapCount > 8)
            {
                _versionTapCount = 0;

                if (!CrossConnectivity.Current.IsConnected)
                {
                    await _pageDialogService.DisplayAlertAsync("Test Mode Switch", "Unable to switch modes without internet access", "OK");
                    return;
                }

                if (!_configService.TestMode)
                {
                    GettingSecretCode = true;
                }
                else
                {
                    
                    // The first argument to GetConfigUpdate is the test-mode flag, as
                    // CheckForUpdatedConfig shows, so false asks for the production config.
                    UserDialogs.Instance.ShowLoading("Downloading Production Config");
                    var config = await _configService.GetConfigUpdate(false, true);
                    if (config != null)
                    {
                        _configService.UpdateConfiguration(config);

                        DependencyService.Get<IFileService>().SaveFile(CoreApp.AppName + ".json", JsonConvert.SerializeObject(config));
                    }
                    // Test mode is turned off in memory and in persisted settings even when the
                    // download returned null, which keeps the previous config in use.
                    _configService.TestMode = false;
                    GettingSecretCode = false;
                    CrossSettings.Current.AddOrUpdateValue("TestMode", false);
                    UserDialogs.Instance.HideLoading();
                    IsShowing = false;
                    _eventAggregator.GetEvent<RefreshConfigEvent>().Publish();
                }
            }
        }

        private async void OnSecretButton()
        {
            await DoSecretButton();
          
        }

        /// <summary>
        /// Builds the expected code from the device's local date: the month and the day are each
        /// doubled and written with at least two digits, then joined. For example, month 3 and day
        /// 5 give "06" and "10", so "0610". A wrong code skips the download, but the tail still
        /// clears the entry and hides the prompt.
        /// </summary>
        private async Task DoSecretButton()
        {
          

            string currentCode = SecretCodeText;
            DateTime now = DateTime.Now;

            String monthString = string.Format("{0:00}", now.Month * 2);
            String dayString = string.Format("{0:00}", now.Day * 2);

            string compareString = monthString + dayString;

            if (currentCode == compareString)
            {

                UserDialogs.Instance.ShowLoading("Downloading Test Config");
                var config = await _configService.GetConfigUpdate(true, true);
                if (config != null)
                {
                    _configService.UpdateConfiguration(config);

                    DependencyService.Get<IFileService>().SaveFile(CoreApp.AppName + ".json", JsonConvert.SerializeObject(config));
                    // Test mode is set in memory and in settings only after a test config actually
                    // arrived. On failure the app stays in its current mode.
                    _configService.TestMode = true;
                    CrossSettings.Current.AddOrUpdateValue("TestMode", true);
                    UserDialogs.Instance.HideLoading();
                    _eventAggregator.GetEvent<RefreshConfigEvent>().Publish();
                }
                else
                {
                    // The loading indicator is hidden before the alert in both branches, so it
                    // does not stay over the dialog.
                    UserDialogs.Instance.HideLoading();
                    await _pageDialogService.DisplayAlertAsync("Download Failed", "Unable to download test configuration for this version.", "OK");
                }
            }

            SecretCodeText = "";
            GettingSecretCode = false;
            IsShowing = false;

        }

        /// <summary>
        /// Refreshes the hard card images before the config. The mode is read from persisted
        /// settings, which the two test-mode switches keep in step with _configService.TestMode.
        /// </summary>
        private async void OnSyncConfigCommand()
        {
             UserDialogs.Instance.ShowLoading("Downloading Latest Data");

             await _licenseService.UpdateHardCardImages();

             bool testMode = CrossSettings.Current.GetValueOrDefault("TestMode", false);

            var config = await _configService.GetConfigUpdate(testMode, true);
            if (config != null)
            {
                _configService.UpdateConfiguration(config);

                DependencyService.Get<IFileService>().SaveFile(CoreApp.AppName + ".json", JsonConvert.SerializeObject(config));
                UserDialogs.Instance.HideLoading();
                _eventAggregator.GetEvent<RefreshConfigEvent>().Publish();
            }
            else
            {
                UserDialogs.Instance.HideLoading();
                await _pageDialogService.DisplayAlertAsync("Download Failed", "Unable to download the latest configuration for this version.", "OK");
            }
        }

        /// <summary>
        /// Acts as a one-shot trigger. A menu item is acted on when it is selected and then
        /// cleared, so picking the same item again still raises a change.
        /// </summary>
        private DrawerMenuItem _selectedMenuItem;
        public DrawerMenuItem SelectedMenuItem
        {
            get
            {
                return _selectedMenuItem;
            }
            set
            {
                if (Object.Equals(_selectedMenuItem, value))
                {
                    return;
                }
                _selectedMenuItem = value;
                OnPropertyChanged();

                // The nested assignment below re-enters this setter with null. That pass stores
                // null, raises the change and stops here, while the outer call goes on using the
                // parameter value.
                if (_selectedMenuItem == null)
                {
                    return;
                }

                SelectedMenuItem = null;
                IsShowing = false;

                // Items of type "FUNC" run an action keyed by their Text exactly as given, with no
                // upper-casing, and nothing happens when the key is missing.
                if (value.TargetType == "FUNC")
                {
                    if (CoreApp.ItemActions.ContainsKey(value.Text))
                    {
                        CoreApp.ItemActions[value.Text](_navigationService, null);
                    }
                }
                else if(value.MenuTitle == "Home" && CoreApp.Config.TabBarData.Count() > 0)
                {
                    CoreApp.CurrentTab = 0;
                    DoTabBarButtonEvent(CoreApp.Config.TabBarData[0]);
                }
                else
                {
                    // Prism's NavigateAsync takes no parameters here, a null modal flag so the
                    // default is used, and animation on. The call is not awaited.
                    _navigationService.NavigateAsync(value.NavigationUrl, null, new bool?(), true);
                }
            }
        }


        private async void OnTabBarButtonEvent(TabBarItem item)
        {
            await DoTabBarButtonEvent(item);
        }

        /// <summary>
        /// A null item is ignored. With HighlightActiveTab the item is marked active and
        /// ShowingReplacementTab is left as it was. Otherwise the flag follows the item's
        /// ReplacesActiveTab.
        /// </summary>
        private async Task DoTabBarButtonEvent(TabBarItem item)
        {
            if (item != null)
            {
                // CurrentTab takes the item's Id, which overrides the 0 set for "Home" in
                // SelectedMenuItem.
                CoreApp.CurrentTab = item.Id;

                if (CoreApp.Config.HighlightActiveTab)
                {
                    item.IsActive = true;
                }
                else if (item.ReplacesActiveTab)
                {
                    CoreApp.ShowingReplacementTab = true;
                }
                else
                {
                    CoreApp.ShowingReplacementTab = false;
                }

                await NavigateToTabBarItem(item);
            }
        }

        private async Task NavigateToTabBarItem(TabBarItem item)
        {
            // BeginInvokeOnMainThread only queues the work, so the awaited task ends once
            // navigation is scheduled on the main thread, not when it finishes.
            await Task.Run(() => { Device.BeginInvokeOnMainThread(async () => { await _navigationService.NavigateAsync(item.Link, null, false, false); }); });
        }

        private async void OnRefreshConfigCommand()
        {

            IsRefreshing = true;

            await CheckForUpdatedConfig();

            IsRefreshing = false;
        }

        /// <summary>
        /// Returns true only when the device is online and a config came back. In that case the new
        /// config is placed on both CoreApp.Config and _configService.Config, saved and announced.
        /// Otherwise nothing changes.
        /// </summary>
        private async Task<bool> CheckForUpdatedConfig()
        {
            bool result = false;

            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                // Fetches for whichever mode is currently active, so a refresh never switches
                // between test and production.
                var config = await _configService.GetConfigUpdate(_configService.TestMode, true);
                if (config != null)
                {
                    result = true;
                    CoreApp.Config = (_configService.Config = config);

                    DependencyService.Get<IFileService>().SaveFile(CoreApp.AppName + ".json", JsonConvert.SerializeObject(config));

                    _eventAggregator.GetEvent<RefreshConfigEvent>().Publish();
                }
            }
            return result;
        }



        /// <summary>
        /// After the base class's own refresh, the drawer's logo and menu are rebuilt from the
        /// config now in place.
        /// </summary>
        protected override void RefreshConfig()
        {
            base.RefreshConfig();
            SetupPage();
        }






        /// <summary>
        /// Pushes offline game checks first, then offline forms. Neither call is awaited here.
        /// </summary>
        private void ProcessUnsentData()
        {

            _gameCheckService.ProcessOfflineGameChecks();


            _formsService.ProcessOfflineForms();
        }

        /// <summary>
        /// Syncs the first stored license whose customerId equals the given id, or passes null when
        /// none matches. Being async void, the caller in the LICENSESYNC action returns before the
        /// sync ends.
        /// </summary>
        private async void SyncLicense(string customerId)
        {
            var storedLicenses = await _licenseService.GetExistingLicenses();

            await _licenseService.SyncLicense(storedLicenses.FirstOrDefault(x => x.customerId == customerId));
        }
    }

}
