/*
 * Parses a JSON array of waterfowl blind records into a list, keeping every field as a string,
 * dates and coordinates included, for callers to parse.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SyteTra.Core.Models
{
    public class WaterfowlBlinds
    {
        [JsonProperty("License")]
        public string License { get; set; }
        [JsonProperty("StartDate")]
        public string StartDate { get; set; }
        [JsonProperty("EndDate")]
        public string EndDate { get; set; }
        [JsonProperty("Latitude")]
        public string Latitude { get; set; }
        [JsonProperty("Longitude")]
        public string Longitude { get; set; }
        [JsonProperty("County")]
        public string County { get; set; }
        [JsonProperty("BodyOfWater")]
        public string BodyOfWater { get; set; }
        [JsonProperty("LocationDescription")]
        public string LocationDescription { get; set; }

        /// <summary>
        /// The shared settings disable date parsing, so date-like values reach StartDate and
        /// EndDate exactly as sent instead of being reformatted.
        /// </summary>
        public static List<WaterfowlBlinds> FromJson(string json) => JsonConvert.DeserializeObject<List<WaterfowlBlinds>>(json, Converter.Settings);
    }
}
