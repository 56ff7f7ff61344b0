using System;

namespace SyteTra.Core.Utilities
{
    /// <summary>
    /// Distance helpers for the map pages.
    /// </summary>
    public static class MapHelper
    {
        // Mean radius of the earth in each unit.
        private const double EarthRadiusMiles = 3958.8;
        private const double EarthRadiusKilometers = 6371.0;
        private const double EarthRadiusNauticalMiles = 3440.1;

        /// <summary>
        /// Great-circle distance between two points given in degrees (haversine formula). unit
        /// 'K' gives kilometres, 'N' nautical miles, 'M' (or anything else) statute miles.
        /// </summary>
        public static double CalculateDistance(double lat1, double lon1, double lat2, double lon2, char unit)
        {
            var dLat = ToRadians(lat2 - lat1);
            var dLon = ToRadians(lon2 - lon1);

            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                  + Math.Cos(ToRadians(lat1)) * Math.Cos(ToRadians(lat2)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);

            // Rounding can push a a hair above 1 for opposite points; Min keeps Sqrt/Asin defined.
            var angle = 2 * Math.Asin(Math.Min(1.0, Math.Sqrt(a)));

            switch (char.ToUpperInvariant(unit))
            {
                case 'K':
                    return angle * EarthRadiusKilometers;
                case 'N':
                    return angle * EarthRadiusNauticalMiles;
                default:
                    return angle * EarthRadiusMiles;
            }
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
    }
}
