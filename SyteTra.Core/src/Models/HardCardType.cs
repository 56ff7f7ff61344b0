/*
 * Describes a card type, mapping the JSON names ImgFrontSideUrl and ImgPrintSideUrl onto shorter
 * properties and deriving a file name from each URL.
 */
using Newtonsoft.Json;
using System.Linq;

namespace SyteTra.Core.Models
{
    public class HardCardType
    {
        public int HardCardTypeID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        [JsonProperty(PropertyName = "ImgFrontSideUrl")]
        public string FrontSideUrl { get; set; }

        [JsonProperty(PropertyName = "ImgPrintSideUrl")]
        public string PrintSideUrl { get; set; }
        public bool IsDefault { get; set; }

        /// <summary>
        /// Takes the text after the last '/', so "a/b/front.png" gives "front.png", and a URL
        /// without a slash is returned whole. A null URL throws. JsonIgnore keeps this out of JSON.
        /// </summary>
        [JsonIgnore]
        public string FrontSideFileName { get { return FrontSideUrl.Split('/').LastOrDefault(); } }

        [JsonIgnore]
        public string PrintSideFileName { get { return PrintSideUrl.Split('/').LastOrDefault(); } }

    }
}
