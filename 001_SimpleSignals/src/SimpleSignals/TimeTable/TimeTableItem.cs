/*
 * Holds one scheduled train's timetable entry together with its runtime spawning, delay and
 * authorization state. Platform stops arrive as a comma-separated string, which
 * ParseRawPlatformData turns into PlatformItem entries by matching them against the simulation's
 * platforms and then sorting them by SortingTime. PlatformStopSetDate and ComputeReferenceDate
 * later move those stops onto another date while keeping their times of day. Save and Load copy
 * the persisted fields to and from a TimeTableItemData record, turning track lists into
 * descriptions and back through the Sim. The Sim reference given at construction is needed for
 * parsing and loading, and Unload drops it along with the other references.
 */
using System;
using System.Collections.Generic;

using SimpleSignals.Infrastructure;
using SimpleSignals.Simulation;
using SimpleSignals.Vehicles;
using SimpleSignals.Serialization;
using SimpleSignals.MovementOrders;
using SimpleSignals.Prespawning;

namespace SimpleSignals.TimeTable
{
    /// <summary>
    /// This class holds all information about one scheduled train. Items are read in via the train schedule manager.
    /// </summary>
    public class TimeTableItem
    {
        /// <summary>
        /// Marks a missing arrival or departure in the raw platform data. A field equal to it
        /// leaves that time at DateTime.MaxValue, which later decides the stop type.
        /// </summary>
        private const string EMPTY_TIME = "--:--";

        private string origin;
        private string destination;
        private string entryPoint;
        private DateTime entryPoint_time;
        private string start_nx;
        private string end_nx;
        private bool monday;
        private bool tuesday;
        private bool wednesday;
        private bool thursday;
        private bool friday;
        private bool saturday;
        private bool sunday;
        private bool fac;
        private short speed;
        private string trainType;
        private int dbID = -1; // this starts out as an invalid ID
        private string train_id;
        private double platformDistance = 0;
        /// <summary>
        /// Holds the last raw stop string handed to ParsePlatformStop, and is never null after that
        /// call. Save and Load carry it unchanged, so the original text survives a reload.
        /// </summary>
        public string RawPlatformDataString = "";
        private int consistTemplate;
        private string[] extraOrdinaryTracks;
        private Vehicles.Direction extraOrdinaryDirection;
        private string trainInstructions;

        private bool stale;
        private bool spawned;

        public DateTime PeriodStart
        {
            get { return periodStart; }
            set { periodStart = value; }
        }

        public DateTime PeriodEnd
        {
            get { return periodEnd; }
            set { periodEnd = value; }
        }

        public int ConsistTemplate
        {
            get { return consistTemplate; }
            set { consistTemplate = value; }
        }

        public MovementOrderList Orders
        {
            get { return orders; }
            set { orders = value; }
        }

        public bool ExtraAnnounced
        {
            get { return extraAnnounced; }
            set { extraAnnounced = value; }
        }

        public bool AuthCallInProgress
        {
            get { return authCallInProgress; }
            set { authCallInProgress = value; }
        }

        public bool AuthCalledOnce
        {
            get { return authCalledOnce; }
            set { authCalledOnce = value; }
        }

        public bool Authorized
        {
            get { return authorized; }
            set { authorized = value; }
        }

        /// <summary>
        /// Delayed follows the sign of the value: for example, 2.5 sets it, while 0 or -1 clears
        /// it.
        /// </summary>
        public double MinutesDelayed
        {
            get { return minutesDelayed; }
            set
            {
                minutesDelayed = value;
                if (value > 0) Delayed = true;
                else Delayed = false;
            }
        }

        public bool CouldNotSpawn
        {
            get { return couldNotSpawn; }
            set { couldNotSpawn = value; }
        }

        public bool DelayAnnounced
        {
            get { return delayAnnounced; }
            set { delayAnnounced = value; }
        }

