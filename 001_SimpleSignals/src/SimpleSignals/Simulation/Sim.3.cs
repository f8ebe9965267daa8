/*
 * Loads uncoupling and calling movement orders from database rows into MovementOrders. Each row is
 * checked for required columns, kept only when the simulation start time falls inside its period,
 * and its train is resolved from a schedule link when one exists. The code also builds the flank
 * and consist lists, turns scenario data into switch and track irregularity lists, and reads the
 * single metadata row whose VERSION must hold a GUID. The remaining members hold interface state
 * for the panel. Keyboard flags, when set true, switch danger-placing modes, change the timer
 * speed, pause or resume, or scroll the panel. Mode properties swap the panel cursor and raise
 * events. The timer, panel, shortCutsEnabled and the mode flags are shared by these members.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;
using Common.Parsing;
using Common.Helpers;
using SimpleSignals.TimeTable;
using SimpleSignals.Vehicles;
using SimpleSignals.MovementOrders;
using SimpleSignals.Interlocking;
using SimpleSignals.UI.Buttons;

namespace SimpleSignals.Simulation
{
    public partial class Sim
    {     

        /// <summary>
        /// Reads every remaining row from the reader and builds one UncoupleOrder per row. Required
        /// columns that hold null throw a MissingData TimeTableException. GetOrdinal on an
        /// OleDbDataReader throws IndexOutOfRangeException for an absent column name. Only the
        /// period block below turns that into MissingField, so any other absent column escapes as
        /// IndexOutOfRangeException and stops the load part-way. Orders added before the failing
        /// row stay in MovementOrders.
        /// </summary>
        private void LoadUncoupling(OleDbDataReader reader)
        {

            while (reader.Read())
            {
                // Each row starts as in-period; only the period check further down can clear it.
                bool inPeriod = true;
                int id;
                string train_ID_SOFT = "";
                // -1 means no hard schedule link. The resolution step treats any negative value as
                // no link, so a null column and an explicit negative number act the same.
                int train_ID_HARD = -1;
                string train_ID;
                int predecessorId;
                string orderLocation = "";
                string orderTrack = "";
                int index = 0;
                Vehicles.Direction leftDirection;
                Vehicles.Direction rightDirection;
                int leftTimeout;
                int rightTimeout;
                bool leftCalls;
                bool rightCalls;
                

                inPeriod = true;

                if (!reader.IsDBNull(reader.GetOrdinal("ID")))
                {
                    id = reader.GetInt32(reader.GetOrdinal("ID"));
                }
                else
                {
                    throw new TimeTableException("ID cannot be null in table 'MovementOrders'.", TimeTableException.Type.MissingData);
                }
                // Train_ID_HARD is optional; when it is null, -1 is kept and the soft id is used
                // later.
                if (!reader.IsDBNull(reader.GetOrdinal("Train_ID_HARD")))
                {
                    train_ID_HARD = reader.GetInt32(reader.GetOrdinal("Train_ID_HARD"));
                }

                if (!reader.IsDBNull(reader.GetOrdinal("Train_ID_SOFT")))
                {
                    train_ID_SOFT = reader.GetString(reader.GetOrdinal("Train_ID_SOFT"));
                }
                else
                {
                    throw new TimeTableException("Train_ID_SOFT cannot be null in table 'MovementOrders'.", TimeTableException.Type.MissingData);
                }
                if (!reader.IsDBNull(reader.GetOrdinal("Predecessor_ID")))
                {
                    predecessorId = reader.GetInt32(reader.GetOrdinal("Predecessor_ID"));
                }
                else
                {
                    throw new TimeTableException("Predecessor_ID cannot be null in table 'MovementOrders'.", TimeTableException.Type.MissingData);
                }
                
                // OrderTrack is optional and falls back to the empty string, unlike OrderLocation
                // just below, which is required.
                if (!reader.IsDBNull(reader.GetOrdinal("OrderTrack")))
                {
                    orderTrack = reader.GetString(reader.GetOrdinal("OrderTrack"));
                } 

                if (!reader.IsDBNull(reader.GetOrdinal("OrderLocation")))
                {
                    orderLocation = reader.GetString(reader.GetOrdinal("OrderLocation"));
                }
                else
                {
                    throw new TimeTableException("OrderLocation cannot be null in table 'MovementOrders'.", TimeTableException.Type.MissingData);
                }
                // Both uncouple ids are required strings and are passed to the order unchanged.
                string uncoupleLeftId, uncoupleRightId;
                if (!reader.IsDBNull(reader.GetOrdinal("UncoupleLeftID")))
                {
                    uncoupleLeftId = reader.GetString(reader.GetOrdinal("UncoupleLeftID"));
                }
                else
                {
                    throw new TimeTableException("UncoupleLeftID cannot be null in table 'MovementOrders'.", TimeTableException.Type.MissingData);
                }
                if (!reader.IsDBNull(reader.GetOrdinal("UncoupleRightID")))
                {
                    uncoupleRightId = reader.GetString(reader.GetOrdinal("UncoupleRightID"));
                }
                else
                {
                    throw new TimeTableException("UncoupleRightID cannot be null in table 'MovementOrders'.", TimeTableException.Type.MissingData);
                }
                

                if (!reader.IsDBNull(reader.GetOrdinal("UncoupleIndex")))
                {
                    index = reader.GetInt32(reader.GetOrdinal("UncoupleIndex"));
                }
                else
                {
                    throw new TimeTableException("UncoupleLeftIndex cannot be null in table 'MovementOrders'.", TimeTableException.Type.MissingData);
                }


                // Only the stored value 0 maps to Left; every other integer, for example 1 or 5,
                // maps to Right. This means a bad value never fails here and silently becomes
                // Right.
                if (!reader.IsDBNull(reader.GetOrdinal("UncoupleLeftDirection")))
                {
                    leftDirection = (reader.GetInt32(reader.GetOrdinal("UncoupleLeftDirection")) == 0) ? Vehicles.Direction.Left : Vehicles.Direction.Right;
                }
                else
                {
                    throw new TimeTableException("UncoupleLeftDirection cannot be null in table 'MovementOrders'.", TimeTableException.Type.MissingData);
                }
                // Follows the same mapping as the left direction: 0 gives Left, anything else
                // gives Right.
                if (!reader.IsDBNull(reader.GetOrdinal("UncoupleRightDirection")))
                {
                    rightDirection = (reader.GetInt32(reader.GetOrdinal("UncoupleRightDirection")) == 0) ? Vehicles.Direction.Left : Vehicles.Direction.Right;
                }
                else
                {
                    throw new TimeTableException("UncoupleRightDirection cannot be null in table 'MovementOrders'.", TimeTableException.Type.MissingData);
                }

                // Timeouts are optional; a null column yields 0 rather than an error.
                if (!reader.IsDBNull(reader.GetOrdinal("UncoupleLeftTimeout")))
                {
                    leftTimeout = reader.GetInt32(reader.GetOrdinal("UncoupleLeftTimeout"));
                }
                else
                {
                    leftTimeout = 0;
                }
                if (!reader.IsDBNull(reader.GetOrdinal("UncoupleRightTimeout")))
                {
                    rightTimeout = reader.GetInt32(reader.GetOrdinal("UncoupleRightTimeout"));
                }
                else
                {
                    rightTimeout = 0;
                }
                // Both calls-in flags are required and are read as booleans from the column.
                if (!reader.IsDBNull(reader.GetOrdinal("UncoupleLeftCallsIn")))
                {
                    leftCalls = reader.GetBoolean(reader.GetOrdinal("UncoupleLeftCallsIn"));
                }
                else
                {
                    throw new TimeTableException("UncoupleLeftCallsIn cannot be null in table 'MovementOrders'.", TimeTableException.Type.MissingData);
                }
                if (!reader.IsDBNull(reader.GetOrdinal("UncoupleRightCallsIn")))
                {
                    rightCalls = reader.GetBoolean(reader.GetOrdinal("UncoupleRightCallsIn"));
                }
                else
                {
                    throw new TimeTableException("UncoupleRightCallsIn cannot be null in table 'MovementOrders'.", TimeTableException.Type.MissingData);
                }


                // Builds the period window. A null PeriodStart opens the window to
                // DateTime.MinValue and a null PeriodEnd opens it to DateTime.MaxValue, so a row
                // with neither column filled is always in period.
                DateTime ps, pe;
                try
                {
                    ps = DateTime.MinValue;
                    pe = DateTime.MaxValue;
                    if (!reader.IsDBNull(reader.GetOrdinal("PeriodStart")))
                    {
                        ps = reader.GetDateTime(reader.GetOrdinal("PeriodStart"));
                    }
                    if (!reader.IsDBNull(reader.GetOrdinal("PeriodEnd")))
                    {
                        pe = reader.GetDateTime(reader.GetOrdinal("PeriodEnd"));
                    }
                    // The end bound is widened by one day so that the whole end day counts. A
                    // PeriodEnd at midnight of day D admits start times up to midnight of day D+1.
                    DateTime pf = pe;
                    // Skipping MaxValue is required because AddDays on DateTime.MaxValue throws
                    // ArgumentOutOfRangeException.
                    if (pe < DateTime.MaxValue)
                    {
                        pf = pf.AddDays(1.0);
                    }
                    // Both bounds are inclusive: a start time exactly equal to PeriodStart, or to
                    // the widened end, stays in period.
                    if (timer.StartTime < ps || timer.StartTime > pf)
                    {
                        inPeriod = false;
                    }
                }
                catch (IndexOutOfRangeException)
                {
                    // Only the IndexOutOfRangeException from GetOrdinal on the period columns
                    // reaches this handler, and it is reported as a missing field.
                    throw new TimeTableException("Field 'PeriodStart' or 'PeriodEnd' not found in table 'MovementOrders'", TimeTableException.Type.MissingField);
                }


                // Resolves the train id. With no hard link the soft id is used. With a link,
                // schedule.FindItem is tried; for example, a hard id of 12 whose item exists
                // yields that item's Train_ID, while an id with no item falls back to the soft id.
                // A dangling link is not an error.
                if (train_ID_HARD < 0)
                {
                    train_ID = train_ID_SOFT;
                }
                else
                {
                    TimeTableItem item = schedule.FindItem(train_ID_HARD);
                    if (item == null)
                    {
                        train_ID = train_ID_SOFT;
                    }
                    else
                    {
                        train_ID = item.Train_ID;
                    }
                }

                // The order also keeps train_ID_HARD, so the hard link is kept alongside whichever
                // id was resolved.
                UncoupleOrder order = new UncoupleOrder(
                id,
                train_ID,
                predecessorId,
                orderTrack,
                orderLocation,
                uncoupleLeftId,
                uncoupleRightId,
                index,
                leftDirection,
                rightDirection,
                leftTimeout,
                rightTimeout,
                leftCalls,
                rightCalls,
                train_ID_HARD);

                // The period filter runs only after every column has been checked, so an
                // out-of-period row with bad data still throws instead of being skipped.
                if (inPeriod)
                {
                    this.MovementOrders.Add(order);
                }
            }

        }
        /// <summary>
        /// Works like LoadUncoupling but builds a CallOrder from fewer columns. It keeps the same
        /// null rules, the same one-day widening of PeriodEnd and the same hard-to-soft train id
        /// resolution. OrderStation is required here where the uncoupling loader requires
        /// OrderLocation.
        /// </summary>
        private void LoadCalling(OleDbDataReader reader)
        {

            while (reader.Read())
            {
                bool inPeriod = true;
                int id;
                string train_ID_SOFT = "";
                int train_ID_HARD = -1;
                string train_ID = "";
                int predecessorId;
                string orderStation = "";
                string orderTrack = "";


                inPeriod = true;

                if (!reader.IsDBNull(reader.GetOrdinal("ID")))
                {
                    id = reader.GetInt32(reader.GetOrdinal("ID"));
                }
                else
                {
                    throw new TimeTableException("ID cannot be null in table 'MovementOrders'.", TimeTableException.Type.MissingData);
                }
                // In this loader Predecessor_ID is read before the train ids. Because each check
                // throws as soon as it fails, a row with several faults reports the first one met
                // in this order.
                if (!reader.IsDBNull(reader.GetOrdinal("Predecessor_ID")))
                {
                    predecessorId = reader.GetInt32(reader.GetOrdinal("Predecessor_ID"));
                }
                else
                {
                    throw new TimeTableException("Predecessor_ID cannot be null in table 'MovementOrders'.", TimeTableException.Type.MissingData);
                }
                if (!reader.IsDBNull(reader.GetOrdinal("Train_ID_HARD")))
                {
                    train_ID_HARD = reader.GetInt32(reader.GetOrdinal("Train_ID_HARD"));
                }
                if (!reader.IsDBNull(reader.GetOrdinal("Train_ID_SOFT")))
                {
                    train_ID_SOFT = reader.GetString(reader.GetOrdinal("Train_ID_SOFT"));
                }
                else
                {
                    throw new TimeTableException("Train_ID_SOFT cannot be null in table 'MovementOrders'.", TimeTableException.Type.MissingData);
                }

                // OrderTrack stays optional and defaults to the empty string.
                if (!reader.IsDBNull(reader.GetOrdinal("OrderTrack")))
                {
                    orderTrack = reader.GetString(reader.GetOrdinal("OrderTrack"));
                }

                if (!reader.IsDBNull(reader.GetOrdinal("OrderStation")))
                {
                    orderStation = reader.GetString(reader.GetOrdinal("OrderStation"));
                }
                else
                {
                    throw new TimeTableException("OrderStation cannot be null in table 'MovementOrders'.", TimeTableException.Type.MissingData);
                }



                DateTime ps, pe;
                try
                {
                    ps = DateTime.MinValue;
                    pe = DateTime.MaxValue;
                    if (!reader.IsDBNull(reader.GetOrdinal("PeriodStart")))
                    {
                        ps = reader.GetDateTime(reader.GetOrdinal("PeriodStart"));
                    }
                    if (!reader.IsDBNull(reader.GetOrdinal("PeriodEnd")))
                    {
                        pe = reader.GetDateTime(reader.GetOrdinal("PeriodEnd"));
                    }
                    DateTime pf = pe;
                    if (pe < DateTime.MaxValue)
                    {
                        pf = pf.AddDays(1.0);
                    }
                    if (timer.StartTime < ps || timer.StartTime > pf)
                    {
                        inPeriod = false;
                    }
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'PeriodStart' or 'PeriodEnd' not found in table 'MovementOrders'", TimeTableException.Type.MissingField);
                }


                // Uses the same resolution as in LoadUncoupling: a negative hard id or an id with
                // no schedule item gives the soft id; otherwise the schedule item's Train_ID is
                // used.
                if (train_ID_HARD < 0)
                {
                    train_ID = train_ID_SOFT;
                }
                else
                {
                    TimeTableItem item = schedule.FindItem(train_ID_HARD);
                    if (item == null)
                    {
                        train_ID = train_ID_SOFT;
                    }
                    else
                    {
                        train_ID = item.Train_ID;
                    }
                }

                CallOrder order = new CallOrder(
                id,
                train_ID,
                predecessorId,
                orderTrack,
                orderStation,
                train_ID_HARD
                );

                // A row outside its period is built but dropped here, never reaching
                // MovementOrders.
                if (inPeriod)
                {
                    this.MovementOrders.Add(order);
                }
            }

        }

        /// <summary>
        /// Each call replaces flankList with a fresh FlankList before loading, so flank data from a
        /// previous file is discarded rather than merged. The simulation is passed both to the
        /// constructor and to Load.
        /// </summary>
        public void LoadFlanking(string Filename)
        {
            flankList = new FlankList(this);
            flankList.Load(Filename, this);

        }

        /// <summary>
        /// Replaces any existing consistList with a new one bound to this simulation.
        /// </summary>
        public void CreateConsistList()
        {
            consistList = new ConsistList(this);
        }

        /// <summary>
        /// Always starts from a new empty list, so a null scenario leaves no switch irregularities
        /// at all. Each out-of-commission switch is looked up by name. Unknown names get a modal
        /// error box and are skipped, and loading continues with the next entry. Start and end
        /// times are copied without checking their order, unlike the track version.
        /// </summary>
        private void LoadSwitchIrregularities(Scenario scenario)
        {
            switchOOCIrregularities = new List<SwitchIrregularity>();
            if (scenario != null)
            {
                SwitchIrregularity irr;
                // The message box blocks until it is closed, once per unknown switch, so a
                // scenario with many bad names shows that many dialogs during load.
                foreach (ScenarioSwitchOOC ooc in scenario.OOCSwitches)
                {
                    irr = new SwitchIrregularity();
                    irr.sw = SwitchByName(ooc.switchName);
                    if (irr.sw != null)
                    {
                        irr.startTime = ooc.startTime;
                        irr.endTime = ooc.endTime;
                        switchOOCIrregularities.Add(irr);
                    }
                    else
                    {
                        MessageBox.Show("Switch " + ooc.switchName + " does not exist.",
                            "Scenario Error!",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                }
            }
        }

        /// <summary>
        /// Builds trackIrregularities from the scenario's occupation lights, starting from an empty
        /// list. Null scenarios produce an empty list. Each entry must name an existing track,
        /// found through TrackByDescription, and must have a start time not later than its end.
        /// Equal start and end times are accepted.
        /// </summary>
        private void LoadTrackIrregularities(Scenario scenario)
        {
            trackIrregularities = new List<TrackIrregularity>();
            if (scenario != null)
            {
                TrackIrregularity irr;
                foreach (ScenarioOccupancyLight light in scenario.OccupationLights)
                {
                    irr = new TrackIrregularity();
                    irr.track = TrackByDescription(light.track);
                    if (irr.track != null)
                    {
                        irr.startTime = light.startTime;
                        irr.endTime = light.endTime;
                        // Every irregularity starts as not in progress; this load step never sets
                        // it true.
                        irr.inProgress = false;
                        // An entry whose start is after its end is reported and then left out by
                        // the continue. The result of the dialog does not change that outcome.
                        if (irr.startTime > irr.endTime)
                        {
                            if (MessageBox.Show("Track " + light.track + " occupation has start time that occurs AFTER end time.",
                            "Scenario Error!",
                            MessageBoxButtons.OK, MessageBoxIcon.Error) == DialogResult.OK)
                            {

                            }
                            continue;
                        }

                        trackIrregularities.Add(irr);
                    }
                    else
                    {
                        // Unknown track descriptions are reported and skipped; later lights are
                        // still processed.
                        MessageBox.Show("Track " + light.track + " does not exist.",
                            "Scenario Error!",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                }
            }
        }

        /// <summary>
        /// Runs "SELECT * FROM MetaTable" through the given transfer and expects exactly one row. A
        /// second row throws IncorrectData at the start of its own loop pass, before any of its
        /// fields are read. An empty table throws MissingData after the loop. AUTHOR, DATECREATED
        /// and VERSION are each wrapped in a catch-all, so any failure inside their blocks surfaces
        /// as the MissingField "not found" exception. That includes the MissingData exception
        /// raised there for a null value.
        /// </summary>
        internal static TimeTableMetaData GetTimeTableMetaData(DBXFer transfer)
        {
           

            OleDbDataReader reader = transfer.Command("SELECT * FROM MetaTable");

            int count = 0;

            TimeTableMetaData m = new TimeTableMetaData();

            while (reader.Read())
            {
                count++;
                // The row count is checked first so that a table with more than one row fails even
                // if its first row was valid.
                if (count > 1)
                {
                    throw new TimeTableException(
                        "Table 'MetaTable' has more than one entry.",
                        TimeTableException.Type.IncorrectData);
                }
                try
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("AUTHOR")))
                    {
                        m.author = reader.GetString(reader.GetOrdinal("AUTHOR"));
                    }
                    else
                    {
                        throw new TimeTableException(
                            "Field 'AUTHOR' cannot have a null value in table 'MetaTable'.",
                            TimeTableException.Type.MissingData);
                    }
                }
                catch
                {
                    throw new TimeTableException(
                        "Field 'AUTHOR' not found in table 'MetaTable'.",
                        TimeTableException.Type.MissingField);
                }
                try
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("DATECREATED")))
                    {
                        m.dateStamp = reader.GetDateTime(reader.GetOrdinal("DATECREATED"));
                    }
                    else
                    {
                        throw new TimeTableException(
                            "Field 'DATECREATED' cannot have a null value in table 'MetaTable'.",
                            TimeTableException.Type.MissingData);
                    }
                }
                catch
                {
                    throw new TimeTableException(
                        "Field 'DATECREATED' not found in table 'MetaTable'.",
                        TimeTableException.Type.MissingField);
                }
                try
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("VERSION")))
                    {
                        m.guid = reader.GetString(reader.GetOrdinal("VERSION"));
                    }
                    else
                    {
                        throw new TimeTableException(
                            "Field 'VERSION' cannot have a null value in table 'MetaTable'.",
                            TimeTableException.Type.MissingData);
                    }
                }
                catch
                {
                    throw new TimeTableException(
                        "Field 'VERSION' not found in table 'MetaTable'.",
                        TimeTableException.Type.MissingField);
                }
                // COMMENTS is optional; a null value, an absent column or a read failure is
                // ignored, and m.comments then keeps whatever TimeTableMetaData gave it.
                try
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("COMMENTS")))
                    {
                        m.comments = reader.GetString(reader.GetOrdinal("COMMENTS"));
                    }
                }
                catch
                {
                }

                // VERSION must pass StringHelper.IsGuid and must not be accepted by
                // StringHelper.IsEmptyGuid. This check runs after the field blocks, so it applies
                // only to a row whose VERSION was read.
                if (!StringHelper.IsGuid(m.guid) || StringHelper.IsEmptyGuid(m.guid))
                {
                    throw new TimeTableException(
                        "Field 'VERSION' contains an wrongly formatted value.  Value must be a GUID.",
                        TimeTableException.Type.IncorrectData);
                }
            }

            // Reached only when the loop never ran, because a second row would already have
            // thrown.
            if (count == 0)
            {
                throw new TimeTableException(
                    "Table 'MetaTable' has no entry.",
                    TimeTableException.Type.MissingData);
            }

            return m;

        }



        public bool NoTrains
        {
            get
            {
                return notrains;
            }
            set
            {
                notrains = value;
            }
        }

        public bool SpawnConfirm
        {
            get
            {
                return spawnConfirm;
            }
            set
            {
                spawnConfirm = value;
            }
        }

        /// <summary>
        /// Derived from SavePath rather than stored: any non-null, non-empty path counts as
        /// previously saved.
        /// </summary>
        public bool PreviouslySaved
        {
            get
            {
                return !string.IsNullOrEmpty(SavePath);
            }
        }

        public event PlacingDangerLabelActivated placingDangerLabelActivated;
        public event PlacingDangerLabelDisabled placingDangerLabelDisabled;
        public event RemovingDangerLabelActivated removingDangerLabelActivated;
        public event RemovingDangerLabelDisabled removingDangerLabelDisabled;
        public event OnBriefingRequired onBriefingRequired;

        public event LockAuxiliaryUI lockAuxUI;
        public event LockAuxiliaryUI unlockAuxUI;

        /// <summary>
        /// Raises lockAuxUI only when something has subscribed; with no subscribers the call does
        /// nothing instead of throwing on a null delegate.
        /// </summary>
        internal void LockAuxiliaryUI()
        {
            if (lockAuxUI != null) lockAuxUI();
        }

        /// <summary>
        /// Mirrors LockAuxiliaryUI using the separate unlockAuxUI event, so locking and unlocking
        /// can have different handlers.
        /// </summary>
        internal void UnlockAuxiliaryUI()
        {
            if (unlockAuxUI != null) unlockAuxUI();
        }

        public bool Loading
        {
            get
            {
                return loading;
            }
            set
            {
                loading = value;
            }
        }

        public bool KeyValidated
        {
            get
            {
                return keyValidated;
            }
            set
            {
                keyValidated = value;
            }
        }

        public event TrackOccupationChanged trackOccupationChanged;

        /// <summary>
        /// The setter stores the value and raises magnifyCenterChanged only when the point actually
        /// differs. Point equality compares X and Y, so assigning the same coordinates twice
        /// notifies once.
        /// </summary>
        public System.Drawing.Point MagnifyCenter
        {
            get
            {
                return magnifyCenter;
            }
            set
            {
                if (magnifyCenter != value)
                {
                    magnifyCenter = value;
                    if (magnifyCenterChanged != null)
                    {
                        magnifyCenterChanged(magnifyCenter);
                    }
                }
            }
        }
        public System.Drawing.Point DefaultMagnifyCenter
        {
            get
            {
                return defaultMagnifyCenter;
            }
        }

        /// <summary>
        /// Turning the mode on sets a cursor built from the "danger_endbutton" bitmap resource.
        /// Turning it off always restores the default cursor, even if another mode had set its own.
        /// Unlike the danger-label modes, no event is raised.
        /// </summary>
        public bool PlacingDangerHook
        {
            get
            {
                return placingDangerHook;
            }
            set
            {
                placingDangerHook = value;
                if (placingDangerHook)
                {
                    panel.Cursor = CustomCursors.CreateCursor((Bitmap)rmSystem.GetObject("danger_endbutton"), 0, 0);
                }
                else
                {
                    panel.Cursor = System.Windows.Forms.Cursors.Default;
                }
            }

        }

        /// <summary>
        /// Works like PlacingDangerHook but uses the "danger_endbutton_clear" bitmap, and again
        /// raises no event.
        /// </summary>
        public bool RemovingDangerHook
        {
            get
            {
                return removingDangerHook;
            }
            set
            {
                removingDangerHook = value;
                if (removingDangerHook)
                {
                    panel.Cursor = CustomCursors.CreateCursor((Bitmap)rmSystem.GetObject("danger_endbutton_clear"), 0, 0);
                }
                else
                {
                    panel.Cursor = System.Windows.Forms.Cursors.Default;
                }
            }

        }

        /// <summary>
        /// Besides swapping the cursor, this raises placingDangerLabelActivated when set true and
        /// placingDangerLabelDisabled when set false. Setting false also fires the disabled event
        /// when the mode was already off.
        /// </summary>
        public bool PlacingDangerLabel
        {
            get
            {
                return placingDangerLabel;
            }
            set
            {
                placingDangerLabel = value;
                if (placingDangerLabel)
                {
                    panel.Cursor = CustomCursors.CreateCursor((Bitmap)rmSystem.GetObject("danger_generic"), 0, 0);
                    if (placingDangerLabelActivated != null)
                    {
                        placingDangerLabelActivated();
                    }
                }
                else
                {
                    panel.Cursor = System.Windows.Forms.Cursors.Default;
                    if (placingDangerLabelDisabled != null)
                    {
                        placingDangerLabelDisabled();
                    }
                }
            }

        }

        /// <summary>
        /// Mirrors PlacingDangerLabel with the "danger_clear_generic" cursor and the removing
        /// events. KillAnAnnouncerButton reads both label flags, so these modes also block
        /// announce-button presses.
        /// </summary>
        public bool RemovingDangerLabel
        {
            get
            {
                return removingDangerLabel;
            }
            set
            {
                removingDangerLabel = value;
                if (removingDangerLabel)
                {
                    panel.Cursor = CustomCursors.CreateCursor((Bitmap)rmSystem.GetObject("danger_clear_generic"), 0, 0);
                    if (removingDangerLabelActivated != null)
                    {
                        removingDangerLabelActivated();
                    }
                }
                else
                {
                    panel.Cursor = System.Windows.Forms.Cursors.Default;
                    if (removingDangerLabelDisabled != null)
                    {
                        removingDangerLabelDisabled();
                    }

                }
            }

        }

        /// <summary>
        /// Creates a single Random on first read and returns that same instance after that, so all
        /// callers share one sequence.
        /// </summary>
        public Random RandomProvider
        {
            get
            {
                if (randomProvider == null)
                {
                    randomProvider = new Random();
                }
                return randomProvider;
            }
        }

        /// <summary>
        /// Readable by anyone but replaceable only inside the assembly. Callers still get the live
        /// dictionary and can change its contents.
        /// </summary>
        public Dictionary<string, MovementOrderList> SoftOrders
        {
            get
            {
                return softOrders;
            }
            internal set
            {
                softOrders = value;
            }
        }

        public string ThisBox
        {
            get
            {
                return thisBox;
            }
            set
            {
                thisBox = value;
            }
        }

        public int RevokationCount
        {
            get
            {
                return revokationCount;
            }
            set
            {
                revokationCount = value;
            }
        }
        /// <summary>
        /// While revokationCount is 0 the getter ignores the stored value and returns the timer's
        /// current time. A pending route revocation therefore only shows its scheduled time once
        /// the count is non-zero.
        /// </summary>
        public DateTime TimeToRouteRevoke
        {
            get
            {
                if (revokationCount == 0)
                {
                    return timer.Now;
                }
                return timeToRouteRevoke;
            }
            set
            {
                timeToRouteRevoke = value;
            }
        }
        public DateTime TimeToResumePower
        {
            get
            {
                return timeToResumePower;
            }
            set
            {
                timeToResumePower = value;
            }
        }

        public DateTime TimeToCutPower
        {
            get
            {
                return timeToCutPower;
            }
            set
            {
                timeToCutPower = value;
            }
        }

        public Track SpawnTrackForCallingOut
        {
            get
            {
                return spawnTrackForCallingOut;
            }
            set
            {
                spawnTrackForCallingOut = value;
            }
        }

        public Dictionary<string, object> Settings
        {
            get
            {
                return settings;
            }
            set
            {
                settings = value;
            }
        }

        /// <summary>
        /// The modifier and plain function-key flags from here to F4, and F9 to F12, only store the
        /// key state with no side effect; other code reads them.
        /// </summary>
        public bool ALT
        {
            get
            {
                return alt;
            }
            set
            {
                alt = value;
            }
        }
        public bool CTRL
        {
            get
            {
                return ctrl;
            }
            set
            {
                ctrl = value;
            }
        }
        public bool SHIFT
        {
            get
            {
                return shift;
            }
            set
            {
                shift = value;
            }
        }
        public bool F1
        {
            get
            {
                return f1;
            }
            set
            {
                f1 = value;
            }
        }
        public bool F2
        {
            get
            {
                return f2;
            }
            set
            {
                f2 = value;
            }
        }
        public bool F3
        {
            get
            {
                return f3;
            }
            set
            {
                f3 = value;
            }
        }       
        public bool F4
        {
            get
            {
                return f4;
            }
            set
            {
                f4 = value;
            }
        }
        /// <summary>
        /// Pressing F5 first clears every placing or removing mode through ClearPlacingStatus, so
        /// only one mode is active, and then enters danger-label placing. Releasing the key only
        /// stores false. Unlike Space, Plus, Minus, P and the number keys, F5 to F8 do not check
        /// shortCutsEnabled.
        /// </summary>
        public bool F5
        {
            get
            {
                return f5;
            }
            set
            {
                f5 = value;
                if (f5)
                {
                    ClearPlacingStatus();
                    PlacingDangerLabel = true;
                }

            }
        }
        /// <summary>
        /// Clears any active mode, then enters danger-label removal, which raises
        /// removingDangerLabelActivated.
        /// </summary>
        public bool F6
        {
            get
            {
                return f6;
            }
            set
            {
                f6 = value;
                if (f6)
                {
                    ClearPlacingStatus();
                    RemovingDangerLabel = true;
                }

            }
        }
        /// <summary>
        /// Clears any active mode, then enters danger-hook placing, which changes the cursor but
        /// raises no event.
        /// </summary>
        public bool F7
        {
            get
            {
                return f7;
            }
            set
            {
                f7 = value;
                if (f7)
                {
                    ClearPlacingStatus();
                    PlacingDangerHook = true;
                }

            }
        }
        /// <summary>
        /// Clears any active mode, then enters danger-hook removal.
        /// </summary>
        public bool F8
        {
            get
            {
                return f8;
            }
            set
            {
                f8 = value;
                if (f8)
                {
                    ClearPlacingStatus();
                    RemovingDangerHook = true;
                }
            }
        }
        public bool F9
        {
            get
            {
                return f9;
            }
            set
            {
                f9 = value;
            }
        }
        public bool F10
        {
            get
            {
                return f10;
            }
            set
            {
                f10 = value;
            }
        }
        public bool F11
        {
            get
            {
                return f11;
            }
            set
            {
                f11 = value;
            }
        }
        public bool F12
        {
            get
            {
                return f12;
            }
            set
            {
                f12 = value;
            }
        }
        /// <summary>
        /// A press of Escape cancels whatever placing or removing mode is active; releasing it does
        /// nothing else.
        /// </summary>
        public bool Escape
        {
            get
            {
                return escape;
            }
            set
            {
                escape = value;
                if (escape)
                {
                    ClearPlacingStatus();
                }
            }
        }

        /// <summary>
        /// When shortcuts are enabled, a press runs three steps. It answers at most one announce
        /// button, stops the non-repeating "Ring" sound and silences the communication system's
        /// ringer. Each step runs even if an earlier one found nothing to do.
        /// </summary>
        public bool Space
        {
            get
            {
                return space;
            }
            set
            {
                space = value;
                if (space)
                {
                    if (shortCutsEnabled)
                    {
                        KillAnAnnouncerButton();
                        soundManager.KillNonRepeating("Ring");
                        SilenceCommRinger();
                       
                    }
                }
            }
        }

        /// <summary>
        /// Forwards to commSystem.silence; it is kept separate so the Space handler reads as a list
        /// of actions.
        /// </summary>
        void SilenceCommRinger()
        {
            commSystem.silence();
        }

        /// <summary>
        /// Speeds the clock up by whole steps, capped at 4. While the timer runs, each press with
        /// shortcuts enabled adds 1 to the multiplier, going 1 to 2 to 3 to 4. At 4 the press is
        /// ignored. While the timer is paused, a press resets the multiplier to 1 and restarts it
        /// instead of adding to it.
        /// </summary>
        public bool Plus
        {
            get
            {
                return plus;
            }
            set
            {
                plus = value;
                int maxTimeMultiplier = 4;
                if (!timer.Paused)
                {
                    if (plus)
                    {
                        if (shortCutsEnabled)
                        {
                            if (timer.SpeedMultiplier < maxTimeMultiplier)
                            {
                                if (timer.Paused)
                                {
                                    timer.Start();
                                }
                                else
                                {
                                    timer.SpeedMultiplier += 1.0;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (plus)
                    {
                        if (shortCutsEnabled)
                        {
                            timer.SpeedMultiplier = 1.0;
                            timer.Start();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Steps the clock down while it runs. A multiplier above 1 loses 1, so 3 goes to 2 and
        /// then to 1. A press at 1 or below pauses the timer. While paused, Minus does nothing, so
        /// it cannot go below the paused state.
        /// </summary>
        public bool Minus
        {
            get
            {
                return minus;
            }
            set
            {
                minus = value;
                if (!timer.Paused)
                {
                    if (minus)
                    {
                        if (shortCutsEnabled)
                        {
                            if (timer.SpeedMultiplier > 1.0)
                            {
                                timer.SpeedMultiplier -= 1.0;
                            }
                            else if (timer.SpeedMultiplier <= 1.0)
                            {
                                timer.Pause();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Toggles the pause state on a press with shortcuts enabled. Resuming always restarts at a
        /// multiplier of 1, whatever speed was in use before the pause.
        /// </summary>
        public bool P
        {
            get
            {
                return p;
            }
            set
            {
                p = value;
                if (p)
                {
                    if (shortCutsEnabled)
                    {
                        if (timer.Paused)
                        {
                            timer.SpeedMultiplier = 1.0;
                            timer.Start();
                        }
                        else
                        {
                            timer.Pause();
                        }
                    }
                }
            }
        }
        public bool F
        {
            get
            {
                return f;
            }
            set
            {
                f = value;
            }
        }

        /// <summary>
        /// The number keys 1 to 9 and 0 each scroll the panel to the preset position of the same
        /// number, only on a press and only with shortcuts enabled. Key_0 uses position 0 rather
        /// than 10.
        /// </summary>
        public bool Key_1
        {
            get
            {
                return key_1;
            }
            set
            {
                key_1 = value;
                if (key_1)
                {
                    if (shortCutsEnabled)
                    {
                        ScrollPanelToPosition(1);
                    }
                }
            }
        }
        public bool Key_2
        {
            get
            {
                return key_2;
            }
            set
            {
                key_2 = value;
                if (key_2)
                {
                    if (shortCutsEnabled)
                    {
                        ScrollPanelToPosition(2);
                    }
                }
            }
        }
        public bool Key_3
        {
            get
            {
                return key_3;
            }
            set
            {
                key_3 = value;
                if (key_3)
                {
                    if (shortCutsEnabled)
                    {
                        ScrollPanelToPosition(3);
                    }
                }
            }
        }
        public bool Key_4
        {
            get
            {
                return key_4;
            }
            set
            {
                key_4 = value;
                if (key_4)
                {
                    if (shortCutsEnabled)
                    {
                        ScrollPanelToPosition(4);
                    }
                }
            }
        }
        public bool Key_5
        {
            get
            {
                return key_5;
            }
            set
            {
                key_5 = value;
                if (key_5)
                {
                    if (shortCutsEnabled)
                    {
                        ScrollPanelToPosition(5);
                    }
                }
            }
        }
        public bool Key_6
        {
            get
            {
                return key_6;
            }
            set
            {
                key_6 = value;
                if (key_6)
                {
                    if (shortCutsEnabled)
                    {
                        ScrollPanelToPosition(6);
                    }
                }
            }
        }
        public bool Key_7
        {
            get
            {
                return key_7;
            }
            set
            {
                key_7 = value;
                if (key_7)
                {
                    if (shortCutsEnabled)
                    {
                        ScrollPanelToPosition(7);
                    }
                }
            }
        }
        public bool Key_8
        {
            get
            {
                return key_8;
            }
            set
            {
                key_8 = value;
                if (key_8)
                {
                    if (shortCutsEnabled)
                    {
                        ScrollPanelToPosition(8);
                    }
                }
            }
        }
        public bool Key_9
        {
            get
            {
                return key_9;
            }
            set
            {
                key_9 = value;
                if (key_9)
                {
                    if (shortCutsEnabled)
                    {
                        ScrollPanelToPosition(9);
                    }
                }
            }
        }
        public bool Key_0
        {
            get
            {
                return key_0;
            }
            set
            {
                key_0 = value;
                if (key_0)
                {
                    if (shortCutsEnabled)
                    {
                        ScrollPanelToPosition(0);
                    }
                }
            }
        }
        /// <summary>
        /// Presses only the first announce button, in list order, that is in the Announce state,
        /// then stops. The two label-mode checks sit inside the loop, so while a danger label is
        /// being placed or removed no button is pressed at all.
        /// </summary>
        private void KillAnAnnouncerButton()
        {
            foreach (AnnounceButton btn in announcebuttons)
            {
                if (btn.State == AnnounceButton.AnnounceButtonState.Announce)
                {
                    if (!PlacingDangerLabel)
                    {
                        if (!RemovingDangerLabel)
                        {
                            btn.Press();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Created empty on first read and returned as the live list, so items that callers add are
        /// kept for later reads.
        /// </summary>
        public List<string> StationLocations
        {
            get
            {
                if (stationLocations == null)
                {
                    stationLocations = new List<string>();
                }
                return stationLocations;
            }
        }
        public event GreasingAdded greasingAdded;
        public event LoadUpdate loadUpdate;
        public event EngineeringWorkAdded workAdded;
    }
}
