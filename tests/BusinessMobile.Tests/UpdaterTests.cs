/*
 * Tests the update client against a small HTTP server on loopback that serves a temporary folder
 * holding one cab and a Mobile.txt manifest. Serve, NewUpdate and Running build this setup, and
 * the server records each requested file name, so a test can tell whether the cab was fetched. The
 * tests cover downloading a newer version with its MD5 check, refusing a download with an
 * exception naming MD5, skipping an equal version, and making sure the install command line built
 * by Update parses back the same way in the cab installer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using LorleTec.Nano.Updates;
using Xunit;

namespace BusinessMobile.Tests
{
    public class UpdaterTests
    {
        // a static file server over a folder on a free loopback port; requested names go to "requests"
        static string Serve(string dir, List<string> requests)
        {
            // Binding to port 0 lets the system choose a free port, which is read back and
            // released before HttpListener takes it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            HttpListener http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext c = http.GetContext();
                    // Path.GetFileName drops the directory part of the URL, so any path prefix,
                    // such as "/sqlce35/", is served from the same flat folder.
                    string file = Path.Combine(dir, Path.GetFileName(c.Request.Url.LocalPath));
                    // The lock is needed because the test thread reads this list while the server
                    // thread adds to it.
                    lock (requests) requests.Add(Path.GetFileName(file));
                    if (File.Exists(file))
                    {
                        byte[] b = File.ReadAllBytes(file);
                        c.Response.ContentLength64 = b.Length;
                        c.Response.OutputStream.Write(b, 0, b.Length);
                    }
                    else
                        c.Response.StatusCode = 404;
                    c.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return "http://127.0.0.1:" + port + "/sqlce35/";
        }

        // a server folder holding one cab and Mobile.txt with the given version and MD5 (null: the cab's own)
        static Update NewUpdate(Version version, string md5, List<string> requests, out string cab)
        {
            string dir = Path.Combine(Path.GetTempPath(), "bm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            cab = "upd" + Guid.NewGuid().ToString("N") + ".cab";
            File.WriteAllText(Path.Combine(dir, cab), "contenuto del cab");
            // Without a given MD5, the cab's own hash is written as lowercase hex with the dashes
            // removed.
            md5 = md5 ?? BitConverter.ToString(MD5.Create().ComputeHash(File.ReadAllBytes(Path.Combine(dir, cab)))).Replace("-", "").ToLower();
            // Manifest layout: the version on the first line, then the hash, two spaces and the
            // cab name.
            File.WriteAllText(Path.Combine(dir, "Mobile.txt"), version + "\n" + md5 + "  " + cab + "\n");
            return new Update(Serve(dir, requests), "Mobile", null);
        }

        static Version Running(int revisionStep)
        {
            Version v = typeof(BriraRa.Shared).Assembly.GetName().Version;
            // Shifts only the revision of the running assembly's version: +1 makes a newer remote
            // version and 0 an equal one.
            return new Version(v.Major, v.Minor, v.Build, v.Revision + revisionStep);
        }

        [Fact]
        public void NewerVersionIsDownloadedAndPassesItsMD5()
        {
            List<string> requests = new List<string>();
            string cab;
            Update update = NewUpdate(Running(1), null, requests, out cab);
            Assert.Equal(Running(1), update.GetRemoteVersion());
            string[] files;
            Assert.True(update.DownloadUpdate(out files));
            // The cab lands in the temp folder under the name the manifest gives.
            Assert.Equal(Path.Combine(Path.GetTempPath(), cab), files.Single());
            Assert.Equal("contenuto del cab", File.ReadAllText(files[0]));
            File.Delete(files[0]);
        }

        [Fact]
        public void WrongMD5IsRefused()
        {
            string cab;
            // A fixed hash replaces the computed one; the test expects an exception whose message
            // names MD5.
            Update update = NewUpdate(Running(1), "00000000000000000000000000000000", new List<string>(), out cab);
            string[] files;
            Exception ex = Assert.ThrowsAny<Exception>(() => update.DownloadUpdate(out files));
            Assert.Contains("MD5", ex.Message);
        }

        [Fact]
        public void EqualVersionDownloadsNothing()
        {
            List<string> requests = new List<string>();
            string cab;
            Update update = NewUpdate(Running(0), null, requests, out cab);
            string[] files;
            Assert.False(update.DownloadUpdate(out files));
            Assert.Empty(files);
            // Only the manifest is requested, which shows the cab was never fetched.
            Assert.Equal(new[] { "Mobile.txt" }, requests);
        }

        [Fact]
        public void InstallCommandLineIsTheOneCabInstAccepts()
        {
            string line = Update.CabInstArguments(new[] { "/tmp/a.cab", "/tmp/b.cab" }, "/app/BusMobile.exe", "-nosplash -codaz 1");
            // The line is split as a shell would: quoted tokens or runs of non-space characters,
            // with the quotes stripped. So "-nosplash -codaz 1" must come back as one argument.
            string[] args = Regex.Matches(line, "\"[^\"]*\"|\\S+").Cast<Match>().Select(m => m.Value.Trim('"')).ToArray();

            // CabInst's private parser and fields are reached by reflection, so the check runs the
            // installer's own parsing of the line.
            Type type = Assembly.Load("CabInst").GetType("Cabby.Program", true);
            object p = Activator.CreateInstance(type, true);
            Assert.True((bool)type.GetMethod("ParseCmdLine", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(p, new object[] { args }));
            Func<string, object> field = name => type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(p);
            Assert.Equal(new[] { "/tmp/a.cab", "/tmp/b.cab" }, (string[])field("cabFiles"));
            Assert.Equal("/app/BusMobile.exe", field("callbackexe"));
            Assert.Equal("-nosplash -codaz 1", field("callbackargs"));
        }
    }
}
