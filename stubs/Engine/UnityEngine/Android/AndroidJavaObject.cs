// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Unity's bridge to the Android Java side):
// there is no device here. A call answers from this machine where the answer is a fact of the machine (free
// disk space, uptime, data folder, device name, app version), else the type's default.
using System;
using System.IO;

namespace UnityEngine
{
  public class AndroidJavaObject : IDisposable
  {
    public AndroidJavaObject(string className, params object[] args) { }

    public void Call(string methodName, params object[] args) { }
    public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
    public void CallStatic(string methodName, params object[] args) { }
    public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
    public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName); }
    public void Dispose() { }
    /// <summary>No Java object stands behind this one: a null reference.</summary>
    public IntPtr GetRawObject() { return IntPtr.Zero; }

    static T Answer<T>(string name)
    {
      object answer = null;
      switch (name)
      {
        case "GetDeviceFreeSpace": answer = (float)new DriveInfo(Path.GetPathRoot(Path.GetFullPath(Application.persistentDataPath))).AvailableFreeSpace; break;
        case "GetDeviceUptime": answer = Environment.TickCount64; break;
        case "PersistentDataPath": answer = Application.persistentDataPath; break;
        case "GetDeviceName": answer = Environment.MachineName; break;
        case "GetApplicationVersion": answer = Application.version; break;
        case "currentActivity": answer = new AndroidJavaObject("android.app.Activity"); break;
      }
      return answer is T t ? t : default(T);
    }
  }

  public static class AndroidJNIHelper
  {
    public static T ConvertFromJNIArray<T>(IntPtr array) { return default(T); }
  }

  public class AndroidJavaClass : AndroidJavaObject
  {
    public AndroidJavaClass(string className) : base(className) { }
  }
}
