/*
 * Sets up the shared environment for the launcher tests. It copies the sample files into a served
 * folder, starts the Python update server on a free loopback port, records each line the server
 * writes to its error output, and sets the environment variables that point the launcher at it.
 * Static helpers give each test a fresh game folder and drive a Form1 by pumping its messages
 * until the run ends with the status expected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Launcher_Update_L2.Tests
{
    /// <summary>
    /// Marks the "launcher" collection; xUnit builds one UpdateServer for all its tests and
    /// disposes it after the last one.
    /// </summary>
    [CollectionDefinition("launcher")]
    public class LauncherCollection : ICollectionFixture<UpdateServer>
    {
    }

    /// <summary>
    /// The update server's stand-in (stubs/update_server.py) on 127.0.0.1, serving a copy of
    /// stubs/files; the two address settings point the launcher at it.
    /// </summary>
    public class UpdateServer : IDisposable
    {
        /// <summary>
        /// A field initializer, so it runs before the constructor body and also makes this folder
        /// the current directory.
        /// </summary>
        public readonly string Served = GameFolder();
        public readonly string Url;
        /// <summary>
        /// The server's error output lines, which the tests search for the requests it received;
        /// guarded by locking the list itself.
        /// </summary>
        public readonly List<string> Requests = new List<string>();
        private readonly Process server;

        public UpdateServer()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs from the test binaries' folder until it finds the one that holds "stubs".
            while (!Directory.Exists(Path.Combine(root, "stubs")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            string samples = Path.Combine(root, "stubs", "files");
            foreach (string file in Directory.GetFiles(samples, "*", SearchOption.AllDirectories))
            {
                // Keeps each file's path relative to stubs/files, so the served tree matches the
                // sample tree.
                string copy = Served + file.Substring(samples.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }

            // Port 0 makes the system pick a free port; the listener is stopped at once so the
            // Python server can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port + "/";

            server = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(root, "stubs", "update_server.py") + "\" " + port + " \"" + Served + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            server.ErrorDataReceived += (sender, e) => { lock (Requests) Requests.Add(e.Data); };
            server.BeginErrorReadLine();
            // Blocks until the server prints its first line, so no launcher request is sent before
            // it listens.
            server.StandardOutput.ReadLine(); // it listens
            Environment.SetEnvironmentVariable("LAUNCHER_UPDATE_URL", Url);
            Environment.SetEnvironmentVariable("LAUNCHER_NEWS_URL", Url + "news");
        }

        public void Dispose()
        {
            // Ends the server process when the collection is done; served and game folders stay on
            // disk.
            server.Kill();
        }

        /// <summary>
        /// A new empty folder, made the current directory: the game folder.
        /// </summary>
        public static string GameFolder()
        {
            // A GUID in "N" format gives each test a fresh, collision-free folder name.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.CurrentDirectory = folder;
            return folder;
        }

        /// <summary>
        /// Opens the launcher window and lets it run until its run ends with the status given.
        /// </summary>
        public static Form1 Run(string status)
        {
            Form1 form = new Form1();
            form.Show();
            Pump(form, status);
            return form;
        }

        public static void Pump(Form1 form, string status)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while ((form.running || form.Controls["labelStatus"].Text != status) && watch.Elapsed.TotalSeconds < 20)
            {
                // timer1 is a Windows Forms timer, so its ticks and the WebClient events run only
                // while messages are pumped here.
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // After 20 seconds the loop gives up, and this assertion reports the last status shown
            // instead of the expected one.
            Assert.Equal(status, form.Controls["labelStatus"].Text);
        }
    }
}
