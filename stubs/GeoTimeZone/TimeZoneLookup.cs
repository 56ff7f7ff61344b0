// Stand-in for GeoTimeZone (time zone id from coordinates; the real one ships world boundary data):
// inside the contiguous United States the zone follows longitude bands (Eastern, Central, Mountain,
// Pacific); elsewhere it is the whole-hour Etc/GMT zone nearest the longitude. Ids are IANA (Tzdb) ids.
using System;

namespace GeoTimeZone
{
    public class TimeZoneResult
    {
        public TimeZoneResult(string result) => Result = result;

        public string Result { get; }
    }

    public static class TimeZoneLookup
    {
        public static TimeZoneResult GetTimeZone(double latitude, double longitude)
        {
            if (latitude >= 24.5 && latitude <= 49.5 && longitude >= -125.0 && longitude <= -66.9)
            {
                if (longitude >= -87.5) return new TimeZoneResult("America/New_York");
                if (longitude >= -101.5) return new TimeZoneResult("America/Chicago");
                if (longitude >= -114.5) return new TimeZoneResult("America/Denver");
                return new TimeZoneResult("America/Los_Angeles");
            }

            // Etc/GMT ids carry the opposite sign: Etc/GMT+5 is five hours behind UTC.
            var hours = (int)Math.Round(longitude / 15.0);
            if (hours == 0) return new TimeZoneResult("Etc/GMT");
            return new TimeZoneResult(hours > 0 ? "Etc/GMT-" + hours : "Etc/GMT+" + -hours);
        }
    }
}
