namespace SyteTra.Core.Models
{
    /// <summary>
    /// Type here is display text, not an enum like Question.Type. Public defaults to false.
    /// </summary>
    public class LandType
    {
        /// <summary>
        /// Gets or sets the LandType identifier to be included in the harvest report.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Gets or sets the display text for the land type.
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// Gets or sets whether or not the land type is public.
        /// </summary>
        public bool Public { get; set; }
    }
}
