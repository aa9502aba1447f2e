// Stand-in for Unity's PlayerPrefs: kept in PlayerPrefs.txt in the working folder, written on
// each change and read on first use, so a saved game outlives the program.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string path = "PlayerPrefs.txt";
        static Dictionary<string, int> ints;
        static Dictionary<string, string> strings;

        public static int GetInt(string key)
        {
            Load();
            return ints.TryGetValue(key, out int value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            Load();
            ints[key] = value;
            Save();
        }

        public static string GetString(string key)
        {
            Load();
            return strings.TryGetValue(key, out string value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Load();
            strings[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            ints = new Dictionary<string, int>();
            strings = new Dictionary<string, string>();
            Save();
        }

        /// <summary>
        /// One line a key: "int" or "string", the key and the value, split by tabs.
        /// </summary>
        static void Load()
        {
            if (ints != null)
            {
                return;
            }
            ints = new Dictionary<string, int>();
            strings = new Dictionary<string, string>();
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string[] fields in File.ReadAllLines(path).Select(l => l.Split('\t', 3)).Where(f => f.Length == 3))
            {
                if (fields[0] == "int")
                {
                    ints[fields[1]] = int.Parse(fields[2]);
                }
                else
                {
                    strings[fields[1]] = fields[2];
                }
            }
        }

        static void Save()
        {
            File.WriteAllLines(path, ints.Select(p => "int\t" + p.Key + "\t" + p.Value)
                .Concat(strings.Select(p => "string\t" + p.Key + "\t" + p.Value)));
        }
    }
}
