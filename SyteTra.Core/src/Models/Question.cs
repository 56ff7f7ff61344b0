using System;
using System.Collections.Generic;

namespace SyteTra.Core.Models
{
    /// <summary>
    /// One form question, including its answer. Answer is stored on the instance, so a shared
    /// Question carries its answer to every user of that instance. IsInteger defaults to true and
    /// AllowDecimal to false. ExpectedDigits starts at -1, a count no real input can have, so it
    /// differs from an explicit 0. MinNumValue and MaxNumValue both start at 0, and MinDateValue
    /// and MaxDateValue start at DateTime.MinValue, until set. All list members are null unless
    /// assigned.
    /// </summary>
    public class Question
    {
        /// <summary>
        /// Gets or sets the questions display text.
        /// </summary>
        /// <value>The text.</value>
        public string Text { set; get; }

        /// <summary>
        /// Gets or sets an alternate, shorter version of the text. Used for tag listing output.
        /// </summary>
        /// <value>The text.</value>
        public string ShortText { set; get; }
        /// <summary>
        /// Gets or sets the background image file path to use in the table.
        /// </summary>
        /// <value>The background image.</value>
        public string BackgroundImage { get; set; }

        /// <summary>
        /// Gets or sets the question UI display type.
        /// </summary>
        /// <value>The type.</value>
        public QuestionType Type { get; set; }

        /// <summary>
        /// The keyboard to use on the textbox input.
        /// </summary>
        /// <value>The keyboard.</value>
        public string Keyboard { set; get; }

        /// <summary>
        /// Gets or sets whether the question should use a basic boolean control.
        /// </summary>
        public bool IsBoolean { get; set; }

        /// <summary>
        /// Gets or sets whether to allow decimal values.
        /// </summary>
        public bool AllowDecimal { get; set; }

        /// <summary>
        /// Gets or sets whether to restrict to non decimal values.
        /// </summary>
        public bool IsInteger { get; set; } = true;

        /// <summary>
        /// How many digits are expected in an integer input field
        /// Only used for validation purposes.
        /// </summary>
        public int ExpectedDigits { get; set; } = -1;

        /// <summary>
        /// Number of decimal positions to display
        /// </summary>
        public int DecimalPrecision { get; set; }

        /// <summary>
        /// Gets or sets whether the question can be empty.
        /// </summary>
        public bool CanBeEmpty { get; set; }

        /// <summary>
        /// Gets or sets the minimum value allowed for the question.
        /// </summary>
        public int MinNumValue { get; set; }

        /// <summary>
        /// Gets or sets the maximum value allowed for the question.
        /// </summary>
        public int MaxNumValue { get; set; }

        /// <summary>
        /// Gets or sets the minimum date value allowed for the question.
        /// </summary>
        public DateTime MinDateValue { get; set; }

        /// <summary>
        /// Gets or sets the maximum date value allowed for the question.
        /// </summary>
        public DateTime MaxDateValue { get; set; }

        /// <summary>
        /// Gets or sets whether to use the date range dropdown control or calendar control
        /// </summary>
        public bool UseDateDropdown { get; set; }

        /// <summary>
        /// Gets or sets the id of the number bucket to use.
        /// Number buckets provide the list of options for the 'number dropdown' question UI.
        /// </summary>
        /// <value>The number bucket identifier.</value>
        public string NumberBucketID { get; set; }

        /// <summary>
        /// Gets or sets the regex pattern to use when validating the question input.
        /// </summary>
        public string RegExCompare { get; set; }

        /// <summary>
        /// Gets or sets the error message to display when regex validation fails.
        /// </summary>
        public string RegExErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the dropdown options for the dropdown question UI.
        /// </summary>
        public List<DropdownOption> Options { get; set; }

        /// <summary>
        /// Gets or sets the list of counties that should include this question.
        /// When this property is set, the question is only included when one of the counties is selected.
        /// </summary>
        public List<int> ExtraQuestionCounties { get; set; }

        /// <summary>
        /// Gets or sets the list of land types that should include this question.
        /// When this property is set, the question is only included when one of the land types is selected.
        /// </summary>
        public List<int> ExtraQuestionLandTypes { get; set; }
        /// <summary>
        /// An int list kept beside ExtraQuestionCounties and ExtraQuestionLandTypes; it is null
        /// unless assigned.
        /// </summary>
        public List<int> ExtraQuestionWMAs { get; set; }

        /// <summary>
        /// date ranges allowed for selected species
        /// </summary>
        public List<Dates> DateRange { get; set; }

        /// <summary>
        /// Gets or sets a list of conditions that should be displayed for this question.
        /// </summary>
        public List<Condition> Conditions { get; set; }

        /// <summary>
        /// Gets or sets a list of filters that should be applied to the question options.
        /// </summary>
        public List<Filter> Filters { get; set; }

        /// <summary>
        /// Gets or sets filter id
        /// </summary>
        public int CurrentFilterId { get; set; }

        /// <summary>
        /// Gets or sets the supplemental description that is displayed below the question.
        /// This description is displayed when the question is shown.
        /// </summary>
        public string PreDescription { get; set; }

        /// <summary>
        /// Gets or sets the supplemental description that is displayed below the question.
        /// This description is displayed after the user has made their choice / entered data into the question.
        /// </summary>
        public string PostDescription { get; set; }

        /// <summary>
        /// Gets or sets the custom error message to display if the question has issues.
        /// </summary>
        public string CustomErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the name of the question that will be dispositioned to the central harvest web service.
        /// </summary>
        /// <value>The name of the dto.</value>
        public string DtoName { get; set; }

        /// <summary>
        /// Gets or sets whether or not to send this question to the server.
        /// </summary>
        public bool DtoSend { get; set; }

        /// <summary>
        /// Gets or sets the answer for this question.
        /// </summary>
        public object Answer { get; set; }

        /// <summary>
        /// Gets or set the text for a submitted button
        /// </summary>
        public string ButtonText
        {
            set; get;
        }

        /// <summary>
        /// Gets or sets a url link for a button question
        /// </summary>
        public string ButtonLink
        {
            set; get;
        }

        /// <summary>
        /// date picker use only
        /// </summary>
        public string Default
        {
            // Held as a string rather than a DateTime, so its format is up to the code that reads
            // it.
            set; get;
        }

        /// <summary>
        /// Flag to show the required asterisk next to the question
        /// </summary>
        public bool ShowRequired
        {
            // A per-question flag, separate from the config-wide
            // GameCheckConfig.ShowRequiredAsterisk.
            set; get;
        }

    }
}
