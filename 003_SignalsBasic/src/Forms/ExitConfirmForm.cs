using System;
using System.Drawing;
using System.Windows.Forms;

namespace Signals_Basic.Forms
{
    /// <summary>
    /// Dialog asking the user to confirm quitting.
    /// </summary>
    public partial class ExitConfirmForm : Form
    {
        /// <summary>
        /// Until a button is clicked this holds Cancel, the enum's default value.
        /// </summary>
        private ExitConfirmResult result;

        /// <summary>
        /// Result of the dialog form: whether the user's final response is to cancel, quit or quit and save.
        /// </summary>
        public ExitConfirmResult Result
        {
            get { return this.result; }
            set { this.result = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExitConfirmForm"/> form.
        /// </summary>
        /// <param name="showCannotSaveWarning">if set to <c>true</c>, show warning about unsaved progress.</param>
        /// <param name="showSaveAndQuitButton">if set to <c>true</c>, show "Save and Quit" button.</param>
        /// <param name="enableSaveAndQuitButton">if set to <c>true</c>, enable "Save and Quit" button; otherwise disable.</param>
        public ExitConfirmForm(bool showCannotSaveWarning, bool showSaveAndQuitButton, bool enableSaveAndQuitButton)
        {
            InitializeComponent();

            // The three flags are independent. A hidden save button stays hidden whatever its
            // Enabled value.
            this.cannotSaveLabel.Visible = showCannotSaveWarning;
            this.quitWithSaveButton.Visible = showSaveAndQuitButton;
            this.quitWithSaveButton.Enabled = enableSaveAndQuitButton;
        }

        /// <summary>
        /// Handles the Click event of the "cancelButton" control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Escape triggers this button as the form's CancelButton, so it also yields Cancel.
            this.Result = ExitConfirmResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Handles the Click event of the "quitWithSaveButton" control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void quitWithSaveButton_Click(object sender, EventArgs e)
        {
            this.Result = ExitConfirmResult.SaveAndQuit;
            this.Close();
        }

        /// <summary>
        /// Handles the Click event of the "quitButton" control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void quitButton_Click(object sender, EventArgs e)
        {
            // Enter triggers this button as the form's AcceptButton. Callers must read Result,
            // because Close() on a modal dialog without a DialogResult makes ShowDialog return
            // Cancel for every button.
            this.Result = ExitConfirmResult.Quit;
            this.Close();
        }

        private void ExitConfirmForm_Paint(object sender, PaintEventArgs e)
        {
            Rectangle rect = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
            Brush gradientBrush = new System.Drawing.Drawing2D.LinearGradientBrush(rect,
                Color.FromArgb(242, 242, 242),
                Color.FromArgb(210, 210, 210),
                System.Drawing.Drawing2D.LinearGradientMode.Vertical);
            e.Graphics.FillRectangle(gradientBrush, rect);
        }


        /// <summary>
        /// Result of ExitConfirmForm.
        /// </summary>
        public enum ExitConfirmResult
        {
            /// <summary>
            /// Cancel must stay first so the default value means "do not quit".
            /// </summary>
            Cancel,
            Quit,
            SaveAndQuit
        }
    }

}
