/*
 * Lets the user view and change the application's settings. A tree selects which of eleven stacked
 * panels is shown. Each panel's Init method fills its controls from Settings.Default, and each
 * control's change handler writes its value straight back. A shared loading flag, plus separate
 * bypass flags for the timetable and the date, stops handlers from writing while the Init methods
 * fill the controls. The parent Main form provides the localization agent and the key-validation
 * state, and the main button re-localizes or maximizes it. The sound panel owns a SoundManager and
 * a temporary copy of the bell resource, which is deleted when the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;

using Signals_Basic.Properties;
using System.Reflection;
using Common.Wrappers;
using Signals;
using System.IO;
using Common.Helpers;
using Common.Widgets;
using System.Globalization;

namespace Signals_Basic.Forms
{
    /// <summary>
    /// Changes go into the in-memory Settings.Default as soon as a control changes. This form calls
    /// Save only in button1_Click, after a Reset.
    /// </summary>
    public class EditSettings : Form
    {
        /// <summary>
        /// Added to simulationShowSettingsCheckBox.Top when the key is not validated and
        /// timeTableGroupBox is hidden. With the value 100, a box at Top 40 moves to 140.
        /// </summary>
        private const int TOOL_WRAP_LENGTH = 100;
        /// <summary>
        /// Null when no sound device was enumerated, and every user checks for null.
        /// soundDevices_SelectedIndexChanged disposes it and builds a new one when the user picks
        /// another device.
        /// </summary>
        SoundManager sounds;
        /// <summary>
        /// Set by InitSound to the temporary file holding the bell sound. Each SoundManager this
        /// form builds registers that file as "Sample", and EditSettings_FormClosing deletes it.
        /// </summary>
        string tempSoundPath = "";
        /// <summary>
        /// Reads through parent, so it only works after a constructor has assigned parent.
        /// </summary>
        public Common.Helpers.LocalizationAgent Loc { get { return parent.Loc; } }
        bool languageChanged;
        /// <summary>
        /// Set by ResetWorkSpace. button1_Click reads it to decide whether to maximize the parent
        /// form.
        /// </summary>
        bool MainSizePosChanged;
        /// <summary>
        /// Indexes into languageCombo: 0 is "en", 1 is "nl", 2 is "de". Both stay -1 when the
        /// stored language is none of these. initialLanguage is fixed at load and currentLanguage
        /// follows the combo, so a difference means the language changed in this session.
        /// </summary>
        int currentLanguage = -1, initialLanguage = -1;
        /// <summary>
        /// Kept in the same order as the soundDevices items. Names come from dictionary keys and so
        /// are unique, which lets lookups by name find exactly one device.
        /// </summary>
        List<EnumeratedSoundDevice> detectedDevices;
        /// <summary>
        /// While true, loading makes the expert, update, workspace and sound-device handlers skip
        /// their writes. bypassTimetableSettings does the same for UseDefaultTimeTable during
        /// InitSimulationPanel.
        /// </summary>
        bool loading = false, bypassTimetableSettings = true;
        Main parent;
        /// <summary>
        /// Maps a check box's Name to its localized tooltip text. InitExpert fills it, and
        /// checkBox_MouseEnter reads it.
        /// </summary>
        Dictionary<string, string> expertOptionInfo;
        /// <summary>
        /// Opens with the simulation panel showing. InitializeComponent must run first because
        /// InitForm and every Init method touch the controls it creates.
        /// </summary>
        public EditSettings(Main parent)
        {
            InitializeComponent();
            this.parent = parent;
            InitForm(false);
        }

        /// <summary>
        /// When WithLanguage is true, the language panel is shown first instead of the simulation
        /// panel.
        /// </summary>
        public EditSettings(Main parent, bool WithLanguage)
        {
            InitializeComponent();
            this.parent = parent;
            InitForm(WithLanguage);
        }

        /// <summary>
        /// Lays out the form, then runs each panel's Init method. The Name repair below must come
        /// first, because the lookup by "updateNode" and every comparison in
        /// settingsTree_AfterSelect match on Name.
        /// </summary>
        void InitForm(bool showLanguage)
        {
            // Mono's TreeNode deserialization drops Name; the form's resources repeat it in Tag.
            foreach (TreeNode node in settingsTree.Nodes)
            {
                // The as cast gives null when Tag is not a string, which leaves that node with no
                // Name, so no panel matches it.
                node.Name = node.Tag as string;
                foreach (TreeNode child in node.Nodes) child.Name = child.Tag as string;
            }
            Width = 800;
            Height = 440;
            StartPosition = FormStartPosition.Manual;
            // Centers the form on the screen that holds the parent. For a work area 1920 wide
            // starting at 0, Left = (1920 - 800) / 2 = 560. When the work area is narrower than
            // 800, Math.Abs turns the negative half-difference positive.
            Screen screen = Screen.FromHandle(parent.Handle);
            Left = (int)Math.Abs((screen.WorkingArea.Width - Width) / 2) + screen.WorkingArea.Left;
            Top = (int)Math.Abs((screen.WorkingArea.Height - Height) / 2) + screen.WorkingArea.Top;
            // Exactly one panel starts visible: the language panel when showLanguage is true,
            // otherwise the simulation panel. All panels share origin 0,0 inside contentPanel.
            simulationPanel.Visible = !showLanguage;
            simulationPanel.Top = 0;
            simulationPanel.Left = 0;
            delaysPanel.Visible = false;
            delaysPanel.Top = 0;
            delaysPanel.Left = 0;
            occurrencesPanel.Visible = false;
            occurrencesPanel.Top = 0;
            occurrencesPanel.Left = 0;
            languagePanel.Visible = showLanguage;
            languagePanel.Top = 0;
            languagePanel.Left = 0;
            soundPanel.Visible = false;
            soundPanel.Left = 0; soundPanel.Top = 0;
            startTimePanel.Visible = false;
            startTimePanel.Top = 0;
            startTimePanel.Left = 0;
            savingAndLoadingPanel.Visible = false;
            savingAndLoadingPanel.Top = 0;
            savingAndLoadingPanel.Left = 0;
            scenarioPanel.Visible = false;
            scenarioPanel.Top = 0;
            scenarioPanel.Left = 0;
            expertOptionsPanel.Visible = false;
            expertOptionsPanel.Top = 0;
            expertOptionsPanel.Left = 0;
            workspacePanel.Visible = false;
            workspacePanel.Top = 0;
            workspacePanel.Left = 0;
            updatePanel.Visible = false;
            updatePanel.Top = 0;
            updatePanel.Left = 0;
            // Without a validated key, the update node is removed from the tree, so the update
            // panel can never be selected.
            if (!parent.keyValidated)
            {
                TreeNode deleteNode = settingsTree.Nodes["updateNode"];
                settingsTree.Nodes.Remove(deleteNode);
            }
            // Each Init method reads Settings.Default. InitWorkspace runs after InitDate because
            // it calls UpdateTime, which needs the date controls already filled.
            InitSimulationPanel();
            InitSavingAndLoading();
            InitLanguage();
            InitIrregularities();
            InitDelays();
            InitDate();
            InitSound();
            InitScenarios();
            InitExpert();
            InitWorkspace();
            InitUpdates();
        }
        #region EXPERT
        /// <summary>
        /// Fills every expert check box and records its tooltip text under the box's Name.
        /// Dictionary.Add throws if two boxes share a Name. loading is held true throughout, so the
        /// CheckedChanged handlers skip their writes, including the enable logic in
        /// routeSetAudibleExpert_CheckedChanged.
        /// </summary>
        private void InitExpert()
        {
            loading = true;
            expertOptionInfo = new Dictionary<string, string>();
            expertInfo.Text = "";
            // Reads the same form resources the designer uses, so the text stored here is the
            // localized tooltip of each box.
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EditSettings));
            // catenary option
            catenaryExpertCheck.Checked = Settings.Default.CatenaryExpert;
            this.expertOptionInfo.Add(catenaryExpertCheck.Name, resources.GetString("catenaryExpertCheck.ToolTip"));
            // superroute option
            superRouteExpertCheck.Checked = Settings.Default.SuperRouteExpert;
            this.expertOptionInfo.Add(superRouteExpertCheck.Name, resources.GetString("superRouteExpertCheck.ToolTip"));
            // train waiting time option
            trainWaitingExpertCheck.Checked = Settings.Default.TrainWaitingExpert;
            this.expertOptionInfo.Add(trainWaitingExpertCheck.Name, resources.GetString("trainWaitingExpertCheck.ToolTip"));
            lessTimetableInfoCheck.Checked = Settings.Default.TimetableInfoExpert;
            this.expertOptionInfo.Add(lessTimetableInfoCheck.Name, resources.GetString("lessTimetableInfoCheck.ToolTip"));
            movementOrdersExpertCheck.Checked = Settings.Default.MovementOrdersExpert;
            this.expertOptionInfo.Add(movementOrdersExpertCheck.Name, resources.GetString("movementOrdersExpertCheck.ToolTip"));
            // train stopped when geting movement orders option
            trainStoppedWhileGettingOrdersCheck.Checked = Settings.Default.TrainMustBeStoppedToGetOrdersExpert;
            this.expertOptionInfo.Add(trainStoppedWhileGettingOrdersCheck.Name, resources.GetString("trainStoppedWhileGettingOrdersCheck.ToolTip"));
            doNotConfirmPrepOrderDeleteCheck.Checked = Settings.Default.DeletePrepOrdersExpert;
            this.expertOptionInfo.Add(doNotConfirmPrepOrderDeleteCheck.Name, resources.GetString("doNotConfirmPrepOrderDeleteCheck.ToolTip"));
            //coops option
            coopExpertCheck.Checked = Settings.Default.CoopExpert;
            this.expertOptionInfo.Add(coopExpertCheck.Name, resources.GetString("coopExpertCheck.ToolTip"));
            //routes to stack option
            routeToStackExpertCheck.Checked = Settings.Default.RouteToStackExpert;
            this.expertOptionInfo.Add(routeToStackExpertCheck.Name, resources.GetString("routeToStackExpertCheck.ToolTip"));
            //complete communications option
            CommunicationCompleteExpertCheck.Checked = Settings.Default.CommunicationCompleteExpert;
            this.expertOptionInfo.Add(CommunicationCompleteExpertCheck.Name, resources.GetString("CommunicationCompleteExpertCheck.ToolTip"));
            staffConfirmExpert.Checked = Settings.Default.StaffConfirmExpert;
            this.expertOptionInfo.Add(staffConfirmExpert.Name, resources.GetString("staffConfirmExpert.ToolTip"));
            stabledTrainsExpert.Checked = Settings.Default.StabledTrainsExpert;
            this.expertOptionInfo.Add(stabledTrainsExpert.Name, resources.GetString("stabledTrainsExpert.ToolTip"));
            // pre-spawning
            preSpawningExpert.Checked = Settings.Default.PreSpawningExpert;
            this.expertOptionInfo.Add(preSpawningExpert.Name, resources.GetString("preSpawningExpert.ToolTip"));
            offerMovingExpertCheck.Checked = Settings.Default.OfferMovingExpert;
            this.expertOptionInfo.Add(offerMovingExpertCheck.Name, resources.GetString("offerMovingExpertCheck.ToolTip"));
            turnaroundIgnoreExpertCheck.Checked = Settings.Default.TurnaroundIgnoreExpert;
            this.expertOptionInfo.Add(turnaroundIgnoreExpertCheck.Name, resources.GetString("turnaroundIgnoreExpertCheck.ToolTip"));
            communicationsAutoHideExpertCheck.Checked = Settings.Default.CommunicationAutoHideExpert;
            this.expertOptionInfo.Add(communicationsAutoHideExpertCheck.Name, resources.GetString("communicationsAutoHideExpertCheck.ToolTip"));
            conversationAutoHideExpertCheck.Checked = Settings.Default.ConversationAutoHideExpert;
            this.expertOptionInfo.Add(conversationAutoHideExpertCheck.Name, resources.GetString("conversationAutoHideExpertCheck.ToolTip"));
            wrongLineOfferExpertCheck.Checked = Settings.Default.WrongLineOfferExpert;
            this.expertOptionInfo.Add(wrongLineOfferExpertCheck.Name, resources.GetString("wrongLineOfferExpertCheck.ToolTip"));
            trainLocationExpertCheck.Checked = Settings.Default.TrainLocationExpert;
            this.expertOptionInfo.Add(trainLocationExpertCheck.Name, resources.GetString("trainLocationExpertCheck.ToolTip"));
            routeSetAudibleExpert.Checked = Settings.Default.RouteSetAudibleExpert;
            this.expertOptionInfo.Add(routeSetAudibleExpert.Name, resources.GetString("routeSetAudibleExpert.ToolTip"));
            routeSetAudibleSemiExpertCheck.Checked = Settings.Default.RouteSetAudibleSemiExpert;
            this.expertOptionInfo.Add(routeSetAudibleSemiExpertCheck.Name, resources.GetString("routeSetAudibleSemiExpertCheck.ToolTip"));
            neighbourNotifyDelayExpertCheck.Checked = Settings.Default.NeighbourNotifyDelayExpert;
            this.expertOptionInfo.Add(neighbourNotifyDelayExpertCheck.Name, resources.GetString("neighbourNotifyDelayExpertCheck.ToolTip"));
            // ring bell once only
            ringOnceExpertCheck.Checked = Settings.Default.RingOnceExpert;
            this.expertOptionInfo.Add(ringOnceExpertCheck.Name, resources.GetString("ringOnceExpertCheck.ToolTip"));
            // ring bell less annoying version
            altRingExpert.Checked = Settings.Default.RingNonAnnoyingExpert;
            this.expertOptionInfo.Add(altRingExpert.Name, resources.GetString("altRingExpert.ToolTip"));
            // expert stop locations
            locationStopExpertCheck.Checked = Settings.Default.LocationStopExpert;
            this.expertOptionInfo.Add(locationStopExpertCheck.Name, resources.GetString("locationStopExpertCheck.ToolTip"));
            // call on routes not auto reset
            callOnRouteNotAutoResetCheck.Checked = Settings.Default.CallOnRoutesNotAutoReset;
            this.expertOptionInfo.Add(callOnRouteNotAutoResetCheck.Name, resources.GetString("callOnRouteNotAutoResetCheck.ToolTip"));
            loading = false;
            // Clears the tooltips the designer attached. Descriptions then appear only in the
            // expertInfo label, through checkBox_MouseEnter.
            this.expertToolTip.RemoveAll();
            expertScrollPanel.BorderColor = SystemColors.ControlDark;
            expertScrollPanel.BorderWidth = 1;
        }

        /// <summary>
        /// This handler and those that follow each copy one check box into its setting. They do
        /// nothing while InitExpert is filling the boxes.
        /// </summary>
        private void catenaryExpertCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.CatenaryExpert = catenaryExpertCheck.Checked;
        }

        private void superRouteExpertCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.SuperRouteExpert = superRouteExpertCheck.Checked;
        }

        private void trainWaitingExpertCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.TrainWaitingExpert = trainWaitingExpertCheck.Checked;
        }

        private void lessTimetableInfoCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.TimetableInfoExpert = lessTimetableInfoCheck.Checked;
        }

        private void movementOrdersExpertCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.MovementOrdersExpert = movementOrdersExpertCheck.Checked;
        }

        private void trainStoppedWhileGettingOrdersCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.TrainMustBeStoppedToGetOrdersExpert = trainStoppedWhileGettingOrdersCheck.Checked;
        }

        private void doNotConfirmPrepOrderDeleteCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.DeletePrepOrdersExpert = doNotConfirmPrepOrderDeleteCheck.Checked;
        }

        private void coopExpertCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.CoopExpert = coopExpertCheck.Checked;
        }

        private void routeToStackExpertCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.RouteToStackExpert = routeToStackExpertCheck.Checked;
        }

        private void CommunicationCompleteExpertCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.CommunicationCompleteExpert = CommunicationCompleteExpertCheck.Checked;
        }

        private void staffConfirmExpert_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.StaffConfirmExpert = staffConfirmExpert.Checked;
        }

        private void stabledTrainsExpert_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.StabledTrainsExpert = stabledTrainsExpert.Checked;
        }

        private void preSpawningExpert_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.PreSpawningExpert = preSpawningExpert.Checked;
        }

        private void offerMovingExpertCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.OfferMovingExpert = offerMovingExpertCheck.Checked;
        }

        private void turnaroundIgnoreExpertCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.TurnaroundIgnoreExpert = turnaroundIgnoreExpertCheck.Checked;
        }

        private void communicationsAutoHideExpertCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.CommunicationAutoHideExpert = communicationsAutoHideExpertCheck.Checked;
        }

        private void conversationAutoHideExpertCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.ConversationAutoHideExpert = conversationAutoHideExpertCheck.Checked;
        }

        private void wrongLineOfferExpertCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.WrongLineOfferExpert = wrongLineOfferExpertCheck.Checked;
        }

        private void trainLocationExpertCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.TrainLocationExpert = trainLocationExpertCheck.Checked;
        }

        /// <summary>
        /// Besides storing its own value, unchecking this box clears and disables the semi option.
        /// Clearing it fires routeSetAudibleSemiExpertCheck_CheckedChanged, which stores false
        /// because loading is already false.
        /// </summary>
        private void routeSetAudibleExpert_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
            {
                Settings.Default.RouteSetAudibleExpert = routeSetAudibleExpert.Checked;
                if (!routeSetAudibleExpert.Checked)
                {
                    routeSetAudibleSemiExpertCheck.Checked = false;
                    routeSetAudibleSemiExpertCheck.Enabled = false;
                }
                else
                {
                    routeSetAudibleSemiExpertCheck.Enabled = true;
                }
            }
        }

        private void routeSetAudibleSemiExpertCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.RouteSetAudibleSemiExpert = routeSetAudibleSemiExpertCheck.Checked;
        }

        private void neighbourNotifyDelayExpertCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.NeighbourNotifyDelayExpert = neighbourNotifyDelayExpertCheck.Checked;
        }

        private void ringOnceExpertCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.RingOnceExpert = ringOnceExpertCheck.Checked;
        }

        private void altRingExpert_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.RingNonAnnoyingExpert = altRingExpert.Checked;
        }

        private void locationStopExpertCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.LocationStopExpert = locationStopExpertCheck.Checked;
        }

        private void callOnRouteNotAutoResetCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.CallOnRoutesNotAutoReset = callOnRouteNotAutoResetCheck.Checked;
        }
        #endregion

        private void DirectXDiag_Click(object sender, EventArgs e)
        {
        }

        private void settingsTree_MouseClick(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Hides every panel before the selection moves. settingsTree_AfterSelect then shows only
        /// the one for the new node, so at most one panel is visible.
        /// </summary>
        private void settingsTree_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            simulationPanel.Visible = false;
            delaysPanel.Visible = false;
            occurrencesPanel.Visible = false;
            languagePanel.Visible = false;
            soundPanel.Visible = false;
            startTimePanel.Visible = false;
            savingAndLoadingPanel.Visible = false;
            scenarioPanel.Visible = false;
            expertOptionsPanel.Visible = false;
            workspacePanel.Visible = false;
            updatePanel.Visible = false;
        }

        /// <summary>
        /// Matches on the node Name restored in InitForm. A node whose Name matches none of these
        /// leaves every panel hidden. Two different names both open the language panel.
        /// </summary>
        private void settingsTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Name == "simulationNode")
                simulationPanel.Visible = true;
            if (e.Node.Name == "languageNode" || e.Node.Name=="spracheNode")
                languagePanel.Visible = true;
            if (e.Node.Name == "soundNode")
                soundPanel.Visible = true;
            if (e.Node.Name == "delaysNode")
                delaysPanel.Visible = true;
            if (e.Node.Name == "startDateAndTimeNode")
                startTimePanel.Visible = true;
            if (e.Node.Name == "savingNode")
                savingAndLoadingPanel.Visible = true;
            if (e.Node.Name == "occurrencesNode")
                occurrencesPanel.Visible = true;
            if (e.Node.Name == "scenarioNode")
                scenarioPanel.Visible = true;
            if (e.Node.Name == "expertNode")
                expertOptionsPanel.Visible = true;
            if (e.Node.Name == "workspaceNode")
                workspacePanel.Visible = true;
            if (e.Node.Name == "updateNode")
                updatePanel.Visible = true;
        }

        /// <summary>
        /// Closes without calling Save or Reset. Values the handlers already wrote stay in the
        /// in-memory Settings.Default.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Resets every setting to its default while keeping the chosen language, then saves and
        /// reloads. This replaces all values the panels wrote in this session, including a
        /// workspace reset. It then re-localizes the parent when the language changed, maximizes it
        /// after a workspace reset, and shows a notice before closing.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            string LanguageBeforeReset = Settings.Default.Language;
            Settings.Default.Reset();
            // Language is read before Reset and written back after it, so the language picked in
            // this session survives the reset and is saved.
            Settings.Default.Language = LanguageBeforeReset;
            Settings.Default.Save();
            Settings.Default.Reload();
            // Runs only when languageCombo ended on a different index than the one loaded. A
            // stored language outside the three choices starts at -1, so any pick then counts as a
            // change.
            if (initialLanguage != currentLanguage)
            {
                // create localization object
                parent.localization = new LocalizationAgent( Resources.language, Settings.Default.Language );
                LanguageCollector languageCollector = new LanguageCollector();
                int defaultIndex = 0;
                System.Globalization.CultureInfoDisplayItem[] languages = languageCollector.GetLanguages(LanguageCollector.LanguageNameDisplay.TransliteratedLanguageName, out defaultIndex);
                CultureInfo cultureToChange = null;

                // Finds the first listed culture whose IETF tag equals the saved language code. If
                // none matches, cultureToChange stays null and is passed on as null.
                for (int i = 0; i < languages.Length; i++)
                {
                    if (Settings.Default.Language == languages[i].CultureInfo.IetfLanguageTag)
                    {
                        cultureToChange = languages[i].CultureInfo;
                        break;
                    }
                }

                LanguageManager.Instance.ChangeCurrentThreadUICulture(cultureToChange);
                LanguageManager.Instance.ChangeLanguage(parent);
                // startForm may not exist, so it is re-localized only when non-null.
                if (parent.startForm != null)
                {
                    LanguageManager.Instance.ChangeLanguage(parent.startForm);
                }
            }
            // After a workspace reset, the parent fills the primary screen's working area and is
            // set to maximized.
            if (MainSizePosChanged)
            {
                parent.Location = Screen.PrimaryScreen.WorkingArea.Location;
                parent.Size = Screen.PrimaryScreen.WorkingArea.Size;
                parent.WindowState = FormWindowState.Maximized;
            }
            string demoEng = "Many of the settings and options in the demo cannot be saved, and will always revert to their defaults.";
            string demoStart = "The full version of Post T Zenlalix 1965 has no such restrictions.";

            // Each Loc.Get call gets a numeric id and an English text, and the two results are
            // joined with a blank line.
            string msg = Loc.Get(98, demoEng) + "\r\n\r\n" + Loc.Get(99, demoStart);

            if (MessageBox.Show(msg, "DEMO", MessageBoxButtons.OK, MessageBoxIcon.Information) == DialogResult.OK)
            {
                Close();
            }
     
        }
        #region SIMULATION PANEL
        /// <summary>
        /// Copies the timetable settings into the controls with bypassTimetableSettings true, so
        /// the check box handler does not write UseDefaultTimeTable while the controls are synced.
        /// The timetable group is shown only with a validated key.
        /// </summary>
        void InitSimulationPanel()
        {
            bypassTimetableSettings = true;
            timeTableGroupBox.Visible = parent.keyValidated;

            if (!parent.keyValidated)
            {
                simulationShowSettingsCheckBox.Top = simulationShowSettingsCheckBox.Top + TOOL_WRAP_LENGTH;
            }
            timetableAskWhileLoadingSimulation.Checked = !Settings.Default.UseDefaultTimeTable;
            timetableLocationBox.Enabled = !Settings.Default.UseDefaultTimeTable;
            timetableBrowse.Enabled = !Settings.Default.UseDefaultTimeTable;
            simulationShowSettingsCheckBox.Checked = Settings.Default.ShowSettingsBeforeSim;
            // Setting Text fires timetableLocationBox_TextChanged. That handler writes
            // TimeTablePath back and enables the path controls on directory existence alone, so
            // the two lines after it must follow to add the UseDefaultTimeTable condition.
            timetableLocationBox.Text = Settings.Default.TimeTablePath;
            timeTablePathBox.Enabled = System.IO.Directory.Exists(timetableLocationBox.Text) && !Settings.Default.UseDefaultTimeTable;
            timeTablePathBrowse.Enabled = System.IO.Directory.Exists(timetableLocationBox.Text) && !Settings.Default.UseDefaultTimeTable;
            // Fires timeTablePathBox_TextChanged, which stores the text back only if it names an
            // existing file or is empty.
            timeTablePathBox.Text = Settings.Default.PreferredTimeTable;
            bypassTimetableSettings = false;
        }

        /// <summary>
        /// The check box is the inverse of UseDefaultTimeTable: checked means no default timetable.
        /// The preferred-timetable controls are enabled only when the box is checked and the
        /// directory text names an existing folder.
        /// </summary>
        void timetableAskWhileLoadingSimulation_CheckedChanged(object sender, EventArgs e)
        {
            timetableLocationBox.Enabled = timetableAskWhileLoadingSimulation.Checked;
            timetableBrowse.Enabled = timetableAskWhileLoadingSimulation.Checked;
            if (!bypassTimetableSettings)
                Settings.Default.UseDefaultTimeTable = !timetableAskWhileLoadingSimulation.Checked;
            timeTablePathBox.Enabled = System.IO.Directory.Exists(timetableLocationBox.Text) && timetableAskWhileLoadingSimulation.Checked;
            timeTablePathBrowse.Enabled = System.IO.Directory.Exists(timetableLocationBox.Text) && timetableAskWhileLoadingSimulation.Checked;
        }

        /// <summary>
        /// Stores every text change without checking it. It enables the preferred-timetable
        /// controls on directory existence only and does not consult the check box.
        /// </summary>
        void timetableLocationBox_TextChanged(object sender, EventArgs e)
        {
            Settings.Default.TimeTablePath = timetableLocationBox.Text;
            timeTablePathBox.Enabled = System.IO.Directory.Exists(timetableLocationBox.Text);
            timeTablePathBrowse.Enabled = System.IO.Directory.Exists(timetableLocationBox.Text);
        }

        /// <summary>
        /// A folder picked here is written to timetableLocationBox, and its TextChanged handler
        /// stores TimeTablePath.
        /// </summary>
        void timetableBrowse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();

            fbd.Description = Loc.Get(66, "Choose Timetable Directory");
            fbd.RootFolder = Environment.SpecialFolder.MyComputer;
            fbd.ShowNewFolderButton = true;

            // Show the FolderBrowserDialog.
            DialogResult result = fbd.ShowDialog();
            if (result == DialogResult.OK)
                timetableLocationBox.Text = fbd.SelectedPath;
        }

        void simulationShowSettingsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.ShowSettingsBeforeSim = simulationShowSettingsCheckBox.Checked;
        }

        /// <summary>
        /// Opens at the current save folder and stores the pick, relative to the application folder
        /// where possible. With the application in C:\App and SavePath "Saves", the dialog starts
        /// at C:\App\Saves. Picking C:\App\Saves\Mine goes through DirectoryHelper.RelativePath; a
        /// pick outside C:\App is stored as typed.
        /// </summary>
        void browseSaveLocation_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();

            fbd.Description = "Choose Saved Simulation Directory";

            string[] Arguments = Environment.GetCommandLineArgs();
            // The application folder is taken from the first command-line argument, the executable
            // path.
            string PathToApplication = Path.GetDirectoryName(Arguments[0]);
            string home = PathToApplication, newSelectedPath;
            if (Path.IsPathRooted(Settings.Default.SavePath))
                home = Settings.Default.SavePath;
            else
                home = Path.Combine(PathToApplication, Settings.Default.SavePath);
            fbd.ShowNewFolderButton = true;
            fbd.SelectedPath = home;
            fbd.ShowNewFolderButton = true;
            string relative = "";

            // Show the FolderBrowserDialog.
            DialogResult result = fbd.ShowDialog();
            if (result == DialogResult.OK)
            {
                if (fbd.SelectedPath.StartsWith(PathToApplication))
                {
                    try
                    {
                        relative = DirectoryHelper.RelativePath(fbd.SelectedPath, Path.GetDirectoryName(Arguments[0]));
                    }
                    catch (ArgumentException)
                    {
                        relative = fbd.SelectedPath;
                    }
                }
                else
                    relative = fbd.SelectedPath;
                // Setting the text fires savelocationBox_TextChanged, which writes SavePath.
                savelocationBox.Text = relative;
            }
        }

        void savelocationBox_TextChanged(object sender, EventArgs e)
        {
            Settings.Default.SavePath = savelocationBox.Text;
        }
        #endregion SIMULATION PANEL
        #region SAVING & LOADING
        /// <summary>
        /// The assignment fires savelocationBox_TextChanged, which writes the same value back to
        /// SavePath.
        /// </summary>
        void InitSavingAndLoading()
        {
            savelocationBox.Text = Settings.Default.SavePath;
        }

        void askForSaveBeforeEndSaveCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (loading)
                return;
        }
        #endregion SAVING & LOADING
        #region IRREGULARITIES
        /// <summary>
        /// The ValueChanged handlers below have no loading guard. Any event raised by these
        /// assignments writes the same value straight back.
        /// </summary>
        void InitIrregularities()
        {
            engineeringWorksBar.Value = Settings.Default.EngineeringWorks;
            stationDwellingBar.Value = Settings.Default.StationDwelling;
            irregularitiesBar.Value = Settings.Default.Irregularities;
            switchGreasingBar.Value = Settings.Default.SwitchGreasing;
            weatherBar.Value = Settings.Default.PoorWeather;
            extraTrainsBar.Value = Settings.Default.ExtraTrains;
        }

        void engineeringWorksBar_ValueChanged(object sender, EventArgs e)
        {
            Settings.Default.EngineeringWorks = engineeringWorksBar.Value;
        }

        void switchGreasingBar_ValueChanged(object sender, EventArgs e)
        {
            Settings.Default.SwitchGreasing = switchGreasingBar.Value;
        }

        void stationDwellingBar_ValueChanged(object sender, EventArgs e)
        {
            Settings.Default.StationDwelling = stationDwellingBar.Value;
        }

        void irregularitiesBar_ValueChanged(object sender, EventArgs e)
        {
            Settings.Default.Irregularities = irregularitiesBar.Value;
        }

        void weatherBar_ValueChanged(object sender, EventArgs e)
        {
            Settings.Default.PoorWeather = weatherBar.Value;
        }

        void extraTrainsBar_ValueChanged(object sender, EventArgs e)
        {
            Settings.Default.ExtraTrains = extraTrainsBar.Value;
        }
        #endregion IRREGULARITIES
        #region SCENARIOS
        /// <summary>
        /// Only shows ScenarioPath in the box.
        /// </summary>
        void InitScenarios()
        {
            scenarioBox.Text = Settings.Default.ScenarioPath;
        }
        #endregion SCENARIOS
        #region LANGUAGE
        /// <summary>
        /// The item order here must match the index-to-code switch in
        /// languageCombo_SelectedIndexChanged. currentLanguage is set before SelectedIndex, so the
        /// SelectedIndexChanged that follows sees no change and writes nothing. A stored code
        /// outside "en", "nl" and "de" leaves the combo with nothing selected.
        /// </summary>
        void InitLanguage()
        {
            languageCombo.Items.Clear();
            languageCombo.Items.Add("English");
            languageCombo.Items.Add("Nederlands");
            languageCombo.Items.Add("Deutsch");

            if (Settings.Default.Language == "en")
            {
                initialLanguage = 0;
                currentLanguage = 0;
                languageCombo.SelectedIndex = 0;
            }
            if (Settings.Default.Language == "nl")
            {
                initialLanguage = 1;
                currentLanguage = 1;
                languageCombo.SelectedIndex = 1;
            }
            if (Settings.Default.Language == "de")
            {
                initialLanguage = 2;
                currentLanguage = 2;
                languageCombo.SelectedIndex = 2;
            }
        }

        /// <summary>
        /// Writes Language only when the index differs from currentLanguage, so re-selecting the
        /// same item does nothing. Any index outside 0 to 2 is ignored.
        /// </summary>
        void languageCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (currentLanguage != languageCombo.SelectedIndex)
                switch (languageCombo.SelectedIndex)
                {
                    case 0:
                        Settings.Default.Language = "en";
                        currentLanguage = 0;
                        break;
                    case 1:
                        Settings.Default.Language = "nl";
                        currentLanguage = 1;
                        break;
                    case 2:
                        Settings.Default.Language = "de";
                        currentLanguage = 2;
                        break;
                }
        }
        #endregion LANGUAGE
        #region DELAYS
        /// <summary>
        /// The three size bars clamp the stored value into the bar's range before assigning it. A
        /// stored 150 with Maximum 100 gives Min(150, 100) = 100, then Max(100, Minimum) stays 100.
        /// Because the handlers are unguarded, the clamped 100 is then written back to the setting.
        /// </summary>
        void InitDelays()
        {
            chanceDelaysBar.Value = Settings.Default.Delays;
            shortDelayBar.Value = Math.Max(Math.Min(Settings.Default.SmallDelays, shortDelayBar.Maximum), shortDelayBar.Minimum);
            mediumDelayBar.Value = Math.Max(Math.Min(Settings.Default.MediumDelays, mediumDelayBar.Maximum), mediumDelayBar.Minimum);
            longDelayBar.Value = Math.Max(Math.Min(Settings.Default.LongDelays, longDelayBar.Maximum), longDelayBar.Minimum);
        }

        void chanceDelaysBar_ValueChanged(object sender, EventArgs e)
        {
            Settings.Default.Delays = chanceDelaysBar.Value;
        }

        void shortDelayBar_ValueChanged(object sender, EventArgs e)
        {
            Settings.Default.SmallDelays = shortDelayBar.Value;
        }

        void mediumDelayBar_ValueChanged(object sender, EventArgs e)
        {
            Settings.Default.MediumDelays = mediumDelayBar.Value;
        }

        void longDelayBar_ValueChanged(object sender, EventArgs e)
        {
            Settings.Default.LongDelays = longDelayBar.Value;
        }

        #endregion DELAYS
        #region DATE
        /// <summary>
        /// While true, UpdateTime does nothing. This stops the calendar and spin-box events fired
        /// during InitDate from storing a mix of the new date and the old hour or minute.
        /// </summary>
        bool ByPassDateUpdate;
        /// <summary>
        /// Fills the calendar and spin boxes from StartDateTime with updates bypassed, then writes
        /// the combined value once. Seconds in the stored value are dropped by that final
        /// UpdateTime.
        /// </summary>
        void InitDate()
        {
            ByPassDateUpdate = true;
            dateTimeCalendar.SelectionStart = Settings.Default.StartDateTime;
            dateTimeCalendar.SelectionEnd = Settings.Default.StartDateTime;
            hourUpDown.Value = Settings.Default.StartDateTime.Hour;
            minuteUpDown.Value = Settings.Default.StartDateTime.Minute;
            ByPassDateUpdate = false;
            UpdateTime();
        }

        void dateTimeCalendar_DateChanged(object sender, DateRangeEventArgs e)
        {
            UpdateTime();
        }

        /// <summary>
        /// Rebuilds StartDateTime as midnight of the selected day plus the minutes and hours from
        /// the spin boxes. Hour 7 and minute 45 give the selected day at 07:45. Each of the three
        /// date controls calls this on change.
        /// </summary>
        void UpdateTime()
        {
            if (!ByPassDateUpdate)
            {
                DateTime dt = dateTimeCalendar.SelectionStart.Date;
                dt = dt.AddMinutes(Convert.ToDouble(minuteUpDown.Value));
                dt = dt.AddHours(Convert.ToDouble(hourUpDown.Value));

                Settings.Default.StartDateTime = dt;
            }
        }

        void hourUpDown_ValueChanged(object sender, EventArgs e)
        {
            UpdateTime();
        }

        void minuteUpDown_ValueChanged(object sender, EventArgs e)
        {
            UpdateTime();
        }
        #endregion DATE
        #region SOUND

        void InitDevice(Guid device)
        {
        }

        /// <summary>
        /// Builds a SoundManager for the form's handle and registers the bell sample. It then lists
        /// the detected devices, selects the stored one, applies mute and volume, and reports which
        /// DirectX sound assemblies are loaded. loading stays true throughout, so selecting a
        /// device here does not rebuild the manager.
        /// </summary>
        void InitSound()
        {
            loading = true;
            sounds = new SoundManager(this.Handle);

            // Reads the whole bell resource into memory and writes it to a temporary file, whose
            // path becomes tempSoundPath.
            byte [] resource = new byte[Resources.bell.Length];
            Resources.bell.Read(resource, 0, (int)Resources.bell.Length);
            MemoryStream ms = new MemoryStream(resource);
            tempSoundPath = TempFile.WriteFile(ms);

            sounds.AddFile("Sample", tempSoundPath);

            // Maps each device name to its Guid. Names are keys, so each appears once in the
            // combo.
            Dictionary<string, Guid> devices = SoundManager.EnumerateDevices();

            // EnumeratedSoundDevice is a struct, since its fields are assigned on an unassigned
            // local. Each Add therefore stores its own copy, and reusing the local is harmless.
            EnumeratedSoundDevice device;
            detectedDevices = new List< EnumeratedSoundDevice>();
            foreach (KeyValuePair<string, Guid> kvp in devices)
            {
                device.name = kvp.Key;
                device.id = kvp.Value;

                detectedDevices.Add( device );
                soundDevices.Items.Add(device.name);
            }
            if (soundDevices.Items.Count > 0)
            {
                Guid chosen = new Guid();
                try
                {
                    // A stored value that does not parse as a Guid throws, and the empty catch
                    // keeps chosen at its default-constructed value.
                    chosen = new Guid(Settings.Default.SoundDevice);
                }
                catch
                {
                }

                // Selects the combo item of the device whose id equals the stored Guid. When no
                // device matches, nothing is selected.
                foreach (EnumeratedSoundDevice dev in detectedDevices)
                {
                    if (dev.id == chosen )
                    {
                        if ( soundDevices.Items.Contains( dev.name ))
                            soundDevices.SelectedIndex = soundDevices.Items.IndexOf( dev.name );                     
                        else
                            soundDevices.SelectedIndex = 0;
                        break;
                    }
                }
            }
            else
            {
                // With no devices, the combo shows a placeholder and sounds is dropped to null.
                // The mute, volume and test handlers then skip the manager.
                soundDevices.Items.Add(" -- Sound Devices Not Found -- ");
                sounds = null;
            }

            // These assignments fire muteBox_CheckedChanged and volumeBar_ValueChanged. Neither is
            // guarded by loading, so they write Sounds and Volume back and apply them to sounds
            // when it exists.
            muteBox.Checked = !Settings.Default.Sounds;
            volumeBar.Value = Settings.Default.Volume;

            // Looks among the loaded assemblies for the two DirectX modules by manifest module
            // name and lists each one found. The warning is appended when either one is missing.
            Assembly[] mpAssembly = AppDomain.CurrentDomain.GetAssemblies();

            DXSoundInfo.Text = "";
            bool simpleSoundAssemblyFound = false;
            bool advSoundAssemblyFound = false;
            foreach (Assembly asm in mpAssembly)
            {
                if (asm.ManifestModule.Name == "Microsoft.DirectX.dll")
                {
                    DXSoundInfo.Text += asm.FullName + "\r\n";
                    simpleSoundAssemblyFound = true;
                }
                if (asm.ManifestModule.Name == "Microsoft.DirectX.DirectSound.dll")
                {
                    DXSoundInfo.Text += asm.FullName + "\r\n";
                    advSoundAssemblyFound = true;
                }
            }

            if (!advSoundAssemblyFound || !simpleSoundAssemblyFound)
            {
                DXSoundInfo.Text += "\r\n\r\nSound assemblies not found!  Sound functionality is not available." ;
            }

            loading = false;
        }

        /// <summary>
        /// The box means muted, so Sounds stores its inverse. The live manager, if any, is updated
        /// at once.
        /// </summary>
        void muteBox_CheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.Sounds = !muteBox.Checked;
            if (sounds != null)
                sounds.Mute = !Settings.Default.Sounds;
        }

        void volumeBar_ValueChanged(object sender, EventArgs e)
        {
            Settings.Default.Volume = volumeBar.Value;
            if (sounds != null)
                sounds.Volume = Settings.Default.Volume;
        }

        /// <summary>
        /// Plays the bell registered as "Sample". Does nothing when no device was found.
        /// </summary>
        void test_Click(object sender, EventArgs e)
        {
            if (sounds != null)
                sounds.Play("Sample");
        }
        #endregion SOUND
        #region UPDATE
        /// <summary>
        /// The handler is attached here rather than in InitializeComponent, and only after Checked
        /// is set, so loading the value does not write it back.
        /// </summary>
        void InitUpdates()
        {
            loading = true;
            updateCheckbox.Checked = Settings.Default.ShowUpdates;
            updateCheckbox.CheckedChanged += new EventHandler(updateCheckbox_CheckedChanged);
            loading = false;

        }

        void updateCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.ShowUpdates = updateCheckbox.Checked;
        }
        #endregion UPDATE

        # region WORKSPACE
        /// <summary>
        /// Attaches rememberWorkSpaceCheck's handler after setting its value and hides the reset
        /// confirmation. The final UpdateTime rewrites StartDateTime from the date controls filled
        /// earlier by InitDate.
        /// </summary>
        void InitWorkspace()
        {
            loading = true;
            rememberWorkSpaceCheck.Checked = Settings.Default.RememberWorkspace;
            rememberWorkSpaceCheck.CheckedChanged += new EventHandler(rememberWorkSpaceCheck_CheckedChanged);
            resetNotification.Visible = false;
            workspaceResetIcon.Visible = false;

            loading = false;
            UpdateTime();
        }

        void rememberWorkSpaceCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
                Settings.Default.RememberWorkspace = rememberWorkSpaceCheck.Checked;
        }

        /// <summary>
        /// Resets the layout settings, then shows the label and icon confirming the reset.
        /// </summary>
        void worksSpaceReset_Click(object sender, EventArgs e)
        {
            ResetWorkSpace();
            resetNotification.Visible = true;
            workspaceResetIcon.Visible = true;
        }

        /// <summary>
        /// Hides every tool window and turns on UseDefaultPositions. It sets every stored size,
        /// location and splitter to the -1 values held in defaultSize, defaultPoint and
        /// defaultSplitter. MainSizePosChanged tells button1_Click to maximize the parent.
        /// </summary>
        void ResetWorkSpace()
        {
            Size defaultSize = new Size(-1, -1);
            Point defaultPoint = new Point(-1, -1);
            int defaultSplitter = -1;
            MainSizePosChanged = true;

            Settings.Default.CatenarySwitchVisible = false;
            Settings.Default.NotebookVisible = false;
            Settings.Default.EngineeringWorksVisible = false;
            Settings.Default.UpcomingTrainsVisible = false;
            Settings.Default.MagnifierVisible = false;
            Settings.Default.SalaryViewerVisible = false;
            Settings.Default.MovementOrdersVisible = false;
            Settings.Default.TechnicianTalkVisible = false;
            Settings.Default.CatenaryOverviewVisible = false;

            Settings.Default.UseDefaultPositions = true;

            Settings.Default.MainFormSize = defaultSize;
            Settings.Default.MainFormLocation = defaultPoint;

            Settings.Default.UpcomingTrainsLocation = defaultPoint;
            Settings.Default.UpcomingTrainsSize = defaultSize;
            Settings.Default.UpcomingTrainsSplitter = defaultSplitter;

            Settings.Default.TransFormSize = defaultSize;
            Settings.Default.TransFormLocation = defaultPoint;
            Settings.Default.TransFormSplitter = defaultSplitter;

            Settings.Default.TechnicianTalkLocation = defaultPoint;
            Settings.Default.TechnicianTalkSize = defaultSize;

            Settings.Default.SalaryViewerLocation = defaultPoint;
            Settings.Default.SalaryViewerSize = defaultSize;

            Settings.Default.PanelLocation = defaultPoint;
            Settings.Default.PanelSize = defaultSize;

            Settings.Default.CommFormLocation = defaultPoint;
            Settings.Default.CommFormSize = defaultSize;

            Settings.Default.NotebookSize = defaultSize;
            Settings.Default.NotebookLocation = defaultPoint;

            Settings.Default.MovementOrdersLocation = defaultPoint;
            Settings.Default.MovementOrdersSize = defaultSize;
            Settings.Default.MovementOrdersSplitter = defaultSplitter;

            Settings.Default.MagnifierLocation = defaultPoint;
            Settings.Default.MagnifierSize = defaultSize;

            Settings.Default.CatenarySwitchesLocation = defaultPoint;
            Settings.Default.CatenarySwitchSize = defaultSize;

            Settings.Default.NotebookLocation = defaultPoint;
            Settings.Default.NotebookSize = defaultSize;
            Settings.Default.NotebookSplitter = defaultSplitter;

            Settings.Default.EngineeringWorksLocation = defaultPoint;
            Settings.Default.EngineeringWorksSize = defaultSize;
        }
        #endregion WORKSPACE

        #region MISCELLEANOUS

        /// <summary>
        /// Deletes the temporary bell file. Any exception from building the FileInfo or deleting is
        /// swallowed, so closing never fails here.
        /// </summary>
        void EditSettings_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (tempSoundPath != null)
                {
                    FileInfo fi = new FileInfo(tempSoundPath);
                    fi.Delete();
                }
            }
            catch
            { }
        }


        /// <summary>
        /// Rebuilds the sound manager for the picked device and stores its Guid as a string.
        /// Skipped while InitSound is filling the combo.
        /// </summary>
        void soundDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (loading)
                return;
            if (sounds != null)
                sounds.Dispose();
            string dev = (string)soundDevices.Items[soundDevices.SelectedIndex];
            Guid g = new Guid();

            // Finds the device by its display name. If no detected name matches, as with the
            // placeholder entry, g keeps its default-constructed value.
            foreach (EnumeratedSoundDevice device in detectedDevices)
            {
                if (device.name == dev)
                {
                    g = device.id;
                    break;
                }
            }
            Settings.Default.SoundDevice = g.ToString();

            try
            {
                // When the stored string differs from this fixed literal, the manager is built for
                // that device. Otherwise, and whenever construction throws, the handle-only
                // constructor is used.
                if (Settings.Default.SoundDevice != "00000000-0000-0000-0000-000000000000")
                {
                    Guid x = new Guid(Settings.Default.SoundDevice);
                    sounds = new SoundManager(this.Handle, x);
                }
                else
                    sounds = new SoundManager(this.Handle);
            }
            catch
            {
                sounds = new SoundManager(this.Handle);
            }

            // A new manager has no sounds loaded, so the sample is registered again, and the
            // current mute and volume are reapplied.
            sounds.AddFile("Sample", tempSoundPath);
            sounds.Mute = !Settings.Default.Sounds;
            sounds.Volume = Settings.Default.Volume;
        }

        void EditSettings_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Starts in the timetable folder and allows one existing file. The pick is shown in the
        /// box and also stored directly in PreferredTimeTable.
        /// </summary>
        private void timeTablePathBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog fbd = new OpenFileDialog();
            fbd.InitialDirectory = timetableLocationBox.Text;
            fbd.Title = Loc.Get(67, "Choose Preferred Timetable");
            fbd.Filter = "MS Access Database (*.mdb)|*.mdb|All Files|*.*";
            fbd.FilterIndex = 0;
            fbd.CheckFileExists = true;
            fbd.CheckPathExists = true;
            fbd.Multiselect = false;

            DialogResult result = fbd.ShowDialog();
            if (result == DialogResult.OK)
            {
                timeTablePathBox.Text = fbd.FileName;
                Settings.Default.PreferredTimeTable = fbd.FileName;
            }
        }

        /// <summary>
        /// Stores the text only when it names an existing file or is empty. A path typed a
        /// character at a time is stored only once it is complete and the file exists.
        /// </summary>
        private void timeTablePathBox_TextChanged(object sender, EventArgs e)
        {
            if (File.Exists(timeTablePathBox.Text) || timeTablePathBox.Text.Length == 0)
            {
                Settings.Default.PreferredTimeTable = timeTablePathBox.Text;
            }
        }

        private void expertToolTip_Popup(object sender, PopupEventArgs e)
        {

        }

        private void expertToolTip_Draw(object sender, DrawToolTipEventArgs e)
        {
           
        }

        /// <summary>
        /// Shows the description recorded in InitExpert for the box under the mouse. A sender that
        /// is not a check box, or a Name with no entry, clears the label instead.
        /// </summary>
        private void checkBox_MouseEnter(object sender, EventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb != null)
            {
                if (expertOptionInfo.ContainsKey(cb.Name))
                {
                    expertInfo.Text = expertOptionInfo[cb.Name];
                    return;
                }
            }
            expertInfo.Text = "";
        }

        private void checkBox_MouseLeave(object sender, EventArgs e)
        {
            expertInfo.Text = "";
        }

        private void EditSettings_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// Whenever this form is activated, the parent is also brought to the front.
        /// </summary>
        private void EditSettings_Activated(object sender, EventArgs e)
        {
            parent.BringToFront();
        }
#endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer's component container, which holds expertToolTip, then the form
        /// itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates all controls and applies their localized properties from the form's resources.
        /// It wires the designer-owned event handlers and loads seven top-level tree nodes from
        /// resources. Bars and check boxes get their designer defaults here; the delay bars start
        /// at 50, 30 and 5. The Init methods then overwrite all of these from Settings.Default.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditSettings));
            this.contentPanel = new System.Windows.Forms.Panel();
            this.updatePanel = new System.Windows.Forms.Panel();
            this.updateCheckbox = new System.Windows.Forms.CheckBox();
            this.label54 = new System.Windows.Forms.Label();
            this.label60 = new System.Windows.Forms.Label();
            this.workspacePanel = new System.Windows.Forms.Panel();
            this.workspaceResetIcon = new System.Windows.Forms.PictureBox();
            this.resetNotification = new System.Windows.Forms.Label();
            this.worksSpaceReset = new System.Windows.Forms.Button();
            this.rememberWorkSpaceCheck = new System.Windows.Forms.CheckBox();
            this.label33 = new System.Windows.Forms.Label();
            this.expertOptionsPanel = new System.Windows.Forms.Panel();
            this.expertInfo = new System.Windows.Forms.Label();
            this.label37 = new System.Windows.Forms.Label();
            this.scenarioPanel = new System.Windows.Forms.Panel();
            this.label30 = new System.Windows.Forms.Label();
            this.scenarioBrowse = new System.Windows.Forms.Button();
            this.scenarioBox = new System.Windows.Forms.TextBox();
            this.label31 = new System.Windows.Forms.Label();
            this.delaysPanel = new System.Windows.Forms.Panel();
            this.label35 = new System.Windows.Forms.Label();
            this.label32 = new System.Windows.Forms.Label();
            this.label29 = new System.Windows.Forms.Label();
            this.label36 = new System.Windows.Forms.Label();
            this.label39 = new System.Windows.Forms.Label();
            this.label40 = new System.Windows.Forms.Label();
            this.label42 = new System.Windows.Forms.Label();
            this.label41 = new System.Windows.Forms.Label();
            this.occurrencesPanel = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label44 = new System.Windows.Forms.Label();
            this.label45 = new System.Windows.Forms.Label();
            this.label46 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label47 = new System.Windows.Forms.Label();
            this.label48 = new System.Windows.Forms.Label();
            this.label49 = new System.Windows.Forms.Label();
            this.irregularitiesPanel = new System.Windows.Forms.Panel();
            this.label24 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.stationDwellingPanel = new System.Windows.Forms.Panel();
            this.label21 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.switchGreasingPanel = new System.Windows.Forms.Panel();
            this.label15 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.engineeringWorksPanel = new System.Windows.Forms.Panel();
            this.label20 = new System.Windows.Forms.Label();
            this.label27 = new System.Windows.Forms.Label();
            this.label28 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.languagePanel = new System.Windows.Forms.Panel();
            this.label14 = new System.Windows.Forms.Label();
            this.languageCombo = new System.Windows.Forms.ComboBox();
            this.label19 = new System.Windows.Forms.Label();
            this.soundPanel = new System.Windows.Forms.Panel();
            this.test = new System.Windows.Forms.Button();
            this.label43 = new System.Windows.Forms.Label();
            this.DXSoundInfo = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.muteBox = new System.Windows.Forms.CheckBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.soundDevices = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.savingAndLoadingPanel = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.browseSaveLocation = new System.Windows.Forms.Button();
            this.savelocationBox = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.startTimePanel = new System.Windows.Forms.Panel();
            this.dateTimeCalendar = new System.Windows.Forms.MonthCalendar();
            this.label5 = new System.Windows.Forms.Label();
            this.minuteUpDown = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.hourUpDown = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.simulationPanel = new System.Windows.Forms.Panel();
            this.timeTableGroupBox = new System.Windows.Forms.GroupBox();
            this.label50 = new System.Windows.Forms.Label();
            this.timeTablePathBrowse = new System.Windows.Forms.Button();
            this.timeTablePathBox = new System.Windows.Forms.TextBox();
            this.timetableAskWhileLoadingSimulation = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.timetableBrowse = new System.Windows.Forms.Button();
            this.timetableLocationBox = new System.Windows.Forms.TextBox();
            this.simulationShowSettingsCheckBox = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.settingsTree = new System.Windows.Forms.TreeView();
            this.cancelButton = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.directoryEntry1 = new System.DirectoryServices.DirectoryEntry();
            this.expertToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.expertScrollPanel = new Common.Widgets.BorderPanel();
            this.scrollableControl1 = new System.Windows.Forms.ScrollableControl();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.label52 = new System.Windows.Forms.Label();
            this.stabledTrainsExpert = new System.Windows.Forms.CheckBox();
            this.preSpawningExpert = new System.Windows.Forms.CheckBox();
            this.trainLocationExpertCheck = new System.Windows.Forms.CheckBox();
            this.label34 = new System.Windows.Forms.Label();
            this.lessTimetableInfoCheck = new System.Windows.Forms.CheckBox();
            this.CatenaryOptions = new System.Windows.Forms.Label();
            this.catenaryExpertCheck = new System.Windows.Forms.CheckBox();
            this.label38 = new System.Windows.Forms.Label();
            this.coopExpertCheck = new System.Windows.Forms.CheckBox();
            this.routeToStackExpertCheck = new System.Windows.Forms.CheckBox();
            this.superRouteExpertCheck = new System.Windows.Forms.CheckBox();
            this.routeSetAudibleExpert = new System.Windows.Forms.CheckBox();
            this.routeSetAudibleSemiExpertCheck = new System.Windows.Forms.CheckBox();
            this.callOnRouteNotAutoResetCheck = new System.Windows.Forms.CheckBox();
            this.label51 = new System.Windows.Forms.Label();
            this.trainWaitingExpertCheck = new System.Windows.Forms.CheckBox();
            this.CommunicationCompleteExpertCheck = new System.Windows.Forms.CheckBox();
            this.offerMovingExpertCheck = new System.Windows.Forms.CheckBox();
            this.communicationsAutoHideExpertCheck = new System.Windows.Forms.CheckBox();
            this.conversationAutoHideExpertCheck = new System.Windows.Forms.CheckBox();
            this.wrongLineOfferExpertCheck = new System.Windows.Forms.CheckBox();
            this.neighbourNotifyDelayExpertCheck = new System.Windows.Forms.CheckBox();
            this.ringOnceExpertCheck = new System.Windows.Forms.CheckBox();
            this.altRingExpert = new System.Windows.Forms.CheckBox();
            this.label53 = new System.Windows.Forms.Label();
            this.doNotConfirmPrepOrderDeleteCheck = new System.Windows.Forms.CheckBox();
            this.trainStoppedWhileGettingOrdersCheck = new System.Windows.Forms.CheckBox();
            this.movementOrdersExpertCheck = new System.Windows.Forms.CheckBox();
            this.staffConfirmExpert = new System.Windows.Forms.CheckBox();
            this.turnaroundIgnoreExpertCheck = new System.Windows.Forms.CheckBox();
            this.locationStopExpertCheck = new System.Windows.Forms.CheckBox();
            this.longDelayBar = new Common.Widgets.SuperTrackBar();
            this.mediumDelayBar = new Common.Widgets.SuperTrackBar();
            this.shortDelayBar = new Common.Widgets.SuperTrackBar();
            this.chanceDelaysBar = new Common.Widgets.SuperTrackBar();
            this.weatherBar = new Common.Widgets.SuperTrackBar();
            this.extraTrainsBar = new Common.Widgets.SuperTrackBar();
            this.irregularitiesBar = new Common.Widgets.SuperTrackBar();
            this.stationDwellingBar = new Common.Widgets.SuperTrackBar();
            this.switchGreasingBar = new Common.Widgets.SuperTrackBar();
            this.engineeringWorksBar = new Common.Widgets.SuperTrackBar();
            this.volumeBar = new Common.Widgets.SuperTrackBar();
            this.contentPanel.SuspendLayout();
            this.updatePanel.SuspendLayout();
            this.workspacePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.workspaceResetIcon)).BeginInit();
            this.expertOptionsPanel.SuspendLayout();
            this.scenarioPanel.SuspendLayout();
            this.delaysPanel.SuspendLayout();
            this.occurrencesPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.irregularitiesPanel.SuspendLayout();
            this.stationDwellingPanel.SuspendLayout();
            this.switchGreasingPanel.SuspendLayout();
            this.engineeringWorksPanel.SuspendLayout();
            this.languagePanel.SuspendLayout();
            this.soundPanel.SuspendLayout();
            this.savingAndLoadingPanel.SuspendLayout();
            this.startTimePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.minuteUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.hourUpDown)).BeginInit();
            this.simulationPanel.SuspendLayout();
            this.timeTableGroupBox.SuspendLayout();
            this.expertScrollPanel.SuspendLayout();
            this.scrollableControl1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.longDelayBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mediumDelayBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.shortDelayBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chanceDelaysBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.weatherBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.extraTrainsBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.irregularitiesBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stationDwellingBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.switchGreasingBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.engineeringWorksBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.volumeBar)).BeginInit();
            this.SuspendLayout();
            // 
            // contentPanel
            // 
            this.contentPanel.AccessibleDescription = null;
            this.contentPanel.AccessibleName = null;
            resources.ApplyResources(this.contentPanel, "contentPanel");
            this.contentPanel.BackColor = System.Drawing.Color.Transparent;
            this.contentPanel.BackgroundImage = null;
            this.contentPanel.Controls.Add(this.updatePanel);
            this.contentPanel.Controls.Add(this.workspacePanel);
            this.contentPanel.Controls.Add(this.expertOptionsPanel);
            this.contentPanel.Controls.Add(this.scenarioPanel);
            this.contentPanel.Controls.Add(this.delaysPanel);
            this.contentPanel.Controls.Add(this.occurrencesPanel);
            this.contentPanel.Controls.Add(this.languagePanel);
            this.contentPanel.Controls.Add(this.soundPanel);
            this.contentPanel.Controls.Add(this.savingAndLoadingPanel);
            this.contentPanel.Controls.Add(this.startTimePanel);
            this.contentPanel.Controls.Add(this.simulationPanel);
            this.contentPanel.Font = null;
            this.contentPanel.Name = "contentPanel";
            this.expertToolTip.SetToolTip(this.contentPanel, resources.GetString("contentPanel.ToolTip"));
            // 
            // updatePanel
            // 
            this.updatePanel.AccessibleDescription = null;
            this.updatePanel.AccessibleName = null;
            resources.ApplyResources(this.updatePanel, "updatePanel");
            this.updatePanel.BackgroundImage = null;
            this.updatePanel.Controls.Add(this.updateCheckbox);
            this.updatePanel.Controls.Add(this.label54);
            this.updatePanel.Controls.Add(this.label60);
            this.updatePanel.Font = null;
            this.updatePanel.Name = "updatePanel";
            this.expertToolTip.SetToolTip(this.updatePanel, resources.GetString("updatePanel.ToolTip"));
            // 
            // updateCheckbox
            // 
            this.updateCheckbox.AccessibleDescription = null;
            this.updateCheckbox.AccessibleName = null;
            resources.ApplyResources(this.updateCheckbox, "updateCheckbox");
            this.updateCheckbox.BackgroundImage = null;
            this.updateCheckbox.Font = null;
            this.updateCheckbox.Name = "updateCheckbox";
            this.expertToolTip.SetToolTip(this.updateCheckbox, resources.GetString("updateCheckbox.ToolTip"));
            this.updateCheckbox.UseVisualStyleBackColor = true;
            // 
            // label54
            // 
            this.label54.AccessibleDescription = null;
            this.label54.AccessibleName = null;
            resources.ApplyResources(this.label54, "label54");
            this.label54.Font = null;
            this.label54.Name = "label54";
            this.expertToolTip.SetToolTip(this.label54, resources.GetString("label54.ToolTip"));
            // 
            // label60
            // 
            this.label60.AccessibleDescription = null;
            this.label60.AccessibleName = null;
            resources.ApplyResources(this.label60, "label60");
            this.label60.Name = "label60";
            this.expertToolTip.SetToolTip(this.label60, resources.GetString("label60.ToolTip"));
            // 
            // workspacePanel
            // 
            this.workspacePanel.AccessibleDescription = null;
            this.workspacePanel.AccessibleName = null;
            resources.ApplyResources(this.workspacePanel, "workspacePanel");
            this.workspacePanel.BackgroundImage = null;
            this.workspacePanel.Controls.Add(this.workspaceResetIcon);
            this.workspacePanel.Controls.Add(this.resetNotification);
            this.workspacePanel.Controls.Add(this.worksSpaceReset);
            this.workspacePanel.Controls.Add(this.rememberWorkSpaceCheck);
            this.workspacePanel.Controls.Add(this.label33);
            this.workspacePanel.Font = null;
            this.workspacePanel.Name = "workspacePanel";
            this.expertToolTip.SetToolTip(this.workspacePanel, resources.GetString("workspacePanel.ToolTip"));
            // 
            // workspaceResetIcon
            // 
            this.workspaceResetIcon.AccessibleDescription = null;
            this.workspaceResetIcon.AccessibleName = null;
            resources.ApplyResources(this.workspaceResetIcon, "workspaceResetIcon");
            this.workspaceResetIcon.BackgroundImage = null;
            this.workspaceResetIcon.Font = null;
            this.workspaceResetIcon.Image = global::Signals_Basic.Properties.Resources.accept;
            this.workspaceResetIcon.ImageLocation = null;
            this.workspaceResetIcon.Name = "workspaceResetIcon";
            this.workspaceResetIcon.TabStop = false;
            this.expertToolTip.SetToolTip(this.workspaceResetIcon, resources.GetString("workspaceResetIcon.ToolTip"));
            // 
            // resetNotification
            // 
            this.resetNotification.AccessibleDescription = null;
            this.resetNotification.AccessibleName = null;
            resources.ApplyResources(this.resetNotification, "resetNotification");
            this.resetNotification.Name = "resetNotification";
            this.expertToolTip.SetToolTip(this.resetNotification, resources.GetString("resetNotification.ToolTip"));
            // 
            // worksSpaceReset
            // 
            this.worksSpaceReset.AccessibleDescription = null;
            this.worksSpaceReset.AccessibleName = null;
            resources.ApplyResources(this.worksSpaceReset, "worksSpaceReset");
            this.worksSpaceReset.BackgroundImage = null;
            this.worksSpaceReset.Font = null;
            this.worksSpaceReset.Name = "worksSpaceReset";
            this.expertToolTip.SetToolTip(this.worksSpaceReset, resources.GetString("worksSpaceReset.ToolTip"));
            this.worksSpaceReset.UseVisualStyleBackColor = true;
            this.worksSpaceReset.Click += new System.EventHandler(this.worksSpaceReset_Click);
            // 
            // rememberWorkSpaceCheck
            // 
            this.rememberWorkSpaceCheck.AccessibleDescription = null;
            this.rememberWorkSpaceCheck.AccessibleName = null;
            resources.ApplyResources(this.rememberWorkSpaceCheck, "rememberWorkSpaceCheck");
            this.rememberWorkSpaceCheck.BackgroundImage = null;
            this.rememberWorkSpaceCheck.Font = null;
            this.rememberWorkSpaceCheck.Name = "rememberWorkSpaceCheck";
            this.expertToolTip.SetToolTip(this.rememberWorkSpaceCheck, resources.GetString("rememberWorkSpaceCheck.ToolTip"));
            this.rememberWorkSpaceCheck.UseVisualStyleBackColor = true;
            // 
            // label33
            // 
            this.label33.AccessibleDescription = null;
            this.label33.AccessibleName = null;
            resources.ApplyResources(this.label33, "label33");
            this.label33.Name = "label33";
            this.expertToolTip.SetToolTip(this.label33, resources.GetString("label33.ToolTip"));
            // 
            // expertOptionsPanel
            // 
            this.expertOptionsPanel.AccessibleDescription = null;
            this.expertOptionsPanel.AccessibleName = null;
            resources.ApplyResources(this.expertOptionsPanel, "expertOptionsPanel");
            this.expertOptionsPanel.BackgroundImage = null;
            this.expertOptionsPanel.Controls.Add(this.expertInfo);
            this.expertOptionsPanel.Controls.Add(this.expertScrollPanel);
            this.expertOptionsPanel.Controls.Add(this.label37);
            this.expertOptionsPanel.Font = null;
            this.expertOptionsPanel.Name = "expertOptionsPanel";
            this.expertToolTip.SetToolTip(this.expertOptionsPanel, resources.GetString("expertOptionsPanel.ToolTip"));
            // 
            // expertInfo
            // 
            this.expertInfo.AccessibleDescription = null;
            this.expertInfo.AccessibleName = null;
            resources.ApplyResources(this.expertInfo, "expertInfo");
            this.expertInfo.BackColor = System.Drawing.Color.Transparent;
            this.expertInfo.Name = "expertInfo";
            this.expertToolTip.SetToolTip(this.expertInfo, resources.GetString("expertInfo.ToolTip"));
            // 
            // label37
            // 
            this.label37.AccessibleDescription = null;
            this.label37.AccessibleName = null;
            resources.ApplyResources(this.label37, "label37");
            this.label37.Name = "label37";
            this.expertToolTip.SetToolTip(this.label37, resources.GetString("label37.ToolTip"));
            // 
            // scenarioPanel
            // 
            this.scenarioPanel.AccessibleDescription = null;
            this.scenarioPanel.AccessibleName = null;
            resources.ApplyResources(this.scenarioPanel, "scenarioPanel");
            this.scenarioPanel.BackgroundImage = null;
            this.scenarioPanel.Controls.Add(this.label30);
            this.scenarioPanel.Controls.Add(this.scenarioBrowse);
            this.scenarioPanel.Controls.Add(this.scenarioBox);
            this.scenarioPanel.Controls.Add(this.label31);
            this.scenarioPanel.Font = null;
            this.scenarioPanel.Name = "scenarioPanel";
            this.expertToolTip.SetToolTip(this.scenarioPanel, resources.GetString("scenarioPanel.ToolTip"));
            // 
            // label30
            // 
            this.label30.AccessibleDescription = null;
            this.label30.AccessibleName = null;
            resources.ApplyResources(this.label30, "label30");
            this.label30.Font = null;
            this.label30.Name = "label30";
            this.expertToolTip.SetToolTip(this.label30, resources.GetString("label30.ToolTip"));
            // 
            // scenarioBrowse
            // 
            this.scenarioBrowse.AccessibleDescription = null;
            this.scenarioBrowse.AccessibleName = null;
            resources.ApplyResources(this.scenarioBrowse, "scenarioBrowse");
            this.scenarioBrowse.BackgroundImage = null;
            this.scenarioBrowse.Font = null;
            this.scenarioBrowse.Name = "scenarioBrowse";
            this.expertToolTip.SetToolTip(this.scenarioBrowse, resources.GetString("scenarioBrowse.ToolTip"));
            this.scenarioBrowse.UseVisualStyleBackColor = true;
            // 
            // scenarioBox
            // 
            this.scenarioBox.AccessibleDescription = null;
            this.scenarioBox.AccessibleName = null;
            resources.ApplyResources(this.scenarioBox, "scenarioBox");
            this.scenarioBox.BackgroundImage = null;
            this.scenarioBox.Font = null;
            this.scenarioBox.Name = "scenarioBox";
            this.expertToolTip.SetToolTip(this.scenarioBox, resources.GetString("scenarioBox.ToolTip"));
            // 
            // label31
            // 
            this.label31.AccessibleDescription = null;
            this.label31.AccessibleName = null;
            resources.ApplyResources(this.label31, "label31");
            this.label31.Name = "label31";
            this.expertToolTip.SetToolTip(this.label31, resources.GetString("label31.ToolTip"));
            // 
            // delaysPanel
            // 
            this.delaysPanel.AccessibleDescription = null;
            this.delaysPanel.AccessibleName = null;
            resources.ApplyResources(this.delaysPanel, "delaysPanel");
            this.delaysPanel.BackgroundImage = null;
            this.delaysPanel.Controls.Add(this.label35);
            this.delaysPanel.Controls.Add(this.label32);
            this.delaysPanel.Controls.Add(this.longDelayBar);
            this.delaysPanel.Controls.Add(this.label29);
            this.delaysPanel.Controls.Add(this.mediumDelayBar);
            this.delaysPanel.Controls.Add(this.label36);
            this.delaysPanel.Controls.Add(this.shortDelayBar);
            this.delaysPanel.Controls.Add(this.label39);
            this.delaysPanel.Controls.Add(this.label40);
            this.delaysPanel.Controls.Add(this.label42);
            this.delaysPanel.Controls.Add(this.chanceDelaysBar);
            this.delaysPanel.Controls.Add(this.label41);
            this.delaysPanel.Font = null;
            this.delaysPanel.Name = "delaysPanel";
            this.expertToolTip.SetToolTip(this.delaysPanel, resources.GetString("delaysPanel.ToolTip"));
            // 
            // label35
            // 
            this.label35.AccessibleDescription = null;
            this.label35.AccessibleName = null;
            resources.ApplyResources(this.label35, "label35");
            this.label35.Font = null;
            this.label35.Name = "label35";
            this.expertToolTip.SetToolTip(this.label35, resources.GetString("label35.ToolTip"));
            // 
            // label32
            // 
            this.label32.AccessibleDescription = null;
            this.label32.AccessibleName = null;
            resources.ApplyResources(this.label32, "label32");
            this.label32.Font = null;
            this.label32.Name = "label32";
            this.expertToolTip.SetToolTip(this.label32, resources.GetString("label32.ToolTip"));
            // 
            // label29
            // 
            this.label29.AccessibleDescription = null;
            this.label29.AccessibleName = null;
            resources.ApplyResources(this.label29, "label29");
            this.label29.Font = null;
            this.label29.Name = "label29";
            this.expertToolTip.SetToolTip(this.label29, resources.GetString("label29.ToolTip"));
            // 
            // label36
            // 
            this.label36.AccessibleDescription = null;
            this.label36.AccessibleName = null;
            resources.ApplyResources(this.label36, "label36");
            this.label36.Font = null;
            this.label36.Name = "label36";
            this.expertToolTip.SetToolTip(this.label36, resources.GetString("label36.ToolTip"));
            // 
            // label39
            // 
            this.label39.AccessibleDescription = null;
            this.label39.AccessibleName = null;
            resources.ApplyResources(this.label39, "label39");
            this.label39.Font = null;
            this.label39.Name = "label39";
            this.expertToolTip.SetToolTip(this.label39, resources.GetString("label39.ToolTip"));
            // 
            // label40
            // 
            this.label40.AccessibleDescription = null;
            this.label40.AccessibleName = null;
            resources.ApplyResources(this.label40, "label40");
            this.label40.Name = "label40";
            this.expertToolTip.SetToolTip(this.label40, resources.GetString("label40.ToolTip"));
            // 
            // label42
            // 
            this.label42.AccessibleDescription = null;
            this.label42.AccessibleName = null;
            resources.ApplyResources(this.label42, "label42");
            this.label42.Name = "label42";
            this.expertToolTip.SetToolTip(this.label42, resources.GetString("label42.ToolTip"));
            // 
            // label41
            // 
            this.label41.AccessibleDescription = null;
            this.label41.AccessibleName = null;
            resources.ApplyResources(this.label41, "label41");
            this.label41.Name = "label41";
            this.expertToolTip.SetToolTip(this.label41, resources.GetString("label41.ToolTip"));
            // 
            // occurrencesPanel
            // 
            this.occurrencesPanel.AccessibleDescription = null;
            this.occurrencesPanel.AccessibleName = null;
            resources.ApplyResources(this.occurrencesPanel, "occurrencesPanel");
            this.occurrencesPanel.BackgroundImage = null;
            this.occurrencesPanel.Controls.Add(this.panel1);
            this.occurrencesPanel.Controls.Add(this.panel2);
            this.occurrencesPanel.Controls.Add(this.irregularitiesPanel);
            this.occurrencesPanel.Controls.Add(this.stationDwellingPanel);
            this.occurrencesPanel.Controls.Add(this.switchGreasingPanel);
            this.occurrencesPanel.Controls.Add(this.engineeringWorksPanel);
            this.occurrencesPanel.Controls.Add(this.label16);
            this.occurrencesPanel.Font = null;
            this.occurrencesPanel.Name = "occurrencesPanel";
            this.expertToolTip.SetToolTip(this.occurrencesPanel, resources.GetString("occurrencesPanel.ToolTip"));
            // 
            // panel1
            // 
            this.panel1.AccessibleDescription = null;
            this.panel1.AccessibleName = null;
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackgroundImage = null;
            this.panel1.Controls.Add(this.label44);
            this.panel1.Controls.Add(this.label45);
            this.panel1.Controls.Add(this.label46);
            this.panel1.Controls.Add(this.weatherBar);
            this.panel1.Font = null;
            this.panel1.Name = "panel1";
            this.expertToolTip.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip"));
            // 
            // label44
            // 
            this.label44.AccessibleDescription = null;
            this.label44.AccessibleName = null;
            resources.ApplyResources(this.label44, "label44");
            this.label44.Font = null;
            this.label44.Name = "label44";
            this.expertToolTip.SetToolTip(this.label44, resources.GetString("label44.ToolTip"));
            // 
            // label45
            // 
            this.label45.AccessibleDescription = null;
            this.label45.AccessibleName = null;
            resources.ApplyResources(this.label45, "label45");
            this.label45.Name = "label45";
            this.expertToolTip.SetToolTip(this.label45, resources.GetString("label45.ToolTip"));
            // 
            // label46
            // 
            this.label46.AccessibleDescription = null;
            this.label46.AccessibleName = null;
            resources.ApplyResources(this.label46, "label46");
            this.label46.Name = "label46";
            this.expertToolTip.SetToolTip(this.label46, resources.GetString("label46.ToolTip"));
            // 
            // panel2
            // 
            this.panel2.AccessibleDescription = null;
            this.panel2.AccessibleName = null;
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.BackgroundImage = null;
            this.panel2.Controls.Add(this.label47);
            this.panel2.Controls.Add(this.label48);
            this.panel2.Controls.Add(this.label49);
            this.panel2.Controls.Add(this.extraTrainsBar);
            this.panel2.Font = null;
            this.panel2.Name = "panel2";
            this.expertToolTip.SetToolTip(this.panel2, resources.GetString("panel2.ToolTip"));
            // 
            // label47
            // 
            this.label47.AccessibleDescription = null;
            this.label47.AccessibleName = null;
            resources.ApplyResources(this.label47, "label47");
            this.label47.Font = null;
            this.label47.Name = "label47";
            this.expertToolTip.SetToolTip(this.label47, resources.GetString("label47.ToolTip"));
            // 
            // label48
            // 
            this.label48.AccessibleDescription = null;
            this.label48.AccessibleName = null;
            resources.ApplyResources(this.label48, "label48");
            this.label48.Name = "label48";
            this.expertToolTip.SetToolTip(this.label48, resources.GetString("label48.ToolTip"));
            // 
            // label49
            // 
            this.label49.AccessibleDescription = null;
            this.label49.AccessibleName = null;
            resources.ApplyResources(this.label49, "label49");
            this.label49.Name = "label49";
            this.expertToolTip.SetToolTip(this.label49, resources.GetString("label49.ToolTip"));
            // 
            // irregularitiesPanel
            // 
            this.irregularitiesPanel.AccessibleDescription = null;
            this.irregularitiesPanel.AccessibleName = null;
            resources.ApplyResources(this.irregularitiesPanel, "irregularitiesPanel");
            this.irregularitiesPanel.BackgroundImage = null;
            this.irregularitiesPanel.Controls.Add(this.label24);
            this.irregularitiesPanel.Controls.Add(this.label25);
            this.irregularitiesPanel.Controls.Add(this.label26);
            this.irregularitiesPanel.Controls.Add(this.irregularitiesBar);
            this.irregularitiesPanel.Font = null;
            this.irregularitiesPanel.Name = "irregularitiesPanel";
            this.expertToolTip.SetToolTip(this.irregularitiesPanel, resources.GetString("irregularitiesPanel.ToolTip"));
            // 
            // label24
            // 
            this.label24.AccessibleDescription = null;
            this.label24.AccessibleName = null;
            resources.ApplyResources(this.label24, "label24");
            this.label24.Font = null;
            this.label24.Name = "label24";
            this.expertToolTip.SetToolTip(this.label24, resources.GetString("label24.ToolTip"));
            // 
            // label25
            // 
            this.label25.AccessibleDescription = null;
            this.label25.AccessibleName = null;
            resources.ApplyResources(this.label25, "label25");
            this.label25.Name = "label25";
            this.expertToolTip.SetToolTip(this.label25, resources.GetString("label25.ToolTip"));
            // 
            // label26
            // 
            this.label26.AccessibleDescription = null;
            this.label26.AccessibleName = null;
            resources.ApplyResources(this.label26, "label26");
            this.label26.Name = "label26";
            this.expertToolTip.SetToolTip(this.label26, resources.GetString("label26.ToolTip"));
            // 
            // stationDwellingPanel
            // 
            this.stationDwellingPanel.AccessibleDescription = null;
            this.stationDwellingPanel.AccessibleName = null;
            resources.ApplyResources(this.stationDwellingPanel, "stationDwellingPanel");
            this.stationDwellingPanel.BackgroundImage = null;
            this.stationDwellingPanel.Controls.Add(this.label21);
            this.stationDwellingPanel.Controls.Add(this.label22);
            this.stationDwellingPanel.Controls.Add(this.label23);
            this.stationDwellingPanel.Controls.Add(this.stationDwellingBar);
            this.stationDwellingPanel.Font = null;
            this.stationDwellingPanel.Name = "stationDwellingPanel";
            this.expertToolTip.SetToolTip(this.stationDwellingPanel, resources.GetString("stationDwellingPanel.ToolTip"));
            // 
            // label21
            // 
            this.label21.AccessibleDescription = null;
            this.label21.AccessibleName = null;
            resources.ApplyResources(this.label21, "label21");
            this.label21.Font = null;
            this.label21.Name = "label21";
            this.expertToolTip.SetToolTip(this.label21, resources.GetString("label21.ToolTip"));
            // 
            // label22
            // 
            this.label22.AccessibleDescription = null;
            this.label22.AccessibleName = null;
            resources.ApplyResources(this.label22, "label22");
            this.label22.Name = "label22";
            this.expertToolTip.SetToolTip(this.label22, resources.GetString("label22.ToolTip"));
            // 
            // label23
            // 
            this.label23.AccessibleDescription = null;
            this.label23.AccessibleName = null;
            resources.ApplyResources(this.label23, "label23");
            this.label23.Name = "label23";
            this.expertToolTip.SetToolTip(this.label23, resources.GetString("label23.ToolTip"));
            // 
            // switchGreasingPanel
            // 
            this.switchGreasingPanel.AccessibleDescription = null;
            this.switchGreasingPanel.AccessibleName = null;
            resources.ApplyResources(this.switchGreasingPanel, "switchGreasingPanel");
            this.switchGreasingPanel.BackgroundImage = null;
            this.switchGreasingPanel.Controls.Add(this.label15);
            this.switchGreasingPanel.Controls.Add(this.label17);
            this.switchGreasingPanel.Controls.Add(this.label18);
            this.switchGreasingPanel.Controls.Add(this.switchGreasingBar);
            this.switchGreasingPanel.Font = null;
            this.switchGreasingPanel.Name = "switchGreasingPanel";
            this.expertToolTip.SetToolTip(this.switchGreasingPanel, resources.GetString("switchGreasingPanel.ToolTip"));
            // 
            // label15
            // 
            this.label15.AccessibleDescription = null;
            this.label15.AccessibleName = null;
            resources.ApplyResources(this.label15, "label15");
            this.label15.Font = null;
            this.label15.Name = "label15";
            this.expertToolTip.SetToolTip(this.label15, resources.GetString("label15.ToolTip"));
            // 
            // label17
            // 
            this.label17.AccessibleDescription = null;
            this.label17.AccessibleName = null;
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            this.expertToolTip.SetToolTip(this.label17, resources.GetString("label17.ToolTip"));
            // 
            // label18
            // 
            this.label18.AccessibleDescription = null;
            this.label18.AccessibleName = null;
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            this.expertToolTip.SetToolTip(this.label18, resources.GetString("label18.ToolTip"));
            // 
            // engineeringWorksPanel
            // 
            this.engineeringWorksPanel.AccessibleDescription = null;
            this.engineeringWorksPanel.AccessibleName = null;
            resources.ApplyResources(this.engineeringWorksPanel, "engineeringWorksPanel");
            this.engineeringWorksPanel.BackgroundImage = null;
            this.engineeringWorksPanel.Controls.Add(this.label20);
            this.engineeringWorksPanel.Controls.Add(this.label27);
            this.engineeringWorksPanel.Controls.Add(this.label28);
            this.engineeringWorksPanel.Controls.Add(this.engineeringWorksBar);
            this.engineeringWorksPanel.Font = null;
            this.engineeringWorksPanel.Name = "engineeringWorksPanel";
            this.expertToolTip.SetToolTip(this.engineeringWorksPanel, resources.GetString("engineeringWorksPanel.ToolTip"));
            // 
            // label20
            // 
            this.label20.AccessibleDescription = null;
            this.label20.AccessibleName = null;
            resources.ApplyResources(this.label20, "label20");
            this.label20.Font = null;
            this.label20.Name = "label20";
            this.expertToolTip.SetToolTip(this.label20, resources.GetString("label20.ToolTip"));
            // 
            // label27
            // 
            this.label27.AccessibleDescription = null;
            this.label27.AccessibleName = null;
            resources.ApplyResources(this.label27, "label27");
            this.label27.Name = "label27";
            this.expertToolTip.SetToolTip(this.label27, resources.GetString("label27.ToolTip"));
            // 
            // label28
            // 
            this.label28.AccessibleDescription = null;
            this.label28.AccessibleName = null;
            resources.ApplyResources(this.label28, "label28");
            this.label28.Name = "label28";
            this.expertToolTip.SetToolTip(this.label28, resources.GetString("label28.ToolTip"));
            // 
            // label16
            // 
            this.label16.AccessibleDescription = null;
            this.label16.AccessibleName = null;
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            this.expertToolTip.SetToolTip(this.label16, resources.GetString("label16.ToolTip"));
            // 
            // languagePanel
            // 
            this.languagePanel.AccessibleDescription = null;
            this.languagePanel.AccessibleName = null;
            resources.ApplyResources(this.languagePanel, "languagePanel");
            this.languagePanel.BackgroundImage = null;
            this.languagePanel.Controls.Add(this.label14);
            this.languagePanel.Controls.Add(this.languageCombo);
            this.languagePanel.Controls.Add(this.label19);
            this.languagePanel.Font = null;
            this.languagePanel.Name = "languagePanel";
            this.expertToolTip.SetToolTip(this.languagePanel, resources.GetString("languagePanel.ToolTip"));
            // 
            // label14
            // 
            this.label14.AccessibleDescription = null;
            this.label14.AccessibleName = null;
            resources.ApplyResources(this.label14, "label14");
            this.label14.Font = null;
            this.label14.Name = "label14";
            this.expertToolTip.SetToolTip(this.label14, resources.GetString("label14.ToolTip"));
            // 
            // languageCombo
            // 
            this.languageCombo.AccessibleDescription = null;
            this.languageCombo.AccessibleName = null;
            resources.ApplyResources(this.languageCombo, "languageCombo");
            this.languageCombo.BackgroundImage = null;
            this.languageCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.languageCombo.Font = null;
            this.languageCombo.FormattingEnabled = true;
            this.languageCombo.Name = "languageCombo";
            this.expertToolTip.SetToolTip(this.languageCombo, resources.GetString("languageCombo.ToolTip"));
            this.languageCombo.SelectedIndexChanged += new System.EventHandler(this.languageCombo_SelectedIndexChanged);
            // 
            // label19
            // 
            this.label19.AccessibleDescription = null;
            this.label19.AccessibleName = null;
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            this.expertToolTip.SetToolTip(this.label19, resources.GetString("label19.ToolTip"));
            // 
            // soundPanel
            // 
            this.soundPanel.AccessibleDescription = null;
            this.soundPanel.AccessibleName = null;
            resources.ApplyResources(this.soundPanel, "soundPanel");
            this.soundPanel.BackgroundImage = null;
            this.soundPanel.Controls.Add(this.test);
            this.soundPanel.Controls.Add(this.label43);
            this.soundPanel.Controls.Add(this.DXSoundInfo);
            this.soundPanel.Controls.Add(this.label13);
            this.soundPanel.Controls.Add(this.muteBox);
            this.soundPanel.Controls.Add(this.label12);
            this.soundPanel.Controls.Add(this.label11);
            this.soundPanel.Controls.Add(this.label10);
            this.soundPanel.Controls.Add(this.volumeBar);
            this.soundPanel.Controls.Add(this.label7);
            this.soundPanel.Controls.Add(this.soundDevices);
            this.soundPanel.Controls.Add(this.label9);
            this.soundPanel.Font = null;
            this.soundPanel.Name = "soundPanel";
            this.expertToolTip.SetToolTip(this.soundPanel, resources.GetString("soundPanel.ToolTip"));
            // 
            // test
            // 
            this.test.AccessibleDescription = null;
            this.test.AccessibleName = null;
            resources.ApplyResources(this.test, "test");
            this.test.BackgroundImage = null;
            this.test.Font = null;
            this.test.Name = "test";
            this.expertToolTip.SetToolTip(this.test, resources.GetString("test.ToolTip"));
            this.test.UseVisualStyleBackColor = true;
            this.test.Click += new System.EventHandler(this.test_Click);
            // 
            // label43
            // 
            this.label43.AccessibleDescription = null;
            this.label43.AccessibleName = null;
            resources.ApplyResources(this.label43, "label43");
            this.label43.Font = null;
            this.label43.Name = "label43";
            this.expertToolTip.SetToolTip(this.label43, resources.GetString("label43.ToolTip"));
            // 
            // DXSoundInfo
            // 
            this.DXSoundInfo.AccessibleDescription = null;
            this.DXSoundInfo.AccessibleName = null;
            resources.ApplyResources(this.DXSoundInfo, "DXSoundInfo");
            this.DXSoundInfo.BackColor = System.Drawing.SystemColors.Window;
            this.DXSoundInfo.BackgroundImage = null;
            this.DXSoundInfo.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.DXSoundInfo.Font = null;
            this.DXSoundInfo.Name = "DXSoundInfo";
            this.DXSoundInfo.ReadOnly = true;
            this.expertToolTip.SetToolTip(this.DXSoundInfo, resources.GetString("DXSoundInfo.ToolTip"));
            // 
            // label13
            // 
            this.label13.AccessibleDescription = null;
            this.label13.AccessibleName = null;
            resources.ApplyResources(this.label13, "label13");
            this.label13.Font = null;
            this.label13.Name = "label13";
            this.expertToolTip.SetToolTip(this.label13, resources.GetString("label13.ToolTip"));
            // 
            // muteBox
            // 
            this.muteBox.AccessibleDescription = null;
            this.muteBox.AccessibleName = null;
            resources.ApplyResources(this.muteBox, "muteBox");
            this.muteBox.BackgroundImage = null;
            this.muteBox.Font = null;
            this.muteBox.Name = "muteBox";
            this.expertToolTip.SetToolTip(this.muteBox, resources.GetString("muteBox.ToolTip"));
            this.muteBox.UseVisualStyleBackColor = true;
            this.muteBox.CheckedChanged += new System.EventHandler(this.muteBox_CheckedChanged);
            // 
            // label12
            // 
            this.label12.AccessibleDescription = null;
            this.label12.AccessibleName = null;
            resources.ApplyResources(this.label12, "label12");
            this.label12.Font = null;
            this.label12.Name = "label12";
            this.expertToolTip.SetToolTip(this.label12, resources.GetString("label12.ToolTip"));
            // 
            // label11
            // 
            this.label11.AccessibleDescription = null;
            this.label11.AccessibleName = null;
            resources.ApplyResources(this.label11, "label11");
            this.label11.Font = null;
            this.label11.Name = "label11";
            this.expertToolTip.SetToolTip(this.label11, resources.GetString("label11.ToolTip"));
            // 
            // label10
            // 
            this.label10.AccessibleDescription = null;
            this.label10.AccessibleName = null;
            resources.ApplyResources(this.label10, "label10");
            this.label10.Font = null;
            this.label10.Name = "label10";
            this.expertToolTip.SetToolTip(this.label10, resources.GetString("label10.ToolTip"));
            // 
            // label7
            // 
            this.label7.AccessibleDescription = null;
            this.label7.AccessibleName = null;
            resources.ApplyResources(this.label7, "label7");
            this.label7.Font = null;
            this.label7.Name = "label7";
            this.expertToolTip.SetToolTip(this.label7, resources.GetString("label7.ToolTip"));
            // 
            // soundDevices
            // 
            this.soundDevices.AccessibleDescription = null;
            this.soundDevices.AccessibleName = null;
            resources.ApplyResources(this.soundDevices, "soundDevices");
            this.soundDevices.BackgroundImage = null;
            this.soundDevices.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.soundDevices.Font = null;
            this.soundDevices.FormattingEnabled = true;
            this.soundDevices.Name = "soundDevices";
            this.expertToolTip.SetToolTip(this.soundDevices, resources.GetString("soundDevices.ToolTip"));
            this.soundDevices.SelectedIndexChanged += new System.EventHandler(this.soundDevices_SelectedIndexChanged);
            // 
            // label9
            // 
            this.label9.AccessibleDescription = null;
            this.label9.AccessibleName = null;
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            this.expertToolTip.SetToolTip(this.label9, resources.GetString("label9.ToolTip"));
            // 
            // savingAndLoadingPanel
            // 
            this.savingAndLoadingPanel.AccessibleDescription = null;
            this.savingAndLoadingPanel.AccessibleName = null;
            resources.ApplyResources(this.savingAndLoadingPanel, "savingAndLoadingPanel");
            this.savingAndLoadingPanel.BackgroundImage = null;
            this.savingAndLoadingPanel.Controls.Add(this.label6);
            this.savingAndLoadingPanel.Controls.Add(this.browseSaveLocation);
            this.savingAndLoadingPanel.Controls.Add(this.savelocationBox);
            this.savingAndLoadingPanel.Controls.Add(this.label8);
            this.savingAndLoadingPanel.Font = null;
            this.savingAndLoadingPanel.Name = "savingAndLoadingPanel";
            this.expertToolTip.SetToolTip(this.savingAndLoadingPanel, resources.GetString("savingAndLoadingPanel.ToolTip"));
            // 
            // label6
            // 
            this.label6.AccessibleDescription = null;
            this.label6.AccessibleName = null;
            resources.ApplyResources(this.label6, "label6");
            this.label6.Font = null;
            this.label6.Name = "label6";
            this.expertToolTip.SetToolTip(this.label6, resources.GetString("label6.ToolTip"));
            // 
            // browseSaveLocation
            // 
            this.browseSaveLocation.AccessibleDescription = null;
            this.browseSaveLocation.AccessibleName = null;
            resources.ApplyResources(this.browseSaveLocation, "browseSaveLocation");
            this.browseSaveLocation.BackgroundImage = null;
            this.browseSaveLocation.Font = null;
            this.browseSaveLocation.Name = "browseSaveLocation";
            this.expertToolTip.SetToolTip(this.browseSaveLocation, resources.GetString("browseSaveLocation.ToolTip"));
            this.browseSaveLocation.UseVisualStyleBackColor = true;
            this.browseSaveLocation.Click += new System.EventHandler(this.browseSaveLocation_Click);
            // 
            // savelocationBox
            // 
            this.savelocationBox.AccessibleDescription = null;
            this.savelocationBox.AccessibleName = null;
            resources.ApplyResources(this.savelocationBox, "savelocationBox");
            this.savelocationBox.BackgroundImage = null;
            this.savelocationBox.Font = null;
            this.savelocationBox.Name = "savelocationBox";
            this.expertToolTip.SetToolTip(this.savelocationBox, resources.GetString("savelocationBox.ToolTip"));
            this.savelocationBox.TextChanged += new System.EventHandler(this.savelocationBox_TextChanged);
            // 
            // label8
            // 
            this.label8.AccessibleDescription = null;
            this.label8.AccessibleName = null;
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            this.expertToolTip.SetToolTip(this.label8, resources.GetString("label8.ToolTip"));
            // 
            // startTimePanel
            // 
            this.startTimePanel.AccessibleDescription = null;
            this.startTimePanel.AccessibleName = null;
            resources.ApplyResources(this.startTimePanel, "startTimePanel");
            this.startTimePanel.BackgroundImage = null;
            this.startTimePanel.Controls.Add(this.dateTimeCalendar);
            this.startTimePanel.Controls.Add(this.label5);
            this.startTimePanel.Controls.Add(this.minuteUpDown);
            this.startTimePanel.Controls.Add(this.label3);
            this.startTimePanel.Controls.Add(this.hourUpDown);
            this.startTimePanel.Controls.Add(this.label4);
            this.startTimePanel.Font = null;
            this.startTimePanel.Name = "startTimePanel";
            this.expertToolTip.SetToolTip(this.startTimePanel, resources.GetString("startTimePanel.ToolTip"));
            // 
            // dateTimeCalendar
            // 
            this.dateTimeCalendar.AccessibleDescription = null;
            this.dateTimeCalendar.AccessibleName = null;
            resources.ApplyResources(this.dateTimeCalendar, "dateTimeCalendar");
            this.dateTimeCalendar.BackgroundImage = null;
            this.dateTimeCalendar.Font = null;
            this.dateTimeCalendar.Name = "dateTimeCalendar";
            this.expertToolTip.SetToolTip(this.dateTimeCalendar, resources.GetString("dateTimeCalendar.ToolTip"));
            this.dateTimeCalendar.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.dateTimeCalendar_DateChanged);
            // 
            // label5
            // 
            this.label5.AccessibleDescription = null;
            this.label5.AccessibleName = null;
            resources.ApplyResources(this.label5, "label5");
            this.label5.Font = null;
            this.label5.Name = "label5";
            this.expertToolTip.SetToolTip(this.label5, resources.GetString("label5.ToolTip"));
            // 
            // minuteUpDown
            // 
            this.minuteUpDown.AccessibleDescription = null;
            this.minuteUpDown.AccessibleName = null;
            resources.ApplyResources(this.minuteUpDown, "minuteUpDown");
            this.minuteUpDown.Name = "minuteUpDown";
            this.expertToolTip.SetToolTip(this.minuteUpDown, resources.GetString("minuteUpDown.ToolTip"));
            this.minuteUpDown.ValueChanged += new System.EventHandler(this.minuteUpDown_ValueChanged);
            // 
            // label3
            // 
            this.label3.AccessibleDescription = null;
            this.label3.AccessibleName = null;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Font = null;
            this.label3.Name = "label3";
            this.expertToolTip.SetToolTip(this.label3, resources.GetString("label3.ToolTip"));
            // 
            // hourUpDown
            // 
            this.hourUpDown.AccessibleDescription = null;
            this.hourUpDown.AccessibleName = null;
            resources.ApplyResources(this.hourUpDown, "hourUpDown");
            this.hourUpDown.Name = "hourUpDown";
            this.expertToolTip.SetToolTip(this.hourUpDown, resources.GetString("hourUpDown.ToolTip"));
            this.hourUpDown.ValueChanged += new System.EventHandler(this.hourUpDown_ValueChanged);
            // 
            // label4
            // 
            this.label4.AccessibleDescription = null;
            this.label4.AccessibleName = null;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            this.expertToolTip.SetToolTip(this.label4, resources.GetString("label4.ToolTip"));
            // 
            // simulationPanel
            // 
            this.simulationPanel.AccessibleDescription = null;
            this.simulationPanel.AccessibleName = null;
            resources.ApplyResources(this.simulationPanel, "simulationPanel");
            this.simulationPanel.BackgroundImage = null;
            this.simulationPanel.Controls.Add(this.timeTableGroupBox);
            this.simulationPanel.Controls.Add(this.simulationShowSettingsCheckBox);
            this.simulationPanel.Controls.Add(this.label1);
            this.simulationPanel.Font = null;
            this.simulationPanel.Name = "simulationPanel";
            this.expertToolTip.SetToolTip(this.simulationPanel, resources.GetString("simulationPanel.ToolTip"));
            // 
            // timeTableGroupBox
            // 
            this.timeTableGroupBox.AccessibleDescription = null;
            this.timeTableGroupBox.AccessibleName = null;
            resources.ApplyResources(this.timeTableGroupBox, "timeTableGroupBox");
            this.timeTableGroupBox.BackgroundImage = null;
            this.timeTableGroupBox.Controls.Add(this.label50);
            this.timeTableGroupBox.Controls.Add(this.timeTablePathBrowse);
            this.timeTableGroupBox.Controls.Add(this.timeTablePathBox);
            this.timeTableGroupBox.Controls.Add(this.timetableAskWhileLoadingSimulation);
            this.timeTableGroupBox.Controls.Add(this.label2);
            this.timeTableGroupBox.Controls.Add(this.timetableBrowse);
            this.timeTableGroupBox.Controls.Add(this.timetableLocationBox);
            this.timeTableGroupBox.Font = null;
            this.timeTableGroupBox.Name = "timeTableGroupBox";
            this.timeTableGroupBox.TabStop = false;
            this.expertToolTip.SetToolTip(this.timeTableGroupBox, resources.GetString("timeTableGroupBox.ToolTip"));
            // 
            // label50
            // 
            this.label50.AccessibleDescription = null;
            this.label50.AccessibleName = null;
            resources.ApplyResources(this.label50, "label50");
            this.label50.Font = null;
            this.label50.Name = "label50";
            this.expertToolTip.SetToolTip(this.label50, resources.GetString("label50.ToolTip"));
            // 
            // timeTablePathBrowse
            // 
            this.timeTablePathBrowse.AccessibleDescription = null;
            this.timeTablePathBrowse.AccessibleName = null;
            resources.ApplyResources(this.timeTablePathBrowse, "timeTablePathBrowse");
            this.timeTablePathBrowse.BackgroundImage = null;
            this.timeTablePathBrowse.Font = null;
            this.timeTablePathBrowse.Name = "timeTablePathBrowse";
            this.expertToolTip.SetToolTip(this.timeTablePathBrowse, resources.GetString("timeTablePathBrowse.ToolTip"));
            this.timeTablePathBrowse.UseVisualStyleBackColor = true;
            this.timeTablePathBrowse.Click += new System.EventHandler(this.timeTablePathBrowse_Click);
            // 
            // timeTablePathBox
            // 
            this.timeTablePathBox.AccessibleDescription = null;
            this.timeTablePathBox.AccessibleName = null;
            resources.ApplyResources(this.timeTablePathBox, "timeTablePathBox");
            this.timeTablePathBox.BackgroundImage = null;
            this.timeTablePathBox.Font = null;
            this.timeTablePathBox.Name = "timeTablePathBox";
            this.expertToolTip.SetToolTip(this.timeTablePathBox, resources.GetString("timeTablePathBox.ToolTip"));
            this.timeTablePathBox.TextChanged += new System.EventHandler(this.timeTablePathBox_TextChanged);
            // 
            // timetableAskWhileLoadingSimulation
            // 
            this.timetableAskWhileLoadingSimulation.AccessibleDescription = null;
            this.timetableAskWhileLoadingSimulation.AccessibleName = null;
            resources.ApplyResources(this.timetableAskWhileLoadingSimulation, "timetableAskWhileLoadingSimulation");
            this.timetableAskWhileLoadingSimulation.BackgroundImage = null;
            this.timetableAskWhileLoadingSimulation.Font = null;
            this.timetableAskWhileLoadingSimulation.Name = "timetableAskWhileLoadingSimulation";
            this.expertToolTip.SetToolTip(this.timetableAskWhileLoadingSimulation, resources.GetString("timetableAskWhileLoadingSimulation.ToolTip"));
            this.timetableAskWhileLoadingSimulation.UseVisualStyleBackColor = true;
            this.timetableAskWhileLoadingSimulation.CheckedChanged += new System.EventHandler(this.timetableAskWhileLoadingSimulation_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AccessibleDescription = null;
            this.label2.AccessibleName = null;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Font = null;
            this.label2.Name = "label2";
            this.expertToolTip.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
            // 
            // timetableBrowse
            // 
            this.timetableBrowse.AccessibleDescription = null;
            this.timetableBrowse.AccessibleName = null;
            resources.ApplyResources(this.timetableBrowse, "timetableBrowse");
            this.timetableBrowse.BackgroundImage = null;
            this.timetableBrowse.Font = null;
            this.timetableBrowse.Name = "timetableBrowse";
            this.expertToolTip.SetToolTip(this.timetableBrowse, resources.GetString("timetableBrowse.ToolTip"));
            this.timetableBrowse.UseVisualStyleBackColor = true;
            this.timetableBrowse.Click += new System.EventHandler(this.timetableBrowse_Click);
            // 
            // timetableLocationBox
            // 
            this.timetableLocationBox.AccessibleDescription = null;
            this.timetableLocationBox.AccessibleName = null;
            resources.ApplyResources(this.timetableLocationBox, "timetableLocationBox");
            this.timetableLocationBox.BackgroundImage = null;
            this.timetableLocationBox.Font = null;
            this.timetableLocationBox.Name = "timetableLocationBox";
            this.expertToolTip.SetToolTip(this.timetableLocationBox, resources.GetString("timetableLocationBox.ToolTip"));
            this.timetableLocationBox.TextChanged += new System.EventHandler(this.timetableLocationBox_TextChanged);
            // 
            // simulationShowSettingsCheckBox
            // 
            this.simulationShowSettingsCheckBox.AccessibleDescription = null;
            this.simulationShowSettingsCheckBox.AccessibleName = null;
            resources.ApplyResources(this.simulationShowSettingsCheckBox, "simulationShowSettingsCheckBox");
            this.simulationShowSettingsCheckBox.BackgroundImage = null;
            this.simulationShowSettingsCheckBox.Font = null;
            this.simulationShowSettingsCheckBox.Name = "simulationShowSettingsCheckBox";
            this.expertToolTip.SetToolTip(this.simulationShowSettingsCheckBox, resources.GetString("simulationShowSettingsCheckBox.ToolTip"));
            this.simulationShowSettingsCheckBox.UseVisualStyleBackColor = true;
            this.simulationShowSettingsCheckBox.CheckedChanged += new System.EventHandler(this.simulationShowSettingsCheckBox_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.expertToolTip.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
            // 
            // settingsTree
            // 
            this.settingsTree.AccessibleDescription = null;
            this.settingsTree.AccessibleName = null;
            resources.ApplyResources(this.settingsTree, "settingsTree");
            this.settingsTree.BackgroundImage = null;
            this.settingsTree.Font = null;
            this.settingsTree.Name = "settingsTree";
            this.settingsTree.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            ((System.Windows.Forms.TreeNode)(resources.GetObject("settingsTree.Nodes"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("settingsTree.Nodes1"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("settingsTree.Nodes2"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("settingsTree.Nodes3"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("settingsTree.Nodes4"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("settingsTree.Nodes5"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("settingsTree.Nodes6")))});
            this.expertToolTip.SetToolTip(this.settingsTree, resources.GetString("settingsTree.ToolTip"));
            this.settingsTree.MouseClick += new System.Windows.Forms.MouseEventHandler(this.settingsTree_MouseClick);
            this.settingsTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.settingsTree_AfterSelect);
            this.settingsTree.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.settingsTree_BeforeSelect);
            // 
            // cancelButton
            // 
            this.cancelButton.AccessibleDescription = null;
            this.cancelButton.AccessibleName = null;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.BackgroundImage = null;
            this.cancelButton.Font = null;
            this.cancelButton.Name = "cancelButton";
            this.expertToolTip.SetToolTip(this.cancelButton, resources.GetString("cancelButton.ToolTip"));
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // button1
            // 
            this.button1.AccessibleDescription = null;
            this.button1.AccessibleName = null;
            resources.ApplyResources(this.button1, "button1");
            this.button1.BackgroundImage = null;
            this.button1.Font = null;
            this.button1.Name = "button1";
            this.expertToolTip.SetToolTip(this.button1, resources.GetString("button1.ToolTip"));
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // expertToolTip
            // 
            this.expertToolTip.AutomaticDelay = 200;
            this.expertToolTip.AutoPopDelay = 2000000;
            this.expertToolTip.InitialDelay = 1200;
            this.expertToolTip.IsBalloon = true;
            this.expertToolTip.ReshowDelay = 300;
            this.expertToolTip.Popup += new System.Windows.Forms.PopupEventHandler(this.expertToolTip_Popup);
            this.expertToolTip.Draw += new System.Windows.Forms.DrawToolTipEventHandler(this.expertToolTip_Draw);
            // 
            // expertScrollPanel
            // 
            this.expertScrollPanel.AccessibleDescription = null;
            this.expertScrollPanel.AccessibleName = null;
            resources.ApplyResources(this.expertScrollPanel, "expertScrollPanel");
            this.expertScrollPanel.BackgroundImage = null;
            this.expertScrollPanel.BorderColor = System.Drawing.SystemColors.ControlDark;
            this.expertScrollPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.expertScrollPanel.BorderWidth = 1;
            this.expertScrollPanel.Controls.Add(this.scrollableControl1);
            this.expertScrollPanel.Font = null;
            this.expertScrollPanel.Name = "expertScrollPanel";
            this.expertToolTip.SetToolTip(this.expertScrollPanel, resources.GetString("expertScrollPanel.ToolTip"));
            // 
            // scrollableControl1
            // 
            this.scrollableControl1.AccessibleDescription = null;
            this.scrollableControl1.AccessibleName = null;
            resources.ApplyResources(this.scrollableControl1, "scrollableControl1");
            this.scrollableControl1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.scrollableControl1.BackgroundImage = null;
            this.scrollableControl1.Controls.Add(this.flowLayoutPanel1);
            this.scrollableControl1.Font = null;
            this.scrollableControl1.Name = "scrollableControl1";
            this.expertToolTip.SetToolTip(this.scrollableControl1, resources.GetString("scrollableControl1.ToolTip"));
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AccessibleDescription = null;
            this.flowLayoutPanel1.AccessibleName = null;
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.flowLayoutPanel1.BackgroundImage = null;
            this.flowLayoutPanel1.Controls.Add(this.label52);
            this.flowLayoutPanel1.Controls.Add(this.stabledTrainsExpert);
            this.flowLayoutPanel1.Controls.Add(this.preSpawningExpert);
            this.flowLayoutPanel1.Controls.Add(this.trainLocationExpertCheck);
            this.flowLayoutPanel1.Controls.Add(this.label34);
            this.flowLayoutPanel1.Controls.Add(this.lessTimetableInfoCheck);
            this.flowLayoutPanel1.Controls.Add(this.CatenaryOptions);
            this.flowLayoutPanel1.Controls.Add(this.catenaryExpertCheck);
            this.flowLayoutPanel1.Controls.Add(this.label38);
            this.flowLayoutPanel1.Controls.Add(this.coopExpertCheck);
            this.flowLayoutPanel1.Controls.Add(this.routeToStackExpertCheck);
            this.flowLayoutPanel1.Controls.Add(this.superRouteExpertCheck);
            this.flowLayoutPanel1.Controls.Add(this.routeSetAudibleExpert);
            this.flowLayoutPanel1.Controls.Add(this.routeSetAudibleSemiExpertCheck);
            this.flowLayoutPanel1.Controls.Add(this.callOnRouteNotAutoResetCheck);
            this.flowLayoutPanel1.Controls.Add(this.label51);
            this.flowLayoutPanel1.Controls.Add(this.trainWaitingExpertCheck);
            this.flowLayoutPanel1.Controls.Add(this.CommunicationCompleteExpertCheck);
            this.flowLayoutPanel1.Controls.Add(this.offerMovingExpertCheck);
            this.flowLayoutPanel1.Controls.Add(this.communicationsAutoHideExpertCheck);
            this.flowLayoutPanel1.Controls.Add(this.conversationAutoHideExpertCheck);
            this.flowLayoutPanel1.Controls.Add(this.wrongLineOfferExpertCheck);
            this.flowLayoutPanel1.Controls.Add(this.neighbourNotifyDelayExpertCheck);
            this.flowLayoutPanel1.Controls.Add(this.ringOnceExpertCheck);
            this.flowLayoutPanel1.Controls.Add(this.altRingExpert);
            this.flowLayoutPanel1.Controls.Add(this.label53);
            this.flowLayoutPanel1.Controls.Add(this.doNotConfirmPrepOrderDeleteCheck);
            this.flowLayoutPanel1.Controls.Add(this.trainStoppedWhileGettingOrdersCheck);
            this.flowLayoutPanel1.Controls.Add(this.movementOrdersExpertCheck);
            this.flowLayoutPanel1.Controls.Add(this.staffConfirmExpert);
            this.flowLayoutPanel1.Controls.Add(this.turnaroundIgnoreExpertCheck);
            this.flowLayoutPanel1.Controls.Add(this.locationStopExpertCheck);
            this.flowLayoutPanel1.Font = null;
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.expertToolTip.SetToolTip(this.flowLayoutPanel1, resources.GetString("flowLayoutPanel1.ToolTip"));
            // 
            // label52
            // 
            this.label52.AccessibleDescription = null;
            this.label52.AccessibleName = null;
            resources.ApplyResources(this.label52, "label52");
            this.label52.Name = "label52";
            this.expertToolTip.SetToolTip(this.label52, resources.GetString("label52.ToolTip"));
            // 
            // stabledTrainsExpert
            // 
            this.stabledTrainsExpert.AccessibleDescription = null;
            this.stabledTrainsExpert.AccessibleName = null;
            resources.ApplyResources(this.stabledTrainsExpert, "stabledTrainsExpert");
            this.stabledTrainsExpert.BackgroundImage = null;
            this.stabledTrainsExpert.Font = null;
            this.stabledTrainsExpert.Name = "stabledTrainsExpert";
            this.expertToolTip.SetToolTip(this.stabledTrainsExpert, resources.GetString("stabledTrainsExpert.ToolTip"));
            this.stabledTrainsExpert.UseVisualStyleBackColor = true;
            this.stabledTrainsExpert.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.stabledTrainsExpert.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.stabledTrainsExpert.CheckedChanged += new System.EventHandler(this.stabledTrainsExpert_CheckedChanged);
            // 
            // preSpawningExpert
            // 
            this.preSpawningExpert.AccessibleDescription = null;
            this.preSpawningExpert.AccessibleName = null;
            resources.ApplyResources(this.preSpawningExpert, "preSpawningExpert");
            this.preSpawningExpert.BackgroundImage = null;
            this.preSpawningExpert.Font = null;
            this.preSpawningExpert.Name = "preSpawningExpert";
            this.expertToolTip.SetToolTip(this.preSpawningExpert, resources.GetString("preSpawningExpert.ToolTip"));
            this.preSpawningExpert.UseVisualStyleBackColor = true;
            this.preSpawningExpert.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.preSpawningExpert.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.preSpawningExpert.CheckedChanged += new System.EventHandler(this.preSpawningExpert_CheckedChanged);
            // 
            // trainLocationExpertCheck
            // 
            this.trainLocationExpertCheck.AccessibleDescription = null;
            this.trainLocationExpertCheck.AccessibleName = null;
            resources.ApplyResources(this.trainLocationExpertCheck, "trainLocationExpertCheck");
            this.trainLocationExpertCheck.BackgroundImage = null;
            this.trainLocationExpertCheck.Font = null;
            this.trainLocationExpertCheck.Name = "trainLocationExpertCheck";
            this.expertToolTip.SetToolTip(this.trainLocationExpertCheck, resources.GetString("trainLocationExpertCheck.ToolTip"));
            this.trainLocationExpertCheck.UseVisualStyleBackColor = true;
            this.trainLocationExpertCheck.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.trainLocationExpertCheck.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.trainLocationExpertCheck.CheckedChanged += new System.EventHandler(this.trainLocationExpertCheck_CheckedChanged);
            // 
            // label34
            // 
            this.label34.AccessibleDescription = null;
            this.label34.AccessibleName = null;
            resources.ApplyResources(this.label34, "label34");
            this.label34.Name = "label34";
            this.expertToolTip.SetToolTip(this.label34, resources.GetString("label34.ToolTip"));
            // 
            // lessTimetableInfoCheck
            // 
            this.lessTimetableInfoCheck.AccessibleDescription = null;
            this.lessTimetableInfoCheck.AccessibleName = null;
            resources.ApplyResources(this.lessTimetableInfoCheck, "lessTimetableInfoCheck");
            this.lessTimetableInfoCheck.BackgroundImage = null;
            this.lessTimetableInfoCheck.Font = null;
            this.lessTimetableInfoCheck.Name = "lessTimetableInfoCheck";
            this.expertToolTip.SetToolTip(this.lessTimetableInfoCheck, resources.GetString("lessTimetableInfoCheck.ToolTip"));
            this.lessTimetableInfoCheck.UseVisualStyleBackColor = true;
            this.lessTimetableInfoCheck.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.lessTimetableInfoCheck.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.lessTimetableInfoCheck.CheckedChanged += new System.EventHandler(this.lessTimetableInfoCheck_CheckedChanged);
            // 
            // CatenaryOptions
            // 
            this.CatenaryOptions.AccessibleDescription = null;
            this.CatenaryOptions.AccessibleName = null;
            resources.ApplyResources(this.CatenaryOptions, "CatenaryOptions");
            this.CatenaryOptions.Name = "CatenaryOptions";
            this.expertToolTip.SetToolTip(this.CatenaryOptions, resources.GetString("CatenaryOptions.ToolTip"));
            // 
            // catenaryExpertCheck
            // 
            this.catenaryExpertCheck.AccessibleDescription = null;
            this.catenaryExpertCheck.AccessibleName = null;
            resources.ApplyResources(this.catenaryExpertCheck, "catenaryExpertCheck");
            this.catenaryExpertCheck.BackgroundImage = null;
            this.catenaryExpertCheck.Font = null;
            this.catenaryExpertCheck.Name = "catenaryExpertCheck";
            this.expertToolTip.SetToolTip(this.catenaryExpertCheck, resources.GetString("catenaryExpertCheck.ToolTip"));
            this.catenaryExpertCheck.UseVisualStyleBackColor = true;
            this.catenaryExpertCheck.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.catenaryExpertCheck.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.catenaryExpertCheck.CheckedChanged += new System.EventHandler(this.catenaryExpertCheck_CheckedChanged);
            // 
            // label38
            // 
            this.label38.AccessibleDescription = null;
            this.label38.AccessibleName = null;
            resources.ApplyResources(this.label38, "label38");
            this.label38.Name = "label38";
            this.expertToolTip.SetToolTip(this.label38, resources.GetString("label38.ToolTip"));
            // 
            // coopExpertCheck
            // 
            this.coopExpertCheck.AccessibleDescription = null;
            this.coopExpertCheck.AccessibleName = null;
            resources.ApplyResources(this.coopExpertCheck, "coopExpertCheck");
            this.coopExpertCheck.BackgroundImage = null;
            this.coopExpertCheck.Font = null;
            this.coopExpertCheck.Name = "coopExpertCheck";
            this.expertToolTip.SetToolTip(this.coopExpertCheck, resources.GetString("coopExpertCheck.ToolTip"));
            this.coopExpertCheck.UseVisualStyleBackColor = true;
            this.coopExpertCheck.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.coopExpertCheck.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.coopExpertCheck.CheckedChanged += new System.EventHandler(this.coopExpertCheck_CheckedChanged);
            // 
            // routeToStackExpertCheck
            // 
            this.routeToStackExpertCheck.AccessibleDescription = null;
            this.routeToStackExpertCheck.AccessibleName = null;
            resources.ApplyResources(this.routeToStackExpertCheck, "routeToStackExpertCheck");
            this.routeToStackExpertCheck.BackgroundImage = null;
            this.routeToStackExpertCheck.Font = null;
            this.routeToStackExpertCheck.Name = "routeToStackExpertCheck";
            this.expertToolTip.SetToolTip(this.routeToStackExpertCheck, resources.GetString("routeToStackExpertCheck.ToolTip"));
            this.routeToStackExpertCheck.UseVisualStyleBackColor = true;
            this.routeToStackExpertCheck.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.routeToStackExpertCheck.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.routeToStackExpertCheck.CheckedChanged += new System.EventHandler(this.routeToStackExpertCheck_CheckedChanged);
            // 
            // superRouteExpertCheck
            // 
            this.superRouteExpertCheck.AccessibleDescription = null;
            this.superRouteExpertCheck.AccessibleName = null;
            resources.ApplyResources(this.superRouteExpertCheck, "superRouteExpertCheck");
            this.superRouteExpertCheck.BackgroundImage = null;
            this.superRouteExpertCheck.Font = null;
            this.superRouteExpertCheck.Name = "superRouteExpertCheck";
            this.expertToolTip.SetToolTip(this.superRouteExpertCheck, resources.GetString("superRouteExpertCheck.ToolTip"));
            this.superRouteExpertCheck.UseVisualStyleBackColor = true;
            this.superRouteExpertCheck.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.superRouteExpertCheck.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.superRouteExpertCheck.CheckedChanged += new System.EventHandler(this.superRouteExpertCheck_CheckedChanged);
            // 
            // routeSetAudibleExpert
            // 
            this.routeSetAudibleExpert.AccessibleDescription = null;
            this.routeSetAudibleExpert.AccessibleName = null;
            resources.ApplyResources(this.routeSetAudibleExpert, "routeSetAudibleExpert");
            this.routeSetAudibleExpert.BackgroundImage = null;
            this.routeSetAudibleExpert.Font = null;
            this.routeSetAudibleExpert.Name = "routeSetAudibleExpert";
            this.expertToolTip.SetToolTip(this.routeSetAudibleExpert, resources.GetString("routeSetAudibleExpert.ToolTip"));
            this.routeSetAudibleExpert.UseVisualStyleBackColor = true;
            this.routeSetAudibleExpert.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.routeSetAudibleExpert.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.routeSetAudibleExpert.CheckedChanged += new System.EventHandler(this.routeSetAudibleExpert_CheckedChanged);
            // 
            // routeSetAudibleSemiExpertCheck
            // 
            this.routeSetAudibleSemiExpertCheck.AccessibleDescription = null;
            this.routeSetAudibleSemiExpertCheck.AccessibleName = null;
            resources.ApplyResources(this.routeSetAudibleSemiExpertCheck, "routeSetAudibleSemiExpertCheck");
            this.routeSetAudibleSemiExpertCheck.BackgroundImage = null;
            this.routeSetAudibleSemiExpertCheck.Font = null;
            this.routeSetAudibleSemiExpertCheck.Name = "routeSetAudibleSemiExpertCheck";
            this.expertToolTip.SetToolTip(this.routeSetAudibleSemiExpertCheck, resources.GetString("routeSetAudibleSemiExpertCheck.ToolTip"));
            this.routeSetAudibleSemiExpertCheck.UseVisualStyleBackColor = true;
            this.routeSetAudibleSemiExpertCheck.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.routeSetAudibleSemiExpertCheck.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.routeSetAudibleSemiExpertCheck.CheckedChanged += new System.EventHandler(this.routeSetAudibleSemiExpertCheck_CheckedChanged);
            // 
            // callOnRouteNotAutoResetCheck
            // 
            this.callOnRouteNotAutoResetCheck.AccessibleDescription = null;
            this.callOnRouteNotAutoResetCheck.AccessibleName = null;
            resources.ApplyResources(this.callOnRouteNotAutoResetCheck, "callOnRouteNotAutoResetCheck");
            this.callOnRouteNotAutoResetCheck.BackgroundImage = null;
            this.callOnRouteNotAutoResetCheck.Font = null;
            this.callOnRouteNotAutoResetCheck.Name = "callOnRouteNotAutoResetCheck";
            this.expertToolTip.SetToolTip(this.callOnRouteNotAutoResetCheck, resources.GetString("callOnRouteNotAutoResetCheck.ToolTip"));
            this.callOnRouteNotAutoResetCheck.UseVisualStyleBackColor = true;
            this.callOnRouteNotAutoResetCheck.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.callOnRouteNotAutoResetCheck.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.callOnRouteNotAutoResetCheck.CheckedChanged += new System.EventHandler(this.callOnRouteNotAutoResetCheck_CheckedChanged);
            // 
            // label51
            // 
            this.label51.AccessibleDescription = null;
            this.label51.AccessibleName = null;
            resources.ApplyResources(this.label51, "label51");
            this.label51.Name = "label51";
            this.expertToolTip.SetToolTip(this.label51, resources.GetString("label51.ToolTip"));
            // 
            // trainWaitingExpertCheck
            // 
            this.trainWaitingExpertCheck.AccessibleDescription = null;
            this.trainWaitingExpertCheck.AccessibleName = null;
            resources.ApplyResources(this.trainWaitingExpertCheck, "trainWaitingExpertCheck");
            this.trainWaitingExpertCheck.BackgroundImage = null;
            this.trainWaitingExpertCheck.Font = null;
            this.trainWaitingExpertCheck.Name = "trainWaitingExpertCheck";
            this.expertToolTip.SetToolTip(this.trainWaitingExpertCheck, resources.GetString("trainWaitingExpertCheck.ToolTip"));
            this.trainWaitingExpertCheck.UseVisualStyleBackColor = true;
            this.trainWaitingExpertCheck.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.trainWaitingExpertCheck.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.trainWaitingExpertCheck.CheckedChanged += new System.EventHandler(this.trainWaitingExpertCheck_CheckedChanged);
            // 
            // CommunicationCompleteExpertCheck
            // 
            this.CommunicationCompleteExpertCheck.AccessibleDescription = null;
            this.CommunicationCompleteExpertCheck.AccessibleName = null;
            resources.ApplyResources(this.CommunicationCompleteExpertCheck, "CommunicationCompleteExpertCheck");
            this.CommunicationCompleteExpertCheck.BackgroundImage = null;
            this.CommunicationCompleteExpertCheck.Font = null;
            this.CommunicationCompleteExpertCheck.Name = "CommunicationCompleteExpertCheck";
            this.expertToolTip.SetToolTip(this.CommunicationCompleteExpertCheck, resources.GetString("CommunicationCompleteExpertCheck.ToolTip"));
            this.CommunicationCompleteExpertCheck.UseVisualStyleBackColor = true;
            this.CommunicationCompleteExpertCheck.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.CommunicationCompleteExpertCheck.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.CommunicationCompleteExpertCheck.CheckedChanged += new System.EventHandler(this.CommunicationCompleteExpertCheck_CheckedChanged);
            // 
            // offerMovingExpertCheck
            // 
            this.offerMovingExpertCheck.AccessibleDescription = null;
            this.offerMovingExpertCheck.AccessibleName = null;
            resources.ApplyResources(this.offerMovingExpertCheck, "offerMovingExpertCheck");
            this.offerMovingExpertCheck.BackgroundImage = null;
            this.offerMovingExpertCheck.Font = null;
            this.offerMovingExpertCheck.Name = "offerMovingExpertCheck";
            this.expertToolTip.SetToolTip(this.offerMovingExpertCheck, resources.GetString("offerMovingExpertCheck.ToolTip"));
            this.offerMovingExpertCheck.UseVisualStyleBackColor = true;
            this.offerMovingExpertCheck.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.offerMovingExpertCheck.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.offerMovingExpertCheck.CheckedChanged += new System.EventHandler(this.offerMovingExpertCheck_CheckedChanged);
            // 
            // communicationsAutoHideExpertCheck
            // 
            this.communicationsAutoHideExpertCheck.AccessibleDescription = null;
            this.communicationsAutoHideExpertCheck.AccessibleName = null;
            resources.ApplyResources(this.communicationsAutoHideExpertCheck, "communicationsAutoHideExpertCheck");
            this.communicationsAutoHideExpertCheck.BackgroundImage = null;
            this.communicationsAutoHideExpertCheck.Font = null;
            this.communicationsAutoHideExpertCheck.Name = "communicationsAutoHideExpertCheck";
            this.expertToolTip.SetToolTip(this.communicationsAutoHideExpertCheck, resources.GetString("communicationsAutoHideExpertCheck.ToolTip"));
            this.communicationsAutoHideExpertCheck.UseVisualStyleBackColor = true;
            this.communicationsAutoHideExpertCheck.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.communicationsAutoHideExpertCheck.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.communicationsAutoHideExpertCheck.CheckedChanged += new System.EventHandler(this.communicationsAutoHideExpertCheck_CheckedChanged);
            // 
            // conversationAutoHideExpertCheck
            // 
            this.conversationAutoHideExpertCheck.AccessibleDescription = null;
            this.conversationAutoHideExpertCheck.AccessibleName = null;
            resources.ApplyResources(this.conversationAutoHideExpertCheck, "conversationAutoHideExpertCheck");
            this.conversationAutoHideExpertCheck.BackgroundImage = null;
            this.conversationAutoHideExpertCheck.Font = null;
            this.conversationAutoHideExpertCheck.Name = "conversationAutoHideExpertCheck";
            this.expertToolTip.SetToolTip(this.conversationAutoHideExpertCheck, resources.GetString("conversationAutoHideExpertCheck.ToolTip"));
            this.conversationAutoHideExpertCheck.UseVisualStyleBackColor = true;
            this.conversationAutoHideExpertCheck.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.conversationAutoHideExpertCheck.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.conversationAutoHideExpertCheck.CheckedChanged += new System.EventHandler(this.conversationAutoHideExpertCheck_CheckedChanged);
            // 
            // wrongLineOfferExpertCheck
            // 
            this.wrongLineOfferExpertCheck.AccessibleDescription = null;
            this.wrongLineOfferExpertCheck.AccessibleName = null;
            resources.ApplyResources(this.wrongLineOfferExpertCheck, "wrongLineOfferExpertCheck");
            this.wrongLineOfferExpertCheck.BackgroundImage = null;
            this.wrongLineOfferExpertCheck.Font = null;
            this.wrongLineOfferExpertCheck.Name = "wrongLineOfferExpertCheck";
            this.expertToolTip.SetToolTip(this.wrongLineOfferExpertCheck, resources.GetString("wrongLineOfferExpertCheck.ToolTip"));
            this.wrongLineOfferExpertCheck.UseVisualStyleBackColor = true;
            this.wrongLineOfferExpertCheck.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.wrongLineOfferExpertCheck.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.wrongLineOfferExpertCheck.CheckedChanged += new System.EventHandler(this.wrongLineOfferExpertCheck_CheckedChanged);
            // 
            // neighbourNotifyDelayExpertCheck
            // 
            this.neighbourNotifyDelayExpertCheck.AccessibleDescription = null;
            this.neighbourNotifyDelayExpertCheck.AccessibleName = null;
            resources.ApplyResources(this.neighbourNotifyDelayExpertCheck, "neighbourNotifyDelayExpertCheck");
            this.neighbourNotifyDelayExpertCheck.BackgroundImage = null;
            this.neighbourNotifyDelayExpertCheck.Font = null;
            this.neighbourNotifyDelayExpertCheck.Name = "neighbourNotifyDelayExpertCheck";
            this.expertToolTip.SetToolTip(this.neighbourNotifyDelayExpertCheck, resources.GetString("neighbourNotifyDelayExpertCheck.ToolTip"));
            this.neighbourNotifyDelayExpertCheck.UseVisualStyleBackColor = true;
            this.neighbourNotifyDelayExpertCheck.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.neighbourNotifyDelayExpertCheck.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.neighbourNotifyDelayExpertCheck.CheckedChanged += new System.EventHandler(this.neighbourNotifyDelayExpertCheck_CheckedChanged);
            // 
            // ringOnceExpertCheck
            // 
            this.ringOnceExpertCheck.AccessibleDescription = null;
            this.ringOnceExpertCheck.AccessibleName = null;
            resources.ApplyResources(this.ringOnceExpertCheck, "ringOnceExpertCheck");
            this.ringOnceExpertCheck.BackgroundImage = null;
            this.ringOnceExpertCheck.Font = null;
            this.ringOnceExpertCheck.Name = "ringOnceExpertCheck";
            this.expertToolTip.SetToolTip(this.ringOnceExpertCheck, resources.GetString("ringOnceExpertCheck.ToolTip"));
            this.ringOnceExpertCheck.UseVisualStyleBackColor = true;
            this.ringOnceExpertCheck.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.ringOnceExpertCheck.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.ringOnceExpertCheck.CheckedChanged += new System.EventHandler(this.ringOnceExpertCheck_CheckedChanged);
            // 
            // altRingExpert
            // 
            this.altRingExpert.AccessibleDescription = null;
            this.altRingExpert.AccessibleName = null;
            resources.ApplyResources(this.altRingExpert, "altRingExpert");
            this.altRingExpert.BackgroundImage = null;
            this.altRingExpert.Font = null;
            this.altRingExpert.Name = "altRingExpert";
            this.expertToolTip.SetToolTip(this.altRingExpert, resources.GetString("altRingExpert.ToolTip"));
            this.altRingExpert.UseVisualStyleBackColor = true;
            this.altRingExpert.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.altRingExpert.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.altRingExpert.CheckedChanged += new System.EventHandler(this.altRingExpert_CheckedChanged);
            // 
            // label53
            // 
            this.label53.AccessibleDescription = null;
            this.label53.AccessibleName = null;
            resources.ApplyResources(this.label53, "label53");
            this.label53.Name = "label53";
            this.expertToolTip.SetToolTip(this.label53, resources.GetString("label53.ToolTip"));
            // 
            // doNotConfirmPrepOrderDeleteCheck
            // 
            this.doNotConfirmPrepOrderDeleteCheck.AccessibleDescription = null;
            this.doNotConfirmPrepOrderDeleteCheck.AccessibleName = null;
            resources.ApplyResources(this.doNotConfirmPrepOrderDeleteCheck, "doNotConfirmPrepOrderDeleteCheck");
            this.doNotConfirmPrepOrderDeleteCheck.BackgroundImage = null;
            this.doNotConfirmPrepOrderDeleteCheck.Font = null;
            this.doNotConfirmPrepOrderDeleteCheck.Name = "doNotConfirmPrepOrderDeleteCheck";
            this.expertToolTip.SetToolTip(this.doNotConfirmPrepOrderDeleteCheck, resources.GetString("doNotConfirmPrepOrderDeleteCheck.ToolTip"));
            this.doNotConfirmPrepOrderDeleteCheck.UseVisualStyleBackColor = true;
            this.doNotConfirmPrepOrderDeleteCheck.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.doNotConfirmPrepOrderDeleteCheck.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.doNotConfirmPrepOrderDeleteCheck.CheckedChanged += new System.EventHandler(this.doNotConfirmPrepOrderDeleteCheck_CheckedChanged);
            // 
            // trainStoppedWhileGettingOrdersCheck
            // 
            this.trainStoppedWhileGettingOrdersCheck.AccessibleDescription = null;
            this.trainStoppedWhileGettingOrdersCheck.AccessibleName = null;
            resources.ApplyResources(this.trainStoppedWhileGettingOrdersCheck, "trainStoppedWhileGettingOrdersCheck");
            this.trainStoppedWhileGettingOrdersCheck.BackgroundImage = null;
            this.trainStoppedWhileGettingOrdersCheck.Font = null;
            this.trainStoppedWhileGettingOrdersCheck.Name = "trainStoppedWhileGettingOrdersCheck";
            this.expertToolTip.SetToolTip(this.trainStoppedWhileGettingOrdersCheck, resources.GetString("trainStoppedWhileGettingOrdersCheck.ToolTip"));
            this.trainStoppedWhileGettingOrdersCheck.UseVisualStyleBackColor = true;
            this.trainStoppedWhileGettingOrdersCheck.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.trainStoppedWhileGettingOrdersCheck.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.trainStoppedWhileGettingOrdersCheck.CheckedChanged += new System.EventHandler(this.trainStoppedWhileGettingOrdersCheck_CheckedChanged);
            // 
            // movementOrdersExpertCheck
            // 
            this.movementOrdersExpertCheck.AccessibleDescription = null;
            this.movementOrdersExpertCheck.AccessibleName = null;
            resources.ApplyResources(this.movementOrdersExpertCheck, "movementOrdersExpertCheck");
            this.movementOrdersExpertCheck.BackgroundImage = null;
            this.movementOrdersExpertCheck.Font = null;
            this.movementOrdersExpertCheck.Name = "movementOrdersExpertCheck";
            this.expertToolTip.SetToolTip(this.movementOrdersExpertCheck, resources.GetString("movementOrdersExpertCheck.ToolTip"));
            this.movementOrdersExpertCheck.UseVisualStyleBackColor = true;
            this.movementOrdersExpertCheck.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.movementOrdersExpertCheck.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.movementOrdersExpertCheck.CheckedChanged += new System.EventHandler(this.movementOrdersExpertCheck_CheckedChanged);
            // 
            // staffConfirmExpert
            // 
            this.staffConfirmExpert.AccessibleDescription = null;
            this.staffConfirmExpert.AccessibleName = null;
            resources.ApplyResources(this.staffConfirmExpert, "staffConfirmExpert");
            this.staffConfirmExpert.BackgroundImage = null;
            this.staffConfirmExpert.Font = null;
            this.staffConfirmExpert.Name = "staffConfirmExpert";
            this.expertToolTip.SetToolTip(this.staffConfirmExpert, resources.GetString("staffConfirmExpert.ToolTip"));
            this.staffConfirmExpert.UseVisualStyleBackColor = true;
            this.staffConfirmExpert.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.staffConfirmExpert.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.staffConfirmExpert.CheckedChanged += new System.EventHandler(this.staffConfirmExpert_CheckedChanged);
            // 
            // turnaroundIgnoreExpertCheck
            // 
            this.turnaroundIgnoreExpertCheck.AccessibleDescription = null;
            this.turnaroundIgnoreExpertCheck.AccessibleName = null;
            resources.ApplyResources(this.turnaroundIgnoreExpertCheck, "turnaroundIgnoreExpertCheck");
            this.turnaroundIgnoreExpertCheck.BackgroundImage = null;
            this.turnaroundIgnoreExpertCheck.Font = null;
            this.turnaroundIgnoreExpertCheck.Name = "turnaroundIgnoreExpertCheck";
            this.expertToolTip.SetToolTip(this.turnaroundIgnoreExpertCheck, resources.GetString("turnaroundIgnoreExpertCheck.ToolTip"));
            this.turnaroundIgnoreExpertCheck.UseVisualStyleBackColor = true;
            this.turnaroundIgnoreExpertCheck.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.turnaroundIgnoreExpertCheck.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.turnaroundIgnoreExpertCheck.CheckedChanged += new System.EventHandler(this.turnaroundIgnoreExpertCheck_CheckedChanged);
            // 
            // locationStopExpertCheck
            // 
            this.locationStopExpertCheck.AccessibleDescription = null;
            this.locationStopExpertCheck.AccessibleName = null;
            resources.ApplyResources(this.locationStopExpertCheck, "locationStopExpertCheck");
            this.locationStopExpertCheck.BackgroundImage = null;
            this.locationStopExpertCheck.Font = null;
            this.locationStopExpertCheck.Name = "locationStopExpertCheck";
            this.expertToolTip.SetToolTip(this.locationStopExpertCheck, resources.GetString("locationStopExpertCheck.ToolTip"));
            this.locationStopExpertCheck.UseVisualStyleBackColor = true;
            this.locationStopExpertCheck.MouseLeave += new System.EventHandler(this.checkBox_MouseLeave);
            this.locationStopExpertCheck.MouseEnter += new System.EventHandler(this.checkBox_MouseEnter);
            this.locationStopExpertCheck.CheckedChanged += new System.EventHandler(this.locationStopExpertCheck_CheckedChanged);
            // 
            // longDelayBar
            // 
            this.longDelayBar.AccessibleDescription = null;
            this.longDelayBar.AccessibleName = null;
            resources.ApplyResources(this.longDelayBar, "longDelayBar");
            this.longDelayBar.BackColor = System.Drawing.Color.Transparent;
            this.longDelayBar.BackgroundImage = null;
            this.longDelayBar.Font = null;
            this.longDelayBar.Maximum = 100;
            this.longDelayBar.Name = "longDelayBar";
            this.longDelayBar.SmallChange = 5;
            this.longDelayBar.TickFrequency = 5;
            this.expertToolTip.SetToolTip(this.longDelayBar, resources.GetString("longDelayBar.ToolTip"));
            this.longDelayBar.Value = 5;
            this.longDelayBar.ValueChanged += new System.EventHandler(this.longDelayBar_ValueChanged);
            // 
            // mediumDelayBar
            // 
            this.mediumDelayBar.AccessibleDescription = null;
            this.mediumDelayBar.AccessibleName = null;
            resources.ApplyResources(this.mediumDelayBar, "mediumDelayBar");
            this.mediumDelayBar.BackColor = System.Drawing.Color.Transparent;
            this.mediumDelayBar.BackgroundImage = null;
            this.mediumDelayBar.Font = null;
            this.mediumDelayBar.Maximum = 100;
            this.mediumDelayBar.Name = "mediumDelayBar";
            this.mediumDelayBar.SmallChange = 5;
            this.mediumDelayBar.TickFrequency = 5;
            this.expertToolTip.SetToolTip(this.mediumDelayBar, resources.GetString("mediumDelayBar.ToolTip"));
            this.mediumDelayBar.Value = 30;
            this.mediumDelayBar.ValueChanged += new System.EventHandler(this.mediumDelayBar_ValueChanged);
            // 
            // shortDelayBar
            // 
            this.shortDelayBar.AccessibleDescription = null;
            this.shortDelayBar.AccessibleName = null;
            resources.ApplyResources(this.shortDelayBar, "shortDelayBar");
            this.shortDelayBar.BackColor = System.Drawing.Color.Transparent;
            this.shortDelayBar.BackgroundImage = null;
            this.shortDelayBar.Font = null;
            this.shortDelayBar.Maximum = 100;
            this.shortDelayBar.Name = "shortDelayBar";
            this.shortDelayBar.SmallChange = 5;
            this.shortDelayBar.TickFrequency = 5;
            this.expertToolTip.SetToolTip(this.shortDelayBar, resources.GetString("shortDelayBar.ToolTip"));
            this.shortDelayBar.Value = 50;
            this.shortDelayBar.ValueChanged += new System.EventHandler(this.shortDelayBar_ValueChanged);
            // 
            // chanceDelaysBar
            // 
            this.chanceDelaysBar.AccessibleDescription = null;
            this.chanceDelaysBar.AccessibleName = null;
            resources.ApplyResources(this.chanceDelaysBar, "chanceDelaysBar");
            this.chanceDelaysBar.BackColor = System.Drawing.Color.Transparent;
            this.chanceDelaysBar.BackgroundImage = null;
            this.chanceDelaysBar.Font = null;
            this.chanceDelaysBar.Maximum = 100;
            this.chanceDelaysBar.Name = "chanceDelaysBar";
            this.chanceDelaysBar.SmallChange = 5;
            this.chanceDelaysBar.TickFrequency = 5;
            this.expertToolTip.SetToolTip(this.chanceDelaysBar, resources.GetString("chanceDelaysBar.ToolTip"));
            this.chanceDelaysBar.ValueChanged += new System.EventHandler(this.chanceDelaysBar_ValueChanged);
            // 
            // weatherBar
            // 
            this.weatherBar.AccessibleDescription = null;
            this.weatherBar.AccessibleName = null;
            resources.ApplyResources(this.weatherBar, "weatherBar");
            this.weatherBar.BackColor = System.Drawing.Color.Transparent;
            this.weatherBar.BackgroundImage = null;
            this.weatherBar.Font = null;
            this.weatherBar.Maximum = 100;
            this.weatherBar.Name = "weatherBar";
            this.weatherBar.SmallChange = 5;
            this.weatherBar.TickFrequency = 5;
            this.expertToolTip.SetToolTip(this.weatherBar, resources.GetString("weatherBar.ToolTip"));
            this.weatherBar.ValueChanged += new System.EventHandler(this.weatherBar_ValueChanged);
            // 
            // extraTrainsBar
            // 
            this.extraTrainsBar.AccessibleDescription = null;
            this.extraTrainsBar.AccessibleName = null;
            resources.ApplyResources(this.extraTrainsBar, "extraTrainsBar");
            this.extraTrainsBar.BackColor = System.Drawing.Color.Transparent;
            this.extraTrainsBar.BackgroundImage = null;
            this.extraTrainsBar.Font = null;
            this.extraTrainsBar.Maximum = 100;
            this.extraTrainsBar.Name = "extraTrainsBar";
            this.extraTrainsBar.SmallChange = 5;
            this.extraTrainsBar.TickFrequency = 5;
            this.expertToolTip.SetToolTip(this.extraTrainsBar, resources.GetString("extraTrainsBar.ToolTip"));
            this.extraTrainsBar.ValueChanged += new System.EventHandler(this.extraTrainsBar_ValueChanged);
            // 
            // irregularitiesBar
            // 
            this.irregularitiesBar.AccessibleDescription = null;
            this.irregularitiesBar.AccessibleName = null;
            resources.ApplyResources(this.irregularitiesBar, "irregularitiesBar");
            this.irregularitiesBar.BackColor = System.Drawing.Color.Transparent;
            this.irregularitiesBar.BackgroundImage = null;
            this.irregularitiesBar.Font = null;
            this.irregularitiesBar.Maximum = 100;
            this.irregularitiesBar.Name = "irregularitiesBar";
            this.irregularitiesBar.SmallChange = 5;
            this.irregularitiesBar.TickFrequency = 5;
            this.expertToolTip.SetToolTip(this.irregularitiesBar, resources.GetString("irregularitiesBar.ToolTip"));
            this.irregularitiesBar.ValueChanged += new System.EventHandler(this.irregularitiesBar_ValueChanged);
            // 
            // stationDwellingBar
            // 
            this.stationDwellingBar.AccessibleDescription = null;
            this.stationDwellingBar.AccessibleName = null;
            resources.ApplyResources(this.stationDwellingBar, "stationDwellingBar");
            this.stationDwellingBar.BackColor = System.Drawing.Color.Transparent;
            this.stationDwellingBar.BackgroundImage = null;
            this.stationDwellingBar.Font = null;
            this.stationDwellingBar.Maximum = 100;
            this.stationDwellingBar.Name = "stationDwellingBar";
            this.stationDwellingBar.SmallChange = 5;
            this.stationDwellingBar.TickFrequency = 5;
            this.expertToolTip.SetToolTip(this.stationDwellingBar, resources.GetString("stationDwellingBar.ToolTip"));
            this.stationDwellingBar.ValueChanged += new System.EventHandler(this.stationDwellingBar_ValueChanged);
            // 
            // switchGreasingBar
            // 
            this.switchGreasingBar.AccessibleDescription = null;
            this.switchGreasingBar.AccessibleName = null;
            resources.ApplyResources(this.switchGreasingBar, "switchGreasingBar");
            this.switchGreasingBar.BackColor = System.Drawing.Color.Transparent;
            this.switchGreasingBar.BackgroundImage = null;
            this.switchGreasingBar.Font = null;
            this.switchGreasingBar.Maximum = 100;
            this.switchGreasingBar.Name = "switchGreasingBar";
            this.switchGreasingBar.SmallChange = 5;
            this.switchGreasingBar.TickFrequency = 5;
            this.expertToolTip.SetToolTip(this.switchGreasingBar, resources.GetString("switchGreasingBar.ToolTip"));
            this.switchGreasingBar.ValueChanged += new System.EventHandler(this.switchGreasingBar_ValueChanged);
            // 
            // engineeringWorksBar
            // 
            this.engineeringWorksBar.AccessibleDescription = null;
            this.engineeringWorksBar.AccessibleName = null;
            resources.ApplyResources(this.engineeringWorksBar, "engineeringWorksBar");
            this.engineeringWorksBar.BackColor = System.Drawing.Color.Transparent;
            this.engineeringWorksBar.BackgroundImage = null;
            this.engineeringWorksBar.Font = null;
            this.engineeringWorksBar.Maximum = 100;
            this.engineeringWorksBar.Name = "engineeringWorksBar";
            this.engineeringWorksBar.SmallChange = 5;
            this.engineeringWorksBar.TickFrequency = 5;
            this.expertToolTip.SetToolTip(this.engineeringWorksBar, resources.GetString("engineeringWorksBar.ToolTip"));
            this.engineeringWorksBar.ValueChanged += new System.EventHandler(this.engineeringWorksBar_ValueChanged);
            // 
            // volumeBar
            // 
            this.volumeBar.AccessibleDescription = null;
            this.volumeBar.AccessibleName = null;
            resources.ApplyResources(this.volumeBar, "volumeBar");
            this.volumeBar.BackgroundImage = null;
            this.volumeBar.Font = null;
            this.volumeBar.Maximum = 100;
            this.volumeBar.Name = "volumeBar";
            this.volumeBar.TickFrequency = 10;
            this.volumeBar.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.expertToolTip.SetToolTip(this.volumeBar, resources.GetString("volumeBar.ToolTip"));
            this.volumeBar.ValueChanged += new System.EventHandler(this.volumeBar_ValueChanged);
            // 
            // EditSettings
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.BackgroundImage = null;
            this.Controls.Add(this.button1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.settingsTree);
            this.Controls.Add(this.contentPanel);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditSettings";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.expertToolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.Load += new System.EventHandler(this.EditSettings_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.EditSettings_Paint);
            this.Activated += new System.EventHandler(this.EditSettings_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EditSettings_FormClosing);
            this.contentPanel.ResumeLayout(false);
            this.updatePanel.ResumeLayout(false);
            this.updatePanel.PerformLayout();
            this.workspacePanel.ResumeLayout(false);
            this.workspacePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.workspaceResetIcon)).EndInit();
            this.expertOptionsPanel.ResumeLayout(false);
            this.expertOptionsPanel.PerformLayout();
            this.scenarioPanel.ResumeLayout(false);
            this.scenarioPanel.PerformLayout();
            this.delaysPanel.ResumeLayout(false);
            this.delaysPanel.PerformLayout();
            this.occurrencesPanel.ResumeLayout(false);
            this.occurrencesPanel.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.irregularitiesPanel.ResumeLayout(false);
            this.irregularitiesPanel.PerformLayout();
            this.stationDwellingPanel.ResumeLayout(false);
            this.stationDwellingPanel.PerformLayout();
            this.switchGreasingPanel.ResumeLayout(false);
            this.switchGreasingPanel.PerformLayout();
            this.engineeringWorksPanel.ResumeLayout(false);
            this.engineeringWorksPanel.PerformLayout();
            this.languagePanel.ResumeLayout(false);
            this.languagePanel.PerformLayout();
            this.soundPanel.ResumeLayout(false);
            this.soundPanel.PerformLayout();
            this.savingAndLoadingPanel.ResumeLayout(false);
            this.savingAndLoadingPanel.PerformLayout();
            this.startTimePanel.ResumeLayout(false);
            this.startTimePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.minuteUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.hourUpDown)).EndInit();
            this.simulationPanel.ResumeLayout(false);
            this.simulationPanel.PerformLayout();
            this.timeTableGroupBox.ResumeLayout(false);
            this.timeTableGroupBox.PerformLayout();
            this.expertScrollPanel.ResumeLayout(false);
            this.scrollableControl1.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.longDelayBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mediumDelayBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.shortDelayBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chanceDelaysBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.weatherBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.extraTrainsBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.irregularitiesBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stationDwellingBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.switchGreasingBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.engineeringWorksBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.volumeBar)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Holds the eleven panels stacked at 0,0. settingsTree_BeforeSelect and
        /// settingsTree_AfterSelect keep at most one of them visible.
        /// </summary>
        private System.Windows.Forms.Panel contentPanel;
        /// <summary>
        /// Node Names are restored from Tag in InitForm, and the panel switching matches on those
        /// names.
        /// </summary>
        private System.Windows.Forms.TreeView settingsTree;
        private System.Windows.Forms.Button cancelButton;
        /// <summary>
        /// The button that resets, saves and closes, through button1_Click.
        /// </summary>
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Panel simulationPanel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox simulationShowSettingsCheckBox;
        private System.Windows.Forms.GroupBox timeTableGroupBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button timetableBrowse;
        private System.Windows.Forms.TextBox timetableLocationBox;
        private System.Windows.Forms.Panel startTimePanel;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.NumericUpDown minuteUpDown;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown hourUpDown;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel soundPanel;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Panel savingAndLoadingPanel;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button browseSaveLocation;
        private System.Windows.Forms.TextBox savelocationBox;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.MonthCalendar dateTimeCalendar;
        private System.Windows.Forms.Label label10;
        /// <summary>
        /// Range 0 to 100, with ticks every 10. Its value is stored as Volume and applied to the
        /// current SoundManager.
        /// </summary>
        private Common.Widgets.SuperTrackBar volumeBar;
        private System.Windows.Forms.Label label7;
        /// <summary>
        /// Items match detectedDevices by name, or hold a single placeholder when no device was
        /// found.
        /// </summary>
        private System.Windows.Forms.ComboBox soundDevices;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.CheckBox muteBox;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Panel languagePanel;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label14;
        /// <summary>
        /// A drop-down list, so only the three items added in InitLanguage can be chosen.
        /// </summary>
        private System.Windows.Forms.ComboBox languageCombo;
        private System.Windows.Forms.Panel occurrencesPanel;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Panel irregularitiesPanel;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label label26;
        private Common.Widgets.SuperTrackBar irregularitiesBar;
        private System.Windows.Forms.Panel stationDwellingPanel;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label23;
        private Common.Widgets.SuperTrackBar stationDwellingBar;
        private System.Windows.Forms.Panel switchGreasingPanel;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label18;
        private Common.Widgets.SuperTrackBar switchGreasingBar;
        private System.Windows.Forms.Panel engineeringWorksPanel;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.Label label28;
        private Common.Widgets.SuperTrackBar engineeringWorksBar;
        private System.Windows.Forms.Label label41;
        private System.Windows.Forms.Label label32;
        private Common.Widgets.SuperTrackBar longDelayBar;
        private System.Windows.Forms.Label label29;
        private Common.Widgets.SuperTrackBar mediumDelayBar;
        private System.Windows.Forms.Label label36;
        private Common.Widgets.SuperTrackBar shortDelayBar;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.Label label40;
        private System.Windows.Forms.Label label42;
        private Common.Widgets.SuperTrackBar chanceDelaysBar;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.CheckBox timetableAskWhileLoadingSimulation;
        private System.DirectoryServices.DirectoryEntry directoryEntry1;
        /// <summary>
        /// Read-only text listing the DirectX sound assemblies found by InitSound, plus a warning
        /// when either is missing.
        /// </summary>
        private System.Windows.Forms.TextBox DXSoundInfo;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.Button test;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.Label label45;
        private System.Windows.Forms.Label label46;
        private Common.Widgets.SuperTrackBar weatherBar;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label47;
        private System.Windows.Forms.Label label48;
        private System.Windows.Forms.Label label49;
        private Common.Widgets.SuperTrackBar extraTrainsBar;
        private System.Windows.Forms.Label label50;
        private System.Windows.Forms.Button timeTablePathBrowse;
        private System.Windows.Forms.TextBox timeTablePathBox;
        private System.Windows.Forms.Panel scenarioPanel;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.Button scenarioBrowse;
        private System.Windows.Forms.TextBox scenarioBox;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.Panel expertOptionsPanel;
        private System.Windows.Forms.CheckBox catenaryExpertCheck;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.CheckBox superRouteExpertCheck;
        private System.Windows.Forms.CheckBox trainWaitingExpertCheck;
        private System.Windows.Forms.Panel workspacePanel;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.CheckBox rememberWorkSpaceCheck;
        private System.Windows.Forms.Button worksSpaceReset;
        private System.Windows.Forms.PictureBox workspaceResetIcon;
        private System.Windows.Forms.Label resetNotification;
        private System.Windows.Forms.CheckBox lessTimetableInfoCheck;
        private System.Windows.Forms.CheckBox trainStoppedWhileGettingOrdersCheck;
        private System.Windows.Forms.CheckBox movementOrdersExpertCheck;
        private System.Windows.Forms.CheckBox doNotConfirmPrepOrderDeleteCheck;
        private System.Windows.Forms.CheckBox coopExpertCheck;
        private System.Windows.Forms.CheckBox routeToStackExpertCheck;
        private System.Windows.Forms.CheckBox CommunicationCompleteExpertCheck;
        private System.Windows.Forms.CheckBox staffConfirmExpert;
        private System.Windows.Forms.ScrollableControl scrollableControl1;
        private Common.Widgets.BorderPanel expertScrollPanel;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        /// <summary>
        /// A balloon tooltip component. InitExpert removes all its texts at load, so expert
        /// descriptions come from expertInfo instead.
        /// </summary>
        private System.Windows.Forms.ToolTip expertToolTip;
        private System.Windows.Forms.CheckBox stabledTrainsExpert;
        private System.Windows.Forms.CheckBox preSpawningExpert;
        /// <summary>
        /// Filled on mouse-enter of an expert check box and cleared on mouse-leave.
        /// </summary>
        private System.Windows.Forms.Label expertInfo;
        private System.Windows.Forms.Panel delaysPanel;
        private System.Windows.Forms.CheckBox offerMovingExpertCheck;
        private System.Windows.Forms.CheckBox turnaroundIgnoreExpertCheck;
        private System.Windows.Forms.CheckBox communicationsAutoHideExpertCheck;
        private System.Windows.Forms.CheckBox conversationAutoHideExpertCheck;
        private System.Windows.Forms.CheckBox wrongLineOfferExpertCheck;
        private System.Windows.Forms.CheckBox trainLocationExpertCheck;
        private System.Windows.Forms.CheckBox routeSetAudibleExpert;
        /// <summary>
        /// Enabled only while routeSetAudibleExpert is checked, once the user changes that box.
        /// </summary>
        private System.Windows.Forms.CheckBox routeSetAudibleSemiExpertCheck;
        private System.Windows.Forms.Label CatenaryOptions;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.Label label51;
        private System.Windows.Forms.Label label52;
        private System.Windows.Forms.Label label53;
        private System.Windows.Forms.CheckBox neighbourNotifyDelayExpertCheck;
        private System.Windows.Forms.CheckBox ringOnceExpertCheck;
        private System.Windows.Forms.CheckBox altRingExpert;
        private System.Windows.Forms.CheckBox locationStopExpertCheck;
        private System.Windows.Forms.CheckBox callOnRouteNotAutoResetCheck;
        private System.Windows.Forms.Panel updatePanel;
        private System.Windows.Forms.Label label54;
        private System.Windows.Forms.Label label60;
        private System.Windows.Forms.CheckBox updateCheckbox;
    }
}
