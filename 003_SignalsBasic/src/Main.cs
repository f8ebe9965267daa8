using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using SimpleSignals;
using SimpleSignals.Interlocking;
using Common.Helpers;
using System.Diagnostics;
using System.Reflection;

//  The following are required for using the WinForm console. They must also be added as references:

using System.Windows.Forms;
using System.Drawing;

namespace Signals_Basic
{
    /// <summary>
    /// Top-level MDI form that holds at most one Sim at a time in the sim field. Each lazily built
    /// tool window is constructed against the sim that exists at that moment, so End must drop all
    /// of them when that sim goes away.
    /// </summary>
    public class Main : Form
    {
        #region Variables

        #region Forms

        /// <summary>
        /// Internal, so code outside this class can read or set it; this class never assigns it
        /// after initialisation.
        /// </summary>
        internal bool newerVersionAvailable = false;      // Whether or not a newer version is available.
        /// <summary>
        /// Backing multicast delegate for the updateAvailable event; the custom add and remove
        /// accessors below combine subscribers into it and remove them from it.
        /// </summary>
        private UpdateAvailable d;                      // Delegate for updating available
        /// <summary>
        /// Declared with explicit accessors so that subscription can be made thread-safe through
        /// the Synchronized attributes, instead of relying on the default field-like event.
        /// </summary>
        public event UpdateAvailable updateAvailable
        {
            // On an instance member, MethodImplOptions.Synchronized locks on the Main instance, so
            // two threads subscribing at the same time cannot overwrite each other's combined
            // delegate.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { d += value; }
            // Uses the same lock as add, so an unsubscribe cannot race with a concurrent subscribe
            // and lose either change.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { d -= value; }
        }

        /// <summary>
        /// Passed to the scenario selection dialog and copied into sim.KeyValidated in InitNew;
        /// while false, a saved game whose timetable is not the internal one is refused during
        /// loading.
        /// </summary>
        public bool keyValidated = false;               // Whether the Activation Key has been validated and /active/
        public RegistrationData regData;                // Registration data, structure is defined below also see 'ValidateKey' below
        /// <summary>
        /// Holds one KeyErrorCodes value formatted as hexadecimal. ValidateKey clears it before it
        /// runs its checks, and when several checks fail the one tested last overwrites the others.
        /// </summary>
        public string keyErrorCode = "";                // Reasons why Activation Key is invalid
        /// <summary>
        /// Raw ASCII text of the key file as read by ValidateKey; it keeps the placeholder text
        /// until a key file has been read.
        /// </summary>
        private string keyData = "UNKNOWN";             // Raw contents of the key file

        /// <summary>
        /// Created by LoadLanguage as the final step of the constructor, so it is null before then.
        /// Handlers look up texts through it by numeric id, passing an English fallback where one
        /// is given.
        /// </summary>
        public LocalizationAgent localization;          // Allows translation into other languages

        /// <summary>
        /// Class to save and restore settings for the application
        /// </summary>
        internal SettingsSaver settingsSaver;

        /*
         *  All windows forms in Main. 
         *  Preceeded by their initialisations
         */

        public Start startForm;                                         // Splash screen
        /// <summary>
        /// Set only while ShowSettings has its modal dialog open, so that Main_Activated can raise
        /// that dialog; it is disposed and reset to null as soon as the dialog closes.
        /// </summary>
        private Signals_Basic.Forms.EditSettings settings;                // Settings form
        /// <summary>
        /// Wait form with a progress display. InitNew shows it before the sim exists, and
        /// sim_loadUpdate forwards progress to it only while it is not null. For a new sim InitNew
        /// closes it; for a loaded save FinalizeLoading closes it; End shows and closes its own
        /// instance.
        /// </summary>
        private Signals_Basic.Forms.WaitForm wf;                          // Load/unload wait form

        /// <summary>
        /// Null whenever no simulation is running. Most view-menu handlers test it and show message
        /// 60 or 61 with caption 62 instead of opening a window.
        /// </summary>
        private SimpleSignals.Simulation.Sim sim;                       // the panel

        /// <summary>
        /// Created lazily by the Logging property. End disconnects it only if it was created, so a
        /// run that never touched logging does not create a loader just to close it.
        /// </summary>
        private PluginLoader logging;
        /// <summary>
        /// Set by the -fast argument. It makes Main_Shown skip the start dialog and call
        /// InitNew(false) directly, and it is passed to sim.Load for non-scenario runs.
        /// </summary>
        private bool fastdebug = false;                                 // Development-only mode

        /// <summary>
        /// Windows created by user
        /// </summary>

        private Signals_Basic.Forms.CatenaryOverview catenaryOverviewForm;        // Holder for Catenary Overview window
        /// <summary>
        /// Built lazily on first read, using the sim current at that moment and this form as MDI
        /// parent. The setter lets a caller replace the window or clear it, after which the next
        /// read builds a new one. End sets the field to null so a later sim never receives the old
        /// sim's window.
        /// </summary>
        public Signals_Basic.Forms.CatenaryOverview CatenaryOverviewForm
        {
            get
            {
                // Tests the field rather than the property, since reading the property would
                // itself create the window.
                if (catenaryOverviewForm == null)
                {
                    catenaryOverviewForm = new Signals_Basic.Forms.CatenaryOverview(sim);
                    catenaryOverviewForm.MdiParent = this;
                }
                return catenaryOverviewForm;
            }
            set
            {
                catenaryOverviewForm = value;
            }
        }

        private Signals_Basic.Forms.MagnifierForm magnifierForm;        // Holder for Magnifier window
        /// <summary>
        /// Built lazily in the same way as the catenary overview, but has no setter. Reading it
        /// when sim is null still creates a window, with a null sim.
        /// </summary>
        public Signals_Basic.Forms.MagnifierForm MagnifierForm
        {
            get
            {
                if (magnifierForm == null)
                {
                    magnifierForm = new Signals_Basic.Forms.MagnifierForm(sim);
                    magnifierForm.MdiParent = this;
                }
                return magnifierForm;
            }
        }

        private Signals_Basic.Forms.CheatWindow cheatWindow;            // Holder for upcoming movement window
        /// <summary>
        /// Lazy like the other tool windows, but also receives this form so the window can call
        /// back into Main.
        /// </summary>
        public Signals_Basic.Forms.CheatWindow CheatWindow
        {
            get
            {
                if (cheatWindow == null)
                {
                    cheatWindow = new Signals_Basic.Forms.CheatWindow(sim, this);
                    cheatWindow.MdiParent = this;
                }
                return cheatWindow;
            }
        }

        private Signals_Basic.Forms.MovementOrdersForm movementOrders;  // Holder for movement orders window
        /// <summary>
        /// Lazy movement-orders window, built with both the sim and this form and parented as an
        /// MDI child on first read.
        /// </summary>
        public Signals_Basic.Forms.MovementOrdersForm MovementOrders
        {
            get
            {
                if (movementOrders == null)
                {
                    movementOrders = new Signals_Basic.Forms.MovementOrdersForm(sim, this);
                    movementOrders.MdiParent = this;
                }
                return movementOrders;
            }
        }

        private CatenarySwitchesForm catenarySwitchesForm;              // Holder for catenary switch window
        /// <summary>
        /// Lazy catenary switch window. The danger-label event handlers read this property, so a
        /// cursor-change event from the sim creates the window even while it stays hidden.
        /// </summary>
        public CatenarySwitchesForm CatenarySwitchesForm
        {
            get
            {
                if (catenarySwitchesForm == null)
                {
                    catenarySwitchesForm = new CatenarySwitchesForm(sim, this);
                    catenarySwitchesForm.MdiParent = this;
                }
                return catenarySwitchesForm;
            }
        }

        private Signals_Basic.Forms.PredictTheFuture futureWorks;           // Holder for engineering works and power failures
        /// <summary>
        /// Unlike the windows above, it is created only while a sim exists and returns null
        /// otherwise. sim_workAdded and the keyboard shortcuts rely on sim being set before they
        /// call it.
        /// </summary>
        public Signals_Basic.Forms.PredictTheFuture FutureWorks
        {
            get
            {
                // A null result here is the normal no-simulation case, not an error.
                if (futureWorks == null && sim != null)
                {
                    futureWorks = new Signals_Basic.Forms.PredictTheFuture("Planned Engineering Works", sim);
                    futureWorks.MdiParent = this;
                }
                return futureWorks;
            }
        }


        private NoteForm notebook;                                      // Holder for notebook
        /// <summary>
        /// Created only while a sim exists. This getter does not set MdiParent, unlike most of the
        /// other tool windows, so the notebook opens as its own top-level window.
        /// </summary>
        public NoteForm NoteBook
        {
            get
            {
                // InitNew usually creates the notebook first, right after a successful load; this
                // branch covers reads made before that point or after End has cleared the field.
                if (notebook == null && sim != null)
                {
                    notebook = new NoteForm(sim, this);
                }
                return notebook;
            }
        }

        private Signals_Basic.Forms.SalaryViewer salaryViewer;          // Holder for penalty information. 
        /// <summary>
        /// Lazy salary viewer; it returns null when there is no sim, so callers check sim first.
        /// </summary>
        public Signals_Basic.Forms.SalaryViewer SalaryViewer
        {
            get
            {
                if (salaryViewer == null && sim != null)
                {
                    salaryViewer = new Signals_Basic.Forms.SalaryViewer(sim, this);
                    salaryViewer.MdiParent = this;
                }
                return salaryViewer;
            }
        }

        private Signals_Basic.Forms.ConsistViewerForm consistViewer;    // Holder for consist viewer (graphs)
        /// <summary>
        /// Starts at (-1, -1). The ConsistViewer getter applies this value only when Valid()
        /// accepts it, and ResetConsistViewer overwrites it with the window's last position.
        /// </summary>
        private Point consistViewerLocation = new Point(-1, -1);        // In the event the consist viewer window is reset, this is its last location
        public Point ConsistViewerLocation 
        {
            get { return consistViewerLocation; }
            set { consistViewerLocation = value; }
        }
        /// <summary>
        /// Assigning null does not just clear the field: it closes and disposes the current window
        /// and remembers its position. The getter builds a window on demand and moves it back to
        /// the remembered position on every read.
        /// </summary>
        public Signals_Basic.Forms.ConsistViewerForm ConsistViewer
        {
            get
            {
                if (consistViewer == null)
                {
                    consistViewer = new Signals_Basic.Forms.ConsistViewerForm(sim);
                    consistViewer.MdiParent = this;
                }
                // Applied on each read, not only on creation, so a window the user has moved jumps
                // back to the remembered point whenever this getter runs.
                if (ConsistViewerLocation.Valid())
                {
                    consistViewer.Location = ConsistViewerLocation;
                }
                return consistViewer;
            }
            set
            {
                // Null is handled as a reset request; any other value simply replaces the held
                // window without closing the old one.
                if (value == null)
                {
                    ResetConsistViewer();
                    return;
                }
                consistViewer = value;
            }
        }
        /// <summary>
        /// Captures the position before Close, because the location cannot be read once the window
        /// is disposed. Any exception during close or dispose is swallowed.
        /// </summary>
        private void ResetConsistViewer()
        {
            try
            {
                if (consistViewer != null)
                {
                    ConsistViewerLocation = consistViewer.Location;
                    consistViewer.Close();
                    consistViewer.Dispose();
                    consistViewer = null;
                }
            }
            catch { }
        }

        #endregion

        /// <summary>
        /// Set by the -notrains argument and copied into sim.NoTrains when each sim is created.
        /// </summary>
        private bool notrains = false;                              // "No trains" simulation mode.
        /// <summary>
        /// Set by the -verbose argument.
        /// </summary>
        private bool verbose = false;                               // show debug info
        /// <summary>
        /// Set by the -spawnconfirm argument and copied into sim.SpawnConfirm when each sim is
        /// created.
        /// </summary>
        private bool spawnconfirm = false;                          // prompted before spawning

        /// <summary>
        /// Before this is true, notes sent from the comm form are stored in the notebook without
        /// showing it, which lets them appear in the briefing. It is set after the briefing dialog
        /// closes, or straight away for a loaded save, and End clears it.
        /// </summary>
        public bool BriefingShown = false;                          // whether the briefing has been run or not

        /// <summary>
        /// When the start dialog returns Exit while this is true, ShowStartScreen launches the
        /// updater before closing the main window.
        /// </summary>
        internal bool PerformUpdate = false;                        // A flag set when 'quitAndUpdateToolStripMenuItem_Click' is invoked to perform the update operation.

        #region Loading Stuff
        /// <summary>
        /// True only while LoadExisting runs after a file has been chosen. It makes InitNew take
        /// the start time and settings from the save, skip sim.Start and leave the wait form open.
        /// FinalizeLoading then closes the wait form and starts the timer.
        /// </summary>
        private bool Loading = false;
        /// <summary>
        /// Deserialized save read by InitNew for its start time, settings and timetable details,
        /// and then passed to sim.Load by LoadExisting. It is not cleared afterwards.
        /// </summary>
        private SimpleSignals.Serialization.SimLoadSave currentLoadSave = null;
        #endregion
        #region Last Saved
        private DateTime lastSaved = new DateTime();
        /// <summary>
        /// Number of blink steps per save. The indicator is inverted on even steps, so six steps
        /// give three flashes.
        /// </summary>
        private int numSaveBlinks = 6;       // number of times the damn thing blinks
        /// <summary>
        /// Counts completed blink steps and returns to zero when a blink sequence ends.
        /// </summary>
        private int currentSaveBlinks = 0;
        /// <summary>
        /// DateTime.MaxValue means idle. saveBlinkTimer_Tick acts only once the current time passes
        /// this value, and each step pushes it 200 ms ahead.
        /// </summary>
        private DateTime saveBlinkTimeTarget = DateTime.MaxValue;
        #endregion

        #region Components, Dropdowns, and Sim Variables
        /// <remarks>
        /// Required designer variable.
        /// </remarks>
        private System.ComponentModel.IContainer components;

        private ToolStripMenuItem designMenu;             // For later use
        private ToolStripMenuItem routesMenu;             // For later use
        private ToolStripStatusLabel itemLabel;
        private ToolStripMenuItem editToolStripMenuItem;
        private ToolStripMenuItem settingsToolStripMenuItem;
        private MenuStrip menuStrip1;
        /// <summary>
        /// Parent menu for the developer tools; the constructor hides it, so these items cannot be
        /// reached from the menu bar.
        /// </summary>
        private ToolStripMenuItem designToolStripMenuItem;
        private ToolStripMenuItem routesToolStripMenuItem;
        private ToolStripMenuItem editToolStripMenuItem1;
        private ToolStripMenuItem settingsToolStripMenuItem1;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem manualToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem simulationToolStripMenuItem;
        private ToolStripMenuItem pauseToolStripMenuItem;
        private ToolStripMenuItem newToolStripMenuItem;
        private ToolStripMenuItem loadToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripMenuItem closeToolStripMenuItem;
        private ToolStripMenuItem flankingToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem5;
        private ToolStripMenuItem viewDataToolStripMenuItem;
        private ToolStripMenuItem simulationToolStripMenuItem1;
        private ToolStripMenuItem switchesToolStripMenuItem;
        private ToolStripMenuItem startButtonsToolStripMenuItem;
        private ToolStripMenuItem switchkeysToolStripMenuItem;
        private ToolStripMenuItem tracksToolStripMenuItem;
        private ToolStripMenuItem blocksToolStripMenuItem;
        private ToolStripMenuItem consoleToolStripMenuItem;
        private ToolStripMenuItem conversationsToolStripMenuItem;
        private ToolStripMenuItem trainWaitingAtSignalToolStripMenuItem;
        private ToolStripMenuItem neighbourRequestAltTrackToolStripMenuItem;
        private ToolStripMenuItem neighbourNotifiesOfDelayToolStripMenuItem;
        private ToolStripMenuItem neighbouToolStripMenuItem;
        private ToolStripMenuItem neighbourRequestsDirChangeToolStripMenuItem;
        private ToolStripMenuItem announcementButtonsToolStripMenuItem;
        private ToolStripMenuItem routesToolStripMenuItem1;
        private ToolStripMenuItem trackProfilesToolStripMenuItem;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem notebookToolStripMenuItem;
        private ToolStripMenuItem upcomingTrainsToolStripMenuItem1;
        private ToolStripMenuItem toolStripMenuItem2;
        private ToolStripMenuItem toolStripMenuItem6;
        private ToolStripMenuItem severeToolStripMenuItem;
        private ToolStripMenuItem warningToolStripMenuItem;
        private ToolStripMenuItem acceptableToolStripMenuItem;
        private ToolStripMenuItem plannedEngineeringWorksToolStripMenuItem;
        private ToolStripMenuItem greaserRequestsSwitchThrownToolStripMenuItem;
        private ToolStripMenuItem requestStartOfPossessionToolStripMenuItem;
        private ToolStripMenuItem notifyEndOfPossessionToolStripMenuItem;
        private ToolStripMenuItem requestStartOfCatenaryEarthingToolStripMenuItem;
        private ToolStripMenuItem notifyEndOfCatenaryEarthingToolStripMenuItem;
        /// <summary>
        /// Double-clicking the strip toggles the sim console when one exists.
        /// </summary>
        private StatusStrip statusStrip;
        private ToolStripStatusLabel salaryLabel;
        private ToolStripStatusLabel speedLabel;
        /// <summary>
        /// Ticks every 200 ms and checks whether the sim has reached a severe end.
        /// </summary>
        private Timer blinkTimer;
        private ToolStripMenuItem catenaryGroupsToolStripMenuItem;
        private ToolStripMenuItem catenarySUPERGroupsToolStripMenuItem;
        private ToolStripMenuItem catenaryControlsToolStripMenuItem;
        private ToolStripMenuItem movementOrdersToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem7;
        private ToolStripSeparator toolStripMenuItem8;
        private ToolStripMenuItem magnifierToolStripMenuItem;
        private ToolStripMenuItem stacksToolStripMenuItem;
        private ToolStripMenuItem yardPowerFailureToolStripMenuItem;
        private ToolStripMenuItem yardPowerResumeToolStripMenuItem;
        private ToolStripStatusLabel riseSetLabel;
        private ToolStripStatusLabel visibilityLabel;
        private ToolStripStatusLabel riseLabel;
        private ToolStripStatusLabel setLabel;
        private ToolStripMenuItem talkToTechnicianToolStripMenuItem;
        private ToolStripStatusLabel longDateLabel;
        private ToolStripMenuItem quitToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem9;
        private ToolStripMenuItem diagnosticsToolStripMenuItem;
        private ToolStripMenuItem languageTranslationsToolStripMenuItem;
        private ToolStripMenuItem conversationTranslationsToolStripMenuItem;
        private ToolStripMenuItem runScenarioToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem catenaryOverviewToolStripMenuItem;
        private ToolStripMenuItem prespawnLogToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem10;
        private ToolStripMenuItem steamWhistleTestToolStripMenuItem;
        private ToolStripMenuItem communicationsToolStripMenuItem;
        private ToolStripMenuItem conversationsToolStripMenuItem1;
        private ToolStripSeparator toolStripMenuItem11;
        private ToolStripMenuItem timetableDiagnosticsToolStripMenuItem;
        private ToolStripMenuItem analyzeConflictsToolStripMenuItem;
        /// <summary>
        /// Uses Spring, so it takes up the spare width of the status strip.
        /// </summary>
        private ToolStripStatusLabel spacer;
        private ToolStripStatusLabel spacer2;
        /// <summary>
        /// Clicking it opens the volume dialog through EditVolume.
        /// </summary>
        private ToolStripStatusLabel volumeLabel;
        private ToolStripMenuItem saveAsToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        /// <summary>
        /// Caption label that flashes together with lastSavedLabel; both take the same colours in
        /// ToggleLastSavedIndicator.
        /// </summary>
        private ToolStripStatusLabel lastSavedToolStripLabel;
        private ToolStripStatusLabel lastSavedLabel;
        /// <summary>
        /// Shows the most recent route message from the sim's route list; it is cleared and hidden
        /// when no sim is running.
        /// </summary>
        private ToolStripStatusLabel routeFeedbackLabel;
        private ToolStripMenuItem commSystemToolStripMenuItem;
        /// <summary>
        /// Ticks every 80 ms, faster than the 200 ms blink step, so each step starts within one
        /// tick of its target time.
        /// </summary>
        private Timer saveBlinkTimer;
        private ToolStripSeparator toolStripMenuItem12;
        private ToolStripMenuItem prototypeVectorLayoutToolStripMenuItem;
        private ToolStripMenuItem prototypeSpeecGaugeToolStripMenuItem;
        #endregion
        #endregion
        // ==============================
        #region Initialisation

