using Newtonsoft.Json;

namespace SyteTra.Core.Models
{
    /// <summary>
    /// Only IsDisplayed has an explicit JSON name. The other members map under their property
    /// names, e.g. StateCode.
    /// </summary>
    public class State
    {
        /// <summary>
        /// Gets or sets the code of the state.
        /// </summary>
        public int StateCode { set; get; }

        /// <summary>
        /// Gets or sets the name of the state.
        /// </summary>
        public string StateName { set; get; }

        /// <summary>
        /// Gets or sets the abbreviated Name.
        /// </summary>
        public string Abbreviation { set; get; }

        /// <summary>
        /// Gets or sets a flag to indicate if the state is in the list of possible residence states.
        /// </summary>
        [JsonProperty("isDisplayed")]
        public bool IsDisplayed { set; get; }
    }
}
