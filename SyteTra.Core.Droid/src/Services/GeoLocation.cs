using System;
using SyteTra.Core.Droid;
using SyteTra.Core.Interfaces;
using PhoneState;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

[assembly: Dependency(typeof(GeoLocation))]
namespace SyteTra.Core.Droid
{
    /// <summary>
    /// The phone's location service. From its creation until StopLocationService it sends each fix as
    /// MessagingCenter "LocationChanged" (sender IGeoLocation), the first one right away.
    /// InitLocationService and UpdateLocation ask for a fix: "LocationServiceNotEnabled" when
    /// location is off, "LocationError" when no fix can be read.
    /// </summary>
    public class GeoLocation : IGeoLocation
    {
        private bool _started = true;

        public GeoLocation()
        {
            Phone.PositionChanged += (sender, e) =>
            {
                if (_started && IsEnabled())
                    Device.BeginInvokeOnMainThread(SendLocation);
            };
            if (IsEnabled())
                Device.BeginInvokeOnMainThread(SendLocation);
        }

        public bool IsEnabled() => Phone.LocationEnabled;

        /// <summary>
        /// The last fix; 0,0 when location is off.
        /// </summary>
        public Position GetCurrentPosition() =>
            IsEnabled() ? new Position(Phone.Latitude, Phone.Longitude) : new Position();

        public void InitLocationService()
        {
            _started = true;
            UpdateLocation();
        }

        public void UpdateLocation() => Device.BeginInvokeOnMainThread(SendLocation);

        public void StopLocationService() => _started = false;

        private void SendLocation()
        {
            if (!IsEnabled())
            {
                MessagingCenter.Send<IGeoLocation, Position>(this, "LocationServiceNotEnabled", new Position());
                return;
            }

            Position position;
            try
            {
                position = GetCurrentPosition();
            }
            catch (Exception)
            {
                MessagingCenter.Send<IGeoLocation, Position>(this, "LocationError", new Position());
                return;
            }
            MessagingCenter.Send<IGeoLocation, Position>(this, "LocationChanged", position);
        }
    }
}
