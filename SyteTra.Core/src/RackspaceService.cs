/*
 * Authenticates against the Rackspace identity service with an API key, then downloads the app's
 * JSON configuration file from Rackspace Cloud Files. The API object classes mirror the wire JSON:
 * RackspaceAuthRequest is serialized inside an "auth" root, and the reply is read as
 * RackspaceAccessRootObject, whose access part holds the token and service catalog.
 * RackspaceService keeps that access in memory and in CrossSettings so it survives restarts. It
 * re-authenticates when the token is missing or expired, then fetches a version-specific config
 * file, optionally with If-Modified-Since. Both network methods report failure as a null result
 * plus a debug log entry instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SyteTra.Core.Interfaces;
using SyteTra.Logging.Interfaces;
using Plugin.Settings;

namespace SyteTra.Core
{

    #region API Objects
    public class RackspaceAuthRequest
    {
        [JsonProperty("RAX-KSKEY:apiKeyCredentials")]
        public RackspaceCredentials Credentials { get; set; }
    
        /// <summary>
        /// This hides rather than overrides object.ToString, so only calls made through a
        /// RackspaceAuthRequest reference, as in Authenicate, reach it. It produces JSON shaped
        /// like {"auth":{"RAX-KSKEY:apiKeyCredentials":{"username":...,"apiKey":...}}}.
        /// </summary>
        public string ToString()
        {
            var root = new RootObject()
            {
                auth = this,
            };
            return JsonConvert.SerializeObject(root);
        }
    }
    
    public class RackspaceCredentials
    {
        [JsonProperty("username")]
        public string UserName { get; set; } = "this is the username";
    
        [JsonProperty("apiKey")]
        public string ApiKey { get; set; } = "this is the key";
    }
    
    /// <summary>
    /// Its property name "auth" becomes the top-level JSON key of the identity request.
    /// </summary>
    public class RootObject
    {
        public RackspaceAuthRequest auth { get; set; }
    }
    
    public class RackspaceAccess
    {
        public List<RackspaceServiceCatalog> serviceCatalog { get; set; }
        public RackspaceUser user { get; set; }
        public RackspaceToken token { get; set; }
    }
    
    public class RackspaceEndpoint
    {
        public string tenantId { get; set; }
        public string publicURL { get; set; }
        public string internalURL { get; set; }
        public string region { get; set; }
        public string versionId { get; set; }
        public string versionList { get; set; }
        public string versionInfo { get; set; }
    }
    
    public class RackspaceServiceCatalog
    {
        public List<RackspaceEndpoint> endpoints { get; set; }
        public string name { get; set; }
        public string type { get; set; }
    }
    
    public class RackspaceRole
    {
        public string name { get; set; }
        public string description { get; set; }
        public string id { get; set; }
        public string tenantId { get; set; }
    }
    
    public class RackspaceUser
    {
        [JsonProperty("RAX-AUTH:defaultRegion")]
        public string defaultRegion { get; set; }
        public List<RackspaceRole> roles { get; set; }
        public string name { get; set; }
        public string id { get; set; }
    }
    
    public class RackspaceTenant
    {
        public string name { get; set; }
        public string id { get; set; }
    }
    
    public class RackspaceToken
    {
        public string expires { get; set; }
        [JsonProperty("RAX-AUTH:authenticatedBy")]
        public List<string> authenticatedBy { get; set; }
        public string id { get; set; }
        public RackspaceTenant tenant { get; set; }

        /// <summary>
        /// Parsed again on every read. AssumeUniversal treats a string with no offset as UTC, and
        /// AdjustToUniversal returns a UTC value. A null or unparseable expires yields
        /// DateTime.MinValue, which GetUpdatedConfig treats as expired because it is earlier than
        /// any current time.
        /// </summary>
        [JsonIgnore]
        public DateTime ExpirationDate
        {
            get
            {
                DateTime expireDateTime;
                if (DateTime.TryParse(expires, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out expireDateTime))
                    return expireDateTime;
                return DateTime.MinValue;
            }
        }
    }

    public class RackspaceAccessRootObject
    {
        public RackspaceAccess access { get; set; }
    }
    #endregion

    public class RackspaceService : ICloudFilesService
    {

        private const string LOG_SOURCE = "RACK";
        private HttpClient _httpClient;
        private RackspaceAccess _access;
        private IVersionService _versionService;
        private ILogService _logService;

        /// <summary>
        /// Restored from the settings key "lastConfigUpdate" in the constructor, with MinValue if
        /// absent. The "r" format used for If-Modified-Since writes the value unchanged with a GMT
        /// suffix, so this should hold a UTC time.
        /// </summary>
        public DateTime LastConfigUpdate { get; set; }

        /// <summary>
        /// Null until an access has been restored from settings or obtained by Authenicate.
        /// </summary>
        public RackspaceToken Token => _access?.token;

        /// <summary>
        /// File name without extension. With AppName X, Major 2 and Minor 3, Build 0 gives "X_2_3"
        /// and Build 5 gives "X_2_3_5". CoreApp.AppName is assigned in
        /// SyteTraFormsApp.RegisterTypes.
        /// </summary>
        private string ConfigFileName
        {
            get
            {
                if (_versionService.Build == 0)
                {
                    return string.Format("{0}_{1}_{2}", CoreApp.AppName, _versionService.Major, _versionService.Minor);
                }
                else
                {
                    return string.Format("{0}_{1}_{2}_{3}", CoreApp.AppName, _versionService.Major, _versionService.Minor, _versionService.Build);
                }
            }
        }

        /// <summary>
        /// Creates one HttpClient for the service's lifetime and restores the state saved by
        /// earlier runs.
        /// </summary>
        public RackspaceService(IVersionService versionService, ILogService logService)
        {
            _versionService = versionService;
            _logService = logService;

            var nativeHandler = new ModernHttpClient.NativeMessageHandler();
            // With caching off, responses are not served from a local cache; config freshness is
            // handled by the If-Modified-Since header instead.
            nativeHandler.DisableCaching = true;

            _httpClient = new HttpClient(nativeHandler);
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            LastConfigUpdate = CrossSettings.Current.GetValueOrDefault("lastConfigUpdate", DateTime.MinValue);
            // This is the access JSON that Authenicate persists, so a still-valid token can be
            // reused after a restart without a new login. A malformed value would throw here,
            // outside any try block.
            var x = CrossSettings.Current.GetValueOrDefault("rackspaceAccess", null);
            if (x != null)
            {
                _access = JsonConvert.DeserializeObject<RackspaceAccess>(x);
            }
        }

        /// <summary>
        /// Returns null on a non-success status or on any exception. After a non-success status
        /// _access keeps its previous value, but GetUpdatedConfig assigns the null result to
        /// _access anyway.
        /// </summary>
        public async Task<RackspaceAccess> Authenicate(string user, string key)
        {
            try
            {
                var request = new RackspaceAuthRequest();
                request.Credentials = new RackspaceCredentials() { UserName = user, ApiKey = key };
                var req = request.ToString();
                var response = await _httpClient.PostAsync(CoreApp.Config.GetUrl("RACKSPACEIDENTITYURL"), new StringContent(req, Encoding.UTF8, "application/json"));
            
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    var accessroot = JsonConvert.DeserializeObject<RackspaceAccessRootObject>(result);
                    // A reply without an access object leaves _access null, and null is returned.
                    _access = accessroot?.access;
                    // Only a non-null access is persisted, so a previously saved access stays in
                    // settings otherwise.
                    if (_access != null)
                        CrossSettings.Current.AddOrUpdateValue("rackspaceAccess", JsonConvert.SerializeObject(_access));
                    return _access;
                }
            }
            catch (Exception ex)
            {
                _logService.LogDebug(LOG_SOURCE, ex.Message, ex);
            }
            return null;
        }

        /// <summary>
        /// A token is ensured first: if there is none, or its ExpirationDate is before the current
        /// UTC time, Authenicate runs and its result replaces _access. A failed login therefore
        /// leaves _access null and the method returns null. It also returns null on any non-success
        /// status, an empty body or any exception.
        /// </summary>
        public async Task<Config> GetUpdatedConfig(bool testMode, bool force = false)
        {
            try
            {
                //Make sure we have a valid token
                if (_access?.token == null || _access?.token?.ExpirationDate < DateTime.UtcNow)
                    _access = await Authenicate("RACKSPACE_USERNAME", "RACKSPACE_API_KEY");

                //Make sure we got a token before we proceed.
                if (_access != null)
                {

                    //Does this app have a live configuration file?
                    var dev = testMode ? "Test" : "Prod";
                    // The storage URL is concatenated before formatting, so it becomes part of the
                    // format string. In test mode the path is {storage
                    // URL}ConfigFiles/{AppName}/Test/{ConfigFileName}.json, and Prod replaces Test
                    // otherwise.
                    var configfileUri = string.Format(CoreApp.Config.GetUrl("RACKSPACESTORAGEURL") + "ConfigFiles/{0}/{1}/{2}.json", CoreApp.AppName, dev, ConfigFileName);
                    var configRequest = new HttpRequestMessage(HttpMethod.Get, configfileUri);
                    // Cloud Files requests are authorized by the token id alone, not by the
                    // credentials.
                    configRequest.Headers.Add("X-Auth-Token", _access.token.id);

                    //Don't get a new file if we already downloaded one since the last app start.
                    if (!force)
                    {
                        // While LastConfigUpdate is still MinValue, the header carries the
                        // earliest possible date, so any stored file counts as modified.
                        var lastupdated = LastConfigUpdate.ToString("r");
                        _logService.LogDebug(LOG_SOURCE, "LastConfigUpdate = " + lastupdated);
                        configRequest.Headers.Add("If-Modified-Since", lastupdated);
                    }
                
                    var configResponse = await _httpClient.SendAsync(configRequest);

                    // A 304 Not Modified reply falls outside the 2xx range, so an unchanged file
                    // reaches the null return just like an error.
                    if (configResponse.IsSuccessStatusCode)
                    {
                        //Read the JSON string
                        var configString = await configResponse.Content.ReadAsStringAsync();
                        //Sometimes this won't be a valid config JSON structure so check for null and whitespace.
                        if(!string.IsNullOrWhiteSpace(configString))
                            return JsonConvert.DeserializeObject<Config>(configString);
                    }
                }
            }
            catch (Exception)
            {
                // Only this fixed message is logged, not the exception itself.
                _logService.LogDebug(LOG_SOURCE, "Error getting config");
            }
            return null;
        }

    
    }
}
