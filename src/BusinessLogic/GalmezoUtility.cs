using System;
using System.IO;
using System.Reflection;
using Logging;
using Microsoft.Win32;

namespace Galmezo.BusinessLogic
{
    /// <summary>
    /// Folder and version helpers.
    /// </summary>
    internal static class GalmezoUtility
    {
        /// <summary>
        /// Makes the folder when it is missing. Returns true when it exists or was made, and false,
        /// logged, when it cannot be made.
        /// </summary>
        internal static bool CreateDirectory(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception ex)
            {
                IncidentLog.AddError(MethodBase.GetCurrentMethod().Name, "Cannot create folder {0}: {1}", path, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Compares two dotted version numbers part by part, a missing part counting as 0. Returns
        /// more than 0 when a is the higher, 0 when they are equal and less than 0 when b is.
        /// </summary>
        internal static int CompareVersion(string a, string b)
        {
            string[] aParts = a.Split('.');
            string[] bParts = b.Split('.');
            for (int i = 0; i < Math.Max(aParts.Length, bParts.Length); i++)
            {
                int aPart = i < aParts.Length ? int.Parse(aParts[i]) : 0;
                int bPart = i < bParts.Length ? int.Parse(bParts[i]) : 0;
                if (aPart != bPart)
                {
                    return aPart.CompareTo(bPart);
                }
            }

            return 0;
        }

        /// <summary>
        /// The text of a registry value, or empty when the key or the value is absent.
        /// </summary>
        internal static string GetRegistryValue(RegistryKey root, string keyPath, string valueName)
        {
            using (RegistryKey key = root.OpenSubKey(keyPath))
            {
                object value = key != null ? key.GetValue(valueName) : null;
                return value != null ? value.ToString() : string.Empty;
            }
        }
    }
}
