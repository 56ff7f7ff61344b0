using SyteTra.Core.Droid;
using SyteTra.Core.Interfaces;
using PhoneState;

[assembly: Xamarin.Forms.Dependency(typeof(AppService))]
namespace SyteTra.Core.Droid
{
    /// <summary>
    /// TLS 1.2 is on by default from Android 5 on.
    /// </summary>
    public class AppService : IApp
    {
        public bool IsTlsCompatible()
        {
            int.TryParse(Phone.OsVersion.Split('.')[0], out var major);
            return major >= 5;
        }
    }
}
