/*
 * Maps request-header enum values to HTTP header names through a static dictionary. It also
 * exposes those names as constants in Keys for direct use.
 */
using System.Collections.Generic;

namespace TelraTia.AssetDownloader
{
    public static class RequestHeaderHelper
    {
        /// <summary>
        /// Built once when the class is first used. An enum value without an entry here makes
        /// EnumToString return an empty string.
        /// </summary>
        private static readonly Dictionary<eRequestHeader, string> MAP = new Dictionary<eRequestHeader, string>
        {
            { eRequestHeader.AcceptRanges, Keys.ACCEPT_RANGES},
            { eRequestHeader.CacheControl, Keys.CACHE_CONTROL},
            { eRequestHeader.Connection, Keys.CONNECTION},
            { eRequestHeader.ContentLength, Keys.CONTENT_LENGTH},
            { eRequestHeader.ContentType, Keys.CONTENT_TYPE},
            { eRequestHeader.Date, Keys.DATE},
            { eRequestHeader.ETag, Keys.ETAG},
            { eRequestHeader.LastModified, Keys.LAST_MODIFIED},
            { eRequestHeader.Server, Keys.SERVER},
            { eRequestHeader.Via, Keys.VIA},
            { eRequestHeader.XAmzCfId, Keys.X_AMZ_CF_ID},
            { eRequestHeader.XCache, Keys.XCACHE}
        };

        public static string EnumToString(eRequestHeader header)
        {
            // Unmapped values return an empty string rather than throwing KeyNotFoundException.
            if(MAP.ContainsKey(header))
            {
                return MAP[header];
            }
            return string.Empty;
        }

        /// <summary>
        /// Public, so callers can use the header names without going through the enum.
        /// </summary>
        public static class Keys
        {
            public const string ACCEPT_RANGES = "Accept-Ranges";
            public const string CACHE_CONTROL = "Cache-Control";
            public const string CONNECTION = "Connection";
            public const string CONTENT_LENGTH = "Content-Length";
            public const string CONTENT_TYPE = "Content-Type";
            public const string DATE = "Date";
            public const string ETAG = "ETag";
            public const string LAST_MODIFIED = "Last-Modified";
            public const string SERVER = "Server";
            public const string VIA = "Via";
            public const string X_AMZ_CF_ID = "X-Amz-Cf-Id";
            public const string XCACHE = "X-Cache";
        }
    }
}
