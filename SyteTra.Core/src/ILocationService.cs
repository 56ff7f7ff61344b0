/*
 * Declares a location-enabled flag and an async lookup of the current map position.
 */
using Xamarin.Forms.Maps;
using System.Threading.Tasks;

namespace SyteTra.Core
{
    public interface ILocationService
    {
        bool IsLocationEnabled { get; }

        Task<Position> GetCurrentPosition();
    }
}
