/*
 * Maps a customer's demographic JSON record to a typed object and back, and derives the customer's
 * age from its birth date. FromJson and the ToJson extension both use the shared
 * Converter.Settings, so reading and writing follow the same date and metadata rules.
 * Certification details arrive as one nested object rather than a list.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SyteTra.Core.Models
{
    public class CustomerDemographics
    {
        [JsonProperty("FirstName")]
        public string FirstName { get; set; }

        [JsonProperty("MiddleName")]
        public string MiddleName { get; set; }

        [JsonProperty("LastName")]
        public string LastName { get; set; }

        [JsonProperty("BirthDate")]
        public DateTimeOffset BirthDate { get; set; }

        [JsonProperty("Gender")]
        public string Gender { get; set; }

        [JsonProperty("Race")]
        public string Race { get; set; }

        [JsonProperty("EyeColor")]
        public string EyeColor { get; set; }

        [JsonProperty("HairColor")]
        public string HairColor { get; set; }

        [JsonProperty("HeightFeet")]
        public long HeightFeet { get; set; }

        [JsonProperty("HeightInch")]
        public long HeightInch { get; set; }

        /// <summary>
        /// Unlike its neighbours this key is lowercase, so serialized output writes "weight".
        /// </summary>
        [JsonProperty("weight")]
        public long Weight { get; set; }

        [JsonProperty("Certifications")]
        public Certifications Certifications { get; set; }

        /// <summary>
        /// Returns the customer's age.
        /// </summary>
        /// <returns>Int representing the customer's age.</returns>
        public int GetAge()
        {
            var today = DateTime.Today;
            var age = today.Year - BirthDate.Year;
            // Subtracts the birth year from this year, then takes one off if the birthday has not
            // come yet this year: born in June and checked in March, 24 calendar years later,
            // gives 24 and then 23.
            if (BirthDate.Date > today.AddYears(-age))
                age--;

            return age;
        }

        public static CustomerDemographics FromJson(string json) => JsonConvert.DeserializeObject<CustomerDemographics>(json, Converter.Settings);
    }

    public class Certifications
    {
        [JsonProperty("CertificationTypeID")]
        public long CertificationTypeId { get; set; }

        [JsonProperty("CertificateIdentifier")]
        public object CertificateIdentifier { get; set; }

        [JsonProperty("StateCertificationIssued")]
        public object StateCertificationIssued { get; set; }

        [JsonProperty("DateCertificationIssued")]
        public DateTimeOffset DateCertificationIssued { get; set; }

        [JsonProperty("DateCertificationExpires")]
        public DateTimeOffset DateCertificationExpires { get; set; }
    }

    public static class Serialize
    {
        public static string ToJson(this CustomerDemographics self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// Turning off DateParseHandling stops the reader from converting date text on its own, so
        /// the IsoDateTimeConverter parses it into DateTimeOffset and treats values without an
        /// offset as UTC. Metadata such as "$type" is read as ordinary data.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters =
            {
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            }
        };
    }
}
