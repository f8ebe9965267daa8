using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using SimpleSignals;
using Common;
using Common.Debug;
using Common.Helpers;
using Common.Wrappers;
using SimpleSignals.Comm;
using SimpleSignals.GamePlay;
using SimpleSignals.Infrastructure;
using SimpleSignals.Interlocking;
using SimpleSignals.MovementOrders;
using SimpleSignals.Plugins;
using SimpleSignals.Prespawning;
using SimpleSignals.Serialization;
using SimpleSignals.TimeTable;
using SimpleSignals.UI;
using SimpleSignals.UI.Buttons;
using SimpleSignals.Vehicles;
using System.Threading;

namespace SimpleSignals.Simulation {
    [Serializable]public partial class Sim
    {
        #region CONSTANTS
        /* Since the load takes a variable amount of time,
         * progress bar updates are simulated by numbers of percentage completed.
         */
        private const int NUM_PROGRESSBAR = 54;// # things to load, divide by 100
        /// <summary>
        /// NUM_PROGRESSBAR_LOADING roughly matches the 23 UpdateLoadValue calls made in
        /// Load(SimLoadSave). Keep it in step when steps are added or removed.
        /// </summary>
        private const int NUM_PROGRESSBAR_LOADING = 23; // # things to load, divide by 100

        private const string DELAYED_LINKED_RENAME_TEXT = "loc>";

        /// <summary>
        /// This is appended to the end of the custom error message when the user cancels the timetable load
        /// </summary>
        public const string USER_CANCEL_LOAD = "USER_CANCEL_LOAD";

        private const string JET_OLEDB = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=";

        /// <summary>
        /// The minimum number of minutes between logging a broken failure switch 
        /// </summary>
        private const int MINFAILUREOFFSET = 5; 

        /// <summary>
        /// The maximum number of minutes between logging a broken failure switch 
        /// </summary>
        private const int MAXFAILUREOFFSET = 15; 

        /// <summary>
        /// The minimum visibility it can be, when 0% set
        /// </summary>
        private const int POORVISIBILITYMIN = 25;

        /// <summary>
        /// The maximum visibility it can be
        /// </summary>
        private const int POORVISIBILITYMAX = 2000;

        /// <summary>
        /// The minimum visibility it can be, when 100% set
        /// </summary>
        private const int POORVISIBILITYMAXAT100 = 100;

        /// <summary>
        /// Minutes taken to move between full night and full day.
        /// </summary>
        private const double SUN_TRANSITION_BUFFER = 15; // the time for between complete night and complete day

        private const string RESOURCETIMETABLE = "zenlalix_timetable";
        #endregion
        private double numProgBarUpdates;
        private double loadPosition;

        private Log log;
        /// <summary>
        /// The Scenario being run
        /// </summary>
        private Scenario scenario;

        private SwitchResetButton switchResetButton;
        /// <summary>
        /// The list of active SpawnStacks
        /// </summary>
        public List<SpawnStack> spawnStacks;
        /// <summary>
        /// The MetaData from the timetable load
        /// </summary>
        public TimeTableMetaData timeTableMetaData;

        /**
        * Since Paths are similar, there is no reason to reread the heavy signal permissive route chunks from the
        * annoying timetable database each time. This is used to store those values for a given timetable.
        */
        private List<SimpleSignals.Prespawning.Path> pathTemplates;

        // Communications options
        private bool notrains; // used by expert panel stuff
        private bool spawnConfirm; // same as above

        private OnBriefingRequired briefingRequired;
        private LockAuxiliaryUI lockAuxiliaryUI;
        private LockAuxiliaryUI unlockAuxiliaryUI;
        private bool loading;
        private bool keyValidated;

        private Point magnifyCenter;
        private Point defaultMagnifyCenter;

        /**
         * A bool denoting that the user is currently placing a hook
         */
        private bool placingDangerHook;
        /**
         * A bool denoting that the user is currently removing a hook
         */
        private bool removingDangerHook;
        /**
         * A bool denoting that the user is currently placing a label
         */
        private bool placingDangerLabel;
        /**
         * A bool denoting that the user is currently removing a label
         */
        private bool removingDangerLabel;
        /// <summary>
        /// Provides random numbers for things which happen randomly
        /// </summary>
        private Random randomProvider;

        /// <summary>
        /// A collection of staff names with the index as a key
        /// </summary>
        public Dictionary<int, StaffName> staffNames;

        /// <summary>
        /// Text manager for the system
        /// </summary>
        public static ResourceManager rmSystem_static; // static due to the schedule
        /// <summary>
        /// Text manager for the panel
        /// </summary>
        public static ResourceManager rmPanel_static; // static due to the schedule
        /// <summary>
        /// The parent Form
        /// </summary>
        public static Form parent_static;
        //Debug stuff
        private Bitmap panelBackground;
        /**
         * List of all Switches out of cor, so that it can check whether the fault persists
         */
        private List<SwitchIrregularity> switchOOCIrregularities;
        /**
         * List of all Tracks that are / are about to be non-conductive to electric trains 
         */
        private List<TrackIrregularity> trackIrregularities;
        /**
         * A Dictionary of all the movement order decks in use
         */
        public Dictionary<MovementOrder.Kind, Dictionary<int, string[]>> movementOrderTemplates;
        /// <summary>
        /// The Dictionary of all the Tracks in the layout linking to their station names
        /// </summary>
        internal Dictionary<String,List<Track>> StationTracks;
        /// <summary>
        /// The RollingStock for every running train
        /// </summary>
        public Dictionary<int, RollingStockList> rollingStockLists;
        /**
         * A Dictionary of all the StackHelpers for aiding spawning
         */
        private Dictionary<String, List<StackHelper>> stackHelpers;
        private Dictionary<int, RollingStock> vehicleTemplates;
        /**
         * A Dictionary of all Consist templates for spawning
         */
        public Dictionary<int, RollingStockList> consistTemplates;
        /// <summary>
        /// A list of all nouvelles
        /// </summary>
        public List<MovementOrder> MovementOrders;
        /// <summary>
        /// A Dictionary of all informational orders given by the system
        /// </summary>
        private Dictionary<string, MovementOrderList> softOrders;
        private Dictionary<Signal, String> heavySignalData;
        private Dictionary<Signal, String[]> permissiveTrackData;

        private bool DebugLoading;

        /// <summary>
        /// True if the simulation is being put together on the Designer
        /// </summary>
        public bool hasDesigned;

        private bool lockedPanel;
        /// <summary>
        /// Lets us know other stuff is selected too
        /// </summary>
        public bool Selecting;

        /// <summary>
        /// Initialises a certain amount of trains
        /// </summary>
        /// <returns>Whether it's all worked or not</returns>
        public Sim.SpawnDelegate spawnDelegate;

        /// <summary>
        /// A List of all the things which could be part of the user's guide
        /// </summary>
        private List<String> stationLocations;
        /// <summary>
        /// A List of all the things which should be deleted once the simulation ends
        /// </summary>
        public List<string> toDelete;

        // Gui only

        /// <summary>
        /// The Panel for the simulation
        /// </summary>
        public PanelForm panel;
        /// <summary>
        /// The Form used for the Garnock signaler
        /// </summary>
        public CommunicationsForm commForm;
        /// <summary>
        /// The Form used for static communications on Cathcart
        /// </summary>
        public TransceiverCommPanel transForm;

        /**
         * The electric system
         */
        public CatenarySystem catenarySystem;
        /**
         * The Communications system
         */
        public CommSystem commSystem;

        /**
         * The system that controls salary
         */
        public Salary salary;
        private String thisBox;

        /**
         * The current number of offers for revokation since the panel was last in focus
         */
        private int revokationCount;
        private DateTime timeToRouteRevoke;

        private Track spawnTrackForCallingOut;

        /**
         * List of VisibilityGroups
         */
        public List<VisibilityGroup> visibilityGroups;

        /// <summary>
        /// List of all CatenaryGroups
        /// </summary>
        public List<CatenaryGroup> catenaryGroups;

        /// <summary>
        /// List of all CatenarySuperGroups
        /// </summary>
        public List<CatenarySuperGroup> catenarySuperGroups;

        /**
         * The Dictionary of all settings for the Dispatch
         */
        private Dictionary<string, object> settings;

        /**
         * The ResourceManager for everything
         */
        public ResourceManager rmPanel;
        /**
         * The ResourceManager for some stuff
         */
        public ResourceManager rmSystem;

        /// <summary>
        /// The XML for the Switches
        /// </summary>
        public XMLTree switchTree;
        /// <summary>
        /// The XML for the start buttons
        /// </summary>
        public XMLTree startButtonTree;
        /// <summary>
        /// The XML for the end buttons
        /// </summary>
        public XMLTree endButtonTree;
        /// <summary>
        /// The XML for the Switch keys
        /// </summary>
        public XMLTree switchKeyTree;
        /// <summary>
        /// The XML for the Tracks
        /// </summary>
        public XMLTree trackTree;
        /// <summary>
        /// The XML for the telephone section
        /// </summary>
        public XMLTree announceTree;
        /// <summary>
        /// The XML for the send buttons
        /// </summary>
        public XMLTree sendButtonTree;
        /// <summary>
        /// The XML for the Switch keylights
        /// </summary>
        public XMLTree switchKeyLightTree;
        /// <summary>
        /// The XML for the sounds
        /// </summary>
        public XMLTree soundTree;
        /// <summary>
        /// The XML for the BlockSections
        /// </summary>
        public XMLTree sectionLightTree;
        /// <summary>
        /// The XML for danger labels
        /// </summary>
        public XMLTree dangerLabelTree;
        /// <summary>
        /// The XML for all custom changes
        /// </summary>
        public XMLTree miscTree;
        /// <summary>
        /// The XML for the coop buttons on the right
        /// </summary>
        public XMLTree coopButtonTree;

        /**
         * The SoundManager for the sounds
         */
        public SoundManager soundManager;
        /// <summary>
        /// A List of all the active Switchkeys
        /// </summary>
        public List<SwitchKey> switchKeys;
        /// <summary>
        /// A List of all the active Switches
        /// </summary>
        public List<Switch> switches;
        /// <summary>
        /// A List of all the active Signals
        /// </summary>
        public List<Signal> signals;
        /// <summary>
        /// A List of all the active Endbuttons
        /// </summary>
        public List<EndButton> endbuttons;
        /// <summary>
        /// A List of all the active Sendbuttons
        /// </summary>
        private List<SendButton> sendbuttons;
        /// <summary>
        /// A List of all the active Tracks
        /// </summary>
        public List<Track> tracks;
        /// <summary>
        /// A List of all the active Sections
        /// </summary>
        public List<Section> sections;
        /// <summary>
        /// A List of all the active Announcebuttons
        /// </summary>
        public List<AnnounceButton> announcebuttons;
        /// <summary>
        /// A List of all the active Coopbuttons
        /// </summary>
        private List<CoopButton> coopButtons;
        /// <summary>
        /// A HashTable of all the active Tracks to their avoiders
        /// </summary>
        public Hashtable trackHashed;
        /// <summary>
        /// A List of all the Platforms
        /// </summary>
        public List<Platform> platforms;

        /// <summary>
        /// The RouteList for Signals
        /// </summary>
        public RouteList routeList;
        /// <summary>
        /// The RouteList for Switches
        /// </summary>
        public FlankList flankList;
        /// <summary>
        /// The ConsisList for Schedule
        /// </summary>
        public ConsistList consistList;

        /// <summary>
        /// A List of all Signals who have active routes
        /// </summary>
        public List<Signal> activeSignals;
        /// <summary>
        /// A List of all routes that are active
        /// </summary>
        public List<Route> activeRoutes;
        /// <summary>
        /// List of timed delegates who didn't always succeed the first time they were run
        /// </summary>
        public List<DelayedDelegate> delayedDelegates;

        /**
         * The Schedule for the service
         */
        public Schedule schedule;
        /**
         * The file name for the timetable load
         */
        public string timeTableFileName;
        /**
         * The HitpointHT for the train detectors
         */
        private HitPointHT hitpoints;
        //Debugging
        /**
         * The DebugConsole for appearing glossy
         */
        private DebugConsole console;

        /// <summary>
        /// Should the sounds be played?
        /// </summary>
        private bool sounds;

        /// <summary>
        /// The parent Form for the panel
        /// </summary>
        private Form parent;

        private bool debug;
        private bool shift;
        private bool alt;
        private bool ctrl;
        private bool f1;
        private bool f2;
        private bool f3;
        private bool f4;
        private bool f5;
        private bool f6;
        private bool f7;
        private bool f8;
        private bool f9;
        private bool f10;
        private bool f11;
        private bool f12;
        private bool escape;
        private bool space;
        private bool plus;
        private bool minus;
        private bool p;
        private bool f;
        private bool key_1;
        private bool key_2;
        private bool key_3;
        private bool key_4;
        private bool key_5;
        private bool key_6;
        private bool key_7;
        private bool key_8;
        private bool key_9;
        private bool key_0;
        /// <summary>
        /// The timer which is the simulation timer
        /// </summary>
        public SimTimer timer;

        /// <summary>
        /// If at 6 dialation then the position to go to
        /// </summary>
        public bool flop;

        /// <summary>
        /// Are we designing?
        /// </summary>
        public bool designing;

        /// <summary>
        /// Are we placing a flank?
        /// </summary>
        public bool flanking;

        /// <summary>
        /// The switch greasing system
        /// </summary>
        public Greasing greasing;
        /// <summary>
        /// The engineering works system
        /// </summary>
        public EngineeringWorks works;
        private EngineeringWorkAdded engineeringWorkAdded;
        private ConsistSpeedChange consistSpeedChange;
        /// <summary>
        /// Localisation agent for this module
        /// </summary>
        private LocalizationAgent loc;

        /// <summary>
        /// The EndSevere delegate to call when that event is raised
        /// </summary>
        public EndSevere SevereEnd;
        /// <summary>
        /// The time to start darkening the panel
        /// </summary>
        private DateTime sunsetTime;
        /// <summary>
        /// The time to start brightening the panel
        /// </summary>
        private DateTime sunriseTime;
        private SimpleSignals.UI.Buttons.SignalDimmer signalDimmer;
        private bool once;
        /// <summary>
        /// Have we shown the briefing yet?
        /// </summary>
        private bool ShowedBriefing;

        private Dictionary<String, Bitmap> imgCache;

        private bool switchReset;

        private bool PowerChangeInEffect;

        private SimpleSignals.UI.Buttons.SendButton isDown;

        private Switch clickedSwitch;

        /// <summary>
        /// Do we do a draw?
        /// </summary>
        private bool dodraw;

        private OnSimTimeChange simTimeChange;
        private OnHoverText hoverTextChanged;
        private OnDesignClick designClick;
        private OnDesignMove designMove;
        private OnDesignHover designHover;
        private OnFlankClick flankClick;
        private OnViewDebug viewDebug;
        private OnDespawn despawn;
        private MagnifyCenterChanged magnifyCenterChanged;
        private DrawOccurred drawOccurred; // at the end when everything is loaded, so that the loading bar finishes

        private int magnifierLockCount;

        /// <summary>
        /// Should we currently save?
        /// </summary>
        public bool CanSave
        {
            get
            {
                // Saving is only allowed when a comm system exists and its keys are neutral. A
                // null commSystem also blocks saving, because Save ends by calling
                // commSystem.Save.
                bool output = true;
                if (commSystem != null)
                {
                    if (!commSystem.KeysNeutral)
                    {
                        output = false;
                    }
                }
                else
                {
                    output = false;
                }
                return output;
            }
        }
        /// <summary>
        /// Pack up the save object with specific info depending on this object
        /// </summary>
        /// <param name="saveObj"></param>
        public void Save(SimLoadSave saveObj)
        {
            #region SAVE CODE

            // Settings
            saveObj.settingsData.CatenaryExpert = (bool)this.settings["CATENARYEXPERT"];
            saveObj.settingsData.Delays = (int)this.settings["DELAYS"];
            saveObj.settingsData.DelaysUsed = (bool)this.settings["DELAYSUSED"];
            saveObj.settingsData.Difficulty = (int)this.settings["DIFFICULTY"];
            saveObj.settingsData.EngineeringWorks = (int)this.settings["ENGINEERINGWORKS"];
            saveObj.settingsData.ExtraTrains = (int)this.settings["EXTRATRAINS"];
            saveObj.settingsData.Irregularities = (int)this.settings["IRREGULARITIES"];
            saveObj.settingsData.LongDelayRange = (Point)this.settings["LONGDELAYRANGE"];
            saveObj.settingsData.LongDelays = (int)this.settings["LONGDELAYS"];
            saveObj.settingsData.StationDwelling = (int)this.settings["STATIONDWELLING"];
            saveObj.settingsData.MediumDelayRange = (Point)this.settings["MEDIUMDELAYRANGE"];
            saveObj.settingsData.MediumDelays = (int)this.settings["MEDIUMDELAYS"];
            saveObj.settingsData.PoorWeather = (int)this.settings["POORWEATHER"];
            saveObj.settingsData.PreferredTimeTable = (string)this.settings["PREFERREDTIMETABLE"];
            saveObj.settingsData.SmallDelayRange = (Point)this.settings["SMALLDELAYRANGE"];
            saveObj.settingsData.SmallDelays = (int)this.settings["SMALLDELAYS"];
            saveObj.settingsData.SuperRouteExpert = (bool)this.settings["SUPERROUTEEXPERT"];
            saveObj.settingsData.SwitchGreasing = (int)this.settings["SWITCHGREASING"];
            saveObj.settingsData.TimeTablePath = (string)this.settings["TIMETABLEPATH"];
            saveObj.settingsData.UseDefaultTimeTable = (bool)this.settings["USEDEFAULTTIMETABLE"];
            saveObj.settingsData.TrainWaitingExpert = (bool)this.settings["TRAINWAITINGEXPERT"];
            saveObj.settingsData.TimetableInfoExpert = (bool)this.settings["TIMETABLEINFOEXPERT"];
            saveObj.settingsData.MovementOrdersExpert = (bool)this.settings["MOVEMENTORDERSEXPERT"];
            saveObj.settingsData.TrainMustBeStoppedToGetOrdersExpert = (bool)this.settings["TRAINMUSTBESTOPPEDTOGETORDERSEXPERT"];
            saveObj.settingsData.DeletePrepOrdersExpert = (bool)this.settings["DELETEPREPORDERSEXPERT"];
            saveObj.settingsData.CoopExpert = (bool)this.settings["COOPEXPERT"];
            saveObj.settingsData.RouteToStackExpert = (bool)this.settings["ROUTETOSTACKEXPERT"];
            saveObj.settingsData.CommunicationCompleteExpert = (bool)this.settings["COMMUNICATIONCOMPLETEEXPERT"];
            saveObj.settingsData.StaffConfirmExpert = (bool)this.settings["STAFFCONFIRMEXPERT"];
            saveObj.settingsData.StabledTrainsExpert = (bool)this.settings["STABLEDTRAINSEXPERT"];
            saveObj.settingsData.TurnaroundIgnoreExpert = (bool)this.settings["TURNAROUNDIGNOREEXPERT"];
            saveObj.settingsData.OfferMovingExpert = (bool)this.settings["OFFERMOVINGEXPERT"];
            saveObj.settingsData.ConversationAutoHideExpert = (bool)this.settings["CONVERSATIONAUTOHIDEEXPERT"];
            saveObj.settingsData.WrongLineOfferExpert = (bool)this.settings["WRONGLINEOFFEREXPERT"];
            saveObj.settingsData.TrainLocationExpert = (bool)this.settings["TRAINLOCATIONEXPERT"];
            saveObj.settingsData.RouteSetAudibleExpert = (bool)this.settings["ROUTESETAUDIBLEEXPERT"];
            saveObj.settingsData.RouteSetAudibleSemiExpert = (bool)this.settings["ROUTESETAUDIBLESEMIEXPERT"];
            // Timetable meta
            saveObj.timeTableMetaData = timeTableMetaData;
            // --Generated/Loadable
            SimLoadSave.VisibilityGroupData vgd; // for adding VGroups
            // Visibility groups are keyed by ID. Load looks them up by this name and expects every
            // layout group to be present.
            foreach (VisibilityGroup vg in this.visibilityGroups)
            {
                vgd = new SimLoadSave.VisibilityGroupData();
                vgd.name = vg.ID;
                vgd.visibility = vg.Visibility;
                saveObj.visibilityGroupData.Add(vgd);
            }
            // Timer
            saveObj.TimerPaused = this.timer.Paused;
            // The speed multiplier is truncated to an int when saved.
            saveObj.TimerSpeed = (int)this.timer.SpeedMultiplier;
            saveObj.TimerTime = this.timer.Now;
            // Panel UI stuff
            saveObj.placingDangerHook = this.placingDangerHook;
            saveObj.placingDangerLabel = this.placingDangerLabel;
            saveObj.removingDangerHook = this.removingDangerHook;
            saveObj.removingDangerLabel = this.removingDangerLabel;
            // Tracks
            foreach (Track track in this.tracks)
            {
                track.Save(saveObj);
            }
            // Switch Keys
            foreach (SwitchKey swk in this.switchKeys)
            {
                swk.Save(saveObj);
            }
            // Switches
            foreach (Switch swt in this.switches)
            {
                swt.Save(saveObj);
            }
            // BlockSections
            foreach (Section bs in this.sections)
            {
                bs.Save(saveObj);
            }
            // Signals
            foreach (Signal signal in this.signals)
            {
                signal.Save(saveObj);
            }
            // End Buttons
            foreach (EndButton ebt in this.endbuttons)
            {
                ebt.Save(saveObj);
            }
            // Other
            saveObj.timeTableFileName = this.timeTableFileName;
            this.schedule.Save(saveObj);
            this.consistList.Save(saveObj);
            this.salary.Save(saveObj);
            SimLoadSave.TrackIrregularityData tid;
            foreach (TrackIrregularity track in this.trackIrregularities)
            {
                tid = new SimLoadSave.TrackIrregularityData();
                tid.endTime = track.endTime;
                tid.inProgress = track.inProgress;
                tid.startTime = track.startTime;
                // Tracks are stored by Description and are resolved again through
                // TrackByDescription on load.
                tid.track = track.track.Description;
                saveObj.trackIrregularityData.Add(tid);
            }
            this.greasing.Save(saveObj);
            SimLoadSave.AnnounceButtonData abd;
            foreach (AnnounceButton ann in this.announcebuttons)
            {
                abd = new SimLoadSave.AnnounceButtonData();
                abd.Announcements = ann.announcements;
                abd.state = (int)ann.State;
                abd.stateInternal = ann.GetInternalState();
                abd.track = ann.Track.Description;
                abd.targetTime = ann.targetTime;
                saveObj.announceButtonData.Add(abd);
            }
            this.works.Save(saveObj);
            this.routeList.Save(saveObj);
            foreach (CatenaryGroup cg in this.catenaryGroups)
            {
                cg.Save(saveObj);
            }
            foreach (CatenarySuperGroup csg in this.catenarySuperGroups)
            {
                csg.Save(saveObj);
            }
            // Connectors are written only when the catenary system is Valid. An invalid system
            // saves no connector data.
            if (this.catenarySystem.Valid)
            {
                for (int i = 0; i < this.catenarySystem.Count; i++)
                {
                    CatenaryConnector cc = this.catenarySystem[i];
                    cc.Save(saveObj);
                }
            }
            foreach (SpawnStack ss in this.spawnStacks)
            {
                ss.Save(saveObj);
            }
            // Just selected active routes and send buttons
            foreach (Route route in this.activeRoutes)
            {
                // Routes are stored by hash and signals by Description. Load resolves them through
                // routeList.WithHash and signalByName.
                saveObj.coreSimData.activeRoutes.Add(route.hash);
            }
            foreach (Signal sig in this.activeSignals)
            {
                saveObj.coreSimData.activeSignals.Add(sig.Description);
            }
            saveObj.coreSimData.powered = this.powered;
            saveObj.coreSimData.blinkTarget = this.blinkTarget;
            saveObj.coreSimData.flop = this.flop;
            saveObj.coreSimData.nextFailureTime = this.NextFailureTime;
            saveObj.coreSimData.once = this.once;
            saveObj.coreSimData.PowerChangeInEffect = this.PowerChangeInEffect;
            saveObj.coreSimData.revokationCount = this.revokationCount;
            // An empty string stands for no calling-out track.
            saveObj.coreSimData.spawnTrackForCallingOut = this.spawnTrackForCallingOut != null ? this.spawnTrackForCallingOut.Description : "";
            saveObj.coreSimData.switchReset = switchReset;
            saveObj.coreSimData.timeToCutPower = this.timeToCutPower;
            saveObj.coreSimData.timeToResumePower = this.timeToResumePower;
            saveObj.coreSimData.timeToRouteRevoke = this.timeToRouteRevoke;
            saveObj.coreSimData.weatherUpdate = this.weatherUpdate;
            // The dimmer position is stored as its integer enum value and cast back when loading.
            saveObj.coreSimData.signalDimmerPosition = (int)this.SignalDimmer.State;
            // Delegates to be carried out
            foreach(DelayedDelegate del in delayedDelegates)
            {
                // Each delegate gets this Sim so it can record what it refers to. Load passes the
                // Sim back to rebuild it.
                del.Save(saveObj, this);
            }
            this.commSystem.Save(saveObj);
            #endregion
        }
        /// <summary>
        /// Unpack the save object to populate information in the layout
        /// </summary>
        /// <param name="saveObj"></param>
        public void Load(SimLoadSave saveObj)
        {
            #region LOAD CODE
            // just magnify it the one time
            this.MagnifierLockCount++;
            // Timer - very non-dependent stuff
            this.timer.StartTime = saveObj.StartTime;
            this.timer.SpeedMultiplier = saveObj.TimerSpeed;
            // Each restore step advances loadPosition by one and reports loadPosition /
            // numProgBarUpdates, so the bar fraction rises evenly with the number of finished
            // steps. For example, with numProgBarUpdates at 25, the eleventh step reports 10 / 25
            // = 0.4. Adding or removing a step changes how far the bar gets by the end.
            this.UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            // Each of the four UI modes is only ever switched on by a restore. A flag saved as
            // false leaves the current property value unchanged instead of clearing it.
            if (saveObj.placingDangerHook)
            {
                this.PlacingDangerHook = saveObj.placingDangerHook;
            }
            if (saveObj.placingDangerLabel)
            {
                this.PlacingDangerLabel = saveObj.placingDangerLabel;
            }
            if (saveObj.removingDangerHook)
            {
                this.RemovingDangerHook = saveObj.removingDangerHook;
            }
            if (saveObj.removingDangerLabel)
            {
                this.RemovingDangerLabel = saveObj.removingDangerLabel;
            }
            this.UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            // Visibility Groups
            SimLoadSave.VisibilityGroupData vgd;
            foreach (VisibilityGroup vg in this.visibilityGroups)
            {
                // Find returns null when the save holds no entry for this group's ID. In that case
                // the visibility read on the next line throws NullReferenceException, so every
                // visibility group in the layout must be present in the save.
                vgd = saveObj.visibilityGroupData.Find(delegate(SimLoadSave.VisibilityGroupData d) { return d.name == vg.ID; });
                vg.Visibility = vgd.visibility;
            }
            this.UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            // Tracks
            SimLoadSave.TrackData save2;
            Track track2;
            // Saved tracks are matched to layout tracks by Description. A description missing from
            // the layout leaves track2 without a match before Load is called on it. This first
            // pass must come before everything below, which looks up tracks and expects their
            // state to be restored.
            for (int i = 0; i < saveObj.trackData.Count; i++)
            {
                save2 = saveObj.trackData[i];
                track2 = this.TrackByDescription(save2.Description);
                track2.Load(save2);
            }
            this.UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            // Switch Keys
            for (int i = 0; i < saveObj.switchKeyData.Count; i++)
            {
                SimLoadSave.SwitchKeyData data = saveObj.switchKeyData[i];
                // List.Find returns null when nothing matches, so every saved switch key, switch,
                // section and end button must still exist in the layout under the same description
                // or number.
                SwitchKey key = this.switchKeys.Find(delegate(SwitchKey key2) { return key2.Description == data.description; });
                key.Load(data);
            }
            this.UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            // Switches
            for (int i = 0; i < saveObj.switchData.Count; i++)
            {
                SimLoadSave.SwitchData data = saveObj.switchData[i];
                Switch swt = this.switches.Find(delegate(Switch swit) { return swit.Description == data.description; });
                swt.Load(data);
            }
            this.UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            // BlockSections
            for (int i = 0; i < saveObj.sectionData.Count; i++)
            {
                SimLoadSave.SectionData data = saveObj.sectionData[i];
                Section bs = this.sections.Find(delegate(Section bs2) { return bs2.Description == data.description; });
                bs.Load(data);
            }
            this.UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            // Signals
            SimLoadSave.SignalData sdata;
            Signal signal;
            for (int i = 0; i < saveObj.signalData.Count; i++)
            {
                sdata = saveObj.signalData[i];
                signal = this.SignalByName(sdata.description);
                signal.Load(sdata);
            }
            this.UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            // End Buttons
            for (int i = 0; i < saveObj.endbuttonData.Count; i++)
            {
                SimLoadSave.EndButtonData data = saveObj.endbuttonData[i];
                // End buttons are matched by Number instead of Description, which is how Save
                // identifies them.
                EndButton ebt = this.endbuttons.Find(delegate(EndButton ebt2) { return ebt2.Number == data.number; });
                ebt.Load(data);
            }
            this.UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            // Consists
            this.consistList.Load(saveObj);
            this.UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            // Salary
            this.salary.Load(saveObj);
            this.UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            // Track Irregularities
            foreach(SimLoadSave.TrackIrregularityData tid in saveObj.trackIrregularityData)
            {
                TrackIrregularity track = new TrackIrregularity();
                track.endTime = tid.endTime;
                track.inProgress = tid.inProgress;
                track.startTime = tid.startTime;
                track.track = this.TrackByDescription(tid.track);
                this.trackIrregularities.Add(track);
            }
            this.UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            // Greasing
            this.greasing.Load(saveObj);
            this.UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            // Announce Buttons
            AnnounceButton ann;
            foreach (SimLoadSave.AnnounceButtonData data in saveObj.announceButtonData)
            {
                // An announce button is found by the description of its track. Two buttons on
                // tracks with the same description would resolve to the first one.
                ann = this.announcebuttons.Find(delegate(AnnounceButton button) { return button.Track.Description == data.track;  });
                ann.targetTime = data.targetTime;
                ann.announcements = data.Announcements;
                // The saved integer is cast straight back to the enum. A value outside the enum's
                // range is stored without complaint.
                ann.State = (AnnounceButton.AnnounceButtonState)data.state;
                ann.LoadStateInternal(data.stateInternal);
            }
            this.UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            // Engineering works
            this.works.Load(saveObj);
            this.UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            // Routes List
            this.routeList.Load(saveObj);
            this.UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            // Catenary System
            foreach (CatenaryGroup cg in this.catenaryGroups)
            {
                cg.Load(saveObj);
            }
            foreach (CatenarySuperGroup csg in this.catenarySuperGroups)
            {
                csg.Load(saveObj);
            }
            this.catenarySystem.Load(saveObj);
            this.UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            // Spawnstacks
            foreach (SpawnStack ss in this.spawnStacks)
            {
                ss.Load(saveObj);
            }
            this.UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            // The active routes and signals are appended without clearing either list, so the
            // method assumes both lists start empty.
            foreach(String hash in saveObj.coreSimData.activeRoutes)
            {
                activeRoutes.Add(routeList.WithHash(hash));
            }
            foreach (String sig in saveObj.coreSimData.activeSignals)
            {
                // The indexer throws KeyNotFoundException when a saved signal name is unknown,
                // unlike the Find lookups above, which return null.
                activeSignals.Add(signalByName[sig]);
            }
            // Dispatch Variables
            powered = saveObj.coreSimData.powered;
            blinkTarget = saveObj.coreSimData.blinkTarget; 
            flop = saveObj.coreSimData.flop;
            NextFailureTime = saveObj.coreSimData.nextFailureTime;
            once = saveObj.coreSimData.once;
            PowerChangeInEffect = saveObj.coreSimData.PowerChangeInEffect;
            revokationCount = saveObj.coreSimData.revokationCount;
            // When no calling-out track was set, Save writes an empty description. The lookup
            // below receives that empty string.
            spawnTrackForCallingOut = this.TrackByDescription(saveObj.coreSimData.spawnTrackForCallingOut);
            switchReset = saveObj.coreSimData.switchReset;

            // Update switch reset circle
            this.Draw(new object[] { "Misc", "SwitchReset", switchReset ? "On" : "Off" },
                new Point(
                        System.Convert.ToInt32(this.rmPanel.GetString("SwitchResetX")),
                        System.Convert.ToInt32(this.rmPanel.GetString("SwitchResetY"))
                        ),
                this.miscTree);
            timeToCutPower = saveObj.coreSimData.timeToCutPower;
            timeToResumePower = saveObj.coreSimData.timeToResumePower;
            timeToRouteRevoke = saveObj.coreSimData.timeToRouteRevoke;
            weatherUpdate = saveObj.coreSimData.weatherUpdate;
            // Sounds must be switched off before State is assigned and back on afterwards.
            // Otherwise restoring the dimmer would play its switching sound. If the State setter
            // throws, sounds stay off.
            this.SignalDimmer.Sounds = false; // because we don't want to play a sound while restoring the position
            this.SignalDimmer.State = (SignalDimmer.Position)saveObj.coreSimData.signalDimmerPosition;
            this.SignalDimmer.Sounds = true;
            this.UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            // Delegates
            foreach (SimLoadSave.DelegateObj delobj in saveObj.delegateObjs)
            {
                DelayedDelegate del = new DelayedDelegate();
                del.Load(delobj, this);
                delayedDelegates.Add(del);
            }
            this.UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            // The schedule and comm system are restored after the layout objects, routes and
            // delegates they may refer to.
            this.schedule.Load(saveObj);
            this.UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            this.commSystem.Load(saveObj);
            this.UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            // Tracks load 2nd pass
            SimLoadSave.TrackData track2nd;
            Track trk2nd;
            for (int i = 0; i < saveObj.trackData.Count; i++)
            {
                track2nd = saveObj.trackData[i];
                trk2nd = this.TrackByDescription(track2nd.Description);
                trk2nd.Load2ndPass(track2nd);
            }
            this.UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            // The canvas is repainted once at the end instead of after each item.
            this.panel.canvas.Invalidate();
            // This balances the increment at the start of Load, then refreshes the magnifier over
            // the whole canvas in one go.
            this.MagnifierLockCount--;
            this.NotifyMagnifier(this.panel.canvas.Bounds);
            #endregion
        }
        internal void ConnectConversation(CommConversation conversation, String resultType, String callerID)
        {
            if (conversation.Type == CommConversation.ConversationType.NeighbourNotifiesArrivingWrongLine)
            {
                // Only conversations about neighbours notifying a wrong-line arrival get a result
                // handler. All other conversation types are left unhooked, and resultType and
                // callerID are not used here.
                conversation.OnResultSenderTag += new CommConversation.CommConversationResultWithSenderAndTag(this.wrongLineConsistArrives);
            }
        }
        /// <summary>
        /// Stub method for loading with default settings
        /// </summary>
        public void Load(bool fast)
        {
            // A null scenario means the default settings are loaded.
            LoadInternal(fast, /* scenario to load */ null);
        }

        /// <summary>
        /// Stub method for loading with specified path
        /// </summary>
        public void Load(Scenario scenario)
        {
            // Loading a scenario always uses the fast path.
            LoadInternal(true, scenario);
        }

        /// <summary>
        /// Debug log messages
        /// </summary>
        public Log Log
        {
            get { return log; }
            set { log = value; }
        }

        /// <summary>
        /// The Scenario being run
        /// </summary>
        public Scenario Scenario
        {
            get { return scenario; }
            internal set { scenario = value; }
        }
    }
}
