namespace SyteTra.Core.Models
{
    /// <summary>
    /// Both bounds are strings; nothing here parses or validates them, so their format rests on the
    /// reader.
    /// </summary>
    public class Dates
    {
        /// <summary>
        ///     Gets or sets the starting date.
        /// </summary>
        /// <value>The starting date.</value>
        public string StartDate { get; set; }
        /// <summary>
        ///     Gets or sets the end date.
        /// </summary>
        /// <value>The end date.</value>
        public string EndDate { get; set; }
    }
}
