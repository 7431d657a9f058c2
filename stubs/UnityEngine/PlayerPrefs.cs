// Stand-in for the Unity engine: PlayerPrefs in a small file of Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Keys live in persistentDataPath/playerprefs.json. The file is read at each access (so a test that
    /// changes GAME_DATA_DIR sees that folder) and every change is written through; Save flushes nothing more.
    /// </summary>
    public static class PlayerPrefs
    {
        sealed class Entry
        {
            public string t { get; set; }
            public string v { get; set; }
        }

        static readonly object _lock = new object();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, Entry> Read()
        {
            string file = FilePath;
            try
            {
                if (File.Exists(file))
                {
                    Dictionary<string, Entry> d = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(file));
                    if (d != null) return d;
                }
            }
            catch (JsonException) { }
            catch (IOException) { }
            return new Dictionary<string, Entry>();
        }

        static void Write(Dictionary<string, Entry> d)
        {
            string file = FilePath;
            string tmp = file + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(d));
            File.Move(tmp, file, true);
        }

        static void Set(string key, string type, string value)
        {
            lock (_lock)
            {
                Dictionary<string, Entry> d = Read();
                d[key] = new Entry { t = type, v = value };
                Write(d);
            }
        }

        static Entry Get(string key, string type)
        {
            lock (_lock)
            {
                Entry e;
                return Read().TryGetValue(key, out e) && e != null && e.t == type ? e : null;
            }
        }

        public static void SetInt(string key, int value) { Set(key, "int", value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "string", value ?? ""); }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            Entry e = Get(key, "int");
            int v;
            return e != null && int.TryParse(e.v, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue)
        {
            Entry e = Get(key, "float");
            float v;
            return e != null && float.TryParse(e.v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            Entry e = Get(key, "string");
            return e != null ? e.v : defaultValue;
        }

        public static void DeleteAll()
        {
            lock (_lock) Write(new Dictionary<string, Entry>());
        }

        /// <summary>
        /// Empty body. In Unity, Save writes modified preferences to disk. Here each Set and
        /// DeleteAll has already replaced the file through Write, so nothing is left pending.
        /// </summary>
        public static void Save() { }
    }
}
