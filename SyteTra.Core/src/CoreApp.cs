using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyteTra.Core.Events;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;
using SyteTra.Core.Services;
using SyteTra.Core.Utilities;
using SyteTra.Core.Views;
using SyteTra.Logging.Interfaces;
using SyteTra.Logging.Services;
using SyteTra.Mobile.Shared.Logging.Commands;
using Microsoft.Practices.Unity;
using Plugin.Connectivity;
using Plugin.PushNotification.Abstractions;
using Plugin.Settings;
using Prism.Events;
using Prism.Navigation;
using Prism.Unity.Forms;
using Prism.Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyteTra.Logging.MobileCenter;

namespace SyteTra.Core
{
    /// <summary>
    /// Core application class for the application. 
    /// </summary>
    public class CoreApp : INotifyPropertyChanged
    {

        public static PrismApplication App { get; set; }

        public static INavigationService Nav { get; set; }

        /// <summary>
        /// Gets the name of the application
        /// </summary>
        /// <value>The name of the application.</value>
        public static string AppName { get; set; }

        /// <summary>
        /// The user's position as "latitude,longitude", set by the feeding times page.
        /// </summary>
        public static string UserLocation { get; set; }

        public static int CurrentTab { get; set; }

        public static bool ShowingReplacementTab { get; set; }

        /// <summary>
        /// The assembly where app data can be found. App data consists of json files with data we need to know about our state in the application.
        /// </summary>
        /// <value>The state assembly.</value>
        public static Assembly StateAssembly { get; set; }


        /// <summary>
        /// The unity container. We have one central unity container to allow for these services and static things to have some consistency
        /// in how they are registered and accessed.
        /// </summary>
        /// <value>The container.</value>
        public static IUnityContainer Container { get; set; }

        /// <summary>
        /// Gets or sets the config.
        /// </summary>
        /// <value>The config.</value>
        public static Config Config { get; set; }

        /// <summary>
        /// Gets or sets the app utilities.
        /// </summary>
        /// <value>The app utilities.</value>
        public static IAppDataService AppUtilities { get; set; }

        /// <summary>
        /// A list of the users app data. This is the central data used to trigger notifications for items like feeding times or huntiung season notifications.
        /// </summary>
        /// <value>The user application data.</value>
        public static List<FeedingTimesObject> UserAppData { get; set; }

        /// <summary>
        /// Dictionary of action categories to the delegates used to handle them. Developers can use this to register additional custom action handlers.
        /// </summary>
        /// <value>The item actions.</value>
        public static Dictionary<string, Func<INavigationService, string, Task>> ItemActions { get; set; }

        /// <summary>
        /// When true, the application is going through notification processing. This allows listeners who need to wait until
        /// we are done processing a notification before doing something to stay quiet for a bit.
        /// </summary>
        /// <value><c>true</c> if this instance is processing notification; otherwise, <c>false</c>.</value>
        public static bool IsProcessingNotification { get; set; }

