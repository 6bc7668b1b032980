// Stand-in for UnityEngine.Application (Unity engine): an Android player on this machine.
using System;
using System.IO;

namespace UnityEngine
{
  public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
  public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
  public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Portuguese = 28, Russian = 30, Spanish = 34, Unknown = 42 }

  public static class Application
  {
    public delegate void LogCallback(string condition, string stackTrace, LogType type);
    public static event LogCallback logMessageReceived;
    internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }

    static string s_PersistentDataPath;
    /// <summary>$GAME_DATA_DIR if set, else a folder under the temp directory.</summary>
    public static string persistentDataPath
    {
      get
      {
        if (s_PersistentDataPath == null)
        {
          string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
          if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "game-data");
          Directory.CreateDirectory(dir);
          s_PersistentDataPath = dir;
        }
        return s_PersistentDataPath;
      }
    }
    /// <summary>Forgets the data folder so the next read takes $GAME_DATA_DIR again (tests).</summary>
    public static void ResetDataPath() { s_PersistentDataPath = null; }
    public static string dataPath { get { return AppContext.BaseDirectory; } }
    public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
    public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "cache"); } }
    public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
    public static bool isEditor { get { return false; } }
    public static bool isPlaying { get { return true; } }
    public static bool isMobilePlatform { get { return true; } }
    public static bool isFocused { get { return true; } }
    public static string version { get; set; } = "1.0.0";
    public static string identifier { get { return "com.game.stand_in"; } }
    public static string productName { get { return "Game"; } }
    public static string unityVersion { get { return "stand-in"; } }
    public static int targetFrameRate { get; set; } = 30;
    public static bool runInBackground { get; set; }
    public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
    /// <summary>
    /// Settable here, while Unity's internetReachability has only a getter and reports the device's
    /// actual network.
    /// </summary>
    public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
    public static event Action quitting;
    public static bool QuitRequested { get; private set; }
    /// <summary>
    /// Only sets QuitRequested and raises quitting, and the call itself ends nothing, whereas Unity
    /// shuts the player down.
    /// </summary>
    public static void Quit() { QuitRequested = true; quitting?.Invoke(); }
    /// <summary>
    /// Only logs the address; Unity hands it to the system to open.
    /// </summary>
    public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
  }
}
