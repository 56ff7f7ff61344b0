/*
 * Drives the app's home screen by copying the dashboard tiles, tab bar and "HomePage" page
 * settings from the shared config service into bindable properties, and re-reading them whenever
 * the config is refreshed. Dashboard taps arrive as DashboardButtonEvent messages and are routed
 * to a registered action, a connectivity-guarded page or a plain navigation. Each arrival on the
 * page runs a fixed sequence: forward any notification, reload config after a mode switch, check
 * for config updates, register for syncs, then send the user to maintenance, required-update or
 * welcome pages as the config and stored files demand, and finally save the license.
 */
#region Using
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.DeviceInfo;
using Prism.Commands;
using Prism.Services;
using Prism.Events;
using Prism.Navigation;
using Newtonsoft.Json;
using SyteTra.Core.Events;
using SyteTra.Core.Models;
using SyteTra.Core.Services;
using SyteTra.Core.Interfaces;
using SyteTra.Logging;
using SyteTra.Logging.Interfaces;
using SyteTra.Logging.MobileCenter;
using Plugin.Settings;
using Plugin.Connectivity;
using Plugin.Geolocator;
#endregion

namespace SyteTra.Core.ViewModels
{
    public class SyteTraHomePageViewModel : LocationViewModelBase
    {
        #region Members
        #region Properties
        PageConfig _config;
        public PageConfig Config
        {
            get { return _config; }
            private set
            {
                // Assigning an instance that Object.Equals treats as equal returns early and
                // raises no PropertyChanged; the same guard is used by every setter below.
                if (Object.Equals(_config, value)) { return; }
                _config = value;
                OnPropertyChanged(nameof(Config));
            }
        }

        List<DashboardItem> _dashboardData;
        public List<DashboardItem> DashboardData
        {
            get { return _dashboardData; }
            set
            {
                if (Object.Equals(_dashboardData, value)) { return; }
                _dashboardData = value;
                OnPropertyChanged(nameof(DashboardData));
            }
        }

        List<TabBarItem> _tabBarData;
        public List<TabBarItem> TabBarData
        {
            get { return _tabBarData; }
            set
            {
                if (Object.Equals(_tabBarData, value)) { return; }
                _tabBarData = value;
                OnPropertyChanged(nameof(TabBarData));
            }
        }

        DelegateCommand _homeLogoCommand;
        public DelegateCommand HomeLogoCommand
        {
            get { return _homeLogoCommand; }
            set
            {
                if (Object.Equals(_homeLogoCommand, value)) { return; }
                _homeLogoCommand = value;
                OnPropertyChanged(nameof(HomeLogoCommand));
            }
        }

        

        #endregion
        #endregion

        #region Services
        INavigationService _navigationService;
        IFormsService _formsService;
        IGameCheckService _gameCheckService;
        INotificationService _notificationService;
        ILogService _logService;
        IPageDialogService _pageDialogService;

        async void OnHomeLogoCommand()
        {
            // A blank or whitespace PageLink makes the logo tap do nothing.
            if (!string.IsNullOrWhiteSpace(Config.PageLink))
                await NavigateToPage(Config.PageLink);
        }

        async void OnDashboardButton(object obj)
        {
            DashboardItem settings = obj as DashboardItem;

            // The order of tests matters: a "FUNC" item is never navigated even if it has a Link,
            // and the name check only applies to non-FUNC items.
            if (settings == null) { return; }
            else if(settings.TargetType == "FUNC")
            {
                // Actions are keyed by the item's Text, not its Name; a FUNC item whose Text has
                // no registered action is silently ignored.
                if(CoreApp.ItemActions.ContainsKey(settings.Text))
                    await CoreApp.ItemActions[settings.Text].Invoke(_navigationService, null);
            }
            
            else if (settings.Name == "Hunter Reports")
            {
                // Connectivity is checked at tap time; when offline an alert is shown and no
                // navigation happens.
                if (CrossConnectivity.Current.IsConnected)
                    await NavigateToPage(settings.Link);
                else
                    await _pageDialogService.DisplayAlertAsync("Error", "This feature is not available offline. Please try again when the device is in service.", "OK");
            }
            else
            {
                await NavigateToPage(settings.Link);
            }
        }

        async Task NavigateToPage(String link)
        {
            NavigationParameters parameters = new NavigationParameters();
            // Every navigation from this page carries "from" = "Home" so the target page can tell
            // where it was opened from.
            parameters.Add("from", "Home");
            await _navigationService.NavigateAsync(link, parameters, null, true);
        }

        #endregion