        /// <summary>
        /// Default constructor for Form
        /// </summary>
        public Main()
        {
            // patches
            string current = Signals_Basic.Properties.Settings.Default.Language;

            // The language was read just before this because Reset returns every setting, Language
            // included, to its default value.
            Signals_Basic.Properties.Settings.Default.Reset();

            // at the time that it is questionable whether any configuration files exist that the appstart setting can be trusted
            // so we need to explicitly reset the whole lot!

            Signals_Basic.Properties.Settings.Default.Language = current;

            // Saving and then reloading persists the defaults with the restored language. Values
            // read later in this constructor, such as RememberWorkspace and the stored window
            // geometry, are therefore defaults and not values left by an earlier run.
            Signals_Basic.Properties.Settings.Default.Save();                                           // Save the new settings. This is a core fix to the lack of language change
            Signals_Basic.Properties.Settings.Default.Reload();

            // GetCommandLineArgs puts the executable path first. Contains matches whole arguments
            // exactly and is case-sensitive, so "-Fast" does not set fastdebug.
            List<string> args = new List<string>();
            args.AddRange(Environment.GetCommandLineArgs());

            fastdebug = args.Contains("-fast");

            notrains = args.Contains("-notrains");

            verbose = args.Contains("-verbose");

            spawnconfirm = args.Contains("-spawnconfirm");

            // Receives the out value of GetLanguages.
            int i = 0;

            System.Globalization.LanguageCollector languageCollector = new System.Globalization.LanguageCollector();

            // Gets the available cultures with their native display names. The loop below looks
            // among them for the stored language tag.
            System.Globalization.CultureInfoDisplayItem[] langs = languageCollector.GetLanguages(
                                                                                                 System.Globalization.LanguageCollector.LanguageNameDisplay.NativeName, out i);

            // Remains null when no culture's IETF tag equals the stored language, and is passed on
            // unchanged in that case.
            System.Globalization.CultureInfo cultureInfo = null;

            // Stops at the first culture whose tag exactly equals the stored setting.
            for (int x = 0; x < langs.Length; x++)
            {
                if (Signals_Basic.Properties.Settings.Default.Language == langs[x].CultureInfo.IetfLanguageTag)
                {
                    cultureInfo = langs[x].CultureInfo;
                    break;
                }
            }

            // Runs before InitializeComponent, so the current UI culture is already set when the
            // designer code loads its resources.
            System.Globalization.LanguageManager.Instance.ChangeCurrentThreadUICulture(cultureInfo);

            // ComponentResourceManager.ApplyResources uses the current UI culture, so the menus
            // and labels built here come out in the language chosen above.
            InitializeComponent();

            // Attempt to restore saved settings.

            settingsSaver = new SettingsSaver();

            // Restores the main window's geometry only when the user asked to remember the
            // workspace; positions or sizes that fail Valid() are skipped.
            if (Signals_Basic.Properties.Settings.Default.RememberWorkspace)
            {
                if (Signals_Basic.Properties.Settings.Default.MainFormLocation.Valid())
                {
                    this.Location = Signals_Basic.Properties.Settings.Default.MainFormLocation;
                }

                if (Signals_Basic.Properties.Settings.Default.MainFormSize.Valid())
                {
                    this.Size = Signals_Basic.Properties.Settings.Default.MainFormSize;
                }

                // Applied after location and size, so a remembered maximised state still overrides
                // the designer's default window state.
                this.WindowState = Signals_Basic.Properties.Settings.Default.MainFormState;
            }

            // Initialize status bar
            salaryLabel.Visible = false;
            // All simulation status labels start hidden. FinalizeLoading shows them when a sim is
            // ready and End hides them again.
            spacer2.Visible = false;
            speedLabel.Visible = false;
            visibilityLabel.Visible = false;
            riseSetLabel.Visible = false;
            riseLabel.Visible = false;
            setLabel.Visible = false;
            longDateLabel.Visible = false;
            routeFeedbackLabel.Text = "";
            routeFeedbackLabel.Visible = false;
            lastSavedLabel.Visible = false;
            lastSavedToolStripLabel.Visible = false;

            // Hides the developer menu and everything in it.
            designToolStripMenuItem.Visible = false;

            // Runs last. Until this line localization is null, so nothing earlier in the
            // constructor may use Loc.
            LoadLanguage();
        }


        #endregion

        #region Properties

        /// <summary>
        /// Read-only access to the localization agent; the same object as the public localization
        /// field.
        /// </summary>
        public LocalizationAgent Loc
        {
            get
            {
                return this.localization;
            }
        }

        /// <summary>
        /// Builds the logging plugin loader on first access from the two names given; the setter
        /// can replace it or clear it.
        /// </summary>
        public PluginLoader Logging
        {
            get
            {
                if (this.logging == null)
                {
                    this.logging = new PluginLoader("simlogging", "LoggingPlugin");
                }

                return this.logging;
            }

            set
            {
                this.logging = value;
            }
        }

        #region Last Saved Handling
        /// <summary>
        /// Last saved date, which is set automatically when a save occurs
        /// </summary>
        public DateTime LastSaved
        {
            get { return lastSaved; }
            // End assigns DateTime.MinValue here, which leaves the blink sequence idle.
            set
            {
                lastSaved = value;
                if (this.LastSaved == DateTime.Now) { saveBlinkTimeTarget = DateTime.Now; }
            }
        }

        /// <summary>
        /// Called only after a successful save. It records the current time and shows it in the
        /// culture's short time format.
        /// </summary>
        private void UpdateLastSaved()
        {
            this.LastSaved = DateTime.Now;
            lastSavedLabel.Text = this.LastSaved.ToShortTimeString();
        }
        #endregion
        #endregion


        #region Updates, ACT, and Saving

        private void CheckForLatestVersion()
        {
        }

        private void CheckForLatestVersionComplete()
        {   
        }

        /// <summary>
        /// Checks the media files in the Dutch, English and German folders to ensure
        /// they are at least 2,000,000 bytes. This is done to make sure they have not 
        /// been tampered with. It does not actually test integrity per se, but it 
        /// should be enough.
        /// </summary>
        /// <returns>Whether or not the files are valid. In other words - have they 
        /// tampered with the installation?</returns>
        private bool ValidFiles()
        {
            // Relative paths, resolved against the executable's directory below.
            string[] filenames = new string[] { "nl\\Instructiefilms\\catenary\\catenary_nl.swf", "nl\\Instructiefilms\\comm\\comm_nl.swf", "nl\\Instructiefilms\\routesetting\\routesetting_nl.swf", "en\\Movies\\comm\\comm_en.swf", "en\\Movies\\routesetting\\routesetting_en.swf", "de\\Filmchen\\catenary\\catenary_de.swf", "de\\Filmchen\\comm\\comm_de.swf" };
            // Element 0 is the executable path, whose directory locates the installation.
            string[] def = Environment.GetCommandLineArgs();
            string dir = Path.GetDirectoryName(def[0]);

            bool valid = true;

            foreach (string filename in filenames)
            {
                // FileItegrity treats a missing file the same as one that is too small, and the
                // loop stops at the first file that fails.
                if (!FileItegrity(Path.Combine(dir, filename), 2000000))
                {
                    valid = false;
                    break;
                }
            }

            return valid;
        }

        /// <summary>
        /// DoWork handler for a background worker. It expects the Sim to unload in e.Argument; the
        /// cast sits outside the try, so any other argument throws, while errors from Unload are
        /// swallowed.
        /// </summary>
        private void endWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            SimpleSignals.Simulation.Sim s = (SimpleSignals.Simulation.Sim)e.Argument;

            try
            {
                s.Unload();
            }
            catch (Exception)
            {
            }
        }

        ~Main()
        {
        }

        /// <summary>
        /// LoadLanguage loads all language-related resources for text boxes, labels and status strips.
        /// </summary>
        private void LoadLanguage()
        {
            // Built from the embedded language resource and the stored language code; the
            // constructor calls this once.
            localization = new LocalizationAgent(Signals_Basic.Properties.Resources.language, Signals_Basic.Properties.Settings.Default.Language);
        }