        public DateTime NextSpawnAttempt
        {
            get { return nextSpawnAttempt; }
            set { nextSpawnAttempt = value; }
        }

        public bool Stale
        {
            get { return stale; }
            set { stale = value; }
        }

        public bool Spawned
        {
            get { return spawned; }
            set { spawned = value; }
        }
        
        public bool Extra
        {
            get { return extra; }
            set { extra = value; }
        }

#region Attributes

        bool extra;
        /// <summary>
        /// Supplies the platform list for parsing and the track lookup used on Load. It is null
        /// after Unload.
        /// </summary>
        Simulation.Sim simulation;
        bool delayed;
        int trainModel;
        DateTime expected;
        int spawnAttempts;
        bool dirChangeRequested;
        bool altRequested;
        string originalEntryPoint;
        bool isEngineeringTrain;
        string headedTowards;
        List<Track> attemptedTracks;
        List<PlatformItem> platformStops;
        Path path;

        DateTime periodStart;
        DateTime periodEnd;
        MovementOrderList orders;

        bool extraAnnounced;
        bool authCallInProgress;
        bool authCalledOnce;
        bool authorized;
        double minutesDelayed;
        bool couldNotSpawn;
        bool delayAnnounced;
        DateTime nextSpawnAttempt;
        int pathTemplateID = -1;        // this starts out, invalid
#endregion

#region Class Functions

        /// <summary>
        /// Builds a fresh schedule entry from another item, taking over the timetable data, days,
        /// speed, type, consist, model, extraordinary route and instructions. FAC is forced off and
        /// DB_ID becomes -1. Fields not assigned here, such as orders, period dates, path, delay
        /// and authorization flags and spawn counters, keep their defaults.
        /// </summary>
        public TimeTableItem(TimeTableItem toCopy)
        {
            // Starts from DateTime.MinValue rather than taking over the source's retry time.
            this.NextSpawnAttempt = DateTime.MinValue;
            this.origin             = toCopy.origin;
            this.destination        = toCopy.destination;
            this.entryPoint         = toCopy.entryPoint;
            // Taken from the copied entry point, not from the source's own originalEntryPoint, so
            // whatever entry point the source currently has becomes the copy's original.
            this.originalEntryPoint = this.entryPoint;
            this.entryPoint_time    = toCopy.entryPoint_time;
            this.start_nx           = toCopy.start_nx;
            this.end_nx             = toCopy.end_nx;
            this.monday             = toCopy.monday;
            this.tuesday            = toCopy.tuesday;
            this.wednesday          = toCopy.wednesday;
            this.thursday           = toCopy.thursday;
            this.friday             = toCopy.friday;
            this.saturday           = toCopy.saturday;
            this.sunday             = toCopy.sunday;
            this.FAC                = false;
            this.speed              = toCopy.speed;
            this.trainType          = toCopy.trainType;
            this.train_id           = toCopy.train_id;
            this.platformDistance   = toCopy.platformDistance;
            this.consistTemplate    = toCopy.ConsistTemplate;
            this.extraOrdinaryDirection = toCopy.extraOrdinaryDirection;
            // Only the array reference is copied, so both items share the same track-name array.
            this.extraOrdinaryTracks    = toCopy.extraOrdinaryTracks;

            DB_ID                   = (-1);

            this.headedTowards = toCopy.HeadedTowards;
            this.trainModel = toCopy.trainModel;

            // The Sim reference is shared, not cloned.
            this.simulation = toCopy.simulation;
            
            // Each stop is rebuilt as a new PlatformItem from the source's platform, times and
            // stop type, so later date changes to the copy's stops leave the source's stops alone.
            // If the source has no stop list, the copy's PlatformStops stays null.
            if (toCopy.PlatformStops != null)
            {
                PlatformStops = new List<PlatformItem>();

                foreach (PlatformItem item in toCopy.platformStops)
                {
                    PlatformStops.Add(new PlatformItem(item.Platform, item.Arrive, item.Depart, item.StopType));
                }
            }

            TrainInstructions = toCopy.trainInstructions;
        }

