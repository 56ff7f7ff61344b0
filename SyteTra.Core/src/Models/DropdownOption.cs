namespace SyteTra.Core.Models
{
    /// <summary>
    /// Id is a string, unlike the int ids on County and LandType, so option ids match as text.
    /// </summary>
    public class DropdownOption
    {
        /// <summary>
        ///     Gets or sets the id.
        /// </summary>
        /// <value>The identifier.</value>
        public string Id { get; set; }
        /// <summary>
        ///     Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text { get; set; }
    }
}
