/*
 * Prism pub/sub event carrying an untyped object payload to subscribers.
 */
using Prism.Events;

namespace SyteTra.Core.Events
{
    public class ButtonBarButtonEvent : PubSubEvent<object>
    {
    }
}
