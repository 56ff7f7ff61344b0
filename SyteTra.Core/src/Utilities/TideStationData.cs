/*
 * Maps a JSON stationList array onto TideStation objects; the key must be present but may be null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SyteTra.Core.Models;

namespace SyteTra.Core.Utilities {
	class TideStationData {
		[JsonProperty("stationList", Required=Required.AllowNull)]
		public List<TideStation> stations { get; set; }
	}
}
