/*
 * Declares a configured flag, device registration for a customer, and registration for past
 * license syncs.
 */
using System.Threading.Tasks;

namespace SyteTra.Core.Interfaces
{
    public interface INotificationService
    {
		bool IsConfigured { get; set; }

		Task<bool> RegisterDeviceForCustomerId(string deviceToken, string deviceType, int customerId);

		Task RegisterDeviceForPastLicenseSyncs();
	}
}
