using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Common.Helpers;
using SimpleSignals.Simulation;

namespace Signals_Basic.Forms
{
    /// <summary>
    /// Form for loading a scenario.
    /// </summary>
    public partial class LoadScenario : Form
    {
        /// <summary>
        /// Filled once by EnumerateScenarios before the list box is bound; it is not refreshed
        /// while the dialog is open.
        /// </summary>
        private readonly List<Scenario> availableScenarios; //a list containing all scenarios comming from the Exers folder
        private readonly Scenario[] arrayOfScenarios;
        private Scenario scenario;
        private LocalizationAgent loc;
        /// <summary>
        /// When false, scenarios that name a custom timetable can be viewed but not started.
        /// </summary>
        private bool validKey;
        private Form parentForm;

        /// <summary>
		/// The scenario that has been selected for loading.
		/// </summary>
        public Scenario Scenario
        {
            get { return this.scenario; }
            internal set { this.scenario = value; }
        }

        /// <summary>
        /// Localization agent used to look up the translated texts.
        /// </summary>
        public LocalizationAgent Loc
        {
            get { return this.loc; }
            set { this.loc = value; }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="LoadScenario"/> form.
        /// </summary>
        public LoadScenario(string scenarioPath, LocalizationAgent Loc, bool validKey, Form parent)
        {
            this.InitializeComponent();
            this.parentForm = parent;
            this.Loc = Loc;
            this.validKey = validKey;

            this.availableScenarios = new List<Scenario>(); //a list containing all scenarios coming from the Exers folder

            // A rooted path is used as given, and a relative one is taken from the executable's
            // folder, not the working directory. For example, "Exers" becomes "<exe
            // folder>\Exers".
            string exersPath;
            if (Path.IsPathRooted(scenarioPath))
            {
                exersPath = scenarioPath;
            }
            else
            {
                exersPath = Path.GetDirectoryName(Application.ExecutablePath) + @"\" + scenarioPath;
            }

            // This must run before binding, because the array handed to the list box is a snapshot
            // of availableScenarios taken next.
            this.EnumerateScenarios(exersPath);

            //fill the form's listbox
            this.arrayOfScenarios = this.availableScenarios.ToArray();
            this.scenarioBox.DataSource = this.arrayOfScenarios;
            // Each entry is shown by its Description property; the bound items are the Scenario
            // objects themselves.
            this.scenarioBox.DisplayMember = "Description";

            //select 1st entry & enable startup button if a scenario was found
            if (this.scenarioBox.Items.Count > 0)
            {
                this.scenarioBox.SelectionMode = SelectionMode.One;
                this.scenarioBox.SelectedIndex = 0;
            }
            else
            {
                // With nothing found, selection is turned off and the buttons are disabled,
                // because the selection handler expects a Scenario to be selected.
                this.scenarioBox.SelectionMode = SelectionMode.None;
                this.startButton.Enabled = false;
                this.additionalResourcesButton.Enabled = false;
                this.purposeText.Text = "--";
                this.startTimeText.Text = "--";
                Label noScenariosMessage = new Label();
                noScenariosMessage.AutoSize = true;
                noScenariosMessage.Text = "No Scenarios Found!";
                noScenariosMessage.Parent = this.scenarioBox;
                // Centres the message over the empty list box. For example, a box 200 wide and a
                // label 120 wide give Left = 40.
                noScenariosMessage.Left = (this.scenarioBox.Width - noScenariosMessage.Width) / 2;
                noScenariosMessage.Top = (this.scenarioBox.Height - noScenariosMessage.Height) / 2;
            }
        }


        /// <summary>
        /// Enumerates all available scenarios nameded "scenario.xml" in the direct subfolders of the specified absolute path.
        /// </summary>
        /// <param name="absolutePath">The absolute path (a.k.a. the root path) under which to scearch for scenario files.</param>
        private void EnumerateScenarios(string absolutePath)
        {
            // A missing folder leaves the list empty and raises no exception.
            if (Directory.Exists(absolutePath))
            {
                // look for .xml files (scenario.xml)

                string[] exerDirs = Directory.GetDirectories(absolutePath);
                string scenarioPath;
                Scenario s;
                foreach (string exerDirPath in exerDirs)
                {
                    // Only direct subfolders are searched, and a subfolder is skipped unless it
                    // holds a file named scenario.xml.
                    scenarioPath = exerDirPath + @"\scenario" + @".xml";
                    if (File.Exists(scenarioPath))
                    {
                        s = new Scenario(scenarioPath, Signals_Basic.Properties.Settings.Default.Language);
                        // The scenario's folder is kept so its extra material can be found
                        // relative to it.
                        s.ContentsPath = exerDirPath;
                        availableScenarios.Add(s);
                    }
                }
            }

        }


        #region Event Handlers and Button Clicked Events

        /// <summary>
        /// Handles the SelectedIndexChanged event of the scenarioBox control.
        /// </summary>
        private void scenarioBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This is the value the caller reads after OK, so it always follows the current
            // selection.
            this.Scenario = this.scenarioBox.SelectedItem as Scenario;
            this.purposeText.Text = this.Scenario.ShortText;
            this.startTimeText.Text = DateHelper.Format(this.Scenario.StartDateTime);
            this.instructionsBox.Text = this.Scenario.MainText;

            // A scenario with a custom timetable needs a valid key. Without one, the warning panel
            // is shown and Start stays disabled.
            if (!String.IsNullOrEmpty(this.Scenario.CustomTimeTable) && !this.validKey)
            {
                this.cannotLoadPanel.Visible = true;
                this.startButton.Enabled = false;
            }
            else
            {
                this.cannotLoadPanel.Visible = false;
                this.startButton.Enabled = true;
            }

            // The extra-material button is enabled only when the file exists under the scenario's
            // own folder.
            if (File.Exists(scenario.ContentsPath + @"\" + scenario.Path))
            {
                this.additionalResourcesButton.Enabled = true;
            }
            else
            {
                this.additionalResourcesButton.Enabled = false;
            }
        }

        /// <summary>
        /// Handles the Click event of the additionalResourcesButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void additionalResourcesButton_Click(object sender, EventArgs e)
        {
            Dictionary<string, string> optionsDictionary = new Dictionary<string, string>();
            optionsDictionary.Add("BROWSER", CustomSystemMetrics.GetDefaultBrowser());
            // The dictionary supplies the BROWSER value for text 5000, and the result is wrapped
            // at 60 characters.
            DialogResult dr = MessageBox.Show(StringHelper.Wrap(this.Loc.Get(5000, optionsDictionary), 60), @"", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            if (dr == DialogResult.OK)
            {
                Process htmlProcess = new Process();
                htmlProcess.StartInfo.FileName = scenario.ContentsPath + @"\" + scenario.Path;
                // Shell execution opens the file with the program registered for its type instead
                // of running it directly.
                htmlProcess.StartInfo.UseShellExecute = true;
                try
                {
                    htmlProcess.Start();
                }
                catch (Exception ex)
                {
                    // A launch failure is reported with the exception's message, and the dialog
                    // stays open.
                    MessageBox.Show(this.Loc.Get(5001, "Error - scenario cannot be displayed.") + Environment.NewLine + Environment.NewLine + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the cancelButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void button1_Click(object sender, EventArgs e)
        {
            // Clearing Scenario lets callers treat null as "nothing chosen".
            this.Scenario = null;
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Handles the Click event of the startButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void button2_Click(object sender, EventArgs e)
        {
            // Scenario keeps the last selection, which is what the caller loads.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Handles the Paint event of the LoadScenario control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.PaintEventArgs"/> instance containing the event data.</param>
        private void LoadScenario_Paint(object sender, PaintEventArgs e)
        {
            Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);
            Brush gradientBrush = new System.Drawing.Drawing2D.LinearGradientBrush(rect,
                Color.FromArgb(242, 242, 242),
                Color.FromArgb(210, 210, 210),
                System.Drawing.Drawing2D.LinearGradientMode.Vertical);
            e.Graphics.FillRectangle(gradientBrush, rect);
        }

        /// <summary>
        /// Handles the Paint event of the cannotLoadPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.PaintEventArgs"/> instance containing the event data.</param>
        private void panel1_Paint(object sender, PaintEventArgs e)
        {
            Rectangle rect = new Rectangle(0, 0, this.cannotLoadPanel.Width - 1, this.cannotLoadPanel.Height - 1);
            Brush gradientBrush = new System.Drawing.Drawing2D.LinearGradientBrush(rect,
                Color.FromArgb(247, 247, 247),
                Color.FromArgb(232, 232, 232),
                System.Drawing.Drawing2D.LinearGradientMode.Vertical);
            e.Graphics.FillRectangle(gradientBrush, rect);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, new Rectangle(Point.Empty, new Size(this.cannotLoadPanel.Width - 1, this.cannotLoadPanel.Height - 1)));
        }

        private void LoadScenario_Activated(object sender, EventArgs e)
        {
            // This runs on every activation, so parent must not be null.
            this.parentForm.BringToFront();
        }

		#endregion


	}

}
