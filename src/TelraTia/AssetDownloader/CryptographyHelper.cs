/*
 * Computes a file's hash as a lowercase hex string, with one wrapper per algorithm, all routed
 * through Hash<T>. Hash<T> looks up the algorithm type's own Create method by reflection and
 * invokes it to get an instance. It then streams the file through that instance and formats the
 * digest. A missing file yields an empty string.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using UnityEngine;

namespace TelraTia.AssetDownloader
{
    public static class CryptographyHelper
    {
        private const string METHOD_INFO_ARG_NAME = "Create";
        private const string METHOD_INFO_NULL_MESSAGE = "MethodInfo is null. Returning Empty string";

        public static string MD5(string filename)
        {
            return Hash<System.Security.Cryptography.MD5>(filename);
        }

        public static string SHA1(string filename)
        {
            return Hash<System.Security.Cryptography.SHA1>(filename);
        }

        public static string SHA256(string filename)
        {
            return Hash<System.Security.Cryptography.SHA256>(filename);
        }

        public static string SHA512(string filename)
        {
            return Hash<System.Security.Cryptography.SHA512>(filename);
        }

        public static string Hash(string filename)
        {
            string value = string.Empty;
            return value;
        }

        public static string Hash<T>(string filename) where T : HashAlgorithm
        {
            if(File.Exists(filename))
            {
                MethodInfo[] methodInfos = typeof(T).GetMethods();
                // Matches only a method named Create that is declared on T itself, not one
                // inherited from HashAlgorithm, and invokes it with no arguments.
                MethodInfo methodInfo = methodInfos.First(arg => arg.Name == METHOD_INFO_ARG_NAME && arg.DeclaringType == typeof(T));
                if(methodInfo == null)
                {
                    Debug.Log(METHOD_INFO_NULL_MESSAGE);
                    return string.Empty;
                }
                using(HashAlgorithm hashAlgorithm = (HashAlgorithm)(methodInfo.Invoke(null, null)))
                {
                    using(FileStream fileStream = File.OpenRead(filename))
                    {
                        byte[] buffer = hashAlgorithm.ComputeHash(fileStream);
                        // BitConverter gives upper-case bytes joined by dashes, so {0x0A, 0xFF}
                        // becomes 0A-FF, which the next two steps turn into 0aff. An MD5 result is
                        // 32 characters, SHA1 40, SHA256 64 and SHA512 128.
                        var result = BitConverter.ToString(buffer);
                        result = result.Replace("-", string.Empty);
                        result = result.ToLower();

                        return result;
                    }
                }
            }
            return string.Empty;
        }
    }
}