        /// <summary>
        /// Starts with an empty stop list and a DB_ID of -1, ready for ParsePlatformStop or Load.
        /// </summary>
        public TimeTableItem(Sim simulation)
        {
            this.NextSpawnAttempt = DateTime.MinValue;
            this.simulation = simulation;            
            PlatformStops = new List<PlatformItem>();
        }

        /// <summary>
        /// Empties the collections in place and drops the string, path and Sim references. Value
        /// fields such as times, flags and IDs keep their values, but parsing and loading need the
        /// Sim and so can't follow this call.
        /// </summary>
        public void Unload()
        {
            if (attemptedTracks != null)
                attemptedTracks.Clear();

            destination = null;
            end_nx = null;
            entryPoint = null;
            extraOrdinaryTracks = null;
            headedTowards = null;
            if (orders != null)
                orders.Clear();
            origin = null;
            originalEntryPoint = null;
            path = null;
            if (platformStops != null)
                platformStops.Clear();
            simulation = null;
            start_nx = null;
            train_id = null;
        }

        public override string ToString()
        {
            // Writes the train ID and entry point, then the entry date and time in the current
            // culture's short formats, all inside braces.
            return "{ " + this.Train_ID + " " + this.EntryPoint + " " + this.EntryPoint_time.ToShortDateString() + " " + this.EntryPoint_time.ToShortTimeString() + " }";
        }

        #region Variable Access

        public int DB_ID
        {
            get { return dbID; }
            set { dbID = value; }
        }

        public bool Delayed
        {
            get { return delayed; }
            set { delayed = value; }
        }

        public int TrainModel
        {
            get { return trainModel; }
            set { trainModel = value; }
        }

        public double PlatformDistance
        {
            get { return platformDistance; }
            set { platformDistance = value; }
        }

        public DateTime ExpectedTime
        {
            get { return expected; }
            set { expected = value; }
        }
        
        public short Speed
        {
            get { return speed; }
            set { speed = value; }
        }

        public string Train_Type
        {
            get { return trainType; }
            set { trainType = value; }
        }

        public string Train_ID
        {
            get { return train_id; }
            set { train_id = value; }
        }

        public bool DirChangeRequested
        {
            get { return dirChangeRequested; }
            set { dirChangeRequested = value; }
        }

        public bool AltRequested
        {
            get { return altRequested; }
            set { altRequested = value; }
        }

        public int SpawnAttempts
        {
            get { return spawnAttempts; }
            set { spawnAttempts = value; }
        }

        public string OriginalEntryPoint
        {
            get { return originalEntryPoint; }
            set { originalEntryPoint = value; }
        }

        public string EntryPoint
        {
            get { return entryPoint; }
            set { entryPoint = value; }
        }

        public DateTime EntryPoint_time
        {
            get { return entryPoint_time; }
            set { entryPoint_time = value; }
        }

        public string Origin
        {
            get { return origin; }
            set { origin = value; }
        }

        public string Destination
        {
            get { return destination; }
            set { destination = value; }
        }

        public string Start_NX
        {
            get { return start_nx; }
            set { start_nx = value; }
        }

        public string End_NX
        {
            get { return end_nx; }
            set { end_nx = value; }
        }

        public bool Monday
        {
            get { return monday; }
            set { monday = value; }
        }

        public bool Tuesday
        {
            get { return tuesday; }
            set { tuesday = value; }
        }

        public bool Wednesday
        {
            get { return wednesday; }
            set { wednesday = value; }
        }

        public bool Thursday
        {
            get { return thursday; }
            set { thursday = value; }
        }

        public bool Friday
        {
            get { return friday; }
            set { friday = value; }
        }

        public bool Saturday
        {
            get { return saturday; }
            set { saturday = value; }
        }

        public bool Sunday
        {
            get { return sunday; }
            set { sunday = value; }
        }


