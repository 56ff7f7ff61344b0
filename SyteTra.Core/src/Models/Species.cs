using System.Collections.Generic;

namespace SyteTra.Core.Models
{
    /// <summary>
    /// UseCountyCode, HarvestCountyRequired, Enabled and HarvestLandTypeRequired default to true,
    /// so a species that sets none of them shows and requires both questions. TimeQuestion and
    /// InfoOnly default to false. The four lists stay null unless assigned. FormId is nullable, so
    /// "no form" can be told apart from an id of 0. HarvestDateMaxRange is a plain int and starts
    /// at 0.
    /// </summary>
    public class Species
    {
        /// <summary>
        /// Gets or sets the species id.
        /// </summary>
        /// <value>The identifier.</value>
        public int Id { set; get; }

        /// <summary>
        /// Gets or sets the species form id.
        /// </summary>
        /// <value>The species form id.</value>
        public int? FormId { set; get; }

        /// <summary>
        /// Gets or sets whether the question should be included in the species form.
        /// </summary>
        public bool TimeQuestion { get; set; }

        /// <summary>
        /// Gets or sets whether or not harvest county question is displayed.
        /// </summary>
        public bool UseCountyCode { get; set; } = true;

        /// <summary>
        /// Gets or sets whether harvest cunty question is required.
        /// </summary>
        public bool HarvestCountyRequired { get; set; } = true;

        /// <summary>
        /// Gets or sets the specie enabled flag
        /// </summary>
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Gets or sets the list of allowed county codes for the species.
        /// </summary>
        /// <value>The allowed counties.</value>
        public List<int> AllowedCounties { set; get; }

        /// <summary>
        /// Gets or sets the county title override.
        /// </summary>
        /// <value>The county title override.</value>
        public string CountyTitleOverride { get; set; }

        /// <summary>
        /// Gets or sets the species name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { set; get; }
        /// <summary>
        /// Gets or sets the background image location.
        /// </summary>
        /// <value>The background image.</value>
        public string BackgroundImage { set; get; }

        /// <summary>
        /// Gets or sets whether or not harvest land type question is required.
        /// </summary>
        public bool HarvestLandTypeRequired { get; set; } = true;

        /// <summary>
        /// Gets or sets the allowed land types.
        /// </summary>
        /// <value>The allowed land types.</value>
        public List<int> AllowedLandTypes { set; get; }

        /// <summary>
        /// Gets or sets the list of species questions.
        /// </summary>
        /// <value>The questions.</value>
        public List<Question> Questions { set; get; }

        /// <summary>
        /// Gets or sets the list of species questions that are based on the selected county.
        /// </summary>
        /// <value>The questions.</value>
        public List<Question> CountyDependentQuestions { set; get; }

        /// <summary>
        /// Gets or sets the range used to restrict the harvest date picker.
        /// Default is 0.
        /// </summary>
        public int HarvestDateMaxRange { set; get; }

        /// <summary>
        /// Gets or sets whether species is 'info only'
        /// </summary>
        public bool InfoOnly { set; get; }
    }
}
