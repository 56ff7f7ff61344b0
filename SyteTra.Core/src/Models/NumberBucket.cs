namespace SyteTra.Core.Models
{
    /// <summary>
    /// Id is a string, the same type as Question.NumberBucketID. CompareValue is an int, so Type
    /// only ever compares whole numbers.
    /// </summary>
    public class NumberBucket
    {
        /// <summary>
        /// Gets or sets the bucket identifier
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Gets or sets the display text
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Gets or sets the error message to display if the value equals the bucket value.
        /// </summary>
        public string Error { get; set; }
        /// <summary>
        /// Gets or sets the comparison type to use when comparing against the number value.
        /// </summary>
        public ConditionType Type { get; set; }
        /// <summary>
        /// Gets or sets the value to compare against.
        /// </summary>
        public int CompareValue { get; set; }
    }
}
