/*
 * Drives a configurable list page and, when its navigation key is the home page, also manages the
 * offline Realm database and the app's test or production mode. Navigation callbacks load the page
 * config for the key. They then decide whether to seed, sync or prompt for a database update,
 * based on stored settings and connectivity. Item taps, button-bar events and scanner results all
 * go to navigation helpers that open URIs, run registered actions or navigate by link. Mode
 * switches refresh the configuration, download a new database file and then sync it, while the
 * TestMode, FirstLoad and LastUpdate settings keep state across launches.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using Prism.Services;
using Prism.Navigation;
using Prism.Events;
using Prism.Commands;

using Newtonsoft.Json;

using Xamarin.Forms;

using Acr.UserDialogs;

using ZXing;

using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;
using SyteTra.Core.Enums;
using SyteTra.Core.Events;
using SyteTra.Logging.Interfaces;
using Plugin.PushNotification.Abstractions;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using System.Collections.Generic;
using Plugin.Settings;

namespace SyteTra.Core.ViewModels
{
    public class GoLawHomePageViewModel: ViewModelBase
    {
        /// <summary>
        /// Navigation key received in OnNavigatingTo; SetupPage looks up the page config with it,
        /// and it also becomes the upper-cased log source.
        /// </summary>
        string key;
        /// <summary>
        /// Replaced by the upper-cased page key once one arrives, so log entries are tagged per
        /// page.
        /// </summary>
        string LOG_SOURCE = "GO_Law_Home_Page";

		INavigationService _navigationService;
        IPageDialogService _dialogService;

        IRealmServices _realmServices;        

        PageConfig _pageConfig;
        public PageConfig Config
        {
            get { return _pageConfig; }
            private set { SetProperty(ref _pageConfig, value); }
        }

        List<ListPageItem> _buttonData; 
        public List<ListPageItem> ButtonBarData
        {
            get { return _buttonData; }
            set { SetProperty(ref _buttonData, value); }
        }

        List<TabBarItem> _tabBarData;
        public List<TabBarItem> TabBarData
        {
            get { return _tabBarData;  }
            set { SetProperty(ref _tabBarData, value); }
        }

        private ObservableCollection<ListPageItem> _itemList;
        public ObservableCollection<ListPageItem> ItemList
        {
            get { return _itemList; }
            private set { SetProperty(ref _itemList, value); }
        }

        private string _backgroundImage;
        public string BackgroundImage
        {
            get { return _backgroundImage; }
            set { SetProperty(ref _backgroundImage, value); }
        }

        DelegateCommand _fabCommand;
        public DelegateCommand FABCommand
        {
            get { return _fabCommand; }
            set { SetProperty(ref _fabCommand, value); }
        }

        DelegateCommand _syncOfflineDataCommand;
        public DelegateCommand SyncOfflineDataCommand
        {
            get { return _syncOfflineDataCommand; }
            set { SetProperty(ref _syncOfflineDataCommand, value); }
        }

        private DateTime _lastUpdatedDate;
        /// <summary>
        /// Holds the local time of the last successful database sync, and UpdateRealmDB passes it
        /// on as the point to sync from. The setter raises change notification only when the value
        /// actually differs.
        /// </summary>
        public DateTime LastUpdated 
		{ 
			get => _lastUpdatedDate; 
			set 
			{ 
			    if(DateTime.Equals(_lastUpdatedDate, value))
                {
                    return;
                }

                _lastUpdatedDate = value;
                OnPropertyChanged(VMProperty.LastUpdated);
			}
		}

        /// <summary>
        /// Seeded from the persisted TestMode setting. The setter only updates memory, so
        /// CheckAppMode compares the two to detect a mode that differs from the stored one.
        /// </summary>
        private bool _testingMode = CrossSettings.Current.GetValueOrDefault("TestMode", false);
        public bool TestingMode
        {
            get => _testingMode;
            set
            {
                if (_testingMode == value) return;
                _testingMode = value;
                OnPropertyChanged(VMProperty.TestingMode);
            }
        }

        /// <summary>
        /// Starts from the persisted FirstLoad setting, which defaults to true when absent.
        /// RunRealmUpdate writes false back to settings so the first-load path does not repeat.
        /// </summary>
        private bool _isFirstload = CrossSettings.Current.GetValueOrDefault("FirstLoad", true);
        public bool OnFirstLoad
        {
            get => _isFirstload;
            set
            {
                if (_isFirstload == value) return;
                _isFirstload = value;
                OnPropertyChanged(VMProperty.OnFirstLoad);
            }
        }

        /// <summary>
        /// Set after a failed database download; while true, the sync command re-runs the mode
        /// check and download instead of a plain sync.
        /// </summary>
        private bool _offlineDBSyncFailed = false;
        public bool OfflineDBSyncFailed
        {
            get => _offlineDBSyncFailed;
            set
            {
                if (_offlineDBSyncFailed == value) return;
                _offlineDBSyncFailed = value;
                OnPropertyChanged(VMProperty.OfflineDBSyncFailed);
            }
        }

        /// <summary>
        /// Kept in step with OfflineDBSyncFailed by DownloadDBFailed and DownloadDBSuccess.
        /// </summary>
        private string _syncButtonLabel = "Sync Offline Data";

        private bool _showDetailResultsView;
        public bool ShowDetailResultsView
        {
            get => _showDetailResultsView;
            set
            {
                if (_showDetailResultsView == value) return;
                _showDetailResultsView = value;
                OnPropertyChanged(VMProperty.ShowDetailResultsView);
            }
        }

        public string SyncButtonLabel
        {
            get => _syncButtonLabel;
            set => SetProperty(ref _syncButtonLabel, value);
        }

        private bool _seedingData;
        public bool SeedingData
        {
            get => _seedingData;
            set
            {
                if (_seedingData == value) return;
                _seedingData = value;
                OnPropertyChanged(VMProperty.SeedingData);
            }
        }

        ILogService _logService; 

        private ListPageItem _selectedItem;

        INotificationService _notificationService;

        public GoLawHomePageViewModel(
            IRealmServices realmServices,
            IConfigService configService,
            ILogService logService,
            INavigationService navigationService,
            IPageDialogService dialogService,
            IEventAggregator eventAggregator,
            INotificationService notificationService) :
            base(configService, eventAggregator)
		{
            _navigationService = navigationService;
            _dialogService = dialogService;
            _logService = logService;
            _notificationService = notificationService;
            _realmServices = realmServices;

            FABCommand = new DelegateCommand(OnFABCommand);
            SyncOfflineDataCommand = new DelegateCommand(OnSyncOfflineData);

            // Button-bar taps published on the event aggregator arrive here and follow the same
            // navigation logic as list item taps.
            _eventAggregator.GetEvent<ButtonBarButtonEvent>().Subscribe(OnButtonBarButtonEvent);

            //setting this to true will reseed the database from the local seed file.
            _realmServices.SetSeedFile(SeedingData);
        }

        /// <summary>
        /// Acts as a tap trigger rather than a lasting selection. After storing and announcing the
        /// new item, the setter sets itself back to null, and that nested call stops at the null
        /// check. It then navigates with the captured value, so tapping the same item again still
        /// counts as a change.
        /// </summary>
        public ListPageItem SelectedItem
		{
            get
            {
                return _selectedItem;
            }
            set
            {
                if (object.Equals(_selectedItem, value)) return;
                _selectedItem = value;
                OnPropertyChanged(VMProperty.SelectedItem);

                if (_selectedItem is null) return;

                SelectedItem = null;
                Task.Run(async () => await NavigateToListItem(value));
            }
		}

        /// <summary>
        /// Runs before the page appears. It refreshes the tab bar and, when a key is supplied, runs
        /// the home-page setup for HomeListPage and then loads the page config for the key.
        /// </summary>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            TabBarData = _configService.GetCurrentConfiguration().TabBarData;

            if (parameters.ContainsKey("key"))
            {
                 key = (string)parameters["key"];

                if (key == "HomeListPage")
                {
                   // ConfigureHomeSettings is async void and not awaited, so SetupPage below runs
                   // as soon as it reaches its first incomplete await, before the config update
                   // check finishes.
                   ConfigureHomeSettings(parameters);   
                }

                SetupPage();

                LOG_SOURCE = key.ToUpper();
                // Config is set by SetupPage above, so PageTitle is available here.
                _logService.Track(LOG_SOURCE, $"GOListPage: {Config.PageTitle}");
            }
        }

        /// <summary>
        /// Runs after the page appears. It first reads the last sync time from settings, falling
        /// back to the configured initial seed date. It then handles a barcode result, the
        /// home-page database checks, a mode-change flag and the first-load update, in that order.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            DateTime TimeUpdated = CrossSettings.Current.GetValueOrDefault("LastUpdate", Convert.ToDateTime(_configService.Config.InitialDbSeedDate));
            
            LastUpdated = TimeUpdated.ToLocalTime();

            base.OnNavigatedTo(parameters);

            if(parameters != null)
            {
                // retrieve result
                if (parameters.ContainsKey("BarcodeScannerResult"))
                {
                    var result = parameters["BarcodeScannerResult"] as ZXing.Result;
                    // result is the ZXing result passed back by the scanner page; only its text is
                    // used.
                    ShowBarcodeResults(result.Text);
                }

                if (parameters.ContainsKey("key") && (string)parameters["key"] == "HomeListPage")
                {
                    // An absent or invalid local database, or seeding mode, triggers a full seed
                    // from seed data instead of an incremental update.
                    if (!_realmServices.CheckRealmDB() || SeedingData)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            try
                            {
                                using (var p = UserDialogs.Instance.Loading("Seeding Offline Data...", null, null, true, null))
                                {
                                    // The LastUpdate setting is written only after seeding
                                    // completes, so a seed that throws leaves the stored timestamp
                                    // unchanged; the exception is logged and swallowed.
                                    await _realmServices.SyncCustomerSeedData();
                                    CrossSettings.Current.AddOrUpdateValue("LastUpdate", DateTime.Now);
                                    LastUpdated = CrossSettings.Current.GetValueOrDefault("LastUpdate", Convert.ToDateTime(CoreApp.Config.InitialDbSeedDate));
                                }
                            }
                            catch (Exception ex)
                            {
                                _logService.LogDebug(LOG_SOURCE, ex.ToString());
                            }
                        });
                    }
                    else
                    {
                        // With a connection and the first load already done, an update prompt
                        // appears once the last sync is more than 24 hours old. For example, a
                        // sync at 08:00 yesterday checked at 09:00 today is 25 hours old and
                        // triggers RunRealmUpdate. Offline, nothing happens here.
                        if (CrossConnectivity.Current.IsConnected)
                        {
                            //law has passed their API period.
                            if (TimeUpdated < DateTime.Now.AddHours(-24) && !OnFirstLoad)
                            {
                                await RunRealmUpdate();
                            }
                        }
                    }
                }

                // Callers signal a mode switch by passing the key ModeCanged with the string value
                // true; any other value is ignored.
                if (parameters.ContainsKey("ModeCanged") && (string)parameters["ModeCanged"] == "true" )
                {
                    await CheckAppMode();
                }

                // On first load the production config is forced and then the update prompt is
                // shown. RunRealmUpdate clears the FirstLoad flag, so later visits skip this
                // block.
                if (OnFirstLoad && !SeedingData)
                {
                    await UpdateConfig(false, true);
                    await RunRealmUpdate();
                }
            }
        }

		/// <summary>
		/// Chooses the action from the item. OpenUri items open the configured URL, and FUNC items
		/// with an action registered under their text run that action. SOCIAL items open a
		/// platform-specific link, and anything else navigates to item.Link with the current page
		/// title as the from parameter. UI work is marshalled to the main thread because callers
		/// such as SelectedItem run this on a background task.
		/// </summary>
		async Task NavigateToListItem(ListPageItem item)
		{
            if (item.Type == SyteTraPageType.OpenUri)
            {
                Device.BeginInvokeOnMainThread(() => {
                    Device.OpenUri(new Uri(_configService.Config.GetUrl(item.Link)));
                 });
                return;
            }
            else if(item.TargetType == "FUNC" && CoreApp.ItemActions.ContainsKey(item.Text))
            {
                // Task.Run only queues the main-thread call, so the await returns before the
                // action itself finishes.
                await Task.Run(() => {
                    Device.BeginInvokeOnMainThread(async () => {
                        await CoreApp.ItemActions[item.Text].Invoke(_navigationService, null);
                    });
                });
                return;
            }
            else if(item.TargetType == "SOCIAL")
            {
                // Two links are looked up: the general one under item.Link and a platform one
                // under item.Link plus _ANDROID or _IOS. When the platform link is blank the
                // method returns without trying the general link.
                var link = _configService.Config.GetUrl(item.Link);
                var os = Device.RuntimePlatform == Device.Android ? "_ANDROID" : "_IOS";
                var osLink = _configService.Config.GetUrl(item.Link + os);

                if (string.IsNullOrWhiteSpace(osLink))
                    return;

                Device.BeginInvokeOnMainThread(() => {
                    var opened = false;
                    try
                    {
                        Device.OpenUri(new Uri(osLink));
                        opened = true;
                    }
                    catch (Exception ex)
                    {
                        _logService.LogDebug(LOG_SOURCE, ex.ToString());
                    }
                    finally
                    {
                        // The general link is opened only when the platform link attempt threw.
                        if (!opened && !string.IsNullOrWhiteSpace(link))
                            Device.OpenUri(new Uri(link));
                    }
                });
                return;
            }

            // Navigation errors are logged rather than surfaced, since they occur inside a
            // main-thread callback that no caller awaits.
            var p = new NavigationParameters();
            p.Add("from", Config.PageTitle);

            await Task.Run( () => {
				Device.BeginInvokeOnMainThread(async() => { 
                    try
                    {
                        await _navigationService.NavigateAsync(item.Link, p);
                    }
                    catch (Exception ex)
                    {
                        _logService.LogDebug(LOG_SOURCE, ex.ToString());
                    }
				});
			});
		}

        /// <summary>
        /// Async void wrapper so the command can await the navigation; nothing happens when the
        /// page config has no FAB link.
        /// </summary>
        async void OnFABCommand()
        {
            await ExecuteFABCommand();
        }

        async Task ExecuteFABCommand()
        {
            if(!string.IsNullOrWhiteSpace(Config.FABLink) )
                await _navigationService.NavigateAsync(Config.FABLink, null, Config.FABModal);
        }

        /// <summary>
        /// After a failed download the sync button repeats the mode check, which downloads the
        /// database file again; otherwise it runs an incremental sync.
        /// </summary>
        async void OnSyncOfflineData()
        {
            if (OfflineDBSyncFailed)
                await CheckAppMode();
		    else
		        await UpdateRealmDB();
        }

        async void OnButtonBarButtonEvent(object obj)
        {
            var item = obj as ListPageItem;
            if (item != null)
 			    await NavigateToListItem(item);
        }

        /// <summary>
        /// Only the first comma-separated field is used as the customer ID. For example, a scan
        /// reading 1234,AB,9 navigates with CustomerID 1234, and text with no comma is passed
        /// whole.
        /// </summary>
        async void ShowBarcodeResults(string result)
        {
            if (result != null)
            {
                var p = new NavigationParameters();
                p.Add("CustomerID", result.Split(',')[0]);
                await _navigationService.NavigateAsync("SyteTraDetailResultsPage", p);
            }
        }

        /// <summary>
        /// Rebuilds all page-bound data from the config for the current key; RefreshConfig calls
        /// this again whenever the configuration changes.
        /// </summary>
        void SetupPage()
        {
            Config = _configService.Config.GetPageConfig(key);
            ItemList = new ObservableCollection<ListPageItem>(Config.ListItems);
            ButtonBarData = Config.BarButtons;

            TabBarData = _configService.GetCurrentConfiguration().TabBarData;

            if(Config.ActiveTabReplacementPage)  //must be here, after updating TabBarData
            {
                CoreApp.ShowingReplacementTab = true;
            }
        }

        /// <summary>
        /// Publishes any notification payload passed in, then checks for an updated config and
        /// registers the device for notifications. Finally it opens the required-update page when
        /// the config reports that the app is not the latest version.
        /// </summary>
        async void ConfigureHomeSettings(NavigationParameters parameters)
        {
            if(parameters != null && parameters.ContainsKey("notification"))
                _eventAggregator?.GetEvent<NotificationReceivedEvent>().Publish(parameters["notification"]);

			await _configService.CheckForUpdatedConfig();
			await _notificationService.RegisterDeviceForPastLicenseSyncs();
            //check if required update modal needs to be shown
            if (!_configService.Config.IsLatestVersion)
                await _navigationService.NavigateAsync("SyteTraRequiredUpdatePage");
        }

        protected override void RefreshConfig()
        {
            base.RefreshConfig();
            SetupPage();
        }

        /// <summary>
        /// Compares the persisted TestMode setting with the in-memory TestingMode. Test mode is
        /// activated when the setting says test but memory says production, or when a download
        /// failed while testing. Production mode is activated when the setting says production but
        /// memory says test, on first load, or after a failed download in production. Because
        /// &amp;&amp; binds tighter than ||, each failed-download clause is its own alternative,
        /// and if none match nothing is downloaded.
        /// </summary>
        async Task CheckAppMode()
        {
            if ((CrossSettings.Current.GetValueOrDefault("TestMode", false) && !TestingMode) || OfflineDBSyncFailed && TestingMode) { 
				await ActivateTestMode();
			}
			else if ((!CrossSettings.Current.GetValueOrDefault("TestMode", false) && TestingMode) || OnFirstLoad || OfflineDBSyncFailed && !TestingMode)
			{
				await ActivateProdMode();
			}
        }

		/// <summary>
		/// Sets TestingMode first and forces a config update for that mode, then starts the
		/// download screen without awaiting it.
		/// </summary>
		async Task ActivateTestMode()
		{
			TestingMode = true;
			await UpdateConfig(true, true);
			string DownloadMessage = "Downloading Test Database.. \n  ( Y)\r  (  . .)\r o(\") (\")";
			PresentDownloadScreen(DownloadMessage);
		}

		async Task ActivateProdMode()
		{
			TestingMode = false;
			await UpdateConfig(false, true);
            string DownloadMessage = "Downloading Database...";
            PresentDownloadScreen(DownloadMessage);
        }

        /// <summary>
        /// Leaves the page in a failed state that redirects the sync button to CheckAppMode on the
        /// next tap.
        /// </summary>
        void DownloadDBFailed()
        {
            UserDialogs.Instance.Alert("There was an issue downloading.\nPlease verify network connectivity and try again later.", "Error Downloading");
            OfflineDBSyncFailed = true;
            SyncButtonLabel = "Download DB and Resync Data";
        }

        void DownloadDBSuccess()
        {
            OfflineDBSyncFailed = false;
            SyncButtonLabel = "Sync Offline Data";
        }

        /// <summary>
        /// Runs fire-and-forget on the main thread. The loading overlay stays up through the
        /// download and the follow-up sync, and the sync runs only when the download reports
        /// success.
        /// </summary>
        void PresentDownloadScreen(string DownloadMessage)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    UserDialogs.Instance.ShowLoading(DownloadMessage ?? "");

                    var displayAlert = await DownloadRealmFiles(TestMode);

                    if (displayAlert)
                    {
                        await UpdateRealmDB();
                        DownloadDBSuccess();
                    }
                    else
                    {
                        DownloadDBFailed();
                    }

                    //Don't remove this HideLoading() or userDialogs will block all future modals/dialogs.
                    UserDialogs.Instance.HideLoading();
                }
                catch (Exception ex)
                {
                    _logService.LogDebug(LOG_SOURCE, ex.ToString());
                    UserDialogs.Instance.HideLoading();
                }
            });
        }

        /// <summary>
        /// Fetches a config for the given mode, and a non-null result is applied and saved as
        /// AppName.json. The refresh event is published and LastUpdated is reset to the initial
        /// seed date even when no update came back, so the next sync starts from that date.
        /// Failures are logged and swallowed.
        /// </summary>
        async Task UpdateConfig(bool testMode, bool force)
        {
            try
            {
                var updatedConfig = await _configService.GetConfigUpdate(testMode, force);
                if(updatedConfig != null)
                {
                    _configService.UpdateConfiguration(updatedConfig);
                    var conf = DependencyService.Get<IFileService>();
                    conf.SaveFile($"{CoreApp.AppName}.json", JsonConvert.SerializeObject(updatedConfig));
                }
                _eventAggregator.GetEvent<RefreshConfigEvent>().Publish();
                LastUpdated = Convert.ToDateTime(_configService.Config.InitialDbSeedDate);
            }
            catch(Exception ex)
            {
                _logService.LogDebug(LOG_SOURCE, ex.ToString());
            }
        }

        /// <summary>
        /// Syncs changes since LastUpdated. Only on success are the LastUpdate setting and
        /// LastUpdated advanced to now, so a failed sync starts from the same point next time.
        /// </summary>
        async Task UpdateRealmDB() 
		{
            using (var p = UserDialogs.Instance.Loading("Syncing Offline Data...", null, null, true, null))
            {
                if (await _realmServices.UpdateRealmDB(LastUpdated))
                {
                    CrossSettings.Current.AddOrUpdateValue("LastUpdate", DateTime.Now);
                    LastUpdated = DateTime.Now.ToLocalTime();
                }
                else
                {
                    UserDialogs.Instance.Alert("There was an issue downloading the update.\nPlease validate network settings and try again.", "Error Downloading");
                }
            }
       }

        // Method to Download database file from server.  accepts bool value and returns bool on success or fail.
        async Task <bool> DownloadRealmFiles(bool Testing)
        {
            // Returns the result of GetOrUpdateRealmFile unchanged; PresentDownloadScreen treats
            // true as a successful download.
            var noFile = await _realmServices.GetOrUpdateRealmFile(Testing, false);
            if (noFile)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Prompts rather than syncing directly: it shows a full-page message whose OK button hides
        /// the message and runs UpdateRealmDB. The FirstLoad flag is cleared in settings before the
        /// prompt, so the first-load path in OnNavigatedTo does not repeat even if OK is never
        /// pressed.
        /// </summary>
        async Task RunRealmUpdate()
        {

            ShowingFullPageMessage = true;
            ShowDetailResultsView = true;

            if (OnFirstLoad)
            {
                CrossSettings.Current.AddOrUpdateValue("FirstLoad", false);
                OnFirstLoad = false;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {

                    FullPageMessageTitle = "Update Database";
                    FullPageMessageText = "An update to the local database is required. Press OK to continue.";
                    FullPageMessageButtonText = "OK";
                    FullPageMessageButtonCommand = new DelegateCommand(async () =>
                    {
                        ShowingFullPageMessage = false;
                        ShowDetailResultsView = false;
                        await UpdateRealmDB();
                    });
                }
                catch (Exception ex)
                {
                    _logService.LogDebug(LOG_SOURCE, ex.ToString());
                }
            });
        }
    }
}
