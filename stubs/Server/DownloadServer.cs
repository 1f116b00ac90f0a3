// Stand-in for the AlnoVio download server, which this machine cannot reach. It serves on
// 127.0.0.1 the setup.txt that Installer asks for (the launcher's file name, its SHA-256 worked
// out from the file, the GB that the game needs) and the launcher file itself.
// Started as mono AlnoVioServer.exe [port] [gb], it serves the AlnoVioLauncher.exe beside it.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace RalveVel.Stubs
{
    public sealed class DownloadServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _launcher, _setup;

        /// <summary>
        /// Serves launcher at http://127.0.0.1:port/. The SHA-256 is the one the file has now, so a
        /// file changed afterwards fails the installer's check.
        /// </summary>
        public DownloadServer(int port, string launcher, double gb)
        {
            _launcher = launcher;
            string sha;
            using (var hash = SHA256.Create())
                sha = BitConverter.ToString(hash.ComputeHash(File.ReadAllBytes(launcher))).Replace("-", "");
            _setup = Path.GetFileName(launcher) + "\n" + sha + "\n" + gb.ToString(CultureInfo.InvariantCulture) + "\n";
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext c;
                try { c = _listener.GetContext(); }
                catch (Exception) { return; }   // the listener was closed
                string path = c.Request.Url.AbsolutePath;
                byte[] body = path == "/setup.txt" ? Encoding.UTF8.GetBytes(_setup)
                    : path == "/" + Path.GetFileName(_launcher) ? File.ReadAllBytes(_launcher) : null;
                if (body == null)
                    c.Response.StatusCode = 404;
                else
                {
                    c.Response.ContentLength64 = body.Length;
                    c.Response.OutputStream.Write(body, 0, body.Length);
                }
                c.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8086;
            double gb = args.Length > 1 ? double.Parse(args[1], CultureInfo.InvariantCulture) : 1;
            string launcher = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AlnoVioLauncher.exe");
            using (new DownloadServer(port, launcher, gb))
            {
                Console.WriteLine("Serving " + launcher + " on http://127.0.0.1:" + port + "/");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