        public bool FAC
        {
            get { return fac; }
            set { fac = value; }
        }

        public bool IsEngineeringTrain
        {
            get { return isEngineeringTrain; }
            set { isEngineeringTrain = value; }
        }

        public string HeadedTowards
        {
            get { return headedTowards; }
            set { headedTowards = value; }
        }

        public Vehicles.Direction ExtraOrdinaryDirection
        {
            get { return extraOrdinaryDirection; }
            set { extraOrdinaryDirection = value; }
        }

        public string[] ExtraOrdinaryTracks
        {
            get { return extraOrdinaryTracks; }
            set { extraOrdinaryTracks = value; }
        }

        public string TrainInstructions
        {
            get { return trainInstructions; }
            set { trainInstructions = value; }
        }

        /// <summary>
        /// Created on first read, so callers can add to it without a null check. Save turns it into
        /// track descriptions, and Load rebuilds it from them.
        /// </summary>
        public List<Track> AttemptedTracks
        {
            get
            {
                if (attemptedTracks == null)
                    attemptedTracks = new List<Track>();

                return attemptedTracks;
            }
        }

        public List<PlatformItem> PlatformStops
        {
            get { return platformStops; }
            set { platformStops = value; }
        }

        public Path Path
        {
            get { return path; }
            set { path = value; }
        }

        public int PathTemplateID
        {
            get
            {
                return pathTemplateID;
            }
            set
            {
                pathTemplateID = value;
            }
        }

#endregion

        /// <summary>
        /// Retreives stop list
        /// </summary>
        /// <returns></returns>
        public PlatformItem[] GetPlatformStops()
        {
            // Builds a new array sized to the current count, so adding or removing entries in the
            // result leaves PlatformStops unchanged. Reading Count throws if the list is null.
            PlatformItem[] itemCopyArray = new PlatformItem[PlatformStops.Count];
            PlatformStops.CopyTo(itemCopyArray);
            return itemCopyArray;
        }

        /// <summary>
        /// Set the dates of the given platform stops to be the date supplied, keeping their times of day.
        /// A departure that falls before its arrival is moved to the next day, for example
        /// a train may arrive at 23:50 and depart at 00:10.
        /// </summary>
        /// <param name="date">The date fragment for each stop</param>
        /// <param name="platformItems">The platform stops to update</param>
        public static void PlatformStopSetDate(DateTime date, PlatformItem[] platformItems)
        {
            for (int i = 0; i < platformItems.Length; i++)
            {
                PlatformItem item = platformItems[i];

                // Only the times that the stop type says are present get re-dated, and a stop of
                // type None is left as it is.
                if (item.StopType == PlatformItem.PlatformStopType.ArriveDepart)
                {
                    // Keeps only the time of day of each stored value. If date also carries a time
                    // of day, that time is added on top.
                    item.Arrive = date + item.Arrive.TimeOfDay;
                    item.Depart = date + item.Depart.TimeOfDay;

                    // always increments to next day
                    if (item.Depart < item.Arrive)
                    {
                        DateTime nextDay = item.Depart;
                        item.Depart = nextDay.AddDays(1.0);
                    }
                }
                else if (item.StopType == PlatformItem.PlatformStopType.ArriveOnly)
                {
                    item.Arrive = date + item.Arrive.TimeOfDay;
                }
                else if (item.StopType == PlatformItem.PlatformStopType.DepartOnly)
                {
                    item.Depart = date + item.Depart.TimeOfDay;
                }
            }
        }

        internal void ParsePlatformStop(string rawPlatformData)
        {
            // Appends to platformStops rather than replacing it, and uses ExpectedTime, not the
            // entry point time, as the date the parsed stops fall on. A null string is stored as
            // empty, which adds no stops but still re-sorts the list.
            RawPlatformDataString = rawPlatformData == null ? "" : rawPlatformData;           
            ParseRawPlatformData(RawPlatformDataString, platformStops, ExpectedTime, simulation);
        }

