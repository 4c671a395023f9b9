/*
 * Starts the service host through the repository's start script with PORT 18080 and FCGI_PORT
 * 19000, then polls it until it answers. Every test class in the "service" collection shares that
 * one host, and Dispose stops it at the end. Get and Post send requests to the asmx address in
 * Base and parse each reply as a JSON object. Login and Station build the two kinds of token that
 * the tests send.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shared.Library;
using Xunit;

namespace UltimateService.Tests
{
    /// <summary>Starts the host as ./start does, on its own ports, and stops it when the tests end.</summary>
    public class ServiceFixture : IDisposable
    {
        public const string Base = "http://127.0.0.1:18080/UltimateService.asmx/";
        private readonly Process mHost;

        public ServiceFixture()
        {
            // Walks up from the test binaries' directory until it finds one that holds a file
            // named start; at the filesystem root GetDirectoryName returns null and Path.Combine
            // then throws.
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "start"))) root = Path.GetDirectoryName(root);
            var info = new ProcessStartInfo("bash", "start --no-build") { WorkingDirectory = root, UseShellExecute = false };
            // Sets the ports for the started process, so the host listens on 18080, the port in
            // Base.
            info.EnvironmentVariables["PORT"] = "18080";
            info.EnvironmentVariables["FCGI_PORT"] = "19000";
            mHost = Process.Start(info);
            // Polls once a second: a WebException is swallowed while i is below 120, and from i =
            // 120 the filter fails, so the exception escapes and the fixture fails; other
            // exceptions, such as a reply that is not JSON, escape at once.
            for (int i = 0; ; i++)
            {
                try { Get("sales?qr=1"); return; }
                catch (WebException) when (i < 120) { Thread.Sleep(1000); }
            }
        }

        public void Dispose()
        {
            // Sends SIGTERM to the bash process through the kill command, then waits up to 30
            // seconds for it to exit.
            Process.Start("kill", "-TERM " + mHost.Id).WaitForExit();
            mHost.WaitForExit(30000);
        }

        /// <summary>
        /// Callers must URL-encode values themselves, since the path and query are appended to Base
        /// as given.
        /// </summary>
        public static JObject Get(string pathAndQuery)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
                return JObject.Parse(client.DownloadString(Base + pathAndQuery));
        }

        /// <summary>A JSON POST, as the script methods take it.</summary>
        public static JObject Post(string method, object body)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-8";
                return JObject.Parse(client.UploadString(Base + method, JsonConvert.SerializeObject(body)));
            }
        }

        public static string Login(string name = "tablet01", string password = "tab1234")
        {
            // The name and password go into the query unescaped, and the token is read from
            // retData.Token.
            return (string)Get("Login?token=&Name=" + name + "&Password=" + password)["retData"]["Token"];
        }

        /// <summary>A station token: "user,password,siteID" encrypted with the key that the service decrypts with.</summary>
        public static string Station(string user = "tablet01", string password = "tab1234", string siteID = "S01")
        {
            return Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", user + "," + password + "," + siteID);
        }
    }

    /// <summary>
    /// xUnit creates one ServiceFixture for all classes marked [Collection("service")] and runs
    /// those classes one after another.
    /// </summary>
    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture> { }
}
