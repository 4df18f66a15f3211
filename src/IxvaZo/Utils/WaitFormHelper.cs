using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Utils
{
    /// <summary>
    /// Shows a small "please wait" window with a text while the caller works on the UI thread, and
    /// closes it on Dispose. The window stays up at least the time given to ShowWaitForm so that it
    /// does not just flicker.
    /// </summary>
    public sealed class WaitFormHelper : IDisposable
    {
        private readonly IWin32Window owner;
        private readonly Point location;
        private readonly string text;
        private readonly Stopwatch shownFor = new Stopwatch();
        private Form waitForm;
        private int minimumDisplayTime;

        /// <summary>
        /// Prepares the wait window with the text; it is placed at the location, or centred on the
        /// owner (or the screen) when the location is Point.Empty.
        /// </summary>
        public WaitFormHelper(IWin32Window owner, Point location, string text)
        {
            this.owner = owner != null && owner.Handle != IntPtr.Zero ? owner : null;
            this.location = location;
            this.text = text ?? string.Empty;
        }

        /// <summary>
        /// Shows the wait window (once) and keeps it up at least the given number of milliseconds.
        /// </summary>
        public void ShowWaitForm(int minimumDisplayTimeMilliseconds)
        {
            minimumDisplayTime = Math.Max(0, minimumDisplayTimeMilliseconds);
            if (waitForm != null)
            {
                return;
            }

            var label = new Label { Text = text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Padding = new Padding(12) };
            waitForm = new Form
            {
                FormBorderStyle = FormBorderStyle.FixedToolWindow,
                ControlBox = false,
                ShowInTaskbar = false,
                Text = string.Empty,
                ClientSize = new Size(360, 80),
                TopMost = owner == null,
            };
            waitForm.Controls.Add(label);
            if (location != Point.Empty)
            {
                waitForm.StartPosition = FormStartPosition.Manual;
                waitForm.Location = location;
            }
            else
            {
                waitForm.StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            }

            if (owner != null)
            {
                waitForm.Show(owner);
            }
            else
            {
                waitForm.Show();
            }
            waitForm.Refresh();
            shownFor.Restart();
        }

        /// <summary>Closes the wait window, after the rest of its minimum display time.</summary>
        public void Dispose()
        {
            if (waitForm == null)
            {
                return;
            }
            long rest = minimumDisplayTime - shownFor.ElapsedMilliseconds;
            if (rest > 0)
            {
                Thread.Sleep((int)rest);
            }
            waitForm.Close();
            waitForm.Dispose();
            waitForm = null;
            shownFor.Reset();
        }
    }
}
