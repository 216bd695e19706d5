// Stand-in for UnityEngine.PlayerPrefs: keys and values kept in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null) values = Load();
                return values;
            }
        }

        /// <summary>
        /// Setters change only the map in memory, and the file is written by Save; Unity also
        /// writes preferences to disk by itself when the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue;
        }
        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue;
        }

        // One line a key: type letter, key and value, the strings escaped.
        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string value = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture)
                    : kv.Value is int i ? i.ToString(CultureInfo.InvariantCulture) : Uri.EscapeDataString((string)kv.Value);
                sb.Append(type).Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(value).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }

        static Dictionary<string, object> Load()
        {
            var result = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return result;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Uri.UnescapeDataString(parts[1]);
                if (parts[0] == "i") result[key] = int.Parse(parts[2], CultureInfo.InvariantCulture);
                else if (parts[0] == "f") result[key] = float.Parse(parts[2], CultureInfo.InvariantCulture);
                else result[key] = Uri.UnescapeDataString(parts[2]);
            }
            return result;
        }

        internal static void Reset()
        {
            values = new Dictionary<string, object>();
            if (File.Exists(FilePath)) File.Delete(FilePath);
        }
    }
}
