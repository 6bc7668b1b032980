/*
 * Class attribute holding a resource path with one leading slash removed; for example, "/ui/menu"
 * becomes "ui/menu". A null or empty path logs an error and leaves Path null.
 */
using System;

namespace TelraTia
{
    [AttributeUsage( AttributeTargets.Class )]
    public class ResourcePathAttribute : Attribute
    {
        public string Path { get; set; }

        public ResourcePathAttribute( string path )
        {
            //Check that it's not empty!
            if( !string.IsNullOrEmpty( path ) )
            {
                //Remove any initial '/'
                if( path[ 0 ] == '/' )
                {
                    path = path.Substring( 1 );
                }

                //Save to our path
                Path = path;
            }
            else
            {
                UnityEngine.Debug.LogError( "Invalid path (empty/null)." );
            }
        }
    }
}
