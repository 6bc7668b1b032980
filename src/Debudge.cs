/*
 * Wraps Unity's Debug logging so every message except the one-argument LogError gets a bracketed
 * tag prefix. The Format variants build the message with string.Format first, which throws
 * FormatException if the format and arguments do not match.
 */
using UnityEngine;

/// <summary>
/// The game's tagged log: each line is "[tag] message" on Unity's log.
/// </summary>
public static class Debudge
{
  public static void Log(string tag, string message)
  {
    Debug.Log(Tagged(tag, message));
  }

  public static void LogFormat(string tag, string format, params object[] args)
  {
    Debug.Log(Tagged(tag, string.Format(format, args)));
  }

  public static void LogWarning(string tag, string message)
  {
    Debug.LogWarning(Tagged(tag, message));
  }

  public static void LogWarningFormat(string tag, string format, params object[] args)
  {
    Debug.LogWarning(Tagged(tag, string.Format(format, args)));
  }

  public static void LogError(string message)
  {
    Debug.LogError(message);
  }

  public static void LogError(string tag, string message)
  {
    Debug.LogError(Tagged(tag, message));
  }

  public static void LogErrorFormat(string tag, string format, params object[] args)
  {
    Debug.LogError(Tagged(tag, string.Format(format, args)));
  }

  private static string Tagged(string tag, string message)
  {
    // For example, tag "AI" and message "ready" give "[AI] ready"; a null tag leaves the brackets
    // empty.
    return "[" + tag + "] " + message;
  }
}
