/*
 * Keeps a local cache of customer permits in the file customerpermits.json, mirrored in the
 * observable Permits collection, and refreshes it from a remote permit endpoint. The constructor
 * reads the file into Permits. The sync methods build a request body holding the customer id, post
 * it through GetPermits and, when a reply arrives, replace or add that customer's entry and
 * rewrite the whole file through Save. The edit and delete methods change Permits in memory and
 * then call Save. The "Mini" readers and GetCustomerPermitAwards read the file directly instead of
 * Permits, so they see only what the last Save wrote.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using SyteTra.Logging.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;
using SyteTra.Core.Utilities;

namespace SyteTra.Core.Services
{
    public class PermitService : IPermitService
    {
        private const string LOG_SOURCE = "PERMITSVC";

        private IConfigService _configService;
        private ILogService _logService;
        private ICryptoService _cryptoService;

        /// <summary>
        /// One instance is created per service and reused by every GetPermits call.
        /// </summary>
        private WebUtilities webUtil;

        public ObservableCollection<StoredPermit> Permits { get; set; }
        public PermitService(IConfigService configService, ILogService logService, ICryptoService cryptoService)
        {
            _configService = configService;
            _logService = logService;
            _cryptoService = cryptoService;
            webUtil = new WebUtilities();

            // Load has no await inside, so it runs to completion before returning, and Permits is
            // assigned by the time the constructor finishes.
            Load();
        }



        /// <summary>
        /// Leaves Permits as an empty collection, never null, when the file is empty or whitespace,
        /// when it deserializes to null or zero entries, or when reading or parsing throws.
        /// </summary>
        public async Task Load()
        {
            try
            {
                string data = DependencyService.Get<IFileService>().LoadFile("customerpermits.json");
                if (!string.IsNullOrWhiteSpace(data))
                {
                    var permits = JsonConvert.DeserializeObject<List<StoredPermit>>(data);
                    if (permits != null && permits.Count > 0)
                    {
                        this.Permits = new ObservableCollection<StoredPermit>(permits);
                    }
                    else
                    {
                        this.Permits = new ObservableCollection<StoredPermit>();
                    }
                }
                else
                {
                    this.Permits = new ObservableCollection<StoredPermit>();
                }
            }
            catch (Exception ex)
            {
                this.Permits = new ObservableCollection<StoredPermit>();
            }
        }


        /// <summary>
        /// Rewrites the whole file from the current Permits collection; any exception is swallowed,
        /// so callers cannot tell whether the write succeeded.
        /// </summary>
        public async Task Save()
        {
            try
            {
                // save string back into file system
                DependencyService.Get<IFileService>().SaveFile("customerpermits.json", JsonConvert.SerializeObject(this.Permits));
            }
            catch (Exception ex)
            {

            }
        }



        /// <summary>
        /// Fetches one customer's permits and, on a non-null reply, stores them under that customer
        /// id before returning the reply; on failure nothing is stored and null is returned.
        /// </summary>
        public async Task<CustomerPermit> GetCustomerPermits(CustomerInfo customerInfo)
        {
            // downloads the permits remotely

            JObject dto = new JObject();

            // change for secret
            if (_configService.Config.GetUrl("PERMITDATAURL").ToLower().Contains("mobile/v3"))
            {
                string key = _cryptoService.GetEncryptionKey(_configService.Config.GetUrl("PERMITDATAURL"));
                byte[] salt = _cryptoService.GetEncryptionSalt(_configService.Config.GetUrl("PERMITDATAURL"));
                string secret = _cryptoService.Encrypt(customerInfo.CustomerId.ToString(), key, salt);
                dto.Add("customerId", secret);
            }
            else
            {
                dto.Add("customerId", customerInfo.CustomerId);
            }

            var customerPermit = await GetPermits(dto);
            if (customerPermit != null)
            {
                // The trailing "== true" compares the boolean result again, so the test is just
                // equal customer ids; only the first matching entry has its permit list replaced.
                if (this.Permits.Any(x => x.CustomerId == customerInfo.CustomerId == true))
                {
                    this.Permits.FirstOrDefault(x => x.CustomerId == customerInfo.CustomerId == true).Permits = customerPermit.Permits;
                }
                else
                {
                    // A customer not yet cached gets a new entry named from first and last name
                    // joined by a space, e.g. "Ann Lee".
                    StoredPermit newCustomer = new StoredPermit()
                    {
                        CustomerId = customerInfo.CustomerId,
                        CustomerName = $"{customerInfo.FirstName} {customerInfo.LastName}",
                        Permits = customerPermit.Permits
                    };
                    this.Permits.Add(newCustomer);
                }

                await Save();
            }

            return customerPermit;
        }

        /// <summary>
        /// Same flow as GetCustomerPermits, but it takes a bare id and returns nothing; the
        /// plain-id branch sends the id as a string rather than a number.
        /// </summary>
        public async Task SyncCustomerPermits(int customerId, string label = null)
        {
            JObject dto = new JObject();

            // change for secret
            if (_configService.Config.GetUrl("PERMITDATAURL").ToLower().Contains("mobile/v3"))
            {
                string key = _cryptoService.GetEncryptionKey(_configService.Config.GetUrl("PERMITDATAURL"));
                byte[] salt = _cryptoService.GetEncryptionSalt(_configService.Config.GetUrl("PERMITDATAURL"));
                string secret = _cryptoService.Encrypt(customerId.ToString(), key, salt);
                dto.Add("customerId", secret);
            }
            else
            {
                dto.Add("customerId", customerId.ToString());
            }

            var customerPermit = await GetPermits(dto);

            if (customerPermit != null)
            {
                if (this.Permits.Any(x => x.CustomerId == customerId == true))
                {
                    this.Permits.FirstOrDefault(x => x.CustomerId == customerId == true).Permits = customerPermit.Permits;
                }
                else
                {
                    // With no label the display name falls back to the id text, so customer 42 is
                    // stored as "42".
                    StoredPermit newCustomer = new StoredPermit()
                    {
                        CustomerId = customerId,
                        CustomerName = string.IsNullOrEmpty(label) ? customerId.ToString() : label,
                        Permits = customerPermit.Permits
                    };
                    this.Permits.Add(newCustomer);
                }

                await Save();
            }
        }

        /// <summary>
        /// Builds the same customer-id body as the other sync methods, with the order id added
        /// beside it.
        /// </summary>
        public async Task SyncCustomerPermit(int customerId, int orderId)
        {
            JObject dto = new JObject();

            // change for secret
            if (_configService.Config.GetUrl("PERMITDATAURL").ToLower().Contains("mobile/v3"))
            {
                string key = _cryptoService.GetEncryptionKey(_configService.Config.GetUrl("PERMITDATAURL"));
                byte[] salt = _cryptoService.GetEncryptionSalt(_configService.Config.GetUrl("PERMITDATAURL"));
                string secret = _cryptoService.Encrypt(customerId.ToString(), key, salt);
                dto.Add("customerId", secret);
            }
            else
            {
                dto.Add("customerId", customerId.ToString());
            }

            dto.Add("OrderId", orderId);

            var customerPermit = await GetPermits(dto);
        }

        /// <summary>
        /// Serializes the body as indented JSON, logs it at debug level, then posts it to the
        /// permit URL with the configured auth string.
        /// </summary>
        private async Task<CustomerPermit> GetPermits(JObject dto)
        {
            string JsonString = JsonConvert.SerializeObject(dto, Formatting.Indented);
            _logService.LogDebug("GETPERMITS", JsonString, null);

            try
            {
                var response = await webUtil.MakeWebRequest(_configService.Config.GetUrl("PERMITDATAURL"), JsonString, _configService.Config.AuthString);
                if (response != null)
                {
                    // The response is turned into a JObject and mapped onto CustomerPermit; a null
                    // response or any exception, which is logged at high level, yields null.
                    JObject retObject = JObject.FromObject(response);
                    return retObject.ToObject<CustomerPermit>();
                }
            }
            catch (Exception ex)
            {
                _logService.LogHigh("GETPERMITS", ex.Message, ex);
            }

            return null;
        }

        public async Task<bool> HasExistingPermits()
        {
            // True when at least one cached customer has at least one permit type.
            return this.Permits.Any(x => x.Permits.Count > 0);
        }

        public async Task<List<StoredPermitMini>> GetExistingPermitsMini()
        {
            List<StoredPermitMini> permits = new List<StoredPermitMini>();
            try
            {
                // Reads the file rather than Permits, so entries added in memory but not yet saved
                // are not seen; a null result or any exception leaves the list empty.
                permits = JsonConvert.DeserializeObject<List<StoredPermitMini>>(DependencyService.Get<IFileService>().LoadFile("customerpermits.json")) ?? new List<StoredPermitMini>();
            }
            catch (Exception ex)
            {

            }

            // Customers whose permit list is empty are dropped from the result.
            return permits.Where(x => x.Permits.Count > 0).ToList();
        }

        public async Task<List<PermitInfoMini>> GetCustomerPermitTypesMini(int customerId)
        {
            List<StoredPermitMini> permits = new List<StoredPermitMini>();
            try
            {
                permits = JsonConvert.DeserializeObject<List<StoredPermitMini>>(DependencyService.Get<IFileService>().LoadFile("customerpermits.json")) ?? new List<StoredPermitMini>();
            }
            catch (Exception ex)
            {

            }

            // Returns null when no stored entry matches the customer; if several match, the first
            // one wins.
            return permits.Where(x => x.CustomerId == customerId).FirstOrDefault()?.Permits;
        }

        /// <summary>
        /// Looks up the awards of one permit type for one customer, reading straight from the file.
        /// </summary>
        public async Task<List<PermitAwardInfo>> GetCustomerPermitAwards(int customerId, int permitTypeId)
        {
            List<StoredPermit> permits = new List<StoredPermit>();
            try
            {
                permits = JsonConvert.DeserializeObject<List<StoredPermit>>(DependencyService.Get<IFileService>().LoadFile("customerpermits.json")) ?? new List<StoredPermit>();
            }
            catch (Exception ex)
            {

            }

            // A null result means the customer is not in the file; a null from the inner lookup
            // means the customer has no permit of that type.
            List<PermitInfo> permitTypes = permits.Where(x => x.CustomerId == customerId).FirstOrDefault()?.Permits;
            if (permitTypes != null)
            {
                return permitTypes.Where(x => x.PermitTypeId == permitTypeId).FirstOrDefault()?.PermitAwards;
            }
            else
            {
                return null;
            }
        }

        public List<StoredPermit> GetExistingPermits()
        {
            // Returns a new list, so adding or removing items in it does not change Permits,
            // though the entries themselves are shared.
            return this.Permits.ToList();
        }

        public List<StoredPermit> GetExistingCustomerPermits(int customerId)
        {
            return this.Permits.Where(x => x.CustomerId == customerId).ToList();
        }

        public async Task DeleteCustomerPermits(int customerId)
        {
            // Only the first entry for the customer is removed, and the file is rewritten only
            // when one was found.
            var permitRec = Permits.FirstOrDefault(x => x.CustomerId == customerId);
            if (permitRec != null)
            {
                Permits.Remove(permitRec);
                await Save();
            }
        }

        public async Task DeletePermit(int customerId, int permitTypeId, int orderId)
        {
            // Finds the permit type under the first entry for this customer before removing that
            // order's awards.
            var permitRec = Permits.FirstOrDefault(x => x.CustomerId == customerId).Permits.FirstOrDefault(x => x.PermitTypeId == permitTypeId);
            if (permitRec != null)
            {
                // Every award carrying the given order id is removed, not just the first.
                permitRec.PermitAwards.RemoveAll(x => x.OrderId == orderId);
            }

            // A permit type left with no awards is removed from the customer entirely, e.g.
            // removing its single award for order 7 drops the whole type.
            if (permitRec != null && permitRec.PermitAwards.Count < 1)
            {
                Permits.FirstOrDefault(x => x.CustomerId == customerId).Permits.RemoveAll(x => x.PermitTypeId == permitTypeId);
            }

            // Saves even when nothing matched, rewriting the file unchanged.
            await Save();
        }

        public async Task UpdateStoredPermit(StoredPermit permit)
        {
            // Only the customer name is copied from the argument; its permit list is ignored. The
            // file is saved whether or not a match exists.
            var existingPermit = Permits.FirstOrDefault(x => x.CustomerId == permit.CustomerId);
            if (existingPermit != null)
            {
                existingPermit.CustomerName = permit.CustomerName;
            }

            await Save();
        }
    }
}
