/*
 * Declares async lookups for feeding times, tides, sea stations, bird trails and mentor locations.
 * The tide signatures chain together. ParseTideJson yields string dictionaries, and
 * GetTidePredictions accepts exactly that shape. Its prediction list is the input GetHighLowTides
 * takes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SyteTra.Core.Models;
using SyteTra.Core.Models.Powderhook;

namespace SyteTra.Core
{
	public interface IAppDataService
	{
		Task<List<FeedingTimesObject>> GetFeedingTimes(double latitude, double longitude);

		Task<List<TidePrediction>> GetTideStationData(string stationId);

		Task<List<TideStation>> GetTideStations(string jsonContent);

		Task<List<SeaStation>> GetSeaStations(string jsonContent);

		Task<List<Dictionary<string, string>>> ParseTideJson(object data);

		Task<BirdTrailConfig> GetBirdTrailData(string jsonContent);

		Task<List<TidePrediction>> GetTidePredictions(List<Dictionary<string, string>> data);

		Task<List<TidePrediction>> GetHighLowTides(List<TidePrediction> predictions);

		Task<PowderhookResponse> GetMentorLocations(double latitude, double longitude);
	}
}
