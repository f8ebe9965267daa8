/*
 * Builds a fixed-size dialog of five stacked buttons, one for each StartDialogResult choice. Each
 * button's click stores its choice in result and closes the form, and the caller reads Result once
 * ShowDialog returns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Signals_Basic
{
    /// <summary>
    /// The start screen: the player chooses what to do; Main reads the choice from Result after ShowDialog.
    /// </summary>
    public class Start : Form
    {
        public enum StartDialogResult
        {
            Exit,
            New,
            LoadExisting,
            StartScenario,
            EditSettings
        }

        private readonly Main parent;
        private StartDialogResult result = StartDialogResult.Exit;

        /// <summary>
        /// The choice made; closing the window any other way counts as Exit.
        /// </summary>
        public StartDialogResult Result
        {
            get { return result; }
        }

        public Start(Main parent)
        {
            this.parent = parent;
            Text = parent.Text;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            // The height of 250 fits the five buttons: 5 × (34 + 3 + 6) = 215, plus 15 + 15
            // padding, is 245.
            ClientSize = new Size(260, 250);

            // A TopDown flow stacks the buttons in the order they are added. The width of 260
            // minus 20 + 20 padding leaves 220 for the 215-wide buttons.
            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.FlowDirection = FlowDirection.TopDown;
            panel.Dock = DockStyle.Fill;
            panel.Padding = new Padding(20, 15, 20, 15);
            panel.Controls.Add(AddButton("New simulation", StartDialogResult.New));
            panel.Controls.Add(AddButton("Load simulation", StartDialogResult.LoadExisting));
            panel.Controls.Add(AddButton("Start scenario", StartDialogResult.StartScenario));
            panel.Controls.Add(AddButton("Settings", StartDialogResult.EditSettings));
            Button exit = AddButton("Exit", StartDialogResult.Exit);
            panel.Controls.Add(exit);
            Controls.Add(panel);
            // Escape presses the Exit button, which stores Exit and closes like the other choices.
            CancelButton = exit;
        }

        /// <summary>
        /// Returns the button without placing it; the caller adds it to the panel and keeps the
        /// Exit one for CancelButton.
        /// </summary>
        private Button AddButton(string text, StartDialogResult choice)
        {
            Button button = new Button();
            button.Text = text;
            button.Size = new Size(215, 34);
            button.Margin = new Padding(0, 3, 0, 6);
            // Each delegate captures its own choice, so every button stores its own value; Close
            // then ends ShowDialog.
            button.Click += delegate
            {
                result = choice;
                Close();
            };
            return button;
        }
    }
}
