// Stand-in for UnityEngine.Input, Screen and SystemInfo (Unity engine). The device back button is the Escape
// key: Input.Press(KeyCode.Escape) holds it for the next frame (the Player's `back` command). A finger on the
// screen is a touch given to Input.GiveTouch, held for the next frame in the same way.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Mouse0 = 323 }
  public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
  public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

  public struct Touch
  {
    public int fingerId { get; set; }
    public Vector2 position { get; set; }
    public Vector2 deltaPosition { get; set; }
    public TouchPhase phase { get; set; }
    public int tapCount { get; set; }
  }

  public static class Input
  {
    static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
    static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
    static readonly HashSet<KeyCode> s_PressedNext = new HashSet<KeyCode>();
    static readonly List<Touch> s_Touches = new List<Touch>();
    static readonly List<Touch> s_TouchesNext = new List<Touch>();

    /// <summary>Presses a key (for the Escape key: the device back button) for the next frame: down in it, up after it.</summary>
    public static void Press(KeyCode key) { s_PressedNext.Add(key); }

    /// <summary>Gives a touch (its finger id, phase and screen position) for the next frame.</summary>
    public static void GiveTouch(Touch touch) { s_TouchesNext.Add(touch); }

    internal static void BeginFrame()
    {
      s_Down.Clear(); s_Up.Clear();
      s_Down.UnionWith(s_PressedNext);
      s_Up.UnionWith(s_PressedNext);
      s_PressedNext.Clear();
      s_Touches.Clear();
      s_Touches.AddRange(s_TouchesNext);
      s_TouchesNext.Clear();
    }

    public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
    public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
    public static bool GetKey(KeyCode key) { return s_Down.Contains(key); }
    public static bool GetMouseButton(int button) { return false; }
    public static bool GetMouseButtonDown(int button) { return false; }
    public static bool GetMouseButtonUp(int button) { return false; }
    public static Vector3 mousePosition { get { return Vector3.zero; } }
    public static int touchCount { get { return s_Touches.Count; } }
    public static Touch[] touches { get { return s_Touches.ToArray(); } }
    public static Touch GetTouch(int index) { return s_Touches[index]; }
    public static bool multiTouchEnabled { get; set; } = true;
  }

  public static class Screen
  {
    public static int width { get; set; } = 1080;
    public static int height { get; set; } = 1920;
    public static float dpi { get { return 420f; } }
    public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    public static int sleepTimeout { get; set; }
    public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
  }

  public static class SystemInfo
  {
    /// <summary>A stable id of this machine.</summary>
    public static string deviceUniqueIdentifier
    {
      get
      {
        string id = Environment.MachineName + "/" + Environment.UserName;
        using (var md5 = System.Security.Cryptography.MD5.Create())
          return BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(id))).Replace("-", "").ToLowerInvariant();
      }
    }
    public static bool graphicsUVStartsAtTop { get { return false; } }
    public static string deviceModel { get { return "Stand-in device"; } }
    public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
  }
}
