/*
 * Holds shared file names and folder paths for TUD data, plus a cache type that pairs a version
 * string with a TUDItem list filled one item at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using talnenia.Common;
using System.IO;
using System.Security.Cryptography;
using talnenia.EntitlementDefinitions.TUDs;

namespace talnenia.Controller.TUDs
{
    public class TUDConstants
    {
        public const string _TUDCACHFILE = "TDSSMX.dat";
        public static string _TUDINI = "TUD.ini";
        public static string _TUDCAB = "TUD.cab";
        public static string _TUDSIZip = "TUDSI.zip";
        public const string _TUDBAKCACHEFILE = "TDSSMX.dat.bak";
        public const string _TUDREQUESTFILE = "TDSREQSMX.dat";
        public const string _INFO_KEY = "YOUR_INFO_KEY";
        public const string _NO_REPONSE_ERROR = "Invalid response from server";

        /// <summary>
        /// These tokens use the %name% form of Windows environment variables; each _CORRECTIVE
        /// constant gives the W6432 name for a 64-bit folder.
        /// </summary>
        public const string _PROGRAMFILES_32 = "%programfiles(x86)%";
        public const string _COMMON_PROGRAMFILES_32 = "%commonprogramfiles(x86)%";
        public const string _PROGRAMFILES_64 = "%programfiles%";
        public const string _PROGRAMFILES_64_CORRECTIVE = "%programw6432%";
        public const string _COMMON_PROGRAMFILES_64 = "%commonprogramfiles%";
        public const string _COMMON_PROGRAMFILES_64_CORRECTIVE = "%commonprogramw6432%";
        /// <summary>
        /// Computed once, at type initialization, by joining the app data folder with a fixed
        /// subfolder ending in Data.
        /// </summary>
        public static string TUDsFolderPath = Path.Combine(TalneniaFolderPaths.AppDataFolder, @"{97653814-8BC4-4439-BF04-07D054443D89}\Data");
    }
    public class TUDCache
    {
        public string Version { get; set; }
        public List<TUDItem> TUDItems { get; set; }
        public TUDCache() { }
        /// <summary>
        /// Only this constructor creates the list; after the parameterless one, TUDItems stays null
        /// until assigned, so AddTUDItem would throw.
        /// </summary>
        public TUDCache(string version) : this()
        {
            Version = version;
            TUDItems = new List<TUDItem>();
        }
        public void AddTUDItem(TUDItem item)
        {
            TUDItems.Add(item);
        }
    }
}
