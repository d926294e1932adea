/*
 * Extension methods on strings for paths and versions. GetDirectoryPath treats a path with no
 * extension as a directory. GetDirectory makes sure that directory exists and returns the input
 * path unchanged. GetExtension gives the extension without its dot, and CompareVersion picks the
 * higher of two dotted versions.
 */
using System;
using System.IO;

namespace Extension.String
{
    public static class ExtensionString
    {
        /// <summary>
        /// For example, "a/b/c.txt" gives "a/b", while "a/b/c" has no extension and is returned as
        /// it is.
        /// </summary>
        public static string GetDirectoryPath(this string path)
        {
            string extension = Path.GetExtension(path);
            string result = string.Empty;

            if (string.IsNullOrEmpty(extension))
            {
                result = path;
            }
            else
            {
                result = Path.GetDirectoryName(path);
            }

            return result;
        }

        /// <summary>
        /// Creates the directory when it is missing, then returns the original path rather than the
        /// directory, so the call can be chained.
        /// </summary>
        public static string GetDirectory(this string path)
        {
            string directory = GetDirectoryPath(path);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            return path;
        }

        public static string GetExtension(this string path)
        {
            // ".txt" splits into "" and "txt", so the result is "txt". A path with no extension
            // gives "".
            string ext = Path.GetExtension(path);
            string[] temp = ext.Split('.');
            return temp[temp.Length - 1];
        }

        /// <summary>
        /// 버젼 비교..뒷 숫자가 작을 경우 무조건 뒷 숫자가 큰 버젼으로 반환
        /// </summary>
        /// <param name="version"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string CompareVersion(this string version, string value)
        {
            // Compares part by part as integers. "1.2.3" against "1.3" differs at the second part
            // and returns "1.3". If the larger side's first part is "0", the result becomes
            // "1.0.0". If all shared parts are equal, such as "1.2" against "1.2.1", the result is
            // the longer one unless the first part checked is "0". Any part that is not a number makes
            // int.Parse throw, which is caught and turned into "1.0.0".
            string[] sourceVersion = version.Split('.');
            string[] targetVersion = value.Split('.');

            string result = string.Empty;

            try
            {
                int len = Math.Min(sourceVersion.Length, targetVersion.Length);
                for (int i = 0; i < len; ++i)
                {
                    int source = int.Parse(sourceVersion[i]);
                    int target = int.Parse(targetVersion[i]);

                    if (source != target)
                    {
                        result = source > target ? (sourceVersion[0].Equals("0") ? "1.0.0" : version) : (targetVersion[0].Equals("0") ? "1.0.0" : value);
                        break;
                    }

                }

                if (string.IsNullOrEmpty(result))
                {
                    bool n = false;
                    if (sourceVersion.Length < targetVersion.Length)
                    {
                        n = targetVersion[0].Equals("0");
                    }
                    else
                    {
                        n = sourceVersion[0].Equals("0");
                    }
                    result = n ? "1.0.0" : (sourceVersion.Length < targetVersion.Length ? value : version);
                }
            }
            catch
            {
                result = "1.0.0";
            }
            return result;
        }   
    }
    
}
