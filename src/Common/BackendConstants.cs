using System.Configuration;

namespace talnenia.Common
{
    /// <summary>
    /// Addresses of the product's web server, read from the host program's appSettings.
    /// </summary>
    public static class BackendConstants
    {
        public static string BugReport_URL = ConfigurationManager.AppSettings["BugReport_URL"];
        public static string Hints_Toaster_URL = ConfigurationManager.AppSettings["Hints_Toaster_URL"];
    }
}
