/*
 * Builds and posts an error report. An exception or a plain message is trimmed into fixed-size
 * fields, combined with stored user settings, the product code, the OS name and the UI language,
 * and sent as JSON to the bug report URL. The product part is encrypted JSON nested as a string
 * inside the outer JSON, while the header is nested as plain JSON text. Every failure inside is
 * swallowed, so the caller gets no exception and no sign of whether anything was sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Management;
using System.Globalization;
using talnenia.Common;
using System.Security;
using Microsoft.Win32;
using Newtonsoft.Json;
using talnenia.Controller.SQLite;

namespace talnenia.Controller
{
    public static class ProductBugReport
    {
        static Dictionary<string, int> ExceptionClassList = new Dictionary<string, int>();
  
        public static void CreateBugReport(Exception ex, string message,string exceptionClass, bool isSilent)
        {
            try
            {
                string stk = "";
                string exceptionMessage = "";

                // With an exception, its stack trace becomes the body and its message and Source
                // are recorded. Without one, the caller's message is moved into the body
                // untrimmed, so a 600-character message arrives whole as BugInfo while
                // ExceptionMessage is empty.
                if (ex != null)
                {
                    stk = ex.StackTrace;
                    exceptionMessage = ex.Message;

                    //exception is limited to 510 charcters
                    if (!string.IsNullOrEmpty(exceptionMessage) && exceptionMessage.Length > 510)
                    {
                        exceptionMessage = exceptionMessage.Substring(0, 510);
                    }

                    //addnig exception source to exceptionclass
                    exceptionClass += ":::" + ex.Source;

                    //exceptionclass is limited to 510 charcters
                    if (!string.IsNullOrEmpty(exceptionClass) && exceptionClass.Length > 510)
                    {
                        // Example: class "Scan" with Source "mscorlib" becomes "Scan:::mscorlib",
                        // and with no Source it becomes "Scan:::". Only strings over 510
                        // characters are cut to their first 510.
                        exceptionClass = exceptionClass.Substring(0, 510);
                    }
                }
                else
                {
                    stk = message;
                    message = "";
                }

                //message is limited to 510 charcters
                if (!string.IsNullOrEmpty(message) && message.Length > 510)
                {
                    message = message.Substring(0, 510);
                }              

                ProductBugModel bugModel = new ProductBugModel();
                ProductInfo productInfo = new ProductInfo();

                string activationKey = string.Empty;
                string installationID = string.Empty;
                
                // The serial number is preferred; the registration token is used only when no
                // serial is stored. A database failure here leaves both keys and the email empty
                // rather than aborting the report.
                try
                {
                    activationKey = UserDBController.Instance.SelectValue(ControllerTables.UserSettingsTable, ControllerConstants.SerialNumber);
                    if (string.IsNullOrEmpty(activationKey))
                    {
                        activationKey = UserDBController.Instance.SelectValue(ControllerTables.UserSettingsTable, ControllerConstants.RegistrationToken);
                    }
                    installationID = UserDBController.Instance.SelectValue(ControllerTables.UserSettingsTable, ControllerConstants.MACAddress);
                    productInfo.UserEmail = UserDBController.Instance.SelectValue(ControllerTables.UserSettingsTable, ControllerConstants.EmailAddress);
                }
                catch { }

               
                productInfo.ActivationKey = activationKey;
                productInfo.InstallationID = installationID;
                // This read sits outside the inner try, so a failure here lands in the outer catch
                // and no report is posted.
                productInfo.ProductCode = EntitlementController.Clerk.EntitlementResponse.ProductId.ToString();
                productInfo.LicenseModel = (int)LicenseModel.Unknown;
                productInfo.LicenseState = (int)LicenseState.unknown;

                // Only the product part goes through Utils.EncryptString; the header and the body
                // are sent as readable text.
                string productInfoStr = Utils.EncryptString(JsonConvert.SerializeObject(productInfo));

                HeaderInfo headerInfo = new HeaderInfo();

                headerInfo.Build = Utils.GetCurrentProductVersion();
                headerInfo.CallstackCRC = exceptionMessage;
                headerInfo.ExceptionMessage = message;

                headerInfo.ExceptionClass = exceptionClass;

                headerInfo.Language = CultureInfo.CurrentUICulture.ToString();
                headerInfo.OS = GetOSName();
                headerInfo.Silent = isSilent;
                headerInfo.UserName = System.Environment.UserName;

                string headerInfoStr = JsonConvert.SerializeObject(headerInfo);
               
                bugModel.ProductInfo = productInfoStr;
                bugModel.HeaderInfo = headerInfoStr;
                bugModel.BugInfo = stk;

                // ProductInfo and HeaderInfo are already JSON strings, so they appear as escaped
                // string values inside this outer JSON. ProcessList is not set here, and Json.NET
                // writes it as null under its default settings.
                string bugModelStr = JsonConvert.SerializeObject(bugModel);

                // The result of PostToURL is ignored, and any exception it throws is swallowed by
                // the catch below.
                Utils.PostToURL(BackendConstants.BugReport_URL, bugModelStr, "application/json");

            }
            catch { }
        }

        /// <summary>
        /// Asks WMI for the Caption of the first Win32_OperatingSystem instance. It falls back to
        /// the registry when the query throws, finds no instance or yields an empty caption.
        /// </summary>
        private static string GetOSName()
            {
            string name = string.Empty;

            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
                using (var results = searcher.Get())
                {
                    object value =
                        (from x in results.OfType<ManagementObject>()
                         select x.GetPropertyValue("Caption")).FirstOrDefault();

                    if (value != null)
                    {
                        name = value.ToString(); 
                    }
                }
            }
            catch { }

            if (string.IsNullOrEmpty(name))
            {
                name = GetOSNameFromRegistry();
            }

            return name;
            }

        /// <summary>
        /// Returns "" when the key is missing or the read throws, including a failed cast of a
        /// non-string value. A missing value under an existing key gives null instead.
        /// </summary>
        private static string HKLM_GetString(string path, string key)
        {
            try
            {
                using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(path))
                {
                    if (rk == null) return "";
                    return (string)rk.GetValue(key);
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Example: ProductName "Windows 7 Professional" with CSDVersion "Service Pack 1" gives
        /// "Microsoft Windows 7 Professional Service Pack 1". A name that already starts with
        /// Microsoft gets no prefix, and an empty CSDVersion adds no trailing space.
        /// </summary>
        private static string GetOSNameFromRegistry()
        {
            string ProductName = HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName");
            string CSDVersion = HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CSDVersion");
            if (ProductName != "")
                return (ProductName.StartsWith("Microsoft") ? "" : "Microsoft ") + ProductName +
                            (CSDVersion != "" ? " " + CSDVersion : "");
            return "";
        }

    }

    /// <summary>
    /// Outer report object. ProductInfo and HeaderInfo hold serialized JSON text rather than nested
    /// objects, and BugInfo holds a stack trace or a plain message.
    /// </summary>
    public class ProductBugModel
    {
        public string ProductInfo { get; set; }
        public string HeaderInfo { get; set; }
        public string BugInfo { get; set; }
        public string ProcessList { get; set; }
    }

    /// <summary>
    /// Serialized and then encrypted before sending. LicenseModel and LicenseState are ints because
    /// enum values are cast when they are filled in.
    /// </summary>
    public class ProductInfo
    {
        public string ActivationKey { get; set; }
        public string UserEmail { get; set; }
        public int LicenseModel { get; set; }
        public int LicenseState { get; set; }
        public string InstallationID { get; set; } 
        public string ProductCode { get; set; }
    }

    /// <summary>
    /// Serialized as plain JSON; Silent carries the caller's isSilent flag unchanged.
    /// </summary>
    public class HeaderInfo
    {
        public bool Silent { get; set; }
        public string UserName { get; set; }
        public string CallstackCRC { get; set; }
        public string ExceptionClass { get; set; }
        public string ExceptionMessage { get; set; }
        public string Build { get; set; }
        public string Language { get; set; }
        public string OS { get; set; }
    }
}
