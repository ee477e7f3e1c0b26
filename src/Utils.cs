/*
 * Gathers shared helpers for the controller: a hashed machine identifier, HTTP posting, hint and
 * toaster content fetched from a backend, hide and blackout timers kept in the user settings
 * table, date parsing, compressed JSON files, and process and Windows service control. Web calls
 * go PostToURL → PostRequest → SendRequest → WriteToURL/RetrieveFromURL, unless the process runs
 * as a configured executable, in which case the request is handed to another process through the
 * user database and a named cross-process event. Stored times are written as tick strings and read
 * back through ConvertToDate, which also backs DateTimeNow. Most methods catch their own
 * exceptions, log them through Controller.Log and return an empty or default value.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using talnenia.Common;
using talnenia.Controller.SQLite;
using talnenia.EntitlementDefinitions;
using talnenia.EntitlementDefinitions.Entitlements;
using Category = talnenia.Controller.LogCategory;
using Priority = talnenia.Controller.LogPriority;
using Newtonsoft.Json;
using ResourceUtil = talnenia.Resources.ResourceUtil;

namespace talnenia.Controller
{
    /// <summary>
    /// Static helpers whose only shared state is the two lock objects, the cached hints text and
    /// the byte-size table.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Formats the current tick count as a string and passes it to ConvertToDate, the same path
        /// that stored tick strings take when they are read back.
        /// </summary>
        public static DateTime DateTimeNow { get { return ConvertToDate(DateTime.Now.Ticks.ToString());} }
        #region utility methods for machine info

        /// <summary>
        /// Picks a network adapter MAC address as a string. The WMI query orders IP-enabled
        /// adapters by IPConnectionMetric, lowest first, and takes the first MACAddress; if no
        /// adapter matches, FirstOrDefault gives null without throwing. Only an exception switches
        /// to the fallback, which takes the fastest non-loopback interface that is up. The two
        /// paths format the address differently, colon-separated from WMI and bare hex digits from
        /// PhysicalAddress.ToString, so they hash to different identifiers.
        /// </summary>
        static string GetNetworkMACAddress()
        {
            string result = string.Empty;
            try
            {
                var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration where IPEnabled=true");
                result = searcher.Get().Cast<ManagementObject>()
                   .OrderBy(o => o["IPConnectionMetric"])
                   .Select(o => o["MACAddress"].ToString())
                   .FirstOrDefault();
            }
            catch
            {
                try
                {
                    result = NetworkInterface.GetAllNetworkInterfaces()
                       .Where(ni => ni != null
                          && ni.OperationalStatus == OperationalStatus.Up  
                          && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                       .OrderByDescending(ni => ni.Speed)
                       .First().GetPhysicalAddress().ToString();
                }
                catch (Exception ex)
                {
                    // Reached only when both lookups fail; result keeps its initial empty string.
                    Controller.Log(GetCurrentMethodName(), ex, Category.Exception, Priority.Low, true);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds "Manufacturer:SerialNumber" from the BIOS entries, appending the pairs with no
        /// separator between them when WMI returns more than one. Returns whatever was built before
        /// an exception, possibly an empty string.
        /// </summary>
        static string GetWMIMACAddress()
        {
            var machineHash = new StringBuilder();
            try
            {
                var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_BIOS");
                foreach (ManagementObject mObj in searcher.Get())
                {
                    var value = mObj["Manufacturer"];
                    machineHash.Append(Convert.ToString(value));
                    machineHash.Append(':');
                    value = mObj["SerialNumber"];
                    machineHash.Append(Convert.ToString(value));
                }
                Controller.Log("WMI MacAddress : " + machineHash, Category.Info, Priority.None);
            }
            catch (Exception ex)
            {
                Controller.Log(GetCurrentMethodName(), ex, Category.Exception, Priority.Low, true);
            }
            return machineHash.ToString();
        }
        /// <summary>
        /// Produces the machine identifier: the adapter MAC string, or the BIOS string when that is
        /// empty or null, hashed with SHA-256 and a fixed six-byte salt and then Base64-encoded. A
        /// 32-byte digest always encodes to 44 characters, so the result is either 44 characters or
        /// empty when hashing throws.
        /// </summary>
        public static string GetMACAddress()
        {
            var result = string.Empty;
            var machineHash = new StringBuilder();
            try
            {
                machineHash.Append(GetNetworkMACAddress());
                // Appending null adds nothing, so a null from the WMI adapter query also leads to
                // the BIOS lookup here.
                if (machineHash.Length == 0) machineHash.Append(GetWMIMACAddress());
            }
            catch (Exception ex)
            {
                Controller.Log(GetCurrentMethodName(), ex, Category.Exception, Priority.Low, true);
                machineHash.Append(GetWMIMACAddress());
            }
            if(machineHash != null)
            {
                var buffer = Encoding.UTF8.GetBytes(machineHash.ToString());
                var salt = new byte[] { 0, 0, 0, 0, 0, 0 };
                try
                {
                    result = Convert.ToBase64String(GenerateSaltedHash(buffer, salt));
                }
                catch (Exception ex)
                {
                    Controller.Log(GetCurrentMethodName(), ex, Category.Exception, Priority.Low, true);
                }
            }
            return result;
        }
        /// <summary>
        /// Copies the input bytes and then the salt bytes into one array and returns its 32-byte
        /// SHA-256 digest; a 17-character MAC string such as "AA:BB:CC:DD:EE:FF" plus the 6-byte
        /// salt gives 23 bytes to hash.
        /// </summary>
        private static byte[] GenerateSaltedHash(byte[] toHashText, byte[] salt)
        {
            HashAlgorithm hashAlgorithm = new SHA256Managed();
            var toHashBytes = new byte[toHashText.Length + salt.Length];
            for (var idx = 0; idx < toHashText.Length; idx++)
            {
                toHashBytes[idx] = toHashText[idx];
            }
            for (var idx = 0; idx < salt.Length; idx++)
            {
                toHashBytes[toHashText.Length + idx] = salt[idx];
            }
            return hashAlgorithm.ComputeHash(toHashBytes);
        }

        /// <summary>
        /// NoInlining keeps this method in its own stack frame, so frame 1 is the direct caller; if
        /// it were inlined, frame 1 would be the caller's caller. Called from GetMACAddress it
        /// returns "talnenia.Controller.Utils.GetMACAddress".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCurrentMethodName()
        {
            var method = new StackTrace().GetFrame(1).GetMethod();
            return method.DeclaringType + "." + method.Name;
        }
        #endregion

        #region web request utility methods

        /// <summary>
        /// Serialises PostToURL calls within this process, so only one request at a time uses the
        /// shared request and response columns and the shared event.
        /// </summary>
        static readonly object LockObject = new object();
        /// <summary>
        /// When the app domain's friendly name matches the configured executable name, the request
        /// is not sent from here: it is serialised to JSON and stored in the home page table, and
        /// another process is started to carry it out and signal the named event. Otherwise the
        /// request is posted directly. Returns the response text, or an empty string.
        /// </summary>
        public static string PostToURL(string url, string data, string contentType)
        {
            lock(LockObject)
            {
                // The event is named, manual-reset and starts unsignalled; the name makes it
                // visible to the other process, which sets it once the response has been stored.
                using (var requestCompletedEvent = new EventWaitHandle(false, EventResetMode.ManualReset,
                   ControllerConstants.CrossProcessEventName))
                {
                    var response = "";
                    if (AppDomain.CurrentDomain.FriendlyName.Equals(TalneniaFolderPaths.SystemMechanicExecutableName, StringComparison.OrdinalIgnoreCase))
                    {
                        var requestParam = new WebRequestParam {ContentType = contentType, Data = data, Url = url};
                        var jsonString = JsonConvert.SerializeObject(requestParam);
                        UserDBController.Instance.InsertValue(ControllerTables.HomePageTable, UserDataTableColumns.PostUrlRequest, jsonString, true);
                        Controller.Instance.StartSmartInstaller(ControllerConstants.PostUrlRequest);
                        // Waits up to 180000 ms, three minutes. The return value is not checked,
                        // so after a timeout the steps below still run and read whatever the
                        // response column holds.
                        requestCompletedEvent.WaitOne(180000); 
                        // A manual-reset event stays signalled until it is reset, so this rearms
                        // it for the next call.
                        requestCompletedEvent.Reset();
                        UserDBController.Instance.PrepareHomePage();
                        response = UserDBController.Instance.SelectValue(ControllerTables.HomePageTable, UserDataTableColumns.PostUrlResponse);
                        // Both columns are blanked after reading so the next call starts from
                        // empty values.
                        UserDBController.Instance.InsertValue(ControllerTables.HomePageTable, UserDataTableColumns.PostUrlRequest, "", true);
                        UserDBController.Instance.InsertValue(ControllerTables.HomePageTable, UserDataTableColumns.PostUrlResponse, "", true);
                    }
                    else
                    {
                        Controller.Log(GetCurrentMethodName() + " posting a local request : " + url, Category.Exception, Priority.Low);
                        response = PostRequest(url, data, contentType);
                    }
                    return response;
                }
            }
        }
        /// <summary>
        /// Runs SendRequest on a new thread and joins it at once, so the caller still blocks until
        /// the request finishes; the result comes back through the captured response variable.
        /// </summary>
        public static string PostRequest(string url, string data, string contentType)
        {
            var response = "";
            try
            {

                var thread = new Thread
             (
               () =>
               {
                   response = SendRequest(url, data, contentType);
               }
                 );
                thread.Start();
                thread.Join();
            }
            catch
            {
                Controller.Log(GetCurrentMethodName() + " PostRequest Exception: " + url, Category.Exception, Priority.Low);
            }

            return response;
        }
        /// <summary>
        /// Builds one HttpWebRequest with a 180000 ms timeout, no keep-alive, HTTP/1.1 and at most
        /// one automatic redirect. Non-empty data makes it a POST; empty or null data leaves the
        /// default GET with a zero content length. Returns the body text, or an empty string on any
        /// failure.
        /// </summary>
        static string SendRequest(string url, string data, string contentType)
        {
            string response = "";
            HttpWebRequest request = null;
            try
            {
                // This static setting applies to every ServicePoint created afterwards in the
                // process, not only to this request.
                ServicePointManager.Expect100Continue = false;
                request = (HttpWebRequest)WebRequest.Create(url);
                request.ContentType = contentType;
                request.Timeout = 180000;
                request.KeepAlive = false;
                request.ProtocolVersion = HttpVersion.Version11;
                request.AllowAutoRedirect = true;
                request.MaximumAutomaticRedirections = 1;

                bool success = false;
                if (!String.IsNullOrEmpty(data))
                {
                    request.Method = "POST";
                    success = WriteToURL(request, data);
                }
                else
                {
                    success = true;
                    request.ContentLength = 0;
                }

                // A failed write skips the read and leaves the response empty.
                if (success)
                {
                    response = RetrieveFromURL(request);
                }
            }
            catch (Exception exc)
            {
                // Raises NetSocketEvent only when a handler is attached.
                EntitlementLib.EntitlementManager.NetSocketEvent?.Invoke();
                Controller.Log(GetCurrentMethodName() + " Web Exception: " + exc.ToString(), Category.Exception, Priority.Low);
                if (request != null)
                {
                    Controller.Log(GetCurrentMethodName() + " Web Exception: " + request.RequestUri.AbsoluteUri, Category.Exception, Priority.Low);
                }
            }
            finally
            {
                // Abort also runs after a successful read, releasing the connection.
                if (request != null)
                {
                    request.Abort();
                }
            }

            return response;
        }

        /// <summary>
        /// Sends data as the request body. ContentLength has to be set before GetRequestStream is
        /// opened. ASCII encoding turns each character outside 0–127 into '?', so the byte count
        /// equals the string length. Returns true after the write, or false after logging any
        /// failure.
        /// </summary>
        static bool WriteToURL(WebRequest request, string data)
        {
            Stream writer = null;
            try
            {
                var buffer = Encoding.ASCII.GetBytes(data);
                request.ContentLength = buffer.Length;

                writer = request.GetRequestStream();
                writer.Write(buffer, 0, buffer.Length);
                writer.Close();
                return true;
            }
            catch (Exception exc)
            {
                EntitlementLib.EntitlementManager.NetSocketEvent?.Invoke();
                Controller.Log(GetCurrentMethodName() + " Web Exception: " + exc.ToString(), Category.Exception, Priority.Low);
                Controller.Log(GetCurrentMethodName() + " Web Exception: " + request.RequestUri.AbsoluteUri, Category.Exception, Priority.Low);
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the whole response body as text using StreamReader's default UTF-8 decoding.
        /// Returns an empty string after logging any failure, including HTTP error statuses, which
        /// GetResponse raises as WebException. The finally block closes the reader, stream and
        /// response on both paths.
        /// </summary>
        static string RetrieveFromURL(WebRequest request)
        {
            WebResponse response = null;
            Stream dataStream = null;
            StreamReader reader = null;
            try
            {
                response = request.GetResponse();
                dataStream = response.GetResponseStream();
                reader = new StreamReader(dataStream);
                string retValue = reader.ReadToEnd();
                
                reader.Close();
                dataStream.Close();
                response.Close();
                return retValue;
            }
            catch (Exception exc)
            {
                Controller.Log(GetCurrentMethodName() + " Web Exception: " + exc.ToString(), Category.Exception, Priority.Low);
                Controller.Log(GetCurrentMethodName() + " Web Exception: " + request.RequestUri.AbsoluteUri, Category.Exception, Priority.Low);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (dataStream != null)
                {
                    dataStream.Close();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
            return "";
        }

        #endregion
        #region utility methods for Hints DB record

        /// <summary>
        /// Cached hints HTML shared by all callers; it stays empty until a fetch yields text longer
        /// than ten characters after trimming.
        /// </summary>
        static string m_HintsContent = String.Empty;
        /// <summary>
        /// Fetches hints with scan type 0 when the cache is empty or forceGet is set, and otherwise
        /// returns the cache without a request. The response is parsed as XML with DTDs prohibited
        /// and no resolver, and the text of /Root/HintsHtml replaces the cache only when it is
        /// longer than ten characters after trimming. An empty response, short text or any
        /// exception keeps the previous value.
        /// </summary>
        public static string GetHintsContent(bool forceGet = false)
        {
            if (String.IsNullOrEmpty(m_HintsContent) | forceGet)
            {
                try
                {
                    string responseResult = GetHintsToasterContent(0);

                    if (!String.IsNullOrEmpty(responseResult))
                    {
                        var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                        XPathDocument doc = new XPathDocument(XmlReader.Create(new StringReader(responseResult), readerSettings));
                        XPathNavigator xpathNav = doc.CreateNavigator();
                        XPathNavigator hintsNav = xpathNav.SelectSingleNode("/Root/HintsHtml");
                        if (!String.IsNullOrEmpty(hintsNav.Value) && (hintsNav.Value.Trim().Length > 10))
                        {
                            m_HintsContent = hintsNav.Value;
                        }
                    }

                }
                catch (Exception ex)
                {
                    Controller.Log(GetCurrentMethodName(), ex, Category.Exception, Priority.Low, true);
                }
            }
            return m_HintsContent;
        }
        /// <summary>
        /// Scan type 2 selects toaster content; the raw response is returned without parsing or
        /// caching.
        /// </summary>
        public static string GetToasterContent()
        {
            return GetHintsToasterContent(2);
        }
        /// <summary>
        /// Returns the entitlement feature string for a name that Enum.TryParse accepts as an
        /// EntitlementFeatureType, and an empty string otherwise. This TryParse overload is
        /// case-sensitive and also accepts numeric strings.
        /// </summary>
        public static string GetDBRecord(string recName)
        {
            var feature = EntitlementFeatureType.NONE;
            var featureString = "";
            if (Enum.TryParse<EntitlementFeatureType>(recName, out feature))
            {
                featureString = EntitlementController.GetFeature(feature);
            }
            return featureString;
        }
        #endregion
        #region utilities for Hide Tool

        /// <summary>
        /// Stores when the hidden tool may show again, under "&lt;column&gt;_&lt;toolId&gt;" in the
        /// user settings table, using the credit-hide column when isCreditHide is set. More than
        /// 1000 hours stores the permanent-hide resource string; 1 to 1000 hours stores the expiry
        /// as ticks, such as 24 hours from now; zero or negative hours stores an empty string.
        /// </summary>
        public static void HideTool(int toolId, int hours, bool isCreditHide)
        {
            var date  = DateTimeNow;
            var expiryDate = "";
            if (hours > 1000)//over 1000 hours for permanent hide
            {
                expiryDate = global::talnenia.Resources.Resources.Resources.DontShowToolAgain;
            }
            else if (hours > 0)
            {
                date = date.AddHours(hours);
                expiryDate = date.Ticks.ToString();
            }
            var key = UserDataTableColumns.HideToolExpiryDate + "_" + toolId;
            if (isCreditHide)
            {
                key = UserDataTableColumns.CreditHideToolExpiryDate + "_" + toolId;
            }
            UserDBController.Instance.InsertValue(ControllerTables.UserSettingsTable, key, expiryDate, true);
        }
        /// <summary>
        /// Decides whether the toaster may start now and stores the next allowed start as ticks.
        /// With a non-zero blackout, a missing stored time or one that has passed returns true and
        /// moves the next start to now plus the blackout; a stored time still in the future returns
        /// false and is left unchanged. A zero blackout returns false and pushes the next start
        /// three days out.
        /// </summary>
        public static bool ToasterNextStart(int blackoutMinues)
        {
            if (blackoutMinues != 0)
            {
                var dateTimeStr = UserDBController.Instance.SelectValue(ControllerTables.UserSettingsTable, ControllerConstants.ToasterNextStartDateTimeString);
                if (!string.IsNullOrEmpty(dateTimeStr))
                {
                    var nextStartDateTime = ConvertToDate(dateTimeStr);
                    if (DateTimeNow >= nextStartDateTime)
                    {
                        UserDBController.Instance.InsertValue(ControllerTables.UserSettingsTable, ControllerConstants.ToasterNextStartDateTimeString, DateTimeNow.AddMinutes(blackoutMinues).Ticks.ToString(), true);
                        return true;
                    }
                    return false;
                }
                UserDBController.Instance.InsertValue(ControllerTables.UserSettingsTable, ControllerConstants.ToasterNextStartDateTimeString, DateTimeNow.AddMinutes(blackoutMinues).Ticks.ToString(), true);
                return true;
            }
            // 3 × 24 × 60 = 4320 minutes.
            const int threeDays = 3 * 24 * 60;// default minutes
            UserDBController.Instance.InsertValue(ControllerTables.UserSettingsTable,
               ControllerConstants.ToasterNextStartDateTimeString, DateTimeNow.AddMinutes(threeDays).Ticks.ToString(), true);
            return false;
        }
        #endregion

        #region utility methods to parse Hints request and response

        /// <summary>
        /// Posts the encrypted request form-encoded through PostToURL, so it also takes the
        /// cross-process path when that applies.
        /// </summary>
        static string GetHintsToasterContent(int scanType)
        {
            var urlRequest = GetEncryptedRequest(scanType);
            return PostToURL(BackendConstants.Hints_Toaster_URL, urlRequest, "application/x-www-form-urlencoded");
        }

        /// <summary>
        /// Reads identity settings from the user settings table, places them in a fixed XML request
        /// and encrypts the whole string. The timezone element combines "GMT" with GetTimeZone's
        /// offset, giving "GMT-05:00:00" for a five-hour negative offset.
        /// </summary>
        private static string GetEncryptedRequest(int scanType)
        {
            var serialNumber = UserDBController.Instance.SelectValue(ControllerTables.UserSettingsTable, ControllerConstants.SerialNumber);
            var brandId = UserDBController.Instance.SelectValue(ControllerTables.UserSettingsTable, ControllerConstants.BrandId);
            var productVersion = UserDBController.Instance.SelectValue(ControllerTables.UserSettingsTable, ControllerConstants.ProductVersion);
            var productId = UserDBController.Instance.SelectValue(ControllerTables.UserSettingsTable, ControllerConstants.ProductId);
            var language = UserDBController.Instance.SelectValue(ControllerTables.UserSettingsTable, ControllerConstants.Language);
            var regToken = UserDBController.Instance.SelectValue(ControllerTables.UserSettingsTable, ControllerConstants.RegistrationToken);

            // Only a missing or empty language falls back to "en".
            if (String.IsNullOrEmpty(language))
            {
                language = "en";
            }
            string requestStr = "<request version='1'>" +
                                "<p>" + productId + "</p>" +//product id
                                "<b>" + brandId + "</b>" +//brand id
                                "<av>" + productVersion + "</av>" +//product version
                                "<id>20000416000000</id>" +//Installation id
                                "<ak>" + serialNumber + "</ak>" +//Access Key : Primary Serial Number 
                                "<lc>" + language + "</lc>" +//language
                                "<tid></tid>" +
                                "<bt>64</bt>" +
                                "<tz>" + "GMT" + GetTimeZone() + "</tz>" +
                                "<hi></hi>" +
                                "<hh></hh>" +
                                "<scanid>" + regToken + "</scanid>" +
                                "<sc>" + scanType.ToString() + "</sc>" +//Scan Type = 0 for Hints & 2 for toaster
                                "</request>";

            return EncryptString(requestStr);
        }

        /// <summary>
        /// Encrypts with LockBoxFactory using a fixed key string; the output format comes from that
        /// library.
        /// </summary>
        public static string EncryptString(string requestStr)
        {
            return LockBoxFactory.EncryptStringToString(requestStr, "ENCRYPTION_KEY_PLACEHOLDER");
        }

        /// <summary>
        /// Reads ProductVersion from the file version resource of the assembly that contains this
        /// class.
        /// </summary>
        public static string GetCurrentProductVersion()
        {
            return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
        }

        /// <summary>
        /// Returns the first IPv4 address that DNS lists for the local host name, skipping IPv6
        /// entries, or an empty string when there is none or the lookup throws.
        /// </summary>
        public static string GetIPAddress()
        {
            string ip = "";
            try
            {
                foreach (var hostAddress in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
                {
                    if (hostAddress.AddressFamily == AddressFamily.InterNetwork)
                    {
                        ip = hostAddress.ToString();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Controller.Log(GetCurrentMethodName(), ex, Category.Exception, Priority.Low, true);
            }
            return ip;
        }

        /// <summary>
        /// Gives the current offset from UTC as formatted by TimeSpan.ToString,
        /// hours:minutes:seconds with a leading minus only for negative offsets, for example
        /// "05:30:00".
        /// </summary>
        public static string GetTimeZone()
        {
            return TimeZone.CurrentTimeZone.GetUtcOffset(DateTimeNow).ToString();
        }
        #endregion

        #region Date validations
        /// <summary>
        /// Builds a multi-line diagnostic string from the stored entitlement settings plus the
        /// running product version; each missing setting appears as whatever SelectValue returns.
        /// </summary>
        public static string GetEntitlementInfo()
        {
            return string.Format("SerialNumber: {0} \nEmailAddress: {1} \nECommId: {2} \nProductId: {3} \nBrandId: {4} \nExpiry: {5} \nRegToken: {6} \nMACAddress: {7} \nProductVersion: {8}",
                UserDBController.Instance.SelectValue(ControllerTables.UserSettingsTable, ControllerConstants.SerialNumber),
                UserDBController.Instance.SelectValue(ControllerTables.UserSettingsTable, ControllerConstants.EmailAddress),
                UserDBController.Instance.SelectValue(ControllerTables.UserSettingsTable, ControllerConstants.ECommId),
                UserDBController.Instance.SelectValue(ControllerTables.UserSettingsTable, ControllerConstants.ProductId),
                UserDBController.Instance.SelectValue(ControllerTables.UserSettingsTable, ControllerConstants.BrandId),
                UserDBController.Instance.SelectValue(ControllerTables.UserSettingsTable, ControllerConstants.ProductExpiry),
                UserDBController.Instance.SelectValue(ControllerTables.UserSettingsTable, ControllerConstants.RegistrationToken),
                UserDBController.Instance.SelectValue(ControllerTables.UserSettingsTable,ControllerConstants.MACAddress),
                GetCurrentProductVersion());
        }

        /// <summary>
        /// Uses the "d" short date pattern of Controller.DateTimeFormat.
        /// </summary>
        public static string GetDateString(string anyCultureDate)
        {
            return ConvertToDate(anyCultureDate).ToString("d", Controller.DateTimeFormat);
        }
        /// <summary>
        /// Uses the "G" pattern of Controller.DateTimeFormat, short date followed by long time.
        /// </summary>
        public static string GetDateAndTimeString(string anyCultureDate)
        {
            return ConvertToDate(anyCultureDate).ToString("G", Controller.DateTimeFormat);
        }
        /// <summary>
        /// Tries parsers in order until one succeeds: current culture; a string longer than ten
        /// characters that parses as Int64, taken as ticks; exact yyyyMMdd in
        /// Controller.DateTimeFormat; a general parse in that format; en-US. An eight-digit
        /// yyyyMMdd string skips the tick branch because it has only eight characters. Null or
        /// empty input returns DateTime.Now, but when every parser fails, the last failed TryParse
        /// leaves DateTime.MinValue as the result.
        /// </summary>
        public static DateTime ConvertToDate(string dateStr)
        {
            var returnDate = DateTime.Now;
            if(string.IsNullOrEmpty(dateStr))
            {
                return returnDate;
            }
            try
            {
                if (!DateTime.TryParse(dateStr, out returnDate))
                {
                    var tempDate = 0L;
                    if (dateStr.Length > 10 && Int64.TryParse(dateStr, out tempDate))
                    {
                        // Tick counts outside DateTime's range throw here; the catch logs the
                        // exception and returns returnDate, which by then holds MinValue from the
                        // failed first TryParse.
                        returnDate = new DateTime(tempDate);
                    }
                    else if (!DateTime.TryParseExact(dateStr, "yyyyMMdd", Controller.DateTimeFormat, DateTimeStyles.None, out returnDate)
                    && !DateTime.TryParse(dateStr, Controller.DateTimeFormat, DateTimeStyles.None, out returnDate))
                     {
                         DateTime.TryParse(dateStr, new CultureInfo("en-US"), DateTimeStyles.None, out returnDate);
                     }
                }
            }
            catch (Exception ex)
            {
                Controller.Log(GetCurrentMethodName(), ex, Category.Exception, Priority.Low, true);
            }
            return returnDate;
        }
        #endregion

        #region utility methods to perform tasks
        /// <summary>
        /// Process.Start with a single string opens the URL through its registered handler;
        /// failures are logged at Medium priority.
        /// </summary>
        public static void StartBrowserProcess(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception ex)
            {
                Controller.Log(GetCurrentMethodName(), ex, Category.Exception, Priority.Medium, true);
            }
        }
        /// <summary>
        /// Serialises file writes within this process only.
        /// </summary>
        private static readonly object SaveLockObject = new object();
        /// <summary>
        /// Serialises the object with Json.NET and stores it through the string overload; a
        /// serialisation error is logged and nothing is written.
        /// </summary>
        public static void SaveJSONToFile(string fileName, object contentObj)
        {
            try
            {
                var jsonString = JsonConvert.SerializeObject(contentObj);
                SaveJSONToFile(fileName, jsonString);
            }
            catch (Exception ex)
            {
                Controller.Log(GetCurrentMethodName(), ex, Category.Exception, Priority.Low, true);
            }
        }
        /// <summary>
        /// Skips an empty file name or content, and otherwise writes the compressed Base64 text,
        /// replacing any existing file. Compression runs outside the lock, so only the write itself
        /// is serialised.
        /// </summary>
        public static void SaveJSONToFile(string fileName, string content)
        {
            if(string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(content))
            {
                return;
            }
            try
            {
                var compressString = StringCompressor.Compress(content);
                lock(SaveLockObject)
                {
                    File.WriteAllText(fileName, compressString);
                }
            }
            catch (Exception ex)
            {
                Controller.Log(GetCurrentMethodName(), ex, Category.Exception, Priority.Low, true);
            }
        }
        /// <summary>
        /// Reverses SaveJSONToFile: returns the decompressed text, or null when the file is empty,
        /// or after logging when it is missing, unreadable or not in the compressed format.
        /// </summary>
        public static string ReadJSONFromFile(string fileName)
        {
            try
            {                
                var compressString = File.ReadAllText(fileName);
                if(!string.IsNullOrEmpty(compressString))
                {
                    return StringCompressor.Decompress(compressString);
                }
               
            }
            catch (Exception ex)
            {
                Controller.Log(GetCurrentMethodName(), ex, Category.Exception, Priority.Low, true);
            }
            return null;
        }
        /// <summary>
        /// Starts a hidden process without a window. When isWaitForExit is set, it waits up to
        /// 300000 ms and returns the exit code, logging positive codes; otherwise it returns 0
        /// right after starting. If the process is still running when the wait ends, reading
        /// ExitCode throws and the catch logs it and returns 0. A failure to start also returns 0.
        /// </summary>
        public static int ExecuteProcess(string executable, string arguments, bool isWaitForExit)
        {
            int returnValue = 0;
            try
            {
                using (var process = Process.Start(new ProcessStartInfo(executable)
                { Arguments = arguments,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardError = false,
                    RedirectStandardOutput = false,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Verb = "runas"
                }))
                {
                    if (isWaitForExit)
                    {
                        process.WaitForExit(300000);  // Waits for the host to exit but only for 5 minutes
                        returnValue = process.ExitCode;
                        if (returnValue > 0) Controller.Log(GetCurrentMethodName() + ": " + executable + ", args: " + arguments + ", ErrorCode: " + returnValue, Category.Info, Priority.Low);
                    }
                }

            }
            catch(Exception ex)
            {
                Controller.Log(GetCurrentMethodName() + ": " + executable + ", args: " + arguments, ex, Category.Exception, Priority.None, true);
            }
            return returnValue;
        }

        /// <summary>
        /// Runs cmd.exe to wait the given number of seconds with timeout /NOBREAK and then CALL the
        /// executable. It does not wait, so it returns before the delay ends. Quotes are removed
        /// from the path and null becomes empty; for 5 and app.exe the arguments are: /c timeout /t
        /// 5 /NOBREAK &amp; CALL "app.exe".
        /// </summary>
        public static int ExecuteDelayed(string executable, int delayed)
        {
            int returnValue = 0;
            try
            {
                string args = "/c timeout /t " + delayed.ToString() + " /NOBREAK & CALL \"" + (executable ?? "").Replace("\"", "") + "\"";
                returnValue = ExecuteProcess("cmd.exe", args, false);

            }
            catch (Exception ex)
            {
                Controller.Log(GetCurrentMethodName(), ex, Category.Exception, Priority.Low, true);
            }
            return returnValue;
        }

        /// <summary>
        /// Kills every process with the given name, which GetProcessesByName matches without the
        /// .exe extension. The first failure ends the loop and is logged, so any later matches keep
        /// running.
        /// </summary>
        public static void KillProcess(string processName)
        {
            try
            {
                foreach(var process in Process.GetProcessesByName(processName))
                {
                    process.Kill();
                }
            }
            catch (Exception ex)
            {
                Controller.Log(GetCurrentMethodName(), ex, Category.Exception, Priority.Low, true);
            }
        }
        #endregion
         
        /// <summary>
        /// Returns true only when the stored date exists and no more than daysRange whole days have
        /// passed. With daysRange 7, a date 7 days and 23 hours ago gives Days 7 and returns true,
        /// while 8 days returns false; a future date gives negative days and returns true.
        /// </summary>
        public static bool IsDateWithinRange(string settingsName, int daysRange)
        {
            var dateTimeStr = UserDBController.Instance.SelectValue(ControllerTables.UserSettingsTable, settingsName);
            if (!string.IsNullOrEmpty(dateTimeStr))
            {
                var previousDate = ConvertToDate(dateTimeStr);
                if ((DateTimeNow - previousDate).Days > daysRange)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }
         
        /// <summary>
        /// Each unit is 1024 times the previous one, so OnePb is 2^50.
        /// </summary>
        static long OneKb = 1024;
        static long OneMb = OneKb * 1024;
        static long OneGb = OneMb * 1024;
        static long OneTb = OneGb * 1024;
        static long OnePb = OneTb * 1024;

        /// <summary>
        /// Thresholds run in descending order, and the index of the matching threshold selects the
        /// label in ResourceUtil.ByteStringFormats, so both arrays have to stay in the same order.
        /// </summary>
        static long[] ByteSizes =
        { 
           OnePb,             
           OneTb,  
           OneGb, 
           OneMb, 
           OneKb,
           2, 
           1
        };

        /// <summary>
        /// Divides by the first threshold the size reaches and rounds to two decimals, formatted in
        /// the current culture; 1536 matches OneKb at index 4 and gives "1.5" followed by label 4.
        /// Null, zero or negative sizes match nothing and return an empty string.
        /// </summary>
        public static string FormatBytes(long? size)//use nullable so the caller can pass null
        {
            var result = "";
            if (!size.HasValue) return result;
            for (var i = 0; i < ByteSizes.Length; i++)
            {
                if (size >= ByteSizes[i])
                {
                    var convertedSize = Math.Round((double)size.Value / ByteSizes[i], 2);
                    result = string.Format("{0} {1}", convertedSize, ResourceUtil.ByteStringFormats[i]);
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// The ServiceController constructor does not look up the service; reading Status does, and
        /// it throws for an unknown name, which is logged and reported as not running.
        /// </summary>
        public static bool IsServiceRunning(string serviceName)
        {
            var serviceRunning = false;
            try
            {
                var windowsServiceController = new System.ServiceProcess.ServiceController(serviceName);
                if (windowsServiceController != null)
                {
                    serviceRunning = windowsServiceController.Status.Equals(System.ServiceProcess.ServiceControllerStatus.Running);
                }
            }
            catch (Exception ex)
            {
                Controller.Log(GetCurrentMethodName(), ex, Category.Exception, Priority.Low, true);
            }
            return serviceRunning;
        }

        /// <summary>
        /// For a service that is not stopped and accepts a stop, sets its start mode to Disabled
        /// through ServiceHelper and then requests a stop without waiting for it to finish. Returns
        /// true also when the service was already stopped or cannot stop, and false only when an
        /// exception was caught.
        /// </summary>
        public static bool StopWindowsService(string serviceName)
        {
            try
            {
                var windowsServiceController = new System.ServiceProcess.ServiceController(serviceName);
                if (windowsServiceController != null)
                {
                    if (!windowsServiceController.Status.Equals(System.ServiceProcess.ServiceControllerStatus.Stopped)
                       && windowsServiceController.CanStop)
                    {
                        ServiceHelper.ChangeStartMode(windowsServiceController, System.ServiceProcess.ServiceStartMode.Disabled);
                        windowsServiceController.Stop();
                        windowsServiceController.Refresh();
                        windowsServiceController.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Controller.Log(GetCurrentMethodName(), ex, Category.Exception, Priority.Low, true);
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// Converts strings to and from Base64 text that holds a four-byte uncompressed length followed
    /// by GZip data; SaveJSONToFile and ReadJSONFromFile use it for file contents.
    /// </summary>
    static class StringCompressor
    {
        /// <summary>
        /// Compresses the string.
        /// </summary>
        /// <param name="text">The text.</param>
        public static string Compress(string text)
        {
            // Empty or null text gives an empty string rather than an encoded empty payload.
            if(string.IsNullOrEmpty(text))
            {
                return "";
            }
            var buffer = Encoding.UTF8.GetBytes(text);
            var ms = new MemoryStream();
            // leaveOpen set to true keeps the MemoryStream usable after the GZip stream is
            // disposed, which writes the final compressed block.
            using (var zip = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Compress, true))
            {
                zip.Write(buffer, 0, buffer.Length);
            }

            ms.Position = 0;
            var compressed = new byte[ms.Length];
            ms.Read(compressed, 0, compressed.Length);

            // Layout: bytes 0–3 hold the UTF-8 byte count of the original text in BitConverter's
            // machine byte order, and the compressed data follows; for "abc" the prefix holds 3.
            var gzBuffer = new byte[compressed.Length + 4];
            System.Buffer.BlockCopy(compressed, 0, gzBuffer, 4, compressed.Length);
            System.Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gzBuffer, 0, 4);

            return Convert.ToBase64String(gzBuffer);
        }

        /// <summary>
        /// Decompresses the string.
        /// </summary>
        /// <param name="compressedText">The compressed text.</param>
        public static string Decompress(string compressedText)
        {
            // Empty input gives an empty string, matching what Compress returns for empty text.
            if(string.IsNullOrEmpty(compressedText))
            {
                return "";
            }
            // The four-byte prefix sizes the output buffer, and the bytes after it are fed to
            // GZip.
            var gzBuffer = Convert.FromBase64String(compressedText);
            using(var ms = new MemoryStream())
            {
                var msgLength = BitConverter.ToInt32(gzBuffer, 0);
                ms.Write(gzBuffer, 4, gzBuffer.Length - 4);

                var buffer = new byte[msgLength];

                ms.Position = 0;
                using(var zip = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Decompress))
                {
                    var offset = 0;
                    int read;
                    // Read may return fewer bytes than requested, so the loop continues until the
                    // buffer is full or the stream ends; a stream that ends early leaves zero
                    // bytes at the end of the buffer.
                    while (offset < buffer.Length && (read = zip.Read(buffer, offset, buffer.Length - offset)) > 0)
                    {
                        offset += read;
                    }
                }

                return Encoding.UTF8.GetString(buffer);
            }
        }
    }
}
