/*
 * Prism pub/sub event type with no payload, matched by class.
 */
using Prism.Events;

namespace SyteTra.Core.Events
{
    public class ApplicationPauseEvent : PubSubEvent
    {
    }
}
