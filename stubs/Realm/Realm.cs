// Stand-in for Realm (object database, not served here): one JSON file per realm in the phone's data folder,
// {"TypeName":[objects...], ...}, read on GetInstance and written at the end of each Write.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Realms
{
    public class Realm : IDisposable
    {
        readonly string path;
        readonly JObject stored;
        readonly Dictionary<Type, IList> tables = new Dictionary<Type, IList>();

        Realm(string path)
        {
            this.path = path;
            stored = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        }

        /// <summary>The default realm, "default.realm" in the data folder.</summary>
        public static Realm GetInstance() => GetInstance("default.realm");

        /// <summary>A relative path is taken inside the phone's data folder.</summary>
        public static Realm GetInstance(string path) =>
            new Realm(Path.Combine(PhoneState.Phone.DataFolder, path));

        public bool IsClosed { get; private set; }

        public void Write(Action action)
        {
            action();
            Save();
        }

        /// <summary>With update, an object with the same primary key is replaced; without, it is refused.</summary>
        public T Add<T>(T obj, bool update = false) where T : RealmObject
        {
            var table = Table<T>();
            var key = RealmObject.PrimaryKeyOf(typeof(T));
            var index = key == null ? -1 : table.FindIndex(o => Equals(key.GetValue(o), key.GetValue(obj)));
            if (index < 0)
                table.Add(obj);
            else if (update)
                table[index] = obj;
            else
                throw new InvalidOperationException($"A {typeof(T).Name} with {key.Name} {key.GetValue(obj)} already exists.");
            return obj;
        }

        public IQueryable<T> All<T>() where T : RealmObject => Table<T>().AsQueryable();

        public T Find<T>(long? primaryKey) where T : RealmObject
        {
            var key = RealmObject.PrimaryKeyOf(typeof(T));
            return Table<T>().FirstOrDefault(o => Convert.ToInt64(key.GetValue(o)) == primaryKey);
        }

        public void Dispose() => IsClosed = true;

        List<T> Table<T>() where T : RealmObject
        {
            if (!tables.TryGetValue(typeof(T), out var table))
            {
                table = stored[typeof(T).Name]?.ToObject<List<T>>() ?? new List<T>();
                tables[typeof(T)] = table;
            }
            return (List<T>)table;
        }

        void Save()
        {
            foreach (var table in tables)
                stored[table.Key.Name] = JArray.FromObject(table.Value);
            File.WriteAllText(path, stored.ToString(Formatting.Indented));
        }
    }
}
