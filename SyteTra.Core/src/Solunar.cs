/*
 * Maps a solunar JSON document, parsed by SolunarObject.FromJson, into typed objects. Input echoes
 * the request parameters: year, month and day, Tz, coordinates and Multidays. Output is a
 * dictionary with one Output per string key. Each Output keeps the sun and moon event times and
 * the minor and major periods as raw strings, leaving parsing to the caller. The moon phase is
 * held both as a name and as a numeric percentage. FromJson uses the shared
 * Models.Converter.Settings, so any converters or date handling configured there apply here too.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;


namespace SyteTra.Core
{
    public class SolunarObject
    {
        [JsonProperty("input")]
        public Input Input { get; set; }

        [JsonProperty("output")]
        public Dictionary<string, Output> Output { get; set; }
        /// <summary>
        /// Throws a Newtonsoft exception on malformed JSON rather than returning a partial object.
        /// </summary>
        public static SolunarObject FromJson(string json) => JsonConvert.DeserializeObject<SolunarObject>(json, SyteTra.Core.Models.Converter.Settings);
    }

    public class Input
    {
        [JsonProperty("year")]
        public long Year { get; set; }

        [JsonProperty("month")]
        public long Month { get; set; }

        [JsonProperty("day")]
        public long Day { get; set; }

        [JsonProperty("tz")]
        public long Tz { get; set; }

        [JsonProperty("lng")]
        public double Lng { get; set; }

        [JsonProperty("lat")]
        public double Lat { get; set; }

        [JsonProperty("multidays")]
        public long Multidays { get; set; }
    }

    public class Output
    {
        [JsonProperty("sunrise")]
        public string Sunrise { get; set; }

        [JsonProperty("sunset")]
        public string Sunset { get; set; }

        [JsonProperty("moonrise")]
        public string Moonrise { get; set; }

        [JsonProperty("moonoverhead")]
        public string Moonoverhead { get; set; }

        [JsonProperty("moonset")]
        public string Moonset { get; set; }

        [JsonProperty("moonunderfoot")]
        public string Moonunderfoot { get; set; }

        [JsonProperty("minor1period")]
        public string Minor1Period { get; set; }

        [JsonProperty("minor2period")]
        public string Minor2Period { get; set; }

        [JsonProperty("major1period")]
        public string Major1Period { get; set; }

        [JsonProperty("major2period")]
        public string Major2Period { get; set; }

        /// <summary>
        /// This is the only numeric field in Output, so the JSON value must be a number or a string
        /// Newtonsoft can convert.
        /// </summary>
        [JsonProperty("moonPhasePercentage")]
        public double MoonPhasePercentage { get; set; }

        [JsonProperty("moonPhase")]
        public string MoonPhase { get; set; }

        [JsonProperty("date")]
        public string Date { get; set; }
    }
}
