// Stand-in for Plugin.PushNotification (push notification callbacks): the handler interface the
// shared code implements, its response type, and the manager the platform gives its handler to.
using System.Collections.Generic;
using Plugin.PushNotification.Abstractions;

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
        public NotificationResponse(IDictionary<string, object> data) { Data = data; }

        public IDictionary<string, object> Data { get; }
    }
}

namespace Plugin.PushNotification
{
    /// <summary>The platform hands its handler here; a notification the user opens goes to it.</summary>
    public static class PushNotificationManager
    {
        public static IPushNotificationHandler Handler { get; private set; }

        public static void Initialize(object context, IPushNotificationHandler handler, bool resetToken) => Handler = handler;

        public static void Open(IDictionary<string, object> data) => Handler?.OnOpened(new NotificationResponse(data));
    }
}
