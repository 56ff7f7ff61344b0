// Stand-in for Plugin.Geolocator (GPS and reverse geocoding): positions are the stand-in phone's
// (Phone.Latitude/Longitude, refused while Phone.LocationEnabled is off); addresses come from the
// local replacement server: GET {Phone.ServerUrl}/GEOCODE/reverse?lat=..&lng=.. -> [{"Locality","AdminArea"}].
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;
using PhoneState;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double AltitudeAccuracy { get; set; }
        public double Accuracy { get; set; }
        public double Heading { get; set; }
        public double Speed { get; set; }
        public DateTimeOffset Timestamp { get; set; }
    }

    public class Address
    {
        public string Locality { get; set; }
        public string AdminArea { get; set; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        Task<Position> GetLastKnownLocationAsync();
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, bool includeHeading = false);
        Task<IEnumerable<Address>> GetAddressesForPositionAsync(Position position, string mapKey = null);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new PhoneGeolocator();
    }

    internal class PhoneGeolocator : IGeolocator
    {
        static readonly HttpClient Http = new HttpClient();

        public double DesiredAccuracy { get; set; } = 100;

        // The stand-in phone always has a GPS receiver; whether it may be used is the phone's setting.
        public bool IsGeolocationAvailable => true;
        public bool IsGeolocationEnabled => Phone.LocationEnabled;

        public Task<Position> GetLastKnownLocationAsync() => Task.FromResult(Fix());

        /// <summary>
        /// Here the timeout and includeHeading arguments are ignored, and the phone's stored
        /// position comes back at once with no heading or speed, where the plug-in waits for a
        /// fresh fix from the device.
        /// </summary>
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, bool includeHeading = false) => Task.FromResult(Fix());

        /// <summary>
        /// The mapKey argument is ignored in this stub.
        /// </summary>
        public async Task<IEnumerable<Address>> GetAddressesForPositionAsync(Position position, string mapKey = null)
        {
            var url = Phone.ServerUrl.TrimEnd('/') + "/GEOCODE/reverse?lat=" +
                      position.Latitude.ToString("R", CultureInfo.InvariantCulture) + "&lng=" +
                      position.Longitude.ToString("R", CultureInfo.InvariantCulture);
            var json = await Http.GetStringAsync(url);
            return JsonConvert.DeserializeObject<List<Address>>(json) ?? new List<Address>();
        }

        static Position Fix()
        {
            if (!Phone.LocationEnabled)
                throw new InvalidOperationException("Location services are turned off on this device.");
            return new Position(Phone.Latitude, Phone.Longitude) { Timestamp = DateTimeOffset.Now };
        }
    }
}
