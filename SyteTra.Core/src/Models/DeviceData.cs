/*
 * Describes the client device for JSON exchange, with camelCase JSON names fixed by JsonProperty
 * attributes, and renders the same fields as readable multi-line text.
 */
using SyteTra.Core.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SyteTra.Core.Models
{
    public class DeviceData
    {
        [JsonProperty("deviceFingerprint")]
        public string DeviceFingerprint { get; set; }

        /// <summary>
        /// StringEnumConverter writes DeviceType as its enum member name instead of its number and
        /// reads it back from that name.
        /// </summary>
        [JsonProperty("deviceType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public DeviceType DeviceType { get; set; }

        [JsonProperty("deviceToken")]
        public string DeviceToken { get; set; }

        [JsonProperty("deviceDescription")]
        public string DeviceDescription { get; set; }

        [JsonProperty("osVersion")]
        public string OsVersion { get; set; }

        [JsonProperty("applicationVersion")]
        public string ApplicationVersion { get; set; }

        /// <summary>
        /// Each field gets a newline and a padded label so the values line up; a null string field
        /// shows as empty text.
        /// </summary>
        public string ToFullString()
        {
            return "\nDEVICE INFO:" +
                "\nDeviceDescription:  " + DeviceDescription +
                "\nDeviceFingerprint:  " + DeviceFingerprint +
                "\nDeviceToken:        " + DeviceToken +
                "\nDeviceType:         " + DeviceType.ToString() +
                "\nOsVersion:          " + OsVersion +
                "\nApplicationVersion: " + ApplicationVersion;
        }
    }
}
