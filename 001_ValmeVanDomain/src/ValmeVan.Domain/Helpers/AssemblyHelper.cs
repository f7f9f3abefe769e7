/*
 * Reports the running assembly's version and compares dotted version strings by parsing them into
 * System.Version. Version compares numerically part by part, so "1.10" ranks above "1.9". Null or
 * empty inputs count as version 0.0.
 */
using System;
using System.Reflection;

namespace ValmeVan.Domain.Helpers
{
    /// <summary>
    /// Хранитель версии программы
    /// </summary>
    public class AssemblyHelper
    {
        public static string GetProgramVersion()
        {
            string version = "";
            Version versionAssembly = Assembly.GetExecutingAssembly().GetName().Version;

            version = versionAssembly.Major + "." + versionAssembly.Minor + "." + versionAssembly.Build;
            
            return version;
        }

        public static bool Ver2GreaterOrEqualVer1(string ver1, string ver2)
        {
            Version v1, v2;
            // A non-empty string that is not a valid version makes the Version constructor throw
            // rather than return false.
            v1 = String.IsNullOrEmpty(ver1) ? new Version() : new Version(ver1);
            v2 = String.IsNullOrEmpty(ver2) ? new Version() : new Version(ver2);
            return v2.CompareTo(v1) >= 0;
        }

        public static bool MinorVer1GreaterOrEqualVer2(string ver1, string ver2)
        {
            Version v1, v2;
            v1 = String.IsNullOrEmpty(ver1) ? new Version() : new Version(ver1);
            v2 = String.IsNullOrEmpty(ver2) ? new Version() : new Version(ver2);

            Version minor1 = new Version(v1.Major + "." + v1.Minor);
            Version minor2 = new Version(v2.Major + "." + v2.Minor);
            return minor1.CompareTo(minor2) > 0;
        }
    }
}
