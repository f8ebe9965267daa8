/*
 * Builds a dialog showing an error report read-only, unwrapped and scrollable, with a caller-given
 * title and button label; the button closes it with OK.
 */
namespace ErrorReporter {
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Shows the text of an error report, read-only, with one button that closes it.
    /// </summary>
    public class Contents : Form {

        public Contents(string message, string title, string ok) {
            var okButton = new Button { Text = ok, DialogResult = DialogResult.OK, Dock = DockStyle.Bottom, Height = 30 };
            var text = new TextBox { Text = message, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill };
            this.Text = title;
            this.ClientSize = new Size(480, 320);
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowIcon = false;
            // The filling text box is added before the bottom-docked button: WinForms docks
            // later-added controls first, so the button keeps its strip.
            this.Controls.Add(text);
            this.Controls.Add(okButton);
            this.AcceptButton = okButton;
        }
    }
}
