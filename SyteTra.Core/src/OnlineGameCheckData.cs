/*
 * Defines the data shapes that Newtonsoft.Json fills. OnlineGameCheck wraps a list of
 * OnlineGameCheckData records. Each record carries numeric IDs, display strings, two flags and a
 * nested Answers object. Answers lists question label, alias and response triples.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Answers and FormQuestionsAndResponse sit in the global namespace, outside SyteTra.Core.
/// </summary>
public class Answers
{
    /// <summary>
    /// JsonProperty fixes the JSON key to this exact text even if a naming resolver would change
    /// it. Renaming the C# property therefore leaves the wire name unchanged.
    /// </summary>
    [JsonProperty("FormQuestionsAndResponses")]
    public List<FormQuestionsAndResponse> FormQuestionsAndResponses { get; set; }
}

public class FormQuestionsAndResponse
{
    [JsonProperty("QuestionLabel")]
    public string QuestionLabel { get; set; }

    [JsonProperty("Alias")]
    public string Alias { get; set; }

    [JsonProperty("Response")]
    public string Response { get; set; }
}

namespace SyteTra.Core
{
    public class OnlineGameCheck
    {
        /// <summary>
        /// No JsonProperty here, so the key for this list follows the serializer's default name
        /// mapping.
        /// </summary>
        public List<OnlineGameCheckData> HarvestRecords { get; set; }
    }

    public class OnlineGameCheckData
    {
        public int HarvestRecordID { get; set; }
        public int CustomerID { get; set; }
        public string ConfirmationNumber { get; set; }
        /// <summary>
        /// HarvestDate is parsed into a DateTime when deserialized. A value that cannot be read as
        /// a date makes deserialization fail.
        /// </summary>
        public DateTime HarvestDate { get; set; }
        /// <summary>
        /// DateSubmitted stays a raw string, so its format is never checked during deserialization.
        /// </summary>
        public string DateSubmitted { get; set; }
        public int CountyID { get; set; }
        public int LandTypeID { get; set; }
        public int WMAID { get; set; }
        public int SpeciesID { get; set; }
        public int TurkeyDescID { get; set; }
        public int DeerDescID { get; set; }
        public int BobcatDescID { get; set; }
        public int ElkDescID { get; set; }
        public int WeaponID { get; set; }
        public int MethodTypeID { get; set; }
        public int HarvestTagTypeID { get; set; }
        public int TimeOfHarvestID { get; set; }
        public bool HuntedWithDogs { get; set; }
        public bool SendCITESTag { get; set; }
        public int HarvestTagID { get; set; }
        public string SpeciesType { get; set; }
        public string LocationName { get; set; }
        public string DisplayDescriptor { get; set; }
        public string AntlerPoints { get; set; }
        public string LandType { get; set; }
        public string Weapon { get; set; }
        public string DeerProgram { get; set; }
        public string DeerPermitTag { get; set; }
        public string DMU { get; set; }
        public string IsDeerProgram { get; set; }
        public string HarvestTime { get; set; }

        /// <summary>
        /// Answers is left null when the JSON has no "Answers" key.
        /// </summary>
        [JsonProperty("Answers")]
        public Answers Answers { get; set; }
    }
}
