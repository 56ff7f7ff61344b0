/*
 * Payload-free Prism pub/sub event; subscribers receive a bare notification.
 */
using Prism.Events;

namespace SyteTra.Core.Events
{
    public class ConnectivityChangedEvent : PubSubEvent
    {
    }
}
