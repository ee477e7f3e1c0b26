using System;
using System.IO;

namespace talnenia.Common
{
    public static class CommonUtil
    {
        private static readonly object LogLockObject = new object();

        /// <summary>
        /// Appends one time-stamped line to logFileName in the product's data folder. The detail
        /// follows the message when there is one. A failure to write is swallowed, so logging
        /// never throws back into the caller.
        /// </summary>
        public static void Log(string message, string detail, string logFileName)
        {
            try
            {
                var line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message;
                if (!string.IsNullOrEmpty(detail))
                {
                    line += " " + detail;
                }
                lock (LogLockObject)
                {
                    Directory.CreateDirectory(TalneniaFolderPaths.AppDataFolder);
                    File.AppendAllText(Path.Combine(TalneniaFolderPaths.AppDataFolder, logFileName), line + Environment.NewLine);
                }
            }
            catch { }
        }
    }
}
