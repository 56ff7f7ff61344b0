/*
 * Keeps a local cache of game check records, persists it as a JSON file through the platform file
 * service, uploads unsent records to a web endpoint and merges each licensed customer's
 * server-side records back into the cache. The constructor reads configuration, loads the cached
 * file synchronously and then starts the online fetch without awaiting it.
 * ProcessOfflineGameChecks drives uploads: it picks unsent records, calls Send for each, and
 * persists outcomes through AddOrUpdate, RemoveRecord and Save. Load and the online merge both
 * replace the Records collection rather than editing it, and every property change is raised
 * through INotifyPropertyChanged. Two lookup lists are fetched when online and cached to files for
 * reading back when offline.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;
using SyteTra.Core.Utilities;
using SyteTra.Logging.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Prism.Services;
using Xamarin.Forms;
using SyteTra.Core.Models.GameCheck;

namespace SyteTra.Core.Services
{
    public class GameCheckService : IGameCheckService, INotifyPropertyChanged
    {
        /// <summary>
        /// Log source tag used only by the "too soon" debug message; the other log calls pass their
        /// own source strings.
        /// </summary>
        const string LOG_SOURCE = "GAMECHECKSVC";

        /// <summary>
        /// Backing store for Records. Load and the online merge assign a whole new collection, so
        /// listeners must watch the Records property change and not only collection change events.
        /// </summary>
        private ObservableCollection<GameCheckRecord> _offlineRecords { get; set; }
        private bool _isBusy;
        private string _versionNumber;
        private Config _config;
        /// <summary>
        /// Cache file names for the two lookup responses; each is written when a fetch succeeds
        /// online and read back when the device is offline.
        /// </summary>
        private string cwdCountiesFileName = "cwdCounties.json";
        private string harvestsamplelocations = "harvestSampleLocations.json";
        /// <summary>
        /// Assigning the same instance is ignored, so PropertyChanged fires only when a different
        /// collection is set.
        /// </summary>
        public ObservableCollection<GameCheckRecord> Records
        {
            get => _offlineRecords;
            set
            {
                if (Equals(_offlineRecords, value))
                {
                    return;
                }

                _offlineRecords = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Re-entry guard for ProcessOfflineGameChecks; its setter is private and only that method
        /// sets it.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            private set
            {
                if (_isBusy == value)
                    return;
                _isBusy = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds the first five characters of the app version, e.g. "1.2.34" becomes "1.2.3"; the
        /// constructor's Substring requires a version string of at least five characters.
        /// </summary>
        public string versionNumber
        {
            get => _versionNumber;
            set
            {
                if (string.Equals(_versionNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                _versionNumber = value;
                OnPropertyChanged();
            }
        }

        public Config AppConfig
        {
            get => _config;
            set
            {
                if (Equals(_config, value))
                {
                    return;
                }

                _config = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Order matters here: AppConfig is read before anything that uses it, Records starts empty
        /// so a failed Load leaves an empty cache, Load is waited on so the cache is in place
        /// before the constructor returns, and the online fetch then runs on its own and may later
        /// replace Records with a merged list.
        /// </summary>
        public GameCheckService(IConfigService configService, ILogService logService, IPageDialogService pageDialogService, ILicenseService licenseService, IVersionService versionService,ICryptoService cryptoService)
        {
            _configService = configService;
            _logService = logService;
            _pageDialogService = pageDialogService;
            _licenseService = licenseService;
            _cryptoService = cryptoService;
            AppConfig = _configService.GetLocalConfiguration();
            versionNumber = versionService.GetAppVersion().Substring(0,5);
            Records = new ObservableCollection<GameCheckRecord>();
            Load().Wait();
            FetchOnlineGameChecks();
        }

        private IConfigService _configService;
        private ILogService _logService;
        private IPageDialogService _pageDialogService;
        private ILicenseService _licenseService;
        private ICryptoService _cryptoService;

        /// <summary>
        /// Time the last upload batch was scheduled; its default value lies far in the past, so the
        /// first call is never throttled.
        /// </summary>
        private DateTime _lastGameCheckProcessTime;

        /// <summary>
        /// Loads Cached Gamecheck Records
        /// </summary>
        public async Task Load()
        {
            // A missing or blank file, or a file holding an empty list, leaves the current Records
            // untouched; any exception, including malformed JSON, is logged and not rethrown.
            // There is no await inside, so the work completes before the returned task does.
            try
            {
                var json = DependencyService.Get<IFileService>().LoadFile("gamecheck.json");
                if (!string.IsNullOrWhiteSpace(json))
                {
                    var records = JsonConvert.DeserializeObject<List<GameCheckRecord>>(json);
                    if (records != null && records.Count > 0)
                    {
                        Records = new ObservableCollection<GameCheckRecord>(records);
                    }
                }
            }
            catch (Exception ex)
            {
                _logService.LogHigh("Load gamecheck.json", ex.Message, ex);
            }
        }

        /// <summary>
        /// Saves Cached Gamecheck Records
        /// </summary>
        public async Task Save()
        {
            // Writes the whole collection when it has items and deletes the file when it is empty,
            // so the next Load finds nothing rather than a stale list. Failures are logged only.
            try
            {
                if (Records.Count > 0)
                {
                    DependencyService.Get<IFileService>().SaveFile("gamecheck.json", JsonConvert.SerializeObject(Records));
                }
                else if (Records.Count == 0)
                {
                    DependencyService.Get<IFileService>().DeleteFile("gamecheck.json");
                }
            }
            catch (Exception ex)
            {
                _logService.LogHigh("Save gamecheck.json", ex.Message, ex);
            }
        }
        /// <summary>
        /// Adds or Updates a GameCheck Record
        /// </summary>
        /// <param name="record"></param>
        public async Task AddOrUpdate(GameCheckRecord record)
        {
            // Records are matched by Id. A match has its fields copied onto the existing instance,
            // so objects already held elsewhere stay current, and TestMode comes from the config
            // service rather than from the argument. A new Id is appended. Each successful call
            // rewrites the cache file.
            try
            {
                if (record != null)
                {
                    var existing = Records.FirstOrDefault(x => x.Id == record.Id);
                    if (existing != null)
                    {
                        existing.Data = record.Data;
                        existing.Sent = record.Sent;
                        existing.SentDate = record.SentDate;
                        existing.NumberOfRetries = record.NumberOfRetries;
                        existing.ConfirmationNumber = record.ConfirmationNumber;
                        existing.TestMode = _configService.TestMode;
                    }
                    else
                    {
                        Records.Add(record);
                    }
                    await this.Save();
                }
            }
            catch(Exception ex)
            {
                _logService.LogHigh("AddOrUpdate GameCheckRecord",ex.Message,ex);
            }
        }
        /// <summary>
        /// Removes record from Cache
        /// </summary>
        /// <param name="record"></param>
        public async Task RemoveRecord(GameCheckRecord record)
        {
            try
            {
                // A null record skips removal but the cache is still saved.
                if (record != null)
                {
                    // remove the tag first if necessary
                    if (record.Data.HarvestTagId != 0)
                    {
                        // get the harvest tag if it exists
                        var tagRecord = _licenseService.GetExistingHarvestTags()
                            .FirstOrDefault(x => x.Id == record.Data.HarvestTagId);
                        if (tagRecord != null)
                        {
                            await _licenseService.UpdateHarvestTag(tagRecord.Id, false);
                        }
                    }
                    Records.Remove(record);
                }
                await this.Save();
            }
            catch (Exception ex)
            {
                _logService.LogHigh("RemoveRecord GameCheckRecord", ex.Message, ex);
            }
        }
        /// <summary>
        /// Attempts to upload game checks in the cached records
        /// </summary>
        public void ProcessOfflineGameChecks()
        {
            // A call made while a previous call is still inside this method only logs and returns.
            if (this.IsBusy)
            {
                _logService.LogDebug("GameCheckService", "ProcessOfflineGameCheck->Busy...Returning");
            }
            else
            {
                this.IsBusy = true;
                try
                {
                    // check if there are records to send
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        // ToList takes a snapshot, so removing or updating records inside the
                        // upload loop does not change the sequence being enumerated.
                        var records = this.Records.Where(x => x.Sent == false).ToList();
                        if (records.Count > 0)
                        {
                            // Throttles batches to one per 30 seconds. Example: last batch at
                            // 10:00:00 and a call at 10:00:20 gives a cutoff of 09:59:50, the last
                            // time is not earlier, so it is skipped; a call at 10:00:31 proceeds.
                            if (_lastGameCheckProcessTime < DateTime.Now.AddSeconds(-30))
                            {
                                // The upload loop is posted to the main thread and
                                // BeginInvokeOnMainThread returns at once, so the timestamp is set
                                // and IsBusy cleared before the uploads finish; after that only
                                // the 30-second throttle spaces out repeated batches.
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    UserDialogs.Instance.ShowLoading("Uploading Unsent Reports");
                                    foreach (var record in records)
                                    {
                                        // Send returns null for any failure, including transport
                                        // errors and a nonzero ErrorCode.
                                        GameCheckResult result = await this.Send(record);
                                        // Success needs a result, ErrorCode 0 and a non-empty
                                        // confirmation number; anything else takes the failure
                                        // path below.
                                        if (result != null && result.ErrorCode == 0 &&
                                            !string.IsNullOrEmpty(result.ConfirmationNumber))
                                        {
                                            // successfully completed

                                            // check whether there is a new customerid
                                            if (record.Data.CustomerId != result.CustomerID)
                                            {
                                                // The server can answer with a different customer
                                                // id, taken here as a merge; the license service is
                                                // told first and the record is then relabelled so
                                                // later sends and merges use the new id.
                                                await _licenseService.UpdateMergedCustomer(record.Data.CustomerId,
                                                    result.CustomerID);
                                                record.Data.CustomerId = result.CustomerID;
                                            }
                                            // save off confirmation
                                            record.Sent = true;
                                            record.SentDate = DateTime.Now;
                                            record.ConfirmationNumber = result.ConfirmationNumber;
                                            record.NumberOfRetries = 0;
                                            // send a confirmation to the user
                                            if (_configService.Config.GameCheckData.OfflineCheckSentMessage != null)
                                            {
                                                await _pageDialogService.DisplayAlertAsync(
                                                    _configService.Config.GameCheckData.GameCheckSentTitle,
                                                    $"{_configService.Config.GameCheckData.OfflineCheckSentMessage} {result.ConfirmationNumber}",
                                                    "OK");
                                            }

                                            // Persists the updated record to the cache file before
                                            // the tag update and the navigation messages.
                                            await this.AddOrUpdate(record);
                                            // if we need too update harvest tags....
                                            if (record.Data.HarvestTagId > 0)
                                            {
                                                await _licenseService.UpdateHarvestTag(record.Data.HarvestTagId, false,
                                                    record);
                                            }
                                            // These messages are sent once for each successfully
                                            // uploaded record in the batch.
                                            MessagingCenter.Send(this, "StopBackgroundGameCheckService");
                                            if (_configService.Config.GameCheckData.SentGameCheckRedirect.ToUpper() == "HISTORY")
                                            {
                                                MessagingCenter.Send(this, "NavigateToHarvestHistory");
                                            }
                                            // Moves on to the next unsent record; only failures
                                            // leave the loop early.
                                            continue;
                                        }

                                        // The loading overlay is hidden before any failure dialog
                                        // is shown.
                                        UserDialogs.Instance.HideLoading();
                                        // error or retry
                                        if (record.NumberOfRetries >= 3)
                                        {
                                            // attempt again?
                                            var remove = await _pageDialogService.DisplayAlertAsync("Max Number of Retries",
                                                $"We were unable to send {record.Id}. We can either clear the record or attempt again?", "Remove Record", "Cancel");
                                            if (remove)
                                            {
                                                await this.RemoveRecord(record);
                                            }
                                            else
                                            {
                                                record.NumberOfRetries += 1;
                                                await this.AddOrUpdate(record);
                                            }
                                        }
                                        else
                                        {
                                            // just error out
                                            await _pageDialogService.DisplayAlertAsync(
                                                _configService.Config.GameCheckData.GameCheckFailTitle,
                                                _configService.Config.GameCheckData.OfflineGameCheckFailMessage, "OK");
                                            record.NumberOfRetries += 1;
                                            await this.AddOrUpdate(record);
                                        }
                                        // The batch stops at the first failed record; the
                                        // remaining unsent records wait for a later call.
                                        break;
                                    }
                                    UserDialogs.Instance.HideLoading();
                                });
                                _lastGameCheckProcessTime = DateTime.Now;
                            }
                            else
                            {
                                _logService.LogDebug(LOG_SOURCE, "Too soon to process game checks again!");
                            }
                        }
                    }
                    else
                    {
                        // start a service here??
                        if (this.Records.Any(x => x.Sent == false))
                        {
                            // With no connection, unsent records cause a request for the
                            // background service to be started instead of an upload attempt.
                            MessagingCenter.Send(this, "StartBackgroundGameCheckService");
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logService.LogHigh("ProcessOfflineGameChecks",ex.Message,ex);
                }
                // Reached on both the success and the exception path, so the guard is always
                // released by the end of the method.
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Returns 0 for an id of 0; otherwise returns the aId of the first county in AppConfig
        /// with that Id. If no county matches, First throws InvalidOperationException; inside Send
        /// that exception is caught and the send returns null.
        /// </summary>
        public int getAlligatorCountyId(int? id)
        {
            
            if (id != 0)
            {
                return AppConfig.Counties.Where(i => i.Id == id).Select(i => i.aId).Distinct().First();
            }
            else
            {
                return 0;
            }
            
        }

        /// <summary>
        /// Posts {"CustomerIDs": [...]} to the availability endpoint, e.g. a list holding 101 and
        /// 102 is sent as "CustomerIDs": [101, 102], and returns the server's HasAvailableForm
        /// flag.
        /// </summary>
        public async Task<bool> CheckAvailableForms(List<int> customerids)
        {
            var returnValue=new GamecheckFormAvailableResult();
            returnValue.HasAvailableForm = false;
            var web = new WebUtilities();
            //customerIds is the passed in List of int values
            JObject data = new JObject();
            data.Add("CustomerIDs", JToken.FromObject(customerids));
            var jsonString = JsonConvert.SerializeObject(data,Formatting.Indented);

            _logService.LogDebug("SAVEGAMECHECK", jsonString);

            var result = await web.MakeWebRequest(_configService.Config.GetUrl("GAMECHECKAVAILABLEURL"), jsonString,
                _configService.Config.AuthString);

            if (result != null)
            {
                // A response that does not map onto the result type throws here, because there is
                // no try block in this method.
                return JObject.FromObject(result).ToObject<GamecheckFormAvailableResult>().HasAvailableForm;
            }

            return true; //Need to set this to true so we can display the button
        }

        /// <summary>
        /// Builds one flat JSON object: fixed fields first, then the optional fields, then one
        /// property per answered question keyed by its DtoName. It posts the object and returns the
        /// parsed result only when ErrorCode is 0; every other outcome, including exceptions,
        /// returns null. JObject.Add throws on a duplicate key, so two questions sharing a DtoName,
        /// or a DtoName matching a fixed field, end the send with null.
        /// </summary>
        public async Task<GameCheckResult> Send(GameCheckRecord record)
        {
            _logService.LogDebug("GameCheckService.Send", $"Sending Record {record.Id}");
            try
            {

                var web = new WebUtilities();



                JObject data = new JObject();
                data.Add("FormName", "GameCheck");

                data.Add("AppBuild", web.GetDeviceAndAppInfo());



                data.Add("CustomerID", record.Data.CustomerId);

                data.Add("HarvestDate", record.Data.HarvestDate);

                // A missing land type, wildlife area or DMU is sent as 0 rather than being left
                // out.
                data.Add("LandTypeID", record.Data.LandType?.Id ?? 0);

                data.Add("WMAID", record.Data.WMA?.WMAID ?? 0);

                data.Add("SpeciesID", record.Data.SpeciesId);

                data.Add("DMUID", record.Data.DMU?.DMUID ?? 0);

                data.Add("Latitude", record.Data.Latitude);

                data.Add("Longitude", record.Data.Longitude);

                if (record.Data.IPAddress != null)
                {
                    data.Add("IPAddress", record.Data.IPAddress);
                }

                // The species must exist in AppConfig, or Find returns null and the dereference
                // throws. When UseCountyCode is false the county id is translated through
                // getAlligatorCountyId; otherwise the county's own Id is sent.
                if (!AppConfig.GameCheckData.Species.Find(x => x.Id == record.Data.SpeciesId).UseCountyCode)
                {
                    data.Add("CountyID", getAlligatorCountyId(record.Data.County?.Id ?? 0));
                }
                else
                {
                    data.Add("CountyID", record.Data.County?.Id ?? 0);
                }
                if (record.Data.DateSubmitted != null)
                {
                    data.Add("DateSubmitted", record.Data.DateSubmitted);
                }


                // The tag, tag type and configuration ids are included only when positive, so 0
                // means "not set".
                if (record.Data.HarvestTagId > 0)
                {
                    data.Add("HarvestTagId", record.Data.HarvestTagId);
                }

                if (record.Data.HarvestTagTypeId > 0)
                {
                    data.Add("HarvestTagTypeId", record.Data.HarvestTagTypeId);
                }

                if(record.Data.ConfigurationId > 0)
                {
                    data.Add("ConfigurationId", record.Data.ConfigurationId);
                }

                if (record.Data.FormId != null)
                {
                    data.Add("FormId", record.Data.FormId);
                }

                // Question types not listed in the switch hit the default case and contribute
                // nothing to the payload.
                foreach (var question in record.Data.Questions)
                {
                    switch (question.Type)
                    {
                        case QuestionType.Dropdown:
                            if (question.Answer != null)
                            {
                                // Only options with a numeric Id are sent. For boolean questions
                                // "1" becomes true and any other number false; for other questions
                                // the number itself is sent. An Id such as "abc" is skipped.
                                var answer = JObject.FromObject(question.Answer).ToObject<DropdownOption>();
                                if (answer != null)
                                {
                                    // if the answer id is a numeric and there is a dtoname
                                    if (int.TryParse(answer.Id, out var id))
                                    {
                                        if (question.IsBoolean)
                                        {
                                            data.Add(question.DtoName, id == 1);
                                        }
                                        else
                                        {
                                            data.Add(question.DtoName, id);
                                        }
                                    }
                                }
                            }

                            break;
                        case QuestionType.Number:
                            var numberAnswer = question.Answer?.ToString();
                            if (numberAnswer != null)
                            {
                                // A leading zero keeps the answer as a string, so "007" stays
                                // "007" and "0.5" is also sent as text. Otherwise "12" is sent as
                                // the integer 12 and "12.5" as a decimal parsed with the current
                                // culture; non-numeric answers are dropped.
                                if (numberAnswer.StartsWith("0", StringComparison.Ordinal))
                                {
                                    data.Add(question.DtoName, numberAnswer);
                                }
                                else if (int.TryParse(numberAnswer, out var intValue))
                                {
                                    data.Add(question.DtoName, intValue);
                                }
                                else if (decimal.TryParse(numberAnswer, out var decimalValue))
                                {
                                    data.Add(question.DtoName, decimalValue);
                                }
                            }

                            break;
                        case QuestionType.Text:
                            var answerText = question.Answer?.ToString();
                            if (answerText != null)
                            {
                                data.Add(question.DtoName, answerText);
                            }

                            break;
                        case QuestionType.YesNo:
                            // A yes/no answer is sent as true only when its option Id parses to 1.
                            var yesno = JObject.FromObject(question.Answer).ToObject<DropdownOption>();
                            if (yesno != null && int.TryParse(yesno.Id, out var yesnoId))
                            {
                                data.Add(question.DtoName, (yesnoId == 1));
                            }

                            break;
                        case QuestionType.GPSCoordinates:
                            // a gps coordinate question is saved using the format xxx,xxx and we will strip one coordinate and use that for both latitude and longitude
                            // if we have a comma
                            if (question.Answer != null && question.Answer.ToString().Contains(","))
                            {
                                // Example: "30.45,-84.28" replaces the form's Latitude with 30.45
                                // and Longitude with -84.28, parsed with the invariant culture.
                                // Both keys are removed first so the Adds do not collide; a part
                                // that fails to parse leaves that key out entirely.
                                var coords = question.Answer?.ToString().Split(',');
                                if (coords.Count() > 1)
                                {
                                    data.Remove("Latitude");
                                    data.Remove("Longitude");
                                    if (double.TryParse(coords[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat))
                                    {
                                        data.Add("Latitude", lat);
                                    }
                                    if (double.TryParse(coords[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lng))
                                    {
                                        data.Add("Longitude", lng);
                                    }
                                }
                            }
                            break;
                        // The answer holds base64 image data. It is uploaded under a random .jpg
                        // name and the upload response, as a string, is stored under the
                        // question's DtoName. Any failure in decoding or uploading leaves the
                        // field out and the rest of the record is still sent.
                        case QuestionType.Photo:
                            // strip the image here and upload it then replace the image data with the text returned from upload
                            if (question.Answer != null)
                            {
                                try
                                {
                                    var image = await web.UploadFile(
                                        _configService.Config.GetUrl("HARVESTIMAGEUPLOAD"),
                                        _configService.Config.AuthString,
                                        $"{Guid.NewGuid()}.jpg", Convert.FromBase64String(question.Answer.ToString()));


                                    data.Add(question.DtoName, Convert.ToString(image));
                                }
                                catch (Exception)
                                {
                                }
                            }

                            break;
                        default:
                            continue;
                    }
                }

                var gson = JsonConvert.SerializeObject(data, Formatting.Indented);

                _logService.LogDebug("SAVEGAMECHECK", $"{gson}");

                var result = await web.MakeWebRequest(_configService.Config.GetUrl("SAVEHARVESTDATAURL"), gson,
                    _configService.Config.AuthString);

                // A result with a nonzero ErrorCode falls through, so callers get null rather than
                // the error details.
                if (result != null)
                {
                    var r = JObject.FromObject(result).ToObject<GameCheckResult>();
                    if (r?.ErrorCode == 0)
                    {
                        return r;
                    }
                }
            }
            catch (Exception ex)
            {
                _logService.LogHigh("SAVEGAMECHECK",ex.Message,ex);
            }
            return await Task.Run(() => { return (GameCheckResult)null; });
        }
        /// <summary>
        /// Fetches all Online GameChecks for the specified customers based on the current license information
        /// </summary>
        public async Task<bool> FetchOnlineGameChecks()
        {
            // Being offline or having no licenses counts as success. Customers are synced one at a
            // time and the first failure returns false; customers already merged keep their merged
            // records.
            if (!CrossConnectivity.Current.IsConnected)
            {
                return true;
            }
            try
            {
                var licenses = await _licenseService.GetExistingLicenses();
                if (licenses == null)
                {
                    return true;
                }
                foreach(var license in licenses)
                {
                    var success = await this.GetCustomerOnlineGameChecks(Convert.ToInt32(license.customerId));
                    if(!success)
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fetches all game check records for the specified customer id and synchronizes the stored game checks
        /// for that customer with the online gchecks.
        /// </summary>
        /// <param name="customerId"></param>
        private async Task<bool> GetCustomerOnlineGameChecks(int customerId)
        {
            // Both catch blocks return false, so any exception leaves Records as it was before the
            // call.
            try
            {
                try
                {
                    //Fetch Pending Game Checks
                    JObject data = new JObject();

                    //Encrypt customerId

                    if (_configService.Config.GetUrl("GETONLINEGAMECHECK").ToLower().Contains("mobile/v3"))
                    {
                        var key = _cryptoService.GetEncryptionKey(_configService.Config.GetUrl("GETONLINEGAMECHECK"));
                        var salt = _cryptoService.GetEncryptionSalt(_configService.Config.GetUrl("GETONLINEGAMECHECK"));
                        string custId = _cryptoService.Encrypt(customerId.ToString(), key, salt);
                        data.Add("customerId", custId);
                    }
                    else
                    {
                        data.Add("customerId", customerId.ToString());
                    }
                    
                    var jsonstring = JsonConvert.SerializeObject(data, Formatting.Indented);
                    _logService.LogDebug("GETONLINEGAMECHECK", jsonstring);
                    var web = new WebUtilities();
                    var result = await web.MakeWebRequest(_configService.Config.GetUrl("GETONLINEGAMECHECK"), jsonstring,
                        _configService.Config.AuthString);

                    var onlinegc = JObject.FromObject(result).ToObject<OnlineGameCheck>();

                    // records from the API
                    var onlineGcRecords = new GameCheckRecord();

                    // records from the customer
                    var onlineRecords = new ObservableCollection<GameCheckRecord>();

                    // for each record returned
                    foreach (var gameCheck in onlinegc.HarvestRecords)
                    {
                        // new record for the API stuff
                        onlineGcRecords = new GameCheckRecord();
                        onlineGcRecords.ConfirmationNumber = gameCheck.ConfirmationNumber;
                        onlineGcRecords.Sent = true;
                        onlineGcRecords.SentDate = gameCheck.HarvestDate;
                        onlineGcRecords.DateSubmitted = gameCheck.DateSubmitted;
                        onlineGcRecords.Id = Guid.NewGuid().ToString();
                        onlineGcRecords.HarvestRecordID = gameCheck.HarvestRecordID;
                        onlineGcRecords.Data = new GameCheckData
                        {
                            CustomerId = customerId,
                            HarvestDate = gameCheck.HarvestDate,
                            HarvestTagId = gameCheck.HarvestTagID,
                            SpeciesId = gameCheck.SpeciesID
                        };
                        
                        // check if speciestype is set on gameCheck object
                        if (gameCheck.SpeciesType != null && gameCheck.SpeciesType != "")
                        {
                            onlineGcRecords.Data.SpeciesName = gameCheck.SpeciesType;
                        }
                        else
                        {
                            onlineGcRecords.Data.SpeciesName =
                                _configService.Config.GameCheckData.Species.FirstOrDefault(x => x.Id == gameCheck.SpeciesID)?.Name;
                        }

                        // check if LocationName is set on gameCheck object
                        if (gameCheck.LocationName != null && gameCheck.LocationName != "")
                        {
                            onlineGcRecords.LocationName = gameCheck.LocationName;
                        }

                        // these cannot be null but might be out of date???
                        onlineGcRecords.Data.County =
                            _configService.Config.Counties.FirstOrDefault(x => x.Id == gameCheck.CountyID);

                        // it is unlikely that land type or DMU are out of date, so lets just set them...
                        onlineGcRecords.Data.LandType = new LandType();
                        onlineGcRecords.Data.LandType.Type = gameCheck.LandType;
                        onlineGcRecords.Data.DMU = new DMU();
                        onlineGcRecords.Data.DMU.DMUName = gameCheck.DMU;


                        onlineGcRecords.LocationName = gameCheck.LocationName;


                        // fuzzy logic to regenerate HarvestTime
                        if (gameCheck.HarvestTime != null)
                        {
                            // A three-word value such as "<date> 7:30 AM" keeps the last two
                            // words, "7:30 AM"; a value with any other word count is stored whole.
                            var timestamp = gameCheck.HarvestTime.Split(' ');
                            var timelength = timestamp.Length;
                            if (timelength == 3)
                            {
                                // time field in the record will be the 2nd to the last and last words
                                onlineGcRecords.Data.Time = timestamp.GetValue(timelength - 2) + " " +
                                                            timestamp.GetValue(timelength - 1);
                            }
                            else
                            {
                                onlineGcRecords.Data.Time = gameCheck.HarvestTime;
                            }
                        }

                        // this is questions and answers
                        onlineGcRecords.Data.Questions = new List<Question>();
                        onlineGcRecords.Data.Answers = gameCheck.Answers;

                        // add this record to the list of API gchecks
                        onlineRecords.Add(onlineGcRecords);
                    }


                    // get any local unsent records or offline records and add them to the list
                    var orderedResults = new ObservableCollection<GameCheckRecord>();
                    // The merged list keeps every record of other customers, then this customer's
                    // server records, then this customer's unsent local records. This customer's
                    // sent local records are dropped and replaced by the server copies.
                    foreach (var record in Records)
                    {
                        if (record.Data.CustomerId != customerId)
                        {
                            orderedResults.Add(record);
                        }
                    }

                    foreach (var item in onlineRecords)
                    {
                        orderedResults.Add(item);
                    }

                    //get all backlog items
                    foreach (var item in Records)
                    {
                        if (!item.Sent && item.Data.CustomerId == customerId)
                        {
                            orderedResults.Add(item);
                        }
                    }

                    // create a new record list
                    this.Records =
                        new ObservableCollection<GameCheckRecord>(new List<GameCheckRecord>(orderedResults)
                            .OrderByDescending(x => x.SentDate).ToList());

                    // save the records if some were returned
                    if (onlinegc.HarvestRecords.Any())
                    {
                        await this.Save();
                    }

                }
                catch (Exception)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same as FetchOnlineGameChecks and returns the same outcome.
        /// </summary>
        public async Task<bool> Refresh()
        {
            return await this.FetchOnlineGameChecks();
        }

        /// <summary>
        /// Online, a blank URL returns null. Otherwise the request is blocked on with .Result, the
        /// raw response text is cached to file and the parsed object returned; failures are logged
        /// and return null. Offline, the cached file is deserialized instead.
        /// </summary>
        public async Task<GameCheckCwdCounties> GetCWDCounties()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                var url = _configService.Config.GetUrl("HUNT_CWD_COUNTIES");
                if (string.IsNullOrWhiteSpace(url))
                    return null;
                var web = new WebUtilities();
                try
                {
                    var result = web.MakeWebRequest(url, auth: _configService.Config.AuthString).Result;
                    if (result != null)
                    {
                        var counties = JObject.FromObject(result).ToObject<GameCheckCwdCounties>();
                        var serializedItem = result.ToString();
                        DependencyService.Get<IFileService>().SaveFile(this.cwdCountiesFileName, serializedItem);
                        return counties;
                    }

                }
                catch (Exception exception)
                {
                    _logService.LogHigh("GetCWDCounties", exception.Message, exception);
                }

                return null;
            }
            else
            {
               return JsonConvert.DeserializeObject<GameCheckCwdCounties>(DependencyService.Get<IFileService>().LoadFile(this.cwdCountiesFileName));
            }
        }


        /// <summary>
        /// Follows the same online and offline pattern as GetCWDCounties, except that the raw
        /// response is cached to file before the null check and before parsing.
        /// </summary>
        public async Task<DropDownLocations> GetHarvestSampleLocations()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                var url = _configService.Config.GetUrl("HUNT_CWD_DROPOFF_LOCATIONS");
                if (string.IsNullOrWhiteSpace(url))
                    return null;
                var web = new WebUtilities();
                try
                {
                    var result = web.MakeWebRequest(url, auth: _configService.Config.AuthString).Result;
                    //Save results to file incase there is a network outage
                    var serializedItem = result.ToString();
                    DependencyService.Get<IFileService>().SaveFile(this.harvestsamplelocations, serializedItem);
                    if (result != null)
                    {
                        var locations = JObject.FromObject(result).ToObject<DropDownLocations>();
                        return locations;
                    }

                }
                catch (Exception exception)
                {
                    _logService.LogHigh("GetHarvestSampleLocations", exception.Message, exception);
                }

                return null;
            }
            else
            {
                return JsonConvert.DeserializeObject<DropDownLocations>(DependencyService.Get<IFileService>().LoadFile(this.harvestsamplelocations));
            }
        }
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call this with no
        /// arguments.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The null-conditional call makes raising the event a no-op when there are no
            // subscribers.
            this.PropertyChanged?.Invoke(this, eventArgs);
        }

       
    }
}
