// Stand-in for UnityEngine.AndroidJavaClass, AndroidJavaObject and AndroidJNIHelper (Unity engine): there is no
// device here; the calls answer from this machine where the answer is a fact of it (free disk space), else the
// default (no streaming-assets file exists).
using System;
using System.IO;

namespace UnityEngine
{
  public class AndroidJavaObject : IDisposable
  {
    public IntPtr GetRawObject() { return IntPtr.Zero; }
    public void Dispose() { }
  }

  public class AndroidJavaClass : AndroidJavaObject
  {
    readonly string m_ClassName;

    public AndroidJavaClass(string className) { m_ClassName = className; }

    public void CallStatic(string methodName, params object[] args) { }

    public T CallStatic<T>(string methodName, params object[] args)
    {
      if (methodName == "GetDeviceFreeSpace")
        return (T)Convert.ChangeType(new DriveInfo(Path.GetPathRoot(Path.GetFullPath(Application.persistentDataPath))).AvailableFreeSpace, typeof(T));
      return default(T);
    }
  }

  public static class AndroidJNIHelper
  {
    public static T ConvertFromJNIArray<T>(IntPtr array) { return default(T); }
  }
}
