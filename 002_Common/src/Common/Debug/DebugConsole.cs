/*
 * Shows timestamped simulation messages in a read-only, scrolling text box that fills the form.
 * Write filters each message by severity against the Verbose flag and appends it from any thread.
 * Toggle shows or hides the window, and Cleanup closes and disposes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Common.Debug
{
	/// <summary>
	/// Window listing the simulation's debug messages; Verbose and Debug lines show only while Verbose is set.
	/// </summary>
	public class DebugConsole : Form
	{
		private TextBox text;
		private bool verbose;

		public DebugConsole()
		{
			this.Text = "Debug Console";
			this.Size = new Size(600, 300);
			this.text = new TextBox();
			this.text.Multiline = true;
			this.text.ReadOnly = true;
			this.text.ScrollBars = ScrollBars.Vertical;
			this.text.Dock = DockStyle.Fill;
			this.Controls.Add(this.text);
		}

		public bool Verbose
		{
			get { return verbose; }
			set { verbose = value; }
		}

		public void Write(string message)
		{
			Write(message, Severity.Unknown);
		}

		public void Write(string message, Severity severity)
		{
			// Messages whose severity sorts below Information are dropped unless Verbose is set,
			// while Unknown is never dropped.
			if (severity < Severity.Information && severity != Severity.Unknown && !verbose)
				return;
			string line = DateTime.Now.ToString("HH:mm:ss") + " [" + severity + "] " + message + Environment.NewLine;
			// From another thread the append is queued onto the UI thread, and before the handle
			// exists it is appended directly.
			if (this.IsHandleCreated && this.InvokeRequired)
				this.BeginInvoke(new MethodInvoker(delegate { this.text.AppendText(line); }));
			else
				this.text.AppendText(line);
		}

		public void Toggle()
		{
			this.Visible = !this.Visible;
		}

		/// <summary>
		/// Closes the window for good.
		/// </summary>
		public void Cleanup()
		{
			this.Close();
			this.Dispose();
		}
	}
}
