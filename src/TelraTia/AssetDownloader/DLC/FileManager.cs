/*
 * Resolves an asset path from a DLC key in two lookups. The structure configuration maps the key
 * to a path key, and the paths configuration maps that path key to the asset. Load must run before
 * GetPath because both configurations are created only there. Each Load replaces them with fresh
 * instances.
 */
using UnityEngine;

namespace TelraTia.AssetDownloader.DLC
{
    public static class FileManager
    {
        private const string DEBUDGE_TAG = "AssetManager_DLC";
        private const string DLC_STRUCTURE_MISSING_TEMPLATE = "Key {0} not found in DLC Structure!";
        private const string DLC_PATHS_MISSING_TEMPLATE = "Path Key {0} not found in DLC Paths!";
        
        private static PathsConfiguration m_DLCPaths;
        private static StructureConfiguration m_DLCStructure;

        public static void Load()
        {
            LoadConfigs();
        }

        public static string GetPath(string key)
        {
            string path = string.Empty;
            // Example: structure entry ui.icons -> iconsPath and paths entry iconsPath ->
            // bundles/icons make GetPath("ui.icons") return bundles/icons. A miss at either step
            // logs a warning and leaves the result empty.
            if(m_DLCStructure.ContainsKey(key))
            {
                path = m_DLCStructure[key];
            }
            else
            {
                LogExceptionFormat(DLC_STRUCTURE_MISSING_TEMPLATE, key);
            }

            string asset = string.Empty;
            // An empty path, whether from a miss or from an empty stored value, skips the second
            // lookup.
            if(!string.IsNullOrEmpty(path))
            {
                if(m_DLCPaths.ContainsKey(path))
                {
                    asset = m_DLCPaths[path];
                }
                else
                {
                    LogExceptionFormat(DLC_PATHS_MISSING_TEMPLATE, path);
                    Log("Path Key " + path + " Not found in DLC Paths!");
                }
            }
            return asset;
        }

        private static void LoadConfigs()
        {
            m_DLCPaths = ScriptableObject.CreateInstance<PathsConfiguration>();
            m_DLCPaths.Load();

            m_DLCStructure = ScriptableObject.CreateInstance<StructureConfiguration>();
            m_DLCStructure.Load();
        }

        private static void Log(string message)
        {
            Debudge.Log(DEBUDGE_TAG, message);
        }

        private static void LogExceptionFormat(string format, params object[] parameters)
        {
            Debudge.LogWarningFormat(DEBUDGE_TAG, format, parameters);
        }
    }
}
