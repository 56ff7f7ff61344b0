/*
 * Prism pub-sub events: one carries a string payload, the other carries none.
 */
using Prism.Events;

namespace SyteTra.Core
{
	public class WebBarButtonEvent : PubSubEvent<string> { }

	public class RefreshLicensesEvent : PubSubEvent { }
}
