/*
 * Declares Ebird lookups by coordinates and trail stop, and conversion of an EbirdResponse into
 * TrailSpecies. It also declares a check against local birds, selection from a response list by
 * trail stop, and saving species per stop.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SyteTra.Core.Models;

namespace SyteTra.Core.Interfaces
{
	public interface IEbirdService
	{
		Task<EbirdResponse> GetEbirdInformation(double lat, double lng, string trailStop);
		Task<List<TrailSpecies>> GetEbirdsByLatLng(double lat, double lng, string stopName);
		Task<List<TrailSpecies>> ConvertEbirds(EbirdResponse birdsToConvert, string trailstopname);
		bool hasCheckedBird(EbirdInfo ebird, List<TrailSpecies> localbirds);
		EbirdResponse findEbirdsFromTrailStop(List<EbirdResponse> listBirds, string trailstop);
		Task SaveEbirds(string trailstopname, List<TrailSpecies> ts);
	}
}
