/*
 * Thin JNI bridge to a static Java class that reports whether files exist and reads them as bytes
 * or text, so it needs the Android player. The Java class handle is created on first use and
 * reused by all later calls.
 */
using UnityEngine;

namespace TelraTia.AssetDownloader.FileIO
{
    public static class AndroidFileHelper
    {
        private const string androidClassName = "com.AssetDownloader.AssetDownloader";

        private static class Functions
        {
            public const string REGISTER_CALLBACK_HANDLER = "registerCallbackHandler";
            public const string FILE_EXISTS = "fileExists";
            public const string LOAD_FILE_BYTES = "loadFileBytes";
            public const string LOAD_FILE_TEXT = "loadFileText";
        }

        private static AndroidJavaClass m_PluginClass;

        private static AndroidJavaClass PluginClass
        {
            get
            {
                if(m_PluginClass == null)
                {
                    m_PluginClass = new AndroidJavaClass(androidClassName);
                }
                return m_PluginClass;
            }
        }

        public static void RegisterCallbackHandler(GameObject caller)
        {
            // Only the GameObject's name is passed to Java, not a reference to the object.
            PluginClass.CallStatic(Functions.REGISTER_CALLBACK_HANDLER, caller.name);
        }

        public static bool Exists(string path)
        {
            return PluginClass.CallStatic<bool>(Functions.FILE_EXISTS, path);
        }

        public static byte[] ReadAllBytes(string path)
        {
            byte[] result = null;

            AndroidJavaObject jo = PluginClass.CallStatic<AndroidJavaObject>(Functions.LOAD_FILE_BYTES, path);
            // A null Java result or a null raw pointer leaves the result null instead of
            // converting.
            System.IntPtr ptr = jo != null ? jo.GetRawObject() : System.IntPtr.Zero;

            if(ptr != System.IntPtr.Zero)
            {
                // Copies the Java byte array into a new managed array.
                result = AndroidJNIHelper.ConvertFromJNIArray<byte[]>(ptr);
            }
            return result;
        }

        public static string ReadAllText(string path)
        {
            return PluginClass.CallStatic<string>(Functions.LOAD_FILE_TEXT, path);
        }
    }
}
