/*
 * Crash-report dialog: the constructor puts caller-supplied texts on the controls and captures the
 * exception and UTC time. Send posts the exception fields as a form to a reporting endpoint, reads
 * a short reply and sets the static success flag if it starts with "OK", then shows the outcome
 * and closes. "What does this report contain?" opens a Contents dialog with a readable form of the
 * same fields.
 */
namespace ErrorReporter {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Web;
    using System.Windows.Forms;
    
    
    public class Reporter : Form {
        
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        private Button sendButton;

        private Button cancelButton;
        
        private TextBox userEmail;

        private Label titlelabel;
        private Label emailLabel;
        private LinkLabel viewContents;
        private Label additionalLabel;

        /// <summary>
        /// The first click in the email box clears it; later clicks keep what the user typed.
        /// </summary>
        private bool userEmailOnce = true;
        private string table;
        private Exception exception;
        private DateTime dateTime;

        /// <summary>
        /// Shared by every instance: each constructor resets it to false and only an "OK" reply
        /// sets it true, so callers can read it after the dialog closes.
        /// </summary>
        public static bool success;

        protected override void Dispose(bool disposing) {
            if (disposing && this.components != null) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// The placeholder texts set here are all replaced by the constructor; with ControlBox off,
        /// only the two buttons close the form.
        /// </summary>
        private void InitializeComponent() {
            var resources = new ComponentResourceManager(typeof(Reporter));
            this.sendButton = new Button();
            this.cancelButton = new Button();
            this.userEmail = new TextBox();
            this.titlelabel = new Label();
            this.emailLabel = new Label();
            this.viewContents = new LinkLabel();
            this.additionalLabel = new Label();
            this.SuspendLayout();
            // 
            // sendButton
            // 
            this.sendButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.sendButton.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.sendButton.Location = new Point(432, 296);
            this.sendButton.Name = "sendButton";
            this.sendButton.Size = new Size(119, 32);
            this.sendButton.TabIndex = 1;
            this.sendButton.Text = "Send";
            this.sendButton.UseVisualStyleBackColor = true;
            this.sendButton.Click += new EventHandler(this.button1_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.cancelButton.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.cancelButton.Location = new Point(272, 296);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(144, 32);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Don\'t Send";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // userEmail
            // 
            this.userEmail.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.userEmail.ForeColor = SystemColors.WindowText;
            this.userEmail.Location = new Point(16, 240);
            this.userEmail.Name = "userEmail";
            this.userEmail.Size = new Size(248, 22);
            this.userEmail.TabIndex = 3;
            this.userEmail.MouseClick += new MouseEventHandler(this.userEmail_MouseClick);
            // 
            // titlelabel
            // 
            this.titlelabel.AutoSize = true;
            this.titlelabel.Font = new Font("Segoe UI", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.titlelabel.Location = new Point(16, 40);
            this.titlelabel.Name = "titlelabel";
            this.titlelabel.Size = new Size(318, 21);
            this.titlelabel.TabIndex = 6;
            this.titlelabel.Text = "{ProgName} has experienced a problem.";
            // 
            // emailLabel
            // 
            this.emailLabel.AutoSize = true;
            this.emailLabel.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.emailLabel.Location = new Point(16, 220);
            this.emailLabel.Margin = new Padding(0);
            this.emailLabel.Name = "emailLabel";
            this.emailLabel.Size = new Size(99, 17);
            this.emailLabel.TabIndex = 7;
            this.emailLabel.Text = "Email (optional)";
            // 
            // viewContents
            // 
            this.viewContents.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.viewContents.AutoSize = true;
            this.viewContents.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.viewContents.LinkColor = SystemColors.MenuHighlight;
            this.viewContents.Location = new Point(16, 303);
            this.viewContents.Name = "viewContents";
            this.viewContents.Size = new Size(188, 17);
            this.viewContents.TabIndex = 8;
            this.viewContents.TabStop = true;
            this.viewContents.Text = "What does this report contain?";
            this.viewContents.LinkClicked += new LinkLabelLinkClickedEventHandler(this.viewContents_LinkClicked);
            // 
            // additionalLabel
            // 
            this.additionalLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.additionalLabel.FlatStyle = FlatStyle.Flat;
            this.additionalLabel.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.additionalLabel.Location = new Point(16, 104);
            this.additionalLabel.Name = "additionalLabel";
            this.additionalLabel.Size = new Size(536, 93);
            this.additionalLabel.TabIndex = 9;
            this.additionalLabel.Text = resources.GetString("additionalLabel.Text");
            // 
            // Reporter
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.ClientSize = new Size(564, 335);
            this.ControlBox = false;
            this.Controls.Add(this.additionalLabel);
            this.Controls.Add(this.viewContents);
            this.Controls.Add(this.emailLabel);
            this.Controls.Add(this.titlelabel);
            this.Controls.Add(this.userEmail);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.sendButton);
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(477, 32);
            this.Name = "Reporter";
            this.ShowIcon = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Text = " ";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public Reporter(string mainMessage, string additionalMessage, string whatDoesReportContain, string send, string dontSend, string email, string contents, string ok, string table, Exception ex) {
            // Must run first, since it creates the controls whose texts are assigned below.
            this.InitializeComponent();
            this.exception = ex;
            // Captured once so the sent report and the viewed contents carry the same time.
            this.dateTime = DateTime.UtcNow;

            this.table = table;

            this.titlelabel.Text = mainMessage;
            this.additionalLabel.Text = additionalMessage;
            this.viewContents.Text = whatDoesReportContain;
            this.emailLabel.Text = email;
            this.sendButton.Text = send;
            this.cancelButton.Text = dontSend;

            this.contentsOk = ok;
            this.contentsTitle = contents;

            success = false;
        }

        private void userEmail_MouseClick(object sender, MouseEventArgs e) {
            if (this.userEmailOnce) {
                this.userEmail.Text = "";
                this.userEmailOnce = false;
            }
        }
        
        /// <summary>
        /// Only WebException is caught; any other exception from SubmitError leaves before the
        /// message box and Close.
        /// </summary>
        private void button1_Click(object sender, EventArgs e) {
            try {
                SubmitError(this.table, this.userEmail.Text, this.exception, this.dateTime);
            }
            catch (WebException) {
                success = false;
            }
            if (success) {
                MessageBox.Show("We have received the error report - thank you for your assistance.", "Error Report Sent", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else {
                MessageBox.Show("There was an error while sending the error report.", "Unable to Send Error Report", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            this.Close();
        }

        private static void SubmitError(string table, string email, Exception exception, DateTime dateTime) {
            string crashTime = dateTime.ToString("yy-MM-dd HH:mm:ss");

            // The stack trace is URL-encoded so its newlines and symbols survive inside the form
            // body.
            string stackTrace = HttpUtility.UrlEncode(exception.StackTrace);

            byte[] postBytes = Encoding.UTF8.GetBytes("table=" + table + "&email=" + email + "&targetSite=" + exception.TargetSite + "&source=" + exception.Source + "&message=" + exception.Message + "&stackTrace=" + stackTrace + "&crashTime=" + crashTime);

            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create("http://www.caltetra.com/reporting/commit.php");
            webRequest.Method = "POST";
            webRequest.ContentType = "application/x-www-form-urlencoded";
            // The declared length must equal the bytes written below.
            webRequest.ContentLength = postBytes.Length;
            Stream reqStream = webRequest.GetRequestStream();
            reqStream.Write(postBytes, 0, postBytes.Length);
            reqStream.Close();

            HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse();
            string result = "";
            Stream respStream = response.GetResponseStream();

			// Reads byte by byte until end of stream or 32 bytes; only the first two bytes matter
			// for the "OK" test.
			byte[] buf = new byte[32];
            int been = -1, len = 0;
			do {
				been = respStream.ReadByte();
                buf[len] = (byte)been;
				len++;
			} while (been != -1 && len < buf.Length);

            // len-1 drops the last slot, which holds the end-of-stream marker when the reply is
            // shorter; an empty reply gives len 1 and an empty string.
            result = Encoding.UTF8.GetString(buf, 0, len-1);
			// Any other reply leaves success as it was, false since construction.
			if (result.StartsWith("OK")) {
                success = true;
			}
        }

        private void viewContents_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            var contents = new Contents(finalMessage, contentsTitle, contentsOk);
            contents.ShowDialog();
        }

        /// <summary>
        /// Uses local date and time formatting of the UTC capture, unlike the fixed format sent.
        /// </summary>
        private string finalMessage {
            get {
                var sb = new StringBuilder();
                sb.AppendLine(this.dateTime.ToShortDateString() + " " + this.dateTime.ToLongTimeString());
                sb.AppendLine("---------------------");
                sb.AppendLine("Target Site:");
                sb.AppendLine(this.exception.TargetSite.Name);
                sb.AppendLine("Source:");
                sb.AppendLine(this.exception.Source);
                sb.AppendLine("Message:");
                sb.AppendLine(this.exception.Message);
                sb.AppendLine("Stack Trace:");
                sb.AppendLine(this.exception.StackTrace);
                sb.AppendLine("---------------------");
                return sb.ToString();
            }
        }

        /// <summary>
        /// Button and title texts for the Contents dialog, set by the constructor.
        /// </summary>
        private string contentsOk;
        private string contentsTitle;

        /// <summary>
        /// Closes without sending, so success stays false.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e) {
            this.Close();
        }

    }
}
