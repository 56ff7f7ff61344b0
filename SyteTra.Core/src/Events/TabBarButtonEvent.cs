/*
 * Prism pub/sub event delivering the TabBarItem payload to each subscriber.
 */
using Prism.Events;
using SyteTra.Core.Models;

namespace SyteTra.Core.Events
{
    public class TabBarButtonEvent : PubSubEvent<TabBarItem>
    {
    }
}
