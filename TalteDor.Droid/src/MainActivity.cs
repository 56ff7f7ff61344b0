using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using TalteDor.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace TalteDor.Droid
{
    using SyteTra.Core;
    using SyteTra.Core.Droid;
    using Plugin.CurrentActivity;
    using Prism.Unity;

    [Activity(Label = "TalteDor", Icon = "@drawable/icon", MainLauncher = false,
        LaunchMode = LaunchMode.SingleInstance, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : SyteTraMainActivity
    {
        /// <summary>
        /// Settings are assigned in the constructor so they are in place before OnCreate runs.
        /// </summary>
        public MainActivity() : base()
        {
            MobileCenterAppSecret = "<MOBILE_CENTER_APP_SECRET>";
            Forms9PatchKey = "<FORMS9PATCH_KEY>";
            InstanceId = "sytetra";
            AccountName = "pelleno";
            ProfileName = "prirerel";
            Environment = "prod";
            NotificationHubPath = "VA_Production";
            NotificationHubConnectionString = "<NOTIFICATION_HUB_CONNECTION_STRING>";
        }

        protected override void OnCreate(Bundle bundle)
        {
            // Layout resources are static and must be set before Forms.Init and base.OnCreate so
            // the Forms toolbar and tabs inflate from them.
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabs;

            // Forms must be initialised before base.OnCreate, which may touch Forms services;
            // DependencyService lookups below also depend on this.
            global::Xamarin.Forms.Forms.Init(this, bundle);

            base.OnCreate(bundle);

            App app = new App();
            this.FormsApp = app;
            LoadApplication(app);

            // AdjustPan shifts the window rather than resizing it, keeping the focused input above
            // the keyboard.
            Window.SetSoftInputMode(SoftInput.AdjustPan);

            // firebase - testing
            var firebaseAnalyticsService = DependencyService.Get<IFirebaseAnalyticsService>();
            // The null-conditional calls skip the test event when no analytics service is
            // registered.
#if DEBUG
            firebaseAnalyticsService?.SendEvent("1");
            firebaseAnalyticsService?.SetUserId("123");
#endif
        }
    }
}
