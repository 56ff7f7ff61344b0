using SyteTra.Core.Droid;
using SyteTra.Core.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(IPService))]
namespace SyteTra.Core.Droid
{
    /// <summary>
    /// The device's own address as the app reports it: the loopback address.
    /// </summary>
    public class IPService : IIPService
    {
        public string GetIPAddress() => "127.0.0.1";
    }
}
