/*
 * Downloads a manifest that names a single asset, then hands off to a child request for that
 * asset. The download is stored beside the current manifest with a "__NEW" suffix. On success both
 * manifests are loaded, the child request is created and linked to this request's callbacks, the
 * current manifest file is replaced if the two differ, the temporary file is removed, and the
 * child starts. Failures are reported only when no usable manifest is already on disk.
 */
using System.IO;
using static TelraTia.AssetDownloader.FileIO.Files;

namespace TelraTia.AssetDownloader.Requests
{
    [AssetRequest( ".manifest" )]
    [System.Diagnostics.DebuggerDisplay( "Manifest Request: {m_RelativePath}, Child: {m_ChildRelativePath}" )]
    public class ManifestRequest : AssetDownloadRequest
    {
        private AssetDownloadRequest m_ChildRequest;
        private string m_ChildRelativePath;
        private ManifestEntry m_CurrentManifest;
        protected ManifestEntry m_NewManifest;

        private const string NEW_MANIFEST_PERSISTENT_POSTFIX = "__NEW";

        public ManifestRequest( string relativePath ) : base( relativePath )
        {
            // Placeholder for the debugger display until OnSuccess sets the child path or an error
            // marker.
            m_ChildRelativePath = "[Not Started]";
        }

        protected override void OnFail( eFailReason reason )
        {
            // A failure is not reported when a manifest on disk needs no new content. A lost
            // connection with nothing usable on disk is reported as
            // MANIFEST_OFFLINE_REQUIRES_DOWNLOAD.
            ManifestEntry entry = ManifestEntry.LoadFromDisk( RelativePath );
            if( entry == null || entry.RequiresContentDownload() )
            {
                if( reason == eFailReason.CANNOT_CONNECT_TO_INTERNET )
                {
                    base.OnFail( eFailReason.MANIFEST_OFFLINE_REQUIRES_DOWNLOAD );
                }
                else
                {
                    base.OnFail( reason );
                }
            }

            DeletePersistentDataFile();
        }

        protected override void OnDownloadHandlerMoveAsset( string src, string dst )
        {
            // The separate name leaves the current manifest untouched until OnSuccess has compared
            // the two.
            string movedFilePath = dst + NEW_MANIFEST_PERSISTENT_POSTFIX;
            base.OnDownloadHandlerMoveAsset( src, movedFilePath );
        }

        protected override void OnSuccess()
        {
            // Reads both the new and the current manifest before anything is changed on disk. A
            // cache hit downloads no "__NEW" file: the current manifest is then the new one.
            m_CurrentManifest = ManifestEntry.LoadFromDisk( RelativePath );
            m_NewManifest = ManifestEntry.LoadFromDisk( RelativePath + NEW_MANIFEST_PERSISTENT_POSTFIX ) ?? m_CurrentManifest;

            if( m_NewManifest == null )
            {
                m_ChildRelativePath = "[Manifest Error]";
                OnFail( eFailReason.MANIFEST_OFFLINE_REQUIRES_DOWNLOAD );
            }
            else
            {
                m_ChildRelativePath = m_NewManifest.RelativePath;

                // The child is built from the path named inside the new manifest and linked to
                // this request's callbacks. It is started only after the manifest files have been
                // settled below.
                m_ChildRequest = RequestFactory.CreateRequest( m_ChildRelativePath );
                ( (IAssetRequest)m_ChildRequest ).IsChild = true;

                CombineCallbacks( m_ChildRequest, this );
                ( (System.IDisposable)this ).Dispose();

                string originalRelativePath = PersistentAssets.RelativeToAbsolutePath( RelativePath );

                string tempRealativePath = RelativePath + NEW_MANIFEST_PERSISTENT_POSTFIX;
                string tempRelativePathAbsolute = PersistentAssets.RelativeToAbsolutePath( tempRealativePath );

                if( m_CurrentManifest == null || m_CurrentManifest != m_NewManifest )
                {
                    // Content named by both manifests is deleted only when the new manifest needs
                    // a content download. The manifest file itself is replaced by the "__NEW" copy
                    // whenever the two differ.
                    if( m_NewManifest.RequiresContentDownload() )
                    {
                        if( m_CurrentManifest != null )
                        {
                            PersistentAssets.Delete( m_CurrentManifest.RelativePath );
                        }
                        PersistentAssets.Delete( m_NewManifest.RelativePath );
                        m_NewManifest.OverwriteAssetManifest();
                    }

                    File.Delete( originalRelativePath );
                    File.Copy( tempRelativePathAbsolute, originalRelativePath );
                }

                // Runs in every branch. On a cache hit no temporary file exists, and File.Delete
                // does not throw for a missing file.
                File.Delete( tempRelativePathAbsolute );

                m_ChildRequest.StartDownload();
            }
        }

        protected override void OnComplete()
        {
            //Unlike the base class we don't tell the AssetDownloader that this download has completed.
        }

        public override AssetDownloadRequest Clone( string relativePath )
        {
            return new ManifestRequest( relativePath );
        }
    }
}
