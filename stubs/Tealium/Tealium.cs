// Stand-in for Tealium (analytics service, not served here): each tracked event is appended as one
// line to tealium.log in the phone's data folder, like the App Center stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Tealium.Common
{
    public static class TealiumConsts
    {
        public static TealiumInstance DefaultInstance { get; } = new TealiumInstance();
    }

    public class TealiumInstance
    {
        static readonly object Gate = new object();

        public void TrackEvent(string eventName, Dictionary<string, object> data)
        {
            var values = data == null ? "" : string.Join(";", data.Select(p => p.Key + "=" + Text(p.Value)));
            var line = "event\t" + eventName + "\t" + values.Replace("\n", " ").Replace("\r", " ");
            lock (Gate)
                File.AppendAllText(Path.Combine(PhoneState.Phone.DataFolder, "tealium.log"), line + Environment.NewLine);
        }

        // Lists (such as the synced customer ids) are written comma-separated.
        static string Text(object value) =>
            value is IEnumerable list && !(value is string) ? string.Join(",", list.Cast<object>()) : Convert.ToString(value);
    }
}
