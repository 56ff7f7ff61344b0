/*
 * Prism pub/sub event passing a single bool value to each subscriber.
 */
using Prism.Events;

namespace SyteTra.Core.Events
{
    public class KeyboardIsVisible :  PubSubEvent<bool>
    {
    }

}