        /// <summary>Parses the platform data for arriving/departing stops</summary>
        /// <param name="rawPlatformData">The raw data (as from the db, should contain 4 entries per platform stop</param>
        /// <param name="PlatformStops">The collection the platform stops are added to, sorted by earliest time</param>
        public static void ParseRawPlatformData(string rawPlatformData, List<PlatformItem> PlatformStops, DateTime entryPoint_time, Sim simulation)
        {
            if (!String.IsNullOrEmpty(rawPlatformData))
            {
                char[] separater = new char[1] { ',' };
                // Each stop takes four comma-separated fields: station name, platform number,
                // arrival and departure. The loop reads four at a time, so the field count must be
                // a multiple of four, and the number field must parse as an integer or
                // Convert.ToInt32 throws.
                String[] splitString = rawPlatformData.Split(separater);

                for (int loop = 0; loop < splitString.Length; loop += 4)
                {
                    string sStation = splitString[loop].Trim();
                    string sPlatform = splitString[loop + 1].Trim();
                    string arrive = splitString[loop + 2].Trim();
                    string depart = splitString[loop + 3].Trim();

                    int platformNum = Convert.ToInt32(sPlatform);

                    // Both stop dates start from the reference date's day, and MaxValue stands for
                    // an absent time until the end.
                    DateTime stationDateTimeKey = entryPoint_time; 
                    DateTime departDateTimeKey = entryPoint_time; 
                    DateTime arriveDateTimeKey = DateTime.MaxValue;
                    DateTime departTime = DateTime.MaxValue;

                    if (arrive != EMPTY_TIME)
                    {
                        // DateTime.Parse of a bare time such as "14:20" gives that time on the
                        // current day, and only its TimeOfDay is used below.
                        arriveDateTimeKey = DateTime.Parse(arrive);
                    }

                    if (depart != EMPTY_TIME)
                    {
                        departTime = DateTime.Parse(depart);
                    }

                    // A departure before the arrival means the stop spans midnight, so the
                    // departure date is set one day after the reference date, which needs both
                    // times to be present. For example, an arrival at 23:58 and a departure at
                    // 00:02 give an arrival at 23:58 on the reference date and a departure at
                    // 00:02 on the next day.
                    if (departTime < arriveDateTimeKey && depart != EMPTY_TIME && arrive != EMPTY_TIME)
                    {
                        departDateTimeKey = departDateTimeKey.AddDays(1);
                    }

                    if (arrive != EMPTY_TIME)
                    {
                        // Re-dates each present time to its key day while keeping its time of day.
                        // Absent times stay at MaxValue.
                        arriveDateTimeKey = stationDateTimeKey.Date + arriveDateTimeKey.TimeOfDay;
                    }

                    if (depart != EMPTY_TIME)
                    {
                        departTime = departDateTimeKey.Date + departTime.TimeOfDay;
                    }

                    // Station names are compared without regard to case through ToLower, and the
                    // platform number must also match. The first match wins, and a stop with no
                    // matching platform is dropped without an error.
                    foreach (Platform platformItem in simulation.platforms)
                    {
                        if (platformItem.Station.ToLower() == sStation.ToLower() && platformItem.Number == platformNum)
                        {
                            PlatformItem.PlatformStopType stopType = PlatformItem.PlatformStopType.None;

                            // The stop type follows which times are present. With neither time
                            // present, the stop is still added, with type None.
                            if (arriveDateTimeKey < DateTime.MaxValue && departTime < DateTime.MaxValue)
                            {
                                stopType = PlatformItem.PlatformStopType.ArriveDepart;
                            }
                            else if (departTime < DateTime.MaxValue)
                            {
                                stopType = PlatformItem.PlatformStopType.DepartOnly;
                            }
                            else if (arriveDateTimeKey < DateTime.MaxValue)
                            {
                                stopType = PlatformItem.PlatformStopType.ArriveOnly;
                            }

                            PlatformStops.Add(new PlatformItem(platformItem, arriveDateTimeKey, departTime, stopType));

                            break;
                        }
                    }
                }
            }

            // sort list by which arrive order
            PlatformStops.Sort(CompareByArriveDepartTime);
        }

