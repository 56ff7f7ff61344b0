/*
 * Plain data holders for bird sightings at trail stops. EbirdInfo carries one observation: species
 * code and names, location id and name, observation date as a string, count, coordinates and two
 * validity flags. EbirdResponse pairs a list of these records with the name of the trail stop they
 * belong to. EbirdSaveData pairs a trail stop with a list of TrailSpecies models. EbirdInfoRequest
 * carries a latitude and longitude as strings rather than numbers.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SyteTra.Core
{
    public class EbirdResponse
    {
        public string TrailStopName;
        public List<EbirdInfo> birds { get; set; }

        /// <summary>
        /// Stores the given list reference as it is, so later changes to that list show through
        /// birds.
        /// </summary>
        public EbirdResponse(List<EbirdInfo> listBirds, string TrailStopName)
        {
            this.birds = listBirds;
            this.TrailStopName = TrailStopName;
        }
    }

    public class EbirdSaveData
    {
        public List<SyteTra.Core.Models.TrailSpecies> birds { get; set; }
        public string TrailStop { get; set; }

        public EbirdSaveData(string ts, List<SyteTra.Core.Models.TrailSpecies> tspecies)
        {
            TrailStop = ts;
            birds = tspecies;
        }
    }

    public class EbirdInfo
    {
        public string speciesCode { get; set; }
        public string comName { get; set; }
        public string sciName { get; set; }
        public string locId { get; set; }
        public string locName { get; set; }
        public string obsDt { get; set; }
        public int howMany { get; set; }
        public double lat { get; set; }
        public double lng { get; set; }
        public bool obsValid { get; set; }
        public bool obsReviewed { get; set; }
    }

    public class EbirdInfoRequest
    {
        public string lat { get; set; }
        public string lng { get; set; }
    }
	
}
