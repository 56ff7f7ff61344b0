/*
 * Keeps an observable StoredPermit collection. It declares fetching, syncing, listing, deleting
 * and updating customer permits, plus permit types and awards per customer. Full StoredPermit
 * lists come back synchronously, while the mini lists are async.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using SyteTra.Core.Models;

namespace SyteTra.Core.Interfaces
{
	public interface IPermitService
	{
		ObservableCollection<StoredPermit> Permits { get; set; }

		Task<CustomerPermit> GetCustomerPermits(CustomerInfo customerInfo);

		/// <summary>
		/// label is optional and defaults to null.
		/// </summary>
		Task SyncCustomerPermits(int customerId, string label = null);

		Task SyncCustomerPermit(int customerId, int orderId);

		Task<bool> HasExistingPermits();

        Task<List<StoredPermitMini>> GetExistingPermitsMini();

        Task<List<PermitInfoMini>> GetCustomerPermitTypesMini(int customerId);

        Task<List<PermitAwardInfo>> GetCustomerPermitAwards(int customerId, int permitTypeId);

        List<StoredPermit> GetExistingPermits();

        List<StoredPermit> GetExistingCustomerPermits(int customerId);

        Task DeleteCustomerPermits(int customerId);

        /// <summary>
        /// A single permit is identified by customer, permit type and order IDs together.
        /// </summary>
        Task DeletePermit(int customerId, int permitTypeId, int orderId);

        Task UpdateStoredPermit(StoredPermit permit);
	}
}
