/*
 * Loads a timetable database through an OLE DB connection made from JET_OLEDB and the file path,
 * and fills the Sim's templates, vehicles, physics, schedule, orders, spare trains, stabled trains
 * and paths in a fixed order. LoadTimeTableFromDisk drives the sequence, advances the progress
 * value after each step and disposes the DBXFer at the end. A fresh load stores the metadata
 * table. A resume (Loading true) reads it again, requires author, date stamp and guid to match,
 * and skips stabled trains and paths. The row readers check each required column and throw
 * TimeTableException, and the path and stabled-train readers look items up in the schedule built
 * earlier.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Common.Helpers;
using Common.Parsing;

using SimpleSignals.Vehicles;
using SimpleSignals.Prespawning;
using SimpleSignals.TimeTable;
using SimpleSignals.MovementOrders;
using SimpleSignals.Simulation;

using System.Globalization;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Windows.Forms;

namespace SimpleSignals.Simulation {
    public partial class Sim {

        #region Loading of Simulation Data from Access/Excel

        /// <summary>
        /// Runs every load step against one DBXFer connection, in order. The schedule is built
        /// before orders, spare trains, stabled trains and paths, because those steps look items up
        /// in it. Most steps report their own failure in a dialog and call Application.Exit. The
        /// Schedule constructor and LoadOrders have no handler here, so their exceptions reach the
        /// caller.
        /// </summary>
        private void LoadTimeTableFromDisk(string path, Scenario scenario) {

            // Once timeTableFileName holds INTERNAL_TIMETABLE_FILENAME it is kept. Otherwise it
            // becomes the bare file name, for example "Week.mdb" from a full path ending in that
            // name.
            if (timeTableFileName != INTERNAL_TIMETABLE_FILENAME)
                timeTableFileName = System.IO.Path.GetFileName(path);

            // The trailing semicolon ends the data source part of the connection string that
            // JET_OLEDB begins.
            string connString = JET_OLEDB + path + ";";
            DBXFer transfer = null;
            try {
                transfer = new DBXFer(connString);
            } catch {
                throw new Exception("There was a problem connecting to the timetable, using connection string: \r\n\r\n" + connString);
            }
            TimeTableMetaData loadedMetaData;
            // Loading is true when a saved session is being resumed. In that case the stored
            // timeTableMetaData must not be overwritten by whatever file is on disk.
            if (!this.Loading) {
                try {
                    // if loading for the first time use the raw data
                    this.timeTableMetaData = GetTimeTableMetaData(transfer);
                } catch (TimeTableException timeTableException) {
                    // Any TimeTableException from the metadata read is rethrown as a
                    // MetaTableError, keeping the message and dropping the original type.
                    throw new TimeTableException(timeTableException.Message, TimeTableException.Type.MetaTableError);
                }
            }
            else {
                // resuming requires a data integrity check
                // only the expected file is accepted
                try {
                    loadedMetaData = GetTimeTableMetaData(transfer);
                    // The stored metadata from the original load is the required side. A file
                    // whose author, date stamp or guid differs is refused, so a resume cannot run
                    // against a different timetable.
                    if (!IsValidTimeTable(timeTableMetaData, loadedMetaData))
                        throw new TimeTableException("Metatable data does not match!", TimeTableException.Type.MetaTableError);
                }
                catch (TimeTableException timeTableException) {
                    throw new TimeTableException(timeTableException.Message, TimeTableException.Type.MetaTableError);
                }
            }

            // The vehicle template, vehicle and consist template steps run before physics and the
            // schedule. The stabled train and spare train checks later look up consistTemplates
            // and consistList physics.
            try {
                LoadVehicleTemplates(transfer);
            } catch (TimeTableException e) {
                // A TimeTableException already carries a readable message, so only the message is
                // shown. Any other exception is shown in full through ToString.
                MessageBox.Show(e.Message, "Vehicle Template Loading Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            } catch (Exception e) {
                MessageBox.Show(e.ToString(), "Vehicle Template Loading Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }
            // loadPosition counts completed steps and is increased after each use, so every step
            // moves the progress value on by one unit of numProgBarUpdates.
            UpdateLoadValue(loadPosition++ / numProgBarUpdates);

            try {
                LoadVehicles(transfer);
            } catch (TimeTableException e) {
                MessageBox.Show(e.Message, "Vehicle Loading Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            } catch (Exception e) {
                MessageBox.Show(e.ToString(), "Vehicle Loading Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);

            try {
                LoadTemplateVehicles(transfer);
            } catch (TimeTableException e) {
                MessageBox.Show(e.Message, "Consist Template Loading Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            } catch (Exception e) {
                MessageBox.Show(e.ToString(), "Consist Template Loading Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }
            
            UpdateLoadValue(loadPosition++ / numProgBarUpdates);

            try {
                consistList.LoadConsistPhysics(transfer);
            } catch (TimeTableException e) {
                MessageBox.Show(e.Message, "Physics Loading Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            } catch (Exception e) {
                MessageBox.Show(e.ToString(), "Physics Loading Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }
            UpdateLoadValue(loadPosition++ / numProgBarUpdates);

            // The Schedule reads its own tables from the same connection. FindItem, Find,
            // GetVehicles and PlaceExistingTrain in the loaders below all work on this instance.
            schedule = new Schedule(transfer, scenario, this);
            UpdateLoadValue(loadPosition++ / numProgBarUpdates);
            
            LoadOrders(scenario, transfer);
            UpdateLoadValue(loadPosition++ / numProgBarUpdates);

            try {
                // Spare trains are loaded on both a fresh load and a resume. Each call starts with
                // an empty stackHelpers dictionary.
                LoadStackHelpers(transfer);
            } catch (TimeTableException e) {
                MessageBox.Show(e.ToString(), "Stack Helper Train Loading Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }
            UpdateLoadValue(loadPosition++ / numProgBarUpdates);

            try {
                // The cast needs the STABLEDTRAINSEXPERT setting to hold a boolean. Stabled trains
                // are placed only on a fresh load, so a resume does not place them a second time.
                if ((bool)Settings["STABLEDTRAINSEXPERT"] && !this.Loading)
                    LoadStabledTrains(transfer);
            } catch (TimeTableException e) {
                MessageBox.Show(e.ToString(), "StabledTrains Train Loading Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }

            UpdateLoadValue(loadPosition++ / numProgBarUpdates);

            try {
                // Path templates and paths are also read only on a fresh load. Both attach Path
                // objects to items of the schedule built above.
                if (!this.Loading)
                    LoadPathTemplates(transfer);
            } catch (TimeTableException e) {
                MessageBox.Show(e.ToString(), "Path Template Loading Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }
            UpdateLoadValue(loadPosition++ / numProgBarUpdates);

            try {
                if (!this.Loading)
                    LoadPaths(transfer);
            } catch (TimeTableException e) {
                MessageBox.Show(e.ToString(), "Path Loading Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }
            UpdateLoadValue(loadPosition++ / numProgBarUpdates);

            // Disposed only after every step has run, because all steps share this connection.
            transfer.Dispose();
        }

        /// <summary>
        /// Only these three metadata fields are compared. The result is false as soon as any one
        /// differs, and other metadata fields do not affect it.
        /// </summary>
        private static bool IsValidTimeTable(TimeTableMetaData required, TimeTableMetaData candidate) {
            bool valid = true;
            if (required.author != candidate.author) valid = false;
            if (required.dateStamp != candidate.dateStamp) valid = false;
            if (required.guid != candidate.guid) valid = false;
            return valid;
        }

        /// <summary>
        /// Builds one Path per TimeTableID from the Paths rows and attaches it to the schedule item
        /// with that ID. Rows are first collected, then grouped, and each group becomes a path
        /// whose items keep the order in which the rows were read.
        /// </summary>
        private void LoadPaths(DBXFer transfer) {
            // this function must be run AFTER schedule has been loaded
            
            LinkedList<tempPath> pathDataList = new LinkedList<tempPath>();
            OleDbDataReader reader = transfer.Command("SELECT * FROM Paths");
            tempPath pathData;
            while (reader.Read()) {
                pathData = new tempPath();
                // Each bare catch replaces any exception from its block with a MissingField
                // exception. This includes the null-value exception thrown inside the same block,
                // so a null and a missing column give the same message.
                try {
                    if (!reader.IsDBNull(reader.GetOrdinal("TrackID")))
                        pathData.TrackID = reader.GetString(reader.GetOrdinal("TrackID"));
                    else throw new TimeTableException("Field 'TrackID' cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch {
                    throw new TimeTableException("Field 'TrackID' not found in table 'Paths'", TimeTableException.Type.MissingField);
                }
                try {
                    if (!reader.IsDBNull(reader.GetOrdinal("TimeTableID")))
                        pathData.pathID = reader.GetInt32(reader.GetOrdinal("TimeTableID"));
                    else throw new TimeTableException("Field 'TimeTableID' cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch {
                    throw new TimeTableException("Field 'TimeTableID' not found in table 'Paths'", TimeTableException.Type.MissingField);
                }
                try {
                    if (!reader.IsDBNull(reader.GetOrdinal("IsPlatform")))
                        pathData.isPlatform = reader.GetBoolean(reader.GetOrdinal("IsPlatform"));
                    else throw new TimeTableException("Field 'IsPlatform' cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch {
                    throw new TimeTableException("Field 'IsPlatform' not found in table 'Paths'", TimeTableException.Type.MissingField);
                }
                pathDataList.AddLast(pathData);
            }

            // Groups rows by pathID while keeping row order within a group. For example, rows
            // (T1,5), (T2,5), (T3,7) become 5 → [T1,T2] and 7 → [T3].
            Dictionary<int, List<tempPath>> pathPieces = new Dictionary<int, List<tempPath>>();

            int currentTTID;
            // The list is drained from the front, so each group's list is filled in the same order
            // the reader returned the rows.
            while (pathDataList.Count > 0) {
                currentTTID = pathDataList.First.Value.pathID;
                if (!pathPieces.ContainsKey(currentTTID))
                    pathPieces.Add(currentTTID, new List<tempPath>());

                pathPieces[currentTTID].Add(pathDataList.First.Value);
                pathDataList.RemoveFirst();
            }

            List<tempPath> tempPaths;
            SimpleSignals.Prespawning.Path path;
            int j;
            Track track;
            TimeTableItem item;
            foreach (KeyValuePair<int, List<tempPath>> group in pathPieces) {
                tempPaths = group.Value;
                // The path is named after its TimeTableID as text, with 0 as the second
                // constructor argument. Path templates use the same constructor with a name and
                // number taken from a track ID instead.
                path = new SimpleSignals.Prespawning.Path(group.Key.ToString(), 0);
                for (j = 0; j < tempPaths.Count; j++) {
                    // Each row becomes one PathItem. TrackByDescription resolves the TrackID text
                    // to the Track object, and isPlatform is kept from the row.
                    track = TrackByDescription(tempPaths[j].TrackID);
                    path.Add(new PathItem(path, track, tempPaths[j].isPlatform));
                }
                // A group with no matching schedule item builds a Path that is then discarded.
                // Only one item receives the path, through FindItem.
                item = schedule.FindItem(group.Key);
                if (item != null) item.Path = path;
            }
        }

        /// <summary>
        /// Builds reusable paths from PathTemplates rows grouped by PathID, stores them in
        /// pathTemplates, and assigns each one to every schedule item that Find returns for its
        /// PathID. pathTemplates is replaced on every call.
        /// </summary>
        private void LoadPathTemplates(DBXFer transfer) {
            // this function must be run AFTER schedule has been loaded
            this.pathTemplates = new List<SimpleSignals.Prespawning.Path>();
            OleDbDataReader reader = transfer.Command("SELECT * FROM PathTemplates");

            LinkedList<tempPath> pathDataList = new LinkedList<tempPath>();
            tempPath pathData;
            while (reader.Read()) {
                pathData = new tempPath();
                try {
                    // ID is read and checked for null, but the grouping and path building below
                    // only use PathID, TrackID and IsPlatform.
                    if (!reader.IsDBNull(reader.GetOrdinal("ID")))
                        pathData.ID = reader.GetInt32(reader.GetOrdinal("ID"));
                    else throw new TimeTableException("Field 'ID' cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch {
                    throw new TimeTableException("Field 'ID' not found in table 'PathTemplates'", TimeTableException.Type.MissingField);
                }
                try {
                    if (!reader.IsDBNull(reader.GetOrdinal("TrackID")))
                        pathData.TrackID = reader.GetString(reader.GetOrdinal("TrackID"));
                    else throw new TimeTableException("Field 'TrackID' cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch {
                    throw new TimeTableException("Field 'TrackID' not found in table 'PathTemplates'", TimeTableException.Type.MissingField);
                }
                try {
                    if (!reader.IsDBNull(reader.GetOrdinal("PathID")))
                        pathData.pathID = reader.GetInt32(reader.GetOrdinal("PathID"));
                    else throw new TimeTableException("Field 'PathID' cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch {
                    throw new TimeTableException("Field 'PathID' not found in table 'PathTemplates'", TimeTableException.Type.MissingField);
                }
                try {
                    if (!reader.IsDBNull(reader.GetOrdinal("IsPlatform")))
                        pathData.isPlatform = reader.GetBoolean(reader.GetOrdinal("IsPlatform"));
                    else throw new TimeTableException("Field 'IsPlatform' cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch {
                    throw new TimeTableException("Field 'IsPlatform' not found in table 'PathTemplates'", TimeTableException.Type.MissingField);
                }
                pathDataList.AddLast(pathData);
            }

            // Same grouping as in LoadPaths, keyed by PathID, and row order within each group is
            // kept.
            Dictionary<int, List<tempPath>> pathPieces = new Dictionary<int, List<tempPath>>();

            int currentTTID;
            while (pathDataList.Count > 0) {
                currentTTID = pathDataList.First.Value.pathID;
                if (!pathPieces.ContainsKey(currentTTID))
                    pathPieces.Add(currentTTID, new List<tempPath>());

                pathPieces[currentTTID].Add(pathDataList.First.Value);
                pathDataList.RemoveFirst();
            }

            List<tempPath> tempPaths;
            string initialTrackID;
            int i;
            string arg1, arg2;
            SimpleSignals.Prespawning.Path path;
            int j;
            Track track;
            List<TimeTableItem> items;
            foreach (KeyValuePair<int, List<tempPath>> group in pathPieces) {
                tempPaths = group.Value;
                // The first row of each group is a header, not a track. Its TrackID must hold a
                // name, an underscore and an unsigned number. For example, "Up_Main_12" splits at
                // the last underscore into "Up_Main" and 12, so underscores inside the name are
                // allowed.
                initialTrackID = tempPaths[0].TrackID;
                i = initialTrackID.LastIndexOf('_');
                arg1 = initialTrackID.Substring(0, i);
                arg2 = initialTrackID.Substring(i+1 , initialTrackID.Length - i - 1);
                path = new SimpleSignals.Prespawning.Path(arg1, Convert.ToUInt32(arg2));
                // DB_ID keeps the PathID, so schedule items can be matched to the template below.
                path.DB_ID = group.Key;
                // Starts at 1 because row 0 was used for the path name and number and is not a
                // track of the path.
                for (j = 1; j < tempPaths.Count; j++) {
                    track = TrackByDescription(tempPaths[j].TrackID);
                    path.Add(new PathItem(path, track, tempPaths[j].isPlatform));
                }
                // Every matching item receives the same Path instance, so they all share one
                // template object.
                items = schedule.Find(path.DB_ID);
                foreach (TimeTableItem item in items)
                    item.Path = path;

                pathTemplates.Add(path);
            }

        }

        /// <summary>
        /// Places stabled trains, in track and position order, into the schedule when the session
        /// start falls inside both the row's period and its daily time window. Rows with missing or
        /// unknown physics, consist template or track throw. Rows outside their period or time
        /// window, or whose link target is not in the schedule, are skipped without error.
        /// </summary>
        private void LoadStabledTrains(DBXFer transfer) {
            // load the stabled trains and place each valid one into the schedule
            OleDbDataReader stabledTrainReader = transfer.Command("SELECT * FROM StabledTrains ORDER BY TrackID ASC, TrackPosition ASC");
            while (stabledTrainReader.Read()) {
                ScenarioExistingConsist stabledTrain = new ScenarioExistingConsist();
                DateTime stabledStart = DateTime.MinValue, stabledEnd = DateTime.MinValue;
                bool staffed = false;
                int startAtMovementOrder = 0;

                bool timeValid = true;
                // -1 means no link. A null LinkToTrainID leaves it at -1, so the link checks
                // further down do not apply.
                int intLinkToTrainID = -1;

                try {
                    if (!stabledTrainReader.IsDBNull(stabledTrainReader.GetOrdinal("TrainID")))
                        stabledTrain.ID = stabledTrainReader.GetString(stabledTrainReader.GetOrdinal("TrainID"));
                    else throw new TimeTableException("Field 'TrainID' cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch {
                    throw new TimeTableException("Field 'TrainID' not found in table 'StabledTrains'", TimeTableException.Type.MissingField);
                }

                try {
                    if (!stabledTrainReader.IsDBNull(stabledTrainReader.GetOrdinal("LinkToTrainID")))
                        intLinkToTrainID = stabledTrainReader.GetInt32(stabledTrainReader.GetOrdinal("LinkToTrainID"));
                }
                catch
                {
                    throw new TimeTableException("Field 'TrainID' not found in table 'StabledTrains'", TimeTableException.Type.MissingField);
                }

                try {
                    if (!stabledTrainReader.IsDBNull(stabledTrainReader.GetOrdinal("PhysicsID")))
                        stabledTrain.physics = stabledTrainReader.GetInt32(stabledTrainReader.GetOrdinal("PhysicsID"));
                    else throw new TimeTableException("Field 'PhysicsID' cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch {
                    throw new TimeTableException("Field 'PhysicsID' not found in table 'StabledTrains'", TimeTableException.Type.MissingField);
                }

                try {
                    if (!stabledTrainReader.IsDBNull(stabledTrainReader.GetOrdinal("ConsistTemplateID")))
                        stabledTrain.consistTemplate = stabledTrainReader.GetInt32(stabledTrainReader.GetOrdinal("ConsistTemplateID"));
                    else throw new TimeTableException("Field 'ConsistTemplateID' cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch {
                    throw new TimeTableException("Field 'ConsistTemplateID' not found in table 'StabledTrains'", TimeTableException.Type.MissingField);
                }

                try {
                    // The stored integer is cast straight to the Direction enum, and Right is
                    // handled below by mirroring the position.
                    if (!stabledTrainReader.IsDBNull(stabledTrainReader.GetOrdinal("Direction")))
                        stabledTrain.direction = (SimpleSignals.Vehicles.Direction)stabledTrainReader.GetInt32(stabledTrainReader.GetOrdinal("Direction"));
                    else throw new TimeTableException("Field 'Direction' cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch {
                    throw new TimeTableException("Field 'Direction' not found in table 'StabledTrains'", TimeTableException.Type.MissingField);
                }
                try {
                    if (!stabledTrainReader.IsDBNull(stabledTrainReader.GetOrdinal("TrackID"))) {
                        // Only one track is recorded, and tracks[0] is used below for validation,
                        // placement and the notepad entry.
                        stabledTrain.tracks = new List<string>();
                        stabledTrain.tracks.Add(stabledTrainReader.GetString(stabledTrainReader.GetOrdinal("TrackID")));
                    }
                    else throw new TimeTableException("Field 'TrackID' cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch {
                    throw new TimeTableException("Field 'TrackID' not found in table 'StabledTrains'", TimeTableException.Type.MissingField);
                }
                try {
                    if (!stabledTrainReader.IsDBNull(stabledTrainReader.GetOrdinal("TrackPosition")))
                        stabledTrain.distance = stabledTrainReader.GetDouble(stabledTrainReader.GetOrdinal("TrackPosition"));
                    else throw new TimeTableException("Field 'TrackPosition' cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch {
                    throw new TimeTableException("Field 'TrackPosition' not found in table 'StabledTrains'", TimeTableException.Type.MissingField);
                }
                try {
                    if (!stabledTrainReader.IsDBNull(stabledTrainReader.GetOrdinal("IsStaffed")))
                        staffed = stabledTrainReader.GetBoolean(stabledTrainReader.GetOrdinal("IsStaffed"));
                    else throw new TimeTableException("Field 'IsStaffed' cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch {
                    throw new TimeTableException("Field 'IsStaffed' not found in table 'Vehicles'", TimeTableException.Type.MissingField);
                }
                try {
                    // Optional. A null value leaves startAtMovementOrder at 0, so no orders are
                    // dropped.
                    if (!stabledTrainReader.IsDBNull(stabledTrainReader.GetOrdinal("StartAtMovementOrder")))
                        startAtMovementOrder = stabledTrainReader.GetInt32(stabledTrainReader.GetOrdinal("StartAtMovementOrder"));
                }
                catch (Exception e) {
                    throw new TimeTableException("Field 'StartAtMovementOrder' not found in table 'StabledTrains'" + e.ToString(), TimeTableException.Type.MissingField);
                }
                try {
                    // Only the time of day of StartTime and EndTime is used. Their date parts are
                    // replaced by the session start date further down.
                    if (!stabledTrainReader.IsDBNull(stabledTrainReader.GetOrdinal("StartTime")))
                        stabledStart = stabledTrainReader.GetDateTime(stabledTrainReader.GetOrdinal("StartTime"));
                    else throw new TimeTableException("Field 'StartTime' cannot have a null value.", TimeTableException.Type.MissingData);

                }
                catch {
                    throw new TimeTableException("Field 'StartTime' not found in table 'StabledTrains'", TimeTableException.Type.MissingField);
                }
                try {
                    if (!stabledTrainReader.IsDBNull(stabledTrainReader.GetOrdinal("EndTime")))
                        stabledEnd = stabledTrainReader.GetDateTime(stabledTrainReader.GetOrdinal("EndTime"));
                    else throw new TimeTableException("Field 'EndTime' cannot have a null value.", TimeTableException.Type.MissingData);

                }
                catch {
                    throw new TimeTableException("Field 'EndTime' not found in table 'StabledTrains'", TimeTableException.Type.MissingField);
                }

                try {
                    // Missing PeriodStart and PeriodEnd default to MinValue and MaxValue, so an
                    // open period always passes.
                    DateTime Restrictionstart = DateTime.MinValue, Restrictionsend = DateTime.MaxValue, endDateTime;
                    if (!stabledTrainReader.IsDBNull(stabledTrainReader.GetOrdinal("PeriodStart")))
                        Restrictionstart = stabledTrainReader.GetDateTime(stabledTrainReader.GetOrdinal("PeriodStart"));

                    if (!stabledTrainReader.IsDBNull(stabledTrainReader.GetOrdinal("PeriodEnd")))
                        Restrictionsend = stabledTrainReader.GetDateTime(stabledTrainReader.GetOrdinal("PeriodEnd"));

                    endDateTime = Restrictionsend;
                    // A day is added so the end date counts in full. For example, a PeriodEnd at
                    // midnight of some day still accepts a session that starts in the evening of
                    // that day. MaxValue is left alone because adding to it would overflow.
                    if (Restrictionsend < DateTime.MaxValue)
                        endDateTime = endDateTime.AddDays(1.0);

                    if ((this.timer.StartTime < Restrictionstart) || (this.timer.StartTime > endDateTime))
                        timeValid = false;

                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'PeriodStart' or 'PeriodEnd' not found in table 'MovementOrders'", TimeTableException.Type.MissingField);
                }
                bool isValid = true;
                string errors = "";
                // The three reference checks build up all problems in errors, so one exception can
                // report several bad IDs for the row.
                if (!consistList.HasPhysics(stabledTrain.physics)) {
                    isValid = false;
                    errors += "Physics ID '" + stabledTrain.physics + "' not found!\r\n";
                }
                if (!consistTemplates.ContainsKey(stabledTrain.consistTemplate)) {
                    isValid = false;
                    errors += "ConsistTemplate ID '" + stabledTrain.consistTemplate + "' not found!\r\n";
                }
                if (TrackByDescription(stabledTrain.tracks[0]) == null) {
                    isValid = false;
                    errors += "Track ID '" + stabledTrain.tracks[0] + "' not found!\r\n";
                }

                // Rebases both times onto the session start date. For example, with a StartTime of
                // 05:00 and an EndTime of 23:00, a session starting at 06:00 falls between them.
                stabledStart = this.timer.StartTime.Date + stabledStart.TimeOfDay;
                stabledEnd = this.timer.StartTime.Date + stabledEnd.TimeOfDay;
                stabledTrain.Unstaffed = !staffed;
                stabledTrain.type = "--";

                bool linkIsValid = true;
                // A missing link target makes the row skip quietly rather than throw, because
                // isValid stays true.
                TimeTableItem currentTTItem = schedule.FindItem(intLinkToTrainID);

                if ((intLinkToTrainID >= 0) && (currentTTItem == null))
                {
                    linkIsValid = false;
                }
                else if ((intLinkToTrainID >= 0) && (currentTTItem.MinutesDelayed > STABLED_TRAIN_LINK_MAX_DELAY) && ((stabledTrain.ID).StartsWith(DELAYED_LINKED_RENAME_TEXT, true, System.Globalization.CultureInfo.InvariantCulture)))
                {
                    RollingStockList stock = schedule.GetVehicles(stabledTrain);
                    if (stock.CarCount == 1)
                        stabledTrain.ID = stock[0].Description;
                    else
                        stabledTrain.ID = stock[0].Description + " +" + (stock.CarCount - 1);
                }

                if (isValid && timeValid && linkIsValid) {
                    // Both bounds are strict, so a session starting exactly at the stabled start
                    // or end time does not place the train.
                    if (timer.StartTime < stabledEnd && timer.StartTime > stabledStart) {

                        Track track = TrackByDescription(stabledTrain.tracks[0]);
                        // Floored from the position as read, before the Right mirroring below. The
                        // notepad entry therefore records the row's original position.
                        int distance = (int)Math.Floor(stabledTrain.distance);

                        if (stabledTrain.direction == SimpleSignals.Vehicles.Direction.Right) {
                            int catLength = consistTemplates[stabledTrain.consistTemplate].Length;
                            int trackLength = track.Length;
                            // Mirrors the position so it is measured from the other end of the
                            // track to the consist's near end. For example, a track of 500, a
                            // position of 100 and a consist of 80 give 320.
                            stabledTrain.distance = trackLength - stabledTrain.distance - catLength;
                        }

                        DateHelper.Day day = DateHelper.GetDayOfWeek(this.timer.Now);
                        // Orders come from today's timetable item for this train ID, or else from
                        // SoftOrders under the same ID, or else an empty list. The lookup uses the
                        // possibly renamed ID.
                        TimeTableItem ttItem = schedule.FindItem(stabledTrain.ID, day);
                        if (ttItem != null) {
                            stabledTrain.orders = new MovementOrderList(ttItem.Orders);
                        }
                        else if (SoftOrders.ContainsKey(stabledTrain.ID)) {
                            stabledTrain.orders = new MovementOrderList(SoftOrders[stabledTrain.ID]);
                        }
                        else {
                            stabledTrain.orders = new MovementOrderList();
                        }
                        // Drops the first startAtMovementOrder orders and stops early if the list
                        // empties. For example, with 5 orders and a value of 2, the train starts
                        // at the third order.
                        while (stabledTrain.orders.Count > 0 && startAtMovementOrder > 0) {
                            stabledTrain.orders.RemoveFirst();
                            startAtMovementOrder--;
                        }

                        // Platform, entry and exit, and destination data are copied only when a
                        // timetable item was found. A train using soft or empty orders leaves
                        // these fields as they were.
                        if (ttItem != null)
                        {
                            stabledTrain.rawUnvisitedPlatformData = ttItem.RawPlatformDataString;

                            stabledTrain.StartNX = ttItem.Start_NX;
                            stabledTrain.EndNX = ttItem.End_NX;
                            stabledTrain.destination = ttItem.Destination;
                        }

                        schedule.PlaceExistingTrain(stabledTrain);

                        // NotePadData holds one list of stabled entries per track, and the list is
                        // created when the track is first seen.
                        if (!consistList.NotePadData.ContainsKey(track))
                            consistList.NotePadData.Add(track, new List<ConsistList.StabledInfo>());

                        consistList.NotePadData[track].Add(
                            new ConsistList.StabledInfo(track, distance, stabledTrain.ID));
                    }
                }
                else if (!isValid) {
                    throw new TimeTableException("Error loading StabledTrains data.  Details:" + errors, TimeTableException.Type.IncorrectData);
                }
            }
        }

        /// <summary>
        /// Reads SpareTrains rows into stackHelpers, grouped by StackID. Each stack keeps its
        /// helpers in the order the rows were read, and the same stack ID can appear on many rows.
        /// </summary>
        private void LoadStackHelpers(DBXFer transfer) {
            stackHelpers = new Dictionary<string, List<StackHelper>>();
            OleDbDataReader stackHelperReader = transfer.Command("SELECT * FROM SpareTrains");
            while (stackHelperReader.Read()) {
                string stack = "";
                int consist = -1;
                string description = "";
                int likelyhood = -1;
                int physics = -1;

                try {
                    if (!stackHelperReader.IsDBNull(stackHelperReader.GetOrdinal("StackID")))
                        stack = stackHelperReader.GetString(stackHelperReader.GetOrdinal("StackID"));
                    else throw new TimeTableException("Field 'StackID' cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch {
                    throw new TimeTableException("Field 'StackID' not found in table 'SpareTrains'", TimeTableException.Type.MissingField);
                }
                try {
                    if (!stackHelperReader.IsDBNull(stackHelperReader.GetOrdinal("PhysicsTemplateID")))
                        physics = stackHelperReader.GetInt32(stackHelperReader.GetOrdinal("PhysicsTemplateID"));
                    else throw new TimeTableException("Field 'PhysicsTemplateID' cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch {
                    throw new TimeTableException("Field 'PhysicsTemplateID' not found in table 'SpareTrains'", TimeTableException.Type.MissingField);
                }
                try {
                    if (!stackHelperReader.IsDBNull(stackHelperReader.GetOrdinal("ConsistTemplateID"))) {
                        consist = stackHelperReader.GetInt32(stackHelperReader.GetOrdinal("ConsistTemplateID"));
                        // The consist template must already be loaded. Because the enclosing bare
                        // catch replaces every exception, an unknown template surfaces as the
                        // MissingField 'not found' message.
                        if (!consistTemplates.ContainsKey(consist))
                            throw new TimeTableException("Field 'ConsistTemplateID' has an unknown consist template value.", TimeTableException.Type.IncorrectData);
                    }
                    else throw new TimeTableException("Field 'ConsistTemplate' cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch {
                    throw new TimeTableException("Field 'ConsistTemplate' not found in table 'SpareTrains'", TimeTableException.Type.MissingField);
                }
                try {
                    if (!stackHelperReader.IsDBNull(stackHelperReader.GetOrdinal("SpareTrainDescription")))
                        description = stackHelperReader.GetString(stackHelperReader.GetOrdinal("SpareTrainDescription"));
                    else throw new TimeTableException("Field 'SpareTrainDescription' cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch {
                    throw new TimeTableException("Field 'SpareTrainDescription' not found in table 'SpareTrains'", TimeTableException.Type.MissingField);
                }
                try {
                    if (!stackHelperReader.IsDBNull(stackHelperReader.GetOrdinal("ChanceOfAvailability"))) {
                        likelyhood = stackHelperReader.GetInt32(stackHelperReader.GetOrdinal("ChanceOfAvailability"));
                        // Accepted range is 0 to POORVISIBILITYMAXAT100 inclusive. As above, an
                        // out-of-range value is reported through the enclosing catch's
                        // MissingField message.
                        if (likelyhood < 0 || likelyhood > POORVISIBILITYMAXAT100)
                            throw new TimeTableException("Field 'ChanceOfAvailability' value must be between 0 and 100, inclusive.", TimeTableException.Type.IncorrectData);
                    }
                    else throw new TimeTableException("Field 'ChanceOfAvailability' cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch {
                    throw new TimeTableException("Field 'ChanceOfAvailability' not found in table 'SpareTrains'", TimeTableException.Type.MissingField);
                }
                StackHelper helper = new StackHelper();
                helper.ChanceOfAvailability = likelyhood;
                helper.ConsistTemplate = consist;
                helper.PhysicsTemplateID = physics;
                helper.SpareTrainDescription = description;
                // The first helper for a stack creates its list, and later ones with the same
                // StackID are appended.
                if (!stackHelpers.ContainsKey(stack))
                    stackHelpers.Add(stack, new List<StackHelper>());
                stackHelpers[stack].Add(helper);
            }
        }
        #endregion
    }
}
