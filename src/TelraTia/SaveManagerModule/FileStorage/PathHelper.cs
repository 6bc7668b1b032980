using System.IO;

namespace TelraTia.SaveManagerModule.FileStorage
{
    public static class PathHelper
    {
        /// <summary>
        /// Joins the parts with the platform's separator.
        /// </summary>
        public static string Combine(params string[] parts)
        {
            return Path.Combine(parts);
        }
    }
}
