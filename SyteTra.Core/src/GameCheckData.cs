/*
 * Describes one harvest check-in: the customer, the harvest date and place (County, LandType, WMA,
 * DMU, Latitude, Longitude), the species and tag, and the questions asked with the answers
 * collected. FormId and DateSubmitted are nullable, so a record can exist before it has a form or
 * a submission time. GameCheckAnswer pairs a question text with an answer typed as object, so any
 * value can be stored and readers must cast it back.
 */
using System;
using System.Collections.Generic;
using SyteTra.Core.Models;

namespace SyteTra.Core
{
    public class GameCheckData
    {
        public int CustomerId { get; set; }
        public DateTime HarvestDate { get; set; }
        public County County { get; set; }
        public LandType LandType { get; set; }
        public WMA WMA { get; set; }
        public DMU DMU { get; set; }
        public int SpeciesId { get; set; }
        public string SpeciesName { get; set; }
        public List<Question> Questions { get; set; }
        public int HarvestTagId { get; set; }
        public int HarvestTagTypeId { get; set; }
        public int ConfigurationId { get; set; }
        public int TagNumber { get; set; }
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
        public int? FormId { get; set; }
        public DateTime? DateSubmitted { get; set; }
        public string AntlerPoints { get; set; }
        public string Weapon { get; set; }
        public string DeerProgram { get; set; }
        public string DeerPermitTag { get; set; }
        public string IsDeerProgram { get; set; }
        public string DisplayDescriptor { get; set; }
        public string Time { get; set; }
        public string IPAddress { get; set; }

        public Answers Answers { get; set; }
    }

    public class GameCheckAnswer
    {
        public string Question { get; set; }
        public object Answer { get; set; }
    }
}
