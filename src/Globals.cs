/*
 * Holds application-wide constants and small static helpers for locating the program and its data
 * folder, trimming URL text and formatting counts. The helpers keep no state, and the only shared
 * value is the static Main field.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Tee_Notify_Fenvarex
{
    public class Globals
    {
        public const string APP_NAME = "Teenotify";
        public const string COMPANY_NAME = "Valtevia";
        public const string DATA_PATH = "data";
        /// <summary>
        /// Same file name as the literal that DBManager.GetConnection() appends, so changing one
        /// doesn't change the other.
        /// </summary>
        public const string DB_FILE = "notify.mdb";

        public static Main Main;

        public static string GetAppDir(string filename)
        {
            string directory = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            directory = System.IO.Path.Combine(directory, filename);
            return directory;
        }

        public static string GetAppDir()
        {
            string directory = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            return directory;
        }

        /// <summary>
        /// Returns the same directory as GetAppDir(), which is the folder holding the running
        /// executable rather than the executable's full path.
        /// </summary>
        public static string GetAppPath()
        {
            string directory = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            return directory;
        }

        public static string GetAppDataPath()
        {
            // Roaming per-user application data folder with a fixed subfolder appended, and the
            // default database is opened from here.
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Teknikforce\Teenotify";
        }

        public static string GetFilename(string fullpath)
        {
            // With no backslash, LastIndexOf gives -1 and the whole string is returned, while
            // C:\a\b.mdb gives b.mdb.
            return fullpath.Substring(fullpath.LastIndexOf(@"\") + 1);
        }

        public static string RemoveHttp(string url)
        {
            url = url.Replace("http://", "").Replace("https://", "");
            return url;
        }

        public static string GetOnlyDomain(string url)
        {
            // Removes the scheme, then cuts at the first slash, so host/page/1 becomes host.
            string res = url.Replace("http://", "").Replace("https://", "");
            if (res.Contains("/"))
            {
                var index = res.IndexOf("/");
                res = res.Substring(0, index);
            }
            return res;
        }

        public static string ShortenNums(int num)
        {
            if (num < 1000) return num.ToString();
            // Math.Round on decimal rounds halves to even, so 1500 gives 2K, 2500 gives 2K, and
            // 999500 gives 1000K because it is still under a million.
            if (num < 1000000) return (Math.Round((decimal)num / 1000)).ToString() + "K";
            if (num >= 1000000) return (Math.Round((decimal)num / 1000000)).ToString() + "M";
            return num.ToString();
        }
    }
}
