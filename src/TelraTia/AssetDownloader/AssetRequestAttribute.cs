/*
 * Attribute that tags a class with the file extensions it handles, allowed once per class and not
 * inherited by subclasses. Preserve keeps it through Unity's code stripping.
 */
using System;
using UnityEngine.Scripting;

namespace TelraTia.AssetDownloader
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    [Preserve]
    public class AssetRequestAttribute : Attribute
    {
        private readonly string[] m_SupportedExtensions;

        public AssetRequestAttribute(params string[] supportedExtensions)
        {
            // Called with no arguments, the params array is empty rather than null.
            m_SupportedExtensions = supportedExtensions;
        }

        public string[] SupportedExtensions
        {
            get
            {
                return m_SupportedExtensions;
            }
        }
    }
}