        /// <summary>
        /// Orders items by their SortingTime. List.Sort isn't stable, so stops with equal sorting
        /// times may end up in either order.
        /// </summary>
        private static int CompareByArriveDepartTime(PlatformItem a, PlatformItem b)
        {
            return a.SortingTime.CompareTo(b.SortingTime);
        }

        /// <summary>
        /// Moves each present time onto ExpectedTime's date by adding the whole-day difference and
        /// keeping the time of day. For example, an arrival two days before ExpectedTime's date
        /// gets AddDays(2), and one a day after gets AddDays(-1). Arrival and departure are shifted
        /// separately.
        /// </summary>
        internal static void ComputeReferenceDate(DateTime ExpectedTime, PlatformItem item)
        {
            if (item.HasArrivalTime)
            {
                TimeSpan diff = ExpectedTime.Date - item.Arrive.Date;
                item.Arrive = item.Arrive.AddDays(diff.Days);
            }

            if (item.HasDepartureTime)
            {
                TimeSpan diff = ExpectedTime.Date - item.Depart.Date;
                item.Depart = item.Depart.AddDays(diff.Days);
            }
        }

        /// <summary>
        /// Returns all stops whose platform belongs to the named station, or an empty list when
        /// none match. The name compare uses ==, so it is case-sensitive, unlike the match in
        /// ParseRawPlatformData.
        /// </summary>
        internal List<PlatformItem> Stops(string location)
        {
            return platformStops.FindAll(delegate(PlatformItem pItem)
            {
                return pItem.Platform.Station == location;
            });
        }

        /// <summary>
        /// A null input gives an empty list. Each track is stored by its Description, which
        /// ToTrackList uses to look the track back up.
        /// </summary>
        internal List<string> ToStringList(List<Track> tracks)
        {
            List<string> trackStrs = new List<string>();
            if (tracks != null)
            {
                foreach (Track track in tracks)
                {
                    trackStrs.Add(track.Description);
                }
            }
            return trackStrs;
        }

        /// <summary>
        /// Each description is resolved through the Sim's TrackByDescription, so simulation must be
        /// set, and whatever that lookup returns is added. A null input gives an empty list.
        /// </summary>
        internal List<Track> ToTrackList(List<string> trackStr)
        {
            List<Track> tracks = new List<Track>();
            if (trackStr != null)
            {
                foreach (string track in trackStr)
                {
                    tracks.Add(simulation.TrackByDescription(track));
                }
            }
            return tracks;
        }

