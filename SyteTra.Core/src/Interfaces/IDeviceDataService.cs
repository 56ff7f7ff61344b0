/*
 * Declares a single call returning a DeviceData value.
 */
using SyteTra.Core.Models;

namespace SyteTra.Core.Interfaces
{
    public interface IDeviceDataService
    {
		DeviceData GetDeviceInfo();
    }
}
