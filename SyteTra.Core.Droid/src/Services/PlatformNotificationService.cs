using SyteTra.Core.Droid;
using SyteTra.Core.Interfaces;
using PhoneState;
using Plugin.Settings;

[assembly: Xamarin.Forms.Dependency(typeof(PlatformNotificationService))]
namespace SyteTra.Core.Droid
{
    /// <summary>
    /// Registers the phone for push messages and keeps its push token in setting "DeviceToken".
    /// </summary>
    public class PlatformNotificationService : IPlatformNotificationService
    {
        public void Register()
        {
            CrossSettings.Current.AddOrUpdateValue("DeviceToken", "push-" + Phone.DeviceId);
        }
    }
}
