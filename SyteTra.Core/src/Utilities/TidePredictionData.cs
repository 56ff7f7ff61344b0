/*
 * Holds a JSON predictions array as string dictionaries; the key must be present but may be null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SyteTra.Core.Utilities {
	class TidePredictionData {

		[JsonProperty(Required = Required.AllowNull)]
		public List<Dictionary<string,string>> predictions { get; set; }

	}
}
