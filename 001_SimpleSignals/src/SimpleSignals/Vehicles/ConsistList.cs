using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SimpleSignals.Simulation;
using SimpleSignals.MovementOrders;
using SimpleSignals.Infrastructure;
using Common.Parsing;
using SimpleSignals.TimeTable;
using Common.Helpers;
using SimpleSignals.Comm;
using System.Windows.Forms;
using SimpleSignals.Serialization;

namespace SimpleSignals.Vehicles
{

    /// <summary>
    /// Registry and coordinator for every consist in one Sim. It owns the Guid-to-Consist table and
    /// the type-to-physics table, subscribes to each registered consist's onOrdersChange, and
    /// passes consist-level changes on to listeners through its events.
    /// </summary>
    [Serializable()]
    public class ConsistList
    {
        /// <summary>
        /// Placeholder destination given to a consist when no timetable item supplies a
        /// HeadedTowards value.
        /// </summary>
        public const string UNKNOWN_HEADED_TOWARDS = "***";

        private List<Common.Helpers.DelayedDelegate> toDoList = new List<DelayedDelegate>( );
        /// <summary>
        /// Per-track lists of stabled-train entries. This class only exposes the dictionary; it
        /// never reads or writes it.
        /// </summary>
        private Dictionary<Track, List<StabledInfo>> notepadData = new Dictionary<Track, List<StabledInfo>>( );

        /// <summary>
        /// Gives out the live list, not a copy, so whoever runs the queued delegates can also
        /// remove them.
        /// </summary>
        public List<DelayedDelegate> ToDoList
        {
            get
            {
                return this.toDoList;
            }
        }
        /// <summary>
        /// Gives out the live dictionary, not a copy.
        /// </summary>
        public Dictionary<Track, List<StabledInfo>> NotePadData
        {
            get
            {
                return this.notepadData;
            }
        }

        public event OnMovementOrdersChange onMovementOrdersChange;
        public event UICoupleUncouple onCoupleUncouple;
        public event OnPushToNoteForm onPushToNoteForm;
        public event OnConsistModeChange onConsistModeChange;
        public event OnConsistSetStationDepart onConsistSetStationDepart;
        public event OnConsistDepartStarted onConsistDepartStarted;

        /// <summary>
        /// Guid string to Consist. Add, AddExisting and Save all key on Consist.Guid, so Contains,
        /// WithID and Remove expect a Guid.
        /// </summary>
        private Hashtable consists;
        /// <summary>
        /// Train type ID to VehiclePhysics. Entries are added by Add(VehiclePhysics, int) and
        /// emptied only by Unload.
        /// </summary>
        private Dictionary<int, VehiclePhysics> consistPhysics;
        public Sim simulation;

        /// <summary>
        /// Uses the Dictionary indexer, so an ID that was never loaded throws KeyNotFoundException.
        /// Check HasPhysics first when the ID may be absent.
        /// </summary>
        public VehiclePhysics ConsistPhysics( int ID )
        {
            return consistPhysics[ ID ];
        }

        public bool HasPhysics( int ID )
        {
            return consistPhysics.ContainsKey( ID );
        }

        /// <summary>
        /// The first physics stored for an ID wins; later adds with the same ID are ignored without
        /// notice.
        /// </summary>
        public void Add( VehiclePhysics physics, int ID )
        {
            if ( !consistPhysics.ContainsKey( ID ) )
            {
                consistPhysics.Add( ID, physics );
            }
        }

        /// <summary>
        /// Both tables start empty. Physics must be loaded before a timetable lookup such as
        /// DoActualUnCouple's ConsistPhysics(TrainModel) can succeed.
        /// </summary>
        public ConsistList( Sim simulation )
        {
            this.simulation = simulation;
            consists = new Hashtable( );
            consistPhysics = new Dictionary<int, VehiclePhysics>( );
        }
        /// <summary>
        /// Returns null instead of throwing when the Guid is not registered.
        /// </summary>
        public Consist WithID( string ID )
        {
            Consist result = null;

            if ( consists.ContainsKey( ID ) )
            {
                result = ( Consist )consists[ ID ];
            }

            return result;
        }

        /// <summary>
        /// Two consists may couple when their facing vehicles carry the same coupler type, or when
        /// one carries General, and in both cases only if neither carries NoCoupler. For example,
        /// General with any other real type gives true, General with NoCoupler gives false, and
        /// NoCoupler with NoCoupler gives false.
        /// </summary>
        public bool CouplersMatch( Consist left, Consist right )
        {
            bool result = false;

            if ( CompareCouplers( left, right ) || IfGeneralCoupler( left, right ) )
            {
                result = true;
            }

            return result;

        }

