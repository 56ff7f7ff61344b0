/*
 * Gets the device position as a Xamarin.Forms.Maps Position through the Plugin.Geolocator
 * singleton, trying a cached last-known fix before requesting a fresh one. Any failure or
 * unavailable geolocation yields a default Position (latitude 0, longitude 0).
 */
using System;
using SyteTra.Core.Interfaces;
using SyteTra.Logging;
using Plugin.Geolocator;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace SyteTra.Core.Services
{
    public class LocationService : ILocationService
    {
        /// <summary>
        /// Resolves the platform IGeoLocation service anew on each read.
        /// </summary>
        public bool IsLocationEnabled => DependencyService.Get<IGeoLocation>().IsEnabled();

        public async System.Threading.Tasks.Task<Position> GetCurrentPosition()
        {
            Plugin.Geolocator.Abstractions.Position position = null;
            var locator = CrossGeolocator.Current;
            locator.DesiredAccuracy = 100;
            try
            {
                position = await locator.GetLastKnownLocationAsync();
                // A cached fix is returned at once, before availability is checked.
                if (position != null)
                    return new Position(position.Latitude, position.Longitude);

                if (!locator.IsGeolocationAvailable || !locator.IsGeolocationEnabled)
                {
                    return new Position();
                }
                // Waits up to 30 seconds; heading is requested, but only latitude and longitude
                // reach the result.
                position = await locator.GetPositionAsync(TimeSpan.FromSeconds(30), includeHeading: true);
                locator = null;
            }
            catch (Exception ex)
            {
            }

            // Still null when the fresh request threw, since the last-known lookup gave nothing.
            if (position == null)
                return new Position();

            var output = $"Time: {position.Timestamp} \nLat: {position.Latitude} \nLong: {position.Longitude} \nAltitude: {position.Altitude} \nAltitude Accuracy: {position.AltitudeAccuracy} \nAccuracy: {position.Accuracy} \nHeading: {position.Heading} \nSpeed: {position.Speed}";

            return (new Position(position.Latitude, position.Longitude));
        }
    }
}
