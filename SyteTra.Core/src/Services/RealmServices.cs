/*
 * Keeps a local Realm database of customers and scan history. The database is filled either by
 * paging customer batches from a configured HTTP endpoint or by downloading a whole prebuilt Realm
 * file from cloud storage. SetSeedFile must run first, because it opens the realm field that every
 * read and write method shares; GetOrUpdateRealmFile later replaces that instance with a freshly
 * saved file. Access tokens are cached in app settings and reused until they expire. Both network
 * paths ask the app, through MessagingCenter, to keep the device awake while they run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using SyteTra.Core.Interfaces;
using Realms;
using System.Threading.Tasks;
using System.Text;
using SyteTra.Core.Models.Realm;
using ModernHttpClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings;
using Prism.Events;
using SyteTra.Logging.Interfaces;
using System.Net.Http.Headers;
using Xamarin.Forms;

namespace SyteTra.Core.Services
{
    public class RealmServices : IRealmServices
    {
        private const string LOG_SOURCE = "Realm";
        private HttpClient                  _httpClient;
        /// <summary>
        /// Holds the identity response. The constructor restores it from settings and Authenicate
        /// replaces it; Token reads through it and is null until one exists.
        /// </summary>
        private RackspaceAccess             _access;
        private JsonSerializer              _jsonSerializer;
        private IConfigService              _configService;
        private ILogService                 _logService;
        private IEventAggregator            _eventAggregator;
        private IFileService                _fileService;
        private ICloudFilesService          _cloudService;
        private IVersionService             _versionService;
        private Utilities.WebUtilities      webUtil;
        /// <summary>
        /// The open database shared by every method here; it stays null until SetSeedFile assigns
        /// it.
        /// </summary>
        private Realm                       realm;

        public DateTime LastConfigUpdate { get; set; }

        public RackspaceToken Token => _access?.token;

        /// <summary>
        /// Ties the remote file to the app name and to the major and minor version, so a build at
        /// version 2.3 asks for a name ending in _2_3 and never fetches another version's file.
        /// </summary>
        private string RealmFileName
        {
            get { return $"{CoreApp.AppName}_{_versionService.Major}_{_versionService.Minor}"; }
        }

        public RealmServices(IVersionService versionService, ICloudFilesService cloudFilesService, IConfigService configService, ILogService logService, IEventAggregator eventAggregator, IFileService fileService)
        {
            _configService = configService;
            _logService = logService;
            _eventAggregator = eventAggregator;
            _fileService = fileService;

            _cloudService = cloudFilesService;
            _versionService = versionService;

            webUtil = new Utilities.WebUtilities();
            _jsonSerializer = new JsonSerializer();
            // NativeMessageHandler sends requests through the platform's native HTTP stack. The
            // JSON Accept header is set once here and goes on every request this client sends.
            _httpClient = new HttpClient(new NativeMessageHandler { });
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // A missing setting yields DateTime.MinValue, and that value goes into the
            // If-Modified-Since header unless a download is forced.
            LastConfigUpdate = CrossSettings.Current.GetValueOrDefault("lastConfigUpdate", DateTime.MinValue);
            string accessLocal = CrossSettings.Current.GetValueOrDefault("rackspaceAccess", null);
            // Reuses the access JSON that Authenicate saved, so a restart can keep a still-valid
            // token without signing in again.
            if (accessLocal!=null)
            {
                _access = JsonConvert.DeserializeObject<RackspaceAccess>(accessLocal);
            }
        }

        /// <summary>
        /// Passing true opens the default Realm and writes a single RealmVersion numbered 1.
        /// Passing false opens the named app file, which is the same file GetOrUpdateRealmFile
        /// overwrites and reopens.
        /// </summary>
        public void SetSeedFile(bool AreWeSeeding)
        {
            if (AreWeSeeding)
            {
                realm = Realm.GetInstance();
                RealmVersion StartingNumber = new RealmVersion();
                StartingNumber.VersionNumber = 1;
                realm.Write(() =>
                {
                    realm.Add<RealmVersion>(StartingNumber, false);
                });
            }
            else
            {
                realm = Realm.GetInstance($"{CoreApp.AppName}.realm");
            }
        }

        public void AddHistoryObject(ScannedCustomer scannedCustomer)
        {
            realm.Write(() =>
            {
                // With update set to true, an existing object with the same primary key is
                // replaced instead of the add failing on the duplicate.
                realm.Add<ScannedCustomer>(scannedCustomer, true);
            });
        }

        public async Task SyncCustomerSeedData()
        {
            // A fixed early cutoff is passed in place of a last-update date, so the batch endpoint
            // is asked for everything changed since then.
            const string allDataURL = "1973-01-01";
            await RealmNetworkCall(allDataURL);
        }

        public async Task<bool> UpdateRealmDB(DateTime lastUpdate)
        {
            // Only year, month and day are sent, so the time of day in lastUpdate is dropped.
            string lastUpdateString = lastUpdate.ToString("yyyy-MM-dd");
            return await RealmNetworkCall(lastUpdateString);
        }

        /// <summary>
        /// Requests numbered batches starting at 1 until the server returns an empty list, and
        /// upserts each customer as it arrives. Returns true only after an empty batch. A failed
        /// status or any exception returns false, and batches already written stay in the database.
        /// </summary>
        private async Task<bool> RealmNetworkCall(string dateFromLastUpdate)
        {
            try
            {
                // Paired with AllowDeviceSleep in finally, so the wake request is released on
                // every exit path, including early returns and exceptions.
                Xamarin.Forms.MessagingCenter.Send(this, "PreventDeviceSleep");

                string requestURL = "";

                object jsonObject = null;
                CustomerList receivedCustomers = null;
                HttpRequestMessage message = null;
                HttpResponseMessage response = null;

                // loop through the whole batch.

                realm.All<Customer>();

                int batchCount = 1;

                bool found = true;
                var authHeader = _configService.Config.AuthString;

                while (found)
                {
                    // Each request has the form base/batch/date; the third pass, for example, asks
                    // for base/3/ followed by the date string.
                    requestURL = _configService.Config.GetUrl("CUSTOMERDATAURL") + "/" + batchCount + "/" + dateFromLastUpdate;
                    message = new HttpRequestMessage(HttpMethod.Get, requestURL);
        			message.Headers.Add("Authorization", authHeader);
        			
                    _logService.LogDebug(LOG_SOURCE, $"Realm Update Request. {requestURL}");
                    {
                        response = await _httpClient.SendAsync(message);
                        if (response.IsSuccessStatusCode)
                        {
                            using (Stream stream = await response.Content.ReadAsStreamAsync())
                                using (StreamReader sr = new StreamReader(stream))
                                    using (JsonReader reader = new JsonTextReader(sr))
                            {
                                jsonObject = _jsonSerializer.Deserialize(reader);
                            }

                            _logService.LogDebug(LOG_SOURCE, "Realm Decode()");

                            // Converts the loosely typed deserialized result through JObject so it
                            // maps onto CustomerList.
                            receivedCustomers = JObject.FromObject(jsonObject).ToObject<CustomerList>();


                            _logService.LogDebug(LOG_SOURCE, $"Realm Objects Decoded. Found {receivedCustomers.Customers.Count}");

                            // An empty page ends the loop, and a non-empty one moves on to the
                            // next batch number.
                            if (receivedCustomers.Customers.Any() == false)
                            {
                                found = false;
                            }
                            else
                            {
                                foreach (var cust in receivedCustomers.Customers)
                                {
                                    // Each customer is written in its own transaction through
                                    // RealmAddObject.
                                    RealmAddObject(cust);
                                }
                                batchCount = batchCount + 1;
                            }
                                
                        }

                        // A failed status never changes found, so this return is what stops the
                        // loop from requesting the same batch again.
                        if (!response.IsSuccessStatusCode)
                        {
                            _logService.LogDebug(LOG_SOURCE, $"Error downloading realm updates. {response.StatusCode}");
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                Xamarin.Forms.MessagingCenter.Send(this, "AllowDeviceSleep");
            }

            return true;
        }

        public void RealmAddObject(Customer customer)
        {
            realm.Write(() =>
            {
                // Upsert by primary key, so a customer received again overwrites the stored copy.
                realm.Add<Customer>(customer, true);
            });
        }

        public Customer SearchById(string searchID)
        {
            // return from DB
            try
            {
                // Non-numeric or out-of-range text makes Convert throw, which is caught, so null
                // means either bad input or no match. A null searchID converts to 0 and is looked
                // up as 0.
                Int32 IntID = Convert.ToInt32(searchID);
                return realm.Find<Customer>(IntID);
            }
            catch (Exception ex)
            {
                
            }
            return null;
            
        }

        /// <summary>
        /// Customers matching every given field: a CID above 0, the start of a first or last name
        /// (any case), a date of birth other than the default.
        /// </summary>
        public List<Customer> SearchForCustomer(int cid, string firstName, string lastName, DateTime DOB)
        {
            // The filters are chained on IEnumerable, so they run in memory over every stored
            // customer rather than as a Realm query.
            IEnumerable<Customer> customers = realm.All<Customer>();
            if (cid > 0)
                customers = customers.Where(c => c.Id == cid);
            if (!string.IsNullOrWhiteSpace(firstName))
                customers = customers.Where(c => c.FirstName != null && c.FirstName.StartsWith(firstName.Trim(), StringComparison.OrdinalIgnoreCase));
            if (!string.IsNullOrWhiteSpace(lastName))
                customers = customers.Where(c => c.LastName != null && c.LastName.StartsWith(lastName.Trim(), StringComparison.OrdinalIgnoreCase));
            // default(DateTime) stands for no date given. Both sides use .Date, so the time of day
            // is ignored.
            if (DOB != default(DateTime))
                customers = customers.Where(c => c.BirthDate.Date == DOB.Date);
            return customers.ToList();
        }

        /// <summary>
        /// Scans of the last 30 days, newest first.
        /// </summary>
        public List<ScannedCustomer> GetHistory()
        {
            // The cutoff keeps the current local time of day. At 14:00, a scan made exactly 30
            // days earlier at 13:59 is left out.
            var since = DateTimeOffset.Now.AddDays(-30);
            return realm.All<ScannedCustomer>().Where(s => s.ScanDate >= since).OrderByDescending(s => s.ScanDate).ToList();
        }

        public bool CheckRealmDB()
        {
            IQueryable<Customer> customers = realm.All<Customer>();
            // True once any customer is stored, whether from seeding, batch sync or a downloaded
            // file.
            return customers.Any();
        }

        /// <summary>
        /// Makes sure a token is available, then downloads the Realm file for the chosen mode.
        /// Returns true only on a success status. A 304 Not Modified answer is not a success
        /// status, so an unchanged file returns false, just as a failed sign-in, an error status or
        /// an exception does.
        /// </summary>
        public async Task<bool> GetOrUpdateRealmFile(bool testMode, bool force = false)
        {
            try
            {
                Xamarin.Forms.MessagingCenter.Send(this, "PreventDeviceSleep");

                // Signs in again when no token is cached or its expiry lies before the current UTC
                // time.
                if (_access?.token == null || _access?.token?.ExpirationDate < DateTime.UtcNow)
                    _access = await Authenicate("RACKSPACE_USER_PLACEHOLDER", "RACKSPACE_API_KEY_PLACEHOLDER");

                if (_access != null)
                {
                    var mode = testMode ? "Test" : "Prod";
                    // In test mode the path ends in ConfigFiles/, then the app name, /Test/, the
                    // versioned file name and .realm, all under the storage URL.
                    string file = $"{_configService.Config.GetUrl("RACKSPACESTORAGEURL")}ConfigFiles/{CoreApp.AppName}/{mode}/{RealmFileName}.realm";
                    _logService.LogDebug(LOG_SOURCE, $"Downloading update for {mode}: {file}");

                    HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Get, file);
                    message.Headers.Add("X-Auth-Token", _access.token.id);
                    if (!force)
                    {
                        // The "r" format gives the RFC 1123 form that HTTP date headers use.
                        var lastUpdate = LastConfigUpdate.ToString("r");
                        message.Headers.Add("If-Modified-Since", lastUpdate);
                    }
                    var response = await _httpClient.SendAsync(message);
                    if (response.IsSuccessStatusCode)
                    {
                        // The open instance is disposed before its file is overwritten. The new
                        // bytes are saved only if the instance reports closed, and then the same
                        // file name is opened again.
                        realm.Dispose();
                        if (realm.IsClosed)
                        {
                            var buffer = response.Content.ReadAsByteArrayAsync().Result;
                            _fileService.SaveFileObject($"{CoreApp.AppName}.realm", buffer);

                            realm = Realm.GetInstance($"{CoreApp.AppName}.realm");
                        }
                        return true;
                    }

                    if (!response.IsSuccessStatusCode)
                    {
                        _logService.LogDebug(LOG_SOURCE, $"Error downloading realm file. {response.Content} {mode}");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                _logService.LogDebug(LOG_SOURCE, $"Error getting realm files: {ex}");
            }
            finally
            {
                Xamarin.Forms.MessagingCenter.Send(this, "AllowDeviceSleep");
            }

            return false;
        }

        /// <summary>
        /// Posts the credentials to the identity URL. On success the access object is stored in
        /// _access and in settings, so the constructor can restore it later. A failed status or an
        /// exception returns null and leaves any earlier _access in place, while a success body
        /// without access sets _access to null.
        /// </summary>
        public async Task<RackspaceAccess> Authenicate(string user, string key)
        {
            try
            {
                var AuthRequest = new RackspaceAuthRequest
                {
                    Credentials = new RackspaceCredentials
                    {
                        UserName = user,
                        ApiKey = key
                    }
                };

                string requestBody = AuthRequest.ToString();
                var response = await _httpClient.PostAsync(_configService.Config.GetUrl("RACKSPACEIDENTITYURL"), new StringContent(requestBody, Encoding.UTF8, "application/json"));
                if (response.IsSuccessStatusCode)
                {
                    string result = await response.Content.ReadAsStringAsync();                    

                    RackspaceAccessRootObject accessObj = JsonConvert.DeserializeObject<RackspaceAccessRootObject>(result);
                    _access = accessObj?.access;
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

        public void LoadTestData()
        {
            // Adds one sample customer with two licenses through the same upsert path used for
            // synced data, so a stored customer with the same ID is overwritten.
            var Test1 = new Customer
            {
                Id = 1002228633,
                FirstName = "Jane",
                LastName = "Sample",
                BirthDate = Convert.ToDateTime("1988-05-01")
            };
            Test1.Licenses.Add(new License
            {
                Id = 61470203,
                Description = "Gold Sportsman",
                StartDate = Convert.ToDateTime("2018-03-23"),
                ExpireDate = Convert.ToDateTime("2023-03-02")
            });
            Test1.Licenses.Add(new License
            {
                Id = 61470206,
                Description = "Gulf Reef Fish Angler",
                StartDate = Convert.ToDateTime("2018-03-02"),
                ExpireDate = Convert.ToDateTime("2019-03-02")
            });

            RealmAddObject(Test1);

            // hardcode this for testing.
        }
    }
}
