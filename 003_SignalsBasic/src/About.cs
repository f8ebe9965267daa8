using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Signals_Basic
{
    /// <summary>
    /// Shows the program's name, version and copyright.
    /// </summary>
    public class About : Form
    {
        public About(Main parent)
        {
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            Text = "About " + info.ProductName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(340, 150);

            Label label = new Label();
            label.SetBounds(12, 12, 316, 90);
            label.Text = info.ProductName + Environment.NewLine
                + "Version " + info.ProductVersion + Environment.NewLine + Environment.NewLine
                + info.LegalCopyright;
            Controls.Add(label);

            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(253, 112, 75, 26);
            // Enter and Escape both press OK, so either key closes the dialog with
            // DialogResult.OK.
            AcceptButton = ok;
            CancelButton = ok;
            Controls.Add(ok);
        }
    }
}
