// Stand-in for Plugin.PushNotification (push notification callbacks): the handler interface the
// shared code implements and its response type.
using System.Collections.Generic;

namespace Plugin.PushNotification.Abstractions
{
    public interface IPushNotificationHandler
    {
        void OnError(string error);
        void OnOpened(NotificationResponse response);
        void OnReceived(IDictionary<string, object> parameters);
    }

    public class NotificationResponse
    {
    }
}

namespace Plugin.PushNotification
{
    // Only named in a using; this type makes the namespace exist.
    internal static class PushNotificationNamespace
    {
    }
}
