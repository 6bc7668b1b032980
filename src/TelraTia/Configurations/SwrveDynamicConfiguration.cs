using TelraTia.JsonUtilities;
using UnityEngine;

namespace TelraTia.Configurations
{
    /// <summary>
    /// A configuration named by Key whose values Swrve can supply remotely. Swrve is not rebuilt and
    /// never reports in (SwrveComponent), so the values are those of the bundled file
    /// Resources/Configs/&lt;Key&gt;.json.
    /// </summary>
    public abstract class SwrveDynamicConfiguration : ScriptableObject
    {
        #region PROPERTIES

        protected abstract string Key
        {
            get;
        }

        #endregion

        #region FUNCTIONS

        /// <summary>
        /// Reads the configuration's file and hands it to LoadFromJsonFile; a missing file gives an
        /// empty one.
        /// </summary>
        public void Load()
        {
            JSONFile jsonFile = CreateInstance<JSONFile>();
            jsonFile.Initialize(JSONFile.DefaultPathWithKey(Key));
            LoadFromJsonFile(jsonFile);
            DestroyImmediate(jsonFile);
        }

        protected abstract void LoadFromJsonFile(JSONFile jsonFile);

        #endregion
    }
}
