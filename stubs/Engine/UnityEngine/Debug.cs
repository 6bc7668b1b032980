// Stand-in for UnityEngine.Debug (Unity engine): each message is one line on standard error and is raised
// through Application.logMessageReceived.
using System;

namespace UnityEngine
{
  public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

  public static class Debug
  {
    /// <summary>
    /// Always true here; Unity gives true only in the Editor and in development builds.
    /// </summary>
    public static bool isDebugBuild { get { return true; } }

    static void Write(LogType type, object message, string stackTrace = "")
    {
      string text = message == null ? "Null" : message.ToString();
      Console.Error.WriteLine("[" + type + "] " + text.Replace("\n", " | ") + (stackTrace.Length > 0 ? " | " + stackTrace.Trim().Replace("\n", " | ") : ""));
      Application.RaiseLog(text, stackTrace, type);
    }

    public static void Log(object message) { Write(LogType.Log, message); }
    public static void Log(object message, Object context) { Write(LogType.Log, message); }
    public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
    public static void LogWarning(object message) { Write(LogType.Warning, message); }
    public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
    public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
    public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarningFormat(format, args); }
    public static void LogError(object message) { Write(LogType.Error, message); }
    public static void LogError(object message, Object context) { Write(LogType.Error, message); }
    public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
    public static void LogException(Exception exception) { LogException(exception, null); }
    public static void LogException(Exception exception, Object context)
    {
      Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
    }
    public static void LogAssertion(object message) { Write(LogType.Assert, message); }
    public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
    public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
    /// <summary>
    /// The Draw calls do nothing here; Unity draws these lines in the Scene view, for duration
    /// seconds.
    /// </summary>
    public static void DrawLine(Vector3 start, Vector3 end) { }
    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
    public static void DrawRay(Vector3 start, Vector3 dir) { }
    public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    /// <summary>
    /// Does nothing here; Unity pauses the Editor on this call.
    /// </summary>
    public static void Break() { }
  }
}