        /// <summary>
        /// Requests a new simulation, performing all busy-work (ie, timetable loading)
        /// </summary>
        public bool InitNew(bool chooseScenario)
        {
            // Resets the last-saved display so a previous run's save time neither shows nor blinks
            // for the new run.
            saveBlinkTimeTarget = DateTime.MaxValue;
            lastSavedLabel.Text = " -- ";
            ToggleLastSavedIndicator(false);

            // Default start time. SimConfig, the save and the scenario may replace it, in that
            // order, so a scenario's start time wins over all the others.
            DateTime newStart = Signals_Basic.Properties.Settings.Default.StartDateTime;
            SimpleSignals.Simulation.Scenario scenario = null;
            bool canContinue = true;

            if (chooseScenario)
            {
                // Receives the scenario folder, the localizer and the key state, so the dialog can
                // take the licence into account.
                Signals_Basic.Forms.LoadScenario scenarioSelect = new Signals_Basic.Forms.LoadScenario(Signals_Basic.Properties.Settings.Default.ScenarioPath, Loc, keyValidated,this);
                Screen parentsScreen = Screen.FromRectangle(this.Bounds);
                // set the location to the middle of the current screen
                scenarioSelect.Top = (Math.Abs(scenarioSelect.Height - parentsScreen.Bounds.Height) / 2) + parentsScreen.WorkingArea.Top;
                // Centres the dialog on the screen holding this window. For example, a screen
                // width of 1920 and a dialog width of 800 give (1120 / 2) + WorkingArea.Left = 560
                // pixels from the left edge. Math.Abs keeps the offset positive if the dialog is
                // wider than the screen.
                scenarioSelect.Left = (Math.Abs(scenarioSelect.Width - parentsScreen.Bounds.Width) / 2) + parentsScreen.WorkingArea.Left;
                scenarioSelect.ShowDialog();

                // Any result other than OK, including closing the dialog, stops the start, and the
                // method returns false through the cleanup at the end.
                if (scenarioSelect.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    scenario = scenarioSelect.Scenario;
                }
                else
                {
                    canContinue = false;
                }
            }

            // Have timetable settings stuff take care of itself.

            if (canContinue)
            {
                // The optional setup dialog appears only for a plain new run: not when loading a
                // save, not for a scenario, and only if ShowSettingsBeforeSim is set.
                if (!Loading && Signals_Basic.Properties.Settings.Default.ShowSettingsBeforeSim && scenario == null)
                {
                    Signals_Basic.Forms.SimConfig simcfg = new Signals_Basic.Forms.SimConfig(localization, this);

                    // OK takes the start date and time chosen in the dialog; cancelling returns
                    // false without creating a sim.
                    if (simcfg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        newStart = simcfg.SelectedDateTime;
                    }
                    else
                    {
                        canContinue = false;
                    }

                    // Disposed at once because the dialog is shown modally and is not used again.
                    simcfg.Dispose();
                    simcfg = null;

                    // Repaints the area the dialog covered before the wait form appears.
                    this.Invalidate();
                }

                if (canContinue)
                {
                    // Shown before the Sim is constructed, so progress reported during
                    // construction and loading has somewhere to go.
                    wf = new Signals_Basic.Forms.WaitForm(this, true);
                    wf.Show();

                    if (Loading)
                    {
                        // A loaded save resumes at the time stored in it, not at the configured
                        // start.
                        newStart = currentLoadSave.TimerTime;
                    }

                    if (scenario != null)
                    {
                        newStart = scenario.StartDateTime;
                    }

                    // Takes this form, two resource managers over the executing assembly named
                    // after the Zenlalix and NX_Zenlalix resource sets, the chosen start time and
                    // the localizer.
                    this.sim = new SimpleSignals.Simulation.Sim(   
                        this,
                        new System.Resources.ResourceManager(Zenlalix.ResourceManager.BaseName, System.Reflection.Assembly.GetExecutingAssembly()),
                        new System.Resources.ResourceManager(NX_Zenlalix.ResourceManager.BaseName, System.Reflection.Assembly.GetExecutingAssembly()),
                        newStart,
                        this.localization
                        ); 


                    // Same name as the resource sets passed to the constructor above.
                    sim.ThisBox = "Zenlalix"; 
                    sim.NoTrains = notrains; 
                    sim.SpawnConfirm = spawnconfirm; 
                    sim.KeyValidated = keyValidated; 
                    // Subscribed before Load, so progress updates and failures scheduled during
                    // loading reach this form.
                    sim.loadUpdate += new SimpleSignals.Simulation.LoadUpdate(sim_loadUpdate);
                    sim.failureScheduled += new SimpleSignals.Simulation.FailureScheduled(sim_failureScheduled);

                    Signals_Basic.SettingsAlt.SettingsOverride SettingsMerge = null;

                    // Starts from the user settings; scenario settings and then saved-game
                    // settings are applied on top of them, in that order.
                    SettingsMerge = new Signals_Basic.SettingsAlt.SettingsOverride(Properties.Settings.Default);                    

                    if (scenario != null)
                    {
                        SettingsMerge.Merge(scenario.Settings);
                    }

                    if (Loading)
                    {
                        SettingsMerge.Load(currentLoadSave);
                    }

                    // The sim receives the merged view, not the raw user settings.
                    sim.Settings = SettingsMerge;

                    // Every handler added here is removed by DisconnectSim in End, so a handler
                    // added here also needs a matching removal there.
                    sim.timer.onResume += new Common.Helpers.OnResume(timer_onResume);
                    sim.timer.onPause += new Common.Helpers.OnPause(timer_onPause);
                    sim.timer.onMultiplierChange += new Common.Helpers.SpeedMultiplierChange(timer_onMultiplierChange);
                    sim.timer.onTimeChange += new Common.Helpers.TimeChange(timer_onTimeChange);
                    sim.sunTransitionChange += new SimpleSignals.Simulation.SunTransitionChange(sim_sunTransitionChange);
                    sim.visibilityChange += new SimpleSignals.Simulation.VisibilityChange(sim_visibilityChange);
                    sim.placingDangerLabelActivated += new SimpleSignals.Simulation.PlacingDangerLabelActivated(sim_placingDangerLabelActivated);
                    sim.placingDangerLabelDisabled += new SimpleSignals.Simulation.PlacingDangerLabelDisabled(sim_placingDangerLabelDisabled);
                    sim.removingDangerLabelActivated += new SimpleSignals.Simulation.RemovingDangerLabelActivated(sim_removingDangerLabelActivated);
                    sim.removingDangerLabelDisabled  += new SimpleSignals.Simulation.RemovingDangerLabelDisabled(sim_removingDangerLabelDisabled);
                    sim.greasingAdded += new SimpleSignals.Simulation.GreasingAdded(sim_greasingAdded);
                    sim.workAdded += new SimpleSignals.Simulation.EngineeringWorkAdded(sim_workAdded);

                    // Restores the timetable details from the save before the sim loads, so the
                    // correct timetable is found.
                    if (Loading)
                    {
                        sim.Loading = true;
                        sim.timeTableMetaData = currentLoadSave.timeTableMetaData;
                        sim.timeTableFileName = currentLoadSave.timeTableFileName;

                        // A save that uses a custom timetable needs a validated key. Without one
                        // the load stops with message 2013, while the internal timetable loads
                        // either way.
                        if ((Loading) && (currentLoadSave.timeTableFileName != SimpleSignals.Simulation.Sim.INTERNAL_TIMETABLE_FILENAME) && (!sim.KeyValidated))
                        {
                            canContinue = false;

                            string msg = Loc.Get(2013, "Unable to Load Simulation:  A valid license key is needed to load simulations using custom timetables.");
                            string caption = Loc.Get(2016, "Timetable Error");
                            MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }

                    // Scenario runs load from the scenario object; all other runs load normally
                    // and pass the fast-debug flag.
                    try
                    {
                        if (canContinue)
                        {
                            if (scenario != null)
                            {

                                sim.Load(scenario);
                            }
                            else
                            {
                                sim.Load(fastdebug);
                            }
                        }
                    }
                    catch (SimpleSignals.TimeTable.TimeTableException timetableException)
                    {
                        // Distinguishes four cases. A meta-table error shows message 2014. The
                        // text "USER_CANCEL_LOAD" means the user cancelled and stops silently. Any
                        // other timetable error shows 2015 plus its message, and any other
                        // exception shows 2012.
                        if (timetableException.ExceptionType == SimpleSignals.TimeTable.TimeTableException.Type.MetaTableError)
                        {
                            string msg = Loc.Get(2014, "Unable to Load Timetable:  The required timetable is either the wrong timetable, or is an incorrect version.");
                            string caption = Loc.Get(2016, "Timetable Error");
                            MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            canContinue = false;
                        }
                        else if (timetableException.Message == "USER_CANCEL_LOAD")
                        {
                            canContinue = false;
                        }
                        else
                        {
                            string msg = Loc.Get(2015, "Unable to Load Timetable:")+"  " + timetableException.Message;
                            string caption = Loc.Get(2016, "Timetable Error");
                            MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            canContinue = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        string msg = Loc.Get(2012, "Unable to Load Simulation:")+"  "+ex.Message;
                        string caption = Loc.Get(2016, "Simulation Loading Error");
                        MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        canContinue = false;
                    }

                    // Reached only after a successful load with nothing cancelled.
                    if (canContinue)
                    {
                        // Always replaces the notebook field with a new window tied to this sim;
                        // End cleared the previous one.
                        notebook = new NoteForm(sim, this);

                        sim.onBriefingRequired += new SimpleSignals.Simulation.OnBriefingRequired(sim_onBriefingRequired);
                        // Route messages are written straight into the status-strip label.
                        sim.routeList.onRouteMessage += new SimpleSignals.Interlocking.RouteMessage(routeList_onRouteMessage);

                        try
                        {
                            string[] def = Environment.GetCommandLineArgs();
                            string dir = Path.GetDirectoryName(def[0]);

                            // Logs go to a "logging" folder beside the executable, created if
                            // needed. Each log file is named from the current minute by LogName.
                            string logdir = dir + "\\logging";
                            if (!Directory.Exists(logdir))
                            {
                                Directory.CreateDirectory(logdir);
                            }

                            // Failures while creating the folder or connecting the logger are
                            // swallowed, so logging problems never stop a simulation from
                            // starting.
                            Logging.Connect(sim, logdir + "\\" + this.LogName());
                        }
                        catch
                        {
                        }

                        // While a sim runs, only pause and close stay enabled, and starting,
                        // loading or running another scenario is blocked until End enables them
                        // again.
                        pauseToolStripMenuItem.Enabled = true;
                        closeToolStripMenuItem.Enabled = true;
                        saveToolStripMenuItem.Enabled = false;
                        saveAsToolStripMenuItem.Enabled = false;
                        newToolStripMenuItem.Enabled = false;
                        loadToolStripMenuItem.Enabled = false;
                        runScenarioToolStripMenuItem.Enabled = false;

                        // New runs start at once and close the wait form here. Loaded runs leave
                        // both to FinalizeLoading, which LoadExisting calls after restoring the
                        // save.
                        if (!Loading)
                        {
                            sim.Start();
                            wf.Close();
                            wf = null;
                        }

                        if (!Loading)
                        {
                            this.FinalizeLoading();
                        }
                        else
                        {
                            // A loaded save skips the briefing, so notes from the comm form may
                            // open the notebook right away.
                            this.BriefingShown = true;
                        }
                    }
                }
                else
                {
                    // Returned when the setup dialog was cancelled; no wait form or sim exists
                    // yet, so there is nothing to clean up.
                    return canContinue;
                }
            }

            // Clean up if opening failed

            if (!canContinue)
            {
                // On early exits the wait form may never have been created, so a failing Close is
                // swallowed; the field is reset to null in every case.
                try
                {
                    wf.Close();
                }
                catch { }
                wf = null;
            }

            return canContinue;
        }

        void routeList_onRouteMessage(string message)
        {
            // Each message replaces the previous one; no history is kept.
            routeFeedbackLabel.Text = message;
        }

        private string LogName()
        {
            // Uses the year, month, day, hour and minute digits, so two sims started within the
            // same minute share a log file name.
            return DateTime.Now.ToString("yyyyMMddHHmm") + ".txt";
        }

        void sim_onBriefingRequired()
        {
            // Pauses the sim while the modal briefing is open; sim.Start resumes it afterwards.
            sim.Pause();

            Signals_Basic.Forms.BriefingForm bf = new Signals_Basic.Forms.BriefingForm(this);
            // The briefing body is the notebook contents, newest note first, as built by
            // ComputeBriefing.
            bf.SetText(this.ComputeBriefing());
            bf.SetDateTime(this.ComputeLongDate());
            bf.SetSpecialDate(this.SpecialDateString());
            bf.SetSunRise(DateHelper.FormatTime(sim.SunRiseTime));
            bf.SetSunSet(DateHelper.FormatTime(sim.SunSetTime));
            // Copies text from the visibility status label, which FinalizeLoading has already
            // filled through UpdateVisibilityText.
            bf.SetVisibility(this.visibilityLabel.Text);
            Screen scr = Screen.FromHandle(Handle);
            // Centres the dialog on this window's screen. For example, a working area 1920 wide
            // and a dialog 800 wide give (1120 / 2) + WorkingArea.Left = 560.
            bf.Left = (Math.Abs(scr.WorkingArea.Width - bf.Width) / 2) + scr.WorkingArea.Left;
            bf.Top = (Math.Abs(scr.WorkingArea.Height - bf.Height) / 2) + scr.WorkingArea.Top;

            bf.ShowDialog();
            // From here on, notes sent from the comm form also open the notebook window.
            this.BriefingShown = true;
            this.NoteBook.Show();
            sim.Start();
            return;
        }

        private string ComputeBriefing()
        {
            // The notes are written out in reverse order: the notes a, b, c produce c, then b,
            // then a, one per line.
            string[] notes = NoteBook.GetNotes();
            StringBuilder b = new StringBuilder();

            if (notes.Length > 0)
            {
                for (int i = notes.Length - 1; i >= 0; i--)
                {
                    b.AppendLine(notes[i]);
                }
            }
            else
            {
                // With no notes, a localized greeting (87) and a "no notes" line (88) are written,
                // separated by an empty line.
                b.AppendLine(Loc.Get(87, "Good Day!"));
                b.AppendLine("");
                b.AppendLine(Loc.Get(88, "I don't have any special scheduling notes for you."));
            }

            return b.ToString();
        }
        #endregion

        #region Events

        void sim_removingDangerLabelDisabled()
        {
            // Reading the CatenarySwitchesForm property creates that window if it does not exist
            // yet, so the cursor change applies even to a window that has never been shown.
            CatenarySwitchesForm.Cursor = Cursors.Default;
        }

        void sim_removingDangerLabelActivated()
        {
            // Copies the panel's current cursor, so the switch window shows the same placing or
            // removing cursor while the mode is active.
            CatenarySwitchesForm.Cursor = sim.panel.Cursor;
        }

        void sim_placingDangerLabelDisabled()
        {
            CatenarySwitchesForm.Cursor = Cursors.Default;
        }

        void sim_placingDangerLabelActivated()
        {
            CatenarySwitchesForm.Cursor = sim.panel.Cursor;
        }

        void sim_visibilityChange()
        {
            // The label text and colour are recalculated from sim.LowestVisibility each time the
            // sim reports a change.
            UpdateVisibilityText();
        }

        void sim_sunTransitionChange()
        {
            // Sunrise, sunset and the date line are all refreshed together.
            UpdateDateTimeText();
        }

        /// <summary>
        /// Shared last stage of a new run and of a loaded save. It subscribes to the sim's salary
        /// and notebook events, fills and shows the status labels, lays out the sim's panel, comm
        /// form and conversation form, and reopens the tool windows that were visible at the last
        /// End.
        /// </summary>
        void FinalizeLoading()
        {

            // set up events
            sim.salary.salaryChange += new SimpleSignals.GamePlay.SalaryChange(salary_salaryChange);
            // Subscribed here, once loading has finished, for both new and loaded runs; End
            // removes this handler again.
            sim.commForm.OnSendToNotebook += new SimpleSignals.UI.OnSendItemToNotebook(commForm_OnSendToNotebook);

            // Negative salary is shown in red; for example -250 is displayed as " ƒ -250" in red.
            if (sim.salary.CurrentSalary < 0)
            {
                this.salaryLabel.ForeColor = Color.Red;
            }
            else
            {
                this.salaryLabel.ForeColor = Color.Black;
            }            

            this.salaryLabel.Text = " ƒ " + sim.salary.CurrentSalary;
            // The multiplier is rounded to a whole number; Math.Round rounds halves to even, so
            // 2.6 shows " 3x " and 2.5 shows " 2x ".
            this.speedLabel.Text = " " + (int)Math.Round(sim.timer.SpeedMultiplier, 0) + "x ";

            UpdateVisibilityText();
            UpdateDateTimeText();

            this.visibilityLabel.Visible = true;
            this.riseSetLabel.Visible = true;
            this.riseLabel.Visible = true;
            this.setLabel.Visible = true;
            this.salaryLabel.Visible = true;
            this.spacer2.Visible = true;
            this.speedLabel.Visible = true;
            this.longDateLabel.Visible = true;
            this.routeFeedbackLabel.Visible = true;
            routeFeedbackLabel.Text = "";

            // Scenario runs hide the last-saved labels; normal runs show them. The save menu items
            // stay hidden in both cases.
            if (this.sim.Scenario != null)
            {
                this.lastSavedLabel.Visible = false;
                this.lastSavedToolStripLabel.Visible = false;
                this.saveAsToolStripMenuItem.Visible = false;
                this.saveToolStripMenuItem.Visible = false;
            }
            else
            {
                this.lastSavedLabel.Visible = true;
                this.lastSavedToolStripLabel.Visible = true;
                this.saveAsToolStripMenuItem.Visible = false;
                this.saveToolStripMenuItem.Visible = false;
            }

            // The panel must have its MDI parent set before Show so that it opens inside this
            // window.
            sim.panel.MdiParent = this;
            sim.panel.Show();

            // Reading MagnifierForm creates the magnifier here. bypassCopy stays true while the
            // windows are arranged below and is cleared at the end of this method.
            this.MagnifierForm.bypassCopy = true;

            if (Signals_Basic.Properties.Settings.Default.RememberWorkspace)
            {
                // A remembered position that passes Valid() is used; otherwise the panel goes to
                // the top-left corner of the MDI area.
                if (Signals_Basic.Properties.Settings.Default.PanelLocation.Valid())
                {
                    sim.panel.Location = Signals_Basic.Properties.Settings.Default.PanelLocation;
                }
                else
                {
                    sim.panel.Left = 0;
                    sim.panel.Top = 0;
                }

                if (Signals_Basic.Properties.Settings.Default.PanelSize.Valid())
                {
                    sim.panel.Size = Signals_Basic.Properties.Settings.Default.PanelSize;
                }
            }
            else
            {
                sim.panel.Left = 0;
                sim.panel.Top = 0;
            }

            sim.commForm.MdiParent = this;
            sim.commForm.Show();

            if (Signals_Basic.Properties.Settings.Default.RememberWorkspace)
            {
                if (Signals_Basic.Properties.Settings.Default.CommFormLocation.Valid())
                {
                    sim.commForm.Location = Signals_Basic.Properties.Settings.Default.CommFormLocation;
                }
                else
                {
                    sim.commForm.Left = 0;
                    // Stacks the comm form directly under the panel. For example, a panel at top 0
                    // with height 600 puts the comm form at top 600.
                    sim.commForm.Top = sim.panel.Height + sim.panel.Top;
                }

                if (Signals_Basic.Properties.Settings.Default.CommFormSize.Valid())
                {
                    sim.commForm.Size = Signals_Basic.Properties.Settings.Default.CommFormSize;
                }
            }
            else
            {
                sim.commForm.Left = 0;
                sim.commForm.Top = sim.panel.Height + sim.panel.Top;
            }
            #region just some stuff
            sim.transForm.MdiParent = this;
            sim.transForm.Show();

            if (Signals_Basic.Properties.Settings.Default.RememberWorkspace)
            {
                if (Signals_Basic.Properties.Settings.Default.TransFormLocation.Valid())
                {
                    sim.transForm.Location = Signals_Basic.Properties.Settings.Default.TransFormLocation;
                }
                else
                {
                    sim.transForm.Left = 0;
                    // Stacks the conversation form under the comm form. With a 600-high panel at
                    // top 0 and a 200-high comm form, its top is 800.
                    sim.transForm.Top = sim.panel.Height + sim.panel.Top + sim.commForm.Height;
                }
                if (Signals_Basic.Properties.Settings.Default.TransFormSize.Valid())
                {
                    sim.transForm.Size = Signals_Basic.Properties.Settings.Default.TransFormSize;
                }
                if (Signals_Basic.Properties.Settings.Default.TransFormSplitter.Valid())
                {
                    // Restores where the conversation form's splitter divides its two panes, but
                    // only when the stored distance passes Valid().
                    sim.transForm.splitContainer1.SplitterDistance = Signals_Basic.Properties.Settings.Default.TransFormSplitter;
                }
            }
            else
            {
                sim.transForm.Left = 0;
                sim.transForm.Top = sim.panel.Height + sim.panel.Top + sim.commForm.Height;
            }

            #endregion
            if (Signals_Basic.Properties.Settings.Default.RememberWorkspace)
            {
                // Each flag was written by the previous End. Reading a property here creates its
                // window with the new sim before showing it.
                if (Signals_Basic.Properties.Settings.Default.CatenarySwitchVisible)
                {
                    this.CatenarySwitchesForm.Show();
                }

                if (Signals_Basic.Properties.Settings.Default.UpcomingTrainsVisible)
                {
                    this.CheatWindow.Show();
                }

                if (Signals_Basic.Properties.Settings.Default.SalaryViewerVisible)
                {
                    this.SalaryViewer.Show();
                }

                if (Signals_Basic.Properties.Settings.Default.MovementOrdersVisible)
                {
                    this.MovementOrders.Show();
                }

                if (Signals_Basic.Properties.Settings.Default.EngineeringWorksVisible)
                {
                    this.FutureWorks.Show();
                }

                if (Signals_Basic.Properties.Settings.Default.CatenaryOverviewVisible)
                {
                    this.CatenaryOverviewForm.Show();
                }

                if (Signals_Basic.Properties.Settings.Default.MagnifierVisible)
                {
                    this.MagnifierForm.Show();
                }

                if (Signals_Basic.Properties.Settings.Default.CatenaryOverviewVisible)
                {
                    this.CatenaryOverviewForm.Show();
                }

            }

            // close the waitform
            if (Loading)
            {
                // On the load path InitNew left the wait form open, so it is closed here, once the
                // windows are in place.
                wf.Close();
                wf = null;
            }

            if (Signals_Basic.Properties.Settings.Default.RememberWorkspace)
            {
                // The magnification is applied before the magnifier is shown again, so it opens at
                // the remembered level.
                this.MagnifierForm.Magnification = Signals_Basic.Properties.Settings.Default.MagnifierMagnification;

                if (Signals_Basic.Properties.Settings.Default.MagnifierVisible)
                {
                    this.MagnifierForm.Show();
                }
            }

            // Layout is finished, so the magnifier returns to its normal behaviour.
            this.MagnifierForm.bypassCopy = false;

            if (Loading)
            {
                // A loaded run starts its timer directly here; InitNew did not call sim.Start for
                // it.
                sim.timer.Start();
            }
        }

        private void UpdateDateTimeText()
        {
            this.riseLabel.Text = DateHelper.FormatTime(sim.SunRiseTime);
            this.setLabel.Text = DateHelper.FormatTime(sim.SunSetTime);
            // The special-date suffix is empty on ordinary days, so normally only the long date is
            // shown.
            this.longDateLabel.Text = this.ComputeLongDate() + this.SpecialDateString();
        }

        /// <summary>
        /// Computes long date for lower infobar, also in Briefing DateTime
        /// </summary>
        private string ComputeLongDate()
        {
            // Formats the simulation clock, not the wall clock.
            return DateHelper.FormatDateLong(sim.timer.Now);
        }
        /// <summary>
        /// Special date string for special dates, also in Briefing
        /// </summary>
        private string SpecialDateString()
        {
            string debug = "";
            // On a special date this returns " (description - weekday)". The weekday text comes
            // from resource id 6000 plus the day's numeric value; a day value of 3, for example,
            // looks up id 6003.
            if (sim.schedule.IsSpecialDate(sim.timer.Now))
            {
                SimpleSignals.TimeTable.SpecialDate sd = sim.schedule.GetSpecialDate(sim.timer.Now);
                debug = " (" + sd.description + " - " + Loc.Get(6000u + (uint)(int)sd.day, "DayOfWeek") + ")";
            }
            return debug;
        }


        private void UpdateVisibilityText()
        {
            // The lowest visibility in metres. It is shown in four bands: up to 100, up to 499,
            // 500 to 1000, and above 1000.
            double vis = sim.LowestVisibility();

            // Values of 100 or less all show as " < 100m", in the warning colour also used for the
            // paused speed label.
            if (vis <= 100)
            {
                this.visibilityLabel.Text = " < 100m ";
                this.visibilityLabel.ForeColor = Color.FromArgb(176, 23, 31);
            }
            else if (vis < 500)
            {
                // Rounds down to a multiple of 10; for example 437.8 minus 7.8 gives " 430m",
                // shown in the warning colour.
                vis = Math.Abs(vis - (vis % 10));
                this.visibilityLabel.Text = " " + (int)vis + "m";
                this.visibilityLabel.ForeColor = Color.FromArgb(176, 23, 31);
            }
            else if (vis > 1000)
            {
                // Anything above 1000 is capped in the display as " > 1000m" in the normal text
                // colour.
                this.visibilityLabel.Text = " > 1000m";
                this.visibilityLabel.ForeColor = SystemColors.ControlText;
            }
            else
            {
                // The band from 500 to 1000 is rounded down the same way but uses the normal
                // colour; exactly 1000 shows " 1000m".
                vis = Math.Abs(vis - (vis % 10));
                this.visibilityLabel.Text = " " + (int)vis + "m";
                this.visibilityLabel.ForeColor = SystemColors.ControlText;
            }
        }

        private void sim_endSimulation()
        {
            // Tears the sim down and then returns to the start dialog.
            End();
            ShowStartScreen();
        }

        private void timer_onResume(object sender)
        {
            speedLabel.ForeColor = SystemColors.ControlText;
            // Restores the normal colour and shows the rounded multiplier again after a pause.
            speedLabel.Text = " " + (int)Math.Round(sim.timer.SpeedMultiplier, 0) + "x ";
        }

        private void timer_onPause(object sender)
        {
            speedLabel.ForeColor = Color.FromArgb(176, 23, 31);
            // While paused the speed always reads " 0x ", in the warning colour.
            speedLabel.Text = " 0x ";
        }

        private void timer_onMultiplierChange(object sender, double multiplier)
        {
            speedLabel.ForeColor = SystemColors.ControlText;
            // Shows the new multiplier rounded to a whole number and resets the colour.
            speedLabel.Text = " " + (int)Math.Round(multiplier, 0) + "x ";
        }

        private void sim_failureScheduled(DateTime time)
        {
        }

        private void sim_workAdded(SimpleSignals.GamePlay.EngineeringWorkItem sender)
        {
            string type;
            int ordering = 0;

            // Catenary earthing is listed with ordering 0 and every other type as track possession
            // with ordering 1; both are passed to the planned-works window.
            if (sender.Type == SimpleSignals.GamePlay.EngineeringWorkType.CatenaryEarthing)
            {
                type = Loc.Get(12, "Catenary Earthing");
                ordering = 0;
            }
            else
            {
                type = Loc.Get(11, "Track Possession");
                ordering = 1;
            }

            // FutureWorks is not null here because the event comes from a running sim.
            FutureWorks.Add(type, ordering, sender.StartTime, sender.EndTime, sender.Site.FriendlyName, sender.ID);
        }

        private void sim_greasingAdded(SimpleSignals.GamePlay.Greasing sender)
        {
        }

        void sim_loadUpdate(double value)
        {
            // Progress arriving while no wait form is open is ignored.
            if (wf != null)
            {
                wf.SetPosition(value);
            }
        }

        void salary_salaryChange(int newValue)
        {
            // Same colouring rule as in FinalizeLoading: red below zero and black at zero or
            // above.
            if (newValue < 0)
            {
                this.salaryLabel.ForeColor = Color.Red;
            }
            else
            {
                this.salaryLabel.ForeColor = Color.Black;
            }

            this.salaryLabel.Text = " ƒ " + newValue;
        }

        private void commForm_OnSendToNotebook(string text)
        {
            // Before the briefing the text is only stored. Notes that arrive during loading
            // therefore go into the briefing without the notebook popping up.
            if (this.BriefingShown)
            {
                NoteBook.Show();
            }
            NoteBook.Receive(text);
        }

        #region ViewData

        private void sim_onViewDebug(object sender, string text)
        {
            // Opens a separate debug window, 300 pixels wide, for the object and the text given.
            Signals_Basic.Forms.DebugViewer dv = new Signals_Basic.Forms.DebugViewer(sender, text);
            dv.Width = 300;
            dv.Show();
        }
        #endregion

        #endregion

        #region Main program entry and exit

        private void Main_Load(object sender, EventArgs e)
        {
            Assembly  thisExe;
            thisExe = System.Reflection.Assembly.GetExecutingAssembly();

            // Reads the product name from the version information of the executable file itself.
            System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(thisExe.Location);

            // Sets the English About caption; helpToolStripMenuItem_DropDownOpening replaces it
            // with localized text each time the Help menu opens.
            this.Text = fvi.ProductName;

            this.aboutToolStripMenuItem.Text = "About " + fvi.ProductName;
        }

        private void Main_Shown(object sender, EventArgs e)
        {
            // show how-to-use form if appstart is set to yes
            if (Signals_Basic.Properties.Settings.Default.AppFirstStart)
            {
                // Clears the first-start flag and saves at once, before the settings dialog opens,
                // which also offers the language choice.
                Signals_Basic.Properties.Settings.Default.AppFirstStart = false;
                this.settingsSaver.Save();

                ShowSettings(true);
            }

            // The -fast switch bypasses the start dialog; if that start fails, no start dialog
            // follows.
            if (fastdebug)
            {
                InitNew(false);
            }
            else
            {
                this.ShowStartScreen();
            }
        }

        private void ShowStartScreen()
        {
            // Any earlier start dialog is closed and dropped before a new one is made; errors
            // while closing are ignored.
            if (startForm != null)
            {
                try
                {
                    startForm.Close();
                }
                catch
                {
                }
                finally
                {
                    startForm = null;
                }
            }

            startForm = new Start(this);
            startForm.StartPosition = FormStartPosition.CenterScreen;
            // Modal, so the rest of this method runs only after the user has chosen an action.
            startForm.ShowDialog();
            // True when the chosen action fails or is cancelled, which shows the start dialog
            // again. Each repeat is a further recursive call.
            bool RunAgain = false;

            if (startForm.Result == global::Signals_Basic.Start.StartDialogResult.New)
            {
                RunAgain = !InitNew(false);
            }

            if (startForm.Result == global::Signals_Basic.Start.StartDialogResult.LoadExisting)
            {
                RunAgain = !LoadExisting();
            }

            if (startForm.Result == global::Signals_Basic.Start.StartDialogResult.StartScenario)
            {
                RunAgain = !InitNew(true);
            }

            if (startForm.Result == global::Signals_Basic.Start.StartDialogResult.Exit)
            {
                // On Exit the updater is launched first, if one was requested, and then the main
                // window closes, which raises Main_FormClosing.
                startForm.Dispose();

                if (this.PerformUpdate)
                {
                    InitiateUpdateSequence();
                }

                this.Close();
            }

            if (startForm.Result == global::Signals_Basic.Start.StartDialogResult.EditSettings)
            {
                // After editing settings the start dialog is shown again straight away.
                ShowSettings(false);
                ShowStartScreen();
            }

            if (RunAgain)
            {
                ShowStartScreen();
            }
        }

        private void settingsToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Settings can be edited only while no sim is running; otherwise message 61 is shown
            // with caption 62.
            if (sim == null)
            {
                this.ShowSettings(false);
            }
            else
            {
                MessageBox.Show(this.localization.Get(61), this.localization.Get(62), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        internal void ShowSettings(bool WithLanguage)
        {
            // The dialog receives this form and the flag that controls whether the language choice
            // is offered.
            settings = new Signals_Basic.Forms.EditSettings(this, WithLanguage);
            settings.StartPosition = FormStartPosition.CenterScreen;
            settings.BringToFront();
            settings.ShowDialog();
            settings.Dispose();
            settings = null;
        }

        private void routesToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Modal dialog that is disposed as soon as it closes.
            About a = new About(this);
            a.ShowDialog();
            a.Dispose();
        }

        #region End of simulation

        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool cancel = false;
            // cancel is set when the user cancels the confirmation dialog, and SaveSimulation can
            // also set it when no save path is chosen. Either one keeps the sim running.
            bool save = this.QuerySaveBeforeEnd(ref cancel);

            if (save && !cancel)
            {
                this.SaveSimulation(ref cancel);
            }

            if (!cancel)
            {
                // After ending, the start dialog is shown so the user can begin again.
                this.End();
                this.ShowStartScreen();
            }
        }

        /// <summary>
        /// Returns true only for SaveAndQuit. Cancel sets the ref flag instead; Quit and any other
        /// result return false with cancel untouched.
        /// </summary>
        private bool QuerySaveBeforeEnd(ref bool cancel)
        {
            bool save = false;

            bool canRevert = false;

            bool canSaveAs = false;

            bool canSave = false;

            // The three flags passed in are all false.
            Signals_Basic.Forms.ExitConfirmForm ec = new Signals_Basic.Forms.ExitConfirmForm(canRevert, canSaveAs, canSave);
            ec.TopMost = true;
            ec.ShowInTaskbar = false;
            ec.StartPosition = FormStartPosition.Manual;
            // Centres the dialog on the screen that shows the sim panel, so sim must not be null
            // here.
            Screen screen = Screen.FromControl(sim.panel);
            ec.Left = screen.Bounds.Left + ((screen.Bounds.Width - ec.Width) / 2);
            ec.Top = screen.Bounds.Top + ((screen.Bounds.Height - ec.Height) / 2);
            ec.ShowDialog();

            if (ec.Result == Signals_Basic.Forms.ExitConfirmForm.ExitConfirmResult.Cancel)
            {
                cancel = true;
            }
            else if (ec.Result == Signals_Basic.Forms.ExitConfirmForm.ExitConfirmResult.SaveAndQuit)
            {
                save = true;
            }
            else if (ec.Result == Signals_Basic.Forms.ExitConfirmForm.ExitConfirmResult.Quit)
            {
                save = false;
            }

            return save;
        }

        private void CloseForm(Form form)
        {
            if (form != null)
            {
                // Only visible windows are closed here; hidden ones are closed later in End.
                if (form.Visible)
                {
                    form.Close();
                }
            }
        }

        private void End()
        {
            // A non-progress wait form is shown during teardown and closed near the end of this
            // method.
            wf = new Forms.WaitForm(this, false);
            wf.Show();

            // Saving the layout and tearing down windows happen only when a sim exists.
            if (sim != null)
            {
                // Records where every window was and whether it was open, so the next
                // FinalizeLoading can rebuild the same workspace. A failure part way through is
                // swallowed and leaves the remaining values unchanged.
                if (Signals_Basic.Properties.Settings.Default.RememberWorkspace)
                {
                    try
                    {
                        Signals_Basic.Properties.Settings.Default.PanelLocation = sim.panel.Location;
                        Signals_Basic.Properties.Settings.Default.PanelSize = sim.panel.Size;

                        Signals_Basic.Properties.Settings.Default.CommFormLocation = sim.commForm.Location;
                        Signals_Basic.Properties.Settings.Default.CommFormSize = sim.commForm.Size;

                        Signals_Basic.Properties.Settings.Default.TransFormSize = sim.transForm.Size;
                        Signals_Basic.Properties.Settings.Default.TransFormLocation = sim.transForm.Location;
                        Signals_Basic.Properties.Settings.Default.TransFormSplitter = sim.transForm.splitContainer1.SplitterDistance;

                        // Tests the field, not the property, so a window that was never opened is
                        // not created just to read its visibility; such windows are recorded as
                        // not visible.
                        if (catenarySwitchesForm != null)
                        {
                            Signals_Basic.Properties.Settings.Default.CatenarySwitchVisible = CatenarySwitchesForm.Visible;
                        }
                        else
                        {
                            Signals_Basic.Properties.Settings.Default.CatenarySwitchVisible = false;
                        }

                        if (notebook != null)
                        {
                            Signals_Basic.Properties.Settings.Default.NotebookVisible = NoteBook.Visible;
                        }
                        else
                        {
                            Signals_Basic.Properties.Settings.Default.NotebookVisible = false;
                        }


                        if (futureWorks != null)
                        {
                            Signals_Basic.Properties.Settings.Default.EngineeringWorksVisible = FutureWorks.Visible;
                        }
                        else
                        {
                            Signals_Basic.Properties.Settings.Default.EngineeringWorksVisible = false;
                        }

                        if (cheatWindow != null)
                        {
                            Signals_Basic.Properties.Settings.Default.UpcomingTrainsVisible = CheatWindow.Visible;
                        }
                        else
                        {
                            Signals_Basic.Properties.Settings.Default.UpcomingTrainsVisible = false;
                        }

                        if (magnifierForm != null)
                        {
                            Signals_Basic.Properties.Settings.Default.MagnifierVisible = MagnifierForm.Visible;
                        }
                        else
                        {
                            Signals_Basic.Properties.Settings.Default.MagnifierVisible = false;
                        }

                        if (salaryViewer != null)
                        {
                            Signals_Basic.Properties.Settings.Default.SalaryViewerVisible = SalaryViewer.Visible;
                        }
                        else
                        {
                            Signals_Basic.Properties.Settings.Default.SalaryViewerVisible = false;
                        }

                        if (movementOrders != null)
                        {
                            Signals_Basic.Properties.Settings.Default.MovementOrdersVisible = MovementOrders.Visible;
                        }
                        else
                        {
                            Signals_Basic.Properties.Settings.Default.MovementOrdersVisible = false;
                        }

                        // Unlike the windows above, the catenary overview flag keeps its old value
                        // when no overview window exists.
                        if (catenaryOverviewForm != null)
                        {
                            Signals_Basic.Properties.Settings.Default.CatenaryOverviewVisible = CatenaryOverviewForm.Visible;
                        }


                        if (magnifierForm != null) 
                        { 
                            Signals_Basic.Properties.Settings.Default.MagnifierMagnification = MagnifierForm.Magnification;
                        }

                    }
                    catch
                    {
                    }
                }


                try
                {
                    // Unsubscribed first, so the comm form cannot push text into a notebook that
                    // is being torn down.
                    sim.commForm.OnSendToNotebook -= new SimpleSignals.UI.OnSendItemToNotebook(commForm_OnSendToNotebook);

                    // Each existing tool window is told to disconnect from the sim before any
                    // window is closed.
                    if (catenaryOverviewForm!=null)
                    {
                        catenaryOverviewForm.Disconnect();
                    }

                    if (catenarySwitchesForm != null)
                    {
                        catenarySwitchesForm.Disconnect();
                    }

                    if (cheatWindow != null)
                    {
                        cheatWindow.Disconnect();
                    }

                    if (magnifierForm != null)
                    {
                        magnifierForm.Disconnect();
                    }
                    
                    if (movementOrders != null)
                    {
                        movementOrders.Disconnect();
                    }

                    if (notebook != null)
                    {
                        notebook.Disconnect();
                    }

                    if (futureWorks != null)
                    {
                        futureWorks.Disconnect();
                    }

                    if (salaryViewer != null)
                    {
                        salaryViewer.Disconnect();
                    }
 
                    // Removes the sim event handlers that InitNew added.
                    this.DisconnectSim();

                    CloseForm(catenarySwitchesForm);
                    CloseForm(notebook);
                    CloseForm(cheatWindow);
                    CloseForm(futureWorks);
                    CloseForm(magnifierForm);
                    CloseForm(salaryViewer);
                    CloseForm(movementOrders);
                    CloseForm(catenaryOverviewForm);

                    // Hides the sim's own panel and comm form, then every tool window that exists.
                    // Each property read is guarded by its field, so no new window is created.
                    this.sim.panel.Hide();
                    sim.commForm.Hide();

                    if (notebook != null)
                    {
                        notebook.Hide();
                    }

                    if (salaryViewer != null)
                    {
                        this.SalaryViewer.Hide();
                    }

                    if (futureWorks != null)
                    {
                        this.FutureWorks.Hide();
                    }

                    if (cheatWindow != null)
                    {
                        this.CheatWindow.Hide();
                    }

                    if (movementOrders != null)
                    {
                        this.MovementOrders.Hide();
                    }

                    if (magnifierForm != null)
                    {
                        this.MagnifierForm.Hide();
                    }

                    if (catenarySwitchesForm != null)
                    {
                        this.CatenarySwitchesForm.Hide();
                    }

                    if (catenaryOverviewForm != null)
                    {
                        this.catenaryOverviewForm.Hide();
                    }

                    // Each shutdown step has its own try, so one failing step does not stop the
                    // later ones. The timer is paused before the sim is unloaded.
                    try
                    {
                        sim.timer.Pause();
                    }
                    catch
                    {
                    }

                    try
                    {
                        sim.transForm.Close();
                    }
                    catch
                    {
                    }

                    try
                    {
                        sim.commForm.Unload();
                    }
                    catch
                    {
                    }

                    try
                    {
                        sim.Unload();
                    }
                    catch (Exception)
                    {
                    }

                    // Returns the menus to the no-simulation state.
                    this.pauseToolStripMenuItem.Enabled = false;
                    this.closeToolStripMenuItem.Enabled = false;
                    this.saveToolStripMenuItem.Enabled = false;
                    this.saveAsToolStripMenuItem.Enabled = false;
                    this.newToolStripMenuItem.Enabled = true;
                    this.loadToolStripMenuItem.Enabled = true;
                    this.runScenarioToolStripMenuItem.Enabled = true;

                    // Hides the same status labels that the constructor hid and FinalizeLoading
                    // showed.
                    this.salaryLabel.Visible = false;
                    this.speedLabel.Visible = false;
                    this.spacer2.Visible = false;
                    this.visibilityLabel.Visible = false;
                    this.riseSetLabel.Visible = false;
                    this.riseLabel.Visible = false;
                    this.setLabel.Visible = false;
                    this.longDateLabel.Visible = false;
                    this.routeFeedbackLabel.Text = "";
                    this.routeFeedbackLabel.Visible = false;
                    this.lastSavedLabel.Visible = false;
                    this.lastSavedToolStripLabel.Visible = false;

                    // Closes every window that still exists, including the hidden ones CloseForm
                    // skipped.
                    if (notebook != null) { this.notebook.Close(); }
                    if (salaryViewer != null) { this.salaryViewer.Close(); }
                    if (futureWorks != null) { this.futureWorks.Close(); }
                    if (cheatWindow != null) { this.cheatWindow.Close(); }
                    if (movementOrders != null) { this.movementOrders.Close(); }
                    if (magnifierForm != null) { this.magnifierForm.Close(); }
                    if (catenarySwitchesForm != null) { this.CatenarySwitchesForm.Close(); }
                    if (catenaryOverviewForm != null) { this.catenaryOverviewForm.Close(); }
                    if (consistViewer != null) { this.consistViewer.Close(); }
                }
                catch
                {
                }

                // Cleared outside the try, so even a failed teardown leaves the lazy properties to
                // build fresh windows for the next sim.
                notebook = null;
                salaryViewer = null;
                futureWorks = null;
                cheatWindow = null;
                catenarySwitchesForm = null;
                movementOrders = null;
                magnifierForm = null;
                consistViewer = null;
                catenaryOverviewForm = null;
            }

            BriefingShown = false;

            try
            {
                // Disconnects only a logger that already exists, so none is created during
                // shutdown.
                if (logging != null)
                {
                    Logging.Disconnect();
                }

                // Cleans up the sim console when one exists.
                if (sim.Console != null)
                {
                    sim.Console.Cleanup();
                }
            }
            catch
            {
            }

            wf.Close();

            this.sim.loadUpdate -= new SimpleSignals.Simulation.LoadUpdate(sim_loadUpdate);
            
            // From here on every sim-guarded handler treats the application as having no
            // simulation.
            this.sim = null;

            LastSaved = System.DateTime.MinValue ;
        }

        private void DisconnectSim()
        {
            // Removes the same handlers that InitNew added. A new delegate with the same target
            // and method compares equal, so the -= removes the existing subscription.
            sim.failureScheduled -= new SimpleSignals.Simulation.FailureScheduled(sim_failureScheduled);
            sim.timer.onResume -= new Common.Helpers.OnResume(timer_onResume);
            sim.timer.onPause -= new Common.Helpers.OnPause(timer_onPause);
            sim.timer.onMultiplierChange -= new Common.Helpers.SpeedMultiplierChange(timer_onMultiplierChange);
            sim.timer.onTimeChange -= new Common.Helpers.TimeChange(timer_onTimeChange);
            sim.sunTransitionChange -= new SimpleSignals.Simulation.SunTransitionChange(sim_sunTransitionChange);
            sim.visibilityChange -= new SimpleSignals.Simulation.VisibilityChange(sim_visibilityChange);
            sim.placingDangerLabelActivated -= new SimpleSignals.Simulation.PlacingDangerLabelActivated(sim_placingDangerLabelActivated);
            sim.placingDangerLabelDisabled -= new SimpleSignals.Simulation.PlacingDangerLabelDisabled(sim_placingDangerLabelDisabled);
            sim.removingDangerLabelActivated -= new SimpleSignals.Simulation.RemovingDangerLabelActivated(sim_removingDangerLabelActivated);
            sim.removingDangerLabelDisabled -= new SimpleSignals.Simulation.RemovingDangerLabelDisabled(sim_removingDangerLabelDisabled);
            sim.greasingAdded -= new SimpleSignals.Simulation.GreasingAdded(sim_greasingAdded);
            sim.workAdded -= new SimpleSignals.Simulation.EngineeringWorkAdded(sim_workAdded);
            sim.onBriefingRequired -= new SimpleSignals.Simulation.OnBriefingRequired(sim_onBriefingRequired);
        }
        #endregion

        private void pauseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Toggles the simulation using the timer's paused state; a pause or resume is reported
            // through the timer events to update the speed label.
            if (sim.timer.Paused)
            {
                sim.Start();
            }
            else
            {
                sim.Pause();
            }
        }

        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A failed or cancelled start falls back to the start dialog.
            if (!InitNew(false))
            {
                ShowStartScreen();
            }
        }

