using System;
using Android.Content;
using Android.OS;
using SyteTra.Core.Services;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Plugin.PushNotification;
using SyteTra.Core.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SyteTra.Core.Droid
{
    /// <summary>
    /// Base activity of the SyteTra apps. The app's activity assigns the settings in its constructor,
    /// calls Forms.Init, then this OnCreate, then creates its App and loads it.
    /// </summary>
    public class SyteTraMainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// How often the background game check service retries the unsent game checks.
        /// </summary>
        static readonly TimeSpan BackgroundGameCheckInterval = TimeSpan.FromSeconds(15);

        /// <summary>
        /// The running activity; the platform services read the app's manifest and orientation
        /// through it.
        /// </summary>
        internal static SyteTraMainActivity Current { get; private set; }

        public string MobileCenterAppSecret { get; set; }

        public string Forms9PatchKey { get; set; }

        public string InstanceId { get; set; }

        public string AccountName { get; set; }

        public string ProfileName { get; set; }

        public string Environment { get; set; }

        public string NotificationHubPath { get; set; }

        public string NotificationHubConnectionString { get; set; }

        public SyteTraFormsApp FormsApp { get; set; }

        /// <summary>
        /// True while the core asks the screen to stay on (during a large download).
        /// </summary>
        public bool KeepScreenOn { get; private set; }

        /// <summary>
        /// The run of the background game check service, or null when it is stopped.
        /// </summary>
        private object _backgroundGameCheckRun;

        protected override void OnCreate(Bundle bundle)
        {
            Current = this;

            AppCenter.Start(MobileCenterAppSecret, typeof(Analytics), typeof(Crashes));

            // Messages the core sends to the platform.
            MessagingCenter.Subscribe<RealmServices>(this, "PreventDeviceSleep", (sender) => KeepScreenOn = true);
            MessagingCenter.Subscribe<RealmServices>(this, "AllowDeviceSleep", (sender) => KeepScreenOn = false);
            MessagingCenter.Subscribe<GameCheckService>(this, "StartBackgroundGameCheckService", StartBackgroundGameCheckService);
            MessagingCenter.Subscribe<GameCheckService>(this, "StopBackgroundGameCheckService", (sender) => _backgroundGameCheckRun = null);

            DependencyService.Get<IPlatformNotificationService>().Register();
            Renderers.CustomMapRenderer.Attach();
            Renderers.HybridWebViewRenderer.Attach();
            PushNotificationManager.Initialize(this, new PushHandlerService(), false);

            base.OnCreate(bundle);

            // The app is created and loaded after this returns; the link is handed to it once its first navigation has ended.
            MessagingCenter.Subscribe<SyteTraFormsApp>(this, "Launched", (app) => OpenLink(Intent));
        }

        /// <summary>
        /// The activity is singleInstance: a link opened while it runs comes here.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            Intent = intent;
            OpenLink(intent);
        }

        /// <summary>
        /// A link that opens the app (the app's scheme, declared in its manifest) adds a licence: "cid" is the
        /// customer id, "oid" an order id that the core turns into one.
        /// </summary>
        private void OpenLink(Intent intent)
        {
            var cid = intent?.Data?.GetQueryParameter("cid");
            var oid = intent?.Data?.GetQueryParameter("oid");
            if (!string.IsNullOrEmpty(cid))
                MessagingCenter.Send<object, string>(this, "AddLicense", cid);
            else if (!string.IsNullOrEmpty(oid))
                MessagingCenter.Send<object, string>(this, "AddLicenseOid", oid);
        }

        /// <summary>
        /// Sends the unsent game checks whenever the phone is online, until the core stops it.
        /// </summary>
        private void StartBackgroundGameCheckService(GameCheckService gameCheckService)
        {
            if (_backgroundGameCheckRun != null)
                return;

            var run = new object();
            _backgroundGameCheckRun = run;
            Device.StartTimer(BackgroundGameCheckInterval, () =>
            {
                if (_backgroundGameCheckRun != run)
                    return false;
                if (CrossConnectivity.Current.IsConnected)
                    gameCheckService.ProcessOfflineGameChecks();
                return _backgroundGameCheckRun == run;
            });
        }
    }
}
