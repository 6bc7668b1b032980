/*
 * Fetches an asset registered for the .mp4 extension and returns its contents as a Texture.
 * GetRequestContents requires, in order, a completed request, an existing persistent file and no
 * failure. It throws InvalidOperationException at the first unmet condition before handing the
 * local path to LoadFromDisk. Clone builds a new request of the same kind for another path.
 */
using UnityEngine;
using TelraTia.AssetDownloader.AssetBundles;

namespace TelraTia.AssetDownloader.Requests
{
    [AssetRequest( ".mp4" )]
    [System.Diagnostics.DebuggerDisplay( "Video Request: {m_RelativePath}" )]
    public class VideoDownloadRequest : AssetDownloadRequest<Texture>
    {
        public VideoDownloadRequest( string relativePath ) : base( relativePath )
        {
        }

        public override Texture GetRequestContents()
        {
            if( IsComplete == false )
            {
                throw new System.InvalidOperationException(
                    "The request has not finished downloading; cannot get Moview Texture from "          + RelativePath );
            }

            string localPath = GetPersistentUri();
            if( System.IO.File.Exists( localPath ) == false )
            {
                throw new System.InvalidOperationException(
                    "The file does not exist on disk; cannot get Movie Texture from "                   + RelativePath );
            }

            // Failed is tested last, so a failed request whose file is still on disk is rejected
            // only by this check.
            if( Failed )
            {
                throw new System.InvalidOperationException(
                    "The request failed downloading; cannot get Movie Texture content from " + RelativePath);
            }

            return LoadFromDisk( localPath );
        }

        public static Texture LoadFromDisk( string relativePath )
        {
            throw new System.NotImplementedException( "Loading an video from disk has not been implemented yet." );
        }

        public override AssetDownloadRequest Clone( string relativePath )
        {
            return new VideoDownloadRequest( relativePath );
        }
    }
}
