/*
 * Builds a simulation session for a panel. LoadInternal runs a fixed sequence of creation, linking
 * and loading steps over shared Sim state such as switches, signals, tracks, routes, the timetable
 * and spawn stacks. After each step it advances the load progress bar and, in debug mode, logs how
 * long the step took. Order matters where a step reads what an earlier one set up: LoadStacks
 * searches coopButtons, announcebuttons and catenaryGroups after CreateCoopButtons,
 * CreateAnnounceButtons and the catenary steps have run, and LoadExistingTrains queries the
 * schedule after LoadTimeTable. Positions and XML come from rmPanel strings, and images come from
 * rmSystem through paths built by miscTree. The scenario argument may be null, and only a non-null
 * scenario can override the timetable, add existing trains or lock spawn points.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Data.OleDb;
using System.Data;
using System.Resources;
using System.Xml;
using Common.Debug;
using Common.Helpers;
using SimpleSignals.Simulation;
using SimpleSignals.Infrastructure;
using SimpleSignals.Interlocking;
using SimpleSignals.MovementOrders;
using SimpleSignals.TimeTable;
using SimpleSignals.Vehicles;
using SimpleSignals.UI.Buttons;

namespace SimpleSignals.Simulation
{
    public partial class Sim
    {
        #region  LoadInternal
        /// <summary>
        /// Runs every load step in a fixed order with no exception handling of its own. Any
        /// exception a step throws, such as the TimeTableException from LoadTimeTable when the user
        /// cancels the file dialog during Loading, leaves this method and skips all remaining
        /// steps, the occupation hooks and the plugin log.
        /// </summary>
        private void LoadInternal(bool fast, Scenario scenario)
        {
            // Denominator for the progress bar. It is a double, so loadPosition++ /
            // numProgBarUpdates divides in floating point. Because the increment is postfix, each
            // step reports the value before adding one: if loadPosition is 9 at a step, it reports
            // 9/54 ≈ 0.167, or 9/77 ≈ 0.117 when Loading adds 23, and leaves loadPosition at 10.
            // This method makes 43 such updates.
            numProgBarUpdates = 54.0;
            if (this.Loading)
                numProgBarUpdates += 23.0;

            this.Scenario = scenario;

            #region Startup
            // One timer measures every step. After each step the debug block stops it, adds
            // t.Duration to totalTime and restarts it, so each logged figure covers the step plus
            // its UpdateLoadValue call. Outside debug the timer is created but never started or
            // read.
            HiPerfTimer t = new HiPerfTimer();
            double totalTime = 0.0;
            if (debug)
            {
                console.Write("Measuring function duration...", Severity.Unknown);
                t.Start();
            }

            // Fresh hit-test table for this load. CreateSwitchResetButton and LoadSignalDimmer add
            // click rectangles to it later in the sequence, so it has to exist before they run.
            hitpoints = new HitPointHT();

            #region CreatePanel
            // First step, so the panel exists before any later step creates or draws panel
            // elements.
            CreatePanel(this.parent);

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("CreatePanel() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion


            #region CreateTrees
            // Create trees for graphics
            CreateTrees();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("CreateTrees() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region Switch Reset
            // Switch Reset Button
            CreateSwitchResetButton();
            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("CreateSwitchResetButton() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion


            #region Switch Keys
            // Create switch keys
            CreateSwitchKeys();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("CreateSwitchKeys() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion


            #region InitSwitchKeys
            // Initialise switch keys
            InitSwitchKeys();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("InitSwitchKeys() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region CreateSwitches
            // Create switches
            CreateSwitches();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("CreateSwitches() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region LinkSwitchesToSwitches
            // Link switches to switches
            LinkSwitchesToSwitches();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LinkSwitchesToSwitches() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region LinkSwitchKeysToSwitches
            // Link switch keys to switches
            LinkSwitchKeysToSwitches();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LinkSwitchKeysToSwitches() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region InitSwitches
            // Initialse switches
            InitSwitches();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("InitSwitches() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region CreateSignals
            // Create Signals
            CreateSignals();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("CreateSignals() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region CreateEndButtons
            // Create end buttons
            CreateEndButtons();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("CreateEndButtons() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region CreateSendButtons
            // Create send buttons
            CreateSendButtons();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("CreateSendButtons() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region LinkSendButtonsToSwitchKeys
            // Link send buttons to switch keys
            LinkSendButtonsToSwitchKeys();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LinkSendButtonsToSwitchKeys() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region CreateTracks
            // Create tracks
            CreateTracks();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("CreateTracks() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region LinkPermissiveTracksToSignals
            // Link any permissive tracks to signals
            LinkPermissiveTracksToSignals();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LinkPermissiveTracksToSignals() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region CreateMirrors
            // Create mirrors
            CreateMirrors();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("CreateMirrors() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region InitSounds
            InitSounds();
            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("InitSounds() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            // Set only after InitSounds has completed, so the flag is not raised while sounds are
            // still being set up.
            this.sounds = true;
            #region LoadFlanking
            //Create the flanking switches
            LoadFlanking();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LoadFlanking() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region LoadRoutes
            // Load routes
            LoadRoutes();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LoadRoutes() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region LoadSuperRoutes
            // Load super routes
            LoadSuperRoutes();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LoadSuperRoutes() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region CreateConsistList
            CreateConsistList();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("CreateConsistList() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region LoadPlatforms
            LoadPlatforms();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LoadPlatforms() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region CreateSections
            //Create Sections
            CreateSections();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("CreateSections() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region LinkTracksToSections
            //Link Tracks
            LinkTracksToSections();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LinkTracksToSections() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region LinkSwitchesToTracks
            //Link Switches
            LinkSwitchesToTracks();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LinkSwitchesToTracks() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region LoadAndLinkGroups
            LoadAndLinkGroups();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LoadAndLinkGroups() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region LinkHeavyFreightSigns
            LinkHeavyFreightSigns();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LinkHeavyFreightSigns() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region LoadTimeTable
            // Create the scheduled service
            LoadTimeTable(scenario);

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LoadTimeTable() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            CreateAnnounceButtons();
            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("CreateAnnounceButtons() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }

            #region Misc stuff needed for scenario

            LoadCommPanel();
            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LoadCommPanel() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            LoadAndLinkCatenaryGroups();
            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LoadAndLinkCatenaryGroups() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }

            LoadCatenarySystem();
            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LoadCatenarySystem() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            
            // The setting is unboxed with an int cast, so the stored object must be a boxed int.
            // Any other stored type throws InvalidCastException and aborts loading.
            this.LoadEngineeringWorks((int)Settings["ENGINEERINGWORKS"], scenario);
            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LoadEngineeringWorks() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }

            LoadGreasing();
            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LoadGreasing() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }

            LoadStaffNames();
            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LoadStaffNames() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region Trains To Start Timetable with
            // Placed after LoadTimeTable because it consults the schedule and skips every scenario
            // consist whose ID the schedule already contains.
            LoadExistingTrains(scenario);
            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LoadExistingTrains() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region Irregularities
            this.LoadSwitchIrregularities(scenario);
            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LoadSwitchIrregularities() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }

            this.LoadTrackIrregularities(scenario);
            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LoadTrackIrregularities() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region movementOrder stuff
            LoadMovementOrderTemplates();
            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LoadMovementOrderTemplates() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region Coop
            CreateCoopButtons();
            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("CreateCoopButtons() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region Stacks
            // Runs after CreateCoopButtons, CreateAnnounceButtons and the catenary steps, because
            // each stack looks up its coop button, announce button and catenary group in the lists
            // those steps work on.
            LoadStacks();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LoadStacks() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region SignalDimmer

            LoadSignalDimmer();

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LoadSignalDimmer() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion

            #region LockSpawnTracks
            // Near the end, after CreateTracks, so the track names listed in the scenario can be
            // resolved through TrackByDescription.
            this.LockSpawnTracks(scenario);
            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            if (debug)
            {
                t.Stop();
                totalTime += t.Duration;
                console.Write("LockSpawnTracks() :" + t.Duration + " ms", Severity.Unknown);
                t.Start();
            }
            #endregion


            #region Debug Messages

            // The timer is stopped one last time, and the sum of all step durations is written
            // after a separator line.
            if (debug)
            {
                t.Stop();
                console.Write("_________________", Severity.Unknown);
                console.Write("", Severity.Unknown);
                console.Write("Loading duration: " + totalTime + " ms", Severity.Unknown);
            }
            #endregion
            #endregion

            // Subscribed only after every step has run, so any occupation change raised while
            // loading is not delivered to track_onOccupationChange.
            foreach (Track cCurrent in this.tracks) cCurrent.onOccupationChange += new OnTrackOccupationChange(track_onOccupationChange);
			if (debug) Console.Write("Using language: " + Loc.Language, Severity.Information);

            // Starts after the occupation handler is hooked, so any occupation changes that
            // pre-spawning causes do reach track_onOccupationChange.
            if (schedule.PreSpawningEnabled) schedule.StartUpPreSpawning();

            #region create external interface to API and proccess any indentified plugins
            // Created last, once the whole simulation state has been built, and handed this Sim
            // instance.
            this.Log = new Plugins.Log(this);
            #endregion
        }

        #endregion

        /// <summary>
        /// Disables spawning on each track named in scenario.lockedSpawnPoints. A null scenario
        /// does nothing. A name that matches no track, or matches a track whose type is not
        /// SpawnPoint, is skipped silently.
        /// </summary>
        private void LockSpawnTracks(Scenario scenario)
        {
            if (scenario != null)
            {
                foreach (string trackname in scenario.lockedSpawnPoints)
                {
                    Track thisTrack = TrackByDescription(trackname);

                    if ((thisTrack != null) && (thisTrack.TrackType == Track.Type.SpawnPoint))
                        thisTrack.SpawningDisabled = true;
                }
            }
        }

        /// <summary>
        /// Creates the signal dimmer, places it at the panel-configured coordinates and registers
        /// its click area. It sets a starting state from IsDayTime, draws that state and only then
        /// subscribes to dimmer changes.
        /// </summary>
        private void LoadSignalDimmer()
        {
            this.SignalDimmer = new SignalDimmer();

            int signalDimmerX;
            int signalDimmerY;

            //_X and _Y
            signalDimmerX = Convert.ToInt32(this.rmPanel.GetString("SignalDimmerX"));
            // Convert.ToInt32 turns a null string into 0 and throws FormatException on text that
            // is not a number, so a panel without usable coordinates either places the dimmer at 0
            // or aborts loading.
            signalDimmerY = Convert.ToInt32(this.rmPanel.GetString("SignalDimmerY"));
            this.SignalDimmer.Location = new Point(signalDimmerX, signalDimmerY);

            // Default state depends on time of day
            if (this.IsDayTime)
                this.SignalDimmer.State = SignalDimmer.Position.High;
            else
                this.SignalDimmer.State = SignalDimmer.Position.Low;

            object[] path;
            string pathStr;

            // The enum's ToString yields the member name, so the last path element is "High" or
            // "Low" and selects the image for the current state.
            path = new object[3] { "Misc", "SignalDimmer", this.SignalDimmer.State.ToString() };
            pathStr = miscTree.GetString(path);
            // The bitmap is loaded only to size the hit rectangle and is disposed as soon as its
            // width and height have been read. The rectangle therefore matches the image of the
            // starting state.
            Bitmap bmp = (Bitmap)rmSystem.GetObject(pathStr);
            
            Rectangle rec = new Rectangle(new Point(signalDimmerX, signalDimmerY), new Size(bmp.Width, bmp.Height));
            hitpoints.Add(rec, SignalDimmer);
            bmp.Dispose();

            // Draw starting state
            Draw(path, this.SignalDimmer.Location, miscTree);

            // Subscribed after the default state has been assigned and drawn, so that initial
            // assignment does not go through onDimmerChange.
            this.SignalDimmer.onDimmerChange += new OnDimmerChange(this.onDimmerChange);
        }

        /// <summary>
        /// Registers the switch reset button's click area at the SwitchResetX and SwitchResetY
        /// position from the panel resources, sized from the "On" image. Unlike LoadSignalDimmer,
        /// it draws nothing here.
        /// </summary>
        private void CreateSwitchResetButton()
        {
            this.switchResetButton = new SwitchResetButton();

            object[] path;
            string pathStr;
            path = new object[3] { "Misc", "SwitchReset", "On" };
            pathStr = miscTree.GetString(path);
            // Loaded only for its dimensions and disposed once the rectangle has been built.
            Bitmap bmp = (Bitmap)rmSystem.GetObject(pathStr);
            int signalResetX;
            int signalResetY;
            //_X and _Y
            signalResetX = Convert.ToInt32(this.rmPanel.GetString("SwitchResetX"));
            signalResetY = Convert.ToInt32(this.rmPanel.GetString("SwitchResetY"));
            Rectangle rec = new Rectangle(new Point(signalResetX, signalResetY), new Size(bmp.Width, bmp.Height));
            hitpoints.Add(rec, switchResetButton);

            
            bmp.Dispose();
        }

        /// <summary>
        /// Hands the raw superRoutes string from the panel resources to routeList, which does all
        /// the parsing.
        /// </summary>
        private void LoadSuperRoutes()
        {
            routeList.LoadSuperRoutes(rmPanel.GetString("superRoutes"));
        }

        /// <summary>
        /// Fills movementOrderTemplates from the movementOrdering XML for the current Loc.Language.
        /// The result maps each order kind to its order numbers, and each number to its template
        /// text split into words.
        /// </summary>
        private void LoadMovementOrderTemplates()
        {
            string movementOrderingInfoString = null;
            // Recreated on every call, so a second load starts empty rather than failing on keys
            // that are already present.
            movementOrderTemplates = new Dictionary<MovementOrder.Kind, Dictionary<int, string[]>>();

            // Only the resource read is guarded. If it fails, the string stays null and the
            // templates stay empty but usable, while errors in parsing the XML still propagate.
            try{
                movementOrderingInfoString = rmPanel.GetString("movementOrdering");
            }
            catch{}
            if (movementOrderingInfoString != null){

                // Read in the template data for the movementOrder lines
                // We need the xml file from the panel resources
                XmlDocument movementOrderingInfo_Doc = new XmlDocument();
                // A null resolver keeps the parser from fetching any external DTD or entity that
                // the XML refers to.
                movementOrderingInfo_Doc.XmlResolver = null;
                movementOrderingInfo_Doc.LoadXml(movementOrderingInfoString);

                // Get a list of OrderSet
                XmlNodeList OrderSetList = movementOrderingInfo_Doc.GetElementsByTagName("OrderSet");

                string[] wordseparator = { " ", "\r\n" };

                foreach (XmlNode OrderSetNode in OrderSetList){
                    // Cycle through the sets for the correct language
                    if (OrderSetNode.Attributes["language"].Value == Loc.Language){

                        //for each type of orderset (current listing)
                        XmlNodeList orderSetTypeList = OrderSetNode.ChildNodes;
                        foreach (XmlNode orderSetTypeNode in orderSetTypeList){
                            //for this orderset, collect the various orer types
                            MovementOrder.Kind orderSetType = (MovementOrder.Kind)Convert.ToInt32(orderSetTypeNode.Attributes["type"].Value);

                            XmlNodeList orderList = orderSetTypeNode.ChildNodes;
                            Dictionary<int, string[]> orderSetTypeOrders = new Dictionary<int, string[]>();

                            foreach (XmlNode orderNode in orderList){
                                int orderID = Convert.ToInt32(orderNode.Attributes["number"].Value);

                                //get the template of this order for this language - and split out
                                //the parameters in it ready to use later
                                string text = orderNode.InnerText.Trim();
                                // Splits on spaces and CRLF and drops empty pieces. For example,
                                // "Proceed  to\r\nsignal" becomes ["Proceed", "to", "signal"].
                                string[] splittedString = text.Split(wordseparator, StringSplitOptions.RemoveEmptyEntries);

                                // Dictionary.Add throws ArgumentException on a repeated number
                                // within one order type, and that exception is not caught here.
                                orderSetTypeOrders.Add(orderID, splittedString);
                            }
                                 
                            // A second child with the same type value in the chosen set throws in
                            // the same way.
                            movementOrderTemplates.Add(orderSetType,orderSetTypeOrders);
                        }
                        // Only the first OrderSet whose language matches is used, and any later
                        // sets for the same language are ignored.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the scenario's pre-existing consists to the schedule. It does so only for a
        /// non-null, valid scenario that has at least one consist, and a consist is placed only
        /// when the schedule has no item with the same ID.
        /// </summary>
        private void LoadExistingTrains(Scenario scenario)
        {
            if ((scenario != null) && scenario.Valid && scenario.ExistingConsists.Count > 0)
            {
                for (int i = 0; i < scenario.ExistingConsists.Count; i++)
                {
                    ScenarioExistingConsist seConsist = scenario.ExistingConsists[i];

                    //can we find the ID of the train in our Schedule?
                    TimeTableItem item = schedule.Find(seConsist.ID);
                    if (item == null)
                        schedule.PlaceExistingTrain(seConsist);
                }
            }
        }

        /// <summary>
        /// Picks the timetable source in priority order. First comes the scenario's custom file.
        /// Next is the internal resource, used when forced by the setting, when the key is not
        /// validated, or when the file name is the internal one. Next is the preferred file on
        /// disk, and last a file the user chooses in a dialog.
        /// </summary>
        private void LoadTimeTable(Scenario scenario)
        {
            // Scenario OverWrite
            bool foundCustom = false;
            string path = "";
            // The null check short-circuits before the scenario's paths are read. An empty
            // CustomTimeTable leaves a path ending in a backslash, which File.Exists reports as
            // false.
            if ((scenario != null) && (File.Exists(scenario.ContentsPath + "\\" + scenario.CustomTimeTable)))
            {
                path = scenario.ContentsPath + "\\" + scenario.CustomTimeTable;
                foundCustom = true;
            }

            if (!foundCustom)
            {
                // Internal TimeTable
                if ((bool)Settings["USEDEFAULTTIMETABLE"] || !this.KeyValidated || timeTableFileName == INTERNAL_TIMETABLE_FILENAME)
                {
                    LoadTimeTableFromResource(scenario);
                }

                // External TimeTable
                else
                {
                    // User should have the option to locate their timetable
                    string pathTimeTable = "";
                    // This folder is used only as the dialog's starting directory and falls back
                    // to the parent directory when the configured one does not exist.
                    if (Directory.Exists((string)Settings["TIMETABLEPATH"]))
                        pathTimeTable = (string)Settings["TIMETABLEPATH"];
                    else
                        pathTimeTable = "..\\";

                    string pathFile = (string)Settings["PREFERREDTIMETABLE"];
                    // A valid preferred path loads without asking the user. Any other value,
                    // including an empty one, leads to the dialog.
                    if (File.Exists(pathFile))
                        LoadTimeTableFromDisk(pathFile, scenario);
                    else
                    {
                        OpenFileDialog choice = new OpenFileDialog();
                        choice.AddExtension = true;
                        choice.CheckFileExists = true;
                        choice.CheckPathExists = true;
                        choice.Title = Loc.Get(68, "Select Custom Timetable");
                        choice.DefaultExt = "mdb";
                        choice.DereferenceLinks = true;
                        choice.InitialDirectory = pathTimeTable;
                        choice.Filter = "MS Access DB (*.mdb)|*.mdb|All Files|*.*";
                        choice.FilterIndex = 0;
                        // CheckFileExists and CheckPathExists mean an OK result always names an
                        // existing file.
                        if (choice.ShowDialog() == DialogResult.OK)
                            LoadTimeTableFromDisk(choice.FileName, scenario);
                        else
                        {
                            // When the user cancels outside Loading, the internal timetable is
                            // loaded without the scenario. During Loading, the cancel is raised as
                            // USER_CANCEL_LOAD, which stops LoadInternal.
                            if (!Loading)
                                LoadTimeTableFromResource(null);
                            else
                                throw new TimeTable.TimeTableException(Sim.USER_CANCEL_LOAD, TimeTable.TimeTableException.Type.Unknown);
                        }
                    }
                }
            }
            else
            {
                LoadTimeTableFromDisk(path, scenario);
            }
        }

        /// <summary>
        /// Builds spawnStacks from the stacks XML in the panel resources, resolving the track,
        /// catenary group, coop button, announce button and helper list of each stack.
        /// </summary>
        private void LoadStacks()
        {
            // Replaced on every call, so stacks from an earlier load are dropped.
            spawnStacks = new List<SpawnStack>();

            string stackstring = "";

            // The empty catch covers the resource read, the parsing and every stack. The first
            // failure ends the loop silently, and spawnStacks keeps only the stacks added before
            // it.
            try
            {
                stackstring = rmPanel.GetString("stacks");

                XmlDataDocument stackDoc = new XmlDataDocument();
                stackDoc.XmlResolver = null;
                stackDoc.LoadXml(stackstring);

                XmlNodeList nodeList = stackDoc.GetElementsByTagName("Stack");

                foreach (XmlNode node in nodeList)
                {
                    XmlElement elem = node as XmlElement;

                    // These nine attributes are required. A stack missing any of them throws
                    // NullReferenceException here, and that ends the loop.
                    string name = node.Attributes["name"].Value;
                    string friendlyName = node.Attributes["friendly"].Value;
                    string origintrack = node.Attributes["spawn"].Value;
                    string destination = node.Attributes["access"].Value;
                    string slength = node.Attributes["length"].Value;
                    string scount = node.Attributes["count"].Value;
                    string smaxSpeed = node.Attributes["maxSpeed"].Value;
                    string sseccount = node.Attributes["catenaryCount"].Value;
                    // Placeholder ID used when no catenaryGroup attribute is present. A lookup
                    // with it only finds a group if one has this exact ID.
                    string catenaryGroupID = "<not defined>";

                    string sManagerType = node.Attributes["managertype"].Value;

                    if (elem.HasAttribute("catenaryGroup"))
                        catenaryGroupID = node.Attributes["catenaryGroup"].Value;

                    Track initialEnd = TrackByDescription(destination);
                    Track spawnpoint = TrackByDescription(origintrack);
                    int length = Convert.ToInt32(slength);
                    int count = Convert.ToInt32(scount);
                    int seccount = Convert.ToInt32(sseccount);
                    int maxSpeed = Convert.ToInt32(smaxSpeed);

                    CatenaryGroup catenaryGroup = null;

                    // The group is looked up only when catenaryCount is positive. List.Find
                    // returns null when no group matches, so such a stack has a null
                    // catenaryGroup.
                    if (seccount > 0)
                        catenaryGroup = catenaryGroups.Find(group => group.ID == catenaryGroupID);

                    bool waitForCloseSignal = false;
                    if (elem.HasAttribute("waitForSignal"))
                        waitForCloseSignal = Conversion.StringToBool(elem.Attributes["waitForSignal"].Value);

                    bool restrictIncomingRoutes = false;
                    if (elem.HasAttribute("restrictIncoming"))
                        restrictIncomingRoutes = Conversion.StringToBool(elem.Attributes["restrictIncoming"].Value);

                    CoopButton coopButton = null;
                    if (elem.HasAttribute("coopButton"))
                    {
                        // Trimmed before the lookup, so a value of only whitespace counts as no
                        // coop button.
                        string cpBut = elem.Attributes["coopButton"].Value.Trim();
                        if (!string.IsNullOrEmpty(cpBut))
                            coopButton = coopButtons.Find(b => b.ID == cpBut);
                    }

                    AnnounceButton announceButton = null;
                    if (elem.HasAttribute("announceButtonTrack"))
                    {
                        string announceBut = elem.Attributes["announceButtonTrack"].Value.Trim();
                        if (!string.IsNullOrEmpty(announceBut))
                            announceButton = announcebuttons.Find(ab => ab.Track.Description == announceBut);
                    }

                    // Any managertype other than "Supervisor", including one with different letter
                    // case, ends up as Dispatcher.
                    SpawnStack.ManagerType managerType = SpawnStack.ManagerType.Dispatcher;

                    if (sManagerType == "Dispatcher")
                        managerType = SpawnStack.ManagerType.Dispatcher;
                    else if (sManagerType == "Supervisor")
                        managerType = SpawnStack.ManagerType.Supervisor;
               
                    SpawnStack stack = new SpawnStack(name, friendlyName, initialEnd, spawnpoint, length, maxSpeed, count, seccount, catenaryGroup, restrictIncomingRoutes, waitForCloseSignal, coopButton, announceButton, managerType);
                    // Back-link so the coop button can reach the stack it serves. The last stack
                    // naming a given button wins.
                    if (coopButton != null)
                        coopButton.Stack = stack;

                    // Helpers found under the stack's name in stackHelpers are attached. Otherwise
                    // the stack gets an empty list, so Helpers is never null.
                    if (stackHelpers.ContainsKey(name))
                        stack.Helpers = stackHelpers[name];
                    else
                        stack.Helpers = new List<StackHelper>();

                    spawnStacks.Add(stack);
                }
            }
            catch { }
        }
    }
}
