/*
 * Produces lowercase hex MD5 strings for a file's bytes or a string's UTF-8 bytes, and checks them
 * against expected hashes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace md5.checksum
{
    public static class MD5
    {
        public static string GetMD5HashToObject(string path)
        {
            // Any failure, such as a missing or unreadable file, yields null instead of an
            // exception.
            try
            {
                using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                    return GetMD5Hash(md5.ComputeHash(File.ReadAllBytes(path)));
            }
            catch
            {
                return null;
            }
        }

        public static string GetMD5Hash(string data)
        {
            try
            {
                using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                    return GetMD5Hash(md5.ComputeHash(Encoding.UTF8.GetBytes(data)));
            }
            catch
            {
                return null;
            }
        }

        private static string GetMD5Hash(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < bytes.Length; ++i)
                sb.Append(bytes[i].ToString("x2"));

            return sb.ToString();
        }

        public static bool VerifyMd5HashToObject(string path, string md5Hash)
        {
            string hashOfInput = GetMD5HashToObject(path);
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            // Case is ignored, so an uppercase expected hash still matches. A null computed hash
            // fails against any non-null expected hash.
            return (0 == comparer.Compare(hashOfInput, md5Hash));
        }

        public static bool VerifyMd5Hash(string data, string md5Hash)
        {
            string hashOfInput = GetMD5Hash(data);
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            return (0 == comparer.Compare(hashOfInput, md5Hash));
        }
    }
}
