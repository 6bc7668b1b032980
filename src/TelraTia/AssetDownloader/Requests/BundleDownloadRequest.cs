/*
 * Requests an AssetBundle for the .unity3d extension. The path is mapped through
 * AssetLocator.GetBundlePath. The remote URI is built from the mapped path, and the contents come
 * from AssetBundleCollection.Load instead of a file read here.
 */
using TelraTia.AssetDownloader.AssetBundles;
using UnityEngine;

namespace TelraTia.AssetDownloader.Requests
{
    [AssetRequest( ".unity3d" )]
    [System.Diagnostics.DebuggerDisplay( "Bundle Request: {m_RelativePath}" )]
    public class BundleDownloadRequest : AssetDownloadRequest<AssetBundle>
    {
        public BundleDownloadRequest( string relativeBundlePath ) : base( relativeBundlePath )
        {
            // The base constructor sees the unmapped path; this overwrite means every later use
            // sees the mapped one.
            RelativePath = AssetLocator.GetBundlePath( relativeBundlePath );
        }

        protected override string GetRemoteUri()
        {
            return AssetLocator.GetRemoteUri( RelativePath );
        }

        public override AssetBundle GetRequestContents()
        {
            return AssetBundleCollection.Load( RelativePath );
        }

        public override AssetDownloadRequest Clone( string relativePath )
        {
            return new BundleDownloadRequest( relativePath );
        }
    }
}
