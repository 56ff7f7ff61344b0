/*
 * Declares customer lookup by SSN, by ID, by document or from a JObject. It covers fetching,
 * storing, syncing, updating and deleting licenses, and primary user handling. It also covers hard
 * cards, demographics, waterfowl blinds, harvest tags, revocations and merged-customer updates.
 * Most calls are async; only GetExistingHarvestTags, LookupHarvestTagByNumber and
 * TrackTealiumEvent are synchronous.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SyteTra.Core.Models;
using SyteTra.Core.Models.Realm;
using Xamarin.Forms.Maps;
using Newtonsoft.Json.Linq;

namespace SyteTra.Core.Interfaces
{
    public interface ILicenseService
    {
        Task<CustomerInformation> GetCustomerBySsn(string dob, string ssn, string lastName);

        Task<CustomerInformation> GetCustomerById(string dob, string customerId);

        Task<CustomerInformation> GetCustomerByDocumentId(string dob, string documentTypeId, string documentId);

        Task<CustomerInformation> GetCustomerInformation(JObject dto);

        /// <summary>
        /// Takes a CustomerInfo, not the CustomerInformation returned by the lookups above.
        /// </summary>
        Task<CustomerLicense> GetCustomerLicense(CustomerInfo customer);

        /// <summary>
        /// Turns a fetched CustomerLicense into a StoredLicense, the type that the sync, update,
        /// delete and primary-user calls take.
        /// </summary>
        Task<StoredLicense> StoreLicense(CustomerLicense licenseObject);

        Task DeleteLicense(StoredLicense license);

        Task<bool> ExistingLicenses();

        Task<StoredLicense> SyncLicense(StoredLicense license);

        Task UpdateLicense(StoredLicense license);

        Task UpdatePrimaryUser(StoredLicense license);

        Task<StoredLicense> GetPrimaryUser();

        Task<List<StoredLicense>> GetExistingLicenses();

        void TrackTealiumEvent(string eventName, List<StoredLicense> storedLicenses, string customerId);

        Task<List<StoredLicenseMini>> GetExistingLicensesMini();

        Task<bool> HasExistingLicense(string customerId);

        Task<List<HardCard>> GetCustomerHardCards();

        Task<HardCardLicenseReport[]> GetHardCardLicenseReport(string id);

        Task<CustomerDemographics> GetCustomerDemographics(string id);

        Task<CustomerLicense> GetCustomerLicenseByID(string id);

        Task<List<WaterfowlBlinds>> GetWaterfowlBlinds(string id);

        Task UpdateHardCardImages();

        Task<int> GetHardCardStatus(string cid, string auth);

        Task SetDefaultHardCard(string id);

        List<StoredHarvestTag> GetExistingHarvestTags();

        /// <summary>
        /// speciesId is optional and defaults to null.
        /// </summary>
        Task<List<HarvestTag>> GetCustomerHarvestTags(string customerId, int? speciesId = null);

        Task<List<HarvestTag>> GetCustomerHarvestTagsForNativePage(string customerId);
        Task RefreshHarvestTags();

        /// <summary>
        /// record is optional and defaults to null, while id and pending must always be given.
        /// </summary>
        Task UpdateHarvestTag(int id, bool pending, GameCheckRecord record = null);

        Task<CustomerRevocation> GetCustomerRevocations(int customerId);

        List<StoredHarvestTag> LookupHarvestTagByNumber(string customerId, int tagNumber);

        /// <summary>
        /// Both the old and new customer IDs are passed as ints, unlike the string IDs most other
        /// calls take.
        /// </summary>
        Task UpdateMergedCustomer(int oldCustomerId, int newCustomerId);

        Task<string> GetCIDFromOID(string oid);
    }
}
