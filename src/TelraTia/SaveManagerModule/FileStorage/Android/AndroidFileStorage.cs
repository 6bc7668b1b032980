using System.IO;
using UnityEngine;

namespace TelraTia.SaveManagerModule.FileStorage.Android
{
    /// <summary>
    /// The device's app file folders. On this host they are folders under
    /// Application.persistentDataPath.
    /// </summary>
    public static class AndroidFileStorage
    {
        #region PROPERTIES

        public static string InternalFilesPath
        {
            get { return Path.Combine(Application.persistentDataPath, "files"); }
        }

        public static string ExternalFilesPath
        {
            get { return Path.Combine(Application.persistentDataPath, "external", "files"); }
        }

        #endregion

        #region FUNCTIONS

        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        #endregion
    }
}
