/*
 * Fetches an asset registered for the .mp3 extension and returns its contents as an AudioClip.
 * GetRequestContents runs three checks in order: the request must be complete, the persistent file
 * must exist, and the request must not have failed. It throws InvalidOperationException at the
 * first check that does not pass, and only then hands the local path to LoadFromDisk. Clone builds
 * a fresh request of the same kind for another path.
 */
using TelraTia.AssetDownloader.AssetBundles;
using static TelraTia.AssetDownloader.FileIO.Files;
using UnityEngine;

namespace TelraTia.AssetDownloader.Requests
{
    [AssetRequest( ".mp3" )]
    [System.Diagnostics.DebuggerDisplay( "Audio Request: {m_RelativePath}" )]
    public class AudioDownloadRequest : AssetDownloadRequest<AudioClip>
    {
        public AudioDownloadRequest( string relativePath ) : base( relativePath )
        {
        }

        public override AudioClip GetRequestContents()
        {
            // Completion is tested before the file, so a request still downloading reports that it
            // is unfinished rather than that its file is missing.
            if( IsComplete == false )
            {
                throw new System.InvalidOperationException( 
                    "The request has not finished downloading; cannot get Audio Clip from "          + RelativePath );
            }

            string localPath = GetPersistentUri();
            if( System.IO.File.Exists( localPath ) == false )
            {
                throw new System.InvalidOperationException( 
                    "The file does not exist on disk; cannot get Audio Clip from "                   + RelativePath );
            }

            if( Failed )
            {
                throw new System.InvalidOperationException(
                    "The request failed downloading; cannot get Audio Clip content from " + RelativePath);
            }

            return LoadFromDisk( localPath );
        }

        public static AudioClip LoadFromDisk( string relativePath )
        {
            throw new System.NotImplementedException( "Loading an audio clip from disk has not been implemented yet." );
        }

        public override AssetDownloadRequest Clone( string relativePath )
        {
            return new AudioDownloadRequest( relativePath );
        }
    }
}
