/*
 * Starts a BackendServer on a free loopback port with its own folder and points both
 * BackendConstants URLs at it, so the library's web calls make real HTTP requests. hints.html and
 * toaster.xml are written before the server starts, and they hold what the hints and toaster calls
 * should return. Bug reports are checked through the report files the server saves. xUnit builds a
 * new instance for each test and calls Dispose after it, which stops the listener.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using talnenia.Common;
using talnenia.Controller;
using talnenia.Controller.SQLite;
using talnenia.Stubs;
using Xunit;

namespace talnenia.Tests
{
    /// <summary>
    /// Runs the library's web calls against the stand-in server on a free local port.
    /// </summary>
    public class ServerTests : TestBase, IDisposable
    {
        readonly string m_Folder;
        readonly BackendServer m_Server;

        public ServerTests()
        {
            // A folder named by a new GUID keeps each test's hints, toaster and report files apart
            // from the others.
            m_Folder = Path.Combine(TalneniaFolderPaths.AppDataFolder, "server-" + Guid.NewGuid());
            Directory.CreateDirectory(m_Folder);
            File.WriteAllText(Path.Combine(m_Folder, "hints.html"), "<p>Empty the recycle bin weekly.</p>");
            File.WriteAllText(Path.Combine(m_Folder, "toaster.xml"), "<Toaster>Scan done</Toaster>");
            var prefix = "http://127.0.0.1:" + FreePort() + "/";
            m_Server = new BackendServer(prefix, m_Folder);
            m_Server.Start();
            BackendConstants.BugReport_URL = prefix + "bugreport";
            BackendConstants.Hints_Toaster_URL = prefix + "hints";
        }

        public void Dispose()
        {
            m_Server.Stop();
        }

        /// <summary>
        /// Binding to port 0 lets the system pick a free port. The listener is stopped so that the
        /// server can bind the same port.
        /// </summary>
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Single expects exactly one report file and throws otherwise. Deleting the file lets a
        /// later report in the same test be read on its own.
        /// </summary>
        JObject SavedReport()
        {
            var file = Directory.GetFiles(m_Folder, "report-*.json").Single();
            var report = JObject.Parse(File.ReadAllText(file));
            File.Delete(file);
            return report;
        }

        [Fact]
        public void BugReportCarriesTheExceptionAndTheStoredProductInfo()
        {
            Store(ControllerConstants.SerialNumber, "SN-42");
            Store(ControllerConstants.EmailAddress, "crash@example.com");
            Store(ControllerConstants.MACAddress, "mac-hash");
            // Clerk's response is never null, so ProductId can be set directly. It should come
            // back in the report as ProductCode "77".
            EntitlementController.Clerk.EntitlementResponse.ProductId = 77;
            try
            {
                throw new InvalidOperationException("disk went away");
            }
            catch (Exception ex)
            {
                // The 600-character message should be cut to 510 in ExceptionMessage. The
                // exception's message goes to CallstackCRC and its stack trace to BugInfo.
                // ExceptionClass joins "Scanner" and the exception's source with ":::".
                ProductBugReport.CreateBugReport(ex, new string('m', 600), "Scanner", true);
                var report = SavedReport();
                Assert.Equal(ex.StackTrace, (string)report["BugInfo"]);
                var header = JObject.Parse((string)report["HeaderInfo"]);
                Assert.Equal("disk went away", (string)header["CallstackCRC"]);
                Assert.Equal("Scanner:::" + ex.Source, (string)header["ExceptionClass"]);
                Assert.Equal(510, ((string)header["ExceptionMessage"]).Length);
                // The server decrypts ProductInfo before it saves the report, so these fields can
                // be compared as plain values.
                Assert.Equal("SN-42", (string)report["ProductInfo"]["ActivationKey"]);
                Assert.Equal("crash@example.com", (string)report["ProductInfo"]["UserEmail"]);
                Assert.Equal("mac-hash", (string)report["ProductInfo"]["InstallationID"]);
                Assert.Equal("77", (string)report["ProductInfo"]["ProductCode"]);
            }

            // With no exception, the message itself becomes BugInfo and ExceptionMessage is empty.
            ProductBugReport.CreateBugReport(null, "no exception here", "Scanner", false);
            var plain = SavedReport();
            Assert.Equal("no exception here", (string)plain["BugInfo"]);
            Assert.Equal("", (string)JObject.Parse((string)plain["HeaderInfo"])["ExceptionMessage"]);
        }

        [Fact]
        public void HintsAndToasterComeFromTheServer()
        {
            Assert.Equal("<p>Empty the recycle bin weekly.</p>", Utils.GetHintsContent(true));
            // After hints.html is rewritten, the second call is still expected to return the first
            // content.
            File.WriteAllText(Path.Combine(m_Folder, "hints.html"), "<p></p>");
            Assert.Equal("<p>Empty the recycle bin weekly.</p>", Utils.GetHintsContent(true));
            Assert.Equal("<Toaster>Scan done</Toaster>", Utils.GetToasterContent());
        }

        [Fact]
        public void PostToUrlWithoutAServerRaisesNetSocketEvent()
        {
            var raised = false;
            // Assigning the static field replaces any earlier handler. Nothing listens on a
            // freshly freed port, so the post fails, which should give "" and raise the event.
            EntitlementLib.EntitlementManager.NetSocketEvent = () => raised = true;
            Assert.Equal("", Utils.PostToURL("http://127.0.0.1:" + FreePort() + "/", "data", "text/plain"));
            Assert.True(raised);
        }

        [Fact]
        public void PostToUrlInTheMainProgramReadsTheHandedOffResponse()
        {
            var mainProgram = TalneniaFolderPaths.SystemMechanicExecutableName;
            // Setting the main program's name to this AppDomain's name makes PostToURL act as the
            // main program. The finally block restores the name for the other tests.
            TalneniaFolderPaths.SystemMechanicExecutableName = AppDomain.CurrentDomain.FriendlyName;
            try
            {
                // The answer is stored in HomePageTable and the named CrossProcessEvent is set
                // before the call, so PostToURL finds a response already handed off.
                UserDBController.Instance.InsertValue(ControllerTables.HomePageTable, UserDataTableColumns.PostUrlResponse, "handed-off answer", true);
                new EventWaitHandle(false, EventResetMode.ManualReset, ControllerConstants.CrossProcessEventName).Set();
                Assert.Equal("handed-off answer", Utils.PostToURL(BackendConstants.Hints_Toaster_URL, "data", "text/plain"));
                // PrepareHomePage reloads HomePageTable from the file. After the call, the
                // PostUrlRequest value there is expected to be empty.
                UserDBController.Instance.PrepareHomePage();
                Assert.Equal("", UserDBController.Instance.SelectValue(ControllerTables.HomePageTable, UserDataTableColumns.PostUrlRequest));
            }
            finally
            {
                TalneniaFolderPaths.SystemMechanicExecutableName = mainProgram;
            }
        }
    }
}
