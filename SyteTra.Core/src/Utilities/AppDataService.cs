/*
 * Fetches and shapes outdoor data for a map position: mentor locations in a four-degree box,
 * solunar feeding times with moon-phase images, a star rating and place name, tide predictions
 * reduced to their high and low turning points, and station and trail lists parsed from JSON text.
 * URL templates and keys come from the config service's GetUrl, web calls go through one
 * WebUtilities instance, and failures are reported to the log service. GetMentorLocations,
 * GetFeedingTimes and GetTideStationData catch every exception and return null or the list built
 * so far; the other methods let exceptions through. Tide data flows GetTideStationData →
 * ParseTideJson → GetTidePredictions → GetHighLowTides.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using SyteTra.Core.Interfaces;
using SyteTra.Logging.Interfaces;
using SyteTra.Core.Models;
using SyteTra.Core.Models.Powderhook;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

using GeoTimeZone;
using NodaTime;

namespace SyteTra.Core.Utilities
{
    /// <summary>
    /// Methods share only the fields below, and none of them is reassigned after construction.
    /// </summary>
    public class AppDataService : IAppDataService
    {
        /// <summary>
        /// Created in the constructor and used for the Powderhook, solunar and tide requests.
        /// </summary>
        private WebUtilities webUtil;
        private IConfigService _configService;
        private ILogService _logService;
        /// <summary>
        /// Xamarin.Forms.Maps geocoder used only by GeoCodeAddress; GetFeedingTimes
        /// reverse-geocodes through CrossGeolocator instead.
        /// </summary>
        Geocoder geocoder = new Geocoder();

        public AppDataService(IConfigService configService, ILogService logService)
        {
            _configService = configService;
            _logService = logService;

            webUtil = new WebUtilities();
        }

        public async Task<PowderhookResponse> GetMentorLocations(double latitude, double longitude)
        {
            PowderhookResponse powderhookResponse = null;

            _logService.LogDebug("WEBREQUEST", "GetMentorLocations: " + latitude + " / " + longitude);

            object result = null;
            string powderhookToken = _configService.Config.GetUrl("POWDERHOOKTOKEN");
            // Template slots are {0} latitude+2, {1} latitude-2, {2} longitude+2, {3} longitude-2,
            // {4} token; for 40, -75 that gives 42, 38, -73, -77.
            string url = string.Format(_configService.Config.GetUrl("POWDERHOOKDATAURL"), latitude + 2.0, latitude - 2.0, longitude + 2.0, longitude - 2.0, powderhookToken);

            try
            {
                result = await webUtil.MakeWebRequest(url, auth: "");

                // Whatever object the request returned is converted to a JObject and then mapped
                // onto PowderhookResponse; a result that is not a JSON object throws here and
                // lands in the catch.
                powderhookResponse = Newtonsoft.Json.Linq.JObject.FromObject(result).ToObject<PowderhookResponse>();
            }
            catch (Exception ex)
            {
                // The raw result is attached so a response that arrived but failed to convert can
                // be inspected.
                _logService.LogHigh("GetMentorLocations", ex.Message, new Dictionary<string, string>() { { "Data", result == null ? "<null>" : result.ToString() } }, ex);

            }

            // Null when the request or conversion failed.
            return powderhookResponse;
        }

        /// <summary>
        /// Despite the name, returns the whole-hour UTC offset of the time zone at the given point,
        /// taken at the current instant so daylight saving is included.
        /// </summary>
        public int GetCityFromLatAndLong(double latitude, double longitude)
        {

            var year = DateTime.UtcNow.Year;
            var month = DateTime.UtcNow.Month;
            var day = DateTime.UtcNow.Day;
            var hour = DateTime.UtcNow.Hour;
            var minute = DateTime.UtcNow.Minute;


            // GeoTimeZone's Result is the IANA zone id, such as "America/Chicago", which indexes
            // the NodaTime Tzdb provider.
            var zone = TimeZoneLookup.GetTimeZone(latitude, longitude).Result;

            var offset = DateTimeZoneProviders.Tzdb[zone].GetUtcOffset(Instant.FromUtc(year, month, day, hour, minute));

            // Seconds is the total offset in seconds, and integer division truncates toward zero:
            // +5:30 gives 19800/3600 = 5, -3:30 gives -3.
            return offset.Seconds / 3600;
        }

        public async Task<string> GeoCodeAddress(Xamarin.Forms.Maps.Position pobj_Position)
        {

            // Takes the first address; an empty result throws ArgumentOutOfRangeException from the
            // indexer.
            return (await geocoder.GetAddressesForPositionAsync(pobj_Position)).ToList()[0];
        }

        public async Task<List<FeedingTimesObject>> GetFeedingTimes(double latitude, double longitude)
        {

            List<FeedingTimesObject> lobj_FeedingTimes = new List<FeedingTimesObject>();
            SolunarObject jsonData = null;

            try
            {
                _logService.LogDebug("WEBREQUEST", "GetFeedingTimes: " + latitude + " / " + longitude);
                string url = _configService.Config.GetUrl("SOLUNARURL");
                string key = _configService.Config.GetUrl("SOLUNARKEY");

                try
                {
                    // On failure jsonData stays null, so the loop below throws
                    // NullReferenceException, the outer catch logs it, and an empty list is
                    // returned.
                    jsonData = await webUtil.MakeSoluarWebRequest(latitude, longitude, url, key);
                }
                catch(Exception ex)
                {
                    // The logged exception carries only this fixed message, not the original
                    // error's details.
                    ex = new Exception("MakeSoluarWebRequest() - Failed API Call");
                    
                    _logService.LogHigh("MakeSoluarWebRequest", ex.Message, new Dictionary<string, string>() { { "Data", "<null>" } }, ex);
                }

                // FirstOrDefault yields null when no address is found, which leaves
                // CityStateString empty.
                Address address = (await CrossGeolocator.Current.GetAddressesForPositionAsync(new Plugin.Geolocator.Abstractions.Position(latitude, longitude), null)).FirstOrDefault();


                foreach (KeyValuePair<string, Output> item in jsonData.Output)
                {
                    string svg;
                    string pngFile;

                    if (item.Value.MoonPhase == "Full")
                    {
                        svg = "SyteTra.Core.Resources.full";
                        pngFile = "full.png";
                    }
                    else if (item.Value.MoonPhase == "New")
                    {
                        svg = "SyteTra.Core.Resources.new";
                        pngFile = "new.png";
                    }
                    else
                    {
                        // Splitting with an empty separator array splits on whitespace: "First
                        // Quarter" gives moon_waxing_quarter and first_quarter.png, "Third
                        // Quarter" gives moon_waning_quarter and third_quarter.png. A phase of one
                        // word other than Full or New throws at parts[1], ending the loop in the
                        // outer catch with the entries built so far.
                        string[] parts = item.Value.MoonPhase.Split(new char[0], StringSplitOptions.RemoveEmptyEntries);

                        if (parts[0].ToLower() == "first")
                        {
                            svg = "SyteTra.Core.Resources.moon_waxing_" + parts[1].ToString().ToLower();
                            pngFile = parts[0].ToString().ToLower() + "_" + parts[1].ToString().ToLower() + ".png";
                        }
                        else if (parts[0].ToLower() == "third")
                        {
                            svg = "SyteTra.Core.Resources.moon_waning_" + parts[1].ToString().ToLower();
                            pngFile = parts[0].ToString().ToLower() + "_" + parts[1].ToString().ToLower() + ".png";
                        }
                        else
                        {
                            // Any other two-word phase, such as "Waxing Crescent", maps to
                            // moon_waxing_crescent and waxing_crescent.png.
                            svg = "SyteTra.Core.Resources.moon_" + parts[0].ToString().ToLower() + "_" + parts[1].ToString().ToLower();
                            pngFile = parts[0].ToString().ToLower() + "_" + parts[1].ToString().ToLower() + ".png";
                        }
                    }

                    string starRating = "";
                    // Buckets are tested in order, so a shared boundary goes to the lower star: 20
                    // gives star1, 40 gives star2, 41 gives star3. Values above 100 match no
                    // branch and leave the file name empty; negatives fall into star1.
                    if (item.Value.MoonPhasePercentage <= 20)
                    {
                        starRating = "star1.png";
                    }
                    else if (item.Value.MoonPhasePercentage >= 20 && item.Value.MoonPhasePercentage <= 40)
                    {
                        starRating = "star2.png";
                    }
                    else if (item.Value.MoonPhasePercentage >= 40 && item.Value.MoonPhasePercentage <= 60)
                    {
                        starRating = "star3.png";
                    }
                    else if (item.Value.MoonPhasePercentage >= 60 && item.Value.MoonPhasePercentage <= 80)
                    {
                        starRating = "star4.png";
                    }
                    else if (item.Value.MoonPhasePercentage >= 80 && item.Value.MoonPhasePercentage <= 100)
                    {
                        starRating = "star5.png";
                    }

                    // datadate uses Convert.ToDateTime, so the Date string is read with the
                    // current culture. CityStateString joins locality and admin area with a space.
                    FeedingTimesObject fto = new FeedingTimesObject()
                    {
                        moonrise = item.Value.Moonrise,
                        moonset = item.Value.Moonset,
                        minor1period = item.Value.Minor2Period,
                        minor2period = item.Value.Minor1Period,
                        major1period = item.Value.Major2Period,
                        major2period = item.Value.Major1Period,
                        moonoverhead = item.Value.Moonoverhead,
                        MoonPhaseText = item.Value.MoonPhase,
                        moonPhasePercentage = item.Value.MoonPhasePercentage,
                        sunrise = item.Value.Sunrise,
                        sunset = item.Value.Sunset,
                        datadate = Convert.ToDateTime(item.Value.Date),
                        phasefile = pngFile,
                        MoonPhaseImage = svg,
                        CityStateString = address == null ? string.Empty : address.Locality + " " + address.AdminArea,
                        starfile = starRating.ToString()
                    };

                    lobj_FeedingTimes.Add(fto);
                }
            }
            catch (Exception ex)
            {
                // Records the raw solunar data and how many entries were built before the failure.
                Dictionary<string, string> lobj_AdditionalData = new Dictionary<string, string>();

                if (jsonData == null)
                {
                    lobj_AdditionalData.Add("jsonData", "<null>");
                }
                else
                {
                    lobj_AdditionalData.Add("jsonData", jsonData.ToString());
                }


                if (lobj_FeedingTimes == null)
                {
                    lobj_AdditionalData.Add("results", "<null>");
                }
                else
                {
                    lobj_AdditionalData.Add("resultsCount", lobj_FeedingTimes.Count.ToString());
                }

                _logService.LogHigh("GETFEEDINGTIMES", ex.Message, lobj_AdditionalData, ex);
            }

            // Holds every entry built before any exception, possibly none.
            return lobj_FeedingTimes;
        }

        public async Task<List<TidePrediction>> GetTideStationData(string stationId)
        {
            // Stays null if the request or any parsing step throws.
            List<TidePrediction> predictions = null;

            string lstr_TideUrl = string.Format(_configService.Config.GetUrl("TIDESDATAURL"), stationId);

            try
            {
                object jsonData = await webUtil.MakeWebRequest(lstr_TideUrl, auth: "");

                // Parse, convert, then keep only turning points; each step consumes the previous
                // step's output.
                List<Dictionary<string, string>> tideDataJson = await ParseTideJson(jsonData);

                predictions = await GetTidePredictions(tideDataJson);

                predictions = await GetHighLowTides(predictions);
                
            }
            catch (Exception ex)
            {
                _logService.LogHigh("GETTIDEDATA", ex.Message, new Dictionary<string, string>() { { "URL", lstr_TideUrl } }, ex);
            }

            return predictions;
        }


        /// <summary>
        /// Deserializes the text of the given object straight into feeding-time objects.
        /// </summary>
        private async Task<List<FeedingTimesObject>> ParseJsonResponse(object json)
        {
            List<FeedingTimesObject> predictions = null;

            predictions = Newtonsoft.Json.JsonConvert.DeserializeObject<List<FeedingTimesObject>>(json.ToString());

            return predictions;
        }

        /// <summary>
        /// No await, so this runs synchronously and returns a completed task. JSON text "null"
        /// deserializes to null, and reading stations then throws NullReferenceException.
        /// </summary>
        public async Task<List<TideStation>> GetTideStations(string jsonContent)
        {
            List<TideStation> stations = null;

            var lobj_TideStationData = JsonConvert.DeserializeObject<TideStationData>(jsonContent);

            stations = lobj_TideStationData.stations;

            return stations;
        }

        /// <summary>
        /// Same pattern as GetTideStations, for sea stations.
        /// </summary>
        public async Task<List<SeaStation>> GetSeaStations(string jsonContent)
        {

            List<SeaStation> lobj_Stations = null;

            var lobj_SeaStationData = JsonConvert.DeserializeObject<SeaStationData>(jsonContent);

            lobj_Stations = lobj_SeaStationData.stations;

            return lobj_Stations;
        }

        /// <summary>
        /// Returns the deserialized config as is, null for JSON text "null".
        /// </summary>
        public async Task<BirdTrailConfig> GetBirdTrailData(string jsonContent)
        {
            BirdTrailConfig lobj_Item;

            lobj_Item = JsonConvert.DeserializeObject<BirdTrailConfig>(jsonContent);

            return lobj_Item;
        }

        /// <summary>
        /// Each dictionary is one prediction entry keyed by field name; GetTidePredictions reads
        /// "t" for time and "v" for height.
        /// </summary>
        public async Task<List<Dictionary<string, string>>> ParseTideJson(object data)
        {
            List<Dictionary<string, string>> predictions = null;

            predictions = JsonConvert.DeserializeObject<TidePredictionData>(data.ToString()).predictions;

            return predictions;
        }

        /// <summary>
        /// Converts the raw tide prediction entries into TidePrediction objects. The times come back
        /// as strings and are parsed with a fixed format; entries that fail to parse are logged and skipped.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public async Task<List<TidePrediction>> GetTidePredictions(List<Dictionary<string, string>> data)
        {
            CultureInfo provider = CultureInfo.InvariantCulture;
            string format = "yyyy-MM-dd HH:mm";


            List<TidePrediction> predictions = new List<TidePrediction>();

            foreach (var prediction in data)
            {
                TidePrediction pred = new TidePrediction();

                string waterHeight;
                string time;

                // A missing key leaves the string null rather than throwing.
                prediction.TryGetValue("v", out waterHeight);
                prediction.TryGetValue("t", out time);

                try
                {
                    pred.time = DateTime.ParseExact(time, format, provider);
                    pred.waterHeight = Convert.ToDouble(waterHeight, provider);

                    predictions.Add(pred);
                }
                catch (Exception ex)
                {
                    // Logged per entry, so one bad row does not stop the rest.
                    _logService.LogHigh("GETTIDEPRED", ex.Message, ex);
                }                  

            }

            return predictions;
        }

        /// <summary>
        /// Walks the heights, tracking direction, and emits the sample just before each change of
        /// direction. For 1.0, 0.8, 0.5, 0.7, 1.2, 1.1 it returns 0.5 labelled Low and 1.2 labelled
        /// High. The first and last samples are never emitted, fewer than three samples yield an
        /// empty list, and labels are written onto the input objects themselves.
        /// </summary>
        public async Task<List<TidePrediction>> GetHighLowTides(List<TidePrediction> predictions)
        {
            List<TidePrediction> retList = new List<TidePrediction>();

            var high = false;
            TidePrediction prediction = new TidePrediction();
            foreach (TidePrediction pred in predictions)
            {
                // Position comes from IndexOf, which searches from the start of the list for each
                // element.
                if (predictions.IndexOf(pred) == 0)
                {

                    prediction = pred;
                }

                else if (predictions.IndexOf(pred) == 1)
                {

                    // high is true while heights are falling; equal first two heights count as
                    // rising.
                    if (prediction.waterHeight > pred.waterHeight)
                        high = true;

                    else
                        high = false;

                    prediction = pred;
                }

                else

                {

                    if (high == true)
                    {
                        // Falling and now rising, so the previous sample was the trough.
                        if (pred.waterHeight > prediction.waterHeight)
                        {
                            prediction.heightLabel = "Low";

                            retList.Add(prediction);
                            high = false;
                        }
                    }

                    else
                    {
                        // Rising and now falling, so the previous sample was the peak. An equal
                        // height changes nothing.
                        if (pred.waterHeight < prediction.waterHeight)
                        {
                            prediction.heightLabel = "High";
                            retList.Add(prediction);

                            high = true;
                        }
                    }

                    // The current sample becomes the comparison point for the next one.
                    prediction = pred;
                }
            }

            return retList;
        }
    }
}
