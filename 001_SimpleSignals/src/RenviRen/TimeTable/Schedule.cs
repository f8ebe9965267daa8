/*
 * Turns the database timetable, plus any scenario consists, into a list of pending TimeTableItems
 * and, on each Update call, spawns the ones that are due as Consist objects handed on through
 * OnSpawn. AddItems reads one day's rows into table (the live queue) and reference (rows kept for
 * lookups), adds random extra trains and delays, and Update reloads the next day's rows once after
 * 23:00. UpdateForSpawning checks each due item against track, block, stack and authorization
 * state; a failure retries on a timer and can grow into an alternative-track request, whose
 * CommConversation result handler changes the item's EntryPoint or retry time. Delay and arrival
 * notices go to neighbours through CommConversation objects that call again on an indeterminate
 * result, and StartUpPreSpawning places trains already underway at simulation start through the
 * Place* methods. Save and Load carry the pending items, the reference list, the spawn log and
 * open conversations across a saved game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Common.Helpers;
using Common.Parsing;
using System.Windows.Forms;
using System.Reflection;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using SimpleSignals.Vehicles;
using SimpleSignals.Prespawning;
using SimpleSignals.Simulation;
using SimpleSignals.Infrastructure;
using SimpleSignals.Comm;
using SimpleSignals.MovementOrders;
using SimpleSignals.Serialization;
using SimpleSignals;

namespace SimpleSignals.TimeTable
{

    /// <summary>
    /// Simulates the work of the schedule officer: it spawns trains
    /// onto the simulation area at the proper spawning track at the 
    /// scheduled spawning time.
    /// 
    /// Its responsibilities:
    /// 
    /// 1. Checking track, block, stack and authorization at the spawning site
    ///    before a train is let in.
    ///    See UpdateForSpawning().
    /// 
    /// 2. Announcing delayed, extra and FAC trains to neighbours and stack supervisors.
    ///    See AnnounceDelayedStackSpawningItem() and AnnounceDelayed().
    /// 
    /// 3. Adding extra trains, copied from the timetable, at random.
    ///    See InsertExtraTrains().
    /// 
    /// 4. Asking a neighbour for an alternative track or a change of direction.
    ///    See RequestAltTrack() and RequestDirectionChange().
    /// 
    /// 5. Asking a neighbour for authorization before spawning.
    ///    See CallDispatcherForAuthorization().
    /// 
    /// 6. Sending data for the user to read about the workings
    ///    of the schedule officer.
    ///    See PushToNoteForm.
    /// 
    /// 7. Placing trains that are already underway when the simulation starts.
    ///    See StartUpPreSpawning().
    /// 
    /// 8. Finding and retrieving TimeTableItems.
    ///    See Find() and FindItem().
    /// </summary>
    public class Schedule
    {
        #region Constants
        /// <summary>
        /// Lead time in seconds: ShouldSpawnToStack lets a train bound for a track with a stack
        /// spawn this long before its EntryPoint_time, so it can wait in the stack instead of on
        /// the entry track.
        /// </summary>
        const int STACK_SPAWN_THRESHOLD = 120;
        /// <summary>
        /// Extra length added to a train's length when checking that it fits for start-up
        /// placement, and taken off the placement distance in PlaceExistingTrainInLocation and
        /// StartUpPreSpawning.
        /// </summary>
        const int PRESPAWNBUFFER_DISTANCE_TO_SIGNAL = 10;
        /// <summary>
        /// TimeSpan() adds this to a stop's departure to open the conflict window of a stop that
        /// has only a departure.
        /// </summary>
        const int ARRIVAL_MARGIN = -10; // in seconds
        /// <summary>
        /// TimeSpan() adds this after an ArriveOnly stop's arrival to close its conflict window.
        /// </summary>
        const int DEPARTURE_MARGIN = 5; // in seconds

        /// <summary>
        /// Minutes a spawn log entry stays live in RecordSpawnedTrain, so TrainOrdersLocked reports
        /// a train as locked for this long after it was recorded; AddDelay also uses it as the
        /// medium weight when all delay weights are zero.
        /// </summary>
        const double CONSIST_ORDER_LOCK_DURATION = 30;
        #endregion

        #region Events
        /// <summary>
        /// Raised by Spawn() for every consist this class creates: timetable spawns, stack helpers
        /// and trains placed at start-up.
        /// </summary>
        public event OnSpawn OnSpawn;
        /// <summary>
        /// Receives a delayed item and the previous non-extra item from the same neighbour, or null
        /// when there is none, during the first seconds of a run; see Update.
        /// </summary>
        public event OnPushToNoteForm PushToNoteForm;
        /// <summary>
        /// Carries start-up placement text passed to PushToNoteFormPrespawnInfo.
        /// </summary>
        public event OnPushToNoteFormPrespawned PushToNoteFormPrespawned;
        #endregion

        #region Variables
        public StringBuilder prespawnDebug = new StringBuilder();

        /// <summary>
        /// Set by StartUpPreSpawning once start-up placement has run; exposed through PreSpawned.
        /// </summary>
        bool preSpawned;
        /// <summary>
        /// Set by the constructor for a fresh run when the PRESPAWNINGEXPERT setting is on; a game
        /// being loaded keeps the default false.
        /// </summary>
        bool preSpawningEnabled;

        /// <summary>
        /// Pending items for the current day and, after 23:00, the next day, built in ExpectedTime
        /// order; Update drops spawned or stale entries and UpdateForSpawning walks it every tick.
        /// </summary>
        private List<TimeTableItem> table;
        /// <summary>
        /// One item per DB_ID for every row read, kept after spawning; FindItem, prespawning and
        /// conflict analysis search it. On the first load the items put in table are the same
        /// objects as here, so flags set through one list show in the other; later loads put new
        /// objects in table for DB_IDs this list already holds.
        /// </summary>
        private List<TimeTableItem> reference;
        /// <summary>
        /// Scratch copy of table ordered by EntryPoint_time, rebuilt by SortTable before each
        /// backward neighbour search or Next lookup.
        /// </summary>
        private List<TimeTableItem> sortedTable;
        /// <summary>
        /// One line per train placed by PlacePathTrain or PlaceExistingTrainInLocation, giving the
        /// friendly name of its leading track and its ID.
        /// </summary>
        internal List<string> NotePadData;
        Sim simulation;
        DBXFer transfer;
        /// <summary>
        /// Date passed to the last AddItems call; saved and restored with the game.
        /// </summary>
        public DateTime LastAdded;
        /// <summary>
        /// True from the first Update at or after 23:00 until the clock reaches hour 0, so the next
        /// day's rows are loaded only once per night.
        /// </summary>
        bool lateNightTripWire;
        /// <summary>
        /// Null when running from the plain timetable; otherwise its LoadFromTimetable flag decides
        /// whether the database is read, and its consists are added on top.
        /// </summary>
        Scenario scenario;
        /// <summary>
        /// Keyed by the GUID string of a RequestAltTrack or RequestDirectionChange conversation, so
        /// its result handler can find the alternative track and the item; Save stores each entry
        /// as a track description and a DB_ID.
        /// </summary>
        Hashtable spawnAttemptAlternatives; // Value: object[] { Track, TimeTableItem }
        /// <summary>
        /// Keyed by the same GUID as spawnAttemptAlternatives, but only for direction-change
        /// conversations.
        /// </summary>
        Hashtable dirChangeConversations; // Value: TimeTableItem
        /// <summary>
        /// Shared by all instances and created on first use through Rand; only the delay draws use
        /// it, every other random choice here comes from simulation.RandomProvider.
        /// </summary>
        static Random random;
        /// <summary>
        /// Recently spawned train IDs with expiry times; see RecordSpawnedTrain and
        /// TrainOrdersLocked.
        /// </summary>
        List<SpawnLogItem> spawnLog;
        #endregion

        /// <summary>
        /// Init runs first because LoadSpecialDates reads simulation.Loc, and transfer must be set
        /// before any query. When the simulation is loading a saved game or has NoTrains set, no
        /// timetable rows are read here; for a saved game Load fills the lists instead.
        /// </summary>
        public Schedule(DBXFer transfer, Scenario scenario, Sim simulation)
        {
            NotePadData = new List<string>();
            if (!simulation.Loading && (bool)simulation.Settings["PRESPAWNINGEXPERT"])
            {
                PreSpawningEnabled = true;
            }
            Init(simulation);
            this.transfer = transfer;
            this.scenario = scenario;
            specialDates = new SpecialDates();
            LoadSpecialDates();
            spawnLog = new List<SpawnLogItem>();
            if (!simulation.Loading && !simulation.NoTrains)
            {
                // Next(0, 999) excludes 999, so extra-train numbering starts between 66000 and
                // 66998 and counts up by one per extra train.
                extraTrainsNumber = 66000 + simulation.RandomProvider.Next(0, 999);
                // Loads the rows that run on today's weekday, with times placed on the simulation
                // clock's current date.
                AddItems(DateHelper.GetDayOfWeek(simulation.timer.Now), simulation.timer.Now);
            }
        }

        /// <summary>
        /// Set by the constructor for a fresh run when PRESPAWNINGEXPERT is on.
        /// </summary>
        public bool PreSpawningEnabled
        {
            get { return preSpawningEnabled; }
            set { preSpawningEnabled = value; }
        }

        /// <summary>
        /// Localization lookups for conversation titles; valid only until Unload clears simulation.
        /// </summary>
        public LocalizationAgent Loc
        {
            get { return simulation.Loc; }
        }

        #region DisposalAndClearing
        /// <summary>
        /// Unloads every item in both lists, then clears all state and drops the simulation and
        /// scenario references, so the instance can't be used afterwards. Any exception from
        /// disposing the database transfer is swallowed.
        /// </summary>
        public void Unload()
        {
            foreach (TimeTableItem item in table)
            {
                item.Unload();
            }
            foreach (TimeTableItem item in reference)
            {
                item.Unload();
            }
            table.Clear();
            reference.Clear();
            scenario = null;
            simulation = null;
            spawnAttemptAlternatives.Clear();
            spawnLog.Clear();
            specialDates.Clear();
            try
            {
                transfer.Dispose();
            }
            catch { }
        }
        #endregion

        #region LoadSpecialDates
        /// <summary>
        /// Reads every SpecialDates row into specialDates, keyed by the date part of SpecialDate.
        /// ID, the description column for the current language, the day of week and the date must
        /// each exist and be non-null; a missing column (GetOrdinal throws
        /// IndexOutOfRangeException) becomes a MissingField error and a null value a MissingData
        /// error, and either stops the load.
        /// </summary>
        void LoadSpecialDates()
        {
            OleDbDataReader reader = transfer.Command("SELECT * FROM SpecialDates");
            // The description column depends on the UI language: a language code en reads
            // SpecialDateDescription_EN.
            string descr = "SpecialDateDescription_" + simulation.Loc.Language.ToUpper();
            while (reader.Read())
            {
                string description = "";
                DateTime specialdate = DateTime.MinValue;
                try
                {
                    // ID is only checked for presence; its value is not kept.
                    if (ColumnNotNull(reader, "ID"))
                    {
                        int ID = reader.GetInt32(reader.GetOrdinal("ID"));
                    }
                    else
                    {
                        throw new TimeTableException("Field 'ID' cannot have a null value.", TimeTableException.Type.MissingData);
                    }
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'ID' not found in table 'SpecialDates'", TimeTableException.Type.MissingField);
                }
                try
                {
                    if (ColumnNotNull(reader, descr))
                    {
                        description = reader.GetString(reader.GetOrdinal(descr));
                    }
                    else
                    {
                        throw new TimeTableException("Field '" + descr + "' cannot have a null value.", TimeTableException.Type.MissingData);
                    }
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field '" + descr + "' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }
                DateHelper.Day day;
                try
                {
                    if (ColumnNotNull(reader, "SpecialDateDayOfWeek"))
                    {
                        day = (DateHelper.Day)reader.GetInt32(reader.GetOrdinal("SpecialDateDayOfWeek"));
                    }
                    else
                    {
                        throw new TimeTableException("Field 'SpecialDateDayOfWeek' cannot have a null value.", TimeTableException.Type.MissingData);
                    }
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'SpecialDateDayOfWeek' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }
                try
                {
                    if (ColumnNotNull(reader, "SpecialDate"))
                    {
                        specialdate = reader.GetDateTime(reader.GetOrdinal("SpecialDate"));
                    }
                    else
                    {
                        throw new TimeTableException("Field 'SpecialDateDayOfWeek' cannot have a null value.", TimeTableException.Type.MissingData);
                    }
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'SpecialDateDayOfWeek' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }
                SpecialDate item = new SpecialDate();
                // The time of day is dropped so IsSpecialDate and GetSpecialDate can look dates up
                // by day alone.
                item.actualDate = specialdate.Date;
                item.day = day;
                item.description = description;
                specialDates.Add(specialdate.Date, item);
            }
        }

        /// <summary>
        /// GetOrdinal throws IndexOutOfRangeException for an unknown column, which the callers turn
        /// into a MissingField error.
        /// </summary>
        static bool ColumnNotNull(OleDbDataReader reader, string columnName)
        {
            return !reader.IsDBNull(reader.GetOrdinal(columnName));
        }
        #endregion
        /// <summary>
        /// Creates the empty lists and conversation tables and stores the simulation; must run
        /// before anything reads or adds items.
        /// </summary>
        void Init(Sim sim)
        {
            table = new List<TimeTableItem>();
            reference = new List<TimeTableItem>();
            sortedTable = new List<TimeTableItem>();
            simulation = sim;
            spawnAttemptAlternatives = new Hashtable(256);
            dirChangeConversations = new Hashtable(256);
        }


        int extraTrainsNumber;
        /// <summary>
        /// The setter keeps numbers below 67000: assigning 67000 or more resets to 66000, so after
        /// extra train 66999 the next one is numbered 66000.
        /// </summary>
        public int ExtraTrainsNumber
        {
            get
            {
                return extraTrainsNumber;
            }
            set
            {
                if (value < 67000)
                {
                    extraTrainsNumber = value;
                }
                else
                {
                    extraTrainsNumber = 66000;
                }
            }
        }

        /// <summary>
        /// Reads the whole TimeTable table for the given weekday and date when there is no scenario
        /// or the scenario loads from the timetable, then adds scenario consists. Rows that run on
        /// day go into table; every DB_ID not yet in reference goes there whatever the day. After
        /// the database rows, InsertExtraTrains adds random copies, and with a scenario the table
        /// is sorted again by ExpectedTime.
        /// </summary>
        private void AddItems(DateHelper.Day day, DateTime now)
        {
            // Compared as a string with the day column names in GetDay, so a match needs
            // DateHelper.Day names that read exactly Monday to Sunday.
            string thisDayOfWeek = day.ToString();
            // && binds tighter than ||, so this is true either with no scenario or with one whose
            // LoadFromTimetable is set.
            if (scenario != null && scenario.LoadFromTimetable || scenario == null)
            {
                // Ordered by entry time so table starts in time order for InsertTimeTableItem.
                OleDbDataReader reader = transfer.Command("SELECT * FROM TimeTable ORDER BY EntryPoint_time");
                while (reader.Read())
                {
                    // Retrieve values from database.
                    TimeTableItem item = new TimeTableItem(simulation);
                    int ID;
                    try
                    {
                        // Every required column follows this pattern: a null value throws
                        // MissingData naming the row ID, and a missing column
                        // (IndexOutOfRangeException from GetOrdinal) throws MissingField. Any of
                        // these ends the whole load.
                        if (!reader.IsDBNull(reader.GetOrdinal("ID")))
                        {
                            ID = reader.GetInt32(reader.GetOrdinal("ID"));
                            item.DB_ID = ID;
                        }
                        else
                        {
                            throw new TimeTableException("Field 'ID' cannot have a null value.", TimeTableException.Type.MissingData);
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new TimeTableException("Field 'ID' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                    }
                    try
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("Train_ID")))
                        {
                            item.Train_ID = reader.GetString(reader.GetOrdinal("Train_ID"));
                        }
                        else
                        {
                            throw new TimeTableException("Index " + ID + ": Train_ID cannot have a null value.", TimeTableException.Type.MissingData);
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new TimeTableException("Field 'Train_ID' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                    }
                    // PathTemplateID is optional; a null leaves the item's default value.
                    try
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("PathTemplateID")))
                        {
                            item.PathTemplateID = reader.GetInt32(reader.GetOrdinal("PathTemplateID"));
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new TimeTableException("Field 'PathTemplateID' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                    }
                    // dayMatches becomes true if any day column is both today's name and true; see
                    // GetDay.
                    bool dayMatches = false;
                    GetDay(item, "Monday", reader, ref dayMatches, thisDayOfWeek);
                    GetDay(item, "Tuesday", reader, ref dayMatches, thisDayOfWeek);
                    GetDay(item, "Wednesday", reader, ref dayMatches, thisDayOfWeek);
                    GetDay(item, "Thursday", reader, ref dayMatches, thisDayOfWeek);
                    GetDay(item, "Friday", reader, ref dayMatches, thisDayOfWeek);
                    GetDay(item, "Saturday", reader, ref dayMatches, thisDayOfWeek);
                    GetDay(item, "Sunday", reader, ref dayMatches, thisDayOfWeek);
                    try
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("Train_Type")))
                        {
                            item.Train_Type = reader.GetString(reader.GetOrdinal("Train_Type"));
                        }
                        else
                        {
                            throw new TimeTableException("Index " + ID + ": Train_Type cannot have a null value.", TimeTableException.Type.MissingData);
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new TimeTableException("Field 'Train_Type' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                    }
                    try
                    {
                        // Origin, Destination, ExitPoint and the other optional columns may be
                        // null and are then left unset on the item.
                        if (!reader.IsDBNull(reader.GetOrdinal("Origin")))
                        {
                            item.Origin = reader.GetString(reader.GetOrdinal("Origin"));
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new TimeTableException("Field 'Origin' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                    }
                    try
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("Destination")))
                        {
                            item.Destination = reader.GetString(reader.GetOrdinal("Destination"));
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new TimeTableException("Field 'Destination' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                    }
                    try
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("End_Nx")))
                        {
                            item.End_NX = reader.GetString(reader.GetOrdinal("End_NX"));
                        }
                        else
                        {
                            throw new TimeTableException("Index " + ID + ": End_NX cannot have a null value.", TimeTableException.Type.MissingData);
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new TimeTableException("Field 'Destination' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                    }
                    try
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("EntryPoint")))
                        {
                            // OriginalEntryPoint keeps the row's entry track; the
                            // alternative-track and direction-change result handlers later
                            // overwrite EntryPoint only.
                            item.EntryPoint = reader.GetString(reader.GetOrdinal("EntryPoint"));
                            item.OriginalEntryPoint = item.EntryPoint;
                        }
                        else
                        {
                            throw new TimeTableException("Index " + ID + ": EntryPoint cannot have a null value.", TimeTableException.Type.MissingData);
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new TimeTableException("Field 'EntryPoint' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                    }
                    try
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("EntryPoint_time")))
                        {
                            item.EntryPoint_time = reader.GetDateTime(reader.GetOrdinal("EntryPoint_time"));
                        }
                        else
                        {
                            throw new TimeTableException("Index " + ID + ": EntryPoint_time cannot have a null value.", TimeTableException.Type.MissingData);
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new TimeTableException("Field 'EntryPoint_time' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                    }
                    try
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("Start_NX")))
                        {
                            item.Start_NX = reader.GetString(reader.GetOrdinal("Start_NX"));
                        }
                        else
                        {
                            throw new TimeTableException("Index " + ID + ": Start_NX cannot have a null value.", TimeTableException.Type.MissingData);
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new TimeTableException("Field 'Start_NX' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                    }
                    try
                    {
                        // Speed is optional, but when present must lie between 30 and 140
                        // inclusive: 25 or 150 throws IncorrectData.
                        if (!reader.IsDBNull(reader.GetOrdinal("Speed")))
                        {
                            item.Speed = reader.GetInt16(reader.GetOrdinal("Speed"));
                            if (item.Speed > 140)
                            {
                                throw new TimeTableException("Index " + ID + ": Speed cannot exceed 140km/h.", TimeTableException.Type.IncorrectData);
                            }
                            else if (item.Speed < 30)
                            {
                                throw new TimeTableException("Index " + ID + ": Speed must be larger than 30.", TimeTableException.Type.IncorrectData);
                            }
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new TimeTableException("Field 'Speed' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                    }
                    try
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("EngineeringTrain")))
                        {
                            // Convert.ToBoolean accepts the bool or numeric value the provider
                            // returns; EngineeringTrain may be null, unlike IsFACTrain below.
                            item.IsEngineeringTrain = Convert.ToBoolean(reader.GetValue(reader.GetOrdinal("EngineeringTrain")));
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new TimeTableException("Field 'EngineeringTrain' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                    }
                    try
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("IsFACTrain")))
                        {
                            item.FAC = Convert.ToBoolean(reader.GetValue(reader.GetOrdinal("IsFACTrain")));
                        }
                        else
                        {
                            throw new TimeTableException("Index " + ID + ": IsFACTrain cannot have a null value.", TimeTableException.Type.MissingData);
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new TimeTableException("Field 'IsFACTrain' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                    }
                    try
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("ExitPoint")))
                        {
                            item.HeadedTowards = reader.GetString(reader.GetOrdinal("ExitPoint"));
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new TimeTableException("Field 'ExitPoint' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                    }
                    try
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("ExtraOrdinaryTrack")))
                        {
                            // Every space-separated track name must resolve to a simulation track,
                            // otherwise loading stops with IncorrectData.
                            item.ExtraOrdinaryTracks = this.SplitTracks(reader.GetString(reader.GetOrdinal("ExtraOrdinaryTrack")));
                            foreach (string track in item.ExtraOrdinaryTracks)
                            {
                                Track realTrack = simulation.TrackByDescription(track);
                                if (realTrack == null)
                                {
                                    throw new TimeTableException("Track " + track + " is not a valid extraordinary track.", TimeTableException.Type.IncorrectData);
                                }
                            }
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new TimeTableException("Field 'ExtraOrdinaryTrack' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                    }
                    try
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("ExtraOrdinaryDirection")))
                        {
                            // Stored as an integer and cast straight to the Direction enum without
                            // a range check.
                            item.ExtraOrdinaryDirection = (Vehicles.Direction)reader.GetInt32(reader.GetOrdinal("ExtraOrdinaryDirection"));
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new TimeTableException("Field 'ExtraOrdinaryDirection' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                    }
                    try
                    {
                        // Physics model and consist template IDs are required; they key
                        // consistList.ConsistPhysics and consistTemplates when the train spawns.
                        if (!reader.IsDBNull(reader.GetOrdinal("TrainPhysicsModelID")))
                        {
                            item.TrainModel = reader.GetInt32(reader.GetOrdinal("TrainPhysicsModelID"));
                        }
                        else
                        {
                            throw new TimeTableException("Index " + ID + ": TrainPhysicsModelID cannot have a null value.", TimeTableException.Type.MissingData);
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new TimeTableException("Field 'TrainPhysicsModelID' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                    }
                    try
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("ConsistTemplateID")))
                        {
                            item.ConsistTemplate = reader.GetInt32(reader.GetOrdinal("ConsistTemplateID"));
                        }
                        else
                        {
                            throw new TimeTableException("Index " + ID + ": ConsistTemplateID cannot have a null value.", TimeTableException.Type.MissingData);
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new TimeTableException("Field 'ConsistTemplateID' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                    }
                    try
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("Opmerking")))
                        {
                            item.TrainInstructions = reader.GetString(reader.GetOrdinal("Opmerking"));
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new TimeTableException("Field 'Opmerking' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                    }
                    try
                    {
                        // These defaults make a missing start or end unbounded before
                        // IsWithinPeriod runs.
                        item.PeriodStart = DateTime.MinValue;
                        item.PeriodEnd = DateTime.MaxValue;
                        if (!reader.IsDBNull(reader.GetOrdinal("PeriodStart")))
                        {
                            item.PeriodStart = reader.GetDateTime(reader.GetOrdinal("PeriodStart"));
                        }
                        if (!reader.IsDBNull(reader.GetOrdinal("PeriodEnd")))
                        {
                            item.PeriodEnd = reader.GetDateTime(reader.GetOrdinal("PeriodEnd"));
                        }
                        // Rows outside their validity period are still added but marked Stale, so
                        // the next Update removes them from table; they stay in reference.
                        if (!IsWithinPeriod(item))
                        {
                            item.Stale = true;
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new TimeTableException("Field 'PeriodStart' or 'PeriodEnd' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                    }
                    // Rows whose EntryPoint is the literal ORDER get the last second of the day;
                    // all others keep their own time of day.
                    if (item.EntryPoint != "ORDER")
                    {
                        // Rebases the stored time of day onto now's date: MinValue plus the time
                        // gives year 1, AddYears(now.Year - 1) reaches now's year on 1 January,
                        // and AddDays(DayOfYear - 1) reaches now's day. A row at 14:05 thus
                        // becomes 14:05 on now's date, and then 0–39 random seconds are added, so
                        // rows due at the same minute spread out.
                        item.EntryPoint_time = DateTime.MinValue + item.EntryPoint_time.TimeOfDay;
                        item.EntryPoint_time = item.EntryPoint_time.AddYears(now.Year - 1);
                        item.EntryPoint_time = item.EntryPoint_time.AddDays((now.DayOfYear - 1));
                        item.EntryPoint_time = item.EntryPoint_time.AddSeconds(simulation.RandomProvider.Next(0, 40));
                        // ExpectedTime keeps the timetable time; AddDelay shifts only
                        // EntryPoint_time, so the gap between the two is the delay.
                        item.ExpectedTime = item.EntryPoint_time;
                        // Delays are applied only to database rows; ORDER rows and scenario
                        // consists keep their times.
                        if ((bool)simulation.Settings["DELAYSUSED"])
                        {
                            AddDelay(item);
                        }
                    }
                    else
                    {
                        // Order entries are set to the last second of the day.
                        item.EntryPoint_time = DateTime.MinValue;
                        // 86399 seconds after midnight is 23:59:59 on now's date, so ORDER rows
                        // sort after every other row of that day.
                        item.EntryPoint_time = item.EntryPoint_time.AddYears(now.Year - 1);
                        item.EntryPoint_time = item.EntryPoint_time.AddDays((now.DayOfYear - 1));
                        item.EntryPoint_time = item.EntryPoint_time.AddSeconds(86399);
                    }
                    try
                    {
                        // TimeTableStops is optional; when present the raw string is parsed into
                        // the item's platform stops.
                        if (!reader.IsDBNull(reader.GetOrdinal("TimeTableStops")))
                        {
                            item.ParsePlatformStop(reader.GetString(reader.GetOrdinal("TimeTableStops")));
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new TimeTableException("Field 'TimeTableStops' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                    }
                    // Rows whose possibly delayed entry time is already behind the clock are
                    // marked Stale, so a start in mid-day drops trains that should already have
                    // entered.
                    if (item.EntryPoint_time < simulation.timer.Now)
                    {
                        item.Stale = true;
                    }
                    TimeTableItem n = table.Find(delegate (TimeTableItem tti) { return tti.DB_ID == item.DB_ID; });
                    if (dayMatches)
                    {
                        // FAC rows on a matching day are added at random, with a chance that rises
                        // with EXTRATRAINS: 0 or less gives 5 %, 1–24 gives 25 %, 25–49 gives 35
                        // %, 50–74 gives 45 % and 75 or more gives 65 %.
                        if (item.FAC)
                        {
                            int extraTrainsSetting = (int)simulation.Settings["EXTRATRAINS"];
                            int chanceToAdd = 5;
                            if (extraTrainsSetting > 0 && extraTrainsSetting < 25)
                            {
                                chanceToAdd = 25;
                            }
                            else if (extraTrainsSetting >= 25 && extraTrainsSetting < 50)
                            {
                                chanceToAdd = 35;
                            }
                            else if (extraTrainsSetting >= 50 && extraTrainsSetting < 75)
                            {
                                chanceToAdd = 45;
                            }
                            else if (extraTrainsSetting >= 75)
                            {
                                chanceToAdd = 65;
                            }
                            if (simulation.RandomProvider.Next(0, 100) < chanceToAdd)
                            {
                                table.Add(item);
                            }
                        }
                        // Rows whose EntryPoint names no track are not queued; they stay in
                        // reference, where StartUpPreSpawning looks for trains that start inside
                        // the area.
                        if (simulation.TrackByDescription(item.EntryPoint) != null)
                        {
                            table.Add(item);
                        }
                    }

                    // reference holds one item per DB_ID, so the second night's load only adds
                    // rows not seen before, and existing reference items keep the earlier day's
                    // times.
                    n = reference.Find(delegate (TimeTableItem tti) { return tti.DB_ID == item.DB_ID; });
                    if (n == null)
                    {
                        reference.Add(item);
                    }
                }
                LastAdded = now;
                reader.Close();
                // Extras are drawn from table, so they only copy rows queued for this load or
                // still pending from earlier.
                InsertExtraTrains();
            }
            if (scenario != null)
            {
                // Scenario consists become items whose spawn time serves as both entry and
                // expected time.
                foreach (ScenarioSpawnConsist consist in scenario.SpawningConsists)
                {
                    TimeTableItem item = new TimeTableItem(simulation);
                    item.EntryPoint_time = consist.spawnTime;
                    item.EntryPoint = consist.spawnTrack;
                    item.Speed = (short)consist.speed;
                    item.ConsistTemplate = consist.template;
                    item.Train_Type = consist.type;
                    item.TrainModel = consist.physics;
                    item.Train_ID = consist.ID;
                    item.ExpectedTime = item.EntryPoint_time;
                    item.IsEngineeringTrain = consist.isEngineeringTrain;
                    item.Destination = consist.destination;
                    item.HeadedTowards = consist.commDestination;
                    item.Orders = consist.orders;
                    // A null platform string becomes empty before parsing.
                    item.RawPlatformDataString = consist.rawPlatformData ?? "";
                    item.ParsePlatformStop(item.RawPlatformDataString);
                    // A consist whose Train_ID is already in table is not added; a warning dialog
                    // is shown instead.
                    bool exists = table.Exists(delegate (TimeTableItem tti) { return tti.Train_ID == item.Train_ID; });
                    if (!exists)
                    {
                        table.Add(item);
                    }
                    else
                    {
                        MessageBox.Show("Scenaro consist " + item.Train_ID + " already defined in timetable - consist will not be loaded twice!", "Scenario Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                // Restores ExpectedTime order after the scenario items were appended at the end.
                table.Sort(CompareByExpTime);
            }
        }

        #region IsWithinPeriod
        /// <summary>
        /// True when the simulation clock lies inside the item's period; the clock is used, not the
        /// item's own date.
        /// </summary>
        private bool IsWithinPeriod(TimeTableItem item)
        {
            DateTime realEnd = item.PeriodEnd;
            // DateTime.MaxValue is left alone because AddDays(1) on it would throw
            // ArgumentOutOfRangeException.
            if (item.PeriodEnd < DateTime.MaxValue)
            {
                realEnd = realEnd.AddDays(1); // "29-10-2010" really ends "30-10-2010 00:00:00".
            }
            return (simulation.timer.Now >= item.PeriodStart && simulation.timer.Now <= realEnd);
        }
        #endregion

        #region SplitTracks
        /// <summary>
        /// Splits on spaces and drops empty pieces, so A  B gives [A, B]; null or empty input gives
        /// null, which callers treat as no extraordinary tracks.
        /// </summary>
        string[] SplitTracks(string tracks)
        {
            if (!string.IsNullOrEmpty(tracks))
            {
                string[] spaceChar = new string[] { " " };
                return tracks.Split(spaceChar, StringSplitOptions.RemoveEmptyEntries);
            }
            return null;
        }
        #endregion

        #region CompareByExpTime
        /// <summary>
        /// Comparison for table.Sort; orders by ExpectedTime, not by the possibly delayed
        /// EntryPoint_time.
        /// </summary>
        private static int CompareByExpTime(TimeTableItem a, TimeTableItem b)
        {
            return a.ExpectedTime.CompareTo(b.ExpectedTime);
        }
        #endregion

        #region GetDay
        /// <summary>
        /// Copies one day column into the same-named bool property of item by reflection, so each
        /// day column name must match a TimeTableItem property. dayMatches is only updated while it
        /// is false, so once a column has matched it stays true; a null value throws MissingData.
        /// </summary>
        private void GetDay(TimeTableItem item, string dayOfWeek, OleDbDataReader reader,
            ref bool dayMatches, string thisDayOfWeek)
        {
            try
            {
                if (!reader.IsDBNull(reader.GetOrdinal(dayOfWeek)))
                {
                    Type type = item.GetType();
                    PropertyInfo property = type.GetProperty(dayOfWeek);
                    bool value = reader.GetBoolean(reader.GetOrdinal(dayOfWeek));
                    property.SetValue(item, value, null);
                    if (!dayMatches)
                    {
                        if (thisDayOfWeek == dayOfWeek && value != false)
                        {
                            dayMatches = true;
                        }
                        else
                        {
                            dayMatches = false;
                        }
                    }
                }
                else
                {
                    throw new TimeTableException("Field '" + dayOfWeek + "' cannot have a null value.", TimeTableException.Type.MissingData);
                }
            }
            catch (IndexOutOfRangeException)
            {
                throw new TimeTableException("Field '" + dayOfWeek + "' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
            }
        }
        #endregion

        #region InsertExtraTrains
        /// <summary>
        /// Adds roughly EXTRATRAINS percent of 192–287 copies of random table items, each 10–30
        /// minutes after its base. With EXTRATRAINS 50 and a draw of 240, N = round(240 × 50 / 100)
        /// = 120 tries; a try whose base fails IsValidExtraTrain adds nothing, so fewer than N
        /// extras may result.
        /// </summary>
        private void InsertExtraTrains()
        {
            int extraSetting = (int)simulation.Settings["EXTRATRAINS"];
            int runningAverage = 240;
            // Next's upper bound is exclusive, so the draw is 192–287 before scaling; a setting of
            // 0 gives N = 0 and no extras.
            int N = (int)Math.Round((double)(simulation.RandomProvider.Next(runningAverage - 48, runningAverage + 48) * extraSetting / 100f));
            for (int i = 0; i < N; i++)
            {
                if (table.Count == 0)
                {
                    break;
                }
                // The draw includes extras inserted earlier in this loop, so an extra can itself
                // serve as a base.
                int ci = simulation.RandomProvider.Next(0, table.Count);
                TimeTableItem baseItem = table[ci];

                // verify that this is even the correct type of base train
                bool valid = IsValidExtraTrain(baseItem);
                if (valid)
                {
                    TimeTableItem copy = new TimeTableItem(baseItem);
                    // The offset is 600–1799 seconds after the base's expected time.
                    copy.ExpectedTime = baseItem.ExpectedTime.AddSeconds(simulation.RandomProvider.Next(600, 1800));
                    copy.EntryPoint_time = copy.ExpectedTime;
                    copy.FAC = false;
                    // Extras take the running number from ExtraTrainsNumber, which is advanced
                    // after each copy.
                    copy.Train_ID = ExtraTrainsNumber.ToString();
                    copy.Extra = true;

                    // When converted to an extra train: bin the orders, shift the platform stops by the same offset.
                    copy.Orders = new MovementOrderList();
                    TimeSpan diff;
                    if (copy.PlatformStops.Count > 0)
                    {

                        DateTime x = copy.ExpectedTime;
                        // diff is the shift in time of day: a base due 08:00 copied to 08:15 gives
                        // 15 minutes, so a stop arriving 08:20 moves to 08:35. Only the fields
                        // each stop type uses are shifted.
                        diff = x.TimeOfDay - baseItem.ExpectedTime.TimeOfDay;
                        for (int k = 0; k < copy.PlatformStops.Count; k++)
                        {
                            PlatformItem platformStop = copy.PlatformStops[k];
                            if (platformStop.StopType == PlatformItem.PlatformStopType.ArriveDepart)
                            {
                                platformStop.Arrive = platformStop.Arrive.Add(diff);
                                platformStop.Depart = platformStop.Depart.Add(diff);
                            }
                            else if (platformStop.StopType == PlatformItem.PlatformStopType.ArriveOnly)
                            {
                                platformStop.Arrive = platformStop.Arrive.Add(diff);
                            }
                            else if (platformStop.StopType == PlatformItem.PlatformStopType.DepartOnly)
                            {
                                platformStop.Depart = platformStop.Depart.Add(diff);
                            }
                        }
                    }

                    ExtraTrainsNumber++;
                    if ((bool)simulation.Settings["DELAYSUSED"])
                    {
                        AddDelay(copy);
                    }
                    // Put it in the proper place in the timetable.
                    if (!table.Contains(copy))
                    {
                        InsertTimeTableItem(copy);
                    }
                    // A copy already behind the clock is inserted but marked Stale, so the next
                    // Update drops it.
                    if (copy.EntryPoint_time < simulation.timer.Now)
                    {
                        copy.Stale = true;
                    }
                }
            }
        }

        /// <summary>
        /// Rejects bases whose End_NX or HeadedTowards equal two fixed names, and electric consists
        /// whose HeadedTowards destination has no track with catenary; every other candidate is
        /// accepted.
        /// </summary>
        private bool IsValidExtraTrain(TimeTableItem extraTrainCandidate)
        {
            bool validExtraTrain = true;
            if (extraTrainCandidate.End_NX == "Zenlalix")
            {
                validExtraTrain = false;
            }
            if (extraTrainCandidate.HeadedTowards == "Ah")
            {
                validExtraTrain = false;
            }

            // Electric consist templates need at least one catenary track among the destination's
            // tracks.
            if (simulation.consistTemplates[extraTrainCandidate.ConsistTemplate].IsElectricTrain)
            {
                List<Track> destinationTracks = simulation.GetTracksOfDestination(extraTrainCandidate.HeadedTowards);
                Track possibleCatenaryLessPlaceToBeRouted = destinationTracks.Find(
                    delegate (Track track) { return track.HasCatenary; });
                if (possibleCatenaryLessPlaceToBeRouted == null)
                {
                    // No catenary at destination.
                    validExtraTrain = false;
                }
            }

            return validExtraTrain;
        }

        /// <summary>
        /// Inserts copy into the ExpectedTime-ordered table: after the first i with table[i] ≤ t ≤
        /// table[i + 1], at the front if table[0] is already later, and at the end once the scan
        /// reaches the last index. With 08:00, 08:30 and 09:00 in the table, a copy due 08:10 lands
        /// between 08:00 and 08:30.
        /// </summary>
        private void InsertTimeTableItem(TimeTableItem copy)
        {
            DateTime expectedTime = copy.ExpectedTime;
            for (int i = 0; i < table.Count; i++)
            {
                if (i < table.Count - 1)
                {
                    if (table[i].ExpectedTime <= expectedTime
                        && table[i + 1].ExpectedTime >= expectedTime)
                    {
                        table.Insert(i + 1, copy);
                        break;
                    }
                    else if (i == 0 && table[i].ExpectedTime >= expectedTime)
                    {
                        table.Insert(0, copy);
                        break;
                    }
                }
                else
                {
                    table.Add(copy);
                    break;
                }
            }
        }
        #endregion

        #region AddDelay
        /// <summary>
        /// Created on first use and shared by all instances; separate from
        /// simulation.RandomProvider.
        /// </summary>
        static Random Rand
        {
            get
            {
                if (random == null)
                {
                    random = new Random();
                }
                return random;
            }
        }

        /// <summary>
        /// With a chance of DELAYS percent, adds a random delay to EntryPoint_time and records it
        /// in MinutesDelayed; otherwise the item stays on time. The small, medium and long weights
        /// are scaled to sum to 100 and a 1–99 draw picks the band, whose range setting gives the
        /// minutes. With weights 60, 30 and 10 the bands are 1–60 short, 61–90 medium and 91–99
        /// long.
        /// </summary>
        private void AddDelay(TimeTableItem item)
        {
            if (Rand.Next(100) < (int)simulation.Settings["DELAYS"])
            {
                // Set up magnitudes for delays.
                double small = (int)simulation.Settings["SMALLDELAYS"];
                double medium = (int)simulation.Settings["MEDIUMDELAYS"];
                double big = (int)simulation.Settings["LONGDELAYS"];
                double total = small + medium + big;
                double factor = 1;
                // When all weights are zero the defaults are 70 short and 30 medium with no long
                // delays, and factor stays at 1.
                if (total > 0)
                {
                    factor = 100.0 / total;
                }
                else
                {
                    small = 70;
                    medium = CONSIST_ORDER_LOCK_DURATION;
                    big = 0;
                }
                double lowerRange = small * factor;
                double higherRange = lowerRange + medium * factor;
                double cutOff = higherRange + big * factor;
                // Next(99) returns 0–98, so r runs 1–99.
                int r = (1 + Rand.Next(99));
                double delay = 0.0;
                if (r <= lowerRange)
                {
                    // Short delay.
                    Point delayRange = (Point)simulation.Settings["SMALLDELAYRANGE"];
                    delay = RangeDelay(delayRange.X, delayRange.Y);
                }
                if (r > lowerRange && r <= higherRange)
                {
                    // Medium delay.
                    Point delayRange = (Point)simulation.Settings["MEDIUMDELAYRANGE"];
                    delay = RangeDelay(delayRange.X, delayRange.Y);
                }
                // The test is < cutOff, so with a long weight of 0 this band is empty.
                if (r > higherRange && r < cutOff)
                {
                    // Long delay.
                    Point delayRange = (Point)simulation.Settings["LONGDELAYRANGE"];
                    delay = RangeDelay(delayRange.X, delayRange.Y);
                }
                // When no band is hit the delay is 0, and MinutesDelayed of 0 keeps Update from
                // announcing the item.
                item.EntryPoint_time = item.EntryPoint_time.AddMinutes(delay);
                item.MinutesDelayed = delay;
            }
        }

        /// <summary>
        /// Returns a random double between the min and max values given.
        /// </summary>
        /// <param name="min">Minimum delay in minutes.</param>
        /// <param name="max">Maximum delay in minutes.</param>
        /// <returns></returns>
        private double RangeDelay(int min, int max)
        {
            // Draws whole thousandths of a minute; max is exclusive, so min 2 and max 5 give 2.000
            // to 4.999 minutes, and equal min and max give min.
            return ((Rand.Next(min * 1000, max * 1000)) / 1000.0);
        }
        #endregion

        #region Update
        /// <summary>
        /// Called once per simulation tick. Prunes spawned and stale items, raises delay notices,
        /// loads the next day's rows once after 23:00 and then runs UpdateForSpawning; with
        /// NoTrains set it does nothing.
        /// </summary>
        public void Update()
        {
            if (!simulation.NoTrains)
            {
                int timeTableItemIndex = 0;
                // Index-based loop so items can be removed while walking; the index only advances
                // when nothing was removed.
                while (timeTableItemIndex < table.Count)
                {
                    TimeTableItem item = table[timeTableItemIndex];
                    if (item.Spawned || item.Stale)
                    {
                        table.RemoveAt(timeTableItemIndex);
                    }
                    else
                    {
                        timeTableItemIndex++;
                    }
                }

                //
                // Announce delayed (at other neighbour) event
                //

                // if a train is delayed (i.e. if it is missing its scheduled 
                // spawning time by at least one minute), announce to neighbour:
                foreach (TimeTableItem item in table)
                {
                    // Nothing is announced in the first 50 ms after start; from then until 5
                    // seconds only the note-form pass below runs, and after that only the
                    // neighbour calls.
                    if (simulation.timer.Now > (simulation.timer.StartTime.AddMilliseconds(50)))
                    {
                        if (simulation.timer.Now > simulation.timer.StartTime.AddSeconds(5))
                        {
                            // A non-extra item whose expected time has passed and whose delay is
                            // at least one minute is announced once; DelayAnnounced is set even
                            // when neighbour notification is off, so the item is not announced
                            // later either.
                            if (item.ExpectedTime < simulation.timer.Now
                                && !item.DelayAnnounced && item.MinutesDelayed >= 1
                                && item.Extra == false)
                            {
                                item.DelayAnnounced = true;
                                Track track = simulation.TrackByDescription(item.EntryPoint);
                                if ((bool)simulation.Settings["NEIGHBOURNOTIFYDELAYEXPERT"])
                                {
                                    // Entry tracks with a stack send the notice to the stack
                                    // supervisor, others to the neighbour dispatcher.
                                    if (track != null && track.HasStack)
                                    {
                                        AnnounceDelayedStackSpawningItem(item);
                                    }
                                    else
                                    {
                                        AnnounceDelayed(item);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Items already late at start (expected before StartTime, delayed
                            // entry after it) go to the note form together with the previous
                            // non-extra train from the same neighbour, found by walking
                            // sortedTable backwards, or null when none exists. DelayAnnounced is
                            // only set if a handler is attached.
                            if (item.EntryPoint_time > simulation.timer.StartTime
                                && item.ExpectedTime < simulation.timer.StartTime && item.DelayAnnounced == false)
                            {
                                // Push the delayed information to the form...
                                SortTable();
                                // IndexOf gives −1 for an item missing from sortedTable; the
                                // search then starts below index 0 and reports no previous train.
                                int index = sortedTable.IndexOf(item);
                                string neighbour = simulation.NeighbourName(item.EntryPoint);

                                int searchIndex = index - 1;
                                bool done = false;
                                bool pushDelay = false;
                                while (!done && !pushDelay)
                                {
                                    if (searchIndex < 0)
                                    {
                                        pushDelay = true;
                                        if (PushToNoteForm != null)
                                        {
                                            PushToNoteForm(item, null);
                                            item.DelayAnnounced = true;
                                        }
                                    }
                                    else
                                    {
                                        TimeTableItem item2 = sortedTable[searchIndex];
                                        if (simulation.NeighbourName(item2.EntryPoint) == neighbour && item2.Extra == false)
                                        {
                                            done = true;
                                            if (PushToNoteForm != null)
                                            {
                                                PushToNoteForm(item, item2);
                                                item.DelayAnnounced = true;
                                            }
                                        }
                                        else
                                        {
                                            searchIndex -= 1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // With a scenario that doesn't load from the timetable, no next-day rows are read.
                if (scenario == null || (scenario != null && scenario.LoadFromTimetable))
                {
                    DateTime now = simulation.timer.Now;
                    // The first tick at 23:00 or later loads rows for the time one hour ahead;
                    // between 23:00 and 23:59 that falls on the next day, so that weekday is used
                    // and the new rows' times land on the next date. The wire is cleared at hour 0
                    // so the following night loads again.
                    if (now.Hour >= 23 && !lateNightTripWire)
                    {
                        AddItems(DateHelper.GetDayOfWeek(simulation.timer.Now.AddHours(1)),
                            simulation.timer.Now.AddHours(1));
                        lateNightTripWire = true;
                    }
                    if (lateNightTripWire)
                    {
                        if (simulation.timer.Now.Hour == 0)
                        {
                            lateNightTripWire = false;
                        }
                    }
                }


                UpdateForSpawning();
            }
        }

        /// <summary>
        /// Spawns every table item whose EntryPoint_time has passed, or which is within
        /// STACK_SPAWN_THRESHOLD of it on a stacked track, when CanSpawn, BlockOK, StackOK and
        /// AuthOK all agree. Items that can't spawn count attempts on a 25–34 second cycle and
        /// after 15 may ask the neighbour for an alternative track. Spawned items stay in table
        /// until the next Update removes them.
        /// </summary>
        public void UpdateForSpawning()
        {
            for (int i = 0; i < table.Count; i++)
            {
                TimeTableItem item = table[i];
                if (item.EntryPoint_time <= simulation.timer.Now || ShouldSpawnToStack(item))
                {
                    // With SpawnConfirm the clock is paused during the dialog and restarted on
                    // either answer; answering No marks the item Stale so it is dropped.
                    if (simulation.SpawnConfirm)
                    {
                        simulation.timer.Pause();
                    }
                    if (!simulation.SpawnConfirm || MessageBox.Show("Spawn train " + item.Train_ID + "?", "Spawn Request", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        if (simulation.SpawnConfirm)
                        {
                            simulation.timer.Start();
                        }
                        // An EntryPoint that names no track skips the item; it is tried again on
                        // every tick.
                        Track spawnTrack = simulation.TrackByDescription(item.EntryPoint);
                        if (spawnTrack != null)
                        {
                            // All four checks are evaluated before combining, so AuthOK can place
                            // its authorization call even when another check fails.
                            bool canSpawn = CanSpawn(spawnTrack, item);
                            bool blockOK = BlockOK(spawnTrack);
                            bool stackOK = StackOK(spawnTrack, item);
                            bool authOK = AuthOK(spawnTrack, item);
                            if (canSpawn && blockOK && stackOK && authOK)
                            {
                                // Any spawn direction other than Left gives a Right-facing
                                // consist.
                                Vehicles.Direction direction = Vehicles.Direction.Right;
                                if (spawnTrack.SpawnDirection == Direction.Left)
                                {
                                    direction = Vehicles.Direction.Left;
                                }
                                // The consist takes its ID, direction, heading, engineering and
                                // FAC flags from the item; the rest is filled in below before it
                                // is added to consistList.
                                Consist spawning = new Consist(simulation, item.Train_ID, direction, item.IsEngineeringTrain, item.HeadedTowards, item.FAC);
                                spawning.StartNX = item.Start_NX;
                                spawning.EndNX = item.End_NX;
                                // Clearing SpawnRequestID lets the next train on this track ask
                                // for authorization again; AuthOK only calls while it is negative.
                                spawnTrack.SpawnRequestID = -1;
                                if (spawnTrack.HasStack)
                                {
                                    SpawnStack stack = spawnTrack.Stack(spawnTrack.SpawnDirection);
                                    // For a stack, a Right-facing copy of the vehicles only
                                    // decides whether an electric stack track is needed; GetTrack
                                    // picks the spare track and the reservation holds it for this
                                    // consist before its real vehicles are set.
                                    RollingStockList stackVehicles = GetVehicles(item, Vehicles.Direction.Right);
                                    int spareTrack = stack.GetTrack(stackVehicles.IsElectricTrain);
                                    stack[spareTrack].GetReservation(spawning);
                                    spawning.WaitingOnStack = true;
                                    if (stack.WaitForSignal)
                                    {
                                        spawning.StackWaitForSignal = stack.Access.Signal(spawning.CurrentDirection);
                                    }
                                }
                                spawning.Vehicles = GetVehicles(item, direction);
                                spawning.ExpectedTime = item.ExpectedTime;
                                spawning.PlatformStops.AddRange(item.GetPlatformStops());
                                // Stop and start events go to simulation.TrainMoved;
                                // DisconnectTrain removes this handler.
                                spawning.onStopOrStart += spawning_onStopOrStart;
                                spawning.SpawnTrack = spawnTrack;
                                spawning.ExitFullName = item.End_NX;
                                // Track speed is in km/h and the consist speed in m/s: 72 km/h
                                // gives 20.
                                spawning.CurrentSignalSpeed = spawnTrack.MaxSpeed / 3.6;
                                spawning.Physics = simulation.consistList.ConsistPhysics(item.TrainModel);
                                spawning.Train_Type = item.Train_Type;
                                spawning.TrainInstructions = item.TrainInstructions;
                                spawning.SetSpeed();
                                // Scenario items carry their own orders; timetable items may have
                                // none and get an empty list.
                                spawning.CurrentOrders = item.Orders ?? new MovementOrderList();
                                spawning.PreparedOrders = new MovementOrderList();
                                // Claims the block ahead for the spawn direction only when a
                                // section exists on that side.
                                if (spawnTrack.Section(spawning.CurrentDirection) != null)
                                {
                                    SetBlockDirection(spawnTrack);
                                }
                                simulation.consistList.Add(spawning);
                                // Update removes Spawned items from table on its next pass.
                                item.Spawned = true;
                                Spawn(spawning, simulation.timer.Now);
                                Section section = spawning.SpawnTrack.Section(spawning.CurrentDirection);
                                // Sections with CallInForTrains set get a call to the neighbour
                                // about the new train.
                                if (section != null && section.CallInForTrains != 0)
                                {
                                    CallDispatcherAboutSpawnedTrain(spawnTrack, spawning, item);
                                }
                                // An item whose delay was announced earlier gets a follow-up
                                // arriving notice, to the stack supervisor or the neighbour.
                                if (item.DelayAnnounced)
                                {
                                    if (spawnTrack.HasStack)
                                    {
                                        AnnounceArrivingDelayedStack(item);
                                    }
                                    else
                                    {
                                        AnnounceArrivingDelayed(item);
                                    }
                                }
                                // next is the following item with the same entry track. A FAC
                                // train announces itself once; otherwise a following extra or FAC
                                // train is announced once, naming this train, on tracks without a
                                // stack.
                                TimeTableItem next = Next(item);
                                if (item.FAC && !item.ExtraAnnounced)
                                {
                                    item.ExtraAnnounced = true;
                                    if ((bool)simulation.Settings["NEIGHBOURNOTIFYDELAYEXPERT"])
                                    {
                                        AnnounceArrivingDelayed(item);
                                    }
                                }
                                else if (next != null && (next.Extra || next.FAC) && !next.ExtraAnnounced)
                                {
                                    next.ExtraAnnounced = true;
                                    if (!spawning.SpawnTrack.HasStack && (bool)simulation.Settings["NEIGHBOURNOTIFYDELAYEXPERT"])
                                    {
                                        AnnounceArrivingExtraTrain(next, item);
                                    }
                                }
                            }
                            else
                            {
                                // Failure path. AuthOK is asked again, and while authorization is
                                // pending nothing below runs and the item waits. Each attempt only
                                // counts once NextSpawnAttempt has passed, and retries are 25–34 s
                                // apart, so the 15th counted attempt comes roughly 6–8 minutes
                                // after the first.
                                bool askAlternative = false;
                                int maxSpawnAttempts = 15;
                                if (AuthOK(spawnTrack, item))
                                {
                                    if (!spawnTrack.SpawningDisabled)
                                    {
                                        if (item.NextSpawnAttempt < simulation.timer.Now)
                                        {
                                            item.SpawnAttempts += 1;
                                            // From the 15th counted attempt on, an alternative is
                                            // sought once per request and only if the simulation
                                            // knows an untried one; the entry track is then added
                                            // to AttemptedTracks.
                                            if (item.SpawnAttempts >= maxSpawnAttempts && !item.AltRequested
                                                && simulation.AlternativeExists(simulation.TrackByDescription(item.EntryPoint), item.AttemptedTracks))
                                            {
                                                item.AttemptedTracks.Add(simulation.TrackByDescription(item.EntryPoint));
                                                askAlternative = true;
                                                item.CouldNotSpawn = true;
                                            }
                                            else
                                            {
                                                // Next excludes 35, so the retry comes 25–34 seconds
                                                // ahead.
                                                item.NextSpawnAttempt = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(25, 35));
                                            }
                                        }
                                    }
                                    else if (item.NextSpawnAttempt < simulation.timer.Now)
                                    {
                                        askAlternative = true;
                                    }
                                    else
                                    {
                                        // Disabled spawning with the retry time not yet reached
                                        // only flags the item.
                                        item.CouldNotSpawn = true;
                                    }
                                }
                                // The candidate here is looked up excluding just the current entry
                                // track and must pass CanSpawn and BlockOK; RequestAltTrack then
                                // looks the alternative up again excluding the item's
                                // AttemptedTracks.
                                if (askAlternative && !item.AltRequested)
                                {
                                    List<Track> attempted = new List<Track>();
                                    attempted.Add(spawnTrack);
                                    Track alternative = simulation.Alternative(simulation.TrackByDescription(item.EntryPoint), attempted);
                                    if (alternative != null && !attempted.Contains(alternative))
                                    {
                                        bool alternativeCanSpawn = CanSpawn(alternative, item);
                                        bool alternativeBlockOK = BlockOK(alternative);
                                        if (alternativeCanSpawn && alternativeBlockOK)
                                        {
                                            RequestAltTrack(item);
                                        }
                                        else
                                        {
                                            item.CouldNotSpawn = true;
                                        }
                                    }
                                    else
                                    {
                                        item.CouldNotSpawn = true;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        item.Stale = true;
                        if (simulation.SpawnConfirm)
                        {
                            simulation.timer.Start();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the track needs no spawn request or the item has been authorized.
        /// Otherwise it starts one authorization call when no call for this item is in progress,
        /// the item was never answered, no other request holds the track (SpawnRequestID negative),
        /// the neighbour isn't already calling and the track is free; the answer arrives later in
        /// authorizationResult.
        /// </summary>
        private bool AuthOK(Track spawnTrack, TimeTableItem item)
        {
            bool authorized = false;
            if (spawnTrack.SpawnRequestRequired)
            {
                if (item.Authorized)
                {
                    authorized = true;
                }
                else if (!item.AuthCallInProgress && !item.AuthCalledOnce && spawnTrack.SpawnRequestID < 0
                    && !simulation.commSystem.IsCalling(StringHelper.TitleCase(simulation.NeighbourName(spawnTrack.Description)))
                    && !spawnTrack.Occupied)
                {
                    CallDispatcherForAuthorization(item, spawnTrack);
                }
            }
            else
            {
                authorized = true;
            }
            return authorized;
        }

        /// <summary>
        /// Creates a helper consist for a stack from the helper's templates, reserves a stack track
        /// that suits its traction and spawns it at once, without a timetable item or any track
        /// checks. checkedOut marks the helper as in use.
        /// </summary>
        public void SpawnHelper(StackHelper helper, SpawnStack stack)
        {
            Track spawnTrack = stack.Spawn;
            Vehicles.Direction direction = Vehicles.Direction.Right;
            if (spawnTrack.SpawnDirection == Direction.Left)
            {
                direction = Vehicles.Direction.Left;
            }
            // The name is the spare train description followed by the localized HELPER word in
            // brackets; *** is passed as the heading.
            Consist spawning = new Consist(simulation, helper.SpareTrainDescription + " (" + simulation.Loc.Get(90011u, "HELPER") + ")", direction, false, "***", false);
            spawning.Vehicles = new RollingStockList(simulation.consistTemplates[helper.ConsistTemplate]);
            spawning.Vehicles.ReferenceDirection = direction;
            // Vehicle lists are built in Right order and reversed for a Left-facing consist, as in
            // GetVehicles.
            if (spawning.Vehicles.ReferenceDirection == Vehicles.Direction.Left)
            {
                spawning.Vehicles.Reverse();
            }
            int spareTrack = stack.GetTrack(spawning.Vehicles.IsElectricTrain);
            stack[spareTrack].GetReservation(spawning);
            spawning.WaitingOnStack = true;
            if (stack.WaitForSignal)
            {
                spawning.StackWaitForSignal = stack.Access.Signal(spawning.CurrentDirection);
            }
            spawning.ExpectedTime = simulation.timer.Now;
            spawning.onStopOrStart += spawning_onStopOrStart;
            spawning.SpawnTrack = spawnTrack;
            spawning.CurrentSignalSpeed = spawnTrack.MaxSpeed / 3.6;
            spawning.Physics = simulation.consistList.ConsistPhysics(helper.PhysicsTemplateID);
            spawning.Train_Type = simulation.Loc.Get(90011u, "HELPER");
            spawning.TrainInstructions = "";
            spawning.SetSpeed();
            spawning.CurrentOrders = new MovementOrderList();
            spawning.PreparedOrders = new MovementOrderList();
            simulation.consistList.Add(spawning);
            helper.checkedOut = true;
            Spawn(spawning, simulation.timer.Now);
        }

        /// <summary>
        /// True for stacked entry tracks when the item is due within the next 120 seconds: at
        /// 10:00:00 an item due 10:01:30 qualifies, one due 10:02:30 doesn't.
        /// </summary>
        private bool ShouldSpawnToStack(TimeTableItem timeTableItem)
        {
            DateTime threshold = simulation.timer.Now.AddSeconds(STACK_SPAWN_THRESHOLD);
            bool spawnToStack = false;
            Track track = simulation.TrackByDescription(timeTableItem.EntryPoint);
            if (track != null && track.HasStack)
            {
                spawnToStack = threshold > timeTableItem.EntryPoint_time;
            }
            return spawnToStack;
        }

        #endregion

        #region Find

        /// <summary>
        /// Searches only the pending table and returns the first match by Train_ID, or null;
        /// FindItem searches reference instead.
        /// </summary>
        public TimeTableItem Find(string trainID)
        {
            TimeTableItem item = table.Find(delegate (TimeTableItem t) { return t.Train_ID == trainID; });
            return item;
        }

        /// <summary>
        /// Every pending item that shares the given path template ID.
        /// </summary>
        public List<TimeTableItem> Find(int pathID)
        {
            return table.FindAll(delegate (TimeTableItem t) { return t.PathTemplateID == pathID; });
        }

        /// <summary>
        /// Returns the next item in EntryPoint_time order with the same EntryPoint, or null when
        /// none follows.
        /// </summary>
        private TimeTableItem Next(TimeTableItem item)
        {
            TimeTableItem next = null;
            SortTable();
            int index = sortedTable.IndexOf(item);
            bool keepLooking = true;
            while (keepLooking)
            {
                // Stops at the end of sortedTable, leaving next null.
                if (sortedTable.Count - 1 > index)
                {
                    if (sortedTable[index + 1].EntryPoint == item.EntryPoint)
                    {
                        next = sortedTable[index + 1];
                        keepLooking = false;
                    }
                    else
                    {
                        index++;
                    }
                }
                else
                {
                    keepLooking = false;
                }
            }
            return next;
        }
        #endregion

        /// <summary>
        /// Tells the neighbour dispatcher that a train has spawned on the track, naming the
        /// consist's ID when a consist is given and the timetable ID otherwise. Tag carries the
        /// item so an indeterminate result can repeat the call.
        /// </summary>
        private void CallDispatcherAboutSpawnedTrain(Track spawntrack, Consist train, TimeTableItem item)
        {
            CommConversation conversationArriving = new
                  CommConversation(this, CommConversation.ConversationType.NeighbourNotifiesSingleLineArrival,
                  Loc.Get(0u, "Dispatcher") + " " + StringHelper.TitleCase(simulation.NeighbourName(spawntrack.Description)),
                  StringHelper.TitleCase(simulation.NeighbourName(spawntrack.Description)), simulation);
            string dispatcherPlayerID = item.Train_ID;
            if (train != null)
            {
                dispatcherPlayerID = train.ID;
            }

            // Macros fill the placeholders in the conversation's text.
            conversationArriving.macros = new Dictionary<string, string>(4);
            conversationArriving.macros.Add("NEIGHBOUR", StringHelper.TitleCase(simulation.NeighbourName(spawntrack.Description)));
            conversationArriving.macros.Add("TRAIN", dispatcherPlayerID);
            conversationArriving.macros.Add("THISBOX", simulation.ThisBox);
            conversationArriving.macros.Add("SPAWNTRACK", spawntrack.FriendlyName);

            conversationArriving.OnResultTag += conversationDispatcherCallAboutArrivingSingleLine_OnResult;
            conversationArriving.Tag = item;
            conversationArriving.Call(StringHelper.TitleCase(simulation.NeighbourName(spawntrack.Description)), CommSystem.Transceivers.Neighbour,
                CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// On an indeterminate result the call is placed again, with the consist looked up by
        /// Train_ID; Allow or Deny end it.
        /// </summary>
        private void conversationDispatcherCallAboutArrivingSingleLine_OnResult(CommConversation.CommResult result, object Tag)
        {
            if (result == CommConversation.CommResult.Indeterminate)
            {
                TimeTableItem item = (TimeTableItem)Tag;
                CallDispatcherAboutSpawnedTrain(simulation.TrackByDescription(item.EntryPoint), simulation.consistList.WithID(item.Train_ID), item);
            }
        }

        /// <summary>
        /// Asks the neighbour to change the direction of the block at the spawn track, also naming
        /// an alternative track; the new GUID ties the answer back to the item through both
        /// hashtables.
        /// </summary>
        private void RequestDirectionChange(TimeTableItem item, Track spawntrack)
        {
            string neighbour = StringHelper.TitleCase(simulation.NeighbourName(item.EntryPoint));
            Track alternativetrack = simulation.Alternative(simulation.TrackByDescription(item.EntryPoint), item.AttemptedTracks);

            CommConversation conversation = new CommConversation(this,
                CommConversation.ConversationType.NeighbourRequestsDirectionChange, neighbour,
                    Loc.Get(0u, "Dispatcher") + " " + neighbour, simulation);
            conversation.macros = new Dictionary<string, string>(6);
            conversation.macros.Add("TRAIN", item.Train_ID);
            conversation.macros.Add("THISBOX", simulation.ThisBox);
            conversation.macros.Add("TRACK", spawntrack.FriendlyName);
            conversation.macros.Add("NEIGHBOUR", StringHelper.TitleCase(simulation.NeighbourName(item.EntryPoint)));
            conversation.macros.Add("ALTERNATIVE", alternativetrack.FriendlyName);
            Vehicles.Direction blockDir = Vehicles.Direction.Right;
            if (spawntrack.SpawnDirection == Direction.Left)
            {
                blockDir = Vehicles.Direction.Left;
            }
            // BLOCK names the section on the spawn side of the track.
            conversation.macros.Add("BLOCK", spawntrack.Section(blockDir).Description);
            string converstationID;
            converstationID = (Guid.NewGuid().ToString());
            conversation.ID = converstationID;
            object[] res = { alternativetrack, item };
            spawnAttemptAlternatives.Add(converstationID, res);
            dirChangeConversations.Add(converstationID, item);
            conversation.OnResultUnique += conversation_OnResultUniqueDirection;
            conversation.Call(StringHelper.TitleCase(simulation.NeighbourName(item.EntryPoint)), CommSystem.Transceivers.Neighbour, CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// Handles the direction-change answer: Allow retries in 30–59 s, AllowAlternative moves
        /// the stored item to the stored alternative track for an immediate retry, Indeterminate
        /// retries in 10–29 s and Deny waits 600–899 s. Every answer clears DirChangeRequested.
        /// </summary>
        void conversation_OnResultUniqueDirection(Comm.CommConversation.CommResult result, string ID)
        {
            TimeTableItem item = (TimeTableItem)dirChangeConversations[ID];

            if (result == CommConversation.CommResult.Allow)
            {
                item.DirChangeRequested = false;
                item.SpawnAttempts = 0;
                item.NextSpawnAttempt = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(30, 60));
            }
            if (result == CommConversation.CommResult.AllowAlternative)
            {
                item.DirChangeRequested = false;
                object[] alternative = (object[])spawnAttemptAlternatives[ID];
                Track alternativetrack = (Track)alternative[0];
                TimeTableItem attemptingItem = (TimeTableItem)alternative[1];

                attemptingItem.EntryPoint = alternativetrack.Description;
                attemptingItem.SpawnAttempts = 0;
                attemptingItem.NextSpawnAttempt = DateTime.MinValue;
            }
            if (result == CommConversation.CommResult.Indeterminate)
            {
                item.DirChangeRequested = false;
                item.SpawnAttempts = 0;
                item.NextSpawnAttempt = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(PRESPAWNBUFFER_DISTANCE_TO_SIGNAL, 30));
            }
            if (result == CommConversation.CommResult.Deny)
            {
                item.DirChangeRequested = false;
                item.SpawnAttempts = 0;
                item.NextSpawnAttempt = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(60 * 10, 60 * 15));
            }
        }

        /// <summary>
        /// Sets AltRequested before calling, which UpdateForSpawning checks before asking again,
        /// and stores the alternative track and the item under a new GUID for
        /// conversation_OnResultUnique.
        /// </summary>
        private void RequestAltTrack(TimeTableItem item)
        {
            item.AltRequested = true;
            string neighbour = StringHelper.TitleCase(simulation.NeighbourName(item.EntryPoint));
            Track alternativetrack = simulation.Alternative(simulation.TrackByDescription(item.EntryPoint), item.AttemptedTracks);

            CommConversation conversation = new CommConversation(this,
                CommConversation.ConversationType.NeighbourRequestsAltTrack, neighbour, Loc.Get(0u, "Dispatcher") + " " + neighbour, simulation);
            conversation.macros = new Dictionary<string, string>(4);
            conversation.macros.Add("TRAIN", item.Train_ID);
            conversation.macros.Add("THISBOX", simulation.ThisBox);
            conversation.macros.Add("NEIGHBOUR", StringHelper.TitleCase(simulation.NeighbourName(item.EntryPoint)));
            conversation.macros.Add("ALTERNATIVE", alternativetrack.FriendlyName);

            string converstationID;
            converstationID = (Guid.NewGuid().ToString());
            object[] res = { alternativetrack, item };
            spawnAttemptAlternatives.Add(converstationID, res);
            conversation.ID = converstationID;
            conversation.OnResultUnique += conversation_OnResultUnique;
            conversation.Call(StringHelper.TitleCase(simulation.NeighbourName(item.EntryPoint)), CommSystem.Transceivers.Neighbour, CommSystem.Transceivers.Dispatcher);
        }
        /// <summary>
        /// Handles the alternative-track answer using the GUID-keyed entry in
        /// spawnAttemptAlternatives.
        /// </summary>
        void conversation_OnResultUnique(CommConversation.CommResult result, string ID)
        {
            if (result == CommConversation.CommResult.Indeterminate)
            {
                object[] alternative = (object[])spawnAttemptAlternatives[ID];
                TimeTableItem attemptingItem = (TimeTableItem)alternative[1];
                // Attempts at 14, AltRequested cleared and an immediate retry time make the next
                // failed attempt reach 15 again, so the alternative is requested anew.
                attemptingItem.SpawnAttempts = 14;
                attemptingItem.NextSpawnAttempt = DateTime.MinValue;
                attemptingItem.AltRequested = false;
                attemptingItem.CouldNotSpawn = true;
            }
            // On Allow the section beyond the alternative in its spawn direction is checked. A
            // passive section whose direction is set and which is occupied or has a route set into
            // it ends the game; a free passive section is set or left Neutral and the train is
            // moved over. Any other section, or none, leaves the item unchanged.
            if (result == CommConversation.CommResult.Allow)
            {
                bool allowed = false;
                object[] alternative = (object[])spawnAttemptAlternatives[ID];
                Track alternativetrack = (Track)alternative[0];
                Section alternativeSection = alternativetrack.NextSection(alternativetrack.SpawnDirection);
                if (alternativeSection != null)
                {
                    if (alternativeSection.DirectionFlag != Direction.Neutral)
                    {
                        if (alternativeSection.SectionType == Section.Type.Passive)
                        {
                            if (alternativeSection.IsSectionOccupied || alternativeSection.IsRouteSetIntoSection)
                            {
                                // EndSevere ends the game with the localized message; the return
                                // skips the remaining checks.
                                simulation.EndSevere(
                                    simulation.Loc.Get(19u,
                                    "Oh No!"),
                                    simulation.Loc.Get(17u, "OK"),
                                    simulation.Loc.Get(75u, "You have accepted a train on a collision course via a wrong line track.  You are FIRED!")
                                    );
                                return;
                            }
                        }
                        if (!alternativeSection.IsSectionOccupied)
                        {
                            if (!alternativeSection.IsRouteSetIntoSection)
                            {
                                if (alternativeSection.SectionType == Section.Type.Passive)
                                {
                                    alternativeSection.DirectionFlag = Direction.Neutral;
                                    allowed = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (!alternativeSection.IsSectionOccupied)
                        {
                            if (!alternativeSection.IsRouteSetIntoSection)
                            {
                                if (alternativeSection.SectionType == Section.Type.Passive)
                                {
                                    allowed = true;
                                }
                            }
                        }
                    }
                    if (allowed)
                    {
                        TimeTableItem attemptingItem = (TimeTableItem)alternative[1];
                        // WrongLineReserved makes CanSpawn accept only this train on the
                        // alternative track.
                        alternativetrack.WrongLineReserved = attemptingItem.Train_ID;
                        attemptingItem.EntryPoint = alternativetrack.Description;
                        attemptingItem.SpawnAttempts = 0;
                        attemptingItem.NextSpawnAttempt = DateTime.MinValue;
                        attemptingItem.CouldNotSpawn = false;
                    }
                }
            }
            // On Deny the item stays on its original track and retries in 180–299 s if that track
            // is occupied, otherwise in 300–419 s.
            if (result == CommConversation.CommResult.Deny)
            {
                object[] alternative = (object[])spawnAttemptAlternatives[ID];
                Track alternativetrack = (Track)alternative[0];
                TimeTableItem attemptingItem = (TimeTableItem)alternative[1];
                attemptingItem.AltRequested = false;
                attemptingItem.SpawnAttempts = 0;

                // The original entry track is checked here, not the declined alternative.
                alternativetrack = simulation.TrackByDescription(attemptingItem.EntryPoint);
                if (alternativetrack.Occupied)
                {
                    attemptingItem.NextSpawnAttempt = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(60 * 3, 60 * 5));
                }
                else
                {
                    attemptingItem.NextSpawnAttempt = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(60 * 5, 60 * 7));
                }
                attemptingItem.CouldNotSpawn = true;
            }
        }

        /// <summary>
        /// Starts the spawn-authorization call for item on spawnTrack; AuthCallInProgress stops
        /// AuthOK from calling again until authorizationResult runs. SelectedTrack carries the
        /// track to the result.
        /// </summary>
        private void CallDispatcherForAuthorization(TimeTableItem item, Track spawnTrack)
        {
            item.AuthCallInProgress = true;
            string neighbour = StringHelper.TitleCase(simulation.NeighbourName(item.EntryPoint));
            CommConversation conversation = new CommConversation(this,
                CommConversation.ConversationType.NeighbourCallsForSpawnAuthorization, neighbour, Loc.Get(0u, "Dispatcher") + " " + neighbour, simulation);
            conversation.SelectedTrack = spawnTrack;
            conversation.macros = new Dictionary<string, string>(3);
            conversation.macros.Add("THISBOX", simulation.ThisBox);
            conversation.macros.Add("TRAIN", item.Train_ID);
            conversation.macros.Add("NEIGHBOUR", neighbour);
            conversation.macros.Add("TRACK", spawnTrack.FriendlyName);
            conversation.Tag = item;
            conversation.OnResultSenderTag += authorizationResult;
            conversation.Call(neighbour, CommSystem.Transceivers.Neighbour, CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// Allow marks the item authorized; Allow and Deny both set AuthCalledOnce on the item and
        /// store its DB_ID on the track, so neither this item nor another on the track calls again
        /// while that stays set. An indeterminate result only clears the in-progress flag, so
        /// AuthOK may call again.
        /// </summary>
        private void authorizationResult(CommConversation conversation, CommConversation.CommResult result, object tag)
        {
            TimeTableItem TTI = (TimeTableItem)tag;
            TTI.AuthCallInProgress = false;
            if (result == CommConversation.CommResult.Allow)
            {
                // SpawnRequestID keeps this DB_ID until a spawn on the track sets it back to −1.
                conversation.SelectedTrack.SpawnRequestID = TTI.DB_ID;
                TTI.AuthCalledOnce = true;
                TTI.Authorized = true;
            }
            if (result == CommConversation.CommResult.Deny)
            {
                conversation.SelectedTrack.SpawnRequestID = TTI.DB_ID;
                TTI.AuthCalledOnce = true;
            }
        }

        /// <summary>
        /// Attaches to a conversation, by its type, the same result handler that the matching
        /// outgoing call attaches, so a conversation created elsewhere reports here. Types not
        /// listed get no handler, and resultType and callerID are not read.
        /// </summary>
        internal void ConnectConversation(CommConversation conversation, string resultType, string callerID)
        {
            switch (conversation.Type)
            {
                case CommConversation.ConversationType.NeighbourNotifiesDelayNoPrev:
                    conversation.OnResultSenderTag += neighbourCallsAboutDelayed;
                    break;
                case CommConversation.ConversationType.NeighbourNotifiesDelay:
                    conversation.OnResultSenderTag += neighbourCallsAboutDelayed_and_Previous;
                    break;
                case CommConversation.ConversationType.NeighbourNotifiesArrivingExtra:
                    conversation.OnResultTag += onResultNotifyArrivingExtra;
                    break;
                case CommConversation.ConversationType.NeighbourNotifiesArrivingDelayed:
                    conversation.OnResultTag += onResultNotifiedDelay;
                    break;
                case CommConversation.ConversationType.StackNotifiesInPreparation:
                    conversation.OnResultTag += onResultInPreparation;
                    break;
                case CommConversation.ConversationType.NeighbourNotifiesArrivingFAC:
                    conversation.OnResultTag += onResultNotifyArrivingFAC;
                    break;
                case CommConversation.ConversationType.StackNotifiesDelayNoPrev:
                    conversation.OnResultSenderTag += stackAnnounceDelayed;
                    break;
                case CommConversation.ConversationType.NeighbourNotifiesSingleLineArrival:
                    conversation.OnResultTag += conversationDispatcherCallAboutArrivingSingleLine_OnResult;
                    break;
                case CommConversation.ConversationType.NeighbourRequestsDirectionChange:
                    conversation.OnResultUnique += conversation_OnResultUniqueDirection;
                    break;
                case CommConversation.ConversationType.NeighbourRequestsAltTrack:
                    conversation.OnResultUnique += conversation_OnResultUnique;
                    break;
                case CommConversation.ConversationType.StackNotifiesDelay:
                    conversation.OnResultSenderTag += stackNotifiesDelayWithPrev;
                    break;
                case CommConversation.ConversationType.NeighbourCallsForSpawnAuthorization:
                    conversation.OnResultSenderTag += authorizationResult;
                    break;
            }
        }

        /// <summary>
        /// Sets the section on the spawn side to the spawn direction only when it is unlocked and
        /// Neutral; a set or locked section is left alone.
        /// </summary>
        private void SetBlockDirection(Track spawnTrack)
        {
            if (spawnTrack.SpawnDirection == Direction.Right)
            {
                if (spawnTrack.sectionRight.Locked == false)
                {
                    if (spawnTrack.sectionRight.DirectionFlag == Direction.Neutral)
                    {
                        spawnTrack.sectionRight.DirectionFlag = Direction.Right;
                    }
                }
            }
            if (spawnTrack.SpawnDirection == Direction.Left && spawnTrack.sectionLeft.DirectionFlag == Direction.Neutral && !spawnTrack.sectionLeft.Locked)
                spawnTrack.sectionLeft.DirectionFlag = Direction.Left;
        }

        void spawning_onStopOrStart(Consist train)
        {
            simulation.TrainMoved(train);
        }

        /// <summary>
        /// True when the track is free, spawning is enabled, its SpawnDirection is Left or Right,
        /// and no other train holds a wrong-line reservation on it (WrongLineReserved null or equal
        /// to this Train_ID).
        /// </summary>
        private bool CanSpawn(Track track, TimeTableItem item)
        {
            bool positive = false;
            bool wrongLineOK = false;
            if (track.SpawnDirection == Direction.Right)
                positive = !track.SpawningDisabled;
            if (track.SpawnDirection == Direction.Left)
                positive = !track.SpawningDisabled;
            if (track.WrongLineReserved == null || item.Train_ID == track.WrongLineReserved)
                wrongLineOK = true;
            if (!track.Occupied && positive && !track.SpawningDisabled)
                return wrongLineOK;
            return false;
        }

        /// <summary>
        /// True unless the section on the spawn side faces neither the spawn direction nor Neutral,
        /// or is a Cooperative section that is occupied. No section on that side counts as OK.
        /// </summary>
        private bool BlockOK(Track track)
        {
            bool blockOccupied = false;
            if (track.SpawnDirection == Direction.Right)
            {
                if (track.sectionRight != null)
                {
                    bool dir = track.sectionRight.DirectionFlag == track.SpawnDirection || track.sectionRight.DirectionFlag == Direction.Neutral;
                    if (!dir)
                        blockOccupied = true;
                    if (track.sectionRight.SectionType == Section.Type.Cooperative)
                    {
                        if (track.sectionRight.IsSectionOccupied)
                            blockOccupied = true;
                    }
                }
            }
            if (track.SpawnDirection == Direction.Left)
            {
                if (track.sectionLeft != null)
                {
                    bool dir = track.sectionLeft.DirectionFlag == track.SpawnDirection || track.sectionLeft.DirectionFlag == Direction.Neutral;
                    if (!dir)
                        blockOccupied = true;
                    if (track.sectionLeft.SectionType == Section.Type.Cooperative)
                    {
                        if (track.sectionLeft.IsSectionOccupied)
                            blockOccupied = true;
                    }
                }
            }
            return !blockOccupied;
        }

        /// <summary>
        /// Tracks without a stack pass. With a stack, electric consists need a free catenary stack
        /// track and others any free stack track.
        /// </summary>
        private bool StackOK(Track track, TimeTableItem item)
        {
            bool ok = true;
            SpawnStack stack = track.Stack(track.SpawnDirection);
            if (stack != null)
            {
                Vehicles.Direction vehicledirection = Vehicles.Direction.Left;
                if (stack.Spawn.SpawnDirection == Direction.Right)
                {
                    vehicledirection = Vehicles.Direction.Right;
                }
                RollingStockList vehicles = simulation.schedule.GetVehicles(item, vehicledirection);
                if (vehicles.IsElectricTrain)
                {
                    if (!stack.HasCatenaryTrackAvailable)
                    {
                        ok = false;
                    }
                }
                else
                {
                    if (!stack.HasTrackAvailable)
                    {
                        ok = false;
                    }
                }
            }
            return ok;
        }

        /// <summary>
        /// Rebuilds sortedTable from table ordered by the delayed EntryPoint_time, whereas table
        /// itself is kept in ExpectedTime order; callers then use IndexOf on it.
        /// </summary>
        private void SortTable()
        {
            sortedTable.Clear();
            for (int i = 0; i < table.Count; i++)
            {
                sortedTable.Add(table[i]);
            }
            sortedTable.Sort(
                delegate (TimeTableItem a, TimeTableItem b)
                {
                    return a.EntryPoint_time.CompareTo(b.EntryPoint_time);
                }
            );
        }

        /// <summary>
        /// Pending, non-stale, non-ORDER items whose entry time falls within the next n minutes, in
        /// table order.
        /// </summary>
        public List<TimeTableItem> GetUnspawned(int n)
        {
            DateTime time = simulation.timer.Now.AddMinutes(n);
            List<TimeTableItem> list = new List<TimeTableItem>(4);
            foreach (TimeTableItem item in table)
            {
                if (!item.Spawned && !item.Stale)
                {
                    // ORDER rows, set to 23:59:59, are left out by name.
                    if (!item.EntryPoint.StartsWith("ORDER"))
                    {
                        if (item.EntryPoint_time <= time)
                        {
                            list.Add(item);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Like GetUnspawned(n), but also takes later items until minTrains are listed. With n 10,
        /// minTrains 3 and items due in 2, 30, 45 and 60 minutes, the first three are returned: the
        /// one at 2 by time, those at 30 and 45 to reach the minimum.
        /// </summary>
        public List<TimeTableItem> GetUnspawned(int n, int minTrains)
        {
            DateTime time = simulation.timer.Now.AddMinutes(n);
            List<TimeTableItem> list = new List<TimeTableItem>(4);
            foreach (TimeTableItem item in table)
            {
                if (!item.Spawned && !item.Stale)
                {
                    if (!item.EntryPoint.StartsWith("ORDER"))
                    {
                        if (item.EntryPoint_time <= time || list.Count < minTrains)
                        {
                            list.Add(item);
                        }
                    }
                }
            }
            return list;
        }

        #region Spawn

        /// <summary>
        /// Virtual, so a subclass can replace how spawned consists are handed on; without a handler
        /// nothing happens.
        /// </summary>
        protected virtual void Spawn(Consist consist, DateTime spawntime)
        {
            if (OnSpawn != null)
            {
                OnSpawn(consist, spawntime);
            }
        }
        #endregion

        internal TimeTableItem[] GetMarkers(string ID)
        {
            List<TimeTableItem> list = new List<TimeTableItem>();
            return list.ToArray();
        }

        internal void MarkPlatformStale(string ID, string track)
        {
        }


        SpecialDates specialDates;
        /// <summary>
        /// Looks up by date only, so any time on the date matches.
        /// </summary>
        public bool IsSpecialDate(DateTime date)
        {
            return specialDates.ContainsKey(date.Date);
        }

        public SpecialDate GetSpecialDate(DateTime specialDateTime)
        {
            return specialDates[specialDateTime.Date];
        }

        /// <summary>
        /// Searches reference, which holds every row read including spawned ones; first match by
        /// Train_ID, or null.
        /// </summary>
        internal TimeTableItem FindItem(string trainID)
        {
            TimeTableItem item = null;
            for (int i = 0; i < reference.Count; i++)
            {
                if (reference[i].Train_ID == trainID)
                {
                    item = reference[i];
                    break;
                }
            }
            return item;
        }

        /// <summary>
        /// First reference item with this Train_ID that runs on day, so a train number used on
        /// several days can be told apart.
        /// </summary>
        internal TimeTableItem FindItem(string trainID, DateHelper.Day day)
        {
            TimeTableItem item = null;
            for (int i = 0; i < reference.Count; i++)
            {
                if (reference[i].Train_ID == trainID)
                {
                    if (this.RunsThisDay(reference[i], day))
                    {
                        item = reference[i];
                        break;
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// Looks up by DB_ID; Load uses it to rebuild the conversation tables.
        /// </summary>
        internal TimeTableItem FindItem(int DB_ID)
        {
            TimeTableItem item = null;
            for (int i = 0; i < reference.Count; i++)
            {
                if (reference[i].DB_ID == DB_ID)
                {
                    item = reference[i];
                    break;
                }
            }
            return item;
        }

        /// <summary>
        /// A negative DB_ID matches by Train_ID, any other value by DB_ID.
        /// </summary>
        internal TimeTableItem FindItem(string trainID, int DB_ID)
        {
            return reference.Find(delegate (TimeTableItem tti) { return DB_ID < 0 ? tti.Train_ID == trainID : tti.DB_ID == DB_ID; });
        }

        /// <summary>
        /// A per-row rolling stock list stored under the item's DB_ID is preferred over the consist
        /// template; either is copied into a new list and reversed for Left, so the order matches
        /// the running direction.
        /// </summary>
        public RollingStockList GetVehicles(TimeTableItem item, Vehicles.Direction VehicleDirection)
        {
            RollingStockList rs;
            if (simulation.rollingStockLists.ContainsKey(item.DB_ID))
            {
                rs = new RollingStockList(simulation.rollingStockLists[item.DB_ID]);
            }
            else
            {
                rs = new RollingStockList(simulation.consistTemplates[item.ConsistTemplate]);
            }
            rs.ReferenceDirection = VehicleDirection;
            if (rs.ReferenceDirection == Vehicles.Direction.Left)
            {
                rs.Reverse();
            }
            return rs;
        }

        /// <summary>
        /// Same as the TimeTableItem overload for a scenario consist, using the consist's own
        /// direction.
        /// </summary>
        public RollingStockList GetVehicles(ScenarioExistingConsist item)
        {
            RollingStockList rs;
            if (simulation.rollingStockLists.ContainsKey(item.DB_ID))
            {
                rs = new RollingStockList(simulation.rollingStockLists[item.DB_ID]);
            }
            else
            {
                rs = new RollingStockList(simulation.consistTemplates[item.consistTemplate]);
            }
            rs.ReferenceDirection = item.direction;
            if (rs.ReferenceDirection == Vehicles.Direction.Left)
            {
                rs.Reverse();
            }
            return rs;
        }

        /// <summary>
        /// Logs a spawn with expiry 30 minutes later: recorded at 10:00, the train counts as
        /// order-locked until 10:30. Expired entries are culled on every call.
        /// </summary>
        internal void RecordSpawnedTrain(string ID, DateTime dateTime)
        {
            spawnLog.Add(new SpawnLogItem(ID, dateTime,
                dateTime.AddMinutes(CONSIST_ORDER_LOCK_DURATION)));
            CullOldSpawnLogItems();
        }

        /// <summary>
        /// Removes entries whose expiry is before the clock; the index only advances when nothing
        /// is removed.
        /// </summary>
        private void CullOldSpawnLogItems()
        {
            int i = 0;
            while (i < spawnLog.Count)
            {
                if (spawnLog[i].ExpiryTime < simulation.timer.Now)
                {
                    spawnLog.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// True while any unexpired log entry carries this ID.
        /// </summary>
        public bool TrainOrdersLocked(string ID)
        {
            CullOldSpawnLogItems();
            List<SpawnLogItem> itemsForThisTrain = spawnLog.FindAll(delegate (SpawnLogItem item) { return item.ID == ID; });
            return itemsForThisTrain.Count > 0;
        }

        #region IsExtra
        /// <summary>
        /// Treats ID as an extra when it starts with the localized ExtraPrefix and more than three
        /// characters follow; partner is then the part after the prefix, otherwise ID itself. With
        /// a two-character prefix, a six-character ID leaves four and counts, a five-character one
        /// leaves three and doesn't.
        /// </summary>
        internal bool IsExtra(string ID, out string partner)
        {
            String EXTRAPREFIX = simulation.rmPanel.GetString("ExtraPrefix");
            bool isItExtra = false;
            if (ID.StartsWith(EXTRAPREFIX))
            {
                if ((ID.Length - EXTRAPREFIX.Length) > 3)
                {
                    partner = ID.Substring((EXTRAPREFIX.Length), ID.Length - EXTRAPREFIX.Length);
                    isItExtra = true;
                }
                else
                {
                    partner = ID;
                }
            }
            else
            {
                partner = ID;
            }
            return isItExtra;
        }
        #endregion

        #region PushToNoteFormPrespawnInfo
        internal void PushToNoteFormPrespawnInfo(string prespawnInfo)
        {
            if (PushToNoteFormPrespawned != null)
            {
                PushToNoteFormPrespawned(prespawnInfo);
            }
        }
        #endregion

        internal List<TimeTableItem> FindAll(string trainID)
        {
            List<TimeTableItem> items = table.FindAll(delegate (TimeTableItem t) { return t.Train_ID == trainID; });
            return items;
        }

        #region SaveLoad
        /// <summary>
        /// Writes the counters, both item lists, the simulation's soft orders and the open
        /// conversation entries into saveObj; tracks are stored by description and items by DB_ID,
        /// and Load resolves them back.
        /// </summary>
        internal void Save(SimLoadSave saveObj)
        {
            saveObj.scheduleData = new SimLoadSave.ScheduleData();
            saveObj.scheduleData.extraTrainsNumber = extraTrainsNumber;
            saveObj.scheduleData.lastAdded = LastAdded;
            saveObj.scheduleData.lateNightTripWire = lateNightTripWire;
            saveObj.scheduleData.spawnLog = spawnLog;
            SimLoadSave.TimeTableItemData itemData;
            foreach (TimeTableItem item in table)
            {
                itemData = new SimLoadSave.TimeTableItemData();
                item.Save(ref itemData);
                saveObj.timeTableItemData.Add(itemData);
            }
            SimLoadSave.TimeTableItemData referenceItemData;
            foreach (TimeTableItem item in reference)
            {
                referenceItemData = new SimLoadSave.TimeTableItemData();
                item.Save(ref referenceItemData);
                saveObj.referenceTableItemData.Add(referenceItemData);
            }

            saveObj.scheduleData.SoftOrders = new  Dictionary<string, List<MovementOrder>>();
            saveObj.scheduleData.spawnAttemptAlternatives = new Dictionary<string, SimLoadSave.ScheduleData.SpawnAttemptAlternative>();
            saveObj.scheduleData.dirChangeConversations = new Dictionary<string, int>();

            foreach (KeyValuePair< string, MovementOrderList> info in simulation.SoftOrders)
            {
                saveObj.scheduleData.SoftOrders.Add(info.Key, info.Value.AsList);
            }
            {
                IDictionaryEnumerator numerator = spawnAttemptAlternatives.GetEnumerator();
                {
                    SimLoadSave.ScheduleData.SpawnAttemptAlternative alternative;
                    object[] list;
                    while (numerator.MoveNext())
                    {
                        alternative = new SimLoadSave.ScheduleData.SpawnAttemptAlternative();

                        list = (object[])numerator.Value;
                        // Each alternative is saved as its track description and item DB_ID, under
                        // the same conversation GUID as in memory.
                        alternative.track = ((Track)list[0]).Description;
                        alternative.timeTableItem = ((TimeTableItem)list[1]).DB_ID;
                        saveObj.scheduleData.spawnAttemptAlternatives.Add((String)numerator.Key, alternative);
                    }

                    numerator = dirChangeConversations.GetEnumerator();
                    while (numerator.MoveNext())
                    {
                        // Direction-change entries keep only the item's DB_ID.
                        saveObj.scheduleData.dirChangeConversations.Add((string)numerator.Key, ((TimeTableItem)numerator.Value).DB_ID);
                    }
                }
            }
        }

        /// <summary>
        /// Restores what Save wrote onto an instance whose lists are empty because the constructor
        /// read no rows while loading. Reference items are loaded before the conversation entries,
        /// which are resolved by DB_ID through FindItem on reference; a missing track or item
        /// throws SimLoadSaveInvalidDataException. Items loaded here are separate objects in table
        /// and in reference.
        /// </summary>
        internal void Load(SimLoadSave saveObj)
        {
            extraTrainsNumber = saveObj.scheduleData.extraTrainsNumber;
            LastAdded = saveObj.scheduleData.lastAdded;
            lateNightTripWire = saveObj.scheduleData.lateNightTripWire;
            // spawnLog takes the saved list object itself.
            spawnLog = saveObj.scheduleData.spawnLog;
            foreach (SimLoadSave.TimeTableItemData itemData in saveObj.timeTableItemData)
            {
                TimeTableItem item = new TimeTableItem(simulation);
                item.Load(itemData);
                table.Add(item);
            }
            foreach (SimLoadSave.TimeTableItemData referenceItemData in saveObj.referenceTableItemData)
            {
                TimeTableItem referenceItem = new TimeTableItem(simulation);
                referenceItem.Load(referenceItemData);
                reference.Add(referenceItem);
            }
            foreach (KeyValuePair<string, List<MovementOrder>> kvp in saveObj.scheduleData.SoftOrders)
            {
                simulation.SoftOrders.Add(kvp.Key, new MovementOrderList(kvp.Value));
            }
            {
                IDictionaryEnumerator numerator = (IDictionaryEnumerator)saveObj.scheduleData.spawnAttemptAlternatives.GetEnumerator();
                {
                    object[] item;
                    while (numerator.MoveNext())
                    {
                        item = new object[2];
                        item[0] = simulation.TrackByDescription(((SimLoadSave.ScheduleData.SpawnAttemptAlternative)numerator.Value).track);
                        item[1] = simulation.schedule.FindItem(((SimLoadSave.ScheduleData.SpawnAttemptAlternative)numerator.Value).timeTableItem);
                        // Either reference failing to resolve aborts the load.
                        if (item[1] == null || item[0] == null)
                        {
                            throw new SimLoadSaveInvalidDataException("Error loading SpawnAttemptAlternatives.");
                        }
                        else
                        {
                            spawnAttemptAlternatives.Add((String)numerator.Key, item);
                        }
                    }
                    numerator = (IDictionaryEnumerator)saveObj.scheduleData.dirChangeConversations.GetEnumerator();
                    {
                        TimeTableItem findItem;
                        while (numerator.MoveNext())
                        {
                            findItem = simulation.schedule.FindItem((int)numerator.Value);
                            if (findItem != null)
                            {
                                dirChangeConversations.Add(numerator.Key, findItem);
                            }
                            else
                            {
                                throw new SimLoadSaveInvalidDataException("Timetable item " + numerator.Value + " not found while loading DirChangeConversations.");
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Inner classes

        /// <summary>
        /// Serializable so the spawn log can be saved as part of ScheduleData.
        /// </summary>
        [Serializable]
        internal struct SpawnLogItem
        {
            public string ID;
            public DateTime SpawnTime;
            public DateTime ExpiryTime;
            public SpawnLogItem(string id, DateTime spawnTime, DateTime expiryTime)
            {
                this.ID = id;
                this.SpawnTime = spawnTime;
                this.ExpiryTime = expiryTime;
            }
        }

        /// <summary>
        /// A span from A to B used by the conflict analysis.
        /// </summary>
        struct TimeInterval
        {
            private DateTime A;
            private DateTime B;
            public TimeInterval(DateTime A, DateTime B)
            {
                this.A = A;
                this.B = B;
            }
            /// <summary>
            /// True when this interval's start or end lies after ti's start and no later than ti's
            /// end. For 10:00–10:05 against 10:03–10:10, the end 10:05 falls inside, so they
            /// overlap.
            /// </summary>
            public bool Overlaps(TimeInterval ti)
            {
                return IsBetween(ti.A, ti.B, A) || IsBetween(ti.A, ti.B, B);
            }
        }
        #endregion

        #region Prespawning



        private void AddToDebug(string train, Platform platform, string track, DateTime platformArrival, DateTime spawnTime)
        {
        }

        private void AddToDebug(string p)
        {
        }


        public bool PreSpawned
        {
            get { return preSpawned; }
            set { preSpawned = value; }
        }


        /// <summary>
        /// Places a consist described by a scenario template directly on its listed tracks. Every
        /// track name must resolve, and the tracks' total length less the template distance must
        /// hold the consist; otherwise nothing is placed and false is returned. The consist is then
        /// added as existing and raised through OnSpawn.
        /// </summary>
        public bool PlaceExistingTrain(ScenarioExistingConsist template)
        {
            bool ret = true;
            ConsistQueue path = new ConsistQueue();
            bool ok = true;
            foreach (string nameStr in template.tracks)
            {
                Track track = simulation.TrackByDescription(nameStr);
                if (track != null)
                {
                    path.Enqueue(track);
                }
                else
                {
                    ok = false;
                    break;
                }
            }
            if (ok)
            {
                // Tracks totalling 400 with distance 150 leave 250, enough for a 220-long consist
                // but not for a 260-long one.
                if (path.Length - template.distance >= simulation.consistTemplates[template.consistTemplate].Length)
                {
                    // Template flags and heading go straight to the consist; null strings in the
                    // template become empty strings.
                    Consist spawning = new Consist(simulation, template.ID, template.direction, template.isEngineeringTrain, template.commDestination, template.isFACTrain);
                    spawning.spawnTrack = simulation.TrackByDescription(template.spawnTrack);
                    spawning.ExpectedTime = simulation.timer.Now;

                    spawning.Vehicles = GetVehicles(template);
                    spawning.Distance = template.distance;
                    spawning.onStopOrStart += spawning_onStopOrStart;
                    spawning.ConfigureForPlacing();
                    spawning.ExitFullName = template.destination ?? "";
                    spawning.Physics = new VehiclePhysics(simulation.consistList.ConsistPhysics(template.physics));
                    spawning.Train_Type = template.type ?? "";
                    spawning.TrainInstructions = template.TrainInstructions ?? "";
                    spawning.StartNX = template.StartNX ?? "";
                    spawning.EndNX = template.EndNX ?? "";

                    // Every track under the consist is marked occupied.
                    spawning.On = path;
                    for (int i = 0; i < spawning.On.Count; i++)
                    {
                        spawning.On[i].Occupy();
                    }
                    if (template.behindTracks != null)
                    {
                        for (int i = 0; i < template.behindTracks.Count; i++)
                        {
                            // Tracks the consist has already passed are queued in listed order for
                            // ConnectTracks.
                            spawning.Behind.Enqueue(simulation.TrackByDescription(template.behindTracks[i]));
                        }
                    }
                    // Linking has to follow filling On and Behind, since it walks both queues.
                    ConnectTracks(spawning);
                    spawning.CurrentOrders = template.orders ?? new MovementOrderList();
                    spawning.PreparedOrders = new MovementOrderList();
                    // The signal ahead is taken from the last track in On, in the consist's
                    // direction.
                    spawning.signalAhead = spawning.On.Last.Signal(spawning.CurrentDirection);
                    spawning.PlatformStops = new List<PlatformItem>();
                    DateTime scenarioStartTime;
                    if (scenario != null)
                    {
                        scenarioStartTime = scenario.StartDateTime;
                    }
                    else
                    {
                        scenarioStartTime = simulation.timer.StartTime;
                    }
                    // Visited stops are parsed first and all marked visited; the unvisited stops
                    // are then parsed into the same list.
                    TimeTableItem.ParseRawPlatformData(template.rawVisitedPlatformData, spawning.PlatformStops, scenarioStartTime, simulation);
                    for (int i = 0; i < spawning.PlatformStops.Count; i++)
                    {
                        PlatformItem stop = spawning.PlatformStops[i];
                        stop.Visited = true;
                    }
                    TimeTableItem.ParseRawPlatformData(template.rawUnvisitedPlatformData, spawning.PlatformStops, scenarioStartTime, simulation);
                    ConsistList.DoPlatformChecks(spawning, simulation);
                    // Unstaffed templates spawn without a driver.
                    spawning.HasDriver = !template.Unstaffed;
                    // Added with AddExisting, whereas timetable spawns use Add.
                    simulation.consistList.AddExisting(spawning);
                    Spawn(spawning, simulation.timer.Now);
                }
                else
                {
                    ret = false;
                }
            }
            else
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Like PlaceExistingTrain, but all stops are parsed as unvisited and the ones already
        /// passed are worked out from the position on the path; the placement is also written to
        /// NotePadData.
        /// </summary>
        public bool PlacePathTrain(ScenarioExistingConsist template, Prespawning.Path path)
        {
            bool ret = true;
            ConsistQueue queue = new ConsistQueue();
            bool ok = true;
            foreach( string nameStr in template.tracks )
            {
                Track track = simulation.TrackByDescription( nameStr );
                if( track != null )
                {
                    queue.Enqueue( track );
                }
                else
                {
                    ok = false;
                    break;
                }
            }
            if (ok)
            {
                if (queue.Length - template.distance >= simulation.consistTemplates[template.consistTemplate].Length)
                {
                    Consist spawning = new Consist(simulation, template.ID, template.direction, template.isEngineeringTrain, template.commDestination, template.isFACTrain);
                    spawning.spawnTrack = simulation.TrackByDescription(template.spawnTrack);
                    spawning.ExpectedTime = simulation.timer.Now;

                    spawning.Vehicles = GetVehicles(template);
                    spawning.Distance = template.distance;
                    spawning.onStopOrStart += spawning_onStopOrStart;
                    spawning.ConfigureForPlacing();
                    spawning.ExitFullName = template.destination ?? "";
                    spawning.Physics = new VehiclePhysics(simulation.consistList.ConsistPhysics(template.physics));
                    spawning.Train_Type = template.type ?? "";
                    spawning.TrainInstructions = template.TrainInstructions ?? "";
                    spawning.StartNX = template.StartNX ?? "";
                    spawning.EndNX = template.EndNX ?? "";

                    spawning.On = queue;
                    for( int i = 0; i < spawning.On.Count; i++ )
                    {
                        spawning.On[i].Occupy();
                    }
                    if (template.behindTracks != null)
                    {
                        for (int i = 0; i < template.behindTracks.Count; i++)
                        {
                            spawning.Behind.Enqueue(simulation.TrackByDescription(template.behindTracks[i]));
                        }
                    }
                    ConnectTracks(spawning);
                    spawning.CurrentOrders = template.orders ?? new MovementOrderList();
                    spawning.PreparedOrders = new MovementOrderList();
                    spawning.signalAhead = spawning.On.Last.Signal(spawning.CurrentDirection);
                    spawning.PlatformStops = new List<PlatformItem>();
                    DateTime scenarioStartTime;
                    if (scenario != null)
                    {
                        scenarioStartTime = scenario.StartDateTime;
                    }
                    else
                    {
                        scenarioStartTime = simulation.timer.StartTime;
                    }
                    TimeTableItem.ParseRawPlatformData(template.rawUnvisitedPlatformData, spawning.PlatformStops, scenarioStartTime, simulation);
                    // Marks stops visited up to the platform at or behind the leading track on the
                    // path.
                    ComputeVisitedPlatforms(spawning.PlatformStops, path, spawning.On.Last);
                    ConsistList.DoPlatformChecks(spawning, simulation);
                    spawning.HasDriver = !template.Unstaffed;
                    simulation.consistList.AddExisting(spawning);
                    Spawn(spawning, simulation.timer.Now);
                    SendToNotePad(spawning);
                }
                else
                {
                    ret = false;
                }
            }
            else
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Places a start-in-area train on its platform or extraordinary tracks. It needs room for
        /// the consist plus PRESPAWNBUFFER_DISTANCE_TO_SIGNAL and shortens the template distance by
        /// that buffer: with 400 of track, distance 200 and a 180-long consist, 400 − 200 = 200 ≥
        /// 190 passes and the distance becomes 190.
        /// </summary>
        private bool PlaceExistingTrainInLocation(ScenarioExistingConsist template)
        {
            bool ret = true;
            bool ok = true;
            ConsistQueue consistTracklist = new ConsistQueue();
            foreach (string nameStr in template.tracks)
            {
                Track track = simulation.TrackByDescription(nameStr);
                if (track != null)
                {
                    consistTracklist.Enqueue(track);
                }
                else
                {
                    ok = false;
                    break;
                }
            }
            if (ok)
            {
                if (consistTracklist.Length - template.distance >= simulation.consistTemplates[template.consistTemplate].Length + PRESPAWNBUFFER_DISTANCE_TO_SIGNAL)
                {
                    Consist spawning = new Consist(simulation, template.ID, template.direction, template.isEngineeringTrain, template.commDestination, template.isFACTrain);
                    spawning.spawnTrack = simulation.TrackByDescription(template.spawnTrack);
                    spawning.ExpectedTime = simulation.timer.Now;
                    spawning.Vehicles = GetVehicles(template);
                    spawning.Distance = template.distance - PRESPAWNBUFFER_DISTANCE_TO_SIGNAL;
                    spawning.onStopOrStart += spawning_onStopOrStart;
                    spawning.ConfigureForPlacing();
                    spawning.ExitFullName = template.destination ?? "";
                    spawning.Physics = new VehiclePhysics(simulation.consistList.ConsistPhysics(template.physics));
                    spawning.Train_Type = template.type ?? "";
                    spawning.TrainInstructions = template.TrainInstructions ?? "";
                    spawning.StartNX = template.StartNX ?? "";
                    spawning.EndNX = template.EndNX ?? "";
                    spawning.On = consistTracklist;
                    for (int i = 0; i < spawning.On.Count; i++)
                    {
                        spawning.On[i].Occupy();
                    }
                    if (template.behindTracks != null)
                    {
                        for (int i = 0; i < template.behindTracks.Count; i++)
                        {
                            spawning.Behind.Enqueue(simulation.TrackByDescription(template.behindTracks[i]));
                        }
                    }
                    ConnectTracks(spawning);
                    spawning.CurrentOrders = template.orders ?? new MovementOrderList();
                    spawning.PreparedOrders = new MovementOrderList();
                    spawning.signalAhead = spawning.On.Last.Signal(spawning.CurrentDirection);
                    spawning.PlatformStops = new List<PlatformItem>();
                    DateTime scenarioStartTime;
                    if (scenario != null)
                    {
                        scenarioStartTime = scenario.StartDateTime;
                    }
                    else
                    {
                        scenarioStartTime = simulation.timer.StartTime;
                    }
                    TimeTableItem.ParseRawPlatformData(template.rawUnvisitedPlatformData, spawning.PlatformStops, scenarioStartTime, simulation);
                    // Stops up to the leading track's platform count as visited.
                    ComputeVisitedPlatforms(spawning.PlatformStops, spawning.On.Last);
                    ConsistList.DoPlatformChecks(spawning, simulation);
                    spawning.HasDriver = !template.Unstaffed;
                    simulation.consistList.AddExisting(spawning);
                    Spawn(spawning, simulation.timer.Now);
                    SendToNotePad(spawning);
                }
                else
                {
                    ret = false;
                }
            }
            else
            {
                ret = false;
            }
            return ret;
        }

        private void SendToNotePad(Consist spawning)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(spawning.On.Last.FriendlyName + ":    ");
            sb.Append(spawning.ID);
            NotePadData.Add(sb.ToString());
        }

        /// <summary>
        /// Marks stops visited only when the leading track itself belongs to a platform.
        /// </summary>
        private void ComputeVisitedPlatforms(List<PlatformItem> list, Track locoTrack)
        {
            if (locoTrack.HasPlatform)
            {
                SetVisited(list, locoTrack.Platform);
            }
        }

        /// <summary>
        /// Finds the leading track's position on the path, searching from the end; if that track
        /// has no platform, the nearest platform track behind it on the path decides instead. A
        /// leading track not on the path marks nothing.
        /// </summary>
        private void ComputeVisitedPlatforms(List<PlatformItem> list, Path path, Track locoTrack)
        {
            for (int i = path.Count - 1; i >= 0; i--)
            {
                if (path[i].track == locoTrack)
                {
                    if (locoTrack.HasPlatform)
                    {
                        SetVisited(list, locoTrack.Platform);
                    }
                    else
                    {
                        for (int j = i; j >= 0; j--)
                        {
                            if (path[j].track.HasPlatform)
                            {
                                SetVisited(list, path[j].track.Platform);
                                break;
                            }
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Walks the stops from the end; the last stop at platform and every stop before it become
        /// visited. With stops A, B, C and platform B, A and B are marked and C is not.
        /// </summary>
        private void SetVisited(List<PlatformItem> list, Platform platform)
        {
            bool foundPlatform = false;
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (list[i].Platform == platform && !foundPlatform)
                {
                    foundPlatform = true;
                }
                if (foundPlatform)
                {
                    list[i].Visited = true;
                }
            }

        }

        /// <summary>
        /// Links each track in On to the next and each in Behind to the next, in the consist's
        /// direction, then joins the last Behind track to the first On track, so the consist's
        /// tracks form one chain.
        /// </summary>
        private void ConnectTracks(Consist train)
        {
            for (int i = 0; i < train.On.Count; i++)
            {
                if (i < train.On.Count - 1)
                {
                    train.On[i].SetNext(train.On[i + 1], train.CurrentDirection);
                }
            }
            for (int i = 0; i < train.Behind.Count; i++)
            {
                if (i < train.Behind.Count - 1)
                {
                    train.Behind[i].SetNext(train.Behind[i + 1], train.CurrentDirection);
                }
            }
            if (train.Behind.Count > 0)
            {
                train.Behind.Last.SetNext(train.On.First, train.CurrentDirection);
            }
        }

        /// <summary>
        /// Places trains that would already be running when the simulation starts. First, table
        /// items with a Path are placed on it, either on the way to a stop whose arrival is still
        /// ahead or dwelling at a platform between arrival and departure. Then reference items that
        /// start inside the area on a DepartOnly stop and haven't departed yet are placed on their
        /// extraordinary tracks or platform. Placed items are marked Spawned.
        /// </summary>
        public void StartUpPreSpawning()
        {
            this.PreSpawned = true;
            DateTime timeModificationObj = simulation.timer.StartTime;
            for( int i = 0; i < table.Count; i++ )
            {
                TimeTableItem item = table[i];
                DateTime itemDateTime = item.EntryPoint_time;
                if( item.Path != null )
                {
                    Prespawning.Path path = item.Path;
                    for( int j = 0; j < item.PlatformStops.Count; j++ )
                    {
                        PlatformItem platformItem = item.PlatformStops[j];
                        // The start time falls after entry and no later than this stop's arrival,
                        // so the train is on its way to it.
                        if( platformItem.HasArrivalTime && IsBetween( itemDateTime, platformItem.Arrive, timeModificationObj ) )
                        {
                            // Walks path positions from the second-to-last backwards and takes the
                            // first one FindProperPlaceOnPath offers that holds the train plus the
                            // buffer.
                            for( int k = path.Count - 2; k >= 0; k-- )
                            {
                                PathItem optimalItem = path.FindProperPlaceOnPath( k );
                                int trainLength = this.GetVehicles( item, Vehicles.Direction.Left ).Length;
                                if( optimalItem != null && path.FitsTrain( optimalItem, trainLength + PRESPAWNBUFFER_DISTANCE_TO_SIGNAL ) )
                                {
                                    this.AddToDebug( item.Train_ID, platformItem.Platform, optimalItem.track.Description, platformItem.Arrive, itemDateTime );
                                    Track spawnTrack = simulation.TrackByDescription( item.EntryPoint );
                                    // The template copies the item's identity, orders and stock so
                                    // the same placement code as for scenario consists can run.
                                    ScenarioExistingConsist template = new ScenarioExistingConsist();
                                    template.Unstaffed = false;
                                    template.type = item.Train_Type;
                                    template.orders = item.Orders ?? new MovementOrderList();
                                    template.isEngineeringTrain = item.IsEngineeringTrain;
                                    template.isFACTrain = item.FAC;
                                    template.TrainInstructions = item.TrainInstructions;
                                    template.DB_ID = item.DB_ID;
                                    template.ID = item.Train_ID;
                                    template.StartNX = item.Start_NX;
                                    template.EndNX = item.End_NX;
                                    if( spawnTrack.SpawnDirection == Direction.Left )
                                    {
                                        template.direction = Vehicles.Direction.Left;
                                    }
                                    else
                                    {
                                        template.direction = Vehicles.Direction.Right;
                                    }
                                    template.tracks = new List<string>();
                                    template.tracks.AddRange( path.TracksFrom( optimalItem, trainLength ) );
                                    template.tracks.Reverse();
                                    template.behindTracks = new List<string>();
                                    template.behindTracks.AddRange( path.Behind( optimalItem, trainLength ) );
                                    template.behindTracks.Reverse();
                                    template.consistTemplate = item.ConsistTemplate;
                                    template.commDestination = item.HeadedTowards;
                                    template.destination = item.End_NX;
                                    template.physics = item.TrainModel;
                                    template.rawUnvisitedPlatformData = item.RawPlatformDataString;
                                    // Nothing counts as visited yet; PlacePathTrain works that out
                                    // from the path.
                                    template.rawVisitedPlatformData = "";
                                    int tfl = path.TracksFrom_Length( optimalItem, trainLength );
                                    // Distance is what TracksFrom covers beyond the train and the
                                    // buffer: 300 of track for a 180-long train gives 300 − 180 −
                                    // 10 = 110.
                                    template.distance = tfl - trainLength - PRESPAWNBUFFER_DISTANCE_TO_SIGNAL;
                                    template.spawnTrack = item.EntryPoint;
                                    // On a failed placement the position loop stops and the item
                                    // stays unspawned.
                                    if( !PlacePathTrain( template, path ) )
                                    {
                                        break;
                                    }
                                    item.Spawned = true;
                                    break;
                                }
                            }
                        }
                        else if( platformItem.HasArrivalTime && platformItem.HasDepartureTime && IsBetween( platformItem.Arrive, platformItem.Depart, timeModificationObj ) )
                        {
                            // Dwelling case: the start time is after arrival and no later than
                            // departure. The path is searched from the end for this stop's
                            // platform, and the first free position from there is used.
                            for( int k = path.Count - 1; k >= 0; k-- )
                            {
                                if( path[k].platformStop && path[k].track.Platform == platformItem.Platform )
                                {
                                    PathItem optimalItem = path.FirstUnoccupied( k );
                                    int trainLength = this.GetVehicles( item, Vehicles.Direction.Left ).Length;
                                    if( optimalItem != null && path.FitsTrain( optimalItem, trainLength + PRESPAWNBUFFER_DISTANCE_TO_SIGNAL ) )
                                    {
                                        this.AddToDebug( item.Train_ID, platformItem.Platform, optimalItem.track.Description, platformItem.Arrive, itemDateTime );
                                        Track spawnTrack = simulation.TrackByDescription( item.EntryPoint );
                                        ScenarioExistingConsist template = new ScenarioExistingConsist();
                                        template.Unstaffed = false;
                                        template.type = item.Train_Type;
                                        template.orders = item.Orders ?? new MovementOrderList();
                                        template.isEngineeringTrain = item.IsEngineeringTrain;
                                        template.isFACTrain = item.FAC;
                                        template.TrainInstructions = item.TrainInstructions;
                                        template.DB_ID = item.DB_ID;
                                        template.ID = item.Train_ID;
                                        template.StartNX = item.Start_NX;
                                        template.EndNX = item.End_NX;
                                        if( spawnTrack.SpawnDirection == Direction.Left )
                                        {
                                            template.direction = Vehicles.Direction.Left;
                                        }
                                        else
                                        {
                                            template.direction = Vehicles.Direction.Right;
                                        }
                                        template.tracks = new List<string>();
                                        template.tracks.AddRange( path.TracksFrom( optimalItem, trainLength ) );
                                        template.tracks.Reverse();
                                        template.behindTracks = new List<string>();
                                        template.behindTracks.AddRange( path.Behind( optimalItem, trainLength ) );
                                        template.behindTracks.Reverse();
                                        template.consistTemplate = item.ConsistTemplate;
                                        template.commDestination = item.HeadedTowards;
                                        template.destination = item.End_NX;
                                        template.physics = item.TrainModel;
                                        template.rawUnvisitedPlatformData = item.RawPlatformDataString;
                                        template.rawVisitedPlatformData = "";
                                        int tfl = path.TracksFrom_Length( optimalItem, trainLength );
                                        template.distance = tfl - trainLength - PRESPAWNBUFFER_DISTANCE_TO_SIGNAL;
                                        template.spawnTrack = item.EntryPoint;
                                        if( !PlacePathTrain( template, path ) )
                                        {
                                            break;
                                        }
                                        item.Spawned = true;
                                        break;
                                    }
                                }
                            }
                        }
                        // One placement per item; later stops are not tried once it is placed.
                        if( item.Spawned )
                        {
                            break;
                        }
                    }
                }
            }
            // Second pass, over reference, for trains that begin their run inside the area.
            for( int i = 0; i < reference.Count; i++ )
            {
                TimeTableItem item = reference[i];
                DateTime itemEntrypoint = item.EntryPoint_time;
                string starttrack = item.EntryPoint;
                // Throws for any row whose extraordinary tracks can't hold the train, even if that
                // row doesn't run today.
                ExtraOrdinaryIntegrityCheck( item );
                // StartsInLocation needs an EntryPoint that is not a track and exactly one
                // DepartOnly stop there; the weekday is taken from the start time.
                if( StartsInLocation( item ) && RunsToday( item ) && IsWithinPeriod( item ) )
                {
                    PlatformItem platformItem = GetSingleStopIn( starttrack, item );
                    // The start time falls after the entry time and no later than the departure
                    // from that stop.
                    if( IsBetween( itemEntrypoint, platformItem.Depart, timeModificationObj ) )
                    {
                        // Extraordinary tracks are used when all are free, with the train centred:
                        // 400 of track and a 200-long train give distance (400 − 200) / 2 = 100.
                        if( item.ExtraOrdinaryTracks != null && item.ExtraOrdinaryTracks.Length > 0 && !AnyTrackOccupied( item.ExtraOrdinaryTracks ) )
                        {
                            ConsistQueue stalling = new ConsistQueue();
                            foreach( string track in item.ExtraOrdinaryTracks )
                            {
                                stalling.Enqueue( simulation.TrackByDescription( track ) );
                            }
                            ScenarioExistingConsist template = new ScenarioExistingConsist();
                            template.Unstaffed = false;
                            template.type = item.Train_Type;
                            template.orders = item.Orders ?? new MovementOrderList();
                            template.isEngineeringTrain = item.IsEngineeringTrain;
                            template.isFACTrain = item.FAC;
                            template.TrainInstructions = item.TrainInstructions;
                            template.StartNX = item.Start_NX;
                            template.EndNX = item.End_NX;
                            template.DB_ID = item.DB_ID;
                            template.ID = item.Train_ID;
                            template.direction = item.ExtraOrdinaryDirection;
                            template.tracks = new List<string>();
                            template.tracks.AddRange( stalling.Descriptions );
                            if( template.direction == Vehicles.Direction.Left )
                            {
                                // Track order follows the direction: listed order for Right,
                                // reversed for Left.
                                template.tracks.Reverse();
                            }
                            template.consistTemplate = item.ConsistTemplate;
                            template.commDestination = item.HeadedTowards;
                            template.destination = item.End_NX;
                            template.physics = item.TrainModel;
                            template.rawUnvisitedPlatformData = item.RawPlatformDataString;
                            template.rawVisitedPlatformData = "";
                            template.distance = (stalling.Length - GetVehicles( item, template.direction ).Length) / 2d;
                            if( PlaceExistingTrainInLocation( template ) )
                            {
                                // When this object is also in table, as after the first load, the
                                // next Update drops it there too.
                                item.Spawned = true;
                            }
                            else
                            {
                                AddToDebug( item.Train_ID + "x" );
                            }
                        }
                        else if( !AnyTrackOccupied( platformItem.Platform.ConstituentTracks ) )
                        {
                            // Otherwise the platform's own tracks are used when all are free, with
                            // distance equal to the spare length: 400 of track and a 200-long
                            // train give 200. ExtraOrdinaryDirection sets the direction here as
                            // well.
                            ConsistQueue stalling = new ConsistQueue();
                            foreach( Track platFormTrack in platformItem.Platform.ConstituentTracks )
                            {
                                stalling.Enqueue( platFormTrack );
                            }
                            ScenarioExistingConsist template = new ScenarioExistingConsist();
                            template.Unstaffed = false;
                            template.type = item.Train_Type;
                            template.orders = item.Orders ?? new MovementOrderList();
                            template.isEngineeringTrain = item.IsEngineeringTrain;
                            template.isFACTrain = item.FAC;
                            template.TrainInstructions = item.TrainInstructions;
                            template.StartNX = item.Start_NX;
                            template.EndNX = item.End_NX;
                            template.DB_ID = item.DB_ID;
                            template.ID = item.Train_ID;
                            template.direction = item.ExtraOrdinaryDirection;
                            template.tracks = new List<string>();
                            template.tracks.AddRange( stalling.Descriptions );
                            if( template.direction == Vehicles.Direction.Left )
                            {
                                template.tracks.Reverse();
                            }
                            template.consistTemplate = item.ConsistTemplate;
                            template.commDestination = item.HeadedTowards;
                            template.destination = item.End_NX;
                            template.physics = item.TrainModel;
                            template.rawUnvisitedPlatformData = item.RawPlatformDataString;
                            template.rawVisitedPlatformData = "";
                            template.distance = stalling.Length - GetVehicles( item, template.direction ).Length;
                            if( PlaceExistingTrainInLocation( template ) )
                            {
                                item.Spawned = true;
                            }
                            else
                            {
                                AddToDebug( item.Train_ID + "x" );
                            }
                        }
                        else
                        {
                            AddToDebug( item.Train_ID + "x" );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True at the first listed track that is occupied; names are resolved through
        /// TrackByDescription.
        /// </summary>
        private bool AnyTrackOccupied(string[] tracks)
        {
            bool res = false;
            foreach( string trackstring in tracks )
            {
                Track t =
                simulation.TrackByDescription( trackstring );
                if( t.Occupied )
                {
                    res = true;
                    break;
                }
            }
            return res;
        }

        private bool AnyTrackOccupied(List<Track> tracks)
        {
            bool res = false;
            foreach( Track t in tracks )
            {
                if( t.Occupied )
                {
                    res = true;
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// Uses the simulation's start date, not the current clock.
        /// </summary>
        private bool RunsToday(TimeTableItem item)
        {
            return RunsThisDay( item, DateHelper.GetDayOfWeek( simulation.timer.StartTime ) );
        }

        /// <summary>
        /// Reads the item's flag for day; a value outside the switch gives false.
        /// </summary>
        private bool RunsThisDay(TimeTableItem item, DateHelper.Day today)
        {
            bool res = false;
            switch( today )
            {
                case DateHelper.Day.Friday:
                    res = item.Friday;
                    break;
                case DateHelper.Day.Monday:
                    res = item.Monday;
                    break;
                case DateHelper.Day.Saturday:
                    res = item.Saturday;
                    break;
                case DateHelper.Day.Sunday:
                    res = item.Sunday;
                    break;
                case DateHelper.Day.Thursday:
                    res = item.Thursday;
                    break;
                case DateHelper.Day.Tuesday:
                    res = item.Tuesday;
                    break;
                case DateHelper.Day.Wednesday:
                    res = item.Wednesday;
                    break;
            }
            return res;
        }

        /// <summary>
        /// Checks a row's extraordinary tracks against its consist. contingency is half the spare
        /// length rounded up; it must not exceed the first or last track's length and must not be
        /// negative. For tracks of 150, 100 and 150 (400 in all), a 200-long train gives 100 and
        /// passes, an 80-long one gives 160 &gt; 150 and throws, and a 420-long one gives −10 and
        /// throws.
        /// </summary>
        private void ExtraOrdinaryIntegrityCheck(TimeTableItem item)
        {
            if( item.ExtraOrdinaryTracks != null )
            {
                RollingStockList vehicles = GetVehicles( item, Vehicles.Direction.Left );
                ConsistQueue platform = new ConsistQueue();
                foreach( string trackstr in item.ExtraOrdinaryTracks )
                {
                    platform.Enqueue( simulation.TrackByDescription( trackstr ) );
                }
                {
                    double contingency = Math.Ceiling( (platform.Length - vehicles.Length) / 2d );
                    if( contingency > platform.First.Length || contingency > platform.Last.Length )
                    {
                        throw new TimeTableException( "Train " + item.Train_ID + " does not see its start signal when placed on tracks " + platform + ".", TimeTableException.Type.IncorrectData );
                    }
                    else if( contingency < 0 )
                    {
                        throw new TimeTableException( "Train " + item.Train_ID + " does not fit on extraordinary tracks " + platform + ".", TimeTableException.Type.IncorrectData );
                    }
                }
            }
        }

        /// <summary>
        /// True only when EntryPoint names no track and the item has exactly one stop there, a
        /// DepartOnly one.
        /// </summary>
        private bool StartsInLocation(TimeTableItem item)
        {
            bool ret = false;
            Track spawnTrack = simulation.TrackByDescription( item.EntryPoint );
            if( spawnTrack == null && HasSingleStopIn( item.EntryPoint, item ) )
            {
                PlatformItem platformStop = GetSingleStopIn( item.EntryPoint, item );
                if( platformStop.StopType == PlatformItem.PlatformStopType.DepartOnly )
                {
                    ret = true;
                }
            }
            return ret;
        }

        private bool HasSingleStopIn(string location, TimeTableItem item)
        {
            return item.Stops( location ).Count == 1;
        }

        /// <summary>
        /// Takes the first stop; callers check HasSingleStopIn first so one exists.
        /// </summary>
        private PlatformItem GetSingleStopIn(string location, TimeTableItem item)
        {
            PlatformItem station = item.Stops( location )[0];
            return station;
        }

        /// <summary>
        /// Index of the last stop with an arrival time, or −1 when the item has no Path or no such
        /// stop.
        /// </summary>
        private int OptimalArrivalPlacement(TimeTableItem item)
        {
            int j = -1;

            if( item.Path != null )
            {
                for( int i = item.PlatformStops.Count - 1; i >= 0; i-- )
                {
                    PlatformItem arrivalStop = item.PlatformStops[i];
                    if( arrivalStop.HasArrivalTime )
                    {
                        j = i;
                        break;
                    }
                }
            }
            return j;
        }

        #endregion

        #region Methods

        /// <summary>
        /// True when B is strictly later than A.
        /// </summary>
        public static bool IsAfter(DateTime A, DateTime B)
        {
            return B > A;
        }

        /// <summary>
        /// True when B is at or before A.
        /// </summary>
        public static bool IsBefore(DateTime A, DateTime B)
        {
            return B <= A;
        }

        /// <summary>
        /// True when A is after start and at or before end: for 10:00–10:30, 10:00 is outside and
        /// 10:30 inside.
        /// </summary>
        public static bool IsBetween(DateTime start, DateTime end, DateTime A)
        {
            return (IsAfter( start, A ) && IsBefore( end, A ));
        }

        #endregion

        #region Analysis

        /// <summary>
        /// Lists, per weekday, pairs of reference trains whose stops at the same platform overlap
        /// in time; each day's block ends with a separator line.
        /// </summary>
        public string AnalyzeConflicts()
        {
            StringBuilder sb = new StringBuilder();

            // Days are analysed in fixed order from Monday to Sunday.
            AnalyzeConflicts( DateHelper.Day.Monday, sb );
            AnalyzeConflicts( DateHelper.Day.Tuesday, sb );
            AnalyzeConflicts( DateHelper.Day.Wednesday, sb );
            AnalyzeConflicts( DateHelper.Day.Thursday, sb );
            AnalyzeConflicts( DateHelper.Day.Friday, sb );
            AnalyzeConflicts( DateHelper.Day.Saturday, sb );
            AnalyzeConflicts( DateHelper.Day.Sunday, sb );

            return sb.ToString();
        }

        /// <summary>
        /// Compares every pair of reference items that both run on day, each pair once.
        /// </summary>
        private void AnalyzeConflicts(DateHelper.Day day, StringBuilder sb)
        {
            sb.AppendLine( day.ToString() );
            for( int i = 0; i < reference.Count; i++ )
            {
                if( RunsThisDay( reference[i], day ) )
                {
                    for( int j = i + 1; j < reference.Count; j++ )
                    {
                        if( RunsThisDay( reference[j], day ) )
                        {
                            ItemConflictCheck( reference[i], reference[j], sb );
                        }
                    }
                }
            }
            sb.AppendLine();
            sb.AppendLine( "--------------------------------------------" );
            sb.AppendLine();
        }

        private void ItemConflictCheck(TimeTableItem A, TimeTableItem B, StringBuilder sb)
        {
            // Every stop of A is checked against every stop of B.
            for( int i = 0; i < A.PlatformStops.Count; i++ )
            {
                for( int j = 0; j < B.PlatformStops.Count; j++ )
                {
                    TimeTableStopConflictCheck( A, B, A.PlatformStops[i], B.PlatformStops[j], sb );
                }
            }
        }

        /// <summary>
        /// Only stops at the same Platform object are compared.
        /// </summary>
        private void TimeTableStopConflictCheck(TimeTableItem A, TimeTableItem B, PlatformItem AStop, PlatformItem BStop, StringBuilder sb)
        {
            if( AStop.Platform == BStop.Platform )
            {
                if( TimeSpan( AStop ).Overlaps( TimeSpan( BStop ) ) )
                {
                    // One line per overlapping pair, giving each train ID with its stop.
                    sb.AppendLine( A.Train_ID + "  " + AStop + "        " + B.Train_ID + "  " + BStop );
                }
            }
        }

        /// <summary>
        /// Turns a stop into an interval: ArriveDepart gives arrival to departure, ArriveOnly gives
        /// arrival to arrival plus DEPARTURE_MARGIN minutes, and any other type gives departure
        /// plus ARRIVAL_MARGIN minutes up to departure. An arrival at 10:00 yields 10:00–10:05; a
        /// departure at 10:00 yields 09:50–10:00.
        /// </summary>
        private TimeInterval TimeSpan(PlatformItem stop)
        {
            if( stop.StopType == PlatformItem.PlatformStopType.ArriveDepart )
            {
                return new TimeInterval( stop.Arrive, stop.Depart );
            }
            else if( stop.StopType == PlatformItem.PlatformStopType.ArriveOnly )
            {
                DateTime Mono = stop.Arrive;
                DateTime Deux = Mono.AddMinutes( DEPARTURE_MARGIN );
                return new TimeInterval( Mono, Deux );
            }
            else
            {
                DateTime Mono = stop.Depart;
                DateTime Deux = Mono.AddMinutes( ARRIVAL_MARGIN );
                return new TimeInterval( Deux, Mono );
            }
        }
        #endregion

        /// <summary>
        /// Detaches the stop/start handler added at spawn; any exception is swallowed.
        /// </summary>
        internal void DisconnectTrain(Consist consist)
        {
            try
            {
                consist.onStopOrStart -= spawning_onStopOrStart;
            }
            catch { }
        }

        /// <summary>
        /// Announces a delay to the stack supervisor of the item's entry track. It searches back in
        /// entry-time order for the previous non-extra item from the same neighbour: with none, a
        /// no-previous notice is sent; otherwise the notice names that train and uses the stack of
        /// that train's entry track. DELAY is the rounded minutes, so 4.6 gives +5.
        /// </summary>
        private void AnnounceDelayedStackSpawningItem(TimeTableItem item)
        {
            SortTable();

            int index = sortedTable.IndexOf(item);
            string neighbour = simulation.NeighbourName(item.EntryPoint);

            int searchIndex = index - 1;
            bool done = false;
            bool pushDelay = false;
            while (!done && !pushDelay)
            {
                if (searchIndex < 0)
                {
                    pushDelay = true;

                    // stack announce delay.
                    Track spawntrack = simulation.TrackByDescription(item.EntryPoint);
                    SpawnStack stack = spawntrack.Stack(spawntrack.SpawnDirection);
                    string dispatcher = stack.ManagerTitle + " " + StringHelper.TitleCase(neighbour);
                    CommConversation conversation = new CommConversation(this,
                        CommConversation.ConversationType.StackNotifiesDelayNoPrev, dispatcher,
                        dispatcher, simulation);
                    conversation.macros = new Dictionary<string, string>(5);
                    conversation.macros.Add("THISBOX", simulation.ThisBox);
                    conversation.macros.Add("TRAIN", item.Train_ID);
                    conversation.macros.Add("STACKDISPATCHER", dispatcher);
                    conversation.macros.Add("DELAY", "+" + (int)Math.Round(item.MinutesDelayed));

                    // Tag holds the neighbour name that the retry handler calls again.
                    conversation.Tag = StringHelper.TitleCase(neighbour);
                    conversation.OnResultSenderTag += stackAnnounceDelayed;
                    conversation.Call(StringHelper.TitleCase(neighbour), CommSystem.Transceivers.Dispatcher,
                        CommSystem.Transceivers.Dispatcher);
                }
                else
                {
                    TimeTableItem item2 = sortedTable[searchIndex];
                    if (simulation.NeighbourName(item2.EntryPoint) == neighbour && item2.Extra == false)
                    {
                        done = true;
                        Track spawntrack = simulation.TrackByDescription(item2.EntryPoint);
                        SpawnStack stack = spawntrack.Stack(spawntrack.SpawnDirection);
                        string dispatcher = stack.ManagerTitle + " " + StringHelper.TitleCase(neighbour);
                        CommConversation conversation = new CommConversation(this,
                            CommConversation.ConversationType.StackNotifiesDelay, dispatcher,
                            dispatcher, simulation);
                        conversation.macros = new Dictionary<string, string>(6);
                        conversation.macros.Add("THISBOX", simulation.ThisBox);
                        conversation.macros.Add("TRAIN", item.Train_ID);
                        conversation.macros.Add("PREV", item2.Train_ID);
                        conversation.macros.Add("STACKDISPATCHER", dispatcher);
                        conversation.macros.Add("DELAY", "+" + (int)Math.Round(item.MinutesDelayed));

                        conversation.Tag = StringHelper.TitleCase(neighbour);
                        conversation.OnResultSenderTag += stackNotifiesDelayWithPrev;
                        conversation.Call(StringHelper.TitleCase(neighbour), CommSystem.Transceivers.Dispatcher,
                            CommSystem.Transceivers.Dispatcher);
                    }
                    else
                    {
                        searchIndex -= 1;
                    }
                }
            }
        }

        /// <summary>
        /// On an indeterminate result the same conversation is placed again to the name in Tag,
        /// with this handler attached again; other results end it.
        /// </summary>
        private void stackNotifiesDelayWithPrev(CommConversation conversation, Comm.CommConversation.CommResult result, object tag)
        {
            if (result == CommConversation.CommResult.Indeterminate)
            {
                conversation.OnResultSenderTag += stackNotifiesDelayWithPrev;
                conversation.Call((string)conversation.Tag, CommSystem.Transceivers.Dispatcher,
                    CommSystem.Transceivers.Dispatcher);
            }
        }

        /// <summary>
        /// Same retry rule as stackNotifiesDelayWithPrev, for the notice without a previous train.
        /// </summary>
        private void stackAnnounceDelayed(CommConversation conversation, Comm.CommConversation.CommResult result, object tag)
        {
            if (result == CommConversation.CommResult.Indeterminate)
            {
                conversation.OnResultSenderTag += stackAnnounceDelayed;
                conversation.Call((string)conversation.Tag, CommSystem.Transceivers.Dispatcher,
                    CommSystem.Transceivers.Dispatcher);
            }
        }

        /// <summary>
        /// Neighbour-dispatcher counterpart of AnnounceDelayedStackSpawningItem with the same
        /// backward search: NeighbourNotifiesDelayNoPrev when no earlier non-extra train from that
        /// neighbour exists, NeighbourNotifiesDelay naming it otherwise.
        /// </summary>
        private void AnnounceDelayed(TimeTableItem item)
        {
            SortTable();

            int index = sortedTable.IndexOf(item);
            string neighbour = simulation.NeighbourName(item.EntryPoint);

            int searchIndex = index - 1;
            bool done = false;
            bool pushDelay = false;
            while (!done && !pushDelay)
            {
                if (searchIndex < 0)
                {
                    pushDelay = true;
                    CommConversation conversation = new CommConversation(this,
                        CommConversation.ConversationType.NeighbourNotifiesDelayNoPrev, Loc.Get(0u, "Dispatcher") + " " + StringHelper.TitleCase(neighbour),
                        Loc.Get(0u, "Dispatcher") + " " + StringHelper.TitleCase(neighbour),
                        simulation);
                    conversation.macros = new Dictionary<string, string>(5);
                    conversation.macros.Add("THISBOX", simulation.ThisBox);
                    conversation.macros.Add("TRAIN", item.Train_ID);
                    conversation.macros.Add("NEIGHBOUR", StringHelper.TitleCase(neighbour));
                    conversation.macros.Add("DELAY", "+" + (int)Math.Round(item.MinutesDelayed));
                    conversation.Tag = StringHelper.TitleCase(neighbour);
                    conversation.OnResultSenderTag += neighbourCallsAboutDelayed;
                    conversation.Call(StringHelper.TitleCase(neighbour), CommSystem.Transceivers.Dispatcher,
                        CommSystem.Transceivers.Dispatcher);
                }
                else
                {
                    TimeTableItem item2 = sortedTable[searchIndex];
                    if (simulation.NeighbourName(item2.EntryPoint) == neighbour && item2.Extra == false)
                    {
                        done = true;
                        CommConversation conversation = new CommConversation(this,
                            CommConversation.ConversationType.NeighbourNotifiesDelay, Loc.Get(0u, "Dispatcher") + " " + StringHelper.TitleCase(neighbour),
                            Loc.Get(0u, "Dispatcher") + " " + StringHelper.TitleCase(neighbour),
                            simulation);
                        conversation.macros = new Dictionary<string, string>(6);
                        conversation.macros.Add("THISBOX", simulation.ThisBox);
                        conversation.macros.Add("TRAIN", item.Train_ID);
                        conversation.macros.Add("PREV", item2.Train_ID);
                        conversation.macros.Add("NEIGHBOUR", StringHelper.TitleCase(neighbour));
                        conversation.macros.Add("DELAY", "+" + (int)Math.Round(item.MinutesDelayed));
                        conversation.Tag = StringHelper.TitleCase(neighbour);
                        conversation.OnResultSenderTag += neighbourCallsAboutDelayed_and_Previous;
                        conversation.Call(StringHelper.TitleCase(neighbour), CommSystem.Transceivers.Dispatcher,
                            CommSystem.Transceivers.Dispatcher);
                    }
                    else
                    {
                        searchIndex -= 1;
                    }
                }
            }
        }

        /// <summary>
        /// Retries the delay notice without a previous train on an indeterminate result.
        /// </summary>
        private void neighbourCallsAboutDelayed(CommConversation conversation, Comm.CommConversation.CommResult result, object tag)
        {
            if (result == CommConversation.CommResult.Indeterminate)
            {
                conversation.OnResultSenderTag += neighbourCallsAboutDelayed;
                conversation.Call((string)conversation.Tag, CommSystem.Transceivers.Dispatcher,
                    CommSystem.Transceivers.Dispatcher);
            }
        }

        /// <summary>
        /// Retries the delay notice that names the previous train on an indeterminate result.
        /// </summary>
        private void neighbourCallsAboutDelayed_and_Previous(CommConversation conversation, Comm.CommConversation.CommResult result, object tag)
        {
            if (result == CommConversation.CommResult.Indeterminate)
            {
                conversation.OnResultSenderTag += neighbourCallsAboutDelayed_and_Previous;
                conversation.Call((string)conversation.Tag, CommSystem.Transceivers.Dispatcher,
                    CommSystem.Transceivers.Dispatcher);
            }
        }

        /// <summary>
        /// Tells the neighbour that an extra or FAC train follows current. TRAIN is type and ID
        /// plus a traction code, E for electric with a front pantograph only, ET for other electric
        /// stock and D otherwise, then (FAC) when set: a FAC electric train of type T, number 1234,
        /// without front-only pantographs reads T 1234 ET (FAC).
        /// </summary>
        private void AnnounceArrivingExtraTrain(TimeTableItem next, TimeTableItem current)
        {
            string train = "";
            Track track = simulation.TrackByDescription(next.EntryPoint);
            string neighbour = StringHelper.TitleCase(simulation.NeighbourName(track.Description));
            CommConversation conversation = new CommConversation(this,
                CommConversation.ConversationType.NeighbourNotifiesArrivingExtra, Loc.Get(0u, "Dispatcher") + " " + neighbour,
                Loc.Get(0u, "Dispatcher") + " " + neighbour,
                simulation);
            conversation.macros = new Dictionary<string, string>(6);
            conversation.macros.Add("NEIGHBOUR", neighbour);
            conversation.macros.Add("THISBOX", simulation.ThisBox);
            train = next.Train_Type + " " + next.Train_ID;
            Vehicles.Direction vd = Vehicles.Direction.Left;
            if (track.SpawnDirection == Direction.Right)
            {
                vd = Vehicles.Direction.Right;
            }
            RollingStockList rsl = simulation.schedule.GetVehicles(next, vd);
            if (rsl.IsElectricTrain )
            {
                if ( rsl.HasFrontPantographOnly )
                {
                   train +=  " E"; 
                }
                else
                {
                    train +=  " ET";
                }
            }
            else
            {
                train += " D";
            }
            if (next.FAC)
            {
                train += " (FAC)";
            }
            conversation.macros.Add("TRAIN", train);
            conversation.macros.Add("CURRENT", current.Train_ID);
            conversation.macros.Add("DESTINATION", next.End_NX);
            // Both items travel in Tag so a retry can rebuild the same message.
            object[] tg = { next, current };
            conversation.Tag = tg;
            conversation.OnResultTag += onResultNotifyArrivingExtra;
            conversation.Call(neighbour, CommSystem.Transceivers.Neighbour, CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// An indeterminate result builds and places a new announcement for the same pair.
        /// </summary>
        private void onResultNotifyArrivingExtra(CommConversation.CommResult result, object tag)
        {
            if (result == CommConversation.CommResult.Indeterminate)
            {
                object[] tg = (object[])tag;
                AnnounceArrivingExtraTrain((TimeTableItem)tg[0], (TimeTableItem)tg[1]);
            }
        }

        /// <summary>
        /// Tells the neighbour that a previously announced delayed or FAC train has now entered;
        /// MINUTES is the current minute with two digits, so minute 7 gives 07.
        /// </summary>
        private void AnnounceArrivingDelayed(TimeTableItem next)
        {
            Track track = simulation.TrackByDescription(next.EntryPoint);
            string neighbour = StringHelper.TitleCase(simulation.NeighbourName(track.Description));
            CommConversation conversation = new CommConversation(this,
                CommConversation.ConversationType.NeighbourNotifiesArrivingDelayed, Loc.Get(0u, "Dispatcher") + " " + neighbour,
                Loc.Get(0u, "Dispatcher") + " " + neighbour,
                simulation);
            conversation.macros = new Dictionary<string, string>(6);
            conversation.macros.Add("NEIGHBOUR", neighbour);
            conversation.macros.Add("THISBOX", simulation.ThisBox);

            if (next.FAC)
            {
                conversation.macros.Add("TRAIN", "FAC " + next.Train_ID);
            }
            else
            {
                conversation.macros.Add("TRAIN", next.Train_ID);
            }
            conversation.macros.Add("MINUTES", simulation.timer.Now.Minute.ToString("00"));
            conversation.Tag = next;
            conversation.OnResultTag += onResultNotifiedDelay;
            conversation.Call(neighbour, CommSystem.Transceivers.Neighbour, CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// Repeats the arriving notice with a new conversation on an indeterminate result.
        /// </summary>
        private void onResultNotifiedDelay(CommConversation.CommResult result, object tag)
        {
            if (result == CommConversation.CommResult.Indeterminate)
            {
                TimeTableItem ttitag = (TimeTableItem)tag;
                AnnounceArrivingDelayed(ttitag);
            }
        }

        /// <summary>
        /// Stack-supervisor counterpart of AnnounceArrivingDelayed; its result handler does
        /// nothing, so it is not repeated.
        /// </summary>
        private void AnnounceArrivingDelayedStack(TimeTableItem next)
        {
            Track track = simulation.TrackByDescription(next.EntryPoint);
            string neighbour = StringHelper.TitleCase(simulation.NeighbourName(track.Description));
            SpawnStack stack = track.Stack(track.SpawnDirection);
            string dispatcher = stack.ManagerTitle + " " + neighbour;

            CommConversation conversation = new CommConversation(this,
                CommConversation.ConversationType.StackNotifiesInPreparation, dispatcher,
                dispatcher,
                simulation);
            conversation.macros = new Dictionary<string, string>(6);
            conversation.macros.Add("STACKDISPATCHER", dispatcher);
            conversation.macros.Add("THISBOX", simulation.ThisBox);
            if (next.FAC)
            {
                conversation.macros.Add("TRAIN", "FAC " + next.Train_ID);
            }
            else
            {
                conversation.macros.Add("TRAIN", next.Train_ID);
            }
            conversation.macros.Add("MINUTES", simulation.timer.Now.Minute.ToString("00"));
            conversation.Tag = next;
            conversation.OnResultTag += onResultInPreparation;
            conversation.Call(neighbour, CommSystem.Transceivers.Neighbour, CommSystem.Transceivers.Dispatcher);
        }

        private void onResultInPreparation(CommConversation.CommResult result, object tag)
        {
        }

        /// <summary>
        /// FAC departure notice; DEPTIME is the current minute without padding, so minute 7 gives
        /// 7. The result handler rebuilds it on an indeterminate result.
        /// </summary>
        private void AnnounceArrivingFACTrain(TimeTableItem current)
        {
            Track track = simulation.TrackByDescription(current.EntryPoint);
            string neighbour = StringHelper.TitleCase(simulation.NeighbourName(track.Description));

            CommConversation conversation = new CommConversation(this,
                CommConversation.ConversationType.NeighbourNotifiesArrivingFAC, Loc.Get(0u, "Dispatcher"),
                Loc.Get(0u, "Dispatcher"),
                simulation);
            conversation.macros = new Dictionary<string, string>(4);
            conversation.macros.Add("NEIGHBOUR", neighbour);
            conversation.macros.Add("THISBOX", simulation.ThisBox);
            conversation.macros.Add("TRAIN", current.Train_ID);
            conversation.macros.Add("DEPTIME", simulation.timer.Now.Minute.ToString());
            object[] tg = { current };
            conversation.Tag = tg;
            conversation.OnResultTag += onResultNotifyArrivingFAC;
            conversation.Call(neighbour, CommSystem.Transceivers.Neighbour, CommSystem.Transceivers.Dispatcher);
        }

        private void onResultNotifyArrivingFAC(CommConversation.CommResult result, object tag)
        {
            if (result == CommConversation.CommResult.Indeterminate)
            {
                object[] tg = (object[])tag;
                AnnounceArrivingFACTrain((TimeTableItem)tg[0]);
            }
        }
    }
}
