// Stand-in for the phone's package manager: reads an installed app's AndroidManifest.xml (embedded in the app's
// <App>.Droid assembly) to find the activity that launches it and the one that opens a link's scheme.
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace StandIn
{
    internal static class Manifest
    {
        static readonly XNamespace Android = "http://schemas.android.com/apk/res/android";

        static Assembly Package(string app) => Assembly.Load(app + ".Droid");

        static XDocument Read(string app)
        {
            using (var stream = Package(app).GetManifestResourceStream("AndroidManifest.xml")
                ?? throw new InvalidOperationException(app + " has no AndroidManifest.xml"))
                return XDocument.Load(stream);
        }

        /// <summary>The name of the activity whose intent filter takes MAIN in the LAUNCHER category.</summary>
        public static string Launcher(string app) => Find(app, filter =>
            Has(filter, "action", "android.intent.action.MAIN") && Has(filter, "category", "android.intent.category.LAUNCHER"))
            ?? throw new InvalidOperationException(app + "'s manifest names no launcher activity");

        /// <summary>The name of the activity whose intent filter views links of the scheme, or null.</summary>
        public static string Viewer(string app, string scheme) => Find(app, filter =>
            Has(filter, "action", "android.intent.action.VIEW") && filter.Elements("data").Any(d => (string)d.Attribute(Android + "scheme") == scheme));

        /// <summary>The activity class of a manifest name (Xamarin names it by its lower-case namespace and class name).</summary>
        public static Type Activity(string app, string name) => name == null ? null :
            Package(app).GetTypes().FirstOrDefault(t => t.Namespace?.ToLowerInvariant() + "." + t.Name == name)
            ?? throw new InvalidOperationException("No class in " + app + ".Droid is the activity " + name);

        static string Find(string app, Func<XElement, bool> filter) =>
            Read(app).Descendants("activity").FirstOrDefault(a => a.Elements("intent-filter").Any(filter))?.Attribute(Android + "name")?.Value;

        static bool Has(XElement filter, string element, string name) =>
            filter.Elements(element).Any(e => (string)e.Attribute(Android + "name") == name);
    }
}