        /// <summary>
        /// Accepts a General coupler on either side against anything except NoCoupler.
        /// </summary>
        private bool IfGeneralCoupler( Consist left, Consist right )
        {
            if ( CoupleSiteLeft( left ).Coupler == RollingStock.CouplerType.General || CoupleSiteRight( right ).Coupler == RollingStock.CouplerType.General )
            {
                if ( CoupleSiteLeft( left ).Coupler == RollingStock.CouplerType.NoCoupler || CoupleSiteRight( right ).Coupler == RollingStock.CouplerType.NoCoupler )
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Exact match of coupler types, with NoCoupler excluded even when both sides have it.
        /// </summary>
        private bool CompareCouplers( Consist left, Consist right )
        {
            if ( CoupleSiteLeft( left ).Coupler == CoupleSiteRight( right ).Coupler
                && CoupleSiteLeft( left ).Coupler != RollingStock.CouplerType.NoCoupler
                && CoupleSiteRight( right ).Coupler != RollingStock.CouplerType.NoCoupler )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Chooses the end vehicle by travel direction: Vehicles.Last when the consist heads Left,
        /// otherwise Vehicles.First.
        /// </summary>
        private RollingStock CoupleSiteLeft( Consist consist )
        {
            if ( consist.CurrentDirection == Direction.Left )
            {
                return consist.Vehicles.Last;
            }
            else
            {
                return consist.Vehicles.First;
            }
        }

        /// <summary>
        /// Mirror of CoupleSiteLeft: Vehicles.Last when heading Right, otherwise Vehicles.First.
        /// </summary>
        private RollingStock CoupleSiteRight( Consist consist )
        {
            if ( consist.CurrentDirection == Direction.Right )
            {
                return consist.Vehicles.Last;
            }
            else
            {
                return consist.Vehicles.First;
            }
        }

        /// <summary>
        /// Returns a snapshot array, so callers can iterate while consists are added or removed.
        /// The order follows Hashtable enumeration, which is not defined.
        /// </summary>
        public Consist[] ToArray( )
        {
            Consist[] result = new Consist[ consists.Count ];

            IEnumerator enu = consists.Values.GetEnumerator( );

            // The loop runs exactly Count times over the value enumerator, so the table must not
            // change during the copy.
            for ( int i = 0; i < consists.Count; i++ )
            {
                enu.MoveNext( );
                result[ i ] = enu.Current as Consist;
            }

            return result;
        }

        /// <summary>
        /// Gives out the live Hashtable; changes made through it skip the event wiring that Add and
        /// AddExisting perform.
        /// </summary>
        public Hashtable Consists
        {
            get
            {
                return consists;
            }
        }

        public bool Contains( string ID )
        {
            return consists.ContainsKey( ID );
        }
        /// <summary>
        /// Registers a newly spawned consist. Besides keying it by Guid, it marks its spawn track
        /// occupied, subscribes to its order changes, and seeds its On queue with that spawn track.
        /// A duplicate Guid is skipped entirely, so the spawn track is not occupied a second time.
        /// </summary>
        public void Add( Consist consist )
        {
            if ( !consists.ContainsKey( consist.Guid ) )
            {
                consists.Add( consist.Guid, consist );
                consist.SpawnTrack.Occupy( );
                consist.onOrdersChange += new OnOrdersChange( consist_onOrdersChange );
                consist.On.Enqueue( consist.SpawnTrack );
            }
        }

        /// <summary>
        /// Registers a consist whose On queue and track occupancy have already been set up, as
        /// happens after coupling, uncoupling or loading. That is why it neither occupies a spawn
        /// track nor enqueues one.
        /// </summary>
        public void AddExisting( Consist consist )
        {
            if ( !consists.ContainsKey( consist.Guid ) )
            {
                consists.Add( consist.Guid, consist );
                consist.onOrdersChange += new OnOrdersChange( consist_onOrdersChange );
            }
        }

        /// <summary>
        /// Forwards an order change to listeners unless the consist is marked ReadyToDie. This
        /// keeps consists that are being replaced from pushing updates.
        /// </summary>
        private void consist_onOrdersChange( Consist train )
        {
            if ( !train.ReadyToDie )
            {
                OrdersChange( train );
            }
        }

        /// <summary>
        /// Unknown Guids are ignored. Only the table entry goes away: the consist's tracks and
        /// event subscription are left as they are.
        /// </summary>
        public void Remove( string guid )
        {
            if ( consists.ContainsKey( guid ) )
            {
                Consist consist = ( Consist )consists[ guid ];
                consists.Remove( guid );
            }
        }
        /// <summary>
        /// Enumerates the live Hashtable values, so the table must not change during a foreach over
        /// this list.
        /// </summary>
        public IEnumerator GetEnumerator( )
        {
            return consists.Values.GetEnumerator( );
        }
        /// <summary>
        /// Pluralises on any count other than one, giving "Contains 1 consist" and "Contains 0
        /// consists".
        /// </summary>
        public override string ToString( )
        {
            return "Contains " + consists.Count + " consist" + ( consists.Count != 1 ? "s" : "" );
        }

        /// <summary>
        /// Builds one VehiclePhysics per TrainTypes row. Every column is required and
        /// range-checked, and the first bad row throws a TimeTableException of type MissingData or
        /// IncorrectData. Rows read before the bad one stay in the physics table. Each object is
        /// stored under its own row ID, so a repeated ID keeps the first row's values.
        /// </summary>
        internal void LoadConsistPhysics( DBXFer transfer )
        {
            System.Data.OleDb.OleDbDataReader reader = transfer.Command( "SELECT * FROM TrainTypes" );


            while ( reader.Read( ) )
            {
                string name;

                if ( !reader.IsDBNull( reader.GetOrdinal( "TrainTypeDescription" ) ) )
                {
                    name = reader.GetString( reader.GetOrdinal( "TrainTypeDescription" ) );
                }
                else
                {
                    throw new TimeTable.TimeTableException( "TrainTypeDescription cannot be null.", TimeTable.TimeTableException.Type.MissingData );
                }

                int typeID;
                if ( !reader.IsDBNull( reader.GetOrdinal( "ID" ) ) )
                {
                    typeID = reader.GetInt32( reader.GetOrdinal( "ID" ) );
                }
                else
                {
                    throw new TimeTable.TimeTableException( "ID cannot be null.", TimeTable.TimeTableException.Type.MissingData );
                }

                double maxdec;

                if ( !reader.IsDBNull( reader.GetOrdinal( "TrainTypeMaxDeceleration" ) ) )
                {
                    maxdec = reader.GetDouble( reader.GetOrdinal( "TrainTypeMaxDeceleration" ) );

                    // Accepted range is 0 to 1.5 inclusive.
                    if ( maxdec < 0 || maxdec > 1.5 )
                    {
                        throw new TimeTable.TimeTableException( "TrainTypeMaxDeceleration has an invalid value.", TimeTable.TimeTableException.Type.IncorrectData );
                    }
                }
                else
                {
                    throw new TimeTable.TimeTableException( "TrainTypeMaxDeceleration cannot be null.", TimeTable.TimeTableException.Type.MissingData );
                }

                double normaldec;

                if ( !reader.IsDBNull( reader.GetOrdinal( "TrainTypeNormalDeceleration" ) ) )
                {
                    normaldec = reader.GetDouble( reader.GetOrdinal( "TrainTypeNormalDeceleration" ) );

                    // Accepted range is 0 to 1 inclusive, tighter than the maximum deceleration.
                    if ( normaldec < 0 || normaldec > 1 )
                    {
                        throw new TimeTable.TimeTableException( "TrainTypeNormalDeceleration has an invalid value.", TimeTable.TimeTableException.Type.IncorrectData );
                    }
                }
                else
                {
                    throw new TimeTable.TimeTableException( "TrainTypeNormalDeceleration cannot be null.", TimeTable.TimeTableException.Type.MissingData );
                }

                double maxacc;
                if ( !reader.IsDBNull( reader.GetOrdinal( "TrainTypeMaxAcceleration" ) ) )
                {
                    maxacc = reader.GetDouble( reader.GetOrdinal( "TrainTypeMaxAcceleration" ) );

                    // Accepted range is 0 to 1.5 inclusive.
                    if ( maxacc < 0 || maxacc > 1.5 )
                    {
                        throw new TimeTable.TimeTableException( "TrainTypeMaxAcceleration has an invalid value.", TimeTable.TimeTableException.Type.IncorrectData );
                    }
                }
                else
                {
                    throw new TimeTable.TimeTableException( "TrainTypeMaxAcceleration cannot be null.", TimeTable.TimeTableException.Type.MissingData );
                }

                double cornering;
                if ( !reader.IsDBNull( reader.GetOrdinal( "TrainTypeAccelerationCorner" ) ) )
                {
                    cornering = reader.GetDouble( reader.GetOrdinal( "TrainTypeAccelerationCorner" ) );

                    // Accepted range is 0.1 to 0.9 inclusive, so a value of exactly 0 is rejected.
                    if ( cornering < 0.1 || cornering > 0.9 )
                    {
                        throw new TimeTable.TimeTableException( "TrainTypeAccelerationCorner has an invalid value.", TimeTable.TimeTableException.Type.IncorrectData );
                    }
                }
                else
                {
                    throw new TimeTable.TimeTableException( "TrainTypeAccelerationCorner cannot be null.", TimeTable.TimeTableException.Type.MissingData );
                }

                int releasebrakes;

                if ( !reader.IsDBNull( reader.GetOrdinal( "TrainTimeReleaseBrakes" ) ) )
                {
                    releasebrakes = reader.GetInt32( reader.GetOrdinal( "TrainTimeReleaseBrakes" ) );

                    // Accepted range is 10 to 300 inclusive.
                    if ( releasebrakes < 10 || releasebrakes > 300 )
                    {
                        throw new TimeTable.TimeTableException( "TrainTimeReleaseBrakes has an invalid value.", TimeTable.TimeTableException.Type.IncorrectData );
                    }
                }
                else
                {
                    throw new TimeTable.TimeTableException( "TrainTimeReleaseBrakes cannot be null.", TimeTable.TimeTableException.Type.MissingData );
                }

                int releaseemerbrake;
                if ( !reader.IsDBNull( reader.GetOrdinal( "TrainTimeReleaseEmergencyBrake" ) ) )
                {
                    releaseemerbrake = reader.GetInt32( reader.GetOrdinal( "TrainTimeReleaseEmergencyBrake" ) );

                    // Accepted range is 30 to 600 inclusive.
                    if ( releaseemerbrake < 30 || releaseemerbrake > 600 )
                    {
                        throw new TimeTable.TimeTableException( "TrainTimeReleaseEmergencyBrake has an invalid value.", TimeTable.TimeTableException.Type.IncorrectData );
                    }
                }
                else
                {
                    throw new TimeTable.TimeTableException( "TrainTimeReleaseEmergencyBrake cannot be null.", TimeTable.TimeTableException.Type.MissingData );
                }

                // The argument order here (acceleration, normal deceleration, maximum
                // deceleration, then the corner value and the two brake times) differs from the
                // order the columns are read in.
                Add( new VehiclePhysics( name, typeID, maxacc, normaldec, maxdec, cornering, releasebrakes, releaseemerbrake ), typeID );
            }
        }

        /// <summary>
        /// Picks one element uniformly, because Next(0, n) returns 0 to n-1. An empty array gives
        /// null.
        /// </summary>
        private Consist Random( Random RandomProvider, Consist[] trains )
        {
            if ( trains.Length > 0 )
            {
                return trains[ RandomProvider.Next( 0, trains.Length ) ];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Chooses a random consist to receive a defect, or null if none qualify. A candidate needs
        /// a driver and a non-empty On queue. Its leading track (On.Last) must not be a spawn point
        /// or a stack, and must have no stack in the consist's signalling direction. It must not
        /// already have a defect.
        /// </summary>
        internal Consist RandomDefectable( Random rand )
        {
            Consist result = null;

            List<Consist> able = new List<Consist>( );

            IDictionaryEnumerator enu = consists.GetEnumerator( );

            int count = 0;

            while ( enu.MoveNext( ) )
            {
                Consist toAdd = ( Consist )enu.Value;
                bool proceed = true;

                if ( !toAdd.HasDriver )
                {
                    proceed = false;
                }

                if ( toAdd.On.Count == 0 )
                {
                    proceed = false;
                }
                else
                {
                    if ( toAdd.On.Last.TrackType == Track.Type.SpawnPoint )
                    {
                        proceed = false;
                    }

                    if ( toAdd.On.Last.IsStack )
                    {
                        proceed = false;
                    }

                    // Converts the vehicle direction to a signal direction before asking the track
                    // for a stack on that side.
                    if ( toAdd.On.Last.Stack( Consist.VehDirectionToSigDirection( toAdd.CurrentDirection ) ) != null )
                    {
                        proceed = false;
                    }
                }

                if ( toAdd.TrainHasDefect )
                {
                    proceed = false;
                }

                if ( proceed )
                {
                    able.Add( toAdd );
                }

                // Stops scanning once 1001 consists have been examined. The pick is then made from
                // the candidates gathered so far, because the result set here is replaced below
                // whenever able is non-empty.
                count++;

                if ( count > 1000 )
                {
                    result = null;
                    break;
                }
            }

            if ( able.Count > 0 )
            {
                result = Random( rand, able.ToArray( ) );
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Lists consists that may be offered for a move: stationary by default, up to 11.111 when
        /// the OFFERMOVINGEXPERT setting is true, and never waiting on a stack or without a driver.
        /// A consist already facing the given direction qualifies directly. Otherwise it must have
        /// no destination, or a destination that matches headedTowards after uppercasing the
        /// train's value only. So "north" matches "NORTH" but not "North".
        /// </summary>
        internal List<Consist> GetOfferableTrainsGoing( Direction direction, string headedTowards )
        {
            List<Consist> result = new List<Consist>( );

            double requiredSpeed = 0;

            // The setting is unboxed straight to bool, so it must exist in Settings and hold a
            // bool.
            if ( ( bool )simulation.Settings[ "OFFERMOVINGEXPERT" ] )
            {
                requiredSpeed = 11.111;
            }

            Consist[] trains = ToArray( );
            foreach ( Consist train in trains )
            {
                if ( train.Speed <= requiredSpeed && !train.WaitingOnStack && train.HasDriver )
                {
                    if ( train.CurrentDirection == direction )
                    {
                        result.Add( train );
                    }
                    else if ( string.IsNullOrEmpty( train.HeadedTowards ) || headedTowards == train.HeadedTowards.ToUpper( ) )
                    {
                        result.Add( train );
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Raises onMovementOrdersChange only when someone is subscribed, to avoid invoking a null
        /// delegate.
        /// </summary>
        private void OrdersChange( Consist train )
        {
            if ( onMovementOrdersChange != null )
            {
                onMovementOrdersChange( train );
            }
        }

        /// <summary>
        /// Passes a track and its stabled-train list to the note form listener, if there is one.
        /// </summary>
        internal void StabledInfoToNoteForm( Track track, List<StabledInfo> stabledTrains )
        {
            if ( this.onPushToNoteForm != null )
            {
                onPushToNoteForm( track, stabledTrains );
            }
        }

        /// <summary>
        /// Rebuilds consists from saved data under their saved keys. Hashtable.Add throws on a key
        /// that is already present, so this expects an empty table, for example after Unload. Track
        /// occupancy is not set here.
        /// </summary>
        internal void Load( SimLoadSave saveObj )
        {
            foreach ( KeyValuePair<string, SimLoadSave.ConsistData> consist in saveObj.consists )
            {
                Consist c = new Consist( simulation, consist.Value );
                c.onOrdersChange += new OnOrdersChange( consist_onOrdersChange );
                consists.Add( consist.Key, c );
            }
        }
        /// <summary>
        /// Writes each consist into saveObj.consists under its Guid. Load reads those entries back
        /// with the same keys.
        /// </summary>
        internal void Save( SimLoadSave saveObj )
        {
            foreach ( Consist consist in consists.Values )
            {
                SimLoadSave.ConsistData thisConsist = new SimLoadSave.ConsistData( );
                consist.Save( ref thisConsist );
                saveObj.consists.Add( consist.Guid, thisConsist );
            }
        }

        /// <summary>
        /// One stabled train's position: the track, a whole-number distance along it, and the train
        /// ID.
        /// </summary>
        public struct StabledInfo
        {
            public Track track;
            public int distance;
            public string trainID;
            public StabledInfo( Track track, int distance, string trainID )
            {
                this.track = track;
                this.distance = distance;
                this.trainID = trainID;
            }

            public string ToString( )
            {
                return "{" + trainID + ": " + track.Description + " @" + distance + "m}";
            }

        }

        /// <summary>
        /// Defers the coupling by queuing DoActualCouple with its three arguments. The couple
        /// therefore happens when the to-do list is processed, not during this call.
        /// </summary>
        internal void RequestCouple( Consist consist, Consist CoupleTarget, CoupleOrder order )
        {
            DoCouple actualCouple = new DoCouple( DoActualCouple );
            object[ ] args = new object[ ] { consist, CoupleTarget, order };
            DelayedDelegate toExecute = new DelayedDelegate( actualCouple, args, this.simulation.timer.Now );
            this.toDoList.Add( toExecute );
        }

        /// <summary>
        /// Replaces two coupled consists with one new consist under order.NewID. Orders and
        /// platform stops come from the timetable item found for the ID that IsExtra reports
        /// through old, or from the simulation's soft orders when no item exists. Physics are
        /// combined from both parts, and the track queues are concatenated in one orientation. The
        /// method then finds the signal ahead, occupies the new consist's tracks, kills the two
        /// originals and registers the result in BrakeTesting mode with a coupling timeout.
        /// </summary>
        private void DoActualCouple( Consist consist, Consist CoupleTarget, CoupleOrder order )
        {
            string old = "";
            bool isExtra = this.simulation.schedule.IsExtra( order.NewID, out old );

            DateHelper.Day day = DateHelper.GetDayOfWeek( this.simulation.timer.Now );
            // The item is looked up for today's day of week, taken from the simulation clock.
            TimeTableItem item = this.simulation.schedule.FindItem( old, day );

            string headed = UNKNOWN_HEADED_TOWARDS;
            // Engineering status starts as true if either part is an engineering train, but a
            // found timetable item overrides it below.
            bool engineering = consist.IsEngineeringTrain || CoupleTarget.IsEngineeringTrain;

            MovementOrderList orders = null;
            MovementOrderList preparedOrders = null;

            List<PlatformItem> platFormStops = new List<PlatformItem>( );

            if ( item != null )
            {
                if ( string.IsNullOrEmpty( item.HeadedTowards ) )
                {
                    headed = UNKNOWN_HEADED_TOWARDS;
                }
                else
                {
                    headed = item.HeadedTowards;
                }

                engineering = item.IsEngineeringTrain;

                // Extra trains and trains whose orders are locked start with no current orders;
                // otherwise the item's orders are copied.
                if ( isExtra )
                {
                    orders = new MovementOrderList( );
                }
                else
                {
                    if ( this.simulation.schedule.TrainOrdersLocked( order.NewID ) )
                    {
                        orders = new MovementOrderList( );
                    }
                    else
                    {
                        orders = new MovementOrderList( item.Orders );
                    }
                }

                preparedOrders = new MovementOrderList( );

                // For an extra train every stop's departure becomes the current simulation time. A
                // stop whose Arrive is DateTime.MaxValue becomes DepartOnly, and all others become
                // ArriveDepart.
                if ( isExtra )
                {
                    platFormStops.Clear( );
                    foreach ( PlatformItem original in item.PlatformStops )
                    {
                        PlatformItem.PlatformStopType stopType = PlatformItem.PlatformStopType.ArriveDepart;

                        if ( original.Arrive == DateTime.MaxValue )
                        {
                            stopType = PlatformItem.PlatformStopType.DepartOnly;
                        }

                        platFormStops.Add( new PlatformItem( original.Platform, original.Arrive, this.simulation.timer.Now, stopType ) );
                    }
                }
                else
                {
                    // Non-extra trains get fresh PlatformItem copies with their timetable times
                    // and stop types, so marking them Visited does not touch the timetable item.
                    platFormStops.Clear( );
                    foreach ( PlatformItem original in item.PlatformStops )
                    {
                        platFormStops.Add( new PlatformItem( original.Platform, original.Arrive, original.Depart, original.StopType ) );
                    }
                }
            }
            else
            {
                headed = UNKNOWN_HEADED_TOWARDS;
                if ( simulation.SoftOrders.ContainsKey( order.NewID ) )
                {
                    orders = new MovementOrderList( simulation.SoftOrders[ order.NewID ] );
                    preparedOrders = new MovementOrderList( );
                }
            }

            Consist newConsist = new Consist( this.simulation, order.NewID, order.Direction, engineering, headed, false );
            newConsist.ExpectedTime = consist.ExpectedTime;

            if ( item != null )
            {
                newConsist.TrainInstructions = item.TrainInstructions;
                newConsist.StartNX = item.Start_NX;
                newConsist.EndNX = item.End_NX;
            }

            // The combined VehiclePhysics is built from both parts' physics.
            VehiclePhysics physics = new VehiclePhysics( consist.Physics, CoupleTarget.Physics );

            newConsist.Physics = physics;

            newConsist.CurrentOrders = orders == null ? new MovementOrderList( ) : orders;
            newConsist.PreparedOrders = preparedOrders == null ? new MovementOrderList( ) : preparedOrders;

            Consist Left;
            Consist Right;

            // Left and Right are assigned from consist and its own CoupleTarget property: when
            // consist heads Right it is the Left part, otherwise the Right part.
            if ( consist.CurrentDirection == Direction.Right )
            {
                Right = consist.CoupleTarget;
                Left = consist;
            }
            else
            {
                Right = consist;
                Left = consist.CoupleTarget;
            }

            // The distance is computed from the pre-couple positions of Left and Right, so it must
            // be calculated before those consists are killed.
            newConsist.Distance = CalculateNewDistanceForCoupled( Left, Right, order );
            newConsist.Vehicles = new RollingStockList( Left.Vehicles, Right.Vehicles, newConsist.CurrentDirection );

            // Builds the new On queue from both parts in the order's direction. For Left, Right's
            // tracks come first, then Left's. For Right, Left's tracks come first, then Right's. A
            // part is reversed when its consist faces the opposite way to the order, so both
            // segments share one orientation before they are joined.
            if ( order.Direction == Direction.Left )
            {
                if ( Right.CurrentDirection == Direction.Right )
                {
                    newConsist.On.Enqueue( ConsistQueue.Reverse( Right.On ) );
                }
                else
                {
                    newConsist.On.Enqueue( Right.On );
                }

                if ( Left.CurrentDirection == Direction.Right )
                {
                    newConsist.On.Enqueue( ConsistQueue.Reverse( Left.On ) );
                }
                else
                {
                    newConsist.On.Enqueue( Left.On );
                }
            }
            else
            {
                if ( Left.CurrentDirection == Direction.Left )
                {
                    newConsist.On.Enqueue( ConsistQueue.Reverse( Left.On ) );
                }
                else
                {
                    newConsist.On.Enqueue( Left.On );
                }

                if ( Right.CurrentDirection == Direction.Left )
                {
                    newConsist.On.Enqueue( ConsistQueue.Reverse( Right.On ) );
                }
                else
                {
                    newConsist.On.Enqueue( Right.On );
                }
            }

            // Runs while Left and Right still hold their On, Ahead and Behind queues, which the
            // signal search reads.
            ComputeLookAhead( newConsist, Left, Right, order );

            bool atPlatformStop;

            // Captured before consist is killed, for use in the coupling time below.
            if ( consist.CoupledPlatformStop )
            {
                atPlatformStop = true;
            }
            else
            {
                atPlatformStop = false;
            }

            newConsist.ConsistMode = Mode.BrakeTesting;

            // Marks each track in the joined queue occupied for the new consist before the old
            // consists are killed.
            for ( int i = 0; i < newConsist.On.Count; i++ )
            {
                newConsist.On[ i ].Occupy( );
            }

            // Both originals leave the table before they are killed, and the new consist is added
            // only afterwards. Two IDs therefore never map to the same vehicles.
            this.consists.Remove( consist.Guid );
            this.consists.Remove( consist.CoupleTarget.Guid );

            // The old consists' orders are updated before Kill.
            consist.UpdateOrders( );
            CoupleTarget.UpdateOrders( );

            consist.onOrdersChange -= new OnOrdersChange( OrdersChange );
            CoupleTarget.onOrdersChange -= new OnOrdersChange( OrdersChange );

            consist.Kill( );
            CoupleTarget.Kill( );
            
            newConsist.ConfigureForCoupling( );

            // AddExisting is used because the On queue and occupancy have already been set; Add
            // would also enqueue and occupy a spawn track.
            this.AddExisting( newConsist );

            newConsist.UpdateOrders( );
            // Marks the first not-yet-visited stop at the station of the leading track as visited,
            // so that DoPlatformChecks can treat the consist as standing at that stop.
            newConsist.PlatformStops = platFormStops;
            foreach ( PlatformItem PFI in newConsist.PlatformStops )
            {
                if ( newConsist.On.Last.HasPlatform )
                {
                    if ( PFI.Platform.Station == newConsist.On.Last.Platform.Station && !PFI.Visited )
                    {
                        PFI.Visited = true;
                        break;
                    }
                }
            }
            DoPlatformChecks( newConsist, simulation );

            // Coupling time depends on whether either the old consist or the new one is at a
            // platform stop, and is scaled by 1000 for SetTimeOut.
            newConsist.SetTimeOut( newConsist.Vehicles.CoupleTime( atPlatformStop || newConsist.IsAtPlatformStop ) * 1000 );

            // User-created orders always require the crew to call in for departure.
            if ( order.UserCreated )
            {
                order.CallInForDeparture = true;
            }

            if ( order.CallInForDeparture )
            {
                // The ready-to-depart call is due a random 0 to 9 seconds after the timeout,
                // because Next(10) excludes 10.
                newConsist.TimeToCallReadyForDeparture = newConsist.TimeOut.AddSeconds( this.simulation.RandomProvider.Next( 10 ) );
                newConsist.DepartureApproved = false;
            }

            newConsist.NeedsToExecuteDepartureProcedure = true;
            this.UpdateTrainUI( );
        }

        /// <summary>
        /// Sets up the departure wait for a consist whose leading track has a platform. For
        /// ArriveDepart or DepartOnly stops, the first already-visited stop at the current station
        /// sets the signal ahead of the platform and the timetable departure time, then returns.
        /// Any other stop type sets the waiting flags with departure at the current time without
        /// comparing stations, and the loop carries on. A consist whose leading track has no
        /// platform is left unchanged.
        /// </summary>
        internal static void DoPlatformChecks( Consist train, Sim simulation )
        {
            for ( int i = 0; i < train.PlatformStops.Count; i++ )
            {
                PlatformItem pfi = train.PlatformStops[ i ];
                // Every stop before the matching one also gets its reference date computed,
                // because this runs at the top of each iteration.
                TimeTableItem.ComputeReferenceDate( train.ExpectedTime, pfi );

                if ( train.On.Last.HasPlatform )
                {
                    if ( pfi.StopType == PlatformItem.PlatformStopType.ArriveDepart || pfi.StopType == PlatformItem.PlatformStopType.DepartOnly )
                    {
                        if ( pfi.Platform.Station == train.On.Last.Platform.Station )
                        {
                            if ( pfi.Visited )
                            {
                                // The signal search covers the leading track plus the tracks
                                // ahead, in the consist's own direction.
                                DateTime time = pfi.Depart;
                                ConsistQueue temp = new ConsistQueue( );
                                temp.Enqueue( train.On.Last );
                                temp.Enqueue( train.Ahead );

                                Signal sig = ConsistQueue.FindSignal( temp, train.CurrentDirection );

                                train.SignalAheadOfPlatform = sig;
                                train.StationDepartTime = time;
                                train.waitForSignalAheadOfPlatform = true;
                                train.IsAtPlatformStop = true;

                                return;
                            }
                        }
                    }
                    else
                    {
                        ConsistQueue temp = new ConsistQueue( );
                        temp.Enqueue( train.On.Last );
                        temp.Enqueue( train.Ahead );

                        Signal sig = ConsistQueue.FindSignal( temp, train.CurrentDirection );

                        train.waitForSignalAheadOfPlatform = true;
                        train.IsAtPlatformStop = true;
                        train.StationDepartTime = simulation.timer.Now;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the signal the coupled consist will face and stores it with a speed limit. For a
        /// Right order the search starts from the Right part, for a Left order from the Left part.
        /// If that part already faces the order's direction, the search runs from its leading track
        /// into Ahead. Otherwise it runs from its rear track (On.First) into the reversed Behind
        /// queue.
        /// </summary>
        private void ComputeLookAhead( Consist resultant, Consist Left, Consist Right, CoupleOrder order )
        {
            Signal sig;

            if ( order.Direction == Direction.Right )
            {
                if ( Right.CurrentDirection == Direction.Right )
                {
                    ConsistQueue temp = new ConsistQueue( );
                    temp.Enqueue( Right.On.Last );
                    temp.Enqueue( Right.Ahead );

                    sig = ConsistQueue.FindSignal( temp, Direction.Right );
                }
                else
                {
                    ConsistQueue temp = new ConsistQueue( );
                    temp.Enqueue( Right.On.First );
                    temp.Enqueue( ConsistQueue.Reverse( Right.Behind ) );

                    sig = ConsistQueue.FindSignal( temp, Direction.Right );
                }

            }
            else
            {
                if ( Left.CurrentDirection == Direction.Right )
                {
                    ConsistQueue temp = new ConsistQueue( );
                    temp.Enqueue( Left.On.First );
                    temp.Enqueue( ConsistQueue.Reverse( Left.Behind ) );

                    sig = ConsistQueue.FindSignal( temp, Direction.Left );
                }
                else
                {
                    ConsistQueue temp = new ConsistQueue( );
                    temp.Enqueue( Left.On.Last );
                    temp.Enqueue( Left.Ahead );

                    sig = ConsistQueue.FindSignal( temp, Direction.Left );
                }
            }

            if ( sig != null )
            {
                resultant.signalAhead = sig;

                // A proceed aspect gives TargetSpeed divided by 3.6, so a target of 72 becomes 20;
                // any other aspect gives 0. When no signal is found, the consist keeps whatever
                // signalAhead and speed it already had.
                if ( sig.IsProceed )
                {
                    resultant.CurrentSignalSpeed = sig.TargetSpeed / 3.6;
                }
                else
                {
                    resultant.CurrentSignalSpeed = 0;
                }
            }
        }

        /// <summary>
        /// Works out where the coupled consist sits on its joined queue, taken from the part that
        /// comes first in the order's direction. When that part faces the other way, its distance
        /// is measured from the opposite end. For example, with On.Length 500, Distance 120 and
        /// Length 80, the result is 500 - 120 - 80 = 300.
        /// </summary>
        private static double CalculateNewDistanceForCoupled( Consist Left, Consist Right, CoupleOrder order )
        {
            double distance;

            if ( order.Direction == Direction.Right )
            {
                if ( Left.CurrentDirection == Direction.Left )
                {
                    distance = Left.On.Length - Left.Distance - Left.Length;
                }
                else
                {
                    distance = Left.Distance;
                }
            }
            else
            {
                if ( Right.CurrentDirection == Direction.Left )
                {
                    distance = Right.Distance;
                }
                else
                {
                    distance = Right.On.Length - Right.Distance - Right.Length;
                }
            }
            return distance;
        }

        /// <summary>
        /// Defers the uncoupling by queuing DoActualUnCouple, in the same way RequestCouple queues
        /// coupling.
        /// </summary>
        internal void RequestUncouple( Consist consist, UncoupleOrder order )
        {
            DoUnCouple actualUncouple = new DoUnCouple( DoActualUnCouple );
            object[ ] args = new object[ ] { consist, order };
            DelayedDelegate toExecute = new DelayedDelegate( actualUncouple, args, this.simulation.timer.Now );
            this.toDoList.Add( toExecute );
        }

        /// <summary>
        /// Splits one consist at order.UncoupleIndex into two new consists with IDs order.LeftID
        /// and order.RightID. Each side gets its own timetable item, physics, orders, platform
        /// stops, track queue, distance and signal ahead; the original is then removed and killed.
        /// Any exception is caught and shown in a message box and is not rethrown, so steps already
        /// completed stay in effect.
        /// </summary>
        private void DoActualUnCouple( Consist consist, UncoupleOrder order )
        {
            try
            {
                #region Initationary code

                bool lockedLeft = false;
                bool lockedRight = false;
                bool softLeft = false;
                bool softRight = false;

                string lexs;
                // IsExtra also returns through lexs and rexs the IDs used to look up the timetable
                // items below, without a day of week.
                bool leftisExtra = this.simulation.schedule.IsExtra( order.LeftID, out lexs );
                string rexs;
                bool rightisExtra = this.simulation.schedule.IsExtra( order.RightID, out rexs );

                RollingStockList leftVehicles;
                RollingStockList rightVehicles;

                // Split gives the vehicles before UncoupleIndex to one list and the rest to the
                // other, and each list is given its side's direction.
                consist.Vehicles.Split( order.UncoupleIndex, out leftVehicles, out rightVehicles );

                leftVehicles.ReferenceDirection = order.DirectionLeft;
                rightVehicles.ReferenceDirection = order.DirectionRight;

                TimeTableItem leftItem = this.simulation.schedule.FindItem( lexs );
                TimeTableItem rightItem = this.simulation.schedule.FindItem( rexs );

                MovementOrderList currentLeft = null;
                MovementOrderList futureLeft = null;

                MovementOrderList currentRight = null;
                MovementOrderList futureRight = null;

                string leftHeaded = UNKNOWN_HEADED_TOWARDS;
                string rightHeaded = UNKNOWN_HEADED_TOWARDS;

                // An engineering parent makes both halves engineering; otherwise each half takes
                // the flag from its timetable item when one exists.
                bool leftEngineering = consist.IsEngineeringTrain;
                bool rightEngineering = consist.IsEngineeringTrain;

                if ( leftItem != null )
                {
                    // The destination is taken directly from the item, even when it is empty.
                    leftHeaded = leftItem.HeadedTowards;

                    if ( !consist.IsEngineeringTrain )
                    {
                        leftEngineering = leftItem.IsEngineeringTrain;
                    }
                }
                else
                {
                    // Without a timetable item, locked orders give an empty list later, and
                    // unlocked soft orders are copied when present.
                    if ( !this.simulation.schedule.TrainOrdersLocked( order.LeftID ) )
                    {
                        if ( simulation.SoftOrders.ContainsKey( order.LeftID ) )
                        {
                            currentLeft = new MovementOrderList( simulation.SoftOrders[ order.LeftID ] );
                            futureLeft = new MovementOrderList( );
                            softLeft = true;
                        }
                    }
                    else
                    {
                        lockedLeft = true;
                    }
                }

                if ( rightItem != null )
                {
                    rightHeaded = rightItem.HeadedTowards;
                    if ( !consist.IsEngineeringTrain )
                    {
                        rightEngineering = rightItem.IsEngineeringTrain;
                    }
                }
                else
                {
                    if ( !this.simulation.schedule.TrainOrdersLocked( order.RightID ) )
                    {
                        if ( simulation.SoftOrders.ContainsKey( order.RightID ) )
                        {
                            currentRight = new MovementOrderList( simulation.SoftOrders[ order.RightID ] );
                            futureRight = new MovementOrderList( );
                            softRight = true;
                        }
                    }
                    else
                    {
                        lockedRight = true;
                    }
                }

                Consist Left = new Consist( this.simulation, order.LeftID, order.DirectionLeft, leftEngineering, leftHeaded, false );
                Consist Right = new Consist( this.simulation, order.RightID, order.DirectionRight, rightEngineering, rightHeaded, false );

                Left.ExpectedTime = consist.ExpectedTime;
                Right.ExpectedTime = consist.ExpectedTime;

                if ( leftItem != null )
                {
                    Left.TrainInstructions = leftItem.TrainInstructions;
                    Left.StartNX = leftItem.Start_NX;
                    Left.EndNX = leftItem.End_NX;
                }

                if ( rightItem != null )
                {
                    Right.TrainInstructions = rightItem.TrainInstructions;
                    Right.StartNX = rightItem.Start_NX;
                    Right.EndNX = rightItem.End_NX;
                }

                if ( leftItem != null )
                {
                    // Extra trains get fresh stops departing at the current time, with DepartOnly
                    // when Arrive is DateTime.MaxValue. Non-extra trains get a new list holding
                    // the same PlatformItem objects as the timetable item.
                    if ( leftisExtra )
                    {
                        Left.PlatformStops.Clear( );
                        foreach ( PlatformItem original in leftItem.PlatformStops )
                        {
                            PlatformItem.PlatformStopType stopType = PlatformItem.PlatformStopType.ArriveDepart;

                            if ( original.Arrive == DateTime.MaxValue )
                            {
                                stopType = PlatformItem.PlatformStopType.DepartOnly;
                            }

                            Left.PlatformStops.Add( new PlatformItem( original.Platform, original.Arrive, this.simulation.timer.Now, stopType ) );
                        }
                    }
                    else
                    {
                        Left.PlatformStops.Clear( );
                        Left.PlatformStops = new List<PlatformItem>( leftItem.PlatformStops );
                    }

                }

                if ( rightItem != null )
                {
                    if ( rightisExtra )
                    {
                        Right.PlatformStops.Clear( );
                        foreach ( PlatformItem original in rightItem.PlatformStops )
                        {
                            PlatformItem.PlatformStopType stopType = PlatformItem.PlatformStopType.ArriveDepart;

                            if ( original.Arrive == DateTime.MaxValue )
                            {
                                stopType = PlatformItem.PlatformStopType.DepartOnly;
                            }

                            Right.PlatformStops.Add( new PlatformItem( original.Platform, original.Arrive, this.simulation.timer.Now, stopType ) );
                        }
                    }
                    else
                    {
                        Right.PlatformStops.Clear( );
                        Right.PlatformStops = new List<PlatformItem>( rightItem.PlatformStops );
                    }

                }

                Left.Vehicles = leftVehicles;
                Right.Vehicles = rightVehicles;

                // A timetable item selects physics by its TrainModel, which throws if that type
                // was never loaded. Without an item, the half shares the parent's physics object.
                if ( leftItem != null )
                {
                    Left.Physics = this.simulation.consistList.ConsistPhysics( leftItem.TrainModel );
                }
                else
                {
                    Left.Physics = consist.Physics;
                }

                if ( rightItem != null )
                {
                    Right.Physics = this.simulation.consistList.ConsistPhysics( rightItem.TrainModel );
                }
                else
                {
                    Right.Physics = consist.Physics;
                }

                #region Copy orders

                // A timetable item, whether locked or not, sets softRight to true here. As a
                // result the AssignOrders branch below runs only when neither half has an item or
                // soft orders.
                if ( rightItem != null && !softRight )
                {
                    if ( !lockedRight )
                    {
                        currentRight = new MovementOrderList( rightItem.Orders );
                    }
                    else
                    {
                        currentRight = new MovementOrderList( );
                    }

                    futureRight = new MovementOrderList( );
                    softRight = true;
                }
                else
                {
                    if ( currentRight == null )
                    {
                        currentRight = new MovementOrderList( );
                    }

                    futureRight = new MovementOrderList( );
                }

                if ( leftItem != null && !softLeft )
                {
                    if ( !lockedLeft )
                    {
                        currentLeft = new MovementOrderList( leftItem.Orders );
                    }
                    else
                    {
                        currentLeft = new MovementOrderList( );
                    }

                    futureLeft = new MovementOrderList( );
                    softLeft = true;
                }
                else
                {
                    if ( currentLeft == null )
                    {
                        currentLeft = new MovementOrderList( );
                    }

                    futureLeft = new MovementOrderList( );
                }

                #endregion

                if ( !softLeft && !softRight )
                {
                    // When exactly one half keeps the parent's ID, that half inherits the parent's
                    // current orders. Otherwise the half that alone has traction inherits them. If
                    // neither rule decides, the result depends on the parent's direction.
                    if ( Left.ID == consist.ID ^ Right.ID == consist.ID )
                    {
                        // One is original, other is split
                        AssignOrders( consist, Left, Right, Left.ID == consist.ID );
                    }
                    else if ( Left.Vehicles.HasTraction ^ Right.Vehicles.HasTraction )
                    {
                        // One has a locomotive, the other doesn't
                        AssignOrders( consist, Left, Right, Left.Vehicles.HasTraction );
                    }
                    else
                    {
                        // Default case that really should never happen
                        AssignOrders( consist, Left, Right, consist.CurrentDirection == Direction.Left );
                    }
                }
                else
                {
                    // Extra halves always start with empty orders. Other halves use the lists
                    // prepared above, and null lists become empty ones.
                    if ( leftisExtra )
                    {
                        Left.CurrentOrders = new MovementOrderList( );
                        Left.PreparedOrders = new MovementOrderList( );
                    }
                    else
                    {
                        Left.CurrentOrders = currentLeft == null ? new MovementOrderList( ) : currentLeft;
                        Left.PreparedOrders = futureLeft == null ? new MovementOrderList( ) : futureLeft;
                    }

                    if ( rightisExtra )
                    {
                        Right.CurrentOrders = new MovementOrderList( );
                        Right.PreparedOrders = new MovementOrderList( );
                    }
                    else
                    {
                        Right.CurrentOrders = currentRight == null ? new MovementOrderList( ) : currentRight;
                        Right.PreparedOrders = futureRight == null ? new MovementOrderList( ) : futureRight;
                    }
                }

                #endregion

                // Each half's track queue is cut from the parent's On queue at the splitting
                // track, from the end that matches that half's new direction.
                ComputeLeftOnTracks( consist, Left, order );
                ComputeRightOnTracks( consist, Right, order );

                for ( int i = 0; i < Left.On.Count; i++ )
                {
                    Left.On[ i ].Occupy( );
                }

                for ( int i = 0; i < Right.On.Count; i++ )
                {
                    Right.On[ i ].Occupy( );
                }

                // Both distances come from the parent's queue and position, so they are computed
                // before the parent is removed.
                Left.Distance = GetNewLeftDistance( Left, Right, consist, order );
                Right.Distance = GetNewRightDistance( Left, Right, consist, order );

                #region Platform processing

                PlatformItem lastPlatform = null;
                PlatformItem firstPlatform = null;

                // On each half, the first unvisited stop at the station of its leading track is
                // marked visited and remembered, and the loops below also mark every earlier stop
                // visited. For example, a match at index 2 marks stops 0, 1 and 2.
                foreach ( PlatformItem PFI in Right.PlatformStops )
                {
                    if ( Right.On.Last.HasPlatform )
                    {
                        if ( PFI.Platform.Station == Right.On.Last.Platform.Station )
                        {
                            if ( !PFI.Visited )
                            {
                                PFI.Visited = true;
                                firstPlatform = PFI;
                                break;
                            }
                        }
                    }
                }

                foreach ( PlatformItem PFI in Left.PlatformStops )
                {
                    if ( Left.On.Last.HasPlatform )
                    {
                        if ( PFI.Platform.Station == Left.On.Last.Platform.Station )
                        {
                            if ( !PFI.Visited )
                            {
                                PFI.Visited = true;
                                lastPlatform = PFI;
                                break;
                            }
                        }
                    }
                }

                if ( lastPlatform != null )
                {
                    for ( int i = Left.PlatformStops.IndexOf( lastPlatform ); i >= 0; i-- )
                    {
                        Left.PlatformStops[ i ].Visited = true;
                    }
                }

                if ( firstPlatform != null )
                {
                    for ( int i = Right.PlatformStops.IndexOf( firstPlatform ); i >= 0; i-- )
                    {
                        Right.PlatformStops[ i ].Visited = true;
                    }
                }

                // Runs after the visited flags are set, because DoPlatformChecks only looks at
                // visited stops of the ArriveDepart and DepartOnly kinds.
                DoPlatformChecks( Left, simulation );
                DoPlatformChecks( Right, simulation );

                #endregion

                Left.ConfigureForUncoupling( );
                Right.ConfigureForUncoupling( );

                AddExisting( Left );
                AddExisting( Right );

                Left.UpdateOrders( );
                Right.UpdateOrders( );

                // Both searches read the parent's queues, so they run before the parent is removed
                // and killed.
                ComputeLookAheadRight( consist, Right, order );
                ComputeLookAheadLeft( consist, Left, order );

                this.consists.Remove( consist.Guid );

                consist.UpdateOrders( );
                consist.onOrdersChange -= new OnOrdersChange( OrdersChange );
                consist.Kill( );

                // Each half waits for its own vehicles' uncouple time, scaled by 1000 for
                // SetTimeOut.
                Left.SetTimeOut( Left.Vehicles.UncoupleTime * 1000 );
                Right.SetTimeOut( Right.Vehicles.UncoupleTime * 1000 );

                // For user-created orders, only halves with traction must call in.
                if ( order.UserCreated )
                {
                    if ( Left.Vehicles.HasTraction )
                    {
                        order.LeftCallsIn = true;
                    }

                    if ( Right.Vehicles.HasTraction )
                    {
                        order.RightCallsIn = true;
                    }
                }

                // A cars-only half never schedules a call-in; otherwise the call is due a random 0
                // to 9 seconds after the timeout.
                if ( order.RightCallsIn && !Right.Vehicles.IsCarsOnly )
                {
                    Right.TimeToCallReadyForDeparture = Right.TimeOut.AddSeconds( this.simulation.RandomProvider.Next( 10 ) );
                    Right.DepartureApproved = false;
                }

                if ( order.LeftCallsIn && !Left.Vehicles.IsCarsOnly )
                {
                    Left.TimeToCallReadyForDeparture = Left.TimeOut.AddSeconds( this.simulation.RandomProvider.Next( 10 ) );
                    Left.DepartureApproved = false;
                }

                Left.ConsistMode = Mode.Uncoupling;
                Right.ConsistMode = Mode.Uncoupling;

                // Cars-only halves lose their driver, so they also skip the departure procedure
                // below and cannot be chosen by RandomDefectable or GetOfferableTrainsGoing.
                if ( Left.Vehicles.IsCarsOnly )
                {
                    Left.HasDriver = false;
                }

                if ( Right.Vehicles.IsCarsOnly )
                {
                    Right.HasDriver = false;
                }

                if ( Left.HasDriver )
                {
                    Left.NeedsToExecuteDepartureProcedure = true;
                }

                if ( Right.HasDriver )
                {
                    Right.NeedsToExecuteDepartureProcedure = true;
                }

                this.UpdateTrainUI( );
            }

            catch ( Exception e )
            {
                MessageBox.Show( "Error in Uncouple routine. Details: \r\n\r\n" + e.ToString( ), "DEBUG ONLY MESSAGE" );
            }

        }

        /// <summary>
        /// Builds the Left half's track queue as the part of the parent's On queue between the
        /// splitting track and one end of the queue. The end is On.First or On.Last, chosen from
        /// the parent's direction and order.DirectionLeft, and the argument order sets which way
        /// the sub-queue runs.
        /// </summary>
        private void ComputeLeftOnTracks( Consist consist, Consist Left, UncoupleOrder order )
        {
            Track position = SplittingTrack( consist, order );

            ConsistQueue newOn;

            if ( consist.CurrentDirection == Direction.Right )
            {
                if ( order.DirectionLeft == Direction.Right )
                {
                    newOn = ConsistQueue.SubLength( consist.On, consist.On.First, position );
                }
                else
                {
                    newOn = ConsistQueue.SubLength( consist.On, position, consist.On.First );
                }
            }
            else
            {
                if ( order.DirectionLeft == Direction.Right )
                {
                    newOn = ConsistQueue.SubLength( consist.On, consist.On.Last, position );
                }
                else
                {
                    newOn = ConsistQueue.SubLength( consist.On, position, consist.On.Last );
                }
            }

            Left.On = newOn;
        }

        /// <summary>
        /// Mirror of ComputeLeftOnTracks for the Right half. It uses order.DirectionRight and swaps
        /// which end of the parent queue is paired with the splitting track.
        /// </summary>
        private void ComputeRightOnTracks( Consist consist, Consist Right, UncoupleOrder order )
        {
            Track position = SplittingTrack( consist, order );

            ConsistQueue newOn;

            if ( consist.CurrentDirection == Direction.Right )
            {
                if ( order.DirectionRight == Direction.Left )
                {
                    newOn = ConsistQueue.SubLength( consist.On, consist.On.Last, position );
                }
                else
                {
                    newOn = ConsistQueue.SubLength( consist.On, position, consist.On.Last );
                }
            }
            else
            {
                if ( order.DirectionRight == Direction.Left )
                {
                    newOn = ConsistQueue.SubLength( consist.On, consist.On.First, position );
                }
                else
                {
                    newOn = ConsistQueue.SubLength( consist.On, position, consist.On.First );
                }
            }

            Right.On = newOn;
        }

        /// <summary>
        /// Hands the parent's current order list, the same object and not a copy, to the chosen
        /// half. The other half gets empty orders, and both get empty prepared orders.
        /// </summary>
        private void AssignOrders( Consist consist, Consist Left, Consist Right, bool condition )
        {
            if ( condition )
            {
                Left.CurrentOrders = consist.CurrentOrders;
                Right.CurrentOrders = new MovementOrderList( );
            }
            else
            {
                Right.CurrentOrders = consist.CurrentOrders;
                Left.CurrentOrders = new MovementOrderList( );
            }

            Right.PreparedOrders = new MovementOrderList( );
            Left.PreparedOrders = new MovementOrderList( );
        }

        /// <summary>
        /// Finds the track on which the split point lies. It adds the length of the vehicles before
        /// UncoupleIndex to the parent's distance from the far end of its queue, then walks the
        /// queue from its last index down, adding track lengths until that total is reached. With
        /// tracks of 200, 150 and 100 at indexes 0 to 2, On.Length 450, Distance 50, Length 120 and
        /// a sub-length of 60, the target is 280 + 60 = 340. The walk reaches 100, then 250, then
        /// 450, and returns On[0]. An empty queue gives null, and a target beyond the queue's total
        /// length also stops at On[0].
        /// </summary>
        private static Track SplittingTrack( Consist consist, UncoupleOrder order )
        {
            int lengthLeft = consist.Vehicles.SubLength( order.UncoupleIndex );

            double distFromEnd = consist.On.Length - consist.Distance - consist.Length;
            Track newPosition;

            double lengthTotal = distFromEnd + lengthLeft;

            double lengthSoFar = 0.0;
            newPosition = null;

            for ( int i = consist.On.Count - 1; ( lengthSoFar < lengthTotal ) && ( i >= 0 ); i-- )
            {
                Track currentTrack = consist.On[ i ];
                lengthSoFar += currentTrack.Length;
                newPosition = currentTrack;
            }
            return newPosition;
        }

        /// <summary>
        /// The Left half's distance along its new queue. When it faces Right it keeps a distance
        /// measured from the same reference as the parent's: consist.Distance when the parent
        /// headed Right, or the distance from the far end otherwise. When it faces Left, the
        /// distance is measured from the other end of newLeft, subtracting the half's own length.
        /// </summary>
        private double GetNewLeftDistance( Consist Left, Consist Right, Consist consist, UncoupleOrder order )
        {
            ConsistQueue newRight, newLeft;

            ComputeSplitQueues( consist, order, out newRight, out newLeft );

            double DistanceFromEndOriginal = consist.On.Length - consist.Length - consist.Distance;
            double distance;

            if ( consist.CurrentDirection == Direction.Right )
            {
                if ( order.DirectionLeft == Direction.Left )
                {
                    distance = newLeft.Length - consist.Distance - Left.Vehicles.Length;
                }
                else
                {
                    distance = consist.Distance;
                }
            }
            else
            {
                if ( order.DirectionLeft == Direction.Left )
                {
                    distance = newLeft.Length - DistanceFromEndOriginal - Left.Vehicles.Length;
                }
                else
                {
                    distance = DistanceFromEndOriginal;
                }
            }

            return distance;
        }

        /// <summary>
        /// Mirror of GetNewLeftDistance for the Right half. A half facing Left keeps a value from
        /// the parent, and a half facing Right is measured from the other end of newRight.
        /// </summary>
        private static double GetNewRightDistance( Consist Left, Consist Right, Consist consist, UncoupleOrder order )
        {
            ConsistQueue newRight, newLeft;

            ComputeSplitQueues( consist, order, out newRight, out newLeft );

            double DistanceFromEndOriginal = consist.On.Length - consist.Length - consist.Distance;
            double distance;

            if ( consist.CurrentDirection == Direction.Right )
            {
                if ( order.DirectionRight == Direction.Left )
                {
                    distance = DistanceFromEndOriginal;
                }
                else
                {
                    distance = newRight.Length - DistanceFromEndOriginal - Right.Vehicles.Length;
                }
            }
            else
            {
                if ( order.DirectionRight == Direction.Left )
                {
                    distance = consist.Distance;
                }
                else
                {
                    distance = newRight.Length - consist.Distance - Right.Vehicles.Length;
                }
            }

            return distance;
        }

        /// <summary>
        /// Splits the parent's queue at the splitting track into left and right parts. The queue is
        /// walked from the rear end (On.First when the parent heads Right, otherwise On.Last) to
        /// the leading end. Each call recomputes SplittingTrack, so the split reflects the parent's
        /// current position.
        /// </summary>
        private static void ComputeSplitQueues( Consist consist, UncoupleOrder order, out ConsistQueue rightQueue, out ConsistQueue leftQueue )
        {
            Track trackPosition = SplittingTrack( consist, order );

            Track beginning, end;

            if ( consist.CurrentDirection == Direction.Right )
            {
                end = consist.On.Last;
                beginning = consist.On.First;
            }
            else
            {
                end = consist.On.First;
                beginning = consist.On.Last;
            }

            ConsistQueue.Split( consist.On, beginning, trackPosition, end, out leftQueue, out rightQueue );
        }

        /// <summary>
        /// Finds the signal the Left half faces. For DirectionLeft Right, the search starts from
        /// newRight or from the parent's leading track and runs into the parent's Ahead queue. For
        /// DirectionLeft Left, it runs either from the rear track into the reversed Behind queue,
        /// or from the leading track into Ahead. SetCurrentSignalPerceived gets the result even
        /// when it is null, while signalAhead and the speed change only when a signal is found.
        /// </summary>
        private void ComputeLookAheadLeft( Consist original, Consist Left, UncoupleOrder order )
        {
            ConsistQueue newRight, newLeft;

            ComputeSplitQueues( original, order, out newRight, out newLeft );

            ConsistQueue leftConsist = new ConsistQueue( );
            Signal sig;

            if ( order.DirectionLeft == Direction.Right )
            {
                if ( original.CurrentDirection == Direction.Right )
                {
                    leftConsist.Enqueue( newRight );
                    leftConsist.Enqueue( original.Ahead );
                    sig = ConsistQueue.FindSignal( leftConsist, Direction.Right );
                }
                else
                {
                    leftConsist.Enqueue( original.On.Last );
                    leftConsist.Enqueue( original.Ahead );
                    sig = ConsistQueue.FindSignal( leftConsist, Direction.Right );
                }
            }
            else
            {
                if ( original.CurrentDirection == Direction.Right )
                {
                    leftConsist.Enqueue( original.On.First );
                    leftConsist.Enqueue( ConsistQueue.Reverse( original.Behind ) );
                    sig = ConsistQueue.FindSignal( leftConsist, Direction.Left );
                }
                else
                {
                    leftConsist.Enqueue( original.On.Last );
                    leftConsist.Enqueue( original.Ahead );
                    sig = ConsistQueue.FindSignal( leftConsist, Direction.Left );
                }
            }

            Left.SetCurrentSignalPerceived( sig );

            if ( sig != null )
            {
                Left.signalAhead = sig;

                if ( sig.IsProceed )
                {
                    Left.CurrentSignalSpeed = sig.TargetSpeed / 3.6;
                }
                else
                {
                    Left.CurrentSignalSpeed = 0;
                }
            }
        }

        /// <summary>
        /// Mirror of ComputeLookAheadLeft for the Right half. For DirectionRight Left on a parent
        /// heading Left, it searches newLeft followed by the parent's Ahead queue.
        /// </summary>
        private void ComputeLookAheadRight( Consist original, Consist Right, UncoupleOrder order )
        {
            ConsistQueue newRight, newLeft;

            ComputeSplitQueues( original, order, out newRight, out newLeft );

            ConsistQueue rightConsist = new ConsistQueue( );
            Signal sig;

            if ( order.DirectionRight == Direction.Right )
            {
                if ( original.CurrentDirection == Direction.Right )
                {
                    rightConsist.Enqueue( original.On.Last );
                    rightConsist.Enqueue( original.Ahead );
                    sig = ConsistQueue.FindSignal( rightConsist, Direction.Right );
                }
                else
                {
                    rightConsist.Enqueue( original.On.Last );
                    rightConsist.Enqueue( ConsistQueue.Reverse( original.Behind ) );
                    sig = ConsistQueue.FindSignal( rightConsist, Direction.Right );
                }
            }
            else
            {
                if ( original.CurrentDirection == Direction.Right )
                {
                    rightConsist.Enqueue( original.On.First );
                    rightConsist.Enqueue( ConsistQueue.Reverse( original.Behind ) );
                    sig = ConsistQueue.FindSignal( rightConsist, Direction.Left );
                }
                else
                {
                    rightConsist.Enqueue( newLeft );
                    rightConsist.Enqueue( original.Ahead );
                    sig = ConsistQueue.FindSignal( rightConsist, Direction.Left );
                }
            }

            Right.SetCurrentSignalPerceived( sig );

            if ( sig != null )
            {
                Right.signalAhead = sig;

                if ( sig.IsProceed )
                {
                    // A proceed aspect is converted with the same division by 3.6 as elsewhere,
                    // and a stop aspect gives 0.
                    Right.CurrentSignalSpeed = sig.TargetSpeed / 3.6;
                }
                else
                {
                    Right.CurrentSignalSpeed = 0;
                }
            }
        }

        /// <summary>
        /// Public so that other code can ask listeners to refresh after any change to the train
        /// set, not only after coupling or uncoupling.
        /// </summary>
        public void UpdateTrainUI( )
        {
            if ( onCoupleUncouple != null )
            {
                onCoupleUncouple( );
            }
        }

        /// <summary>
        /// When a consist is at a platform stop, an ArriveOnly stop already visited at that station
        /// in its previous stop list means the arrival has taken place. The first DepartOnly stop
        /// for the same station in the consist's new list is then marked visited, so the departure
        /// is not treated as still pending.
        /// </summary>
        internal static void HandoverPlatformStops( Consist consist, List<PlatformItem> previousStops )
        {
            if ( consist.IsAtPlatformStop )
            {
                PlatformItem current = previousStops.Find( pfi => pfi.Platform.Station == consist.On.Last.Platform.Station && pfi.Visited && pfi.StopType == PlatformItem.PlatformStopType.ArriveOnly );

                if ( current != null )
                {
                    PlatformItem item = consist.PlatformStops.Find( pfi => pfi.StopType == PlatformItem.PlatformStopType.DepartOnly && pfi.Platform.Station == current.Platform.Station );
                    if ( item != null )
                    {
                        item.Visited = true;
                    }
                }
            }
        }

        /// <summary>
        /// Passes the consist's ID and current mode to listeners, if any.
        /// </summary>
        internal void ModeChange( Consist consist )
        {
            if ( onConsistModeChange != null )
            {
                onConsistModeChange( consist.ID, consist.ConsistMode );
            }
        }

        /// <summary>
        /// Passes the consist's ID and StationDepartTime to listeners, if any.
        /// </summary>
        internal void StationDepartSet( Consist consist )
        {
            if ( onConsistSetStationDepart != null )
            {
                onConsistSetStationDepart( consist.ID, consist.StationDepartTime );
            }
        }

        /// <summary>
        /// Passes only the consist's ID to listeners, if any.
        /// </summary>
        internal void DepartureProcedureStarted( Consist consist )
        {
            if ( onConsistDepartStarted != null )
            {
                onConsistDepartStarted( consist.ID );
            }
        }

        /// <summary>
        /// Returns the first consist whose leading track (On.Last) is the given track, or null.
        /// With several such consists, which one is returned follows Hashtable order, which is not
        /// defined.
        /// </summary>
        internal Consist GetTrainOnTrack( Track spawnTrack )
        {
            Consist result = null;

            IDictionaryEnumerator enumer = consists.GetEnumerator( );

            while ( enumer.MoveNext( ) )
            {
                if ( ( ( Consist )enumer.Value ).On.Last == spawnTrack )
                {
                    result = ( Consist )enumer.Value;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Calls Unload on every consist, then empties both the consist and the physics tables.
        /// LoadConsistPhysics and Load can then repopulate them without duplicate-key failures.
        /// </summary>
        public void Unload( )
        {
            // Unload old consist list            
            
            IDictionaryEnumerator e = this.consists.GetEnumerator();
            while (e.MoveNext())
            {
                Consist train = (Consist)e.Value;
                train.Unload();
                train.onOrdersChange -= new OnOrdersChange( OrdersChange );
            }
            this.consists.Clear();
            this.consistPhysics.Clear();
        }

        /// <summary>
        /// Unknown caller IDs are ignored, so no conversation is attached.
        /// </summary>
        public void ConnectConversation( CommConversation conversation, string resultType, string callerID )
        {
            Consist train = this.WithID( callerID );

            if ( train != null )
            {
                train.ConnectConversation( conversation, resultType );
            }
        }
    }
}
