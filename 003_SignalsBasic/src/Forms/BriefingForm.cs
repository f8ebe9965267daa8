/*
 * Builds a fixed briefing dialog of four labels and a read-only notes box; the caller fills each
 * part through its own Set method.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Signals_Basic.Forms
{
    /// <summary>
    /// The briefing shown before a simulation starts: the date, sun times, visibility and the notes for the shift.
    /// </summary>
    public class BriefingForm : Form
    {
        private readonly Label dateLabel = new Label();
        private readonly Label specialDateLabel = new Label();
        private readonly Label sunLabel = new Label();
        private readonly Label visibilityLabel = new Label();
        private readonly TextBox notes = new TextBox();
        /// <summary>
        /// Kept apart because one label shows both times; each setter rebuilds that label, so a
        /// time not yet set shows as empty.
        /// </summary>
        private string sunRise = "";
        private string sunSet = "";

        public BriefingForm(Main parent)
        {
            Text = "Briefing";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 380);

            dateLabel.SetBounds(12, 12, 396, 20);
            // Bold copy of the form's font for the date line.
            dateLabel.Font = new Font(Font, FontStyle.Bold);
            specialDateLabel.SetBounds(12, 34, 396, 20);
            sunLabel.SetBounds(12, 56, 396, 20);
            visibilityLabel.SetBounds(12, 78, 396, 20);
            notes.SetBounds(12, 104, 396, 226);
            notes.Multiline = true;
            notes.ReadOnly = true;
            notes.ScrollBars = ScrollBars.Vertical;

            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(333, 342, 75, 26);
            AcceptButton = ok;
            // Enter and Escape both close the dialog with OK.
            CancelButton = ok;

            Controls.AddRange(new Control[] { dateLabel, specialDateLabel, sunLabel, visibilityLabel, notes, ok });
        }

        public void SetText(string text)
        {
            // CRLF is first folded to LF so it is not doubled: "a\r\nb\nc" becomes "a\nb\nc", then
            // every LF becomes Environment.NewLine, which the multiline box needs to break lines.
            notes.Text = text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            // Puts the caret at the start with nothing selected.
            notes.Select(0, 0);
        }

        public void SetDateTime(string text)
        {
            dateLabel.Text = text;
        }

        public void SetSpecialDate(string text)
        {
            specialDateLabel.Text = text;
        }

        public void SetSunRise(string text)
        {
            sunRise = text;
            UpdateSun();
        }

        public void SetSunSet(string text)
        {
            sunSet = text;
            UpdateSun();
        }

        public void SetVisibility(string text)
        {
            // Only the value is passed in; the form adds the label prefix.
            visibilityLabel.Text = "Visibility: " + text;
        }

        private void UpdateSun()
        {
            sunLabel.Text = "Sunrise: " + sunRise + "    Sunset: " + sunSet;
        }
    }
}
