using System.Collections;
using System.IO;
using Newtonsoft.Json.Linq;
using TelraTia.SaveManagerModule.FileStorage.Android;

namespace TelraTia.SaveManagerModule.FileStorage
{
    /// <summary>
    /// The older save format: the data as JSON encrypted with SaveEncryption, in
    /// "&lt;directory&gt;/&lt;name&gt;.bsesf" under the internal files folder (or, on older installs,
    /// the external one). It is only read, to move its data into the signed file, and then deleted.
    /// </summary>
    public class EncryptedSaveFile
    {
        #region CONST

        private const string EXTENSION = ".bsesf";

        #endregion

        #region FIELDS

        private readonly string m_RelativePath;

        #endregion

        #region FUNCTIONS

        public EncryptedSaveFile(string directoryName, string fileName)
        {
            m_RelativePath = Path.Combine(directoryName, fileName + EXTENSION);
        }

        /// <summary>
        /// The file's data, or null when there is no file or it cannot be read.
        /// </summary>
        public Hashtable CopyData()
        {
            string path = ExistingPath();
            if (path == null)
            {
                return null;
            }
            try
            {
                Hashtable data = new Hashtable();
                foreach (JProperty property in JObject.Parse(SaveEncryption.Decrypt(File.ReadAllBytes(path))).Properties())
                {
                    data[property.Name] = ((JValue)property.Value).Value;
                }
                return data;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        public void Delete()
        {
            string path = ExistingPath();
            if (path != null)
            {
                File.Delete(path);
            }
        }

        private string ExistingPath()
        {
            foreach (string parent in new[] { AndroidFileStorage.InternalFilesPath, AndroidFileStorage.ExternalFilesPath })
            {
                string path = PathHelper.Combine(parent, m_RelativePath);
                if (AndroidFileStorage.FileExists(path))
                {
                    return path;
                }
            }
            return null;
        }

        #endregion
    }
}
