// Stand-in for UnityEngine.PlayerPrefs (Unity engine): typed values kept in memory and written to
// PlayerPrefs.json in Application.persistentDataPath on Save (and when the Player quits).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
  public static class PlayerPrefs
  {
    class Entry { public string Type; public string Value; }
    static Dictionary<string, Entry> s_Values;
    static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

    static Dictionary<string, Entry> Values
    {
      get
      {
        if (s_Values == null)
          s_Values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(FilePath)) : new Dictionary<string, Entry>();
        return s_Values;
      }
    }

    /// <summary>Drops what is in memory, so the next read loads the saved file (a restart, for tests).</summary>
    public static void Reload() { s_Values = null; }

    static void Set(string key, string type, string value) { Values[key] = new Entry { Type = type, Value = value }; }
    static string Get(string key, string type)
    {
      return Values.TryGetValue(key, out Entry e) && e.Type == type ? e.Value : null;
    }

    public static void SetInt(string key, int value) { Set(key, "int", value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
    public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
    public static void SetString(string key, string value) { Set(key, "string", value ?? ""); }
    public static int GetInt(string key) { return GetInt(key, 0); }
    public static int GetInt(string key, int defaultValue) { string v = Get(key, "int"); return v == null ? defaultValue : int.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
    public static float GetFloat(string key) { return GetFloat(key, 0f); }
    public static float GetFloat(string key, float defaultValue) { string v = Get(key, "float"); return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
    public static string GetString(string key) { return GetString(key, ""); }
    public static string GetString(string key, string defaultValue) { return Get(key, "string") ?? defaultValue; }
    public static bool HasKey(string key) { return Values.ContainsKey(key); }
    public static void DeleteKey(string key) { Values.Remove(key); }
    public static void DeleteAll() { Values.Clear(); }
    public static void Save()
    {
      Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
      File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
    }
  }
}
