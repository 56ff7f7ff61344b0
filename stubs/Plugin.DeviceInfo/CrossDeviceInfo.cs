// Stand-in for Plugin.DeviceInfo (device identity): id, model and OS version are the stand-in
// phone's (Phone.DeviceId, Phone.Model, Phone.OsVersion).
using System;
using Plugin.DeviceInfo.Abstractions;
using PhoneState;

namespace Plugin.DeviceInfo.Abstractions
{
    public interface IDeviceInfo
    {
        string Id { get; }
        string Model { get; }
        string Version { get; }
        string GenerateAppId();
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new PhoneDeviceInfo();
    }

    internal class PhoneDeviceInfo : IDeviceInfo
    {
        public string Id => Phone.DeviceId;
        public string Model => Phone.Model;
        public string Version => Phone.OsVersion;

        // A new id for this app install, for when the phone gives no device id.
        public string GenerateAppId() => Guid.NewGuid().ToString("N");
    }
}
