/*
 * Reads versionName from the embedded AndroidManifest.xml on first use and caches it in
 * _versionName. Major, Minor, Build and Increment each split that cached text and take one part.
 */
using System.Reflection;
using System.Xml.Linq;
using SyteTra.Core.Droid;
using SyteTra.Core.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(VersionService))]
namespace SyteTra.Core.Droid
{
    /// <summary>
    /// The app's version: versionName of the manifest the app's activity assembly (else the entry
    /// assembly) carries, embedded as "AndroidManifest.xml"; split into Major.Minor.Build.Increment.
    /// </summary>
    public class VersionService : IVersionService
    {
        private static readonly XNamespace Android = "http://schemas.android.com/apk/res/android";

        private string _versionName;

        public int Major => Part(0);

        public int Minor => Part(1);

        public int Build => Part(2);

        public int Increment => Part(3);

        public string GetAppVersion()
        {
            if (_versionName == null)
            {
                // Current is null before the activity's OnCreate, so in that case the entry
                // assembly is read instead.
                var assembly = SyteTraMainActivity.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly();
                using (var manifest = assembly.GetManifestResourceStream("AndroidManifest.xml"))
                    _versionName = (string)XDocument.Load(manifest).Root.Attribute(Android + "versionName");
            }
            return _versionName;
        }

        private int Part(int index)
        {
            var parts = GetAppVersion().Split('.');
            // A missing or non-numeric part counts as 0: "2.5" gives Build 0, and "2.5.1-beta"
            // gives Build 0 because "1-beta" does not parse.
            return parts.Length > index && int.TryParse(parts[index], out var number) ? number : 0;
        }
    }
}
