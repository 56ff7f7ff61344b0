/*
 * Prism pub/sub event with no payload, raised and subscribed to through the event aggregator.
 */
using Prism.Events;

namespace Renrodor.Mobile.Core.Events
{
    public class NavigatingEvent : PubSubEvent
	{
	}
}
