/*
 * Maps a JSON stationList array onto SeaStation objects; the key must be present but may be null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SyteTra.Core.Models;

namespace SyteTra.Core.Utilities {
	class SeaStationData {

		[JsonProperty ("stationList", Required = Required.AllowNull)]
		public List<SeaStation> stations { get; set; }


	}
}
