/*
 * Turns a bundle's relative path into a URL according to the player setting for bundle location.
 * The ASK and SERVER settings both end in AssetLocator.GetRemoteUri. The CONFIG setting reads a
 * JSON file two folders above Application.dataPath, picks a folder key from the bundle's file
 * name, and builds a file URI from that folder and the file name.
 */
using TelraTia.AssetDownloader.Settings;
using TelraTia.JsonUtilities;
using UnityEngine;
using System.IO;

namespace TelraTia.AssetDownloader.Utilities
{
    public static class EditorUtils
    {
        public const string MENU_PATH_BASE = "Landano/Asset Downloader/";

        private const string FILE_SCHEME = "file";
        private const string STEPS_FILE_EXTENSION = "xml";

        private static string m_UserSpecifiedAssetBundlePath = null;
        
        /// <summary>
        /// Creates the URL of the asset bundle based on the currently selected location
        /// specified by the user.
        /// </summary>
        /// <param name="relativePath">The location of the asset bundle relative to the root of the URL</param>
        /// <returns>The URL of the asset bundle</returns>
        public static string GetBundleUrl(string relativePath)
        {
            // Stays empty if the setting holds a value other than the three handled cases.
            string bundleUrl = string.Empty;

            switch (GetBundleLocationSetting())
            {
                case eBundleLocation.ASK:
                    // Through GetUserSpecifiedBundleUri, this resolves exactly as SERVER does.
                    bundleUrl = GetUserSpecifiedBundleUri(relativePath);
                    break;
                case eBundleLocation.CONFIG:
                    bundleUrl = GetUrlFromConfig(relativePath);
                    break;
                case eBundleLocation.SERVER:
                    bundleUrl = AssetLocator.GetRemoteUri(relativePath);
                    break;
            }

            return bundleUrl;
        }

        private static eBundleLocation GetBundleLocationSetting()
        {
            return AssetDownloaderPlayerSettings.BundleLocation;
        }

        private static string GetLocalConfigPath()
        {
            // Relative to Application.dataPath; the leading slash is trimmed by the caller before
            // combining.
            return "/../../config.json";
        }

        /// <summary>
        /// Gets the bundle uri from the config file.
        /// </summary>
        /// <param name="relativePath"></param>
        /// <returns>The uri of the bundle specified in the asset path.</returns>
        private static string GetUrlFromConfig(string relativePath)
        {
            string LOCAL_CONFIG_PATH = GetLocalConfigPath();

            // The trim matters because Path.Combine returns a rooted second argument by itself;
            // with it, "/Proj/Assets" becomes "/Proj/Assets/../../config.json".
            string localConfigFile = Path.Combine(Application.dataPath, LOCAL_CONFIG_PATH.TrimStart('/'));
            // A new JSONFile is created on every call, so the config is read again for each URL.
            JSONFile localJson = ScriptableObject.CreateInstance<JSONFile>();
            localJson.Initialize(localConfigFile);

            string bundlePath;
            string fileName = Path.GetFileName(relativePath);

            // The checks are case-sensitive and stickers is tested first, so a name containing
            // both tags uses the stickers folder; any other name falls to activities.
            if (fileName.Contains(BundleTags.STICKERS))
            {
                bundlePath = localJson.GetStringValue(BundlePathKeys.STICKERS, string.Empty);
            }
            else if (fileName.Contains(BundleTags.ZONE))
            {
                bundlePath = localJson.GetStringValue(BundlePathKeys.ZONE, string.Empty);
            }
            else
            {
                bundlePath = localJson.GetStringValue(BundlePathKeys.ACTIVITIES, string.Empty);
            }

            // A missing key gives an empty folder, and Path.Combine then returns just the file
            // name.
            string bundleUri = Path.Combine(bundlePath, fileName);
            return string.Format("{0}://{1}", FILE_SCHEME, bundleUri);
        }

        private static string GetUserSpecifiedBundleUri(string relativePath)
        {
            return AssetLocator.GetRemoteUri(relativePath);
        }
        private static class BundlePathKeys
        {
            public const string ACTIVITIES = "ACTIVITIES_BUNDLE_PATH";
            public const string STICKERS = "STICKERS_BUNDLE_PATH";
            public const string ZONE = "ZONE_BUNDLE_PATH";
        }
        private static class BundleTags
        {
            public const string STICKERS = "stickers";
            public const string ZONE = "zone";
        }
    }
}
