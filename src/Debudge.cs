using UnityEngine;

/// <summary>
/// Tagged debug logging: each line starts with its tag.
/// </summary>
public static class Debudge
{
	public static void Log(string tag, string message)
	{
		Debug.Log(Format(tag, message));
	}

	public static void LogFormat(string tag, string format, params object[] parameters)
	{
		Log(tag, string.Format(format, parameters));
	}

	public static void LogWarning(string tag, string message)
	{
		Debug.LogWarning(Format(tag, message));
	}

	public static void LogWarningFormat(string tag, string format, params object[] parameters)
	{
		LogWarning(tag, string.Format(format, parameters));
	}

	public static void LogError(string message)
	{
		Debug.LogError(message);
	}

	public static void LogError(string tag, string message)
	{
		Debug.LogError(Format(tag, message));
	}

	public static void LogErrorFormat(string tag, string format, params object[] parameters)
	{
		LogError(tag, string.Format(format, parameters));
	}

	private static string Format(string tag, string message)
	{
		return string.Format("[{0}] {1}", tag, message);
	}
}
