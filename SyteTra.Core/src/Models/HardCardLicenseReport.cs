/*
 * Reads a JSON array of license report rows in which the order, license and license-type IDs
 * arrive as strings. ParseStringConverter turns those strings into long on read and writes them
 * back as strings, while FromJson applies the shared Converter.Settings for date handling.
 */
using System;
using Newtonsoft.Json;

namespace SyteTra.Core.Models
{
    public class HardCardLicenseReport
    {
        [JsonProperty("orderId")]
        [JsonConverter(typeof(ParseStringConverter))]
        public long OrderId { get; set; }

        [JsonProperty("LicenseID")]
        [JsonConverter(typeof(ParseStringConverter))]
        public long LicenseId { get; set; }

        [JsonProperty("LicenseOrder")]
        public string LicenseOrder { get; set; }

        [JsonProperty("licenseTypeId")]
        [JsonConverter(typeof(ParseStringConverter))]
        public long LicenseTypeId { get; set; }

        [JsonProperty("LicenseType")]
        public string LicenseType { get; set; }

        [JsonProperty("startDate")]
        public DateTimeOffset StartDate { get; set; }

        [JsonProperty("expireDate")]
        public DateTimeOffset ExpireDate { get; set; }

        /// <summary>
        /// Expects a top-level array; a single object is not accepted.
        /// </summary>
        public static HardCardLicenseReport[] FromJson(string json) => JsonConvert.DeserializeObject<HardCardLicenseReport[]>(json, Converter.Settings);
    }

    internal class ParseStringConverter : JsonConverter
    {
        public override bool CanConvert(Type t) => t == typeof(long) || t == typeof(long?);

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            var value = serializer.Deserialize<string>(reader);
            long l;
            // Int64.TryParse uses current-culture integer rules, so " -7 " gives -7, while "7.0",
            // "abc" or an empty string fall through to the exception.
            if (Int64.TryParse(value, out l))
            {
                return l;
            }
            throw new Exception("Cannot unmarshal type long");
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            if (untypedValue == null)
            {
                serializer.Serialize(writer, null);
                return;
            }
            var value = (long)untypedValue;
            // Writes the number back as text, so 42 becomes "42", matching the string form
            // ReadJson expects.
            serializer.Serialize(writer, value.ToString());
            return;
        }

        public static readonly ParseStringConverter Singleton = new ParseStringConverter();
    }
}
