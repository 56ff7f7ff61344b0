/*
 * Starts the CyroRex app on Android: it initialises Forms, runs the shared SyteTra start-up, then
 * creates the App, stores it as FormsApp and loads it.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms;

namespace CyroRex.Droid
{
    using SyteTra.Core.Droid;

    [Activity(Label = "CyroRex", MainLauncher = true,
        LaunchMode = LaunchMode.SingleInstance, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : SyteTraMainActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            global::Xamarin.Forms.Forms.Init(this, bundle);

            // Runs after Forms.Init and before the App exists, which is the order
            // SyteTraMainActivity expects.
            base.OnCreate(bundle);

            App app = new App();
            this.FormsApp = app;
            LoadApplication(app);
        }
    }
}
