// Stand-in for Xamarin.Forms.Forms (Android platform): Init installs the platform services Xamarin.Forms needs.
using Android.App;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>Call on the UI thread: its SynchronizationContext becomes the main thread of Device.</summary>
        public static void Init(Activity activity, Bundle bundle)
        {
            Device.SetIdiom(TargetIdiom.Phone);
            Device.PlatformServices = new AndroidPlatformServices(activity);
            Device.Info = new AndroidDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
            IsInitialized = true;
        }
    }
}
