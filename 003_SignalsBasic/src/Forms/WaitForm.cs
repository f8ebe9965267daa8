using System;
using System.Drawing;
using System.Windows.Forms;

namespace Signals_Basic.Forms
{
    /// <summary>
    /// Shown while a simulation loads (loading true) or closes, with the loading progress.
    /// </summary>
    public class WaitForm : Form
    {
        private readonly ProgressBar progress;

        public WaitForm(Main parent, bool loading)
        {
            Text = parent.Text;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 80);

            Label label = new Label();
            label.Text = loading ? "Loading the simulation, please wait..." : "Closing the simulation, please wait...";
            label.SetBounds(12, 12, 296, 20);
            Controls.Add(label);

            progress = new ProgressBar();
            progress.SetBounds(12, 40, 296, 20);
            progress.Minimum = 0;
            progress.Maximum = 100;
            progress.Visible = loading;
            Controls.Add(progress);
        }

        /// <summary>
        /// Paints at once: the loading that follows Show keeps the message loop busy.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Shows how far loading is, in percent (0 to 100).
        /// </summary>
        public void SetPosition(double value)
        {
            progress.Value = (int)Math.Max(0, Math.Min(100, Math.Round(value)));
            Update();
        }
    }
}
