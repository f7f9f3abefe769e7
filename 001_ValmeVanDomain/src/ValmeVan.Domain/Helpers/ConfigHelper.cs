/*
 * Stores small client settings as plain text files whose paths come from PathHelper: the last
 * login for each IP and port, a login list, the last IP, port and server port, the zoom level, a
 * last "bellator" value, and a flag for hiding a banner. Each Save method first reads the current
 * value through its Get counterpart and writes only when the new value differs. Because every read
 * uses File.ReadAllText, the file must already be readable before a getter or its matching Save
 * method is called.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace ValmeVan.Domain.Helpers
{
    public class ConfigHelper
    {
        /// <summary>
        /// Marker text written to the banner hide file; HideArmaBanner returns true only on an
        /// exact match, so changing this value makes earlier markers stop matching.
        /// </summary>
        private const string bannerVersion = "banner5";

        /// <summary>
        /// The file path depends on both IP and port, so each server keeps its own last login.
        /// </summary>
        public static void SaveLastLogin(string login, string ip, uint port)
        {
            string savedLogin = GetLastLogin(ip, port);
            if (login != savedLogin)
            {
                File.WriteAllText(PathHelper.GetUserLoginFilePath(ip, port), login);
            }
        }

        public static string GetLastLogin(string ip, uint port)
        {
            string result = File.ReadAllText(PathHelper.GetUserLoginFilePath(ip, port));
            return result;
        }

        /// <summary>
        /// AppendLine ends every entry with a newline, including the last one, and an empty list
        /// writes an empty file.
        /// </summary>
        public static void SaveListLogin(List<String> listLogin)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string s in listLogin)
            {
                sb.AppendLine(s);
            }
            File.WriteAllText(PathHelper.GetListLoginFilePath(), sb.ToString());
        }

        /// <summary>
        /// Writes the same file as SaveListLogin, so whichever method runs last decides what
        /// GetListLogin returns.
        /// </summary>
        public static void SaveListLoginXml(string listLoginXml)
        {
            File.WriteAllText(PathHelper.GetListLoginFilePath(), listLoginXml);
        }

        public static string GetListLogin()
        {
            string result = File.ReadAllText(PathHelper.GetListLoginFilePath());
            return result;
        }

        public static void SaveLastIp(string ip)
        {
            string savedIp = GetLastIp();
            if (ip != savedIp)
            {
                File.WriteAllText(PathHelper.GetUserIpFilePath(), ip);
            }
        }

        public static string GetLastIp()
        {
            string ip = File.ReadAllText(PathHelper.GetUserIpFilePath());
            return ip;
        }

        public static void SaveLastPort(string port)
        {
            string savedPort = GetLastPort();
            if (port != savedPort)
            {
                File.WriteAllText(PathHelper.GetUserPortFilePath(), port);
            }
        }

        public static string GetLastPort()
        {
            string port = File.ReadAllText(PathHelper.GetUserPortFilePath());
            return port;
        }

        public static void SaveServerPort(string port)
        {
            string savedPort = GetServerPort();
            if (port != savedPort)
            {
                File.WriteAllText(PathHelper.GetServerPortFilePath(), port);
            }
        }

        public static string GetServerPort()
        {
            string port = File.ReadAllText(PathHelper.GetServerPortFilePath());
            return port;
        }

        /// <summary>
        /// Falls back to 100 on blank or unparsable text, on zero, NaN or infinity. For example,
        /// "125" gives 125, "abc" gives 100, and "0" gives 100. Negative values are returned
        /// unchanged.
        /// </summary>
        public static double GetZoom()
        {
            double zoom = 100;
            double intZoom = 0;
            string s = File.ReadAllText(PathHelper.GetUserZoomFilePath());
            if (string.IsNullOrWhiteSpace(s)) return zoom;
            if (Double.TryParse(s, out intZoom))
            {
               zoom = intZoom;
            }
            if (zoom == 0 || double.IsNaN(zoom) || double.IsInfinity(zoom) || double.IsNegativeInfinity(zoom) || double.IsPositiveInfinity(zoom))
            {
                zoom = 100;
            }

            return zoom;
        }

        /// <summary>
        /// Compares against GetZoom's normalized result, so saving 100 over a blank or invalid file
        /// writes nothing.
        /// </summary>
        public static void SaveZoom(double zoom)
        {
            double savedZoom = GetZoom();
            if (zoom != savedZoom)
            {
                File.WriteAllText(PathHelper.GetUserZoomFilePath(), zoom.ToString());
            }
        }
        
        public static void SaveLastBellator(string bellator)
        {
            string savedBellator = GetLastBellator();
            if (bellator != savedBellator)
            {
                File.WriteAllText(PathHelper.GetUserBellatorFilePath(), bellator);
            }
        }

        public static string GetLastBellator()
        {
            string bellator = File.ReadAllText(PathHelper.GetUserBellatorFilePath());
            return bellator;
        }
        
        /// <summary>
        /// Compares the raw file text with no trimming, so a trailing newline makes the result
        /// false.
        /// </summary>
        public static bool HideArmaBanner()
        {
            string path = PathHelper.GetUserBanner1HidePath();
            bool result = File.ReadAllText(path) == bannerVersion;
            return result;
        }
        
        public static void HideArmaBannerSet()
        {
            string path = PathHelper.GetUserBanner1HidePath();
            File.WriteAllText(path, bannerVersion);
        }
    }
}
