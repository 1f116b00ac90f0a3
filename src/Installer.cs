using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using Microsoft.Win32;

namespace RalveVel
{
    /// <summary>
    /// Downloads the AlnoVio launcher, checks it, installs it and starts it; removes it all again
    /// for /uninstall.
    /// </summary>
    internal static class Installer
    {
        /// <summary>An error whose message is already a text from Texts; SetupForm shows it as it is.</summary>
        public sealed class SetupError : Exception
        {
            public SetupError(string message) : base(message) { }
        }

        public static readonly string GameDir =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AlnoVio");

        private const string UninstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\AlnoVio";

        /// <summary>
        /// The download server, read at each install. The ALNOVIO_SERVER environment variable
        /// points it elsewhere, such as at the stand-in in stubs/.
        /// </summary>
        private static Uri Server()
        {
            return new Uri(Environment.GetEnvironmentVariable("ALNOVIO_SERVER") ?? "https://alnovio.example/");
        }

        /// <summary>
        /// Runs the steps in the order of their status texts. Progress is 0-1000, or -1 while the
        /// size is not known; the token cancels with OperationCanceledException.
        /// </summary>
        public static void Install(Action<string> status, Action<int> progress, CancellationToken ct)
        {
            status(Texts.T("connect"));
            Uri server = Server();
            // setup.txt holds three lines: the launcher's file name, its SHA-256 in hex and the GB
            // that the game needs.
            string[] setup;
            try
            {
                using (var web = new WebClient())
                    setup = web.DownloadString(new Uri(server, "setup.txt"))
                        .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
            catch (WebException)
            {
                throw new SetupError(Texts.T("e.net"));
            }
            ct.ThrowIfCancellationRequested();

            double gb = double.Parse(setup[2], CultureInfo.InvariantCulture);
            var drive = new DriveInfo(Path.GetPathRoot(GameDir));
            if (drive.AvailableFreeSpace < gb * (1L << 30))
                throw new SetupError(Texts.F("e.disk", drive.Name, gb));

            Directory.CreateDirectory(GameDir);
            string launcher = Path.Combine(GameDir, setup[0]);
            Download(new Uri(server, setup[0]), launcher, status, progress, ct);

            status(Texts.T("verify"));
            string sha;
            using (var hash = SHA256.Create())
            using (Stream file = File.OpenRead(launcher))
                sha = BitConverter.ToString(hash.ComputeHash(file)).Replace("-", "");
            if (!string.Equals(sha, setup[1], StringComparison.OrdinalIgnoreCase))
            {
                File.Delete(launcher);
                throw new SetupError(Texts.T("e.bad"));
            }

            status(Texts.T("finish"));
            foreach (string link in Shortcuts())
                File.WriteAllText(link, "[InternetShortcut]\r\nURL=" + new Uri(launcher).AbsoluteUri + "\r\n");
            // The uninstall entry runs a copy of this program, since the setup file itself may be
            // gone by then.
            string self = typeof(Installer).Assembly.Location;
            string copy = Path.Combine(GameDir, Path.GetFileName(self));
            File.Copy(self, copy, true);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(UninstallKey))
            {
                key.SetValue("DisplayName", "AlnoVio");
                key.SetValue("UninstallString", "\"" + copy + "\" /uninstall");
            }

            status(Texts.T("start"));
            Process.Start(new ProcessStartInfo(launcher) { WorkingDirectory = GameDir });
        }

        private static void Download(Uri from, string to, Action<string> status, Action<int> progress,
            CancellationToken ct)
        {
            WebRequest request = WebRequest.Create(from);
            try
            {
                // Aborting the request frees a read that waits on the network when Cancel is clicked.
                using (ct.Register(request.Abort))
                using (WebResponse response = request.GetResponse())
                using (Stream source = response.GetResponseStream())
                using (Stream target = File.Create(to))
                {
                    long size = response.ContentLength, done = 0;
                    var buffer = new byte[81920];
                    int read;
                    while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        ct.ThrowIfCancellationRequested();
                        target.Write(buffer, 0, read);
                        done += read;
                        // How far it is: a percentage, or the megabytes so far when the server
                        // sends no size.
                        status(Texts.F("download", size > 0
                            ? done * 100 / size + "%"
                            : (done / 1048576.0).ToString("0.0") + " MB"));
                        progress(size > 0 ? (int)(done * 1000 / size) : -1);
                    }
                }
            }
            catch (Exception e) when (e is WebException || e is IOException)
            {
                ct.ThrowIfCancellationRequested();
                throw new SetupError(Texts.T("e.net"));
            }
        }

        /// <summary>
        /// The shortcut files on the desktop and in the Start menu's programs folder; a folder
        /// that is not there, such as the programs folder that Mono leaves empty, is passed over.
        /// </summary>
        private static IEnumerable<string> Shortcuts()
        {
            foreach (var folder in new[] { Environment.SpecialFolder.DesktopDirectory, Environment.SpecialFolder.Programs })
            {
                string dir = Environment.GetFolderPath(folder);
                if (Directory.Exists(dir)) yield return Path.Combine(dir, "AlnoVio.url");
            }
        }

        /// <summary>
        /// The processes whose program file lies inside GameDir, this one left out, since the
        /// uninstall entry runs the copy in GameDir.
        /// </summary>
        public static List<Process> RunningFromGame()
        {
            var found = new List<Process>();
            int self = Process.GetCurrentProcess().Id;
            foreach (Process p in Process.GetProcesses())
            {
                try
                {
                    if (p.Id != self && Inside(p.MainModule.FileName)) found.Add(p);
                }
                catch (Exception) { }   // a process whose path cannot be read is passed over
            }
            return found;
        }

        /// <summary>
        /// Ends the game's processes, then removes the shortcuts, the uninstall entry and GameDir.
        /// </summary>
        public static void Uninstall()
        {
            foreach (Process p in RunningFromGame())
            {
                try { p.Kill(); p.WaitForExit(5000); }
                catch (InvalidOperationException) { }   // it ended by itself meanwhile
            }
            foreach (string link in Shortcuts())
                File.Delete(link);
            Registry.CurrentUser.DeleteSubKeyTree(UninstallKey, false);
            // Windows keeps the file of a running program, such as the copy in GameDir that the
            // uninstall entry runs; it can still be moved, so it goes to the temp folder.
            string self = typeof(Installer).Assembly.Location;
            if (Inside(self)) File.Move(self, Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".exe"));
            if (Directory.Exists(GameDir)) Directory.Delete(GameDir, true);
        }

        private static bool Inside(string path)
        {
            return path.StartsWith(GameDir + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }
    }
}
