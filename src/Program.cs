/*
 * Runs a single-instance setup program. A named mutex makes a second launch exit at once. An
 * /uninstall or -uninstall argument confirms with the user and calls Installer.Uninstall;
 * otherwise a small window starts the install as soon as it is shown. The window runs
 * Installer.Install on a worker thread with SetStatus and SetProgress callbacks, which post
 * updates back to the UI thread, plus a cancellation token. Success closes the window after 1.5
 * seconds, cancellation closes it at once, and any other error shows a red message with a Retry
 * button that reruns the same flow.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RalveVel
{
    internal static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            bool first;
            // first is true only for the process that created the mutex; the using holds it until
            // the message loop ends, so a later launch gets false and returns.
            using (new Mutex(true, "RalveVel_SingleInstance_v1", out first))
            {
                if (!first) return;   // already running
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // An uninstall switch anywhere in args wins, and any other arguments are ignored.
                foreach (string a in args)
                {
                    if (string.Equals(a, "/uninstall", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(a, "-uninstall", StringComparison.OrdinalIgnoreCase))
                    {
                        RunUninstall();
                        return;
                    }
                }
                Application.Run(new SetupForm());
            }
        }

        private static void RunUninstall()
        {
            string cap = Texts.T("u.title");
            if (MessageBox.Show(Texts.T("u.ask"), cap,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2) != DialogResult.Yes) return;

            // If RunningFromGame returns any entries, a second warning must also be confirmed;
            // answering No stops before anything is removed.
            if (Installer.RunningFromGame().Count > 0 &&
                MessageBox.Show(Texts.T("u.running"), cap,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                return;

            Installer.Uninstall();
            MessageBox.Show(Texts.T("u.done"), cap, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Builds an icon of the requested square size from the embedded resource; the constructor
        /// uses 32 for the title bar and 64 for the logo.
        /// </summary>
        public static Icon AppIcon(int size)
        {
            using (Stream s = typeof(Program).Assembly.GetManifestResourceStream("RalveVel.MainIcon64.ico"))
                return new Icon(s, size, size);
        }
    }

    /// <summary>Small dark window with the AlnoVio logo and a progress bar.</summary>
    internal sealed class SetupForm : Form
    {
        private static readonly Color Back = Color.FromArgb(18, 20, 26);
        private static readonly Color Gold = Color.FromArgb(214, 168, 76);
        private static readonly Color TextC = Color.FromArgb(225, 225, 230);
        private static readonly Color Dim = Color.FromArgb(130, 134, 145);
        private static readonly Color Track = Color.FromArgb(40, 43, 52);

        private readonly Label _status, _where;
        private readonly Button _retry, _cancel;
        private readonly Panel _bar;
        private CancellationTokenSource _cts;
        private bool _working;
        private int _progress = -1;   // 0-1000, -1 = without size

        public SetupForm()
        {
            Text = Texts.T("title");
            Icon = Program.AppIcon(32);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = true;
            StartPosition = FormStartPosition.CenterScreen;
            AutoScaleMode = AutoScaleMode.Dpi;   // sizes in 96 DPI units; Windows scales them up itself
            AutoScaleDimensions = new SizeF(96, 96);
            BackColor = Back;
            ForeColor = TextC;
            Font = new Font("Segoe UI", 9.5f);
            ClientSize = new Size(500, 210);

            var pic = new PictureBox
            {
                Image = Program.AppIcon(64).ToBitmap(),
                SizeMode = PictureBoxSizeMode.Zoom,
                Bounds = new Rectangle(24, 24, 64, 64)
            };
            var brand = new Label
            {
                Text = "AlnoVio",
                ForeColor = Gold,
                Font = new Font("Segoe UI", 20, FontStyle.Bold),
                AutoSize = true,
                Location = new Point(104, 24)
            };
            var url = new Label
            {
                Text = "alnovio.example",
                ForeColor = Dim,
                AutoSize = true,
                Location = new Point(108, 66)
            };

            // Status, bar and location label stack vertically at x 24 and share a width of 452,
            // leaving a 24 px margin on both sides of the 500 px client area.
            _status = new Label { Text = "", ForeColor = TextC, AutoEllipsis = true, Bounds = new Rectangle(24, 104, 452, 22) };
            _bar = new Panel { Bounds = new Rectangle(24, 130, 452, 10) };
            _bar.Paint += PaintBar;
            _where = new Label
            {
                Text = Texts.F("where", Installer.GameDir),
                ForeColor = Dim,
                Font = new Font("Segoe UI", 8.25f),
                AutoEllipsis = true,
                Bounds = new Rectangle(24, 146, 452, 18)
            };

            _retry = MakeButton(Texts.T("b.retry"), true);
            _retry.Visible = false;
            _retry.Click += (s, e) => Start();
            _cancel = MakeButton(Texts.T("b.cancel"), false);
            // While an install runs, Cancel only signals the token and Start's catch closes the
            // form; after success or an error it closes directly.
            _cancel.Click += (s, e) => { if (_working && _cts != null) _cts.Cancel(); else Close(); };

            Controls.AddRange(new Control[] { pic, brand, url, _status, _bar, _where, _retry, _cancel });
            LayoutButtons();

            // Starting on Shown guarantees the window handle exists, so the first posts through Ui
            // are not dropped.
            Shown += (s, e) => Start();
        }


        private Button MakeButton(string text, bool primary)
        {
            return new Button
            {
                Text = text,
                FlatStyle = FlatStyle.Flat,
                BackColor = primary ? Gold : Track,
                ForeColor = primary ? Color.Black : TextC,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Padding = new Padding(14, 3, 14, 3),
                MinimumSize = new Size(96, 30),
                Cursor = Cursors.Hand,
                FlatAppearance = { BorderSize = 0 }
            };
        }

        private void LayoutButtons()
        {
            // Both buttons sit 24 px from the bottom-right corner, with Retry 10 px left of
            // Cancel; because the buttons auto-size, this must rerun whenever their text or
            // visibility changes.
            int right = ClientSize.Width - 24, y = ClientSize.Height - 24 - _cancel.Height;
            _cancel.Location = new Point(right - _cancel.Width, y);
            _retry.Location = new Point(_cancel.Left - 10 - _retry.Width, y);
        }

        private void PaintBar(object sender, PaintEventArgs e)
        {
            var g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            var r = _bar.ClientRectangle;
            using (var track = new SolidBrush(Track))
                g.FillRectangle(track, r);
            // The fill width is scaled by thousandths, e.g. 452 px at 250 fills 452*250/1000 = 113
            // px; 0 or -1 draws only the track.
            if (_progress > 0)
                using (var fill = new SolidBrush(Gold))
                    g.FillRectangle(fill, new Rectangle(0, 0, r.Width * _progress / 1000, r.Height));
        }

        private void Ui(Action a)
        {
            // Worker-thread updates are posted asynchronously and silently dropped if the form is
            // disposed, has no handle yet, or loses it during the call.
            try { if (!IsDisposed && IsHandleCreated) BeginInvoke(a); } catch (InvalidOperationException) { }
        }

        private void SetStatus(string s) { Ui(() => _status.Text = s); }
        private void SetProgress(int p) { Ui(() => { _progress = p; _bar.Invalidate(); }); }

        private async void Start()
        {
            // Guards against a second install starting while one is still running.
            if (_working) return;
            _working = true;
            // Undoes the error layout from a previous failed attempt before retrying.
            _retry.Visible = false;
            _cancel.Text = Texts.T("b.cancel");
            _status.ForeColor = TextC;
            _status.AutoEllipsis = true;
            _status.Height = 22;
            _bar.Visible = true;
            _where.Top = 146;
            LayoutButtons();
            _cts = new CancellationTokenSource();
            var ct = _cts.Token;

            try
            {
                // Install runs off the UI thread; its status and progress callbacks reach the
                // controls only through Ui.
                await Task.Run(() => Installer.Install(SetStatus, SetProgress, ct));
                // Cleared before the pause so that closing during the 1.5 s delay does not cancel
                // a finished install.
                _working = false;
                await Task.Delay(1500);
                Close();
            }
            catch (OperationCanceledException)
            {
                _working = false;
                Close();
            }
            catch (Exception ex)
            {
                _working = false;
                _status.ForeColor = Color.FromArgb(240, 110, 100);
                // SetupError messages are shown as they are; any other exception is wrapped in the
                // "e.other" template.
                _status.Text = ex is Installer.SetupError ? ex.Message : Texts.F("e.other", ex.Message);
                _progress = -1;
                _bar.Invalidate();
                _retry.Visible = true;
                _cancel.Text = Texts.T("b.close");
                LayoutButtons();
                _status.AutoEllipsis = false;
                // With ellipsis off and height 40, the message can wrap onto a second line; the
                // bar is hidden and the location label moves to 4 px below the message.
                _status.Height = 40;
                _bar.Visible = false;
                _where.Top = _status.Bottom + 4;
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closing mid-install only signals cancellation and does not wait for the worker
            // thread to stop.
            if (_working && _cts != null) _cts.Cancel();
            base.OnFormClosing(e);
        }
    }
}
