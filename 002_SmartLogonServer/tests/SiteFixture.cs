/*
 * Gives the tests one running copy of the site. The constructor makes a fresh run folder and
 * database path, picks free ports, runs start.sh, and then polls login.aspx until it answers OK.
 * Dispose runs the same script with stop. The helpers build HTTP clients that keep their own
 * cookies and do not follow redirects, and they send forms or JSON queries synchronously by
 * blocking on .Result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace SmartLogonServer.Tests
{
    /// <summary>
    /// Starts the site with the README's start.sh on free ports, with a database of its own, and stops it at the end.
    /// </summary>
    public class SiteFixture : IDisposable
    {
        public readonly string Url;
        readonly string run;
        /// <summary>
        /// BaseDirectory is the build output folder, for example
        /// tests/bin/Debug/&lt;framework&gt;/. Going four levels up reaches the folder that holds
        /// tests, which is where start.sh is looked for.
        /// </summary>
        readonly string server = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));

        public SiteFixture()
        {
            // A new GUID per fixture gives each run its own folder, so the database and log of one
            // run never mix with another's.
            run = Path.Combine(Path.GetTempPath(), "smartlogon-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(run);
            // This is set on the test process itself. The script started below inherits it,
            // because a ProcessStartInfo begins with a copy of this process's environment.
            Environment.SetEnvironmentVariable("SMARTLOGON_DB", Path.Combine(run, "test.db"));
            int port = FreePort();
            Url = "http://127.0.0.1:" + port + "/";
            Start("", port);
            // 120 tries with 500 ms pauses wait about a minute. A refused connection comes out of
            // .Result as an AggregateException and is swallowed, and a non-OK status simply tries
            // again.
            for (int i = 0; i < 120; i++)
            {
                try
                {
                    using (HttpClient c = new HttpClient())
                    {
                        if (c.GetAsync(Url + "login.aspx").Result.StatusCode == HttpStatusCode.OK) { return; }
                    }
                }
                catch (AggregateException) { }
                Thread.Sleep(500);
            }
            // The fastcgi.log from the run folder is put into the message so the cause of a failed
            // start is visible.
            throw new Exception("the site did not start: " + File.ReadAllText(Path.Combine(run, "fastcgi.log")));
        }

        void Start(string arg, int port)
        {
            // WaitForExit only waits for the script to end; whether the site is ready is judged by
            // the polling loop in the constructor.
            ProcessStartInfo psi = new ProcessStartInfo("bash", Path.Combine(server, "start.sh") + " " + arg) { UseShellExecute = false };
            psi.EnvironmentVariables["PORT"] = port.ToString();
            // Every call, including the stop call, gets a second free port of its own.
            psi.EnvironmentVariables["FCGI_PORT"] = FreePort().ToString();
            // Start and stop are given the same run folder.
            psi.EnvironmentVariables["RUN_DIR"] = run;
            Process.Start(psi).WaitForExit();
        }

        static int FreePort()
        {
            // Port 0 lets the OS choose an unused port. The listener is stopped right away, so the
            // port is only known to be free at that moment.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public HttpClient Client()
        {
            // Each client has its own cookie container, so a login stays with that client only.
            // With redirects off, the login's redirect comes back as is and its Location can be
            // read.
            return new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = new Uri(Url) };
        }

        /// <summary>
        /// A client logged in through login.aspx; the answer's redirect target goes to Location.
        /// </summary>
        public HttpClient Login(string user, string pwd, out string location)
        {
            HttpClient c = Client();
            HttpResponseMessage r = c.PostAsync("login.aspx", Form("user", user, "pwd", pwd)).Result;
            // This is null when the answer carries no Location header.
            location = r.Headers.Location == null ? null : r.Headers.Location.ToString();
            return c;
        }

        public HttpClient Admin()
        {
            string location;
            // The redirect target is not used here.
            return Login("admin", "admin", out location);
        }

        public static FormUrlEncodedContent Form(params string[] pairs)
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            // Arguments alternate between names and values: Form("user","a","pwd","b") gives
            // user=a&pwd=b. An odd count throws IndexOutOfRangeException at the last name.
            for (int i = 0; i < pairs.Length; i += 2)
            {
                list.Add(new KeyValuePair<string, string>(pairs[i], pairs[i + 1]));
            }
            return new FormUrlEncodedContent(list);
        }

        /// <summary>
        /// GET as the pages' list script sends it: the JSON object, then "&amp;_=".
        /// </summary>
        public static string Get(HttpClient c, string path, string json = "{}")
        {
            // For example, the default "{}" is sent as ?%7B%7D&_=1. GetStringAsync throws on a
            // non-success status.
            return c.GetStringAsync(path + "?" + Uri.EscapeDataString(json) + "&_=1").Result;
        }

        public static string Post(HttpClient c, string path, params string[] pairs)
        {
            // The body is returned whatever the status code.
            return c.PostAsync(path, Form(pairs)).Result.Content.ReadAsStringAsync().Result;
        }

        public void Dispose()
        {
            // The stop call gets PORT 0 but the same RUN_DIR as the start.
            Start("stop", 0);
        }
    }

    /// <summary>
    /// Every class marked [Collection("site")] shares one SiteFixture, made before its first test
    /// and disposed after its last. xUnit does not run the tests of one collection in parallel.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }
}
