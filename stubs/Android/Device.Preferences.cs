// Stands in for Android's SharedPreferences storage (no Android counterpart in C#): values in memory, saved under Device.DataFolder/shared_prefs when set.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.Content;

namespace Android.App
{
    public static partial class Device
    {
        static readonly ConcurrentDictionary<string, SharedPreferences> preferences = new();

        /// <summary>The named preferences file (created empty, or read back from DataFolder/shared_prefs/NAME.json).</summary>
        public static ISharedPreferences GetPreferences(string name) => preferences.GetOrAdd(name ?? "default", n => new SharedPreferences(n));

        sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
        {
            readonly string name;
            readonly Dictionary<string, object> map = new();
            public SharedPreferences(string name)
            {
                this.name = name;
                var f = FilePath;
                if (f == null || !File.Exists(f)) return;
                using var doc = JsonDocument.Parse(File.ReadAllText(f));
                foreach (var p in doc.RootElement.EnumerateObject())
                {
                    var t = p.Value.GetProperty("t").GetString();
                    var v = p.Value.GetProperty("v");
                    map[p.Name] = t switch
                    {
                        "string" => v.GetString(),
                        "int" => v.GetInt32(),
                        "long" => v.GetInt64(),
                        "float" => v.GetSingle(),
                        "bool" => v.GetBoolean(),
                        "set" => (object)v.EnumerateArray().Select(x => x.GetString()).ToList(),
                        _ => null,
                    };
                }
            }

            string FilePath => DataFolder == null ? null : Path.Combine(DataFolder, "shared_prefs", name + ".json");

            void Save()
            {
                var f = FilePath;
                if (f == null) return;
                Directory.CreateDirectory(Path.GetDirectoryName(f));
                var o = new Dictionary<string, object>();
                foreach (var kv in map)
                    o[kv.Key] = new Dictionary<string, object>
                    {
                        ["t"] = kv.Value switch { string => "string", int => "int", long => "long", float => "float", bool => "bool", _ => "set" },
                        ["v"] = kv.Value,
                    };
                File.WriteAllText(f, JsonSerializer.Serialize(o, new JsonSerializerOptions { WriteIndented = true }));
            }

            /// <summary>
            /// A key that holds a value of another type gives the default here, while Android's
            /// getters throw ClassCastException in that case.
            /// </summary>
            T Get<T>(string key, T def) { lock (map) return map.TryGetValue(key, out var v) && v is T t ? t : def; }

            public IDictionary<string, object> All { get { lock (map) return new Dictionary<string, object>(map); } }
            public bool Contains(string key) { lock (map) return map.ContainsKey(key); }
            public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
            public float GetFloat(string key, float defValue) => Get(key, defValue);
            public int GetInt(string key, int defValue) => Get(key, defValue);
            public long GetLong(string key, long defValue) => Get(key, defValue);
            public string GetString(string key, string defValue) => Get(key, defValue);
            public ICollection<string> GetStringSet(string key, ICollection<string> defValues) => Get<ICollection<string>>(key, null) ?? defValues;
            public ISharedPreferencesEditor Edit() => new Editor(this);

            /// <summary>Changes are kept until Commit/Apply, which write them all at once.</summary>
            sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
            {
                readonly SharedPreferences prefs;
                readonly List<Action<Dictionary<string, object>>> changes = new();
                bool clear;
                public Editor(SharedPreferences prefs) { this.prefs = prefs; }
                ISharedPreferencesEditor Put(string key, object value) { lock (changes) changes.Add(m => { if (value == null) m.Remove(key); else m[key] = value; }); return this; }
                public ISharedPreferencesEditor Clear() { clear = true; return this; }
                public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
                public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
                public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
                public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
                public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
                public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) => Put(key, values?.ToList());
                public ISharedPreferencesEditor Remove(string key) { lock (changes) changes.Add(m => m.Remove(key)); return this; }
                /// <summary>
                /// Commit always returns true here, while Android's commit returns false when the
                /// write to storage fails.
                /// </summary>
                public bool Commit()
                {
                    lock (prefs.map)
                    {
                        if (clear) prefs.map.Clear();
                        clear = false;
                        lock (changes) { foreach (var c in changes) c(prefs.map); changes.Clear(); }
                        prefs.Save();
                    }
                    return true;
                }
                /// <summary>
                /// Apply writes the file before it returns here, while Android's apply changes the
                /// values in memory at once and writes them to disk in the background.
                /// </summary>
                public void Apply() => Commit();
            }
        }
    }
}