        /// <summary>
        /// Registers the core types.
        /// </summary>
        /// <returns>The core types.</returns>
        /// <param name="container">Container.</param>
        public static async void RegisterCoreTypes(IUnityContainer container)
        {
            // register the container
            Container = container;
            
            // ContainerControlledLifetimeManager keeps one instance of each service for the life
            // of the container.
            Container.RegisterType<IConfigService, ConfigService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<ILogService, LogService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<ILogProcessor, LogProcessor>(new ContainerControlledLifetimeManager());

            Container.RegisterType<ILocationService, LocationService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<ILicenseService, LicenseService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IBiometricsService, BiometricsService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IEbirdService, EbirdService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IAppDataService, AppDataService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IMutexService, MutexService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<ICloudFilesService, RackspaceService>(new ContainerControlledLifetimeManager());

            Container.RegisterType<IFormsService, FormsService>(new ContainerControlledLifetimeManager());

            Container.RegisterType<IGameCheckService, GameCheckService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<INotificationService, NotificationService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IRealmServices, RealmServices>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IBarcodeService, BarcodeService>(new ContainerControlledLifetimeManager());

            Container.RegisterType<IPermitService, PermitService>(new ContainerControlledLifetimeManager());

            // pages registration with no key is type name
            Container.RegisterTypeForNavigation<SyteTraHomePage>();
            Container.RegisterTypeForNavigation<MainNavigationPage>();
            Container.RegisterTypeForNavigation<MainMasterDetail>();
            Container.RegisterTypeForNavigation<SyteTraListPage>();
            Container.RegisterTypeForNavigation<SyteTraWebPage>();
            Container.RegisterTypeForNavigation<SyteTraHybridWebPage>();
            Container.RegisterTypeForNavigation<SyteTraTidesPage>();
            Container.RegisterTypeForNavigation<SyteTraTidesDetailPage>();
            Container.RegisterTypeForNavigation<SyteTraSeasPage>();
            Container.RegisterTypeForNavigation<SyteTraSeasDetailPage>();
            Container.RegisterTypeForNavigation<SyteTraMapPage>();
            Container.RegisterTypeForNavigation<SyteTraMapListPage>();
            Container.RegisterTypeForNavigation<SyteTraFormPage>();
            Container.RegisterTypeForNavigation<SyteTraFormHistoryPage>();
            Container.RegisterTypeForNavigation<SyteTraWelcomePage>();
            Container.RegisterTypeForNavigation<SyteTraSearchPage>();
            Container.RegisterTypeForNavigation<SyteTraDetailResultsPage>();
            Container.RegisterTypeForNavigation<SyteTraHardCardPage>();
            Container.RegisterTypeForNavigation<SyteTraSocialMediaPage>();
            Container.RegisterTypeForNavigation<SyteTraSolarLunarPage>();
            Container.RegisterTypeForNavigation<SyteTraFeedingTimesPage>();
            Container.RegisterTypeForNavigation<SyteTraRequiredUpdatePage>();
            Container.RegisterTypeForNavigation<SyteTraTrailListPage>();
            Container.RegisterTypeForNavigation<SyteTraTrailStopInfoPage>();
            Container.RegisterTypeForNavigation<SyteTraLicenseListPage>();
            Container.RegisterTypeForNavigation<SyteTraLicenseAddPage>();
            Container.RegisterTypeForNavigation<SyteTraLicenseViewPage>();
            Container.RegisterTypeForNavigation<SyteTraQRCodePage>();
            Container.RegisterTypeForNavigation<BriveLiomeCheckPage>();
            Container.RegisterTypeForNavigation<BriveLiomeCheckHistoryPage>();
            Container.RegisterTypeForNavigation<BriveLiomeCheckTagPage>();
            Container.RegisterTypeForNavigation<BriveLiomeCheckTagPageDORTEVAN>();
            Container.RegisterTypeForNavigation<TestHybridWebViewPage>();
            Container.RegisterTypeForNavigation<SyteTraBarcodeScanner>();
            Container.RegisterTypeForNavigation<SyteTraBarcodeScannerActivityPage>();
            Container.RegisterTypeForNavigation<SyteTraAccountPage>();
            Container.RegisterTypeForNavigation<SyteTraPermitListPage>();
            Container.RegisterTypeForNavigation<SyteTraPermitViewPage>();
            Container.RegisterTypeForNavigation<SyteTraPermitAwardListPage>();
            Container.RegisterTypeForNavigation<SyteTraMentorsPage>();
            Container.RegisterTypeForNavigation<SyteTraMentorDetailsPage>();
            Container.RegisterTypeForNavigation<SyteTraMaintenance>();
            Container.RegisterTypeForNavigation<GoLawHomePage>();

            // IVersionService and IPlatformNotificationService are not registered in this method,
            // so they must already be in the container before it is called.
            var versionUtilities = Container.Resolve<IVersionService>();
            var appUtilities = Container.Resolve<IConfigService>();

            var appService = Container.Resolve<ILogProcessor>();
            var platformNotificationService = Container.Resolve<IPlatformNotificationService>();

            appService.RegisterCommand(new DebugLogCommand());
            appService.RegisterCommand(new SyteTra.Logging.MobileCenter.MobileCenterLogCommand());
            // The log service is resolved here only to create its singleton now, after both log
            // commands are registered. The result is discarded.
            var _ = Container.Resolve<ILogService>();

            var currentAppVersion = versionUtilities.GetAppVersion();
            var storedAppVersion = CrossSettings.Current.GetValueOrDefault("AppVersion", "", null);
            // A changed app version discards the cached configuration file and turns test mode
            // off, so each update starts from a fresh configuration outside test mode.
            if (currentAppVersion != storedAppVersion)
            {
                // AppName must be set before this method runs. A null AppName makes the file name
                // just ".json".
                var filename = CoreApp.AppName + ".json";
                DeleteLocalConfiguration(filename);

                CrossSettings.Current.AddOrUpdateValue("TestMode", false, null);
            }

            // Test mode is applied from settings before the configuration is read. After a version
            // change it is always false here.
            appUtilities.TestMode = CrossSettings.Current.GetValueOrDefault("TestMode", false, null);
            CoreApp.Config = appUtilities.GetCurrentConfiguration();
            appUtilities.UpdateConfiguration(CoreApp.Config);

            // The new version is stored only after the configuration has been read and updated. If
            // either step throws, the stored version stays old and the next start repeats the
            // reset.
            CrossSettings.Current.AddOrUpdateValue("AppVersion", currentAppVersion, null);

            appUtilities.TestMode = CrossSettings.Current.GetValueOrDefault("TestMode", false, null);

            CoreApp.AppUtilities = Container.Resolve<IAppDataService>();

            RegisterStandardActions();

            // Each call adds another handler, so calling RegisterCoreTypes twice publishes every
            // connectivity change twice.
            CrossConnectivity.Current.ConnectivityChanged += OnConnectivityChanged;
        }


