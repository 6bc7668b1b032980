/*
 * Configuration that flattens nested JSON objects into dot-separated keys with string values, read
 * under the DLCStructure key, with UpdateFromSwrve set to false.
 */
using TelraTia.JsonUtilities;
using System.Collections;

namespace TelraTia.AssetDownloader.DLC
{
    public class StructureConfiguration : BaseConfiguration
    {
        private const string DATA_SERVER_CLIENT_KEY = "DLCStructure";
        private const string SEPARATOR = ".";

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
                return false;
            }
        }

        protected override void LoadFromJsonFile(JSONFile jsonFile)
        {
            if(jsonFile != null)
            {
                m_ConfigurationContent.Clear();
                foreach(var key in jsonFile.GetAllKeys())
                {
                    // Only top-level values that are Hashtables are walked; top-level strings and
                    // other values are ignored.
                    var v = jsonFile.GetObjectValue(key, null);
                    var type = v.GetType();
                    if(type == typeof(Hashtable))
                    {
                        ProcessHashtable(key, v as Hashtable);
                    }
                }
            }
        }

        /// <summary>
        /// Recurses through nested Hashtables, joining keys with a dot, so {"ui": {"icons":
        /// {"main": "a"}}} stores ui.icons.main -&gt; a. Non-string leaves are skipped. Because Add
        /// is used, two routes that flatten to the same key throw ArgumentException.
        /// </summary>
        private void ProcessHashtable(string prefix, Hashtable ht)
        {
            foreach(string key in ht.Keys)
            {
                string newString = prefix + SEPARATOR + key;
                var o = ht[key];
                var type = o.GetType();
                if(type == typeof(Hashtable))
                {
                    ProcessHashtable(newString, o as Hashtable);
                }
                else if(type == typeof(string))
                {
                    m_ConfigurationContent.Add(newString, o.ToString());
                }
            }
        }
    }
}