        /// <summary>
        /// Writes the persisted fields into the record passed by reference, but not the Sim
        /// reference or the path. Attempted tracks go out as descriptions, the direction as its int
        /// value, and missing orders as an empty list. Stops are written through
        /// Consist.SavePlatformStops.
        /// </summary>
        internal void Save(ref Serialization.SimLoadSave.TimeTableItemData data)
        {
            data.altRequested = altRequested;
            data.attemptedTracks = ToStringList(attemptedTracks);
            data.consistTemplate = consistTemplate;
            data.couldNotSpawn = couldNotSpawn;
            data.dbID = dbID;
            data.delayAnnounced = delayAnnounced;
            data.delayed = delayed;
            data.destination = destination;
            data.dirChangeRequested =  dirChangeRequested;
            data.end_nx = end_nx;
            data.entryPoint = entryPoint;
            data.entryPoint_time = entryPoint_time;
            data.expected = expected;
            data.extra = extra;
            data.extraAnnounced = extraAnnounced;
            data.extraOrdinaryDirection = (int)extraOrdinaryDirection;
            data.extraOrdinaryTracks = extraOrdinaryTracks;
            data.fac = fac;
            data.friday = friday;
            data.headedTowards = headedTowards;
            data.isEngineeringTrain = isEngineeringTrain;
            data.minutesDelayed = minutesDelayed;
            data.monday = monday;
            data.nextSpawnAttempt = nextSpawnAttempt;
            data.orders = orders != null ? orders.AsList : new List<MovementOrder>();
            data.origin = origin;
            data.originalEntryPoint = originalEntryPoint;
            data.pathTempalteID = pathTemplateID;
            data.periodEnd = periodEnd;
            data.periodStart = periodStart;
            Consist.SavePlatformStops(ref data.platformStops, platformStops);
            data.RawPlatformDataString = RawPlatformDataString;
            data.saturday = saturday;
            data.spawnAttempts = spawnAttempts;
            data.spawned = spawned;
            data.speed = speed;
            data.stale = stale;
            data.start_nx = start_nx;
            data.sunday = sunday;
            data.thursday = thursday;
            data.train_id = train_id;
            data.trainInstructions = trainInstructions;
            data.trainModel = trainModel;
            data.trainType = trainType;
            data.tuesday = tuesday;
            data.wednesday = wednesday;
            data.authorized = authorized;
            data.authCallinProgress = authCallInProgress;
            data.authCallOnce = authCalledOnce;
        }

        /// <summary>
        /// Reverses Save, and must run on an item that still holds its Sim, since the track lookup
        /// and Consist.LoadPlatformStops both use it. Orders always become a new MovementOrderList,
        /// and the int direction is cast back to the enum. minutesDelayed is written to its field
        /// directly, so Delayed comes from the saved value rather than from the setter.
        /// </summary>
        internal void Load(Serialization.SimLoadSave.TimeTableItemData data)
        {
            altRequested = data.altRequested;
            attemptedTracks = ToTrackList(data.attemptedTracks);
            consistTemplate = data.consistTemplate;
            couldNotSpawn = data.couldNotSpawn;
            dbID = data.dbID;
            delayAnnounced = data.delayAnnounced;
            delayed = data.delayed;
            destination = data.destination;
            dirChangeRequested = data.dirChangeRequested;
            end_nx = data.end_nx;
            entryPoint = data.entryPoint;
            entryPoint_time = data.entryPoint_time;
            expected = data.expected;
            extra = data.extra;
            extraAnnounced = data.extraAnnounced;
            extraOrdinaryDirection = (Vehicles.Direction)data.extraOrdinaryDirection;
            extraOrdinaryTracks = data.extraOrdinaryTracks;
            fac = data.fac;
            friday = data.friday;
            headedTowards = data.headedTowards;
            isEngineeringTrain = data.isEngineeringTrain;
            minutesDelayed = data.minutesDelayed;
            monday = data.monday;
            nextSpawnAttempt = data.nextSpawnAttempt;
            orders = new MovementOrderList(data.orders);
            origin = data.origin;
            originalEntryPoint = data.originalEntryPoint;
            pathTemplateID = data.pathTempalteID;
            periodEnd = data.periodEnd;
            periodStart = data.periodStart;
            Consist.LoadPlatformStops(data.platformStops, ref platformStops, simulation);
            RawPlatformDataString = data.RawPlatformDataString;
            saturday = data.saturday;
            spawnAttempts = data.spawnAttempts;
            spawned = data.spawned;
            speed = data.speed;
            stale = data.stale;
            start_nx = data.start_nx;
            sunday = data.sunday;
            thursday = data.thursday;
            train_id = data.train_id;
            trainInstructions = data.trainInstructions;
            trainModel = data.trainModel;
            trainType = data.trainType;
            tuesday = data.tuesday;
            wednesday = data.wednesday;
            authorized = data.authorized;
            authCalledOnce = data.authCallOnce;
            authCallInProgress = data.authCallinProgress;
        }


        //-------------------------------------------------------------------------

        #endregion
    }
}
