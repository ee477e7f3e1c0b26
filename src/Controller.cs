using System;
using System.Globalization;
using System.IO;
using talnenia.Common;

namespace talnenia.Controller
{
    public class Controller
    {
        public static readonly Controller Instance = new Controller();
        static readonly ControllerLogging Logging = new ControllerLogging();

        /// <summary>
        /// The current culture's date format, used to read and write dates.
        /// </summary>
        public static DateTimeFormatInfo DateTimeFormat { get { return CultureInfo.CurrentCulture.DateTimeFormat; } }

        public static void Log(string message, LogCategory category, LogPriority priority)
        {
            Logging.Log(message, category, priority);
        }

        /// <summary>
        /// Writes the message with the exception's message, and its stack trace when
        /// logStackTrace is set.
        /// </summary>
        public static void Log(string message, Exception ex, LogCategory category, LogPriority priority, bool logStackTrace)
        {
            Logging.Log(message + " : " + ex.Message + (logStackTrace ? Environment.NewLine + ex.StackTrace : ""), category, priority);
        }

        /// <summary>
        /// Starts the installer program beside this library with the arguments and does not wait.
        /// </summary>
        public void StartSmartInstaller(string arguments)
        {
            var folder = Path.GetDirectoryName(typeof(Controller).Assembly.Location);
            Utils.ExecuteProcess(Path.Combine(folder, TalneniaFolderPaths.SmartInstallerExecutableName), arguments, false);
        }
    }
}