        internal static void PublishNotificationEvent(IDictionary<string, object> data)
        {
            foreach (var value in data)
            {
            }
            // The null-conditional call skips publishing when no aggregator is available.
            EventAggregator?.GetEvent<NotificationReceivedEvent>().Publish(data);
        }

        /// <summary>
        /// In the event that our internet connectivity changes, publish that event so each page can handle it.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private static void OnConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            EventAggregator?.GetEvent<ConnectivityChangedEvent>().Publish();
        }


        /// <summary>
        /// Registers standard actions to the switch category settings.
        /// </summary>
        private static void RegisterStandardActions()
        {
            // This replaces the whole dictionary, so custom handlers must be added after
            // RegisterCoreTypes or they are lost.
            CoreApp.ItemActions = new Dictionary<string, Func<INavigationService, string, Task>>();

            // Game Check Pages
            CoreApp.ItemActions["GAMECHECK"] = async (nav, arg) =>
            {
                // Connectivity is checked when the action runs, not when it is registered. Online
                // it opens the keyed web page, offline the native game check page.
                if (CrossConnectivity.Current.IsConnected)
                {
                    await nav.NavigateAsync("SyteTraWebPage?key=GameCheckPage");
                }
                else
                {
                    await nav.NavigateAsync("BriveLiomeCheckPage");
                }
            };

            CoreApp.ItemActions["GAMECHECKDRAWER"] = async (nav, arg) =>
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    // The drawer variants prefix the route with MainNavigationPage so the target
                    // opens inside a navigation page.
                    await nav.NavigateAsync("MainNavigationPage/SyteTraWebPage?key=GameCheckPage");
                }
                else
                {
                    await nav.NavigateAsync("MainNavigationPage/BriveLiomeCheckPage");
                }
            };

            // Hunt GameCheck page
            CoreApp.ItemActions["HUNTGAMECHECK"] = async (nav, arg) =>
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    await nav.NavigateAsync("SyteTraWebPage?key=HuntGameCheckPage");
                }
                else
                {
                    // Offline, the hunt variant falls back to the same native page as GAMECHECK.
                    await nav.NavigateAsync("BriveLiomeCheckPage");
                }
            };

            // Hunt license page
            CoreApp.ItemActions["LICENSE"] = async (nav, arg) =>
            {
                await nav.NavigateAsync("SyteTraWebPage?key=HuntPurchasePage");
            };

            // License PURCHASE page when using drawer
            CoreApp.ItemActions["PURCHASE"] = async (nav, arg) =>
            {
                await nav.NavigateAsync("MainNavigationPage/SyteTraWebPage?key=HuntPurchasePage");
            };

            // Adding a license through a notification
            CoreApp.ItemActions["ADDLICENSE"] = async (nav, arg) =>
            {
                // A null argument makes this action do nothing.
                if (arg != null)
                {
                    var parms = new NavigationParameters();

                    var lookup = new CustomerInformation();
                    lookup.Customers = new List<CustomerInfo>();
                    // The argument must be a decimal integer in Int32 range, for example "1234"
                    // gives CustomerId 1234. Other text throws, and the exception surfaces through
                    // the returned Task.
                    lookup.Customers.Add(new CustomerInfo { CustomerId = Convert.ToInt32(arg) });

                    // The list page receives this single-customer lookup under the key
                    // lookupResult.
                    parms.Add("lookupResult", lookup);

                    await nav.NavigateAsync("MainNavigationPage/SyteTraLicenseListPage", parms);
                }
            };

            // License ADD page when using a drawer add
            CoreApp.ItemActions["LICENSEADD"] = async (nav, arg) =>
            {
                await nav.NavigateAsync("MainNavigationPage/SyteTraLicenseListPage");
            };
        }


        /// <summary>
        /// Delete the local configuration file
        /// </summary>
        /// <param name="fileName">File name of the configuration file</param>
        private static void DeleteLocalConfiguration(string fileName)
        {
            // This comes from the Xamarin.Forms DependencyService, not the Unity container. Get
            // returns null if no platform implementation is registered.
            IFileService fileService = DependencyService.Get<IFileService>();
            fileService.DeleteFile(fileName);
        }

        /// <summary>
        /// Gets or sets the event aggregator instance. If one is not set, the singleton is resolved from the container.
        /// </summary>
        /// <value>The event aggregator.</value>
        private static IEventAggregator _eventAggregator;

        private static IEventAggregator EventAggregator
        {
            // With no assigned instance, the aggregator is resolved from Container on every
            // access, so Container must be set first.
            get => _eventAggregator ?? (Container.Resolve<IEventAggregator>());
            set => _eventAggregator = value;
        }


        /// <summary>
        /// Gets the main page. Main page is probably not going to be used so do not use it to resolve this. Use "Current Detail Page instead".
        /// </summary>
        /// <value>The main page we nee to work with.</value>
		public static Page GetCurrentDetailPage()
		{
			var mainPage = Xamarin.Forms.Application.Current.MainPage;

			// The match is on the exact type name, so a subclass of MainMasterDetail takes the
			// else branch.
			if (mainPage?.GetType().Name == "MainMasterDetail")
			{
				var mainMasterDetail = mainPage as MainMasterDetail;

				// drawer is open, current detail is the master
				if (mainMasterDetail.IsPresented)
				{
					// While the drawer is open, the master-detail page itself counts as the
					// current page.
					return mainMasterDetail;
				}

				// drawer is closed, current detail is detail navigation detail page
				else
				{
					var mainNav = mainMasterDetail?.Detail as MainNavigationPage;


					var viewStack = mainNav?.CurrentPage?.Navigation?.NavigationStack?.ToList();
					if (viewStack != null)
					{
						// The last entry in the navigation stack is the page on top.
						return viewStack[viewStack.Count - 1];
					}
					else
					{
						// If the detail is not a MainNavigationPage, this returns null.
						return mainNav?.CurrentPage;
					}
				}
			}
			else
			{
				// Without a master-detail root, the main page is the current page.
				return mainPage;
			}
		}


        /// <summary>
        /// Register for push notifications
        /// </summary>
        public static async Task RegisterForPush()
        {
            // Config must already be loaded by RegisterCoreTypes, or this throws. Only the flag is
            // set here.
            if (CoreApp.Config.PushEnabled)
            {
                _registeredForPush = true;
            }
        }

        /// <summary>
        /// FirstLoad starts true for each process.
        /// </summary>
        public static bool FirstLoad { get; set; } = true;

        #region INotificationProperties

        /// <summary>
        /// The attribute targets the event's backing field, so subscriber delegates are left out of
        /// serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private static bool _registeredForPush;

        private void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // Copying the handler to a local keeps a concurrent unsubscribe from nulling it
            // between the check and the call.
            var handler = PropertyChanged;
            handler?.Invoke(this, eventArgs);
        }

        #endregion
    }
}
