/*
 * A Prism application base class backed by a Unity container. A derived app supplies AppName,
 * AppAssembly, MainPageUrl and optionally NotificatonData. RegisterTypes copies the first two onto
 * the static CoreApp and registers the core services; OnInitialized then navigates to the start
 * page. LaunchApp lets the configuration service's MainPageUrl replace the one set in code, and
 * passes any notification payload to the first page. Application lifecycle callbacks are
 * republished as Prism events, so any event-aggregator subscriber can react without referencing
 * this class.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Prism.Events;
using Prism.Navigation;
using Prism.Unity;
using Microsoft.Practices.Unity;
using SyteTra.Core.Events;
using SyteTra.Core.Interfaces;
using Xamarin.Forms;

namespace SyteTra.Core
{
    public class SyteTraFormsApp : PrismApplication
    {
        #region Properties

        /// <summary>
        /// Each setter below returns early when the value is unchanged, so PropertyChanged is
        /// raised only on a real change.
        /// </summary>
        private Assembly _appAssembly;
        protected Assembly AppAssembly
        {
            get { return _appAssembly; }
            set
            {
                if (Equals(_appAssembly, value)) return;
                _appAssembly = value;
                OnPropertyChanged();
            }
        }

        private string _appName;
        protected string AppName
        {
            get { return _appName; }
            set
            {
                if (string.Equals(_appName, value)) return;
                _appName = value;
                OnPropertyChanged();
            }
        }

        private string _mainPageUrl;
        protected string MainPageUrl
        {
            get { return _mainPageUrl; }
            set
            {
                if (string.Equals(_mainPageUrl, value)) return;
                _mainPageUrl = value;
                OnPropertyChanged();
            }
        }

        private Dictionary<string, object> _notificatonData;
        /// <summary>
        /// Null or empty means LaunchApp builds no navigation parameters.
        /// </summary>
        protected Dictionary<string, object> NotificatonData
        {
            get { return _notificatonData; }
            set
            {
                if (Equals(_notificatonData, value)) return;
                _notificatonData = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Parameters stay null unless there is notification data, which the first page receives
        /// under the key "notification".
        /// </summary>
        private async Task LaunchApp()
        {
            NavigationParameters parameters = null;

            if (NotificatonData != null && NotificatonData.Count > 0)
            {
                parameters = new NavigationParameters();
                parameters.Add("notification", NotificatonData);
            }

            // Any failure resolving IConfigService or reading its Config is swallowed, and a blank
            // configured URL is ignored, so the MainPageUrl set in code remains the fallback.
            try
            {
                var configService = Container.Resolve<IConfigService>();

                var newMainPage = configService.Config.MainPageUrl;

                if (!string.IsNullOrWhiteSpace(newMainPage))
                    MainPageUrl = newMainPage;
            }
            catch (Exception)
            { }


            await NavigationService.NavigateAsync(MainPageUrl, parameters);
            // Sent only after navigation completes, so subscribers to "Launched" run once the
            // first page exists.
            MessagingCenter.Send(this, "Launched");
        }

        /// <summary>
        /// Returns the same Unity container that RegisterTypes filled.
        /// </summary>
        public IUnityContainer GetContainer()
        {
            return Container;
        }

        /// <summary>
        /// Prism calls this after registration. Startup navigation begins here, once the app's
        /// constructor has run (it sets NotificatonData).
        /// </summary>
        protected override async void OnInitialized()
		{
            // Yielding first lets OnInitialized return to Prism before navigation starts. Because
            // this method is async void, an exception from LaunchApp is not returned to Prism.
            await Task.Yield();
            await LaunchApp();
		}

		protected override void RegisterTypes()
		{
		    // AppName and AppAssembly are copied only here, so values assigned later never reach
		    // CoreApp. RackspaceService reads CoreApp.AppName from there to build config file
		    // paths.
		    CoreApp.App = this;
		    CoreApp.AppName = AppName;
		    CoreApp.StateAssembly = AppAssembly;
            CoreApp.RegisterCoreTypes(Container);
        }

        #endregion

        #region Events

        protected override void OnStart()
        {
            // Each lifecycle callback resolves the event aggregator from the container and
            // publishes an event with no payload.
            Container.Resolve<IEventAggregator>().GetEvent<ApplicationStartEvent>().Publish();
        }

        protected override void OnSleep()
        {
            Container.Resolve<IEventAggregator>().GetEvent<ApplicationPauseEvent>().Publish();
        }

        protected override void OnResume()
        {
            Container.Resolve<IEventAggregator>().GetEvent<ApplicationResumeEvent>().Publish();
        }
        #endregion
    }
}
