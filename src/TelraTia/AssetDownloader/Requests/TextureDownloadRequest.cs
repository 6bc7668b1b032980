/*
 * Downloads an image as a Texture2D, with an optional fallback texture. If a download fails while
 * a fallback is set, the request is finished as a success so the fallback can be returned. After a
 * success, GetRequestContents tries the persistent file and then the streaming-assets copy. A
 * texture is accepted only if its bytes start with the JPG or PNG signature and it decodes to more
 * than 1×1 pixels; otherwise the texture already held is returned. OnComplete drops the held
 * texture.
 */
using UnityEngine;
using static TelraTia.AssetDownloader.FileIO.Files;

namespace TelraTia.AssetDownloader.Requests
{
    [AssetRequest( ".png", ".tga", ".gif", ".jpeg", ".jpg" )]
    [System.Diagnostics.DebuggerDisplay( "Texture Request: {m_RelativePath}" )]
    public class TextureDownloadRequest : AssetDownloadRequest<Texture2D>
    {
        private const int MIN_TEXTURE_HEIGHT = 1;
        private const int MIN_TEXTURE_WIDTH = 1;

        private static readonly byte[] JPG_FILE_SIGNATURE = { 0xFF, 0xD8, 0xFF };
        private static readonly byte[] PNG_FILE_SIGNATURE = { 0x89, 0x50, 0x4E, 0x47 };

        private Texture2D m_LoadedTexture;
        /// <summary>
        /// OnSuccess sets this and OnFail clears it; GetRequestContents reads files from disk only
        /// while it is true.
        /// </summary>
        private bool m_PrimaryTextureSuccssful = false;
        private string m_FileName;

        public TextureDownloadRequest( string relativePath ) : base( relativePath )
        {
        }

        protected override void OnFail( eFailReason reason )
        {
            m_PrimaryTextureSuccssful = false;
            // Progress is forced to 1, the partial persistent file is deleted, and OnSuccess runs,
            // which sets the success flag again.
            if( m_LoadedTexture != null )
            {
                // Use the fallback texture.
                m_Progress = 1.0f;
                m_IsDownloading = false;
                DeletePersistentDataFile();
                OnSuccess();
            }
            else
            {
                base.OnFail( reason );
            }
        }

        protected override void OnSuccess()
        {
            m_PrimaryTextureSuccssful = true;

            if( m_LoadedTexture != null )
            {
                m_LoadedTexture.wrapMode = TextureWrapMode.Clamp;
            }

            base.OnSuccess();
        }

        public void SetFallbackTexture( Texture2D fallbackTexture )
        {
            m_LoadedTexture = fallbackTexture;
        }

        public override Texture2D GetRequestContents()
        {
            // On the fallback path the persistent file is already gone, so a valid
            // streaming-assets copy replaces the fallback; otherwise the fallback is returned.
            if( m_PrimaryTextureSuccssful )
            {
                LoadTextureFromDisk();
            }

            return m_LoadedTexture;
        }

        private void LoadTextureFromDisk()
        {
            string localPath = GetPersistentUri();
            string localStreamingPath = GetStreamingUri();

            if( System.IO.File.Exists( localPath ) )
            {
                Texture2D texture2D = LoadTextureFromFile( localPath );
                if( IsValidTexture( texture2D ) )
                {
                    m_LoadedTexture = texture2D;
                }
                else
                {
                    // The unusable file is deleted, and m_LoadedTexture keeps its previous value,
                    // as it also does when neither file exists.
                    System.IO.File.Delete( localPath );
                }
            }
            else if( StreamingAssets.Exists( localStreamingPath ) )
            {
                Texture2D texture2D = LoadTextureFromStreamingAssets( localStreamingPath );
                if( IsValidTexture( texture2D ) )
                {
                    m_LoadedTexture = texture2D;
                }
            }
        }

        protected override void OnComplete()
        {
            base.OnComplete();
            // Cleared after the base completion work, so GetRequestContents without a recorded
            // success then returns null.
            m_LoadedTexture = null;
        }

        //
        // Check the contents of the file data... looking for the first few bytes to match the supported
        // file formats
        //
        private static bool IsValidImageData( byte[] data )
        {
            if( data != null )
            {
                // Only the JPG and PNG signatures are checked, so data for the other listed
                // extensions is rejected and gives a null texture.
                bool isJPG = StartsWithSequence( data, JPG_FILE_SIGNATURE );
                bool isPNG = StartsWithSequence( data, PNG_FILE_SIGNATURE );
                return ( isJPG || isPNG );
            }

            return false;
        }

        private static bool IsValidTexture( Texture2D texture )
        {
            // Both sides must exceed 1. For example, a 1×1 texture is rejected and a 2×2 texture
            // passes.
            return texture != null && texture.width > MIN_TEXTURE_WIDTH && texture.height > MIN_TEXTURE_HEIGHT;
        }

        private static Texture2D LoadTextureFromBytes( byte[] data )
        {
            if( IsValidImageData( data ) )
            {
                // Made at the minimum size; LoadImage resizes it to the decoded image.
                Texture2D texture = new Texture2D( MIN_TEXTURE_WIDTH, MIN_TEXTURE_HEIGHT, TextureFormat.ARGB32, false );
                texture.LoadImage( data );
                return texture;
            }

            return null;
        }

        private static Texture2D LoadTextureFromFile( string path )
        {
            var bytes = System.IO.File.ReadAllBytes( path );
            return LoadTextureFromBytes( bytes );
        }

        private static Texture2D LoadTextureFromStreamingAssets( string path )
        {
            byte[] fileBytes = StreamingAssets.ReadAllBytes( path );
            return LoadTextureFromBytes( fileBytes );
        }

        public override AssetDownloadRequest Clone( string relativePath )
        {
            return new TextureDownloadRequest( relativePath );
        }
    }
}
