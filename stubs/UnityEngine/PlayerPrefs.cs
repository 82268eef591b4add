// Stand-in for Unity's UnityEngine.PlayerPrefs (not Unity's code): int/float/string values by key, kept in
// the file PlayerPrefs.json under Application.persistentDataPath (read on first use, written by Save and
// when the app quits).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        // The file holds {"key": {"int": 1}} / {"float": 0.5} / {"string": "x"}.
        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                        {
                            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                            {
                                foreach (JsonProperty v in p.Value.EnumerateObject())
                                {
                                    _values[p.Name] = v.Name == "int" ? v.Value.GetInt32()
                                        : v.Name == "float" ? v.Value.GetSingle()
                                        : (object)v.Value.GetString();
                                }
                            }
                        }
                    }
                }
                return _values;
            }
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void Save()
        {
            Dictionary<string, Dictionary<string, object>> file = new Dictionary<string, Dictionary<string, object>>();
            foreach (KeyValuePair<string, object> p in Values)
            {
                string kind = p.Value is int ? "int" : p.Value is float ? "float" : "string";
                file[p.Key] = new Dictionary<string, object> { { kind, p.Value } };
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(file));
        }

        // EngineHost.Reset: forget the values and delete the file.
        internal static void Reset()
        {
            _values = null;
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
        }
    }
}
