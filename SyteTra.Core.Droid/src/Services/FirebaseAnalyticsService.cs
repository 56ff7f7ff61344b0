/*
 * Records analytics calls as tab-separated lines appended to firebase.log in Phone.DataFolder.
 * Every SendEvent overload ends in the dictionary one, which writes "event", the id and the
 * parameters, while SetUserId writes "user" and the id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SyteTra.Core.Droid;
using PhoneState;

[assembly: Xamarin.Forms.Dependency(typeof(FirebaseAnalyticsService))]
namespace SyteTra.Core.Droid
{
    /// <summary>
    /// Analytics events: each is appended as one line to firebase.log in the phone's data folder.
    /// </summary>
    public class FirebaseAnalyticsService : IFirebaseAnalyticsService
    {
        private static readonly object Gate = new object();

        public void SendEvent(string eventId) => SendEvent(eventId, (IDictionary<string, string>)null);

        public void SendEvent(string eventId, string paramName, string value) =>
            SendEvent(eventId, new Dictionary<string, string> { { paramName, value } });

        public void SendEvent(string eventId, IDictionary<string, string> parameters)
        {
            // Parameters become key=value pairs joined by semicolons, e.g. {a:1, b:2} gives
            // "a=1;b=2". Null parameters give an empty third field.
            var data = parameters == null ? "" : string.Join(";", parameters.Select(p => p.Key + "=" + p.Value));
            Record("event\t" + eventId + "\t" + data);
        }

        public void SetUserId(string userId) => Record("user\t" + userId);

        private static void Record(string line)
        {
            // One static lock serializes appends from all threads. Line breaks inside a value turn
            // into spaces, so each call stays one line.
            lock (Gate)
                File.AppendAllText(Path.Combine(Phone.DataFolder, "firebase.log"),
                    line.Replace("\n", " ").Replace("\r", " ") + Environment.NewLine);
        }
    }
}
