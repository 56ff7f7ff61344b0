namespace SyteTra.Core.Models
{
    /// <summary>
    /// Both members are bare string names; nothing here ties them to an existing question or field.
    /// </summary>
    public class Filter
    {
        /// <summary>
        /// Gets or sets the question to apply this filter to.
        /// </summary>
        public string OtherQuestion { get; set; }

        /// <summary>
        /// Gets or sets the name of the field to filter on.
        /// </summary>
        public string FilterField { get; set; }
    }
}
