/*
 * Fetches species reported near a latitude and longitude, turns them into TrailSpecies, keeps the
 * spotted marks already saved for that trail stop, and saves the merged list back to a local JSON
 * file. GetEbirdsByLatLng drives the flow: GetEbirdInformation makes the web request,
 * ConvertEbirds merges and saves the result, and ConvertEbirds then adds AudubonLink values from
 * an embedded bird data resource. The only shared state is the saved file, which holds one entry
 * per trail stop; it is read whole and rewritten whole on each save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

using SyteTra.Core.Enums;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Utilities;
using SyteTra.Core.Models;
using SyteTra.Logging.Interfaces;

using Plugin.Connectivity;

using Prism.Events;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Xamarin.Forms;

namespace SyteTra.Core.Services
{
    public class EbirdService : IEbirdService
    {
        private IConfigService _configService;
        private ILogService _logService;
        private IEventAggregator _eventAggregator;
        private WebUtilities webUtil;

        /// <summary>
        /// One file holds the saved entries for every trail stop, so each save reads the whole list
        /// and writes it back.
        /// </summary>
        private string eBirdList = "ebirdlist.json";

        public EbirdService (IConfigService configService, ILogService logService, IEventAggregator eventAggregator)
        {
            _configService = configService;
            _logService = logService;
            _eventAggregator = eventAggregator;
            webUtil = new WebUtilities();
        }

        /// <summary>
        /// Saved data is read before SaveEbirds overwrites it; reversing the two steps would lose
        /// the old marks. For example, if Robin was saved as spotted and the new list is Robin and
        /// Wren, the result is Robin marked true and Wren false.
        /// </summary>
        public async Task<List<TrailSpecies>> ConvertEbirds(EbirdResponse birdsToConvert, string trailstopname) {
            var convertedList = new List<TrailSpecies>();

            List<TrailSpecies> currentBirds = await GetTrailStopEBirds(trailstopname);
            foreach (EbirdInfo e in birdsToConvert.birds) {
                convertedList.Add(new TrailSpecies(e, false));
            }
            if (currentBirds != null) {
                // Saved marks are carried over by name, so order changes do not move them. Saved
                // species missing from the new list are dropped.
                foreach (TrailSpecies t in currentBirds) {
                    TrailSpecies match = t.HasBeenSpotted ? convertedList.Find(x => x.Name == t.Name) : null;
                    if (match != null) {
                        match.HasBeenSpotted = true;
                    }
                }
            }

            // The list is written before links are attached, so the JSON from this call holds no
            // AudubonLink values set below.
            await SaveEbirds(trailstopname, convertedList);

            // get ebird links
            var ebirdsFromStorage = await GetAllBirdDataAsync();
            foreach(TrailSpecies testBird in convertedList) {
                // Names must match exactly and case-sensitively; a species with no match keeps the
                // link it already had.
                TrailSpecies matchedBird = ebirdsFromStorage.Find(x => x.Name.Equals(testBird.Name));
                if (matchedBird != null) {
                    testBird.AudubonLink = matchedBird.AudubonLink;
                }
            }

            return convertedList;
        }

        private async Task<List<TrailSpecies>> GetAllBirdDataAsync() {
            string json = GetJsonData();
            var database = await CoreApp.AppUtilities.GetBirdTrailData(json);

            return database.Birds;
        }

        private string GetJsonData() {
            string eBirdData = string.Empty;
            // Reads the embedded resource by that name from CoreApp.StateAssembly as one string.
            using (var streamReader = new StreamReader(CoreApp.StateAssembly.GetManifestResourceStream("BriveLio.Data.birdtrail.json"))) {
                eBirdData = streamReader.ReadToEnd();
            }
            return eBirdData;
        }

        /// <summary>
        /// Returns the spotted flag of the first local species whose Name equals the common name,
        /// or false if none matches.
        /// </summary>
        public bool hasCheckedBird(EbirdInfo ebird, List<TrailSpecies> localbirds) {
            foreach (TrailSpecies t in localbirds) {
                if (ebird.comName == t.Name) {
                    return t.HasBeenSpotted;
                }
            }
            return false;

        }

        /// <summary>
        /// Returns the first response for the stop, or null when none matches.
        /// </summary>
        public EbirdResponse findEbirdsFromTrailStop(List<EbirdResponse> listBirds, String trailstop)
        {
            foreach (EbirdResponse res in listBirds)
            {
                if (res.TrailStopName.Equals(trailstop))
                {
                    return res;
                }
            }

            return null;
        }

        public async Task<List<TrailSpecies>> GetTrailStopEBirds(string trailstop) {
            // A null result from deserialization fails the pattern, so the method returns null.
            // Entries with a null TrailStop are skipped, and the first matching entry wins.
            if (await GetAllExistingEbirds() is List<EbirdSaveData> birdList) {
                foreach (EbirdSaveData bird in birdList) {
                    if (bird.TrailStop != null && bird.TrailStop.Equals(trailstop)) {
                        return bird.birds;
                    }
                }
            }

            return null;
        }

        public async Task<List<EbirdSaveData>> GetAllExistingEbirds() {
            // Nothing here is awaited, so the file is loaded and parsed before the task is
            // returned.
            return JsonConvert.DeserializeObject<List<EbirdSaveData>>(DependencyService.Get<IFileService>().LoadFile(eBirdList));
        }

        public async Task SaveEbirds(string trailstopname, List<TrailSpecies> ts)
        {
            List<EbirdSaveData> eBirdListData;
            var saveEBirds = new EbirdSaveData(trailstopname, ts);
            var index = 0;
            // The scan stops at the first matching stop. For example, with three entries and a
            // match at position 1, entry 1 is replaced; with no match, index ends at 3, which
            // equals Count, and the new entry is appended.
            if (await GetAllExistingEbirds() is List<EbirdSaveData> listData)
            {
                eBirdListData = listData;
                foreach (EbirdSaveData t in eBirdListData)
                {
                    if (t.TrailStop.Equals(trailstopname))
                    {
                        break;
                    }
                    index++;
                }
                if (index < eBirdListData.Count)
                {
                    eBirdListData[index] = saveEBirds;
                } else {
                    eBirdListData.Add(saveEBirds);
                }
                
            } else {
                eBirdListData = new List<EbirdSaveData>();
                eBirdListData.Add(saveEBirds);
            }

            DependencyService.Get<IFileService>().SaveFile(eBirdList, JsonConvert.SerializeObject(eBirdListData));
        }

        public async Task<List<TrailSpecies>> GetEbirdsByLatLng(double lat, double lng, string trailStop) {
            var response = await GetEbirdInformation(lat, lng, trailStop);
            // A failed or empty request gives an empty list and skips ConvertEbirds, so nothing is
            // saved.
            if (response == null) {
                return new List<TrailSpecies>();
            }
            var converted = await ConvertEbirds(response, trailStop);

            return converted;
        }

        public async Task<EbirdResponse> GetEbirdInformation(double lat, double lng, string trailStop) {
            _logService.LogDebug ("GETEBIRDINFORMATION", "lat: " + lat.ToString() + " lng: " + lng.ToString ());

            try
            {
                // A null result or one of another type fails the pattern and falls through to
                // return null. Exceptions are logged and not rethrown.
                if (await webUtil.MakeEbirdWebRequest(_configService.Config.GetUrl("EBIRDAPIURL"), lat, lng, trailStop, _configService.Config.EbirdAuthString, 15) is EbirdResponse response)
                {
                    return response;
                }
            }
            catch (Exception ex)
            {
                _logService.LogHigh ("GETEBIRDINFORMATION", ex.Message, ex);
            }

            return null;
        }
    }
}
