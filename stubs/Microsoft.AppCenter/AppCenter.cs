// Stand-in for Microsoft App Center (telemetry service, not served here): each event or error is
// appended as one line to appcenter.log in the phone's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string AppSecret { get; private set; }

        /// <summary>
        /// Only stores the secret and ignores the services, unlike App Center, which starts each
        /// given service and begins sending its data.
        /// </summary>
        public static void Start(string appSecret, params Type[] services) => AppSecret = appSecret;

        internal static void Record(string kind, string name, IDictionary<string, string> properties)
        {
            var data = properties == null ? "" : string.Join(";", properties.Select(p => p.Key + "=" + p.Value));
            var line = kind + "\t" + name + "\t" + data.Replace("\n", " ").Replace("\r", " ");
            lock (typeof(AppCenter))
                File.AppendAllText(Path.Combine(PhoneState.Phone.DataFolder, "appcenter.log"), line + Environment.NewLine);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) =>
            AppCenter.Record("event", name, properties);
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) =>
            AppCenter.Record("error", exception?.GetType().Name + ": " + exception?.Message, properties);
    }
}
