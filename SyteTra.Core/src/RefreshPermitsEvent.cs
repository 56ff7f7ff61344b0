using Prism.Events;

namespace SyteTra.Core
{
    /// <summary>
    /// Refresh Occurred EVENT
    /// </summary>
    public class RefreshPermitsEvent : PubSubEvent
    {
    }
}
