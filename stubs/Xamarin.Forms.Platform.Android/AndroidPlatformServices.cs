// Stand-in for the Android platform services of Xamarin.Forms: main thread, timers, assemblies, sizes, storage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Gives Xamarin.Forms its services in an ordinary process. Main-thread posts go through the
    /// SynchronizationContext captured at construction, and timers and the ticker re-post through
    /// it. Theme, colours and sizes are fixed values instead of being read from the device.
    /// </summary>
    internal class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();
        readonly Activity _activity;
        readonly SynchronizationContext _mainContext;
        readonly int _mainThreadId;

        public AndroidPlatformServices(Activity activity)
        {
            _activity = activity;
            _mainContext = SynchronizationContext.Current ?? new SynchronizationContext();
            _mainThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        public bool IsInvokeRequired => Thread.CurrentThread.ManagedThreadId != _mainThreadId;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light, whereas Xamarin.Forms on Android follows the system's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _mainContext.Post(_ => action(), null);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Task.Delay(interval).ContinueWith(_ => BeginInvokeOnMainThread(() =>
            {
                if (callback())
                    StartTimer(interval, callback);
            }));
        }

        public Ticker CreateTicker() => new AndroidTicker(this);

        /// <summary>The app's assemblies: everything the activity's assembly references, loaded as the app package would be.</summary>
        public Assembly[] GetAssemblies()
        {
            var pending = new Stack<Assembly>();
            var seen = new HashSet<string>();
            pending.Push(_activity.GetType().Assembly);
            while (pending.Count > 0)
            {
                var assembly = pending.Pop();
                if (!seen.Add(assembly.FullName))
                    continue;
                foreach (var name in assembly.GetReferencedAssemblies())
                {
                    try { pending.Push(Assembly.Load(name)); }
                    catch (Exception) { }
                }
            }
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        /// <summary>Android's text sizes in scaled pixels.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        /// <summary>
        /// Always Color.Default, whereas Xamarin.Forms on Android looks the name up among Android's
        /// named platform colours.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() =>
            new AndroidIsolatedStorage(Path.Combine(PhoneState.Phone.DataFolder, "isolated"));

        /// <summary>
        /// Xamarin.Forms on Android starts an activity for the address; here the phone is only
        /// handed a line of text.
        /// </summary>
        public void OpenUriAction(Uri uri) => PhoneState.Phone.HandOut("open " + uri);

        public void QuitApplication() => PhoneState.Phone.HandOut("quit");

        /// <summary>No native views here: text is measured at half its font size per character, one line high.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Width is 8 per character of a Label, Button or Entry text, at least 40, and height
            // is always 40, each capped by its constraint. For example, "Save" gives 40 x 40 and
            // "Continue" gives 64 x 40, while any other view gives 40 x 40.
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text ?? "";
            var width = Math.Min(widthConstraint, Math.Max(text.Length * 8, 40));
            var height = Math.Min(heightConstraint, 40);
            return new SizeRequest(new Size(width, height));
        }

        class AndroidTicker : Ticker
        {
            readonly AndroidPlatformServices _services;
            Timer _timer;

            public AndroidTicker(AndroidPlatformServices services) => _services = services;

            protected override void EnableTimer() =>
                _timer = new Timer(_ => _services.BeginInvokeOnMainThread(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }
    }

    /// <summary>The stand-in phone's screen: 360 x 640 dp at 3 pixels per dp, portrait.</summary>
    internal class AndroidDeviceInfo : DeviceInfo
    {
        public AndroidDeviceInfo() => CurrentOrientation = DeviceOrientation.Portrait;
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    /// <summary>The platform's own resources: none on this phone.</summary>
    internal class AndroidSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>App-private storage Xamarin.Forms uses (image cache): a folder in the phone's data folder.</summary>
    internal class AndroidIsolatedStorage : IIsolatedStorageFile
    {
        readonly string _root;

        public AndroidIsolatedStorage(string root)
        {
            _root = root;
            Directory.CreateDirectory(root);
        }

        string Full(string path) => Path.Combine(_root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) =>
            Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
