using System.Collections.Generic;
using Newtonsoft.Json;

namespace SyteTra.Core.ZipcodeInfo
{
    /// <summary>
    /// One result of the ZIP code lookup. The reply is a JSON array of these:
    /// [{"zipcodes":[{"zipcode":"23219","latitude":37.54,"longitude":-77.43}]}].
    /// </summary>
    public class ZipCodeInfo
    {
        [JsonProperty("zipcodes")]
        public List<Zipcode> Zipcodes { get; set; }

        /// <summary>
        /// Reads the whole reply, one entry per looked-up ZIP code.
        /// </summary>
        public static List<ZipCodeInfo> FromJson(string json) => JsonConvert.DeserializeObject<List<ZipCodeInfo>>(json, SyteTra.Core.Models.Converter.Settings);
    }

    /// <summary>
    /// The ZIP code is read as a number, whether the reply writes it as text or as a number, so
    /// leading zeros are dropped ("02134" gives 2134).
    /// </summary>
    public class Zipcode
    {
        [JsonProperty("zipcode")]
        public long ZipcodeZipcode { get; set; }

        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        [JsonProperty("longitude")]
        public double Longitude { get; set; }
    }
}
