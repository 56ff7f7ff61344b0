/*
 * Wraps the app's outbound HTTP calls: a JSON GET with retries, a JSON POST, a multipart image
 * upload, and GETs to bird-sighting, solunar and zip-code endpoints that return typed results. The
 * constructor takes its services from the shared CoreApp container, so that container must be
 * ready before an instance is made. Each call builds its own HttpClient, either through
 * GetHttpClient or directly, and no client is shared between calls. Most failures are logged and
 * turned into null; the retrying GET instead throws once its attempts run out. The solunar request
 * calls GetUTCOffset to turn coordinates into a whole-hour time-zone offset.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NodaTime;
using GeoTimeZone;
using Xamarin.Forms;
using Prism.Events;
using ModernHttpClient;
using Microsoft.Practices.Unity;

using SyteTra.Core.Events;
using SyteTra.Logging.Interfaces;
using SyteTra.Core.Services;
using SyteTra.Core.Interfaces;
using SyteTra.Core.ZipcodeInfo;

namespace SyteTra.Core.Utilities
{
    public class WebUtilities
    {
        /// <summary>
        /// Source tag for every LogDebug call here; the LogHigh calls use "WEBREQUEST" instead.
        /// </summary>
        const string LOG_SOURCE = "WEBUTIL";

        ILogService _logService;

        IVersionService _versionService;

        IConfigService _configService;

        /// <summary>
        /// Resolves the log and version services once at construction, so every later method on
        /// this instance uses the same service objects.
        /// </summary>
        public WebUtilities()
        {
            _logService = CoreApp.Container.Resolve<ILogService>();

            _versionService = CoreApp.Container.Resolve<IVersionService>();

        }

        /// <summary>
        /// Each loop pass is one GET attempt. A non-success status and an exception both fall
        /// through to a 3-second wait and a lower counter. With the default of 3, this makes at
        /// most three attempts and three waits (about 9 s) and then throws. A retries value of 0 or
        /// less throws without sending anything. On success it returns Json.NET's untyped result
        /// for the caller to cast.
        /// </summary>
        public async Task<object> MakeWebRequest(string url, string auth = "", int retries = 3)
        {
            _logService.LogDebug(LOG_SOURCE, $"MakeWebRequest: {url}");

            JsonSerializer serializer = new JsonSerializer();

            // One client is created and reused for every attempt, with the helper's default
            // timeout of 60 seconds.
            HttpClient client = GetHttpClient(url, auth);

            while (retries > 0)
            {
                try
                {
                    HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false);

                    if (response.IsSuccessStatusCode)
                    {
                        var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        _logService.LogDebug(LOG_SOURCE, $"MakeWebRequest({retries}): {json}");

                        // Deserializing with no target type yields a JToken tree (for example a
                        // JObject or JArray), not a typed object.
                        var jsonReader = new JsonTextReader(new StringReader(json));
                        return serializer.Deserialize(jsonReader);
                    }
                }
                catch (Exception e)
                {
                    _logService.LogDebug(LOG_SOURCE, "MakeWebRequest Exception: " + e.Message);

                    _logService.LogHigh("WEBREQUEST", e.Message, new Dictionary<string, string>() { { "URL", url } }, e);
                }

                // This wait is also reached after a non-success status, because only a successful
                // response returns from inside the loop.
                await Task.Delay(3000);
                retries--;
            }

            throw new Exception("Allowed Web Request Attempts Exceeded");

        }

        /// <summary>
        /// Posts the image bytes as a single multipart part named "Image" whose file name is always
        /// "file.jpg". On success it returns the raw HttpContent, so the caller reads the body; a
        /// non-success status or any exception gives null.
        /// </summary>
        public async Task<object> UploadFile(string url, string auth, string fileName, byte[] image)
        {
            try
            {
                HttpClient httpClient = new HttpClient(new NativeMessageHandler());

                if (!string.IsNullOrEmpty(auth))
                {
                    // The auth string becomes the scheme with no parameter, so it is sent as the
                    // whole Authorization header value.
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(auth);
                }

                var form = new MultipartFormDataContent();
                var imageContent = new StreamContent(new MemoryStream(image));
                imageContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                {
                    Name = "Image",
                    FileName = "file.jpg"
                };
                form.Add(imageContent);

                // Only the names of the client's default headers are logged here, not their
                // values.
                _logService.LogDebug(LOG_SOURCE, $"CLIENT HEADERS: {string.Join(", ", httpClient.DefaultRequestHeaders.Select(h => h.Key))}");
                _logService.LogDebug(LOG_SOURCE, $"CONTENT HEADERS: {imageContent.Headers}");
                _logService.LogDebug(LOG_SOURCE, $"FORM HEADERS: {form.Headers}");


                var response = await httpClient.PostAsync(url, form);
                _logService.LogDebug(LOG_SOURCE, $"RESPONSE: {response}");

                if (response.IsSuccessStatusCode)
                {
                    return response.Content;
                }

                return null;
            }
            catch (Exception e)
            {
                _logService.LogDebug(LOG_SOURCE, "MakeWebRequest Exception: " + e.Message);

                _logService.LogHigh("WEBREQUEST", e.Message, new Dictionary<string, string>() { { "URL", url } }, e);
            }

            return null;

        }

        /// <summary>
        /// Sends postdata once as a UTF-8 application/json body, with no retry. On success it
        /// returns the untyped deserialized response; a failed status or an exception gives null
        /// instead of throwing.
        /// </summary>
        public async Task<object> MakeWebRequest(string url, string postdata, string auth = "")
        {
            _logService.LogDebug(LOG_SOURCE, $"MakeWebRequest: {url}");

            JsonSerializer serializer = new JsonSerializer();
            HttpClient client = GetHttpClient(url, auth);

            try
            {
                HttpResponseMessage response = null;

                var content = new StringContent(postdata, Encoding.UTF8, "application/json");

                response = await client.PostAsync(url, content);

                if (response.IsSuccessStatusCode)
                {
                    var responseContent = response.Content;

                    // The body is read as a string first so it can be logged before it is parsed.
                    var postResult = await response.Content.ReadAsStringAsync();
                    _logService.LogDebug(LOG_SOURCE, $"MakeWebRequest(): {postResult}");

                    var jsonReader = new JsonTextReader(new StringReader(postResult));
                    return serializer.Deserialize(jsonReader);
                }
            }
            catch (Exception e)
            {
                _logService.LogDebug(LOG_SOURCE, "MakeWebRequest Exception: " + e.Message);
                _logService.LogHigh("WEBREQUEST", e.Message, new Dictionary<string, string>() { { "URL", url } }, e);
            }

            return null;


        }
        /// <summary>
        /// Appends lat, lng and maxResults as query parameters. The doubles use invariant culture,
        /// so 45.5 is written "45.5" even on a comma-decimal device. The token goes in the
        /// x-eBirdApiToken header. The body is parsed as a list of EbirdInfo and wrapped with
        /// trailstopname.
        /// </summary>
        public async Task<EbirdResponse> MakeEbirdWebRequest(string url, double lat, double lng, string trailstopname, string auth, int maxResults = 15)
        {
            JsonSerializer serializer = new JsonSerializer();
            string latText = lat.ToString(CultureInfo.InvariantCulture);
            string lngText = lng.ToString(CultureInfo.InvariantCulture);
            string maxResultsText = maxResults.ToString();
            url = url + "/?lat=" + latText + "&lng=" + lngText + "&maxResults=" + maxResultsText;

            using (var client = new HttpClient())
            {
                using (var request = new HttpRequestMessage(new HttpMethod("GET"), url))
                {
                    request.Headers.TryAddWithoutValidation("x-eBirdApiToken", auth);

                    var response = await client.SendAsync(request);

                    var responseContent = response.Content;

                    var httpresponse = await responseContent.ReadAsStringAsync();
                    _logService.LogDebug(LOG_SOURCE, "MakeWebRequest(): " + httpresponse);
                    var jsonReader = new JsonTextReader(new StringReader(httpresponse));

                    // The status code is not checked before this parse, so the response body
                    // always goes to the deserializer.
                    return new EbirdResponse(serializer.Deserialize<List<EbirdInfo>>(jsonReader), trailstopname);
                }
            }

        }
        /// <summary>
        /// Returns the runtime platform name and the app version, separated by one space.
        /// </summary>
        public string GetDeviceAndAppInfo()
        {
            var appver = _versionService.GetAppVersion();
            return $"{Device.RuntimePlatform} {appver}";
        }

        /// <summary>
        /// Looks up the time-zone id for the coordinates and asks the tz database for its offset at
        /// the current UTC minute, so daylight saving in effect now is included. Integer division
        /// keeps whole hours and truncates toward zero: +05:30 is 19800 s, which gives 5, and
        /// -03:30 is -12600 s, which gives -3.
        /// </summary>
        public int GetUTCOffset(double latitude, double longitude)
        {
            var year = DateTime.UtcNow.Year;
            var month = DateTime.UtcNow.Month;
            var day = DateTime.UtcNow.Day;
            var hour = DateTime.UtcNow.Hour;
            var minute = DateTime.UtcNow.Minute;

            // Result here is the zone id string from the lookup, and it is used as the key into
            // the Tzdb provider.
            var result = TimeZoneLookup.GetTimeZone(latitude, longitude).Result;

            var offset = DateTimeZoneProviders.Tzdb[result].GetUtcOffset(Instant.FromUtc(year, month, day, hour, minute));

            var offsetInhours = offset.Seconds / 3600;
            return offsetInhours;
        }

        /// <summary>
        /// Builds the query from today's UTC date, the coordinates in invariant format and the
        /// whole-hour offset from GetUTCOffset, and asks for 31 days. The year parameter is
        /// appended straight after url, so url must already end where a query parameter can begin.
        /// A non-success status returns null.
        /// </summary>
        public async Task<SolunarObject> MakeSoluarWebRequest(double lat, double lng, string url, string key)
        {
            int year = DateTime.UtcNow.Year;
            int month = DateTime.UtcNow.Month;
            int day = DateTime.UtcNow.Day;

            var offsetZone = GetUTCOffset(lat, lng);

            string finalURL = $"{url}year={year}&month={month}&day={day}&lat={lat.ToString(CultureInfo.InvariantCulture)}&lng={lng.ToString(CultureInfo.InvariantCulture)}&tz={offsetZone}&multidays=31";

            using (HttpClient client = new HttpClient())
            {
                using (var request = new HttpRequestMessage(new HttpMethod("GET"), finalURL))
                {
                    request.Headers.TryAddWithoutValidation("x-api-key", key);

                    var response = await client.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        var responseContent = response.Content;

                        var httpResponse = await responseContent.ReadAsStringAsync();

                        // Parsing happens before logging, so a body that fails to parse is never
                        // written to the debug log.
                        SolunarObject objectResponse = SolunarObject.FromJson(httpResponse);
                        _logService.LogDebug(LOG_SOURCE, "MakeWebRequest(): " + httpResponse);
                        return objectResponse;
                    }
                }
            }

            return null;

        }

        /// <summary>
        /// Appends the zip number to the configured ZIPCODELOOKUPURL base and sends a GET with no
        /// API key header. On success the body is parsed with ZipCodeInfo.FromJson; otherwise it
        /// returns null.
        /// </summary>
        public async Task<List<ZipCodeInfo>> MakeZipCodeInfoWebRequest(int zip)
        {
            var url = CoreApp.Config.GetUrl("ZIPCODELOOKUPURL") + Convert.ToString(zip);

            using (HttpClient client = new HttpClient())
            {
                using (var request = new HttpRequestMessage(new HttpMethod("GET"), url))
                {
                    var response = await client.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        var responseContent = response.Content;

                        var httpResponse = await responseContent.ReadAsStringAsync();


                        var ZipCodeInfoResponse = ZipCodeInfo.FromJson(httpResponse);
                        _logService.LogDebug(LOG_SOURCE, "MakeWebRequest(): " + httpResponse);
                        return ZipCodeInfoResponse;
                    }
                }
            }

            return null;
        }
        #region helpers

        /// <summary>
        /// The auth value becomes the scheme and "x-api-key" the parameter, which gives an
        /// Authorization header of the form "&lt;auth&gt; x-api-key". Like the other helper, it
        /// also asks for a JSON response.
        /// </summary>
        HttpClient GetHttpClient(string url, string auth, string header)
        {
            HttpClient httpClient = new HttpClient(new NativeMessageHandler());

            if (!string.IsNullOrEmpty(auth))
            {
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(auth, "x-api-key");
            }

            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            return httpClient;
        }

        /// <summary>
        /// Both MakeWebRequest overloads use this helper, with a default timeout of 60 seconds. It
        /// always adds a JSON Accept header. Only when auth is non-empty does it add an
        /// Authorization header, whose whole value is auth.
        /// </summary>
        HttpClient GetHttpClient(string url, string auth, double timeout = 60)
        {
            HttpClient httpClient = new HttpClient(new NativeMessageHandler())
            {
                Timeout = TimeSpan.FromSeconds(timeout)
            };

            if (!string.IsNullOrEmpty(auth))
            {
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(auth);

            }

            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            return httpClient;
        }
        #endregion


    }

}
