// Stand-in for Xamarin.Forms.Maps Position, Distance and MapSpan (map value types): plain values, compared by value.
using System;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        // Newtonsoft matches these parameter names to "Latitude"/"Longitude" when it reads a Position.
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public static bool operator ==(Position left, Position right) => left.Equals(right);
        public static bool operator !=(Position left, Position right) => !left.Equals(right);
        public override bool Equals(object obj) =>
            obj is Position other && Latitude == other.Latitude && Longitude == other.Longitude;
        public override int GetHashCode() => (Latitude.GetHashCode() * 397) ^ Longitude.GetHashCode();
    }

    public struct Distance
    {
        const double MetersPerMile = 1609.344;

        Distance(double meters) { Meters = meters; }

        internal double Meters { get; }
        public double Miles => Meters / MetersPerMile;

        public static Distance FromMiles(double miles) => new Distance(miles * MetersPerMile);
        internal static Distance FromMeters(double meters) => new Distance(meters);

        public static bool operator ==(Distance left, Distance right) => left.Equals(right);
        public static bool operator !=(Distance left, Distance right) => !left.Equals(right);
        public override bool Equals(object obj) => obj is Distance other && Meters == other.Meters;
        public override int GetHashCode() => Meters.GetHashCode();
    }

    /// <summary>A region: a centre and how many degrees of latitude and longitude it shows.</summary>
    public sealed class MapSpan
    {
        // Length of one degree of latitude on a sphere of radius 6371 km.
        const double MetersPerDegree = 6371000 * Math.PI / 180;

        readonly double latitudeDegrees;
        readonly double longitudeDegrees;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            this.latitudeDegrees = latitudeDegrees;
            this.longitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }

        /// <summary>Half the shorter side of the region.</summary>
        public Distance Radius
        {
            get
            {
                var latitudeMeters = latitudeDegrees * MetersPerDegree;
                var longitudeMeters = longitudeDegrees * MetersPerDegree * Math.Cos(Center.Latitude * Math.PI / 180);
                return Distance.FromMeters(Math.Min(latitudeMeters, longitudeMeters) / 2);
            }
        }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            var latitudeDegrees = 2 * radius.Meters / MetersPerDegree;
            var longitudeDegrees = latitudeDegrees / Math.Cos(center.Latitude * Math.PI / 180);
            return new MapSpan(center, latitudeDegrees, longitudeDegrees);
        }
    }
}
