/*
 * Configuration mapping DLC path keys to asset paths, read under the DLCPaths key, with
 * UpdateFromSwrve set to true.
 */
using TelraTia.JsonUtilities;

namespace TelraTia.AssetDownloader.DLC
{
    public class PathsConfiguration : BaseConfiguration
    {
        private const string DATA_SERVER_CLIENT_KEY = "DLCPaths";

        protected override string Key
        {
            get
            {
                return DATA_SERVER_CLIENT_KEY;
            }
        }

        protected override bool UpdateFromSwrve
        {
            get
            {
                return true;
            }
        }

        protected override void LoadFromJsonFile(JSONFile jsonFile)
        {
            if(jsonFile != null)
            {
                // Loading replaces the previous contents. Keys whose value is missing or empty are
                // dropped, so the indexer and ContainsKey treat them as absent.
                m_ConfigurationContent.Clear();
                foreach(var key in jsonFile.GetAllKeys())
                {
                    string value = jsonFile.GetStringValue(key, string.Empty);
                    if(!string.IsNullOrEmpty(value))
                    {
                        m_ConfigurationContent.Add(key, value);
                    }
                }
            }
        }
    }
}
