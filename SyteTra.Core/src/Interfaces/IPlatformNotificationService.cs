/*
 * Declares one platform-side registration call for notifications.
 */
namespace SyteTra.Core.Interfaces
{
	public interface IPlatformNotificationService
	{
		void Register();
	}
}
