/*
 * Declares starting, updating and stopping location tracking, an enabled check, and synchronous
 * position reads.
 */
using Xamarin.Forms.Maps;

namespace SyteTra.Core.Interfaces
{
    public interface IGeoLocation
    {
        bool IsEnabled();
        Position GetCurrentPosition();
        void InitLocationService();
        void UpdateLocation();
        void StopLocationService();
    }
}
