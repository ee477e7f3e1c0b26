// Stand-in for the product's web server, which can't be had here. It serves the two paths that
// the library posts to: /bugreport saves a crash report as a JSON file in its folder, and /hints
// answers hints (<sc>0</sc>) from hints.html or toaster content (<sc>2</sc>) from toaster.xml.
// Start: mono BackendServer.exe http://127.0.0.1:8085/ <folder>
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace talnenia.Stubs
{
    public class BackendServer
    {
        readonly HttpListener m_Listener = new HttpListener();
        readonly string m_Folder;

        public BackendServer(string prefix, string folder)
        {
            m_Folder = folder;
            m_Listener.Prefixes.Add(prefix);
        }

        public static void Main(string[] args)
        {
            new BackendServer(args[0], args[1]).Start();
            Console.WriteLine("Serving " + args[1] + " on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            m_Listener.Start();
            new Thread(() =>
            {
                while (m_Listener.IsListening)
                {
                    try
                    {
                        Serve(m_Listener.GetContext());
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_Listener.Stop();
        }

        void Serve(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream))
            {
                body = reader.ReadToEnd();
            }
            var status = 400;
            var answer = "";
            try
            {
                var path = context.Request.Url.AbsolutePath.TrimEnd('/').ToLowerInvariant();
                if (path.EndsWith("/bugreport"))
                {
                    var report = JObject.Parse(body);
                    report["ProductInfo"] = JObject.Parse(Decrypt((string)report["ProductInfo"]));
                    var file = Path.Combine(m_Folder, "report-" + DateTime.Now.Ticks + ".json");
                    File.WriteAllText(file, report.ToString());
                    Console.WriteLine("Saved " + file);
                    status = 200;
                }
                else if (path.EndsWith("/hints"))
                {
                    var request = new XmlDocument();
                    request.LoadXml(Decrypt(body));
                    var scanType = request.SelectSingleNode("/request/sc").InnerText;
                    if (scanType == "0")
                    {
                        answer = "<Root><HintsHtml>" + SecurityElement.Escape(File.ReadAllText(Path.Combine(m_Folder, "hints.html"))) + "</HintsHtml></Root>";
                        status = 200;
                    }
                    else if (scanType == "2")
                    {
                        answer = File.ReadAllText(Path.Combine(m_Folder, "toaster.xml"));
                        status = 200;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            var buffer = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(buffer, 0, buffer.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Reverses Utils.EncryptString: AES, key the SHA-256 of the key text, IV before the cipher.
        /// </summary>
        static string Decrypt(string text)
        {
            var data = Convert.FromBase64String(text);
            using (var aes = Aes.Create())
            using (var sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes("ENCRYPTION_KEY_PLACEHOLDER"));
                var iv = new byte[16];
                Array.Copy(data, iv, 16);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 16, data.Length - 16));
                }
            }
        }
    }
}
