namespace SyteTra.Core.Models
{
    /// <summary>
    /// OtherQuestion and OtherValue are both strings, so the comparison chosen by Type works on
    /// text as stored.
    /// </summary>
    public class Condition
    {
        /// <summary>
        /// Gets or sets the other question to evaluat.
        /// </summary>
        public string OtherQuestion { get; set; }

        /// <summary>
        /// Gets or sets the value of the other question to compat to.
        /// </summary>
        public string OtherValue { get; set; }

        /// <summary>
        /// Gets or sets the condition type to use when checking the other value.
        /// </summary>
        public ConditionType Type { get; set; }
    }
}
