/*
 * Holds the downloader's settings as one serialized asset and turns them into ready-to-use values.
 * RemoteHost appends an optional subdirectory to the host, and ContentDirectory falls back to a
 * default folder name. The other properties pass stored values straight through. Derived values
 * are recomputed on every read, so edits to the asset show up at once.
 */
using System.IO;
using UnityEngine;

namespace TelraTia.AssetDownloader
{
    [CreateAssetMenu(fileName = CONFIGURATION_NAME, menuName = "ScriptableObjects/AssetDownloader/" + CONFIGURATION_NAME)]
    [ResourcePath("AssetDownloader/" + CONFIGURATION_NAME)]
    public class AssetDownloaderConfiguration : ScriptableSingleton<AssetDownloaderConfiguration>
    {
        private const string CONFIGURATION_NAME = "AssetDownloaderConfiguration";
        /// <summary>
        /// Returned by ContentDirectory when the custom-directory toggle is off or the custom value
        /// is empty.
        /// </summary>
        private const string DEFAULT_CONTENT_DIRECTORY = "Content";

        [SerializeField]
        private string m_RemoteHost;
        [SerializeField]
        private bool m_UseSubDirectory;
        [SerializeField, ConditionalShow("m_UseSubDirectory")]
        private string m_SubDirectory;
        [SerializeField]
        private bool m_CustomContentDirectory;
        [SerializeField, ConditionalShow("m_CustomContentDirectory")]
        private string m_ContentDirectory;
        [SerializeField]
        private string[] m_SignedCookiePairs;

        [Header("Debugging"), SerializeField]
        private bool m_ShowButton = true;

        /// <summary>
        /// Flags enum where Center has no bits set and each corner ORs two edges, so TopRight is 1
        /// | 2 = 3 and BottomLeft is 4 | 8 = 12.
        /// </summary>
        [System.Flags]
        public enum eAnchor
        {
            Center = 0,
            Top = 1 << 0,
            Right = 1 << 1,
            Bottom = 1 << 2,
            Left = 1 << 3,
            TopRight = Top | Right,
            TopLeft = Top | Left,
            BottomRight = Bottom | Right,
            BottomLeft = Bottom | Left
        }

        [ConditionalShow("m_ShowButton"), SerializeField]
        private eAnchor m_ButtonAnchor = eAnchor.TopRight;

        public string RemoteHost
        {
            get
            {
                // The subdirectory applies only when the toggle is set and the text is non-empty.
                // Path.Combine inserts the platform separator, so host plus bundles gives
                // host/bundles where that separator is a slash.
                if(m_UseSubDirectory && !string.IsNullOrEmpty(m_SubDirectory))
                {
                    return Path.Combine(m_RemoteHost, m_SubDirectory);
                }
                return m_RemoteHost;
            }
        }

        public string ContentDirectory
        {
            get
            {
                if(m_CustomContentDirectory && !string.IsNullOrEmpty(m_ContentDirectory))
                {
                    return m_ContentDirectory;
                }
                return DEFAULT_CONTENT_DIRECTORY;
            }
        }

        public string[] SignedCookiePairs
        {
            get
            {
                // Returns the serialized array itself, so changes a caller makes to it alter the
                // asset's data.
                return m_SignedCookiePairs;
            }
        }

        public bool ShowButton
        {
            get
            {
                return m_ShowButton;
            }
        }

        public eAnchor ButtonAnchor
        {
            get
            {
                return m_ButtonAnchor;
            }
        }

        private static void LogWarningFormat(string format, params string[] parameters)
        {
            Debudge.LogFormat(CONFIGURATION_NAME, format, parameters);
        }
    }
}
