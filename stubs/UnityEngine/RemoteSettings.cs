// Stand-in for Unity's UnityEngine.RemoteSettings (not Unity's code): a key/value store, empty until a host
// or test sets values with SetForHost, which raises Updated as a fetch from the server would.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        private static readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public static event UpdatedEventHandler Updated;

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out string s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out string s) ? s : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        // Host side: set values (invariant-culture text of numbers), then Updated is raised.
        public static void SetForHost(string key, object value)
        {
            Values[key] = System.Convert.ToString(value, CultureInfo.InvariantCulture);
            Updated?.Invoke();
        }

        internal static void Reset()
        {
            Values.Clear();
            Updated = null;
        }
    }
}
