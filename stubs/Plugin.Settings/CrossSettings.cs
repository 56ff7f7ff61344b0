// Stand-in for Plugin.Settings (Xam.Plugins.Settings, app key/value settings): values persist as JSON
// in the phone's data folder, in settings.json or in <fileName>.json when a file name is given.
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);
        DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null);
        void AddOrUpdateValue(string key, string value, string fileName = null);
        void AddOrUpdateValue(string key, bool value, string fileName = null);
        void AddOrUpdateValue(string key, DateTime value, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new JsonFileSettings();
    }

    /// <summary>
    /// The plug-in keeps values in the platform's preferences store. Here each read loads the JSON
    /// file again, and each write rewrites the whole file, under one lock shared by the process.
    /// </summary>
    internal class JsonFileSettings : ISettings
    {
        static readonly object Gate = new object();

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null) => Get(key, defaultValue, fileName);
        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null) => Get(key, defaultValue, fileName);
        public DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null) => Get(key, defaultValue, fileName);
        public void AddOrUpdateValue(string key, string value, string fileName = null) => Set(key, value, fileName);
        public void AddOrUpdateValue(string key, bool value, string fileName = null) => Set(key, value, fileName);
        // DateTime is kept as round-trip text so its Kind (local or UTC) comes back as stored.
        public void AddOrUpdateValue(string key, DateTime value, string fileName = null) => Set(key, value.ToString("o", CultureInfo.InvariantCulture), fileName);

        static T Get<T>(string key, T defaultValue, string fileName)
        {
            lock (Gate)
            {
                var token = Load(fileName)[key];
                if (token == null)
                    return defaultValue;
                if (typeof(T) == typeof(DateTime))
                    return (T)(object)DateTime.Parse((string)token, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                return token.ToObject<T>();
            }
        }

        static void Set(string key, object value, string fileName)
        {
            lock (Gate)
            {
                var values = Load(fileName);
                values[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                File.WriteAllText(PathOf(fileName), values.ToString());
            }
        }

        static JObject Load(string fileName)
        {
            var path = PathOf(fileName);
            if (!File.Exists(path))
                return new JObject();
            using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(path))) { DateParseHandling = DateParseHandling.None })
                return JObject.Load(reader);
        }

        static string PathOf(string fileName) =>
            Path.Combine(PhoneState.Phone.DataFolder, string.IsNullOrEmpty(fileName) ? "settings.json" : fileName + ".json");
    }
}
