/*
 * Models a response envelope with a success flag, error strings and a list of Data entries, each
 * carrying its own Species list. With no JsonProperty attributes, the lowercase snake-case
 * property names serve as the JSON keys.
 */
using System.Collections.Generic;

namespace SyteTra.Core.Models.Powderhook
{
    public class PowderhookResponse
    {
        public bool success { get; set; }
        public List<string> errors { get; set; }
        public List<Data> data { get; set; }
    }

    public class Data
    {
        public string photo_url { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string equipment_string { get; set; }
        public string dates_available_string { get; set; }
        /// <summary>
        /// Nullable so a missing radius or coordinate stays null instead of becoming 0; id and
        /// camp_id are not nullable and default to 0.
        /// </summary>
        public float? helping_radius { get; set; }
        public float? latitude { get; set; }
        public float? longitude { get; set; }
        public string bio { get; set; }
        public int id { get; set; }
        public int camp_id { get; set; }
        public string camp_link { get; set; }
        public List<Species> species { get; set; }
    }

    public class Species
    {
        public int id { get; set; }
        public int? years { get; set; } //this is actually nullable
        public string name { get; set; }
    }
}
