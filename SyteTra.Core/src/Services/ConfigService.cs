/*
 * Loads, stores and refreshes the app's Config, and reports changes to bound listeners through
 * PropertyChanged. GetCurrentConfiguration prefers the JSON file named after CoreApp.AppName and
 * otherwise seeds that file from an embedded resource. CheckForUpdatedConfig applies an hourly
 * gate kept in persisted settings, then calls GetConfigUpdate, which fetches from the cloud
 * service and copies the result into a fresh Config through UpdateConfiguration. On success the
 * fetched config is written back to the same file, RefreshConfigEvent is published and the check
 * time is stored. The constructor also sets the static file service that
 * GetLocalConfigurationStatic needs.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using SyteTra.Core.Interfaces;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Settings;
using SyteTra.Logging.Interfaces;
using Prism.Events;
using SyteTra.Core.Events;
using Xamarin.Forms;
using SyteTra.Core.Utilities;
using System.Reflection;

namespace SyteTra.Core.Services
{
    public class ConfigService : IConfigService, INotifyPropertyChanged
    {
        private ICloudFilesService _cloudFilesService;
        private IVersionService _versionService;
        private IFileService _fileService;
        private ILogService _logService;

        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Time of the last fetch that both returned a config and copied it into Config. It starts
        /// at MinValue, so the first unforced GetConfigUpdate always fetches.
        /// </summary>
        private DateTime _lastConfigCheck = DateTime.MinValue;

        private bool _testMode;
        private Config _config;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set by the constructor so static callers can read the config file without an instance;
        /// GetLocalConfigurationStatic needs a ConfigService to have been constructed first.
        /// </summary>
        public static IFileService fileServiceStatic { get; set; }

        public bool TestMode
        {
            get => _testMode;
            set
            {
                // The event fires only on a real change, so setting the same value twice notifies
                // once.
                if (_testMode == value) return;
                _testMode = value;
                InvokePropertyChanged(EventArgsCache.TestMode);
            }
        }

        /// <summary>
        /// Returns a REFERENCE to the local, currently loaded config in memory,
        /// do not attempt to modify it directly!
        /// </summary>
        public Config Config
        {
            get => _config;
            set
            {
                if (Equals(_config, value)) return;
                _config = value;
                InvokePropertyChanged(EventArgsCache.Config);
            }
        }

        public ConfigService(
            ICloudFilesService cloudFilesService,
            IVersionService versionService,
            IFileService fileService,
            ILogService logService,
            IEventAggregator eventAggregator
            )
        {
            _cloudFilesService = cloudFilesService;
            _versionService = versionService;
            _fileService = fileService;
            _logService = logService;
            _eventAggregator = eventAggregator;

            fileServiceStatic = fileService;

            // Seeds the cloud service with the persisted check time, defaulting to MinValue when
            // nothing was stored yet.
            _cloudFilesService.LastConfigUpdate = CrossSettings.Current.GetValueOrDefault("LastConfigCheck", DateTime.MinValue.ToUniversalTime());
        }

        public Config GetCurrentConfiguration()
        {
            // A readable local file always wins over the embedded copy.
            var localConfig = GetLocalConfiguration();
            if (localConfig != null)
            {
                return localConfig;
            }

            //must load from embedded resources
            var configJson = string.Empty;
            var assembly = CoreApp.StateAssembly;
            // With an AppName of "Foo" this reads resource "Foo.Data.Foo.json" from
            // CoreApp.StateAssembly.
            var stream = assembly.GetManifestResourceStream(string.Concat(CoreApp.AppName, ".Data.", CoreApp.AppName, ".json"));
            using (var reader = new System.IO.StreamReader(stream))
            {
                configJson = reader.ReadToEnd();
            }

            stream.Dispose();
            // Writing the embedded JSON out as "Foo.json" means the next call takes the
            // GetLocalConfiguration path.
            _fileService.SaveFile(string.Concat(CoreApp.AppName, ".json"), configJson);
            localConfig = JsonConvert.DeserializeObject<Config>(configJson);

            return localConfig;
        }

        public Config GetLocalConfiguration()
        {
            var filename = string.Concat(CoreApp.AppName, ".json");

            if (_fileService.FileExists(filename))
            {
                // First see if app name specific config file exists
                var localConfig = JsonConvert.DeserializeObject<Config>(_fileService.LoadFile(filename));
                // The file can exist yet deserialize to null, for example when it holds the JSON
                // literal null; that case falls through to the null return.
                if (localConfig != null)
                {
                    return localConfig;
                }
            }
            return null;
        }

        public static Config GetLocalConfigurationStatic()
        {
            var filename = string.Concat(CoreApp.AppName, ".json");

            // The file name matches GetLocalConfiguration, so both read the same file.
            if (fileServiceStatic.FileExists(filename))
            {
                // First see if app name specific config file exists
                return JsonConvert.DeserializeObject<Config>(fileServiceStatic.LoadFile(filename));
                
            }
            return null;
        }

        public async Task CheckForUpdatedConfig()
        {
            //try to refresh the config if we haven't already tried within the last hour, or just launched the app
            if (CrossSettings.Current.GetValueOrDefault("LastConfigCheck", DateTime.MinValue.ToUniversalTime()).AddHours(1) > DateTime.UtcNow && !CoreApp.FirstLoad)
            {
                return;
            }

            // This return and the one above both skip clearing FirstLoad. When offline on first
            // launch, FirstLoad therefore stays true, and the next call bypasses the hourly gate
            // again.
            if (!CrossConnectivity.Current.IsConnected) return;

            // force is always true here, so GetConfigUpdate skips its own daily gate and the
            // hourly gate above decides.
            var newConfig = await GetConfigUpdate(TestMode, true);

            if (newConfig != null)
            {
                // Config has just been replaced by UpdateConfiguration inside GetConfigUpdate, so
                // the app-wide copy is set from that instance.
                CoreApp.Config = Config;

                var AppName = CoreApp.AppName;
                // The fetched config, not the copy, is serialized to the same file
                // GetLocalConfiguration reads, so it is picked up on the next start.
                DependencyService.Get<IFileService>().SaveFile($"{AppName}.json", JsonConvert.SerializeObject(newConfig));

                // Subscribers are told to reload once the new file is saved.
                _eventAggregator.GetEvent<RefreshConfigEvent>()
                            .Publish();

                //This should only be set when we successfully load a config from the service
                CrossSettings.Current.AddOrUpdateValue("LastConfigCheck", DateTime.UtcNow);
            }

            // Together with the stored time above, clearing FirstLoad makes later calls honour the
            // hourly gate. An attempt that returned null leaves the stored time, so the next call
            // tries again.
            CoreApp.FirstLoad = false;
        }

        public async Task<Config> GetConfigUpdate(bool testMode, bool force = false)
        {
            Config newconfig = null;

            // Example: after a successful fetch at 12:00 on day 1, an unforced call at 11:00 on
            // day 2 skips, because the cutoff is 11:00 on day 1. Any forced call fetches.
            if (_lastConfigCheck < DateTime.UtcNow.AddDays(-1) || force)
            {
                // The cloud service receives this instance's own last-success time, which replaces
                // the value seeded in the constructor.
                _cloudFilesService.LastConfigUpdate = _lastConfigCheck;
                newconfig = await _cloudFilesService.GetUpdatedConfig(testMode, force);

                // The timestamp advances only when the copy succeeds. Even so, a non-null fetch is
                // returned whether or not the copy worked.
                if (newconfig != null && UpdateConfiguration(newconfig))
                {
                    _lastConfigCheck = DateTime.UtcNow;
                }
            }

            return newconfig;
        }

        public bool UpdateConfiguration(Config config)
        {
            try
            {
                // Setting a new instance raises PropertyChanged before the fields below are
                // filled. With a null argument, the first copy throws and false is returned, and
                // Config is left as this new empty instance.
                this.Config = new Config();

                Config.AuthString = config.AuthString;
                Config.PushEnabled = config.PushEnabled;
                Config.IsLatestVersion = config.IsLatestVersion;
                Config.AppStoreLinkiOS = config.AppStoreLinkiOS;
                Config.AppStoreLinkAndroid = config.AppStoreLinkAndroid;
                Config.WelcomePageIsRequired = config.WelcomePageIsRequired;
                Config.MainPageUrl = config.MainPageUrl;
                Config.ChangeSunMoonLocation = config.ChangeSunMoonLocation;
                Config.HighlightActiveTab = config.HighlightActiveTab;

                Config.DashboardData = config.DashboardData;  						
                Config.DrawerLogoImage = config.DrawerLogoImage;      				
                Config.DrawerMenuData = config.DrawerMenuData;
                Config.FormsData = config.FormsData;
                Config.GameCheckData = config.GameCheckData;
                Config.Counties = config.Counties;
                Config.LandTypes = config.LandTypes;
                Config.WMACounties = config.WMACounties;
                Config.CWDCountyCheck = config.CWDCountyCheck;
                Config.WildlifeManagementAreas = config.WildlifeManagementAreas;
                Config.States = config.States;
                Config.GATrackingId = config.GATrackingId; 
                Config.LicensingConfig = config.LicensingConfig;               
                Config.MapConfigs = config.MapConfigs;     			    	
                Config.PageConfigs = config.PageConfigs;                			 
                Config.Urls = config.Urls;           					
                Config.SeasConfig = config.SeasConfig;                 				
                Config.SocialMediaData = config.SocialMediaData;                			
                Config.SocialMediaColumns = config.SocialMediaColumns;                		
                Config.SocialMediaBackgroundImage = config.SocialMediaBackgroundImage;  	
                Config.TabBarData = config.TabBarData;                 				
                Config.TidesConfig = config.TidesConfig; 
                Config.TlsRequired = config.TlsRequired;
                Config.InitialDbSeedDate = config.InitialDbSeedDate;
                Config.RealmVersion = config.RealmVersion;
                Config.FilterGameCheckHistory = config.FilterGameCheckHistory;
                Config.ShowHardCard = config.ShowHardCard;
                Config.HardCardHunterSafetyDisplay = config.HardCardHunterSafetyDisplay;
                Config.NativeLicenseView = config.NativeLicenseView;
                Config.ShowMaintenanceWindow = config.ShowMaintenanceWindow;
                Config.TestUnreachableAccountURL = config.TestUnreachableAccountURL;
                Config.TestUnreachableHarvestURL = config.TestUnreachableHarvestURL;
                Config.TestAPIAccessibility = config.TestAPIAccessibility;
                Config.GuestCid = config.GuestCid;
                Config.HardCardCustomerLabel = config.HardCardCustomerLabel;
                Config.CustomerLabel = config.CustomerLabel;
                Config.EbirdAuthString = config.EbirdAuthString;
                Config.UseBiometrics = config.UseBiometrics;
                Config.ShowHardCardDob = config.ShowHardCardDob;
            }
            catch (Exception)
            {
                // Any exception during the copy is turned into false, and the result is not
                // logged.
                return false;
            }

            return true;
        }

        protected void InvokePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The cached args avoid allocating per change, and the null-conditional call does
            // nothing when no one has subscribed.
            PropertyChanged?.Invoke(this, eventArgs);
        }
	}
}
