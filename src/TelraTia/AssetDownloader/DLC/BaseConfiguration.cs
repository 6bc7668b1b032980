/*
 * Base for key-value configurations whose subclasses fill m_ConfigurationContent. It adds a lookup
 * that does not throw on a missing key and enumerates keys in sorted order.
 */
using TelraTia.Configurations;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TelraTia.AssetDownloader.DLC
{
    public abstract class BaseConfiguration : SwrveDynamicConfiguration, IEnumerable<string>
    {
        protected abstract bool UpdateFromSwrve
        {
            get;
        }

        protected Dictionary<string, string> m_ConfigurationContent = new Dictionary<string, string>();

        public string this[string path]
        {
            get
            {
                // A missing path gives an empty string instead of a KeyNotFoundException, so an
                // absent key looks the same as an empty value; ContainsKey tells them apart.
                string returnValue = string.Empty;

                if(m_ConfigurationContent.ContainsKey(path))
                {
                    returnValue = m_ConfigurationContent[path];
                }
                
                return returnValue;
            }
        }
        
        public bool ContainsKey(string key)
        { 
            return m_ConfigurationContent.ContainsKey(key);
        }

        public IEnumerator<string> GetEnumerator()
        {
            // Keys are copied and sorted with the default string comparer when enumeration begins,
            // so the order does not follow insertion.
            var keys = m_ConfigurationContent.Keys.ToList();
            keys.Sort();
            for(int i = 0; i < keys.Count; ++i)
            {
                yield return keys[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
