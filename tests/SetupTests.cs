/*
 * Each test starts from an empty temporary root: the constructor first calls Dispose to drop the
 * uninstall key and any folders an earlier run left, then recreates the desktop folder and copies
 * the launcher into the served folder. The static constructor sets the environment before any test
 * touches Installer, so GameDir, a static readonly field read once, lands under the root. A
 * DownloadServer over the served copy lives only for a using block, so an install outside one
 * finds nothing on the port. All tests share the port, the registry key and the folders, so
 * parallel runs are turned off for the assembly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using RalveVel.Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalveVel.Tests
{
    /// <summary>
    /// The setup, uninstall and single-instance jobs, against the download server stand-in on
    /// 127.0.0.1. Mono reads the game and desktop folders from XDG_DATA_HOME and XDG_DESKTOP_DIR,
    /// which point into a temporary folder before Installer is first used.
    /// </summary>
    public sealed class SetupTests : IDisposable
    {
        private const int Port = 8087;
        private const string UninstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\AlnoVio";
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "RalveVel.Tests");
        private static readonly string Desktop = Path.Combine(Root, "desktop");
        private readonly string _served = Path.Combine(Root, "served", "AlnoVioLauncher.exe");

        static SetupTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Desktop);
            // Installer reads this at each Install, so every install in these tests goes to the
            // server on Port.
            Environment.SetEnvironmentVariable("ALNOVIO_SERVER", "http://127.0.0.1:" + Port + "/");
        }

        public SetupTests()
        {
            // Clearing first matters because File.Copy below does not overwrite and would throw on
            // a launcher left by an aborted run.
            Dispose();
            Directory.CreateDirectory(Desktop);
            Directory.CreateDirectory(Path.GetDirectoryName(_served));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AlnoVioLauncher.exe"), _served);
        }

        public void Dispose()
        {
            // Passing false means a missing key raises no exception, so this also works on a clean
            // machine.
            Registry.CurrentUser.DeleteSubKeyTree(UninstallKey, false);
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
        }

        private DownloadServer Serve(double gb)
        {
            // The server hashes _served when it is built, so a change to that file after this call
            // makes the installer's check fail.
            return new DownloadServer(Port, _served, gb);
        }

        private static void Install()
        {
            // Empty callbacks and a token that never cancels, for tests that only check the
            // outcome or the exception.
            Installer.Install(s => { }, p => { }, CancellationToken.None);
        }

        /// <summary>Runs Program.Main on a thread of its own; false when it has not ended in time.</summary>
        private static bool RunMain(int milliseconds)
        {
            MethodInfo main = typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            // Main is non-public, hence the reflection; as a background thread, a Main that never
            // ends cannot keep the test process alive.
            var thread = new Thread(() => main.Invoke(null, new object[] { new string[0] })) { IsBackground = true };
            // Windows Forms expects a single-threaded apartment on a thread that shows forms.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return thread.Join(milliseconds);
        }

        private static bool WaitFor(string file)
        {
            // Polls at most 100 times at 100 ms, about 10 seconds, because the launcher runs as
            // its own process and may write after Install has returned.
            for (int i = 0; i < 100 && !File.Exists(file); i++) Thread.Sleep(100);
            return File.Exists(file);
        }

        [Fact]
        public void SetupInstallsStartsTheLauncherAndCloses()
        {
            using (Serve(1))
                Assert.True(RunMain(60000), "the setup window did not close by itself");

            Assert.Equal(File.ReadAllBytes(_served), File.ReadAllBytes(Path.Combine(Installer.GameDir, "AlnoVioLauncher.exe")));
            Assert.True(File.Exists(Path.Combine(Desktop, "AlnoVio.url")));
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(UninstallKey))
                Assert.Equal("\"" + Path.Combine(Installer.GameDir, "RalveVel.exe") + "\" /uninstall", key.GetValue("UninstallString"));
            Assert.True(File.Exists(Path.Combine(Installer.GameDir, "RalveVel.exe")));
            Assert.True(WaitFor(Path.Combine(Installer.GameDir, "started.txt")), "the launcher did not run");
        }

        [Fact]
        public void InstallFailsWithTheTextOfEachError()
        {
            // No server is listening yet, so the download of setup.txt fails and surfaces as the
            // e.net text.
            Assert.Equal(Texts.T("e.net"), Assert.Throws<Installer.SetupError>(() => Install()).Message);
            string launcher = Path.Combine(Installer.GameDir, "AlnoVioLauncher.exe");
            using (Serve(1))
            {
                // The hash was worked out before this append, so the check fails and Installer
                // deletes the downloaded file.
                File.AppendAllText(_served, "changed after the server worked out its SHA-256");
                Assert.Equal(Texts.T("e.bad"), Assert.Throws<Installer.SetupError>(() => Install()).Message);
                Assert.False(File.Exists(launcher));
            }
            // 1e9 GB is 1e9 times 2^30 bytes, more than any drive has free, so the disk check
            // throws before any download.
            using (Serve(1e9))
                Assert.Equal(Texts.F("e.disk", new DriveInfo(Path.GetPathRoot(Installer.GameDir)).Name, 1e9),
                    Assert.Throws<Installer.SetupError>(() => Install()).Message);
            // The token is already cancelled; Install throws right after fetching setup.txt,
            // before the launcher is downloaded.
            using (Serve(1))
                Assert.Throws<OperationCanceledException>(() => Installer.Install(s => { }, p => { }, new CancellationToken(true)));
            Assert.False(File.Exists(launcher));
        }

        [Fact]
        public void UninstallEndsTheGameAndRemovesWhatInstallMade()
        {
            using (Serve(1))
                Install();
            // The launcher stand-in runs under mono, so it is not seen; it must have written its
            // line before GameDir goes. A native program copied into GameDir stands for the game.
            Assert.True(WaitFor(Path.Combine(Installer.GameDir, "started.txt")));
            string game = Path.Combine(Installer.GameDir, "sleep");
            // A native process started from inside GameDir has a MainModule path there, which
            // RunningFromGame can see.
            File.Copy("/bin/sleep", game);
            using (Process p = Process.Start(new ProcessStartInfo(game, "60") { UseShellExecute = false }))
            {
                Assert.Contains(Installer.RunningFromGame(), r => r.Id == p.Id);
                Installer.Uninstall();
                // Uninstall kills each match and waits up to 5 seconds, so the process has ended
                // by the time it returns.
                Assert.True(p.HasExited);
            }
            Assert.False(Directory.Exists(Installer.GameDir));
            Assert.False(File.Exists(Path.Combine(Desktop, "AlnoVio.url")));
            Assert.Null(Registry.CurrentUser.OpenSubKey(UninstallKey));
        }

        [Fact]
        public void SecondCopyExitsAtOnce()
        {
            // Mono shares no named mutex between processes, so this process holds it.
            bool created;
            // The created flag is not checked; this thread holds the mutex for the whole call to
            // Main.
            using (new Mutex(true, "RalveVel_SingleInstance_v1", out created))
                Assert.True(RunMain(5000), "a second copy did not exit");
            // OpenForms is process-wide, so an empty list shows that no form stayed open after the
            // second copy ended.
            Assert.Empty(Application.OpenForms);
        }
    }
}
