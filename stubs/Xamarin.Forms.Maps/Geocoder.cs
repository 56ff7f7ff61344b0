// Stand-in for Xamarin.Forms.Maps Geocoder (the platform geocoding service): asks the local replacement server,
// GET {ServerUrl}/GEOCODE/search?q=.. -> [{"Latitude":..,"Longitude":..}] and
// GET {ServerUrl}/GEOCODE/reverse?lat=..&lng=.. -> [{"Locality":"..","AdminArea":".."}].
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Forms.Maps
{
    /// <summary>
    /// Both lookups are HTTP GETs on one shared HttpClient, so a server that is down or answers
    /// with an error status makes GetStringAsync throw.
    /// </summary>
    public class Geocoder
    {
        static readonly HttpClient Client = new HttpClient();

        public async Task<IEnumerable<Position>> GetPositionsForAddressAsync(string address)
        {
            var url = PhoneState.Phone.ServerUrl + "/GEOCODE/search?q=" + Uri.EscapeDataString(address);
            var json = await Client.GetStringAsync(url).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<List<Position>>(json);
        }

        /// <summary>Each address is "Locality, AdminArea".</summary>
        public async Task<IEnumerable<string>> GetAddressesForPositionAsync(Position position)
        {
            var url = string.Format(CultureInfo.InvariantCulture, "{0}/GEOCODE/reverse?lat={1}&lng={2}",
                PhoneState.Phone.ServerUrl, position.Latitude, position.Longitude);
            var json = await Client.GetStringAsync(url).ConfigureAwait(false);
            return JArray.Parse(json).Select(a => (string)a["Locality"] + ", " + (string)a["AdminArea"]).ToList();
        }
    }
}
