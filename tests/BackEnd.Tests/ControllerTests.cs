/*
 * Checks the controller and Utils calls against the user database and the data folder. Each test
 * calls a library method and then reads back what it returned or stored, using Setting and Store.
 * Stored dates are strings of ticks, so the tests parse them with long.Parse and check them
 * against a window around DateTime.Now. The process test runs sh and a copy of /bin/sleep, so it
 * needs a Unix-like system.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using talnenia.Common;
using talnenia.Controller;
using talnenia.Controller.SQLite;
using Xunit;

namespace talnenia.Tests
{
    public class ControllerTests : TestBase
    {
        [Fact]
        public void LogWritesTheMessageToActiveBridgeLog()
        {
            // One line goes through a new ControllerLogging. The other goes through the exception
            // overload, which joins the message and the exception's message with " : ", giving
            // "failed here : the cause".
            new ControllerLogging().Log("logged once", LogCategory.Info, LogPriority.None);
            Controller.Controller.Log("failed here", new InvalidOperationException("the cause"), LogCategory.Exception, LogPriority.Low, true);
            var log = File.ReadAllText(Path.Combine(TalneniaFolderPaths.AppDataFolder, "ActiveBridge.log"));
            Assert.Contains("logged once", log);
            Assert.Contains("failed here : the cause", log);
        }

        [Fact]
        public void LicenceChangesSwitchProtectionAndSignalTheTray()
        {
            ProductExpiredBehavior.UpdateToPro();
            Assert.Equal(bool.TrueString, Setting(UserDataTableColumns.SSEnableRealTimeProtectionIsChecked));
            Assert.Equal(bool.TrueString, Setting(UserDataTableColumns.SSAutoDownloadDefs));
            ProductExpiredBehavior.UpdateProduct();
            Assert.Equal(bool.FalseString, Setting(UserDataTableColumns.SSEnableRealTimeProtectionIsChecked));
            Assert.Equal(bool.FalseString, Setting(UserDataTableColumns.SSAutoDownloadDefs));
            // Opening the event by its name returns the existing one, and WaitOne(0) is true only
            // if UpdateProduct has already set it.
            Assert.True(new EventWaitHandle(false, EventResetMode.ManualReset, ControllerConstants.SSTrayRTPEvent).WaitOne(0));
        }

        [Fact]
        public void HideToolStoresMarkerExpiryOrNothing()
        {
            var internetCleaner = (int)ControllerToolEnum.InternetCleanerToolID;
            var regCleaner = (int)ControllerToolEnum.RegCleanerToolID;
            // 1001 hours stores the fixed text "DontShowToolAgain", 24 stores an expiry as ticks,
            // and 0 clears the value. When the last argument is true, the key uses
            // CreditHideToolExpiryDate and the plain key stays empty.
            Utils.HideTool(internetCleaner, 1001, false);
            Assert.Equal("DontShowToolAgain", Setting(UserDataTableColumns.HideToolExpiryDate + "_" + internetCleaner));
            Utils.HideTool(internetCleaner, 24, false);
            var expiry = new DateTime(long.Parse(Setting(UserDataTableColumns.HideToolExpiryDate + "_" + internetCleaner)));
            // A 0.1-hour margin on each side allows for the time between the call and this check.
            Assert.InRange(expiry, DateTime.Now.AddHours(23.9), DateTime.Now.AddHours(24.1));
            Utils.HideTool(internetCleaner, 0, false);
            Assert.Equal("", Setting(UserDataTableColumns.HideToolExpiryDate + "_" + internetCleaner));
            Utils.HideTool(regCleaner, 1001, true);
            Assert.Equal("DontShowToolAgain", Setting(UserDataTableColumns.CreditHideToolExpiryDate + "_" + regCleaner));
            Assert.Equal("", Setting(UserDataTableColumns.HideToolExpiryDate + "_" + regCleaner));
        }

        [Fact]
        public void ToasterNextStartKeepsTheBlackout()
        {
            // The first call starts a blackout, so the later calls return false, even the one with
            // 0. The stored next start is then about three days ahead.
            Assert.True(Utils.ToasterNextStart(60));
            Assert.False(Utils.ToasterNextStart(60));
            Assert.False(Utils.ToasterNextStart(0));
            var next = new DateTime(long.Parse(Setting(ControllerConstants.ToasterNextStartDateTimeString)));
            Assert.InRange(next, DateTime.Now.AddDays(2.99), DateTime.Now.AddDays(3.01));
        }

        [Fact]
        public void DatesAreReadFromTicksAndYyyyMMddAndCheckedAgainstARange()
        {
            // Ticks written as digits must come back as the same DateTime. An eight-digit text is
            // read as yyyyMMdd, so "20240131" gives 31 January 2024, and "" gives about now.
            var ticks = new DateTime(2024, 5, 6, 7, 8, 9).Ticks;
            Assert.Equal(new DateTime(ticks), Utils.ConvertToDate(ticks.ToString()));
            Assert.Equal(new DateTime(2024, 1, 31), Utils.ConvertToDate("20240131"));
            Assert.InRange(Utils.ConvertToDate(""), DateTime.Now.AddMinutes(-1), DateTime.Now);

            // The date is looked up by its key. A key that was never stored gives false, one day
            // old is within 3 days, and ten days old is not.
            Assert.False(Utils.IsDateWithinRange("NeverStored", 3));
            Store("RecentDate", DateTime.Now.AddDays(-1).Ticks.ToString());
            Assert.True(Utils.IsDateWithinRange("RecentDate", 3));
            Store("OldDate", DateTime.Now.AddDays(-10).Ticks.ToString());
            Assert.False(Utils.IsDateWithinRange("OldDate", 3));
        }

        [Fact]
        public void JsonFileRoundTripsCompressed()
        {
            var file = Path.Combine(TalneniaFolderPaths.AppDataFolder, "saved.json");
            // A non-ASCII name checks that the text survives the save and the read unchanged. A
            // missing file gives null, not an exception.
            Utils.SaveJSONToFile(file, new NameValueColumns { Name = "größe", Value = "42" });
            var read = JsonConvert.DeserializeObject<NameValueColumns>(Utils.ReadJSONFromFile(file));
            Assert.Equal("größe", read.Name);
            Assert.Equal("42", read.Value);
            Assert.Null(Utils.ReadJSONFromFile(file + ".missing"));
        }

        [Fact]
        public void FormatBytesPicksTheLargestUnit()
        {
            // 1536 / 1024 = 1.5. The expected text is built from the double 1.5, so it uses the
            // current culture's decimal separator. A size of 1 takes the singular "byte".
            Assert.Equal(1.5 + " KB", Utils.FormatBytes(1536));
            Assert.Equal("1 byte", Utils.FormatBytes(1));
            Assert.Equal("", Utils.FormatBytes(null));
        }

        [Fact]
        public void MacAddressIsAStableHash()
        {
            // 44 characters is the Base64 length of 32 bytes (ceil(32 / 3) * 4), such as a SHA-256
            // hash. Two calls must give the same text.
            var mac = Utils.GetMACAddress();
            Assert.Equal(44, mac.Length);
            Assert.Equal(mac, Utils.GetMACAddress());
        }

        [Fact]
        public void EntitlementInfoAndRecordsComeFromTheDatabase()
        {
            // Each value stored under a ControllerConstants key should appear in
            // GetEntitlementInfo as "Key: value". GetDBRecord reads the entitlement table by
            // feature name and gives "" for a name with no row.
            Store(ControllerConstants.SerialNumber, "SN-1234");
            Store(ControllerConstants.EmailAddress, "user@example.com");
            var info = Utils.GetEntitlementInfo();
            Assert.Contains("SerialNumber: SN-1234", info);
            Assert.Contains("EmailAddress: user@example.com", info);

            UserDBController.Instance.InsertValue(ControllerTables.TempEntitlementTable, "NONE", "feature record", true);
            Assert.Equal("feature record", Utils.GetDBRecord("NONE"));
            Assert.Equal("", Utils.GetDBRecord("NoSuchFeature"));
        }

        [Fact]
        public void ProcessesRunAndAreKilled()
        {
            // With wait set to true, the exit code 3 comes back. With false, the call returns 0.
            Assert.Equal(3, Utils.ExecuteProcess("sh", "-c \"exit 3\"", true));
            Assert.Equal(0, Utils.ExecuteProcess("sh", "-c \"exit 3\"", false));

            // The copy of /bin/sleep has its own name, so KillProcess can find it by that name and
            // leave other sleep processes alone. WaitForExit within 5 seconds shows that it was
            // ended.
            var program = Path.Combine(TalneniaFolderPaths.AppDataFolder, "bekilltest");
            File.Copy("/bin/sleep", program);
            var process = Process.Start(program, "30");
            Utils.KillProcess("bekilltest");
            Assert.True(process.WaitForExit(5000));
        }
    }
}
