/*
 * Runs each of the library's public calls once, in order, and prints what it returned or what it
 * left in the user database. Setting reads a value back from the user settings table right after
 * the call that changed it. The hints, toaster and bug-report calls post to the web server
 * addresses taken from appSettings. The JSON file and the log are written under
 * TalneniaFolderPaths.AppDataFolder.
 */
using System;
using System.IO;
using talnenia.Common;
using talnenia.Controller;
using talnenia.Controller.SQLite;

namespace talnenia.Example
{
    /// <summary>
    /// Does the host program's part: runs the library's calls in turn and prints what each gives.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// A name with no stored row gives "" rather than null, so the concatenations below never
        /// print "null" for a missing setting.
        /// </summary>
        static string Setting(string name)
        {
            return UserDBController.Instance.SelectValue(ControllerTables.UserSettingsTable, name);
        }

        public static void Main()
        {
            Controller.Controller.Log("Example started", LogCategory.Info, LogPriority.None);
            // Only the path is printed here; the ControllerTests check that a logged message ends
            // up in this ActiveBridge.log file.
            Console.WriteLine("Log line written to " + Path.Combine(TalneniaFolderPaths.AppDataFolder, "ActiveBridge.log"));

            // UpdateToPro runs before UpdateProduct, so both settings print first as "True" and
            // then as "False", which is what the ControllerTests expect.
            ProductExpiredBehavior.UpdateToPro();
            Console.WriteLine("UpdateToPro: real-time protection " + Setting(UserDataTableColumns.SSEnableRealTimeProtectionIsChecked) + ", definition downloads " + Setting(UserDataTableColumns.SSAutoDownloadDefs));
            ProductExpiredBehavior.UpdateProduct();
            Console.WriteLine("UpdateProduct: real-time protection " + Setting(UserDataTableColumns.SSEnableRealTimeProtectionIsChecked) + ", definition downloads " + Setting(UserDataTableColumns.SSAutoDownloadDefs));

            // The expiry is stored under HideToolExpiryDate, "_" and the tool's number, which is
            // the same key the next line reads back.
            Utils.HideTool((int)ControllerToolEnum.RegCleanerToolID, 24, false);
            Console.WriteLine("HideTool for 24 hours: hidden until " + Utils.GetDateAndTimeString(Setting(UserDataTableColumns.HideToolExpiryDate + "_" + (int)ControllerToolEnum.RegCleanerToolID)));
            // The next start is kept in the database, so the printed result depends on earlier
            // runs: a call inside the blackout gives false.
            Console.WriteLine("ToasterNextStart(60): " + Utils.ToasterNextStart(60));

            Console.WriteLine("GetHintsContent: " + Utils.GetHintsContent(true));
            Console.WriteLine("GetToasterContent: " + Utils.GetToasterContent());
            // Throwing and catching gives the exception a stack trace and a source, which the bug
            // report carries.
            try
            {
                throw new InvalidOperationException("Example failure");
            }
            catch (Exception ex)
            {
                ProductBugReport.CreateBugReport(ex, "Caught by the example", "Example", true);
                Console.WriteLine("CreateBugReport: posted to " + BackendConstants.BugReport_URL + "; the server saves it as report-*.json in its folder");
            }

            Console.WriteLine("GetMACAddress: " + Utils.GetMACAddress());
            // 1536 should print as 1.5 KB and null as "". 5 * 1024 * 1024 is computed as an int
            // and then widened to long.
            foreach (var size in new long?[] { 1, 1536, 5 * 1024 * 1024, null })
            {
                Console.WriteLine("FormatBytes(" + size + "): " + Utils.FormatBytes(size));
            }

            var file = Path.Combine(TalneniaFolderPaths.AppDataFolder, "example.json");
            Utils.SaveJSONToFile(file, new NameValueColumns { Name = "Example", Value = "saved" });
            // ReadJSONFromFile returns the saved object as JSON text, or null when the file is
            // missing.
            Console.WriteLine("SaveJSONToFile then ReadJSONFromFile: " + Utils.ReadJSONFromFile(file));
            Console.WriteLine("GetEntitlementInfo:\n" + Utils.GetEntitlementInfo());
        }
    }
}
