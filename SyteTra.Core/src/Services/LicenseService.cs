/*
 * Fetches customer, license, hard-card, waterfowl-blind and harvest-tag data from configured web
 * endpoints, and keeps the app's saved licenses, tag lists and card images in local JSON and image
 * files. Most lookups build a small JSON body, post it through WebUtilities and map the reply onto
 * a model. Where an endpoint needs it, the customer id in that body is first encrypted with a key
 * and salt the crypto service looks up by that endpoint's URL. Failures are logged and become
 * null. The saved-license list is read whole from its file, changed in memory and written back
 * whole, so every edit is a read–modify–write of the full list. Hard-card display combines stored
 * license flags, cached card-type images, demographics and license reports into HardCard items
 * that carry a QR code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using System.Net;

using SyteTra.Core.Models;
using SyteTra.Core.Interfaces;
using Xamarin.Forms;
using Foundation;
using Prism.Events;
using SyteTra.Core.Events;
using SyteTra.Core.Utilities;
using ModernHttpClient;
using Microsoft.AppCenter.Crashes;
using SyteTra.Core.ViewModels;
using SyteTra.Core.Extensions;
using ZXing.Net.Mobile.Forms;
using Newtonsoft.Json.Converters;
using SyteTra.Logging.Models;
using SyteTra.Logging.Interfaces;
using SkiaSharp;
using Plugin.CrossPlatformTintedImage.Abstractions;
using Acr.UserDialogs;
using Tealium.Common;
using Plugin.DeviceInfo;
using System.Text.RegularExpressions;

namespace SyteTra.Core.Services
{
    public class LicenseService : ILicenseService
    {
        IConfigService _configService;
        ILogService _logService;
        static ILogService _logServiceStatic;
        IEventAggregator _eventAggregator;
        ICryptoService _cryptoService;
        WebUtilities webUtil;
        /// <summary>
        /// Static methods cannot read the instance field below, so they use this copy of the same
        /// file name. Both must name the same file, or the static loader and the settings copy
        /// would read a different list than the instance methods write.
        /// </summary>
        static string licenseFileNameStatic = "licenseData.json";
        string licenseFileName = "licenseData.json";
        /// <summary>
        /// Holds one flat list of tags for all customers, with each entry carrying its own customer
        /// id.
        /// </summary>
        string harvestTagFileName = "harvestTagData.json";
        /// <summary>
        /// Cache of card types written by GetHardCardTypes and read by the front and back image
        /// lookups and by UpdateHardCardImages.
        /// </summary>
        string hardCardTypesFileName = "hardCardTypes.json";

        #region Constructor
        public LicenseService(IConfigService configService, ILogService logService, IEventAggregator eventAggregator, ICryptoService cryptoService)
        {
            _configService = configService;
            _logService = logService;
            // The static field takes whichever log service was passed in last, so with several
            // instances it follows the newest one.
            _logServiceStatic = logService;
            _eventAggregator = eventAggregator;
            _cryptoService = cryptoService;
            // One shared WebUtilities serves most requests; the demographics and hard-card report
            // lookups create their own.
            webUtil = new WebUtilities();
        }
        #endregion

        #region Web Services

        /// <summary>
        /// The endpoint matches on the keys dateOfBirth, lastName and socialSecurityNumber, so they
        /// must keep these exact names. The values are sent as given and are not encrypted, unlike
        /// the license calls.
        /// </summary>
        public async Task<CustomerInformation> GetCustomerBySsn(string dob, string ssn, string lastName)
        {
            JObject cidDto = new JObject();
            cidDto.Add("dateOfBirth", dob);
            cidDto.Add("lastName", lastName);
            cidDto.Add("socialSecurityNumber", ssn);
            var resultData = await GetCustomerInformation(cidDto);

            return resultData;
        }

        /// <summary>
        /// Same lookup keyed by date of birth and customer id; the id is sent as plain text.
        /// </summary>
        public async Task<CustomerInformation> GetCustomerById(string dob, string customerId)
        {
            JObject cidDto = new JObject();
            cidDto.Add("dateOfBirth", dob);
            cidDto.Add("customerId", customerId);

            var resultData = await GetCustomerInformation(cidDto);

            return resultData;
        }

        /// <summary>
        /// Same lookup keyed by date of birth plus a document type and number, both sent as given.
        /// </summary>
        public async Task<CustomerInformation> GetCustomerByDocumentId(string dob, string documentTypeId, string documentId)
        {
            JObject cidDto = new JObject();
            cidDto.Add("dateOfBirth", dob);
            cidDto.Add("documentTypeId", documentTypeId);
            cidDto.Add("documentId", documentId);

            var resultData = await GetCustomerInformation(cidDto);

            return resultData;
        }

        /// <summary>
        /// Shared by the three lookups above. It posts the indented body to the CUSTOMERIDURL
        /// endpoint with the configured auth string. A null reply, or any thrown error (logged at
        /// high level), gives null, so callers cannot tell "no match" from "request failed" by the
        /// return value.
        /// </summary>
        public async Task<CustomerInformation> GetCustomerInformation(JObject dto)
        {
            string msg = null;
            msg = JsonConvert.SerializeObject(dto, Formatting.Indented);
            // Only a fixed message is logged, not the body, so the identifying values do not reach
            // the debug log.
            _logService.LogDebug("GETCUSTOMERINFORMATION", "Customer information request");

            try
            {
                var resultData = await webUtil.MakeWebRequest(_configService.Config.GetUrl("CUSTOMERIDURL"), msg, _configService.Config.AuthString);

                if (resultData != null)
                {
                    // FromObject followed by ToObject maps whatever object the web helper returns
                    // onto the model by property name; fields missing from the reply keep their
                    // defaults.
                    var customerId = JObject.FromObject(resultData).ToObject<CustomerInformation>();
                    return customerId;
                }
            }
            catch (Exception e)
            {
                _logService.LogHigh("GETCUSTOMERINFORMATION", e.Message, e);
            }

            return null;
        }

        /// <summary>
        /// The id goes out as a plain number under "CustomerId". Returns null on a null reply or on
        /// any error, which is logged.
        /// </summary>
        public async Task<CustomerRevocation> GetCustomerRevocations(int customerId){
            string msg = null;

            JObject cidDto = new JObject();
            cidDto.Add("CustomerId", customerId);
            msg = JsonConvert.SerializeObject(cidDto, Formatting.Indented);
            _logService.LogDebug("GETCUSTOMERREVOCATIONS", msg);

            try
            {
                var resultData = await webUtil.MakeWebRequest(_configService.Config.GetUrl("CUSTOMERREVOCATIONURL"), msg, _configService.Config.AuthString);

                if (resultData != null)
                {
                    var customerRevocation = JObject.FromObject(resultData).ToObject<CustomerRevocation>();
                    return customerRevocation;
                }
            }
            catch (Exception e)
            {
                _logService.LogHigh("GETCUSTOMERREVOCATION", e.Message, e);
            }

            return null;
        }

        public async Task<CustomerLicense> GetCustomerLicense(CustomerInfo customer)
        {
            string msg = null;

            JObject cidDto = new JObject();

            // A URL containing "mobile/v3", checked case-insensitively, gets the customer id
            // encrypted; any other URL gets the raw integer. Key and salt are looked up by the
            // same URL string, so the encrypted value depends on which URL is configured.
            if (_configService.Config.GetUrl("LICENSEDATAURL").ToLower().Contains("mobile/v3"))
            {
                //Encrypt Parameter
                string plainText = _cryptoService.GetEncryptionKey(_configService.Config.GetUrl("LICENSEDATAURL"));
                byte[] saltStringBytes = _cryptoService.GetEncryptionSalt(_configService.Config.GetUrl("LICENSEDATAURL"));
                string encryptedCID = _cryptoService.Encrypt(customer.CustomerId.ToString(), plainText, saltStringBytes);
                cidDto.Add("customerId", encryptedCID);
            }
            else
            {
                cidDto.Add("customerId", customer.CustomerId);
            }

            // The debug log carries the body, which holds the encrypted id on a v3 URL.
            msg = JsonConvert.SerializeObject(cidDto, Formatting.Indented);
            _logService.LogDebug("GETCUSTOMERLIC", msg);

            try
            {
                var resultData = await webUtil.MakeWebRequest(_configService.Config.GetUrl("LICENSEDATAURL"), msg, _configService.Config.AuthString);

                if (resultData != null)
                {
                    var customerLicense = JObject.FromObject(resultData).ToObject<CustomerLicense>();

                    // The reply has no name of its own, so Name is rebuilt from the caller's first
                    // and last name joined by one space; SyncLicense later splits it on spaces.
                    customerLicense.Name = customer.FirstName + " " + customer.LastName;
                    customerLicense.IsIndividual = customer.IsIndividual;

                    // Each successful fetch also downloads and saves the hard-card image as
                    // HC_{id}.png. That call logs and swallows its own errors, so a missing card
                    // never fails the license fetch.
                    await GetHardCardReport(customer.CustomerId);
                    return customerLicense;
                }
            }
            catch (Exception e)
            {
                _logService.LogHigh("GETCUSTOMERLIC", e.Message, e);
            }

            return null;
        }

        /// <summary>
        /// Maps an order id to a customer id. The oid must parse as a 32-bit integer, because
        /// Convert.ToInt32 runs before the try and a non-numeric value throws to the caller instead
        /// of being logged. A null oid or an unset LICENSEOIDURL leaves url null, so the method
        /// returns null without sending a request.
        /// </summary>
        public async Task<string> GetCIDFromOID(string oid)
        {
            string msg = null;
            string url = null;
            JObject oidDto = new JObject();
            if (_configService.Config.GetUrl("LICENSEOIDURL") != null && oid != null)
            {
                oidDto.Add("orderId", Convert.ToInt32(oid));
                msg = JsonConvert.SerializeObject(oidDto, Formatting.Indented);

                url = _configService.Config.GetUrl("LICENSEOIDURL");
            }
            try
            {
                if (url != null)
                {
                    var resultData = await webUtil.MakeWebRequest(url, msg, _configService.Config.AuthString);

                    if (resultData != null)
                    {
                        string guestCid = _configService.Config.GuestCid;
                        var result = JObject.FromObject(resultData).ToObject<GetCustomerIdFromOidResponse>();

                        // An empty id, or the configured guest customer id, counts as no customer,
                        // so a guest order returns null just like a failed lookup.
                        if (result != null && result.CustomerId != null && result.CustomerId != "" && result.CustomerId != guestCid)
                            return result.CustomerId;
                    }
                }
            }
            catch (Exception e)
            {
                _logService.LogHigh("GetCIDFromOID", e.Message, e);
            }

            return null;
        }

        /// <summary>
        /// Sends the same request as GetCustomerLicense but takes a string id. It reshapes each
        /// license's text for display and does not set Name or fetch the hard card.
        /// </summary>
        public async Task<CustomerLicense> GetCustomerLicenseByID(string id)
        {
            string msg = null;
            JObject cidDto = new JObject();
            //Encrypt Parameter
            if (_configService.Config.GetUrl("LICENSEDATAURL").ToLower().Contains("mobile/v3"))
            {
                string plainText = _cryptoService.GetEncryptionKey(_configService.Config.GetUrl("LICENSEDATAURL"));
                byte[] saltStringBytes = _cryptoService.GetEncryptionSalt(_configService.Config.GetUrl("LICENSEDATAURL"));
                string encryptedCID = _cryptoService.Encrypt(id, plainText, saltStringBytes);
                cidDto.Add("customerId", encryptedCID);
            }
            else
            {
                cidDto.Add("customerId", id);
            }                
            msg = JsonConvert.SerializeObject(cidDto, Formatting.Indented);
            _logService.LogDebug("GETCUSTOMERLIC", msg);

            try
            {
                var resultData = await webUtil.MakeWebRequest(_configService.Config.GetUrl("LICENSEDATAURL"), msg, _configService.Config.AuthString);

                if (resultData != null)
                {
                    var customerLicense = JObject.FromObject(resultData).ToObject<CustomerLicense>();
                    foreach (var li in customerLicense.Licenses)
                    {
                        // Collapses every run of whitespace, line breaks included, into one space;
                        // "Annual  Fishing\nLicense" becomes "Annual Fishing License".
                        li.Description = Regex.Replace(li.Description, @"\s+", " ");
                        // Appends the first date range in the culture's short date format, so a
                        // Duration of "1 Year" becomes "1 Year\nDates: start - end". With license
                        // number 55 it then becomes "License #: 55\n1 Year\nDates: start - end".
                        li.Duration += string.Format("\nDates: {0:d} - {1:d}", li.StartDate, li.ExpirationDate);
                        if (li.LicenseNumber != null)
                        {
                            li.Duration = "License #: " + li.LicenseNumber + "\n" + li.Duration;
                        }

                        // A second range is appended only when both its start and its end are
                        // present; a StartDate2 on its own adds nothing.
                        if (li.StartDate2 != null)
                        {
                            if (li.ExpirationDate2 != null)
                            {
                                li.Duration = li.Duration + "\nDates: " + string.Format("{0:d} - {1:d}", li.StartDate2, li.ExpirationDate2) + " ";
                            }
                        }
                        // Licenses whose description contains "blind", in any case, are left out
                        // of the returned list. FindAll builds a new list rather than changing the
                        // one the foreach is walking, so every original entry still gets its text
                        // reshaped.
                        customerLicense.Licenses = customerLicense.Licenses.FindAll(x => !x.Description.ToLower().Contains("blind"));
                    }

                    return customerLicense;
                }
            }
            catch (Exception e)
            {
                _logService.LogHigh("GETCUSTOMERLIC", e.Message, e);
            }

            return null;
        }

        /// <summary>
        /// Encrypts the id for every URL, using the key and salt for the GETCUSTOMERWATERFOWLBLINDS
        /// URL. The reply text is parsed by WaterfowlBlinds.FromJson, and each field is then turned
        /// in place into a labelled display string.
        /// </summary>
        public async Task<List<WaterfowlBlinds>> GetWaterfowlBlinds(string id)
        {
            string msg = null;
            JObject cidDto = new JObject();

            string plainText = _cryptoService.GetEncryptionKey(_configService.Config.GetUrl("GETCUSTOMERWATERFOWLBLINDS"));
            byte[] saltStringBytes = _cryptoService.GetEncryptionSalt(_configService.Config.GetUrl("GETCUSTOMERWATERFOWLBLINDS"));
            string encryptedCID = _cryptoService.Encrypt(id, plainText, saltStringBytes);

            cidDto.Add("customerId", encryptedCID);
            msg = JsonConvert.SerializeObject(cidDto, Formatting.Indented);
            _logService.LogDebug("WATERFOWLBLINDS", msg);

            try
            {
                string url = _configService.Config.GetUrl("GETCUSTOMERWATERFOWLBLINDS");
                string auth = _configService.Config.AuthString;

                var resultData = await webUtil.MakeWebRequest(url, msg, auth);

                if (resultData != null)
                {
                    var waterfowlBlinds = WaterfowlBlinds.FromJson(resultData.ToString());
                    for (int j = 0; j < waterfowlBlinds.Count; j++)
                    {
                        // Keeps only the text before the first "T", dropping the time part of an
                        // ISO-style timestamp, and then adds the label. The fields are overwritten
                        // with display text, so the returned objects no longer hold the raw
                        // values.
                        waterfowlBlinds[j].StartDate = "Start Date: " + waterfowlBlinds[j].StartDate.Split('T').First();
                        waterfowlBlinds[j].EndDate = "End Date: " + waterfowlBlinds[j].EndDate.Split('T').First();
                        waterfowlBlinds[j].Latitude = "Latitude: " + waterfowlBlinds[j].Latitude;
                        waterfowlBlinds[j].Longitude = "Longitude: " + waterfowlBlinds[j].Longitude;
                        waterfowlBlinds[j].County = "County: " + waterfowlBlinds[j].County;
                        waterfowlBlinds[j].BodyOfWater = "Body of water: " + waterfowlBlinds[j].BodyOfWater;
                        waterfowlBlinds[j].LocationDescription = "Description: " + waterfowlBlinds[j].LocationDescription;
                    }
                    return waterfowlBlinds;
                }
            }
            catch (Exception e)
            {
                _logService.LogHigh("WATERFOWLBLINDS", e.Message, e);
            }

            return null;
        }

        #region License Storage

        /// <summary>
        /// Appends a new saved license built from a fetched CustomerLicense and writes the full
        /// list back, starting from an empty list when no file exists. Each call adds an entry with
        /// a fresh GUID as licenseId, even if the same customer is already saved;
        /// HasExistingLicense is the check for that.
        /// </summary>
        public async Task<StoredLicense> StoreLicense(CustomerLicense customerLicenseData)
        {
            List<StoredLicense> licenses;
            if (LicenseFileExists())
            {
                licenses = await GetExistingLicenses();
            }
            else
            {
                licenses = new List<StoredLicense>();
            }

            // licenseLabel starts out as the customer id. licenseData holds the card image as
            // Base64 only when there is image data and at least one license; otherwise it is null.
            // EnvironmentAdded records Test or Production from the current mode, and
            // GetCustomerIdList filters on it.
            StoredLicense license = new StoredLicense
            {
                customerId = customerLicenseData.Id.ToString(),
                licenseLabel = customerLicenseData.Id.ToString(),
                Name = customerLicenseData.Name,
                licenseId = System.Guid.NewGuid().ToString(),
                licenseData = (customerLicenseData.LicenseImageData != null && customerLicenseData.Licenses != null && customerLicenseData.Licenses.Count > 0) ? Convert.ToBase64String(customerLicenseData.LicenseImageData) : null,
                ReminderRegistered = customerLicenseData.ReminderRegistered,
                IsIndividual = customerLicenseData.IsIndividual,
                HasHardCard = customerLicenseData.HasHardCard,
                HardCardTypeID = customerLicenseData.HardCardTypeID,
                EnvironmentAdded = _configService.TestMode ? "Test" : "Production",
            };

            licenses.Add(license);
            // SaveLicenses is not awaited here, but nothing inside it awaits, so the file is
            // written before the next line runs. The tracking call then reads the saved file and
            // finds the new entry for its visitor_type.
            SaveLicenses(licenses);
            TrackTealiumEvent("add_customer", licenses, license.customerId);
            return license;
        }

        /// <summary>
        /// Removes the customer's stored harvest tags, then every saved entry with the same
        /// licenseId.
        /// </summary>
        public async Task DeleteLicense(StoredLicense license)
        {
            DeleteHarvestTagsForLicense(license);
            var licenses = await GetExistingLicenses();
            licenses.RemoveAll(x => x.licenseId == license.licenseId);

            // Tracking runs before the save, so the file it reads still holds the removed entry
            // and the visitor_type lookup finds it. Saving first would leave that lookup without a
            // match, and the event would be dropped after a logged error.
            TrackTealiumEvent("remove_customer", licenses, license.customerId);

            await SaveLicenses(licenses);
        }

        /// <summary>
        /// Returns false without reading when the file is absent, so GetExistingLicenses is only
        /// reached once the file exists.
        /// </summary>
        public async Task<Boolean> ExistingLicenses()
        {
            if (!LicenseFileExists())
            {
                return false;
            }
            var licenses = await GetExistingLicenses();
            if (licenses.Any())
                return true;
            else
                return false;
        }

        /// <summary>
        /// Refreshes one saved license from the server and saves it. The stored name is split on
        /// spaces and only the first and last pieces are sent, so "First Middle Last" goes out as
        /// "First" and "Last"; the stored Name itself is never changed. customerId must be numeric.
        /// Any error is reported to App Center Crashes, and the license is returned as it stands at
        /// that point.
        /// </summary>
        public async Task<StoredLicense> SyncLicense(StoredLicense license)
        {
            try
            {
                string[] splitName = license.Name.Split(new char[] { ' ' });
                CustomerInfo customerInfo = new CustomerInfo
                {
                    FirstName = splitName.First(),
                    LastName = splitName.Last(),
                    CustomerId = Convert.ToInt32(license.customerId),
                    IsIndividual = license.IsIndividual,
                };

                var customerLicenseData = await GetCustomerLicense(customerInfo);
                // No reply, or a response carrying an errorCode, returns null and leaves the stored
                // license untouched.
                if(customerLicenseData == null || !string.IsNullOrEmpty(customerLicenseData.errorCode))
                {
                    return null;
                }

                // Fetches the card image again for the stored id, before that id is replaced
                // below.
                await GetHardCardReport(Convert.ToInt32(license.customerId));

                // The id the server reports replaces the stored one, so after a merge the entry
                // carries whatever id the server now returns.
                license.customerId = customerLicenseData.Id.ToString();
                // Image data is kept only when at least one license exists; otherwise it is
                // cleared to null, so an earlier image does not remain.
                if (customerLicenseData?.LicenseImageData != null && customerLicenseData?.Licenses.Count > 0)
                {
                    license.licenseData = Convert.ToBase64String(customerLicenseData.LicenseImageData);
                }
                else
                {
                    license.licenseData = null;
                }

                license.HasHardCard = customerLicenseData.HasHardCard;
                license.HardCardTypeID = customerLicenseData.HardCardTypeID;

                // UpdateLicense finds the entry by licenseId rather than customerId, so the id
                // change above updates the existing entry instead of adding a new one.
                await UpdateLicense(license);
                customerLicenseData = null;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }

            return license;
        }

        /// <summary>
        /// Joins the ids of licenses added in Production with commas and skips Test entries. For
        /// 101 (Production), 202 (Test) and 303 (Production) it returns "101,303"; an empty list
        /// gives "".
        /// </summary>
        private string GetCustomerIdList(List<StoredLicense> allLicenses)
        {
            string result = "";

            for (int i = 0; i < allLicenses.Count; i++)
            {
                var license = allLicenses[i];
                if (license.EnvironmentAdded == "Production")
                {
                    result += license.customerId;
                    result += ",";
                }
            }

            return result.TrimEnd(',');
        }

        /// <summary>
        /// Sends an analytics event through the default Tealium instance. It is async void, so
        /// callers cannot await it; every error is caught and logged here. visitor_type comes from
        /// the saved file, not from the list passed in, which only feeds synced_customer_ids.
        /// </summary>
        public async void TrackTealiumEvent(string eventName, List<StoredLicense> storedLicenses, string customerId)
        {
            try
            {
                // Takes the first saved entry with this customer id. If there is none, visitorType
                // is null, reading EnvironmentAdded throws, and the event is skipped after a
                // logged error.
                var visitorType = (await GetExistingLicenses()).Where(x => x.customerId == customerId).FirstOrDefault();


                var environment = _configService.TestMode ? "Test" : "Production";
                var customerIds = GetCustomerIdList(storedLicenses);
                var client = TealiumConsts.DefaultInstance;
                client.TrackEvent(eventName, new Dictionary<string, object>
                {
                    { "tealium_event", eventName },
                    { "app_environment", environment },
                    { "synced_customer_ids", customerIds },
                    { "customerId", customerId },
                    { "visitor_type", visitorType.EnvironmentAdded },
                });
            }
            catch (Exception e)
            {
                _logService.LogHigh("TrackTealiumEvent", e.Message, e);
            }
        }

        /// <summary>
        /// Copies the editable fields onto the saved entry with the same licenseId and rewrites the
        /// file. IsIndividual and EnvironmentAdded are not copied, so they keep their stored
        /// values. An unknown licenseId changes nothing and writes nothing.
        /// </summary>
        public async Task UpdateLicense(StoredLicense license)
        {
            var licenses = await GetExistingLicenses();
            var licenseToUpdate = licenses.Where(x => x.licenseId == license.licenseId).FirstOrDefault();

            if (licenseToUpdate != null)
            {
                licenseToUpdate.customerId = license.customerId;
                licenseToUpdate.Name = license.Name;
                licenseToUpdate.isPrimaryUser = license.isPrimaryUser;
                licenseToUpdate.licenseData = license.licenseData;
                licenseToUpdate.licenseLabel = license.licenseLabel;
                licenseToUpdate.ReminderRegistered = license.ReminderRegistered;
                licenseToUpdate.HasHardCard = license.HasHardCard;
                licenseToUpdate.HardCardTypeID = license.HardCardTypeID;
                licenseToUpdate.HardCardDisplayDefault = license.HardCardDisplayDefault;

                await SaveLicenses(licenses);
            }
        }

        public async Task UpdatePrimaryUser(StoredLicense license)
        {
            var licenses = await GetExistingLicenses();
            // Select is lazy, and ToList forces it to run, so every entry's flag is cleared. The
            // entries are the same objects held in licenses, so the list saved below carries the
            // cleared flags.
            licenses.Select(l =>
            {
                l.isPrimaryUser = false;
                return l;
            }).ToList();

            var licenseToUpdate = licenses.Where(x => x.licenseId == license.licenseId).FirstOrDefault();

            // When the licenseId is not among the saved entries, nothing is written, so the
            // earlier primary keeps its flag on disk even though it was cleared in memory.
            if (licenseToUpdate != null)
            {
                var deviceId = CrossDeviceInfo.Current.Id;
                TrackTealiumEvent("PrimarySetUser", licenses, license.customerId);
                licenseToUpdate.isPrimaryUser = true;
                await SaveLicenses(licenses);
            }

            // This message is sent whether or not the license was found among the saved entries.
            MessagingCenter.Send<Object, StoredLicense>(this, "BrazeLogNewPrimaryUser", license);
        }

        /// <summary>
        /// Returns the first entry flagged as primary user, or null when no entry has the flag.
        /// </summary>
        public async Task<StoredLicense> GetPrimaryUser()
        {
            var licenses = await GetExistingLicenses();
            if (licenses != null)
                return licenses.Where(x => x.isPrimaryUser).FirstOrDefault();

            return null;
        }

        /// <summary>
        /// Only the first saved entry with the old id is changed. The new id is set on the loaded
        /// copy, and SyncLicense then refreshes it and saves it through UpdateLicense. If the sync
        /// returns early without saving, the file keeps the old id.
        /// </summary>
        public async Task UpdateMergedCustomer(int oldCustomerId, int newCustomerId)
        {
            string oldCidString = oldCustomerId.ToString();

            var licenses = await GetExistingLicenses();

            var licenseToUpdate = licenses.Where(x => x.customerId == oldCidString).FirstOrDefault();

            if (licenseToUpdate != null)
            {
                licenseToUpdate.customerId = newCustomerId.ToString();
                await SyncLicense(licenseToUpdate);
            }
        }

        /// <summary>
        /// Writes the whole list as JSON to the license file on every platform. On iOS the same
        /// text is also stored under "SavedLicenses" in the standard user defaults, so both copies
        /// match after each save.
        /// </summary>
        private async Task SaveLicenses(List<StoredLicense> licenses)
        {
            string json = JsonConvert.SerializeObject(licenses);

            if (Device.RuntimePlatform == Device.iOS)
            {
                NSUserDefaults.StandardUserDefaults.SetString(json, "SavedLicenses");
            }

            DependencyService.Get<IFileService>().SaveFile(licenseFileName, json);
        }

        /// <summary>
        /// Copies the current license file text into platform settings: on iOS into user defaults
        /// under "SavedLicenses", and elsewhere into the settings key "StoredLicenseMigration". It
        /// is static, so it runs without a service instance.
        /// </summary>
        public static void SaveLicenseToUserDefaults()
        {
            var json = DependencyService.Get<IFileService>().LoadFile(licenseFileNameStatic);

            if (Device.RuntimePlatform == Device.iOS)
            {
                NSUserDefaults.StandardUserDefaults.SetString(json, "SavedLicenses");
            }
            else
            {
                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("StoredLicenseMigration", json);
            }
        }

        /// <summary>
        /// Loads and deserializes the whole list on every call, with no cache, so each caller gets
        /// fresh objects and changes last only through SaveLicenses. ExistingLicenses and
        /// HasExistingLicense check LicenseFileExists first; the other callers read without that
        /// check.
        /// </summary>
        public async Task<List<StoredLicense>> GetExistingLicenses()
        {
            string json = DependencyService.Get<IFileService>().LoadFile(licenseFileName);

            var licenses = JsonConvert.DeserializeObject<List<StoredLicense>>(json);

            return licenses;
        }

        public static List<StoredLicense> GetExistingLicensesStatic()
        {
            string json = DependencyService.Get<IFileService>().LoadFile(licenseFileNameStatic);

            var licenses = JsonConvert.DeserializeObject<List<StoredLicense>>(json);

            return licenses;
        }

        /// <summary>
        /// Reads the same file into the smaller StoredLicenseMini shape. Newtonsoft ignores stored
        /// properties that shape lacks and matches names case-insensitively, so its CustomerId
        /// reads the stored customerId.
        /// </summary>
        public async Task<List<StoredLicenseMini>> GetExistingLicensesMini()
        {
            string json = DependencyService.Get<IFileService>().LoadFile(licenseFileName);

            var licenses = JsonConvert.DeserializeObject<List<StoredLicenseMini>>(json);

            return licenses;
        }

        private Boolean LicenseFileExists()
        {
            return DependencyService.Get<IFileService>().FileExists(licenseFileName);
        }

        /// <summary>
        /// Uses an exact, case-sensitive string comparison of the customer id, and returns false
        /// when the file is missing or the list is empty.
        /// </summary>
        public async Task<Boolean> HasExistingLicense(string CustomerId)
        {
            if (!LicenseFileExists())
            {
                return false;
            }
            var licenses = await GetExistingLicensesMini();
            if (licenses.Any())
                return licenses.Any(x => x.CustomerId == CustomerId);
            else
                return false;
        }
        #endregion

        #region HardCard

        /// <summary>
        /// The CUSTOMERHARDCARD URL is a format string that takes the id as {0}. The downloaded
        /// image is saved as HC_{id}.png, for example HC_12345.png. Errors are logged and not
        /// rethrown.
        /// </summary>
        public async Task GetHardCardReport(int customerId)
        {
            try
            {

                var hardCardUrl = _configService.Config.Urls["CUSTOMERHARDCARD"];

                var image = await GetImage(string.Format(hardCardUrl, customerId), _configService.Config.AuthString);

                DependencyService.Get<IFileService>().SaveFileObject(string.Format("HC_{0}.png", customerId), image);
            }

            catch (Exception e)
            {
                _logService.LogHigh("GETHARDCARDREPORT", e.Message, e);
            }

            return;
        }

        /// <summary>
        /// Builds one HardCard for each saved license that has HasHardCard set. Ordering by the
        /// bool flag descending puts the default-display card first, because true sorts after
        /// false. The method first refreshes the card-type list and images, then fetches
        /// demographics and the license report for each license, builds the QR text and renders the
        /// back image. Each such license needs HardCardTypeID set, because .Value is read.
        /// </summary>
        public async Task<List<HardCard>> GetCustomerHardCards()
        {
            var hardCardPics = new List<HardCard>();
            await GetHardCardTypes();

            var storedLicenses = await GetExistingLicenses();

            foreach (var license in storedLicenses.Where(x => x.HasHardCard).OrderByDescending(x => x.HardCardDisplayDefault))
            {
                var demographics = await GetCustomerDemographics(license.customerId);
                var reports = await GetHardCardLicenseReport(license.customerId);

                // get barcode
                var encryptBarcode = _configService.Config.LicensingConfig.EncryptBarcode;
                // With EncryptBarcode on, the QR code holds the encoded id; otherwise it holds
                // plain text of the form "12345, First Last".
                var customerInfo = encryptBarcode ? EncryptBarcode(Convert.ToInt32(license.customerId)) : license.customerId + ", " + license.Name;
                var barcode = CreateQRCode(customerInfo);

                var backImage = await GetHardCardBack(license.HardCardTypeID.Value);
                var bitmaps = new List<SKBitmap>();
                // The back image is decoded, drawn at full size onto a transparent surface of the
                // same size and re-encoded as PNG. The text columns built below are kept beside
                // it, not drawn onto it.
                var backPic = SKBitmap.Decode(backImage);
                using (var surface = SKSurface.Create(new SKImageInfo(backPic.Width, backPic.Height)))
                {
                    var canvas = surface.Canvas;

                    canvas.Clear(SKColors.Transparent);
                    canvas.DrawBitmap(backPic, SKRect.Create(0, 0, backPic.Width, backPic.Height), null);
                    SKImage snapshot = surface.Snapshot();

                    SKData d = snapshot.Encode(SKEncodedImageFormat.Png, 100);

                    // Builds three parallel columns, each with a header line and one line per
                    // report in the same order. Two reports A and B give "Item:\nA\nB\n", with
                    // matching start and renew dates in short date format.
                    var effectiveDates = "Item:\n";
                    var startDates = "Since:\n";
                    var renewDates = "Renew By:\n";

                    foreach (var report in reports)
                    {
                        effectiveDates += report.LicenseType + "\n";
                        startDates += string.Format("{0:d}\n", report.StartDate);
                        renewDates += string.Format("{0:d}\n", report.ExpireDate);
                    }

                    hardCardPics.Add(new HardCard
                    {
                        CustomerId = Convert.ToInt32(license.customerId),
                        HardCardFront = ImageSource.FromStream(() => new MemoryStream(GetHardCardFront(license.HardCardTypeID.Value).Result)),
                        HardCardBack = ImageSource.FromStream(() => new MemoryStream(d.ToArray())),
                        CustomerName = demographics.FirstName + " " + demographics.LastName,
                        LicenseDetails = effectiveDates,
                        ExpirationDetails = startDates,
                        RenewDetails = renewDates,
                        CustomerInfo = customerInfo,
                        Barcode = barcode,
                        CustomerDetails = GetCustomerDetailsString(license, demographics),
                    });
                }
            }

            return hardCardPics;
        }

        /// <summary>
        /// Builds the customer line "{label}: {id} {first letter of Gender}", for example
        /// "Customer: 12345 M", plus " DOB: date" when that is configured. Gender must be a
        /// non-empty string, since its first character is read. The hunter-safety part is added
        /// only when Certifications is present, and it depends on the display mode, compared
        /// case-insensitively; a mode that matches no case adds nothing.
        /// </summary>
        private string GetCustomerDetailsString(StoredLicense license, CustomerDemographics demographics)
        {
            var safetyDisplay = _configService.Config.HardCardHunterSafetyDisplay;
            var customerString = string.Format("{0}: {1} {2}", _configService.Config.HardCardCustomerLabel, license.customerId, demographics.Gender[0]);
            if (_configService.Config.ShowHardCardDob)
            {
                customerString += string.Format(" DOB: {0:d}", demographics.BirthDate);
            }
            if (demographics.Certifications != null)
            {
                switch (safetyDisplay.ToLower())
                {
                    // "yes/no" adds " Hunter Ed: Y" only when a certificate identifier exists, and
                    // adds nothing otherwise.
                    case "yes/no":
                        if (demographics.Certifications.CertificateIdentifier != null)
                        {
                            customerString += " Hunter Ed: Y";
                        }
                        break;
                    // "status": a type 1 certificate with an identifier shows that identifier, and
                    // type 6 shows " Military". Otherwise an age of 30 or under, 30 included,
                    // shows " Apprentice", and any older age shows " Age Exempt".
                    case "status":
                        if (demographics.Certifications.CertificateIdentifier != null && demographics.Certifications.CertificationTypeId == 1)
                        {
                            customerString += string.Format(" {0}", demographics.Certifications.CertificateIdentifier);
                        }
                        else if (demographics.Certifications.CertificationTypeId == 6)
                        {
                            customerString += " Military";
                        }
                        else if (demographics.GetAge() <= 30)
                        {
                            customerString += " Apprentice";
                        }
                        else
                        {
                            customerString += " Age Exempt";
                        }
                        break;
                    // "number" appears only when the identifier is non-empty, with the issuing
                    // state in brackets when it is known, for example " 123 (ST)".
                    case "number":
                        if (demographics.Certifications.CertificateIdentifier != null && demographics.Certifications.CertificateIdentifier != "")
                        {
                            if (demographics.Certifications.StateCertificationIssued != null)
                            {
                                // Include state code
                                customerString += string.Format(" {0} ({1})", demographics.Certifications.CertificateIdentifier, demographics.Certifications.StateCertificationIssued);
                            }
                            else {
                                customerString += string.Format(" {0}", demographics.Certifications.CertificateIdentifier);
                            }
                        }
                        break;
                    // "date" adds the issue date in short date format, even when the other
                    // certificate fields are empty.
                    case "date":
                        customerString += string.Format(" {0:d}", demographics.Certifications.DateCertificationIssued);
                        break;
                }
            }

            return customerString;
        }

        /// <summary>
        /// Runs only when hard cards are enabled. When a reply arrives, the full type list replaces
        /// the cached file and every type's front and back images are downloaded again. With no
        /// reply or an error, the existing cache stays as it was.
        /// </summary>
        public async Task GetHardCardTypes()
        {
            try
            {
                var url = string.Empty;
                if (_configService.Config.ShowHardCard)
                {
                    url = _configService.Config.Urls["HARDCARDTYPES"];
                    var resultData = await webUtil.MakeWebRequest(url, _configService.Config.AuthString, 2);
                    if (resultData != null)
                    {
                        var hardCardTypes = JsonConvert.DeserializeObject<List<HardCardType>>(resultData.ToString());
                        await SaveHardCardTypes(hardCardTypes);
                        await UpdateHardCardImages();
                    }
                }
            }
            catch(Exception e)
            {
                _logService.LogHigh("GETHARDCARDTYPES", e.Message, e);
            }
        }

        /// <summary>
        /// Posts the encrypted id under "customerID", with a capital ID unlike the other calls. On
        /// any failure it returns the blank CustomerDemographics created at the start instead of
        /// null, so callers read empty fields rather than check for null.
        /// </summary>
        public async Task<CustomerDemographics> GetCustomerDemographics(string id)
        {
            var demographics = new CustomerDemographics();

            var url = _configService.Config.Urls["GETCUSTOMERDEMOGRAPHICS"];
            string plainText = _cryptoService.GetEncryptionKey(_configService.Config.GetUrl("GETCUSTOMERDEMOGRAPHICS"));
            byte[] saltStringBytes = _cryptoService.GetEncryptionSalt(_configService.Config.GetUrl("GETCUSTOMERDEMOGRAPHICS"));
            string encryptedCID = _cryptoService.Encrypt(id, plainText, saltStringBytes);

            var auth = _configService.Config.AuthString;

            try
            {
                JObject cidDto = new JObject();
                cidDto.Add("customerID", encryptedCID);
                var msg = JsonConvert.SerializeObject(cidDto, Formatting.Indented);
                _logService.LogDebug("GETCUSTOMERDEMOGRAPHICS", msg);
                var client = new WebUtilities();
                var resultData = await client.MakeWebRequest(url, msg, auth);

                demographics = JObject.FromObject(resultData).ToObject<CustomerDemographics>();
            }

            catch (Exception e)
            {
                _logService.LogHigh("GETCUSTOMERDEMOGRAPHICS", e.Message, e);
            }

            return demographics;
        }

        /// <summary>
        /// Fetches the license report for one customer and drops repeats by LicenseId, keeping the
        /// first occurrence in reply order; LicenseIds 7, 7, 9 give the reports for the first 7 and
        /// for 9. Returns null on any failure.
        /// </summary>
        public async Task<HardCardLicenseReport[]> GetHardCardLicenseReport(string id)
        {
            HardCardLicenseReport[] reports = null;

            var url = _configService.Config.Urls["GETHARDCARDLICENSEREPORT"];
            var auth = _configService.Config.AuthString;

            try
            {
                JObject cidDto = new JObject();
                string plainText = _cryptoService.GetEncryptionKey(_configService.Config.GetUrl("GETHARDCARDLICENSEREPORT"));
                byte[] saltStringBytes = _cryptoService.GetEncryptionSalt(_configService.Config.GetUrl("GETHARDCARDLICENSEREPORT"));
                string encryptedCID = _cryptoService.Encrypt(id, plainText, saltStringBytes);
                cidDto.Add("customerID", encryptedCID);
                var msg = JsonConvert.SerializeObject(cidDto, Formatting.Indented);
                _logService.LogDebug("GETHARDCARDLICENSEREPORT", msg);
                var client = new WebUtilities();
                var resultData = await client.MakeWebRequest(url, msg, auth);

                var allReports = HardCardLicenseReport.FromJson(resultData.ToString());
                var uniqueReports = new List<HardCardLicenseReport>();
                var licenseIdsInUse = new List<long>();
                foreach(var report in allReports)
                {
                    if(!licenseIdsInUse.Contains(report.LicenseId))
                    {
                        uniqueReports.Add(report);
                    }
                    licenseIdsInUse.Add(report.LicenseId);
                }
                reports = uniqueReports.ToArray();
            }

            catch (Exception e)
            {
                _logService.LogHigh("GETHARDCARDLICENSEREPORT", e.Message, e);
            }

            return reports;
        }

        /// <summary>
        /// Builds a 150×150 QR code view with no margin that fills its layout space; the text is
        /// encoded exactly as given.
        /// </summary>
        public ZXingBarcodeImageView CreateQRCode(string customerInfo)
        {
            var barcodeImageView = new ZXingBarcodeImageView();
            barcodeImageView.HorizontalOptions = LayoutOptions.FillAndExpand;
            barcodeImageView.VerticalOptions = LayoutOptions.FillAndExpand;
            barcodeImageView.AutomationId = "zxingBarcodeImageView";
            barcodeImageView.BarcodeFormat = ZXing.BarcodeFormat.QR_CODE;
            barcodeImageView.BarcodeOptions.Width = 150;
            barcodeImageView.BarcodeOptions.Height = 150;
            barcodeImageView.BarcodeOptions.Margin = 0;
            barcodeImageView.BarcodeValue = customerInfo;
            return barcodeImageView;
        }

        /// <summary>
        /// Encodes the id in four steps: XOR with a fixed integer, write the result as decimal text
        /// (a negative result keeps its minus sign), take the Base64 of that text's UTF-8 bytes,
        /// then reverse the characters. For the text "123", Base64 gives "MTIz" and the reversed
        /// result is "zITM". The result goes into the configured EncryptionFormat at {0}, or is
        /// used as it stands when no format is set.
        /// </summary>
        private string EncryptBarcode(int customerId)
        {
            int xorKey = 161582093;
            int encrypted = customerId ^ xorKey;
            string encoded = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(encrypted.ToString()));
            //string character array
            var charArray = encoded.ToCharArray();

            //reverse the array
            Array.Reverse(charArray);
            var encryptedString = new string(charArray);

            return string.Format(!string.IsNullOrEmpty(_configService.Config.LicensingConfig.EncryptionFormat) ? _configService.Config.LicensingConfig.EncryptionFormat : "{0}", encryptedString);
        }

        /// <summary>
        /// Overwrites the card-type cache with the full list just fetched.
        /// </summary>
        private async Task SaveHardCardTypes(List<HardCardType> hardCardTypes)
        {
            string json = JsonConvert.SerializeObject(hardCardTypes);

            DependencyService.Get<IFileService>().SaveFile(hardCardTypesFileName, json);
        }

        /// <summary>
        /// Read fresh from the file on each call; UpdateHardCardImages takes a null result to mean
        /// no cache exists yet.
        /// </summary>
        public async Task<List<HardCardType>> GetExistingHardCardTypes()
        {
            string json = DependencyService.Get<IFileService>().LoadFile(hardCardTypesFileName);

            var hardCardTypes = JsonConvert.DeserializeObject<List<HardCardType>>(json);

            return hardCardTypes;
        }

        /// <summary>
        /// Returns the cached front image bytes for a type. If the type is not in the cache, or
        /// either of its URLs is an empty string, the first type marked IsDefault is used instead.
        /// With no default type, reading the file name fails inside the try, is logged, and null is
        /// returned. An empty or missing cache also gives null.
        /// </summary>
        public async Task<byte[]> GetHardCardFront(int typeId)
        {
            try
            {

                var hardCardTypes = await GetExistingHardCardTypes();

                if(hardCardTypes != null && hardCardTypes.Count > 0)
                {
                    var hardCardType = hardCardTypes.FirstOrDefault(x => x.HardCardTypeID == typeId);

                    if(hardCardType == null || hardCardType.PrintSideUrl == "" || hardCardType.FrontSideUrl == "")
                    {
                        int? defaultTypeId = null;
                        foreach (var type in hardCardTypes)
                        {
                            if (type.IsDefault)
                            {
                                defaultTypeId = type.HardCardTypeID;
                                hardCardType = hardCardTypes.FirstOrDefault(x => x.HardCardTypeID == defaultTypeId);
                                break;
                            }
                        }
                    }

                    var image = DependencyService.Get<IFileService>().LoadFileBytes(hardCardType.FrontSideFileName);

                    return image;
                }
            }
            catch(Exception e)
            {
                _logService.LogHigh("GETHARDCARDFRONT", e.Message, e);
            }

            return null;
        }

        /// <summary>
        /// Picks the type the same way as GetHardCardFront, but returns the print-side image bytes.
        /// </summary>
        public async Task<byte[]> GetHardCardBack(int typeId)
        {
            try
            {
                var hardCardTypes = await GetExistingHardCardTypes();

                if (hardCardTypes != null && hardCardTypes.Count > 0)
                {
                    var hardCardType = hardCardTypes.FirstOrDefault(x => x.HardCardTypeID == typeId);

                    if (hardCardType == null || hardCardType.PrintSideUrl == "" || hardCardType.FrontSideUrl == "")
                    {
                        int? defaultTypeId = null;
                        foreach (var type in hardCardTypes)
                        {
                            if (type.IsDefault)
                            {
                                defaultTypeId = type.HardCardTypeID;
                                hardCardType = hardCardTypes.FirstOrDefault(x => x.HardCardTypeID == defaultTypeId);
                                break;
                            }
                        }
                    }

                    var image = DependencyService.Get<IFileService>().LoadFileBytes(hardCardType.PrintSideFileName);

                    return image;
                }
            }
            catch (Exception e)
            {
                _logService.LogHigh("GETHARDCARDBACK", e.Message, e);
            }

            return null;
        }

        /// <summary>
        /// Downloads the front and print-side images for every cached type, without auth, and saves
        /// them under the type's file names. A failed download leaves any earlier file in place.
        /// With no cache yet it fetches the type list first, and that fetch calls back into this
        /// method once the list is saved.
        /// </summary>
        public async Task UpdateHardCardImages()
        {
            if (_configService.Config.ShowHardCard)
            {

                var hardCardTypes = await GetExistingHardCardTypes();

                if (hardCardTypes == null)
                {
                    await GetHardCardTypes();
                    hardCardTypes = await GetExistingHardCardTypes();
                }

                foreach (var hardCardType in hardCardTypes)
                {
                    //front
                    var image = await GetImage(hardCardType.FrontSideUrl, "");
                    if (image != null)
                    {
                        DependencyService.Get<IFileService>().SaveFileObject(hardCardType.FrontSideFileName, image);
                    }

                    // back
                    image = await GetImage(hardCardType.PrintSideUrl, "");
                    if (image != null)
                    {
                        DependencyService.Get<IFileService>().SaveFileObject(hardCardType.PrintSideFileName, image);
                    }
                }
            }
        }

        /// <summary>
        /// Requests the customer's hard-card URL and reads an integer from the "Hco-Tbl" response
        /// header. Returns -1 when the status is not 200, the header is missing, or any error
        /// occurs; errors are logged under GETIMAGE. A given auth string is used as the
        /// Authorization scheme value exactly as it is.
        /// </summary>
        public async Task<int> GetHardCardStatus(string customerid, string auth = "")
        {
            var http = new HttpClient(new NativeMessageHandler());
            var url = string.Format(_configService.Config.Urls["CUSTOMERHARDCARD"], customerid);
            if (!String.IsNullOrEmpty(auth))
            {
                http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(auth);
            }

            try
            {
                using (HttpResponseMessage response = await http.GetAsync(url))
                {
                    if ((int)response.StatusCode == (int)HttpStatusCode.OK && response.Headers.Contains("Hco-Tbl"))
                    {
                        IEnumerable<string> hdrValues;
                        response.Headers.TryGetValues("Hco-Tbl", out hdrValues);

                        if (hdrValues != null)
                        {
                            // Only the first header value is read. A non-numeric value throws, is
                            // logged, and the method returns -1.
                            var hardCardStatus = Convert.ToInt32(hdrValues.First());
                            return hardCardStatus;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logService.LogHigh("GETIMAGE", e.Message, e);
            }
            return -1;
        }

        /// <summary>
        /// Returns the body bytes of a 200 response and null for any other status or error; errors
        /// are logged. Each call creates its own HttpClient on the native handler.
        /// </summary>
        private async Task<byte[]> GetImage(string url, string auth = "")
        {
            var http = new HttpClient(new NativeMessageHandler());
            if (!String.IsNullOrEmpty(auth))
            {
                http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(auth);
            }

            try
            {
                using (HttpResponseMessage response = await http.GetAsync(url))
                {
                    if ((int)response.StatusCode == (int)HttpStatusCode.OK)
                    {
                        var image = await response.Content.ReadAsByteArrayAsync();
                        return image;
                    }
                }
            }
            catch (Exception e)
            {
                _logService.LogHigh("GETIMAGE", e.Message, e);
            }

            return null;
        }

        /// <summary>
        /// Flags the entries with this customer id as the default display and clears the flag on
        /// all others, then saves each entry through UpdateLicense. Each of those calls reloads and
        /// rewrites the whole file, so n saved licenses cost n reads and n writes, and the final
        /// file holds every flag. An id that matches nothing leaves all flags false.
        /// </summary>
        public async Task SetDefaultHardCard(string id)
        {
            var licenses = await GetExistingLicenses();

            foreach (var license in licenses)
            {
                if (license.customerId == id)
                {
                    license.HardCardDisplayDefault = true;
                }
                else
                {
                    license.HardCardDisplayDefault = false;
                }
            }

            foreach (var license in licenses)
            {
                await UpdateLicense(license);
            }
        }

        #endregion

        #region Harvest Tags

        /// <summary>
        /// Returns null without sending a request when HARVESTTAGSURL is blank. speciesId goes into
        /// the body even when it is null, as a JSON null. A reply that maps to no result object
        /// also gives null, through the ?. on HarvestTags.
        /// </summary>
        public async Task<List<HarvestTag>> GetCustomerHarvestTags(string customerId, int? speciesId = null)
        {
            var harvestTagsUrl = _configService.Config.GetUrl("HARVESTTAGSURL");
            if (string.IsNullOrWhiteSpace(harvestTagsUrl))
            {
                return null;
            }

            JObject requestObject = new JObject();
            string plainText = _cryptoService.GetEncryptionKey(_configService.Config.GetUrl("HARVESTTAGSURL"));
            byte[] saltStringBytes = _cryptoService.GetEncryptionSalt(_configService.Config.GetUrl("HARVESTTAGSURL"));
            string encryptedCustomerId = _cryptoService.Encrypt(customerId, plainText, saltStringBytes);
            requestObject.Add("customerId", encryptedCustomerId);
            requestObject.Add("speciesId", speciesId);

            string msg = JsonConvert.SerializeObject(requestObject, Formatting.Indented);
            _logService.LogDebug("GETCUSTOMERTAGS", msg);

            try
            {
                var response = await webUtil.MakeWebRequest(harvestTagsUrl, msg, _configService.Config.AuthString);

                if (response != null)
                {
                    var harvestTags = JObject.FromObject(response).ToObject<HarvestTagsResult>()?.HarvestTags;
                    return harvestTags;
                }
            }
            catch (Exception e)
            {
                _logService.LogHigh("GETCUSTOMERTAGS", e.Message, e);
            }

            return null;
        }

        /// <summary>
        /// Sends the same request without speciesId and adds the display strings "Deadline: date"
        /// and "Submitted: date" to each tag. A reply that maps to no result throws inside the try,
        /// is logged, and null is returned.
        /// </summary>
        public async Task<List<HarvestTag>> GetCustomerHarvestTagsForNativePage(string customerId)
        {
            var harvestTagsUrl = _configService.Config.GetUrl("HARVESTTAGSURL");
            if (string.IsNullOrWhiteSpace(harvestTagsUrl))
            {
                return null;
            }

            JObject requestObject = new JObject();
            string plainText = _cryptoService.GetEncryptionKey(_configService.Config.GetUrl("HARVESTTAGSURL"));
            byte[] saltStringBytes = _cryptoService.GetEncryptionSalt(_configService.Config.GetUrl("HARVESTTAGSURL"));
            string encryptedCustomerId = _cryptoService.Encrypt(customerId, plainText, saltStringBytes);
            requestObject.Add("customerId", encryptedCustomerId);


            string msg = JsonConvert.SerializeObject(requestObject, Formatting.Indented);
            _logService.LogDebug("GETCUSTOMERTAGS", msg);

            try
            {
                var response = await webUtil.MakeWebRequest(harvestTagsUrl, msg, _configService.Config.AuthString);

                if (response != null)
                {
                    var result = JObject.FromObject(response).ToObject<HarvestTagsResult>();
                    foreach(var t in result.HarvestTags)
                    {
                        t.TagDeadlineString = string.Format("Deadline: {0:d}", t.TagDeadline);
                        t.DateCompletedString = string.Format("Submitted: {0:d}", t.DateCompleted);
                    }
                    return result?.HarvestTags;
                }
            }
            catch (Exception e)
            {
                _logService.LogHigh("GETCUSTOMERTAGS", e.Message, e);
            }

            return null;
        }

        /// <summary>
        /// Rebuilds the tag file from the server for every saved customer. One list gathers the
        /// tags of all customers, so the file ends up holding every tag fetched in this run. A
        /// customer whose fetch fails or returns no tags adds nothing. If no tag is fetched at all,
        /// the file is not written and the old tags stay.
        /// </summary>
        public async Task RefreshHarvestTags()
        {
            var tags = new List<StoredHarvestTag>();

            if (!string.IsNullOrWhiteSpace(_configService.Config.GetUrl("HARVESTTAGSURL")))
            {
                var licenses = await GetExistingLicensesMini();
                if (licenses != null)
                {
                    foreach (var license in licenses)
                    {
                        var harvestTags = await GetCustomerHarvestTags(license.CustomerId);
                        if (harvestTags != null && harvestTags.Count > 0)
                        {
                            foreach (var whTag in harvestTags)
                            {
                                tags.Add(new StoredHarvestTag(license.CustomerId, whTag));
                                // The file is rewritten with the growing list after each added
                                // tag, so a run cut short still leaves every tag gathered up to
                                // that point.
                                await SaveHarvestTags(tags);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends a new entry without checking for an existing entry with the same tag.
        /// </summary>
        private void AddUpdateTag(string customerId, HarvestTag tag, List<StoredHarvestTag> tags)
        {
            tags.Add(new StoredHarvestTag(customerId, tag));
        }

        /// <summary>
        /// Returns null, not an empty list, when the file text is empty or whitespace, so callers
        /// check for null.
        /// </summary>
        public List<StoredHarvestTag> GetExistingHarvestTags()
        {
            List<StoredHarvestTag> tags = null;
            string json = DependencyService.Get<IFileService>().LoadFile(harvestTagFileName);
            if (!string.IsNullOrWhiteSpace(json))
            {
                tags = JsonConvert.DeserializeObject<List<StoredHarvestTag>>(json);
            }

            return tags;
        }

        private async Task SaveHarvestTags(List<StoredHarvestTag> tags)
        {
            string json = JsonConvert.SerializeObject(tags);
            DependencyService.Get<IFileService>().SaveFile(harvestTagFileName, json);
        }

        /// <summary>
        /// Drops every stored tag that belongs to the license's customer id and saves the rest;
        /// when no tags are stored, nothing is written.
        /// </summary>
        private async Task DeleteHarvestTagsForLicense(StoredLicense license)
        {
            var tags = GetExistingHarvestTags();
            if (tags != null)
            {
                tags.RemoveAll(x => x.CustomerId == license.customerId);
                await SaveHarvestTags(tags);
            }
        }

        /// <summary>
        /// Records a tag's submission state. Pending is set as given, and the confirmation number
        /// comes from the record, or is null when there is no record. Notched is true exactly when
        /// that number is non-empty, and NotchedDate is then taken from the record. TagUpdateEvent
        /// is published even when the tag id is not found.
        /// </summary>
        public async Task UpdateHarvestTag(int id, bool pending, GameCheckRecord record = null)
        {
            var tags = GetExistingHarvestTags();
            var tag = tags?.FirstOrDefault(x => x.Id == id);
            if (tag != null)
            {
                tag.Pending = pending;
                tag.ConfirmationNumber = record?.ConfirmationNumber;
                tag.Notched = !string.IsNullOrEmpty(tag.ConfirmationNumber);
                if (tag.Notched)
                {
                    tag.NotchedDate = record.CreateDate;
                }
                await SaveHarvestTags(tags);
            }

            _eventAggregator.GetEvent<TagUpdateEvent>().Publish();
        }

        /// <summary>
        /// Returns the customer's tags with this number that are still usable: not invalidated, not
        /// notched and not pending. With no tag file it returns null. With no match it returns an
        /// empty list, because Where never returns null.
        /// </summary>
        public List<StoredHarvestTag> LookupHarvestTagByNumber(string customerId, int tagNumber)
        {
            List<StoredHarvestTag> tags = GetExistingHarvestTags();

            if (tags == null)
            {
                return null;
            }

            var found = tags.Where(x => x.CustomerId == customerId && x.TagNumber == tagNumber && !x.IsInvalidated && !x.Notched && !x.Pending);
            if (found == null)
            {
                return null;
            }

            return found.ToList();
        }
        #endregion
        #endregion
    }
}
