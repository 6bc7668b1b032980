/*
 * Switches downloaded language-specific bundles from the current language code to a target code.
 * At construction, each downloaded bundle whose name ends in an underscore and the current code is
 * mapped to a target-language name, and those names become the paths of this bulk request.
 * StartDownload aborts all other requests first. Send totals the content lengths of those paths,
 * fails with DISK_FULL when free space is short, and otherwise runs the base download.
 * ReplaceAssets then unloads the starting-language bundles, and DeleteNewBundles removes the
 * target-language ones.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using TelraTia.AssetDownloader.AssetBundles;
using static TelraTia.AssetDownloader.FileIO.Files;

namespace TelraTia.AssetDownloader.Requests
{
    public class LanguageChangeRequest : BulkRequest
    {
        private readonly string m_StartingLanguageCode;
        private readonly string m_TargetLanguageCode;
        private double m_SizeInMegabytes;

        private IList<string> m_OriginalPaths;

        public LanguageChangeRequest( string targetLanguageCode ) : base( GetRequestTag( targetLanguageCode ),
            GetNewLanguageSwitchNames( targetLanguageCode ) )
        {
            // Lowercased to agree with GetNewLanguageSwitchNames, which built the path list from
            // lowercased codes before this body ran.
            m_StartingLanguageCode = LocalizationManager.Instance.Language.ToLower();
            m_TargetLanguageCode = targetLanguageCode.ToLower();
            m_SizeInMegabytes = -1.0;
        }

        public string StartingLanguageCode
        {
            get { return m_StartingLanguageCode; }
        }

        public string TargetLangaugeCode
        {
            get { return m_TargetLanguageCode; }
        }

        private double contentSizeInMegabytes
        {
            get { return m_SizeInMegabytes; }
        }

        public void ReplaceAssets()
        {
            if( IsComplete )
            {
                // Each path holds the target code. With target fr and start en, swapping
                // "_fr.unity3d" for "_en.unity3d" turns "ui_fr.unity3d" into "ui_en.unity3d", the
                // starting-language bundle that is then unloaded.
                string originalLanguageSearch = '_' + StartingLanguageCode;
                string targetLanguageSearch = '_' + TargetLangaugeCode;

                foreach( string relativePath in this )
                {
                    string extension = Path.GetExtension( relativePath );
                    string tempExtension = originalLanguageSearch + extension;
                    string originalPath = targetLanguageSearch + extension;


                    string tempPath = relativePath.Replace( originalPath, tempExtension );

                    AssetBundleCollection.Unload( tempPath, true );
                }
            }
            else
            {
                throw new System.InvalidOperationException( "Downloading for the " + TargetLangaugeCode +
                                                            " bundles has not completed so we can't replace bundles" );
            }
        }

        public string GetLanguageCodeSwitchTarget()
        {
            return m_TargetLanguageCode;
        }

        public void DeleteNewBundles()
        {
            // There is no completion check here: each target-language bundle is unloaded and its
            // persistent file deleted even while downloading.
            foreach( string bundlePath in this )
            {
                AssetBundleCollection.Unload( bundlePath, true );
                PersistentAssets.Delete( bundlePath );
            }
        }

        protected override IEnumerator Send()
        {
            // A finished request skips sizing and downloading, but still marks itself started and
            // runs the success and completion callbacks.
            if( IsComplete )
            {
                m_HasStarted = true;
                OnSuccess();
                OnComplete();
            }
            else
            {
                int contentSize = 0;
                // Paths are sized one after another; a path whose length request fails adds
                // nothing to the total.
                yield return RequestContentLength( ( success, size ) =>
                {
                    if( success )
                    {
                        contentSize += size;
                    }
                } );

                m_SizeInMegabytes = Utils.ConvertBytesToMegabytes( contentSize );

                while( contentSizeInMegabytes < 0.0 )
                {
                    yield return null;
                }

                // Utils returns whole megabytes, which are compared against the fractional total.
                // A shortfall fails the whole request before any bundle is fetched.
                double deviceFreeSpaceMB = Utils.GetDeviceFreeSpace();

                if( deviceFreeSpaceMB < contentSizeInMegabytes )
                {
                    OnFail( eFailReason.DISK_FULL );
                }
                else
                {
                    yield return SingletonComponent<AssetDownloader>.Instance.StartCoroutine( base.Send() );
                }
            }
        }

        /// <summary>
        /// A bulk request has no path of its own: the callback is given the content length of each of
        /// its paths in turn.
        /// </summary>
        private new IEnumerator RequestContentLength( System.Action<bool, int> callback )
        {
            foreach( string relativePath in this )
            {
                // A separate request is built per path through RequestFactory just to ask its
                // length, and each is awaited before the next starts.
                yield return RequestFactory.CreateRequest( relativePath ).RequestContentLength( callback );
            }
        }

        public override AssetDownloadRequest StartDownload()
        {
            // We don't want anything to be happening before this request begins, so
            // abort all others.

            SingletonComponent<AssetDownloader>.Instance.AbortAllRequests( deleteFiles: true );

            return base.StartDownload();
        }

        private static string GetRequestTag( string languageCode )
        {
            return "LanguageChangeRequest:" + languageCode;
        }

        private static IList<string> GetNewLanguageSwitchNames( string targetLanguageCode )
        {
            IList<string> originalPaths = AssetBundleCollection.DownloadedBundles;
            string currentLanguageCode = LocalizationManager.Instance.Language.ToLower();
            string newLanguageCode = targetLanguageCode.ToLower();

            List<string> result = new List<string>();

            string originalLanguageSearch = '_' + currentLanguageCode;

            // Example, with current "en" and target "fr": "ui_en.unity3d" gives extension
            // ".unity3d" and base "ui_en", which ends in "_en". Cutting 3 characters and adding
            // one back keeps "ui_", and then "fr.unity3d" is appended. Names without the suffix,
            // such as "shared.unity3d", are skipped. Because EndsWith is case-sensitive, only
            // lowercase codes in names match.
            for( int i = 0; i < originalPaths.Count; ++i )
            {
                string extension = Path.GetExtension( originalPaths[i] );
                string p = originalPaths[i].Substring( 0, originalPaths[i].Length - extension.Length );
                if( p.EndsWith( originalLanguageSearch ) )
                {
                    p = p.Substring( 0, p.Length - originalLanguageSearch.Length + 1 );
                    p += newLanguageCode + extension;
                    result.Add( p );
                }
            }

            return result;
        }

        public override AssetDownloadRequest Clone( string relativePath )
        {
            throw new System.NotImplementedException( "You can Clonse an instance of LanageChangeRequest with just a relative path");
        }
    }
}
