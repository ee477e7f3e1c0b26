using System;
using System.IO;

namespace talnenia.Common
{
    public static class TalneniaFolderPaths
    {
        /// <summary>
        /// The product's folder under the user's application data. The log and the user database
        /// live here; a host or a test may point it elsewhere before first use.
        /// </summary>
        public static string AppDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "talnenia");

        /// <summary>
        /// File name of the main UI program, compared with the AppDomain name by Utils.PostToURL.
        /// </summary>
        public static string SystemMechanicExecutableName = "talneniaUI.exe";

        /// <summary>
        /// File name of the installer program, which lies beside this library.
        /// </summary>
        public static string SmartInstallerExecutableName = "SmartInstaller.exe";
    }
}
