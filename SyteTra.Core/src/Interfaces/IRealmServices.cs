/*
 * Declares seeding a local database, updating it by date or fetching its file, and checking it. It
 * also declares searching customers by ID or by ID, names and date of birth, and recording and
 * reading scan history.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SyteTra.Core.Models.Realm;

namespace SyteTra.Core.Interfaces
{
	public interface IRealmServices
	{
		void SetSeedFile( bool AreWeSeeding );
		Task SyncCustomerSeedData();
		Task<bool> UpdateRealmDB(System.DateTime lastUpdate);
		Task<bool> GetOrUpdateRealmFile(bool testMode, bool force = false);
		bool CheckRealmDB();
		Customer SearchById(string searchID);
		void AddHistoryObject(ScannedCustomer scannedCustomer);
		List<Customer> SearchForCustomer(int cid, string firstName, string lastName, System.DateTime DOB);
		List<ScannedCustomer> GetHistory();
	}
}
