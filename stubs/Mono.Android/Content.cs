// Stand-in for Android.Content.Intent and Android.Net.Uri (Mono.Android): what an activity is started with, a
// link's address and its query values.
using System;
using System.Linq;

namespace Android.Content
{
    public class Intent
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action, Android.Net.Uri uri = null)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; set; }

        /// <summary>The link the intent carries (null for the launcher's).</summary>
        public Android.Net.Uri Data { get; set; }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly System.Uri _uri;

        Uri(System.Uri uri) => _uri = uri;

        public static Uri Parse(string uriString) => new Uri(new System.Uri(uriString));

        public string Scheme => _uri.Scheme;

        /// <summary>The first value of the query key, decoded, or null.</summary>
        public string GetQueryParameter(string key) =>
            _uri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .Where(pair => System.Uri.UnescapeDataString(pair[0]) == key)
                .Select(pair => pair.Length == 2 ? System.Uri.UnescapeDataString(pair[1].Replace('+', ' ')) : "")
                .FirstOrDefault();

        public override string ToString() => _uri.ToString();
    }
}
