// Stand-in for Unity's Application, Resources, TextAsset and PlayerPrefs: scenes load by name at the end of the
// frame, OpenURL prints the address and opens nothing, Resources gives registered prefabs, blank audio clips and
// the text files under Resources/ beside the program, and PlayerPrefs are kept in a file under persistentDataPath
// (the folder named by the GAME_DATA_PATH setting, else SaveData in the working directory).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = string.Empty;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "SaveData");

        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadLevel(string name) { EngineLoop.pendingLevel = name; }

        public static void OpenURL(string url) { Console.WriteLine("[open url] " + url); }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        public static Object Load(string path, Type type)
        {
            if (type == typeof(AudioClip)) return new AudioClip { name = path };
            if (type == typeof(TextAsset))
            {
                foreach (string ext in new[] { ".xml", ".txt" })
                {
                    string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                    if (File.Exists(file)) return new TextAsset { name = path, text = File.ReadAllText(file) };
                }
                return null;
            }
            GameObject prefab = EngineLoop.LoadPrefab(path);
            if (prefab == null) Debug.LogError("Resources.Load: no prefab at " + path);
            return prefab;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> _values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                    _values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                return _values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out string v) && v.StartsWith("i:") ? int.Parse(v.Substring(2)) : defaultValue;

        public static void SetInt(string key, int value) { Values[key] = "i:" + value; }

        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out string v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;

        public static void SetString(string key, string value) { Values[key] = "s:" + value; }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        /// <summary>Forgets what is in memory; the next read comes from the file.</summary>
        internal static void Reload() { _values = null; }
    }
}