        private void loadToolStripMenuItem_Click(object sender, EventArgs e)
        {           
            // Shows the start dialog again when no file was chosen or the load failed.
            if (!LoadExisting())
            {
                ShowStartScreen();
            }
            
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool cancel = false;
            // The cancel result is not used here.
            SaveSimulation(ref cancel);
        }

        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (sim != null)
            {
                // Clears the stored path before saving.
                sim.SavePath = "";

                bool cancel = false;
                SaveSimulation(ref cancel);
            }
        }

        private void SaveSimulation(ref bool cancel)
        {
            if (sim != null)
            {
                // When the sim cannot save, it is paused while the message shows, its previous
                // running state is restored and cancel is set, so a pending close is abandoned.
                if (sim.CanSave)
                {
                    string savePath;

                    // The user is asked for a path only when the sim has not been saved before; an
                    // empty path means the dialog was cancelled.
                    if (!sim.PreviouslySaved)
                    {
                        savePath = GetSaveAsPath();

                        if (!string.IsNullOrEmpty(savePath))
                        {
                            sim.SavePath = savePath;                            
                            SaveSimulation(this.sim, sim.SavePath);
                        }
                        else
                        {
                            cancel = true;
                        }
                    }
                    else
                    {
                        SaveSimulation(this.sim, sim.SavePath);
                    }
                }
                else
                {
                    bool paused = this.sim.timer.Paused;
                    this.sim.timer.Pause();

                    string msg = Loc.Get(2006, "The simulation cannot be saved in its current state.");
                    string caption = Loc.Get(2007, "Cannot Save Simulation");
                    MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);

                    if (!paused)
                    {
                        this.sim.timer.Start();
                    }

                    cancel = true;
                }
            }
        }       

        private string GetSaveAsPath()
        {
            string path = "";

            SaveFileDialog sfd = new SaveFileDialog();
            // A relative SavePath setting is resolved against the executable's folder; a rooted
            // one is used as given.
            string fn = Environment.GetCommandLineArgs()[0];
            string fPath = Path.Combine(Path.GetDirectoryName(fn), Signals_Basic.Properties.Settings.Default.SavePath);

            if (Path.IsPathRooted(Signals_Basic.Properties.Settings.Default.SavePath))
            {
                fPath = Signals_Basic.Properties.Settings.Default.SavePath;
            }

            DirectoryInfo di = new DirectoryInfo(fPath);
            // Creates the folder and any missing parent folders, so the dialog never opens on a
            // folder that does not exist.
            CreateDirectory(di);

            sfd.InitialDirectory = fPath;
            sfd.AddExtension = true;
            sfd.SupportMultiDottedExtensions = true;
            sfd.ValidateNames = true;
            sfd.OverwritePrompt = true;
            sfd.DefaultExt = "sim";
            // Two filters: saved simulations (*.sim) and all files.
            sfd.Filter = Loc.Get(92, "Saved Simulations") + "|*.sim| " + Loc.Get(93, "All Files") + "|*.*";
            sfd.Title = Loc.Get(95, "Save As");

            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                path = sfd.FileName;
            }

            // Returns an empty string when the dialog is cancelled; SaveSimulation treats that as
            // a cancel.
            return path;
        }

        /// <summary>
        /// Walks up to the root first and then creates each missing folder on the way back down, so
        /// parents always exist before their children.
        /// </summary>
        public static void CreateDirectory(System.IO.DirectoryInfo dir)
        {
            if (dir.Parent != null)
            {
                CreateDirectory(dir.Parent);
            }

            if (!dir.Exists)
            {
                dir.Create();
            }
        }

        /// <summary>
        /// Serializes the save with BinaryFormatter into a gzip stream over a new file.
        /// FileMode.Create truncates an existing file, and closing the gzip stream also closes the
        /// file stream beneath it.
        /// </summary>
        private static void SerializeToFile(SimpleSignals.Serialization.SimLoadSave obj, string filename)
        {
            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            System.IO.FileStream stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None);
            System.IO.Compression.GZipStream gzs = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Compress);
            formatter.Serialize(gzs, obj);
            gzs.Flush();
            gzs.Close();
        }

        /// <summary>
        /// Reverses SerializeToFile. Data that is not in gzip format throws InvalidDataException,
        /// which LoadExisting reports as "not a valid saved simulation".
        /// </summary>
        private static SimpleSignals.Serialization.SimLoadSave DeserializeFromFile(string filename)
        {
            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            System.IO.FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None);
            SimpleSignals.Serialization.SimLoadSave obj;
            System.IO.Compression.GZipStream gzs = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Decompress); 
            obj = (SimpleSignals.Serialization.SimLoadSave)formatter.Deserialize(gzs);
            gzs.Flush();
            gzs.Close();

            return obj;
        }

        private void SaveSimulation(SimpleSignals.Simulation.Sim sim, string filepath)
        {
            // Reads this.sim rather than the parameter; both call sites pass this.sim. The sim is
            // paused for the save and resumes afterwards only if it was running before.
            bool paused = this.sim.timer.Paused;
            this.sim.timer.Pause();

            bool success = true;

            try
            {
                SimpleSignals.Serialization.SimLoadSave save = new SimpleSignals.Serialization.SimLoadSave();
                // The sim writes its state into a new save object, which is then written to disk.
                this.sim.Save(save);
                SerializeToFile(save, filepath);
            }
            catch (Exception e)
            {
                success = false;
                // On failure the full exception text is shown and the last-saved time is not
                // updated.
                string msg = Loc.Get(2019, "Unable to Save Simulation:")+"\r\n\r\n"+e.ToString();
                string caption = Loc.Get(2018, "Simulation Saving Error");
                MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            if (success)
            {
                UpdateLastSaved();
            }

            if (!paused)
            {
                this.sim.timer.Start();
            }
        }

        internal bool LoadExisting()
        {
            bool canContinue = true;

            // Element 0 is the executable path, whose folder is the installation folder.
            string[] def = System.Environment.GetCommandLineArgs();                              // Substitutes to: %ApplicationDirectory%\Current.exe to determine where the exe is laying.
            string dir = Path.GetDirectoryName(def[0]);                                          // Get the containing directory of the installation folder.

            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = this.Loc.Get(94, "Load");

            ofd.CheckFileExists = true;
            ofd.DefaultExt = "sim";

            // With no SavePath the dialog starts in the installation folder; a rooted path is used
            // as it is, and a relative one is joined to the installation folder.
            if (string.IsNullOrEmpty(Signals_Basic.Properties.Settings.Default.SavePath))
            {
                ofd.InitialDirectory = dir;
            }
            else
            {

                if (Path.IsPathRooted(Signals_Basic.Properties.Settings.Default.SavePath))
                {
                    ofd.InitialDirectory = Signals_Basic.Properties.Settings.Default.SavePath;
                }
                else
                {
                    ofd.InitialDirectory = Path.Combine(dir, Signals_Basic.Properties.Settings.Default.SavePath);
                }
            }
            ofd.Filter = Loc.Get(92, "Saved Simulations") + "|*.sim| " + Loc.Get(93, "All Files") + "|*.*";

            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Set before deserializing, so InitNew, called below, takes the loaded-game path.
                Loading = true;
                bool errorOccurred = false;

                try
                {
                    currentLoadSave = DeserializeFromFile(ofd.FileName);
                }
                catch (System.IO.InvalidDataException)
                {
                    errorOccurred = true;

                    string msg = Loc.Get(2008, "Unable to Load Simulation:  File does not appear to be a valid saved simulation");
                    string caption = Loc.Get(2017, "Simulation Loading Error");
                    MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (IOException ioEx)
                {
                    errorOccurred = true;

                    string msg = Loc.Get(2009, "Unable to Load Simulation:  File cannot be opened.  Details:") + "\r\n\r\n" + ioEx.Message;
                    string caption = Loc.Get(2017, "Simulation Loading Error");
                    MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception ex)
                {
                    errorOccurred = true;

                    // Any other exception is classified by its inner exception: wrong version or
                    // panel (2010), invalid data (2011), or anything else (2012).
                    if (ex.InnerException is SimpleSignals.Serialization.SimLoadSaveIncorrectVersionException)
                    {
                        string msg = Loc.Get(2010, "Unable to Load Simulation:  Saved simulation is from an older version or different signalling panel.");
                        string caption = Loc.Get(2017, "Simulation Loading Error");
                        MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else if (ex.InnerException is SimpleSignals.Serialization.SimLoadSaveInvalidDataException)
                    {
                        string msg = Loc.Get(2011, "Unable to Load Simulation:  File is invalid or corrupt.  Details:") + "\r\n\r\n" + ex.Message;
                        string caption = Loc.Get(2017, "Simulation Loading Error");
                        MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        string msg = Loc.Get(2012, "Unable to Load Simulation:")+"  " + ex.Message;
                        string caption = Loc.Get(2017, "Simulation Loading Error");
                        MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

                if (!errorOccurred)
                {
                    try
                    {

                        // InitNew creates the sim using the saved start time, settings and
                        // timetable details, and sim.Load then restores the saved state on top of
                        // it.
                        errorOccurred = !InitNew(false);

                        if (!errorOccurred)
                        {
                            sim.Load(currentLoadSave);
                        }
                    }
                    catch (Exception ex)
                    {
                        errorOccurred = true;

                        if (ex.InnerException is SimpleSignals.Serialization.SimLoadSaveInvalidDataException)
                        {
                            string msg = Loc.Get(2011, "Unable to Load Simulation:  File is invalid or corrupt.  Details:") + "\r\n\r\n" + ex.Message;
                            string caption = Loc.Get(2017, "Simulation Loading Error");
                            MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            string msg = Loc.Get(2012,"Unable to Load Simulation:")+"  " + ex.Message;
                            string caption = Loc.Get(2017, "Simulation Loading Error");                            
                            MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }

                if (!errorOccurred)
                {
                    // Only a fully restored save reaches FinalizeLoading, which closes the wait
                    // form and starts the timer.
                    this.FinalizeLoading();
                }
                else
                {
                    Loading = false;
                    canContinue = false;
                }
            }
            else
            {
                canContinue = false;
            }

            // Loading is always cleared on return, on both the success and the failure path.
            Loading = false;
            return canContinue;
        }

        private void flankingToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void flankDesigner_Disposed(object sender, EventArgs e)
        {
            // Turns the sim's flanking flag off when the window this handler is attached to is
            // disposed.
            sim.flanking = false;
        }

        private void Main_FormClosing(object sender, FormClosingEventArgs e)
        {
            bool paused = false;
            e.Cancel = false;

            if (sim != null)
            {
                // Remembers whether the sim was running, so a cancelled close can resume it.
                paused = sim.timer.Paused;
                sim.timer.Pause();                
            }

            if (sim != null)
            {

                if (!e.Cancel)
                {
                    bool c = e.Cancel;
                    // Offers save, quit or cancel. A cancel in the dialog, or while choosing a
                    // save path, keeps the application open.
                    bool s = this.QuerySaveBeforeEnd(ref c);
                    e.Cancel = c;
                    if (!c)
                    {
                        if (s)
                        {
                            SaveSimulation(ref c);
                            e.Cancel = c;
                        }
                    }
                    if (!e.Cancel)
                    {
                        // Confirmed: the sim is torn down before the window closes.
                        End();
                    }
                    else
                    {
                        // Cancelled: the sim resumes only if it was running before.
                        if (!paused)
                        {
                            sim.timer.Start();
                        }
                    }
                }
                else
                {
                    if (!paused)
                    {
                        sim.timer.Start();
                    }
                }
            }

            if (!e.Cancel)
            {
                // Stores the main window's geometry when the close goes ahead and the workspace is
                // to be remembered.
                if (Signals_Basic.Properties.Settings.Default.RememberWorkspace)
                {
                    Signals_Basic.Properties.Settings.Default.MainFormLocation = this.Location;
                    Signals_Basic.Properties.Settings.Default.MainFormSize = this.Size;
                    Signals_Basic.Properties.Settings.Default.MainFormState = this.WindowState;
                }
            }
        }

        #endregion
        #region dev tools
        private void spawnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Developer tool that opens a window for spawning consists into the current sim.
            SpawnConsist sc = new SpawnConsist(sim);
            sc.Show();
        }

        private void simulationToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Developer view of the sim's consists as an array in a DebugViewer. This and the
            // similar handlers below read sim without a null check.
            Signals_Basic.Forms.DebugViewer dv = new Signals_Basic.Forms.DebugViewer(sim.consistList.ToArray(), "Consists");
            dv.Show();
        }

        private void switchesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Developer view of the sim's switches.
            Signals_Basic.Forms.DebugViewer dv = new Signals_Basic.Forms.DebugViewer(sim.switches.ToArray(), "Switches");
            dv.Show();
        }

        private void startButtonsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Developer view of the sim's signals under the title "Start Buttons".
            Signals_Basic.Forms.DebugViewer dv = new Signals_Basic.Forms.DebugViewer(sim.signals.ToArray(), "Start Buttons");
            dv.Show();
        }

        private void switchkeysToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Developer view of the sim's switch keys.
            Signals_Basic.Forms.DebugViewer dv = new Signals_Basic.Forms.DebugViewer(sim.switchKeys.ToArray(), "Switch Keys");
            dv.Show();
        }

        private void tracksToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Developer view of the sim's tracks.
            Signals_Basic.Forms.DebugViewer dv = new Signals_Basic.Forms.DebugViewer(sim.tracks.ToArray(), "Tracks");
            dv.Show();
        }

        private void blocksToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Developer view of the sim's sections under the title "Blocks".
            Signals_Basic.Forms.DebugViewer dv = new Signals_Basic.Forms.DebugViewer(sim.sections.ToArray(), "Blocks");
            dv.Show();
        }

        private void consoleToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void trainWaitingAtSignalToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void neighbourRequestAltTrackToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void neighbourNotifiesOfDelayToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void neighbouToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void c_OnResult(SimpleSignals.Comm.CommConversation.CommResult result)
        {
        }

        private void upcomingTrainsToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void neighbourRequestsDirChangeToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void announcementButtonsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Developer view of the sim's announcement buttons.
            Signals_Basic.Forms.DebugViewer dv = new Signals_Basic.Forms.DebugViewer(sim.announcebuttons.ToArray(), "Announcement Buttons");
            dv.Show();
        }

        private void routesToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Developer view of the route list, taken through AsArray.
            Signals_Basic.Forms.DebugViewer dv = new Signals_Basic.Forms.DebugViewer(sim.routeList.AsArray(), "Routes");
            dv.Show();
        }

        private void trackProfilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the track profiles window for the current sim.
            Signals_Basic.Forms.Profiles p = new Signals_Basic.Forms.Profiles(sim);
            p.Show();
        }

        private void notebookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shows and raises the notebook; with no sim, message 60 is shown with caption 62.
            if (sim != null)
            {
                this.NoteBook.Show();
                this.NoteBook.BringToFront();
            }
            else
            {
                MessageBox.Show(this.localization.Get(60), this.localization.Get(62), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        #region Keyboard handling

        private void Main_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is on, so this form sees key presses before its MDI children do.
            if (sim != null)
            {
                Keys key = e.KeyData;

                // While the sim runs, each flag is true only when KeyData equals that exact key.
                // KeyData includes modifier bits, so Shift+F1 leaves F1 false while setting SHIFT.
                if (!sim.timer.Paused)
                {
                    sim.SHIFT = e.Shift;
                    sim.CTRL = e.Control;
                    sim.ALT = e.Alt;
                    sim.F1 = key == Keys.F1;
                    sim.F2 = key == Keys.F2;
                    sim.F3 = key == Keys.F3;
                    sim.F4 = key == Keys.F4;
                    sim.F5 = key == Keys.F5;
                    sim.F6 = key == Keys.F6;
                    sim.F7 = key == Keys.F7;
                    sim.F8 = key == Keys.F8;
                    sim.F9 = key == Keys.F9;
                    sim.F10 = key == Keys.F10;
                    sim.F11 = key == Keys.F11;
                    sim.F12 = key == Keys.F12;
                    sim.Key_0 = key == Keys.D0;
                    sim.Key_1 = key == Keys.D1;
                    sim.Key_2 = key == Keys.D2;
                    sim.Key_3 = key == Keys.D3;
                    sim.Key_4 = key == Keys.D4;
                    sim.Key_5 = key == Keys.D5;
                    sim.Key_6 = key == Keys.D6;
                    sim.Key_7 = key == Keys.D7;
                    sim.Key_8 = key == Keys.D8;
                    sim.Key_9 = key == Keys.D9;
                    sim.Escape = key == Keys.Escape;
                    sim.Space = key == Keys.Space;
                }

                // These four flags are updated even while paused, unlike the ones above.
                sim.Minus = key == Keys.Subtract;
                sim.P = key == Keys.P;
                sim.F = key == Keys.F;
                sim.Plus = key == Keys.Add;

                // Window shortcuts are applied after the flags have been set.
                LanguageSpecificKeyBindingActions(key);
            }
        }
        private void Main_KeyUp(object sender, KeyEventArgs e)
        {
            if (sim != null)
            {
                Keys key = e.KeyData;

                // On release, only the flag for the released key is cleared; every other flag
                // keeps its value through "key != X && flag".
                if (!sim.timer.Paused)
                {
                    sim.SHIFT = e.Shift;
                    sim.CTRL = e.Control;
                    sim.ALT = e.Alt;
                    sim.F1 = key != Keys.F1 && sim.F1;
                    sim.F2 = key != Keys.F2 && sim.F2;
                    sim.F3 = key != Keys.F3 && sim.F3;
                    sim.F4 = key != Keys.F4 && sim.F4;
                    sim.F5 = key != Keys.F5 && sim.F5;
                    sim.F6 = key != Keys.F6 && sim.F6;
                    sim.F7 = key != Keys.F7 && sim.F7;
                    sim.F8 = key != Keys.F8 && sim.F8;
                    sim.F9 = key != Keys.F9 && sim.F9;
                    sim.F10 = key != Keys.F10 && sim.F10;
                    sim.F11 = key != Keys.F11 && sim.F11;
                    sim.F12 = key != Keys.F12 && sim.F12;
                    sim.Key_0 = key != Keys.D0 && sim.Key_0;
                    sim.Key_1 = key != Keys.D1 && sim.Key_1;
                    sim.Key_2 = key != Keys.D2 && sim.Key_2;
                    sim.Key_3 = key != Keys.D3 && sim.Key_3;
                    sim.Key_4 = key != Keys.D4 && sim.Key_4;
                    sim.Key_5 = key != Keys.D5 && sim.Key_5;
                    sim.Key_6 = key != Keys.D6 && sim.Key_6;
                    sim.Key_7 = key != Keys.D7 && sim.Key_7;
                    sim.Key_8 = key != Keys.D8 && sim.Key_8;
                    sim.Key_9 = key != Keys.D9 && sim.Key_9;
                    sim.Escape = key != Keys.Escape && sim.Escape;
                    sim.Space = key != Keys.Space && sim.Space;
                }

                // Cleared even while paused, matching how KeyDown sets them.
                sim.P = key != Keys.P && sim.P;
                sim.F = key != Keys.F && sim.F;
                sim.Minus = key != Keys.Subtract && sim.Minus;
                sim.Plus = key != Keys.Add && sim.Plus;
            }

        }
        #endregion

        /// <summary>
        /// Maps letter keys to show/hide toggles for tool windows by the sim's language code. A
        /// visible window is hidden; a hidden one is shown and brought to the front.
        /// </summary>
        private void LanguageSpecificKeyBindingActions(Keys key)
        {
            // start language specific codes so the shortcuts work
            if (sim.ShortCutsEnabled)
            {
                // German and Dutch get their own letters; every other language uses the default
                // set.
                switch (sim.Loc.Language)
                {
                    case "de":
                        // for upcomming trains window, original version in German used 'z'
                        if (key == Keys.Z)
                        {
                            // Reading the property creates the window on first use, so the first
                            // press always shows it.
                            if (CheatWindow.Visible == true)
                            {
                                CheatWindow.Hide();
                            }
                            else
                            {
                                CheatWindow.Show();
                                CheatWindow.BringToFront();
                            }
                        }
                        
                        if (key == Keys.G)
                        {
                            if (FutureWorks.Visible == true)
                            {
                                FutureWorks.Hide();
                            }
                            else
                            {
                                FutureWorks.Show();
                                FutureWorks.BringToFront();
                            }
                        }
                        
                        if (key == Keys.R)
                        {
                            if (MovementOrders.Visible == true)
                            {
                                MovementOrders.Hide();
                            }
                            else
                            {
                                MovementOrders.Show();
                                MovementOrders.BringToFront();
                            }
                        }
                        
                        if (key == Keys.K)
                        {
                            if (NoteBook.Visible == true)
                            {
                                NoteBook.Hide();
                            }
                            else
                            {
                                NoteBook.Show();
                                NoteBook.BringToFront();
                            }
                        }
                        
                        if (key == Keys.L)
                        {
                            if (MagnifierForm.Visible == true)
                            {
                                MagnifierForm.Hide();
                            }
                            else
                            {
                                MagnifierForm.Show();
                                MagnifierForm.BringToFront();
                            }
                        }
                        if (key == Keys.C)
                        {
                            if (sim.commForm.Visible == true)
                            {
                                sim.commForm.Hide();
                            }
                            else
                            {
                                sim.commForm.Show();
                                sim.commForm.BringToFront();
                            }
                        }
                        
                        if (key == Keys.X)
                        {
                            if (sim.transForm.Visible == true)
                            {
                                sim.transForm.Hide();
                            }
                            else
                            {
                                sim.transForm.Show();
                                sim.transForm.BringToFront();
                            }
                        }
                        break;
                    case "nl":
                        // Dutch letters: T for upcoming trains, B for planned works, R for
                        // movement orders, K for the notebook, L for the magnifier, C for
                        // communications and X for conversations.
                        if (key == Keys.T)
                        {
                            if (CheatWindow.Visible == true)
                            {
                                CheatWindow.Hide();
                            }
                            else
                            {
                                CheatWindow.Show();
                                CheatWindow.BringToFront();
                            }
                        }
                        
                        if (key == Keys.B)
                        {
                            if (FutureWorks.Visible == true)
                            {
                                FutureWorks.Hide();
                            }
                            else
                            {
                                FutureWorks.Show();
                                FutureWorks.BringToFront();
                            }
                        }
                        
                        if (key == Keys.R)
                        {
                            if (MovementOrders.Visible == true)
                            {
                                MovementOrders.Hide();
                            }
                            else
                            {
                                MovementOrders.Show();
                                MovementOrders.BringToFront();
                            }
                        }
                        
                        if (key == Keys.K)
                        {
                            if (NoteBook.Visible == true)
                            {
                                NoteBook.Hide();
                            }
                            else
                            {
                                NoteBook.Show();
                                NoteBook.BringToFront();
                            }
                        }
                        
                        if (key == Keys.L)
                        {
                            if (MagnifierForm.Visible == true)
                            {
                                MagnifierForm.Hide();
                            }
                            else
                            {
                                MagnifierForm.Show();
                                MagnifierForm.BringToFront();
                            }
                        }
                        
                        if (key == Keys.C)
                        {
                            if (sim.commForm.Visible == true)
                            {
                                sim.commForm.Hide();
                            }
                            else
                            {
                                sim.commForm.Show();
                                sim.commForm.BringToFront();
                            }
                        }
                        
                        if (key == Keys.X)
                        {
                            if (sim.transForm.Visible == true)
                            {
                                sim.transForm.Hide();
                            }
                            else
                            {
                                sim.transForm.Show();
                                sim.transForm.BringToFront();
                            }
                        }
                        break;
                    default:
                        // this is the default English version and all others
                        if (key == Keys.T)
                        {
                            if (CheatWindow.Visible == true)
                            {
                                CheatWindow.Hide();
                            }
                            else
                            {
                                CheatWindow.Show();
                                CheatWindow.BringToFront();
                            }
                        }

                        if (key == Keys.E)
                        {
                            if (FutureWorks.Visible == true)
                            {
                                FutureWorks.Hide();
                            }
                            else
                            {
                                FutureWorks.Show();
                                FutureWorks.BringToFront();
                            }
                        }

                        if (key == Keys.M)
                        {
                            if (MovementOrders.Visible == true)
                            {
                                MovementOrders.Hide();
                            }
                            else
                            {
                                MovementOrders.Show();
                                MovementOrders.BringToFront();
                            }
                        }

                        if (key == Keys.N)
                        {
                            if (NoteBook.Visible == true)
                            {
                                NoteBook.Hide();
                            }
                            else
                            {
                                NoteBook.Show();
                                NoteBook.BringToFront();
                            }
                        }

                        if (key == Keys.L)
                        {
                            if (MagnifierForm.Visible == true)
                            {
                                MagnifierForm.Hide();
                            }
                            else
                            {
                                MagnifierForm.Show();
                                MagnifierForm.BringToFront();
                            }
                        }

                        if (key == Keys.C)
                        {
                            if (sim.commForm.Visible == true)
                            {
                                sim.commForm.Hide();
                            }
                            else
                            {
                                sim.commForm.Show();
                                sim.commForm.BringToFront();
                            }
                        }

                        if (key == Keys.X)
                        {
                            if (sim.transForm.Visible == true)
                            {
                                sim.transForm.Hide();
                            }
                            else
                            {
                                sim.transForm.Show();
                                sim.transForm.BringToFront();
                            }
                        }

                        break;
                }                
            }// end language specific codes so the shortcuts work

        }
        #endregion
        private void upcomingTrainsToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Shows and raises the upcoming-trains window; with no sim, message 60 with caption 62
            // is shown instead.
            if (sim != null)
            {
                CheatWindow.Show();
                CheatWindow.BringToFront();
            }
            else
            {
                MessageBox.Show(this.localization.Get(60), this.localization.Get(62), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            // Opens the salary viewer; this handler belongs to the item with the money icon.
            if (sim != null)
            {
                this.SalaryViewer.Show();
                this.SalaryViewer.BringToFront();
            }
            else
            {
                MessageBox.Show(this.localization.Get(60), this.localization.Get(62), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void plannedEngineeringWorksToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (sim != null)
            {
                FutureWorks.Show();
                FutureWorks.BringToFront();
            }
            else
            {
                // Uses message 2003 with an empty caption, unlike the other view items.
                MessageBox.Show(Loc.Get(2003, "This menu item is available when the simulation is running."), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void catenaryGroupsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Developer view of the catenary groups.
            Signals_Basic.Forms.DebugViewer dv = new Signals_Basic.Forms.DebugViewer(sim.catenaryGroups.ToArray(), "Catenary Groups");
            dv.Show();
        }

        private void manualToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string[] def = System.Environment.GetCommandLineArgs();
            try
            {
                string dir = Path.GetDirectoryName(def[0]);
                System.Diagnostics.Process newProcess = new System.Diagnostics.Process();
                // Opens index.html from a folder named after the current language code beside the
                // executable, for example en\index.html. UseShellExecute lets the system's default
                // handler open it, and any failure is swallowed.
                newProcess.StartInfo.FileName = Path.Combine(Path.Combine(dir, this.localization.Language), "index.html");
                newProcess.StartInfo.UseShellExecute = true;
                newProcess.StartInfo.RedirectStandardOutput = false;
                newProcess.StartInfo.Arguments = "";
                newProcess.Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Validates the activation key. Checks that the key GUID matches the key filename and that the key is for this product. 
        /// </summary>
        private bool ValidateKey()
        {
            // Stays false unless a key file is found, read, decrypted and both of its checks pass.
            bool activated = false;

            string[] def = System.Environment.GetCommandLineArgs();                              // Substitutes to: %ApplicationDirectory%\Current.exe to determine where the exe is laying.
            string dir = Path.GetDirectoryName(def[0]);                                          // Get the containing directory of the installation folder.
            

            // Only the first .key file is used; Directory.GetFiles does not guarantee any order,
            // so with several key files the one chosen is not fixed.
            string[] keyFiles = Directory.GetFiles(dir, "*.key");

            if (keyFiles.Length > 0)
            {
                string keyFile = keyFiles[0];

                if (File.Exists(keyFile))
                {
                    try
                    {

                        FileInfo finfo = new FileInfo(keyFile);
                        DateTime creationDate = finfo.CreationTime;

                        Common.Crypto.RSADecryptor r = new Common.Crypto.RSADecryptor();

                        string licenseData = "";


                        bool readSuccess;
                        try
                        {
                            // Reads the file as ASCII and decrypts it into licence text whose
                            // lines are separated by CRLF.
                            keyData = File.ReadAllText(finfo.FullName, System.Text.Encoding.ASCII);
                            licenseData = r.GetLicenseDataFromString(keyData);

                            readSuccess = true;
                        }
                        catch
                        {
                            // A failed read leaves licenseData empty. Splitting it gives a single
                            // element, so array[1] below throws, and the outer catch sets
                            // DecryptError.
                            readSuccess = false;
                        }


                        string[] array = licenseData.Split(new string[] { "\r\n" }, StringSplitOptions.None);

                        regData = new RegistrationData();

                        regData.name = array[0];
                        regData.email = array[1];
                        regData.date = array[3];
                        regData.guid = array[4];

                        // Throws when the date line cannot be parsed, which the outer catch also
                        // reports as DecryptError.
                        var keyDate = DateTime.Parse(regData.date);

                        // The guid line plus ".key" must equal the key file's name exactly.
                        bool guidMatches = ((regData.guid + ".key") == finfo.Name);
                        bool productMatches = (array[2] == Application.ProductName);
                        bool versionMatches = true ;


                        activated = ((guidMatches) && (productMatches) && (versionMatches));

                        keyErrorCode = "";

                        // The later checks overwrite the earlier codes, so if several checks fail,
                        // DecryptError wins over ProductMismatch, which wins over NameMismatch.
                        if (!guidMatches)
                        {
                            keyErrorCode = string.Format("{0:X}", (int)KeyErrorCodes.NameMismatch);
                        }

                        if (!versionMatches)
                        {
                            keyErrorCode = string.Format("{0:X}", (int)KeyErrorCodes.DateMismatch);
                        }

                        if (!productMatches)
                        {
                            keyErrorCode = string.Format("{0:X}", (int)KeyErrorCodes.ProductMismatch);
                        }

                        if (!readSuccess)
                        {
                            keyErrorCode = string.Format("{0:X}", (int)KeyErrorCodes.DecryptError);
                        }
                    }
                    catch
                    {
                        // Any exception during parsing, including a licence with too few lines, is
                        // reported as DecryptError.
                        keyErrorCode = string.Format("{0:X}", (int)KeyErrorCodes.DecryptError);
                    }
                }
            }

            return activated;
        }

        private void catenaryControlsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (sim != null)
            {
                // The catenary connectors open only when the CATENARYEXPERT setting is true. The
                // setting is cast straight to bool, so it must hold a bool.
                if ((bool)sim.Settings["CATENARYEXPERT"])
                {
                    CatenarySwitchesForm.Show();
                    CatenarySwitchesForm.BringToFront();
                }
                else
                {
                    MessageBox.Show(this.localization.Get(2002,"Catenary Connectors are only available if the Expert Option is activated."), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                MessageBox.Show(this.localization.Get(60), this.localization.Get(62), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void statusStrip_DoubleClick_1(object sender, EventArgs e)
        {
            if (sim != null)
            {
                // Toggles the sim console; does nothing when there is no sim or no console.
                if (sim.Console != null)
                {
                    sim.Console.Toggle();
                }
            }
        }

        private void movementOrdersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (sim != null)
            {
                // Shows and raises the movement orders window, or shows message 60 with caption 62
                // when no sim is running.
                this.MovementOrders.Show();
                this.MovementOrders.BringToFront();
            }
            else
            {
                MessageBox.Show(this.localization.Get(60), this.localization.Get(62), MessageBoxButtons.OK, MessageBoxIcon.Information);            
            }
        }

        private void magnifierToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (sim != null)
            {
                // Shows and raises the magnifier, or shows message 60 with caption 62 when no sim
                // is running.
                MagnifierForm.Show();
                MagnifierForm.BringToFront();
            }
            else
            {
                MessageBox.Show(this.localization.Get(60), this.localization.Get(62), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void talkToTechnicianToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (sim != null)
            {
                // Modal technician dialog, centred on this window's screen and kept on top.
                Signals_Basic.Forms.TechnicianCommForm tcf = new Signals_Basic.Forms.TechnicianCommForm(sim);
                Screen scr = Screen.FromHandle(Handle);
                tcf.Left = (Math.Abs(scr.WorkingArea.Width - tcf.Width) / 2) + scr.WorkingArea.Left;
                tcf.Top = (Math.Abs(scr.WorkingArea.Height - tcf.Height) / 2) + scr.WorkingArea.Top;
                tcf.TopMost = true;

                tcf.ShowDialog();
                if (tcf.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    if (tcf.TechnicianPresent)
                    {
                        // If the technician is present, the power cut is scheduled on the
                        // simulation clock at the current sim time plus RandomProvider.Next(30,
                        // 45) seconds.
                        sim.TimeToCutPower = sim.timer.Now.AddSeconds(sim.RandomProvider.Next(30, 45));
                    }
                }
            }
            else
            {
                MessageBox.Show(this.localization.Get(60), this.localization.Get(62), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void stacksToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Developer view of the sim's spawn stacks.
            Signals_Basic.Forms.DebugViewer dv = new Signals_Basic.Forms.DebugViewer(sim.spawnStacks.ToArray(), "Stacks");
            dv.Show();
        }

        private void yardPowerFailureToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Developer action that triggers a yard power failure in the running sim.
            sim.TriggerYardPowerFailure();
        }

        private void yardPowerResumeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Developer action that restores yard power in the running sim.
            sim.TriggerYardPowerResume();
        }

        private void quitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Closing goes through Main_FormClosing, which asks about saving when a sim is
            // running.
            this.Close();
        }

        #region Diagnostics

        private void languageTranslationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void conversationTranslationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private string RunConversationDiagnostic()
        {
            return "";
        }

        private string RunLanguageDiagnostic()
        {
            return "";
        }
        #endregion

        private void Main_Activated(object sender, EventArgs e)
        {
            // When the main window is activated, a visible start or settings dialog is raised
            // again so it stays above its owner.
            if (this.startForm != null)
            {
                if (this.startForm.Visible)
                {
                    this.startForm.BringToFront();
                }
            }

            if (this.settings != null)
            {
                if (this.settings.Visible)
                {
                    this.settings.BringToFront();
                }
            }
        }

        private void runScenarioToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A failed or cancelled scenario start returns to the start dialog.
            bool started = InitNew(true);

            if (!started) 
            {
                ShowStartScreen();
            }
        }

        private void blinkTimer_Tick(object sender, EventArgs e)
        {

            // Runs every 200 ms and acts only once the sim's severe-end state is enabled.
            if ((sim != null) && (sim.SevereEnd.Enabled))
            {
                // Stopped while the modal feedback dialog is open, so later ticks cannot open it
                // again.
                blinkTimer.Stop();

                Signals_Basic.Forms.FeedbackWindow fw = new Signals_Basic.Forms.FeedbackWindow(
                    sim.SevereEnd.title,
                    sim.SevereEnd.button,
                    sim.SevereEnd.message,
                    MajorFeedback.FeedbackType.Severe);

                fw.TopMost = true;
                fw.ShowInTaskbar = false;
                fw.StartPosition = FormStartPosition.Manual;
                // Centres the feedback window on the screen showing the sim panel.
                Screen screen = Screen.FromControl(sim.panel);
                fw.Left = screen.Bounds.Left + ((screen.Bounds.Width - fw.Width) / 2);
                fw.Top = screen.Bounds.Top + ((screen.Bounds.Height - fw.Height) / 2);

                fw.ShowDialog();
                // End sets sim to null, so after the restart the timer does nothing until another
                // sim runs.
                this.End();
                blinkTimer.Start();
            }
        }

        private void catenaryOverviewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (sim != null)
            {
                CatenaryOverviewForm.Show();
                CatenaryOverviewForm.BringToFront();
            }
            else
            {
                MessageBox.Show(this.localization.Get(60), this.localization.Get(62), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void prespawnLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Signals_Basic.Forms.GenericTextWindow gw = new Signals_Basic.Forms.GenericTextWindow();
            gw.Text = "Prespawn Log";
            // Developer view of the schedule's prespawn log.
            gw.mainText.Text = sim.schedule.prespawnDebug.ToString();
            gw.Show();
        }

        private void steamWhistleTestToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        void timer_onTimeChange(object sender, TimeChangeEventArgs e)
        {
        }

        private void communicationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (sim != null)
            {
                // Shows and raises the sim's comm form, or shows message 60 with caption 62 when
                // no sim is running.
                sim.commForm.Show();
                sim.commForm.BringToFront();
            }
            else
            {
                MessageBox.Show(this.localization.Get(60), this.localization.Get(62), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void conversationsToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (sim != null)
            {
                // Shows and raises the sim's conversation form, or shows message 60 with caption
                // 62 when no sim is running.
                sim.transForm.Show();
                sim.transForm.BringToFront();
            }
            else
            {
                MessageBox.Show(this.localization.Get(60), this.localization.Get(62), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void analyzeConflictsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Signals_Basic.Forms.GenericTextWindow gw = new Signals_Basic.Forms.GenericTextWindow();
            gw.Text = "Timetable Conflict Analysis";
            // Shows the text of the schedule's conflict analysis in a plain text window.
            gw.mainText.Text = sim.schedule.AnalyzeConflicts();
            gw.Show();
        }

        private void menuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }

        private void volumeLabel_Click(object sender, EventArgs e)
        {
            EditVolume();
        }

        private void EditVolume()
        {
            // The dialog starts at the stored volume.
            Signals_Basic.Forms.Volume v = new Forms.Volume(Signals_Basic.Properties.Settings.Default.Volume);

            int frameHorizontalBorderHeight = SystemInformation.VerticalResizeBorderThickness;
            int frameCaptionHeight = SystemInformation.CaptionHeight;
            int frameSideBorderWidth = SystemInformation.HorizontalResizeBorderThickness;

            // Places the dialog just above the status strip, at the left edge of the frame. For
            // example, Left 100 and a border of 4 give x 105; Top 50, caption 23, strip top 700,
            // client height 150 and border 4 give y 50 + 23 + 700 - 150 + 4 - 1 = 626.
            v.Location = new Point((this.Left + frameHorizontalBorderHeight) + 1, (this.Top + frameCaptionHeight) + statusStrip.Top - v.ClientSize.Height + frameSideBorderWidth - 1);
            v.ShowDialog();
            // The volume is stored and saved after the modal dialog closes, and is applied
            // straight away to a running sim's sound manager.
            Signals_Basic.Properties.Settings.Default.Volume = v.Vol;
            this.settingsSaver.Save();

            if (sim != null)
            {
                sim.soundManager.Volume = Signals_Basic.Properties.Settings.Default.Volume;
            }
        }

        private void simulationToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            if (sim != null)
            {
                if (sim.CanSave)
                {
                    saveAsToolStripMenuItem.Enabled = false;
                    saveToolStripMenuItem.Enabled = false;
                }
                else
                {
                    saveAsToolStripMenuItem.Enabled = false;
                    saveToolStripMenuItem.Enabled = false;
                }
            }            
        }


        private void commSystemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Developer view of the sim's communication system.
            Signals_Basic.Forms.DebugViewer dv = new Signals_Basic.Forms.DebugViewer(sim.commSystem.ToArray(), "Comm System");
            dv.Show();
        }

        private void saveBlinkTimer_Tick(object sender, EventArgs e)
        {
            // Acts only while a sim exists and after the target time has passed. The idle target
            // of DateTime.MaxValue is never passed.
            if ((sim != null) && (saveBlinkTimeTarget < DateTime.Now))
            {
                if (currentSaveBlinks < numSaveBlinks)
                {
                    // Trace: steps 1 to 6 turn the highlight off, on, off, on, off, on, one every
                    // 200 ms. The seventh due tick resets the counter, goes idle and turns the
                    // highlight off.
                    currentSaveBlinks++;
                    saveBlinkTimeTarget = DateTime.Now.AddMilliseconds(200);
                    ToggleLastSavedIndicator(currentSaveBlinks % 2 == 0);
                }
                else
                {
                    currentSaveBlinks = 0;
                    saveBlinkTimeTarget = DateTime.MaxValue;
                    ToggleLastSavedIndicator(false);
                }
            }
        }

        private void ToggleLastSavedIndicator(bool indicateOn)
        {
            // On: both labels use the inverted system text and control colours. Off: both return
            // to the system colours.
            if (indicateOn)
            {
                lastSavedToolStripLabel.ForeColor = Compositing.Operations.Inverted(SystemColors.ControlText);
                lastSavedToolStripLabel.BackColor = Compositing.Operations.Inverted(SystemColors.Control);
                lastSavedLabel.ForeColor = lastSavedToolStripLabel.ForeColor;
                lastSavedLabel.BackColor = lastSavedToolStripLabel.BackColor;
            }
            else
            {
                lastSavedToolStripLabel.ForeColor = SystemColors.ControlText;
                lastSavedToolStripLabel.BackColor = SystemColors.Control;
                lastSavedLabel.ForeColor = lastSavedToolStripLabel.ForeColor;
                lastSavedLabel.BackColor = lastSavedToolStripLabel.BackColor;
            }
        }

        private void prototypeVectorLayoutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (sim != null)
            {
                // Opens a separate vector layout window for the running sim.
                SimpleSignals.VectorUI.VectorPanel vectorPanel = new SimpleSignals.VectorUI.VectorPanel(sim);
                vectorPanel.Show();
            }
        }

        private void helpToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            Assembly thisExe;
            thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(thisExe.Location);

            // The About text is rebuilt from localized string 97 on every opening. Its fallback
            // text is produced by StringHelper.Macro from the product name, and "..." is appended.
            this.aboutToolStripMenuItem.Text = Loc.Get(97, StringHelper.Macro("PROGRAMNAME", fvi.ProductName)) + "...";
        }

        private bool FileItegrity(string path, long size)
        {
            FileInfo fi = new FileInfo(path);

            bool valid = false;

            try
            {
                // Valid only when the file exists and is at least the given size; for example
                // 1,999,999 bytes against a minimum of 2,000,000 is not valid. Any exception also
                // counts as not valid.
                if ((fi.Exists) && (fi.Length >= size))
                {
                    valid = true;
                }
            }
            catch
            {
            }

            return valid;
        }
        #region Updates
        private void prototypeSpeecGaugeToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        #endregion

        internal void InitiateUpdateSequence()
        {
            string[] def = System.Environment.GetCommandLineArgs();                              // Substitutes to: %ApplicationDirectory%\Current.exe to determine where the exe is laying.

            try
            {
                string dir = Path.GetDirectoryName(def[0]);
                System.Diagnostics.Process newProcess = new System.Diagnostics.Process();
                // Starts Update.exe from the executable's folder with the arguments "silent
                // resume"; a failure to start is swallowed. ShowStartScreen closes the main window
                // right after calling this.
                newProcess.StartInfo.FileName = Path.Combine(dir, "Update.exe");
                newProcess.StartInfo.Arguments = "silent resume";
                newProcess.Start();
            }
            catch
            {
            }

            
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds the two timers, which were created with it, so disposing it also
            // disposes them.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
            this.designMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.routesMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.itemLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.simulationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.runScenarioToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pauseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.quitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.communicationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.conversationsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem11 = new System.Windows.Forms.ToolStripSeparator();
            this.movementOrdersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.plannedEngineeringWorksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.talkToTechnicianToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.catenaryControlsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.catenaryOverviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.notebookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.upcomingTrainsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripSeparator();
            this.magnifierToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.designToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.routesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.flankingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.viewDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.simulationToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.routesToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.switchesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.startButtonsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.switchkeysToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tracksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.blocksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.announcementButtonsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.catenaryGroupsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.catenarySUPERGroupsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stacksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.commSystemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.consoleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.conversationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.trainWaitingAtSignalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.neighbourRequestAltTrackToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.neighbourNotifiesOfDelayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.neighbouToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.neighbourRequestsDirChangeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.greaserRequestsSwitchThrownToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.requestStartOfPossessionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.notifyEndOfPossessionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.requestStartOfCatenaryEarthingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.notifyEndOfCatenaryEarthingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.trackProfilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
            this.severeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.warningToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.acceptableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.yardPowerFailureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.yardPowerResumeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem9 = new System.Windows.Forms.ToolStripSeparator();
            this.diagnosticsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.languageTranslationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.conversationTranslationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.prespawnLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem10 = new System.Windows.Forms.ToolStripSeparator();
            this.steamWhistleTestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timetableDiagnosticsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.analyzeConflictsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem12 = new System.Windows.Forms.ToolStripSeparator();
            this.prototypeVectorLayoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.prototypeSpeecGaugeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.manualToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.volumeLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.lastSavedToolStripLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.lastSavedLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.speedLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.longDateLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.riseSetLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.riseLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.setLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.visibilityLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.spacer2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.salaryLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.routeFeedbackLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.spacer = new System.Windows.Forms.ToolStripStatusLabel();
            this.blinkTimer = new System.Windows.Forms.Timer(this.components);
            this.saveBlinkTimer = new System.Windows.Forms.Timer(this.components);
            this.menuStrip1.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();

            this.designMenu.Name = "designMenu";
            resources.ApplyResources(this.designMenu, "designMenu");

            this.routesMenu.Name = "routesMenu";
            resources.ApplyResources(this.routesMenu, "routesMenu");

            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.settingsToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            resources.ApplyResources(this.editToolStripMenuItem, "editToolStripMenuItem");

            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            resources.ApplyResources(this.settingsToolStripMenuItem, "settingsToolStripMenuItem");

            this.itemLabel.BackColor = System.Drawing.Color.Transparent;
            this.itemLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.itemLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Sunken;
            this.itemLabel.MergeIndex = 1;
            this.itemLabel.Name = "itemLabel";
            resources.ApplyResources(this.itemLabel, "itemLabel");

            this.menuStrip1.BackColor = System.Drawing.SystemColors.Control;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.simulationToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.editToolStripMenuItem1,
            this.designToolStripMenuItem,
            this.helpToolStripMenuItem});
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.menuStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);

            this.simulationToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem,
            this.loadToolStripMenuItem,
            this.runScenarioToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.saveAsToolStripMenuItem,
            this.pauseToolStripMenuItem,
            this.closeToolStripMenuItem,
            this.toolStripMenuItem4,
            this.quitToolStripMenuItem});
            this.simulationToolStripMenuItem.Name = "simulationToolStripMenuItem";
            resources.ApplyResources(this.simulationToolStripMenuItem, "simulationToolStripMenuItem");
            this.simulationToolStripMenuItem.DropDownOpening += new System.EventHandler(this.simulationToolStripMenuItem_DropDownOpening);

            this.newToolStripMenuItem.Name = "newToolStripMenuItem";
            resources.ApplyResources(this.newToolStripMenuItem, "newToolStripMenuItem");
            this.newToolStripMenuItem.Click += new System.EventHandler(this.newToolStripMenuItem_Click);

            this.loadToolStripMenuItem.Image = global::Signals_Basic.Properties.Resources.folder_page1;
            this.loadToolStripMenuItem.Name = "loadToolStripMenuItem";
            resources.ApplyResources(this.loadToolStripMenuItem, "loadToolStripMenuItem");
            this.loadToolStripMenuItem.Click += new System.EventHandler(this.loadToolStripMenuItem_Click);

            this.runScenarioToolStripMenuItem.Name = "runScenarioToolStripMenuItem";
            resources.ApplyResources(this.runScenarioToolStripMenuItem, "runScenarioToolStripMenuItem");
            this.runScenarioToolStripMenuItem.Click += new System.EventHandler(this.runScenarioToolStripMenuItem_Click);

            resources.ApplyResources(this.saveToolStripMenuItem, "saveToolStripMenuItem");
            this.saveToolStripMenuItem.Image = global::Signals_Basic.Properties.Resources.disk;
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);

            resources.ApplyResources(this.saveAsToolStripMenuItem, "saveAsToolStripMenuItem");
            this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.saveAsToolStripMenuItem_Click);

            resources.ApplyResources(this.pauseToolStripMenuItem, "pauseToolStripMenuItem");
            this.pauseToolStripMenuItem.Name = "pauseToolStripMenuItem";
            this.pauseToolStripMenuItem.Click += new System.EventHandler(this.pauseToolStripMenuItem_Click);

            resources.ApplyResources(this.closeToolStripMenuItem, "closeToolStripMenuItem");
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);

            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");

            this.quitToolStripMenuItem.Name = "quitToolStripMenuItem";
            resources.ApplyResources(this.quitToolStripMenuItem, "quitToolStripMenuItem");
            this.quitToolStripMenuItem.Click += new System.EventHandler(this.quitToolStripMenuItem_Click);

            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.communicationsToolStripMenuItem,
            this.conversationsToolStripMenuItem1,
            this.toolStripMenuItem11,
            this.movementOrdersToolStripMenuItem,
            this.plannedEngineeringWorksToolStripMenuItem,
            this.talkToTechnicianToolStripMenuItem,
            this.toolStripMenuItem3,
            this.catenaryControlsToolStripMenuItem,
            this.catenaryOverviewToolStripMenuItem,
            this.toolStripMenuItem7,
            this.toolStripMenuItem2,
            this.notebookToolStripMenuItem,
            this.upcomingTrainsToolStripMenuItem1,
            this.toolStripMenuItem8,
            this.magnifierToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            resources.ApplyResources(this.viewToolStripMenuItem, "viewToolStripMenuItem");

            this.communicationsToolStripMenuItem.Image = global::Signals_Basic.Properties.Resources.telephone;
            this.communicationsToolStripMenuItem.Name = "communicationsToolStripMenuItem";
            resources.ApplyResources(this.communicationsToolStripMenuItem, "communicationsToolStripMenuItem");
            this.communicationsToolStripMenuItem.Click += new System.EventHandler(this.communicationsToolStripMenuItem_Click);

            this.conversationsToolStripMenuItem1.Name = "conversationsToolStripMenuItem1";
            resources.ApplyResources(this.conversationsToolStripMenuItem1, "conversationsToolStripMenuItem1");
            this.conversationsToolStripMenuItem1.Click += new System.EventHandler(this.conversationsToolStripMenuItem1_Click);

            this.toolStripMenuItem11.Name = "toolStripMenuItem11";
            resources.ApplyResources(this.toolStripMenuItem11, "toolStripMenuItem11");

            this.movementOrdersToolStripMenuItem.Image = global::Signals_Basic.Properties.Resources.page_white_text;
            this.movementOrdersToolStripMenuItem.Name = "movementOrdersToolStripMenuItem";
            resources.ApplyResources(this.movementOrdersToolStripMenuItem, "movementOrdersToolStripMenuItem");
            this.movementOrdersToolStripMenuItem.Click += new System.EventHandler(this.movementOrdersToolStripMenuItem_Click);

            this.plannedEngineeringWorksToolStripMenuItem.Name = "plannedEngineeringWorksToolStripMenuItem";
            resources.ApplyResources(this.plannedEngineeringWorksToolStripMenuItem, "plannedEngineeringWorksToolStripMenuItem");
            this.plannedEngineeringWorksToolStripMenuItem.Click += new System.EventHandler(this.plannedEngineeringWorksToolStripMenuItem_Click);

            resources.ApplyResources(this.talkToTechnicianToolStripMenuItem, "talkToTechnicianToolStripMenuItem");
            this.talkToTechnicianToolStripMenuItem.Image = global::Signals_Basic.Properties.Resources.wrench;
            this.talkToTechnicianToolStripMenuItem.Name = "talkToTechnicianToolStripMenuItem";
            this.talkToTechnicianToolStripMenuItem.Click += new System.EventHandler(this.talkToTechnicianToolStripMenuItem_Click);

            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");

            resources.ApplyResources(this.catenaryControlsToolStripMenuItem, "catenaryControlsToolStripMenuItem");
            this.catenaryControlsToolStripMenuItem.Name = "catenaryControlsToolStripMenuItem";
            this.catenaryControlsToolStripMenuItem.Click += new System.EventHandler(this.catenaryControlsToolStripMenuItem_Click);

            resources.ApplyResources(this.catenaryOverviewToolStripMenuItem, "catenaryOverviewToolStripMenuItem");
            this.catenaryOverviewToolStripMenuItem.Name = "catenaryOverviewToolStripMenuItem";
            this.catenaryOverviewToolStripMenuItem.Click += new System.EventHandler(this.catenaryOverviewToolStripMenuItem_Click);

            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            resources.ApplyResources(this.toolStripMenuItem7, "toolStripMenuItem7");

            this.toolStripMenuItem2.Image = global::Signals_Basic.Properties.Resources.money;
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            this.toolStripMenuItem2.Click += new System.EventHandler(this.toolStripMenuItem2_Click);

            this.notebookToolStripMenuItem.Image = global::Signals_Basic.Properties.Resources.book_open;
            this.notebookToolStripMenuItem.Name = "notebookToolStripMenuItem";
            resources.ApplyResources(this.notebookToolStripMenuItem, "notebookToolStripMenuItem");
            this.notebookToolStripMenuItem.Click += new System.EventHandler(this.notebookToolStripMenuItem_Click);

            this.upcomingTrainsToolStripMenuItem1.Name = "upcomingTrainsToolStripMenuItem1";
            resources.ApplyResources(this.upcomingTrainsToolStripMenuItem1, "upcomingTrainsToolStripMenuItem1");
            this.upcomingTrainsToolStripMenuItem1.Click += new System.EventHandler(this.upcomingTrainsToolStripMenuItem1_Click);

            this.toolStripMenuItem8.Name = "toolStripMenuItem8";
            resources.ApplyResources(this.toolStripMenuItem8, "toolStripMenuItem8");

            this.magnifierToolStripMenuItem.Image = global::Signals_Basic.Properties.Resources.magnifier;
            this.magnifierToolStripMenuItem.Name = "magnifierToolStripMenuItem";
            resources.ApplyResources(this.magnifierToolStripMenuItem, "magnifierToolStripMenuItem");
            this.magnifierToolStripMenuItem.Click += new System.EventHandler(this.magnifierToolStripMenuItem_Click);

            this.editToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.settingsToolStripMenuItem1});
            this.editToolStripMenuItem1.Name = "editToolStripMenuItem1";
            resources.ApplyResources(this.editToolStripMenuItem1, "editToolStripMenuItem1");

            this.settingsToolStripMenuItem1.Image = global::Signals_Basic.Properties.Resources.cog;
            this.settingsToolStripMenuItem1.Name = "settingsToolStripMenuItem1";
            resources.ApplyResources(this.settingsToolStripMenuItem1, "settingsToolStripMenuItem1");
            this.settingsToolStripMenuItem1.Click += new System.EventHandler(this.settingsToolStripMenuItem1_Click);

            this.designToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.routesToolStripMenuItem,
            this.flankingToolStripMenuItem,
            this.toolStripMenuItem5,
            this.viewDataToolStripMenuItem,
            this.consoleToolStripMenuItem,
            this.conversationsToolStripMenuItem,
            this.trackProfilesToolStripMenuItem,
            this.toolStripMenuItem6,
            this.yardPowerFailureToolStripMenuItem,
            this.yardPowerResumeToolStripMenuItem,
            this.toolStripMenuItem9,
            this.diagnosticsToolStripMenuItem,
            this.prespawnLogToolStripMenuItem,
            this.toolStripMenuItem10,
            this.steamWhistleTestToolStripMenuItem,
            this.timetableDiagnosticsToolStripMenuItem,
            this.toolStripMenuItem12,
            this.prototypeVectorLayoutToolStripMenuItem,
            this.prototypeSpeecGaugeToolStripMenuItem});
            this.designToolStripMenuItem.Name = "designToolStripMenuItem";
            resources.ApplyResources(this.designToolStripMenuItem, "designToolStripMenuItem");

            this.routesToolStripMenuItem.Image = global::Signals_Basic.Properties.Resources.arrow_switch;
            this.routesToolStripMenuItem.Name = "routesToolStripMenuItem";
            resources.ApplyResources(this.routesToolStripMenuItem, "routesToolStripMenuItem");
            this.routesToolStripMenuItem.Click += new System.EventHandler(this.routesToolStripMenuItem_Click);

            this.flankingToolStripMenuItem.Name = "flankingToolStripMenuItem";
            resources.ApplyResources(this.flankingToolStripMenuItem, "flankingToolStripMenuItem");
            this.flankingToolStripMenuItem.Click += new System.EventHandler(this.flankingToolStripMenuItem_Click);

            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            resources.ApplyResources(this.toolStripMenuItem5, "toolStripMenuItem5");

            this.viewDataToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.simulationToolStripMenuItem1,
            this.routesToolStripMenuItem1,
            this.switchesToolStripMenuItem,
            this.startButtonsToolStripMenuItem,
            this.switchkeysToolStripMenuItem,
            this.tracksToolStripMenuItem,
            this.blocksToolStripMenuItem,
            this.announcementButtonsToolStripMenuItem,
            this.catenaryGroupsToolStripMenuItem,
            this.catenarySUPERGroupsToolStripMenuItem,
            this.stacksToolStripMenuItem,
            this.commSystemToolStripMenuItem});
            this.viewDataToolStripMenuItem.Name = "viewDataToolStripMenuItem";
            resources.ApplyResources(this.viewDataToolStripMenuItem, "viewDataToolStripMenuItem");

            this.simulationToolStripMenuItem1.Name = "simulationToolStripMenuItem1";
            resources.ApplyResources(this.simulationToolStripMenuItem1, "simulationToolStripMenuItem1");
            this.simulationToolStripMenuItem1.Click += new System.EventHandler(this.simulationToolStripMenuItem1_Click);

            this.routesToolStripMenuItem1.Name = "routesToolStripMenuItem1";
            resources.ApplyResources(this.routesToolStripMenuItem1, "routesToolStripMenuItem1");
            this.routesToolStripMenuItem1.Click += new System.EventHandler(this.routesToolStripMenuItem1_Click);

            this.switchesToolStripMenuItem.Name = "switchesToolStripMenuItem";
            resources.ApplyResources(this.switchesToolStripMenuItem, "switchesToolStripMenuItem");
            this.switchesToolStripMenuItem.Click += new System.EventHandler(this.switchesToolStripMenuItem_Click);

            this.startButtonsToolStripMenuItem.Name = "startButtonsToolStripMenuItem";
            resources.ApplyResources(this.startButtonsToolStripMenuItem, "startButtonsToolStripMenuItem");
            this.startButtonsToolStripMenuItem.Click += new System.EventHandler(this.startButtonsToolStripMenuItem_Click);

            this.switchkeysToolStripMenuItem.Name = "switchkeysToolStripMenuItem";
            resources.ApplyResources(this.switchkeysToolStripMenuItem, "switchkeysToolStripMenuItem");
            this.switchkeysToolStripMenuItem.Click += new System.EventHandler(this.switchkeysToolStripMenuItem_Click);

            this.tracksToolStripMenuItem.Name = "tracksToolStripMenuItem";
            resources.ApplyResources(this.tracksToolStripMenuItem, "tracksToolStripMenuItem");
            this.tracksToolStripMenuItem.Click += new System.EventHandler(this.tracksToolStripMenuItem_Click);

            this.blocksToolStripMenuItem.Name = "blocksToolStripMenuItem";
            resources.ApplyResources(this.blocksToolStripMenuItem, "blocksToolStripMenuItem");
            this.blocksToolStripMenuItem.Click += new System.EventHandler(this.blocksToolStripMenuItem_Click);

            this.announcementButtonsToolStripMenuItem.Name = "announcementButtonsToolStripMenuItem";
            resources.ApplyResources(this.announcementButtonsToolStripMenuItem, "announcementButtonsToolStripMenuItem");
            this.announcementButtonsToolStripMenuItem.Click += new System.EventHandler(this.announcementButtonsToolStripMenuItem_Click);

            this.catenaryGroupsToolStripMenuItem.Name = "catenaryGroupsToolStripMenuItem";
            resources.ApplyResources(this.catenaryGroupsToolStripMenuItem, "catenaryGroupsToolStripMenuItem");
            this.catenaryGroupsToolStripMenuItem.Click += new System.EventHandler(this.catenaryGroupsToolStripMenuItem_Click);

            this.catenarySUPERGroupsToolStripMenuItem.Name = "catenarySUPERGroupsToolStripMenuItem";
            resources.ApplyResources(this.catenarySUPERGroupsToolStripMenuItem, "catenarySUPERGroupsToolStripMenuItem");

            this.stacksToolStripMenuItem.Name = "stacksToolStripMenuItem";
            resources.ApplyResources(this.stacksToolStripMenuItem, "stacksToolStripMenuItem");
            this.stacksToolStripMenuItem.Click += new System.EventHandler(this.stacksToolStripMenuItem_Click);

            this.commSystemToolStripMenuItem.Name = "commSystemToolStripMenuItem";
            resources.ApplyResources(this.commSystemToolStripMenuItem, "commSystemToolStripMenuItem");
            this.commSystemToolStripMenuItem.Click += new System.EventHandler(this.commSystemToolStripMenuItem_Click);

            this.consoleToolStripMenuItem.Name = "consoleToolStripMenuItem";
            resources.ApplyResources(this.consoleToolStripMenuItem, "consoleToolStripMenuItem");
            this.consoleToolStripMenuItem.Click += new System.EventHandler(this.consoleToolStripMenuItem_Click);

            this.conversationsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.trainWaitingAtSignalToolStripMenuItem,
            this.neighbourRequestAltTrackToolStripMenuItem,
            this.neighbourNotifiesOfDelayToolStripMenuItem,
            this.neighbouToolStripMenuItem,
            this.neighbourRequestsDirChangeToolStripMenuItem,
            this.greaserRequestsSwitchThrownToolStripMenuItem,
            this.requestStartOfPossessionToolStripMenuItem,
            this.notifyEndOfPossessionToolStripMenuItem,
            this.requestStartOfCatenaryEarthingToolStripMenuItem,
            this.notifyEndOfCatenaryEarthingToolStripMenuItem});
            this.conversationsToolStripMenuItem.Name = "conversationsToolStripMenuItem";
            resources.ApplyResources(this.conversationsToolStripMenuItem, "conversationsToolStripMenuItem");

            this.trainWaitingAtSignalToolStripMenuItem.Name = "trainWaitingAtSignalToolStripMenuItem";
            resources.ApplyResources(this.trainWaitingAtSignalToolStripMenuItem, "trainWaitingAtSignalToolStripMenuItem");
            this.trainWaitingAtSignalToolStripMenuItem.Click += new System.EventHandler(this.trainWaitingAtSignalToolStripMenuItem_Click);

            this.neighbourRequestAltTrackToolStripMenuItem.Name = "neighbourRequestAltTrackToolStripMenuItem";
            resources.ApplyResources(this.neighbourRequestAltTrackToolStripMenuItem, "neighbourRequestAltTrackToolStripMenuItem");
            this.neighbourRequestAltTrackToolStripMenuItem.Click += new System.EventHandler(this.neighbourRequestAltTrackToolStripMenuItem_Click);

            this.neighbourNotifiesOfDelayToolStripMenuItem.Name = "neighbourNotifiesOfDelayToolStripMenuItem";
            resources.ApplyResources(this.neighbourNotifiesOfDelayToolStripMenuItem, "neighbourNotifiesOfDelayToolStripMenuItem");
            this.neighbourNotifiesOfDelayToolStripMenuItem.Click += new System.EventHandler(this.neighbourNotifiesOfDelayToolStripMenuItem_Click);

            this.neighbouToolStripMenuItem.Name = "neighbouToolStripMenuItem";
            resources.ApplyResources(this.neighbouToolStripMenuItem, "neighbouToolStripMenuItem");
            this.neighbouToolStripMenuItem.Click += new System.EventHandler(this.neighbouToolStripMenuItem_Click);

            this.neighbourRequestsDirChangeToolStripMenuItem.Name = "neighbourRequestsDirChangeToolStripMenuItem";
            resources.ApplyResources(this.neighbourRequestsDirChangeToolStripMenuItem, "neighbourRequestsDirChangeToolStripMenuItem");
            this.neighbourRequestsDirChangeToolStripMenuItem.Click += new System.EventHandler(this.neighbourRequestsDirChangeToolStripMenuItem_Click);

            this.greaserRequestsSwitchThrownToolStripMenuItem.Name = "greaserRequestsSwitchThrownToolStripMenuItem";
            resources.ApplyResources(this.greaserRequestsSwitchThrownToolStripMenuItem, "greaserRequestsSwitchThrownToolStripMenuItem");

            this.requestStartOfPossessionToolStripMenuItem.Name = "requestStartOfPossessionToolStripMenuItem";
            resources.ApplyResources(this.requestStartOfPossessionToolStripMenuItem, "requestStartOfPossessionToolStripMenuItem");

            this.notifyEndOfPossessionToolStripMenuItem.Name = "notifyEndOfPossessionToolStripMenuItem";
            resources.ApplyResources(this.notifyEndOfPossessionToolStripMenuItem, "notifyEndOfPossessionToolStripMenuItem");

            this.requestStartOfCatenaryEarthingToolStripMenuItem.Name = "requestStartOfCatenaryEarthingToolStripMenuItem";
            resources.ApplyResources(this.requestStartOfCatenaryEarthingToolStripMenuItem, "requestStartOfCatenaryEarthingToolStripMenuItem");

            this.notifyEndOfCatenaryEarthingToolStripMenuItem.Name = "notifyEndOfCatenaryEarthingToolStripMenuItem";
            resources.ApplyResources(this.notifyEndOfCatenaryEarthingToolStripMenuItem, "notifyEndOfCatenaryEarthingToolStripMenuItem");

            this.trackProfilesToolStripMenuItem.Name = "trackProfilesToolStripMenuItem";
            resources.ApplyResources(this.trackProfilesToolStripMenuItem, "trackProfilesToolStripMenuItem");
            this.trackProfilesToolStripMenuItem.Click += new System.EventHandler(this.trackProfilesToolStripMenuItem_Click);

            this.toolStripMenuItem6.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.severeToolStripMenuItem,
            this.warningToolStripMenuItem,
            this.acceptableToolStripMenuItem});
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            resources.ApplyResources(this.toolStripMenuItem6, "toolStripMenuItem6");

            this.severeToolStripMenuItem.Name = "severeToolStripMenuItem";
            resources.ApplyResources(this.severeToolStripMenuItem, "severeToolStripMenuItem");

            this.warningToolStripMenuItem.Name = "warningToolStripMenuItem";
            resources.ApplyResources(this.warningToolStripMenuItem, "warningToolStripMenuItem");

            this.acceptableToolStripMenuItem.Name = "acceptableToolStripMenuItem";
            resources.ApplyResources(this.acceptableToolStripMenuItem, "acceptableToolStripMenuItem");

            this.yardPowerFailureToolStripMenuItem.Name = "yardPowerFailureToolStripMenuItem";
            resources.ApplyResources(this.yardPowerFailureToolStripMenuItem, "yardPowerFailureToolStripMenuItem");
            this.yardPowerFailureToolStripMenuItem.Click += new System.EventHandler(this.yardPowerFailureToolStripMenuItem_Click);

            this.yardPowerResumeToolStripMenuItem.Name = "yardPowerResumeToolStripMenuItem";
            resources.ApplyResources(this.yardPowerResumeToolStripMenuItem, "yardPowerResumeToolStripMenuItem");
            this.yardPowerResumeToolStripMenuItem.Click += new System.EventHandler(this.yardPowerResumeToolStripMenuItem_Click);

            this.toolStripMenuItem9.Name = "toolStripMenuItem9";
            resources.ApplyResources(this.toolStripMenuItem9, "toolStripMenuItem9");

            this.diagnosticsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.languageTranslationsToolStripMenuItem,
            this.conversationTranslationsToolStripMenuItem});
            this.diagnosticsToolStripMenuItem.Name = "diagnosticsToolStripMenuItem";
            resources.ApplyResources(this.diagnosticsToolStripMenuItem, "diagnosticsToolStripMenuItem");

            this.languageTranslationsToolStripMenuItem.Name = "languageTranslationsToolStripMenuItem";
            resources.ApplyResources(this.languageTranslationsToolStripMenuItem, "languageTranslationsToolStripMenuItem");
            this.languageTranslationsToolStripMenuItem.Click += new System.EventHandler(this.languageTranslationsToolStripMenuItem_Click);

            this.conversationTranslationsToolStripMenuItem.Name = "conversationTranslationsToolStripMenuItem";
            resources.ApplyResources(this.conversationTranslationsToolStripMenuItem, "conversationTranslationsToolStripMenuItem");
            this.conversationTranslationsToolStripMenuItem.Click += new System.EventHandler(this.conversationTranslationsToolStripMenuItem_Click);

            this.prespawnLogToolStripMenuItem.Name = "prespawnLogToolStripMenuItem";
            resources.ApplyResources(this.prespawnLogToolStripMenuItem, "prespawnLogToolStripMenuItem");
            this.prespawnLogToolStripMenuItem.Click += new System.EventHandler(this.prespawnLogToolStripMenuItem_Click);

            this.toolStripMenuItem10.Name = "toolStripMenuItem10";
            resources.ApplyResources(this.toolStripMenuItem10, "toolStripMenuItem10");

            this.steamWhistleTestToolStripMenuItem.Name = "steamWhistleTestToolStripMenuItem";
            resources.ApplyResources(this.steamWhistleTestToolStripMenuItem, "steamWhistleTestToolStripMenuItem");
            this.steamWhistleTestToolStripMenuItem.Click += new System.EventHandler(this.steamWhistleTestToolStripMenuItem_Click);

            this.timetableDiagnosticsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.analyzeConflictsToolStripMenuItem});
            this.timetableDiagnosticsToolStripMenuItem.Name = "timetableDiagnosticsToolStripMenuItem";
            resources.ApplyResources(this.timetableDiagnosticsToolStripMenuItem, "timetableDiagnosticsToolStripMenuItem");

            this.analyzeConflictsToolStripMenuItem.Name = "analyzeConflictsToolStripMenuItem";
            resources.ApplyResources(this.analyzeConflictsToolStripMenuItem, "analyzeConflictsToolStripMenuItem");
            this.analyzeConflictsToolStripMenuItem.Click += new System.EventHandler(this.analyzeConflictsToolStripMenuItem_Click);

            this.toolStripMenuItem12.Name = "toolStripMenuItem12";
            resources.ApplyResources(this.toolStripMenuItem12, "toolStripMenuItem12");

            this.prototypeVectorLayoutToolStripMenuItem.Name = "prototypeVectorLayoutToolStripMenuItem";
            resources.ApplyResources(this.prototypeVectorLayoutToolStripMenuItem, "prototypeVectorLayoutToolStripMenuItem");
            this.prototypeVectorLayoutToolStripMenuItem.Click += new System.EventHandler(this.prototypeVectorLayoutToolStripMenuItem_Click);

            this.prototypeSpeecGaugeToolStripMenuItem.Name = "prototypeSpeecGaugeToolStripMenuItem";
            resources.ApplyResources(this.prototypeSpeecGaugeToolStripMenuItem, "prototypeSpeecGaugeToolStripMenuItem");
            this.prototypeSpeecGaugeToolStripMenuItem.Click += new System.EventHandler(this.prototypeSpeecGaugeToolStripMenuItem_Click);

            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.manualToolStripMenuItem,
            this.toolStripMenuItem1,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
            this.helpToolStripMenuItem.DropDownOpening += new System.EventHandler(this.helpToolStripMenuItem_DropDownOpening);

            this.manualToolStripMenuItem.Image = global::Signals_Basic.Properties.Resources.book;
            this.manualToolStripMenuItem.Name = "manualToolStripMenuItem";
            resources.ApplyResources(this.manualToolStripMenuItem, "manualToolStripMenuItem");
            this.manualToolStripMenuItem.Click += new System.EventHandler(this.manualToolStripMenuItem_Click);

            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");

            this.aboutToolStripMenuItem.Image = global::Signals_Basic.Properties.Resources.information;
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            resources.ApplyResources(this.aboutToolStripMenuItem, "aboutToolStripMenuItem");
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);

            resources.ApplyResources(this.statusStrip, "statusStrip");
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.volumeLabel,
            this.lastSavedToolStripLabel,
            this.lastSavedLabel,
            this.speedLabel,
            this.longDateLabel,
            this.riseSetLabel,
            this.riseLabel,
            this.setLabel,
            this.visibilityLabel,
            this.spacer2,
            this.salaryLabel,
            this.routeFeedbackLabel,
            this.spacer});
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.DoubleClick += new System.EventHandler(this.statusStrip_DoubleClick_1);

            this.volumeLabel.BackColor = System.Drawing.SystemColors.Control;
            this.volumeLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            resources.ApplyResources(this.volumeLabel, "volumeLabel");
            this.volumeLabel.Image = global::Signals_Basic.Properties.Resources.sound;
            this.volumeLabel.Margin = new System.Windows.Forms.Padding(5, 3, 3, 2);
            this.volumeLabel.Name = "volumeLabel";
            this.volumeLabel.Click += new System.EventHandler(this.volumeLabel_Click);

            this.lastSavedToolStripLabel.BackColor = System.Drawing.SystemColors.Control;
            this.lastSavedToolStripLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.lastSavedToolStripLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            resources.ApplyResources(this.lastSavedToolStripLabel, "lastSavedToolStripLabel");
            this.lastSavedToolStripLabel.Margin = new System.Windows.Forms.Padding(3, 3, 0, 2);
            this.lastSavedToolStripLabel.Name = "lastSavedToolStripLabel";
            this.lastSavedToolStripLabel.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);

            this.lastSavedLabel.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.lastSavedLabel, "lastSavedLabel");
            this.lastSavedLabel.Margin = new System.Windows.Forms.Padding(-6, 3, 3, 2);
            this.lastSavedLabel.Name = "lastSavedLabel";

            resources.ApplyResources(this.speedLabel, "speedLabel");
            this.speedLabel.BackColor = System.Drawing.Color.Transparent;
            this.speedLabel.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right)));
            this.speedLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.speedLabel.Name = "speedLabel";

            this.longDateLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.longDateLabel, "longDateLabel");
            this.longDateLabel.Margin = new System.Windows.Forms.Padding(8, 3, 0, 2);
            this.longDateLabel.Name = "longDateLabel";

            this.riseSetLabel.BackColor = System.Drawing.Color.Transparent;
            this.riseSetLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.riseSetLabel.Image = global::Signals_Basic.Properties.Resources.weather_sun;
            resources.ApplyResources(this.riseSetLabel, "riseSetLabel");
            this.riseSetLabel.Margin = new System.Windows.Forms.Padding(12, 3, 0, 2);
            this.riseSetLabel.Name = "riseSetLabel";
            this.riseSetLabel.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);

            this.riseLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.riseLabel, "riseLabel");
            this.riseLabel.Image = global::Signals_Basic.Properties.Resources.small_arrow_up;
            this.riseLabel.Margin = new System.Windows.Forms.Padding(2, 3, 0, 2);
            this.riseLabel.Name = "riseLabel";

            this.setLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.setLabel, "setLabel");
            this.setLabel.Image = global::Signals_Basic.Properties.Resources.small_arrow_down;
            this.setLabel.Name = "setLabel";
            this.setLabel.Padding = new System.Windows.Forms.Padding(0, 0, 5, 0);

            this.visibilityLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.visibilityLabel, "visibilityLabel");
            this.visibilityLabel.Image = global::Signals_Basic.Properties.Resources.eye;
            this.visibilityLabel.Margin = new System.Windows.Forms.Padding(5, 3, 5, 2);
            this.visibilityLabel.Name = "visibilityLabel";

            this.spacer2.BackColor = System.Drawing.Color.Transparent;
            this.spacer2.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.spacer2.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.spacer2.Name = "spacer2";
            resources.ApplyResources(this.spacer2, "spacer2");

            this.salaryLabel.BackColor = System.Drawing.Color.Transparent;
            this.salaryLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.salaryLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            resources.ApplyResources(this.salaryLabel, "salaryLabel");
            this.salaryLabel.Image = global::Signals_Basic.Properties.Resources.money;
            this.salaryLabel.Margin = new System.Windows.Forms.Padding(10, 3, 5, 2);
            this.salaryLabel.Name = "salaryLabel";

            this.routeFeedbackLabel.BackColor = System.Drawing.SystemColors.Control;
            this.routeFeedbackLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            resources.ApplyResources(this.routeFeedbackLabel, "routeFeedbackLabel");
            this.routeFeedbackLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 2);
            this.routeFeedbackLabel.Name = "routeFeedbackLabel";

            resources.ApplyResources(this.spacer, "spacer");
            this.spacer.BackColor = System.Drawing.Color.Transparent;
            this.spacer.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.spacer.Margin = new System.Windows.Forms.Padding(0);
            this.spacer.Name = "spacer";
            this.spacer.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.spacer.Spring = true;

            this.blinkTimer.Enabled = true;
            this.blinkTimer.Interval = 200;
            this.blinkTimer.Tick += new System.EventHandler(this.blinkTimer_Tick);

            this.saveBlinkTimer.Enabled = true;
            this.saveBlinkTimer.Interval = 80;
            this.saveBlinkTimer.Tick += new System.EventHandler(this.saveBlinkTimer_Tick);

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.menuStrip1);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.DoubleBuffered = true;
            this.IsMdiContainer = true;
            this.KeyPreview = true;
            this.Name = "Main";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.Main_Load);
            this.Shown += new System.EventHandler(this.Main_Shown);
            this.Activated += new System.EventHandler(this.Main_Activated);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Main_KeyUp);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Main_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Main_KeyDown);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Error codes reported when the activation key is invalid
        /// </summary>
        private enum KeyErrorCodes : int
        {
            /// <summary>
            /// Set by ValidateKey when the guid line plus ".key" differs from the key file's name;
            /// like the others, it is stored in keyErrorCode as hexadecimal.
            /// </summary>
            NameMismatch = 1600631744,
            /// <summary>
            /// Reported when versionMatches is false.
            /// </summary>
            DateMismatch = 654082762,
            ProductMismatch = 1119636611,
            /// <summary>
            /// Reported when the key cannot be read or decrypted, or when any exception occurs
            /// while it is parsed.
            /// </summary>
            DecryptError = 465721950,
        }

        /// <summary>
        /// Registration data read from the activation key
        /// </summary>
        public struct RegistrationData
        {
            public string name;
            public string email;
            public string date;
            public string guid;
        }
    }
}