        #region Constructors
        private string LOG_SOURCE = "HOMEPAGE";
        public SyteTraHomePageViewModel(IFormsService formsService, IGameCheckService gameCheckService, INotificationService notificationService, IConfigService configService, ILogService logService, INavigationService navigationService, IEventAggregator eventAggregator, IPageDialogService pageDialogService) : base(configService, eventAggregator)
        {
            // Assign
            _formsService = formsService;
            _gameCheckService = gameCheckService;
            this._logService = logService;
            _notificationService = notificationService;
            this._navigationService = navigationService;
            _pageDialogService = pageDialogService;
            // Resets the shared tab index to the first tab each time this view model is built.
            CoreApp.CurrentTab = 0;

            // Load Page
            HomeLogoCommand = new DelegateCommand(OnHomeLogoCommand);
            // Subscribed before SetupPage so a tap event published during setup is not missed.
            _eventAggregator.GetEvent<DashboardButtonEvent>().Subscribe(OnDashboardButton);
            
            SetupPage();

            _logService.LogDebug(LOG_SOURCE, "HomePage Created (Log)", null);
            _logService.Track(LOG_SOURCE, "HomePage Create (Track)", null);

            // Lets GameCheckService request the history page through MessagingCenter without
            // holding a reference to this view model.
            MessagingCenter.Subscribe<GameCheckService>(this, "NavigateToHarvestHistory", async (GameCheckService message) =>
            {
                await NavigateToPage("BriveLiomeCheckHistoryPage");
            });

        }
        #endregion

        #region Private
        void SetupPage()
        {
            // DashboardData and TabBarData take the config's list instances as they are, so later
            // changes to those lists raise no notification here.
            DashboardData = _configService.Config.DashboardData;
            TabBarData = _configService.Config.TabBarData;
            Config = _configService.Config.GetPageConfig("HomePage");
        }
        #endregion
        #region Events
        protected override void RefreshConfig()
        {
            // The base refresh runs first, then the page re-reads dashboard, tab bar and page
            // config from the updated config.
            base.RefreshConfig();
            SetupPage();
        }
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            // Only the tab bar is re-read before the page appears; dashboard and page config wait
            // for a config refresh.
            TabBarData = _configService.Config.TabBarData;
        }
        
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            
            // An incoming notification payload is passed on unchanged to NotificationReceivedEvent
            // subscribers.
            if (parameters != null && parameters.ContainsKey("notification"))
            {
                _eventAggregator?.GetEvent<NotificationReceivedEvent>().Publish(parameters["notification"]);
            }

            // The welcome page's secret code has switched the mode: fetch that mode's config now.
            if (parameters != null && parameters.ContainsKey("ModeCanged") && (string)parameters["ModeCanged"] == "true")
            {
                // The flag must be the exact string "true". A fetched config is applied and
                // written to "<AppName>.json"; a null result keeps the current config, yet the
                // refresh event is still published.
                var config = await _configService.GetConfigUpdate(_configService.TestMode, true);
                if (config != null)
                {
                    _configService.UpdateConfiguration(config);
                    DependencyService.Get<IFileService>().SaveFile(CoreApp.AppName + ".json", JsonConvert.SerializeObject(config));
                }
                _eventAggregator.GetEvent<RefreshConfigEvent>().Publish();
            }

            // Check for updated config
            await _configService.CheckForUpdatedConfig();
            // Runs after the update check so it sees any config just loaded.
            await _notificationService.RegisterDeviceForPastLicenseSyncs();

            // The checks below do not return early, so one arrival can push maintenance,
            // required-update and welcome pages one after another.
            if (_configService.Config.ShowMaintenanceWindow)
            {
                await _navigationService.NavigateAsync("SyteTraMaintenance");
            }


            await GetLocationPermissionNoDeny();
            
            if(!_configService.Config.IsLatestVersion)
            {
                await _navigationService.NavigateAsync("SyteTraRequiredUpdatePage");
            }


            // The welcome page is shown only when the config requires it, no "licenseData.json"
            // file exists, and the "ContinueAsGuest" setting is false or unset.
            if (_configService.Config.WelcomePageIsRequired && !DependencyService.Get<IFileService>().FileExists("licenseData.json") && !CrossSettings.Current.GetValueOrDefault("ContinueAsGuest", false))
            {
                await _navigationService.NavigateAsync("SyteTraWelcomePage");
            }

            // Runs on every arrival, after all navigation checks have been awaited.
            LicenseService.SaveLicenseToUserDefaults();
            
        }
        #endregion

    }
}
