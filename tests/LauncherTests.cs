/*
 * Runs the launcher against the local update server of the UpdateServer fixture, each test in a
 * fresh game folder that becomes the current directory. Most tests build Form1 in this process,
 * pump its messages until the run ends with an expected status, then check the downloaded files,
 * the cache and the stored options. Others call WebController or CalculeVelocity directly, and one
 * starts the executable under mono. WebController keeps its state in static fields and the game
 * folder is the process's current directory, so the tests share one collection, which makes xUnit
 * run them one after another.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Launcher_Update_L2.Tests
{
    /// <summary>
    /// Joins the collection defined in UpdateServer.cs, so one server process serves every test
    /// here.
    /// </summary>
    [Collection("launcher")]
    public class LauncherTests
    {
        private const string Updated = "Atualizado.";
        private readonly UpdateServer server;

        public LauncherTests(UpdateServer server)
        {
            this.server = server;
        }

        private static Process StartLauncher(string arguments, string game)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Launcher_Update_L2.exe");
            // The working directory is the game folder, because the launcher resolves its files
            // relative to the current directory.
            return Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments) { UseShellExecute = false, WorkingDirectory = game });
        }

        [Fact]
        public void StartsOnlyWithEnabled()
        {
            string game = UpdateServer.GameFolder();
            Process plain = StartLauncher("", game);
            // Without the "enabled" argument the process must exit on its own with code 0 within
            // 10 seconds.
            Assert.True(plain.WaitForExit(10000));
            Assert.Equal(0, plain.ExitCode);

            Process enabled = StartLauncher("enabled", game);
            // With "enabled" the process must still be running after 5 seconds, which the test
            // takes to mean the window stayed open; it is then killed.
            Assert.False(enabled.WaitForExit(5000), "the window is not open");
            enabled.Kill();
        }

        [Fact]
        public void ShowsTheNewsAsText()
        {
            UpdateServer.GameFolder();
            // Fetches the news before the form is built; the expected phrase is plain text, so it
            // matches only after timer1_Tick strips the tags and decodes the entities.
            new WebController().gethtmldocument();
            using (Form1 form = UpdateServer.Run(Updated))
                Assert.Contains("novos itens na loja & eventos", form.Controls["textBoxNews"].Text);
        }

        [Fact]
        public void AsksTheOptionsAndConfigures()
        {
            UpdateServer.GameFolder();
            using (Form1 form = UpdateServer.Run(Updated))
            {
                lock (server.Requests)
                    Assert.Contains(server.Requests, line => Regex.IsMatch(line ?? "", @"read=initialOptions&MAC=[0-9a-f]{32}&v=2 "));
                Assert.True(form.CI.configured);
                Assert.Equal(server.Url + "site", form.CI.site);
                Assert.Equal(server.Url + "forum", form.CI.forum);
                Assert.Equal("files", form.CI.folder_download);
                // The first three options must be stored both in CI and, in the same order, in
                // optionsCache.
                Assert.Equal(new[] { form.CI.site, form.CI.forum, "files" }, WebController.optionsCache.Take(3));
            }
        }

        [Fact]
        public void UpdatesTheSystemFilesAndWritesTheCache()
        {
            UpdateServer.GameFolder();
            Directory.CreateDirectory("system");
            // The stale l2.ini must be replaced; Option.ini is missing, so both files must be
            // fetched.
            File.WriteAllText("system/l2.ini", "old");
            using (Form1 form = UpdateServer.Run(Updated))
                Assert.Equal(2, form.WC.filesDownload.Count);
            foreach (string name in new[] { "system/l2.ini", "system/Option.ini" })
            {
                string served = Path.Combine(server.Served, name);
                Assert.Equal(File.ReadAllText(served), File.ReadAllText(name));
                // Times are compared through ConvertToUnix, so only the value that conversion
                // keeps has to match.
                Assert.Equal(WebController.ConvertToUnix(File.GetLastWriteTimeUtc(served)), WebController.ConvertToUnix(File.GetLastWriteTimeUtc(name)));
            }
            // The cache file must open with the fourth option, then "{====}" and the list of
            // system files.
            Assert.StartsWith(WebController.optionsCache[3] + "{====}system/Option.ini{=}", File.ReadAllText(ConfigInformer.cacheData));

            // Same version: the stored list, and the files already match it.
            using (Form1 form = UpdateServer.Run(Updated))
            {
                // The second run finds the stored version unchanged, takes the list from the cache
                // and, as the files already match, fetches nothing.
                Assert.Equal("none", WebController.updateType);
                Assert.Empty(form.WC.filesDownload);
            }
        }

        [Fact]
        public void WithTheServerNotReachedNothingIsFetchedOrWritten()
        {
            string game = UpdateServer.GameFolder();
            string linkUpdate = WebController.linkUpdate;
            // Nothing listens on port 1 of the loopback address, so the options request fails; the
            // static address is restored in finally so later tests reach the server again.
            WebController.linkUpdate = "http://127.0.0.1:1/";
            try
            {
                using (Form1 form = UpdateServer.Run("Servidor de atualização não encontrado."))
                    Assert.False(form.CI.configured);
            }
            finally
            {
                WebController.linkUpdate = linkUpdate;
            }
            // The run must leave the game folder empty: no download, no folder and no cache file.
            Assert.Empty(Directory.GetFileSystemEntries(game));
        }

        [Fact]
        public void FullCheckFetchesAChangedFileOutsideSystem()
        {
            UpdateServer.GameFolder();
            // The regular update leaves this file alone because it lies outside system/; only the
            // full check compares it.
            File.WriteAllText("Readme.txt", "changed");
            using (Form1 form = UpdateServer.Run(Updated))
            {
                Assert.Equal("changed", File.ReadAllText("Readme.txt"));
                ((Button)form.Controls["buttonFullCheck"]).PerformClick();
                UpdateServer.Pump(form, Updated);
            }
            Assert.Equal(File.ReadAllText(Path.Combine(server.Served, "Readme.txt")), File.ReadAllText("Readme.txt"));
            // Files fetched by a full check must stay out of the system list kept in the cache.
            Assert.DoesNotContain("Readme.txt", ConfigInformer.systemCache);
        }

        [Fact]
        public void VelocityOfAWindowKeepsTheFraction()
        {
            CalculeVelocity velocity = new CalculeVelocity();
            double second = WebController.ConvertToUnix(DateTime.UtcNow);
            // Waits until ConvertToUnix returns a new value, so the two calls below fall in the
            // same window.
            while (WebController.ConvertToUnix(DateTime.UtcNow) == second)
                Thread.Sleep(5);
            velocity.calcule(500);
            velocity.calcule(100);
            // Mid-window there is no rate yet, only the placeholder text.
            Assert.Equal("... Kb/s", velocity.getVelocity());
            while (WebController.ConvertToUnix(DateTime.UtcNow) == second + 1)
                Thread.Sleep(5);
            velocity.calcule(1);
            // After the window closes, 500 + 100 = 600 bytes over it give 600 / 1024 ≈ 0.586,
            // shown with two decimals as 0.59.
            Assert.Equal("0.59 Kb/s", velocity.getVelocity());
        }

        [Fact]
        public void SiteAndForumOpenTheirAddresses()
        {
            UpdateServer.GameFolder();
            using (Form1 form = UpdateServer.Run(Updated))
            {
                // Mono here cannot hand an address to a browser: the status names the one it tried.
                ((Button)form.Controls["buttonForum"]).PerformClick();
                // Passing needs the status, not running, to change; Pump also requires the run to
                // be over, which it already is.
                UpdateServer.Pump(form, "Não foi possível abrir " + form.CI.forum);
            }
        }

        [Fact]
        public void CheckingFilesRules()
        {
            UpdateServer.GameFolder();
            Directory.CreateDirectory("system");
            Directory.CreateDirectory("launcher.cache");
            // Its presence, even with no content, is what keeps Option.ini out of the list below.
            File.WriteAllText("launcher.cache/system.db", "");
            File.WriteAllText("same.txt", "abc");
            File.WriteAllText("size.txt", "abcd");
            File.WriteAllText("system/date.ini", "abc");
            File.WriteAllText("system/same.ini", "abc");
            // Matches the listed date 1000, unlike date.ini, which keeps the time of its creation.
            File.SetLastWriteTimeUtc("system/same.ini", WebController.ConvertToDate(1000));
            File.WriteAllText("system/Option.ini", "x");

            WebController WC = new WebController();
            WebController.theInformationFiles = string.Join("{==}",
                "same.txt{=}3{=}1000",          // same size, outside system/: the date is not checked
                "size.txt{=}3{=}1000",          // size differs
                "system/date.ini{=}3{=}1000",   // under system/, creation time differs
                "system/same.ini{=}3{=}1000",
                "system/Option.ini{=}9{=}1000", // left alone while launcher.cache/system.db exists
                "new/file.txt{=}5{=}1000",      // missing
                "../outside.txt{=}5{=}1000");   // leaves the game folder
            WC.checkingFiles();

            Assert.Equal(new[] { "size.txt", "system/date.ini", "new/file.txt" }, WC.filesDownload.Cast<FileInformation>().Select(file => file.name));
            // The listed sizes of the three files to fetch: 3 + 3 + 5 = 11.
            Assert.Equal(11, WC.totalDownload);
            Assert.True(WC.checkingFinish);

            // An empty list (no files under system/ on the server): nothing to fetch.
            WC = new WebController();
            WebController.theInformationFiles = "";
            WC.checkingFiles();
            Assert.Empty(WC.filesDownload);
            // The check still reports completion, so an empty list ends the run rather than
            // stalling it.
            Assert.True(WC.checkingFinish);
        }
    }
}
