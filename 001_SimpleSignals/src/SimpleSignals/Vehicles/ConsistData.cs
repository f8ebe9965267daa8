/*
 * Adds to Consist the spawn speed, random defects, the special pull-forward turnaround that puts a
 * reversal marker beyond a signal, direction conversions, platform-stop checks, teardown, and the
 * save/load round trip through ConsistData. Save and Load mirror each other field by field.
 * Tracks, signals, platforms, orders and the route are written as descriptions, Guids or a hash,
 * with an empty string for null, and are looked up again on the simulation. The data constructor
 * wires events and allocates empty collections before it calls Load, and Unload drops the
 * simulation reference last.
 */
using System;
using System.Collections.Generic;
using Common.Debug;
using SimpleSignals.Infrastructure;
using SimpleSignals.Interlocking;
using SimpleSignals.Simulation;
using SimpleSignals.MovementOrders;

namespace SimpleSignals.Vehicles
{
    public partial class Consist
    {
        /// <summary>
        /// Speed limits are in km/h and are divided by 3.6 to get m/s. A free first track ahead
        /// lets the train start at the lower of its technical limit and the spawn track limit. An
        /// occupied one also caps it by the stopping speed sqrt(2 · BrakeDecel · room) and by 40
        /// km/h. For example, BrakeDecel 0.5 on a 300 m spawn track with a 100 m train gives
        /// sqrt(200) ≈ 14.1 m/s, so the 40 km/h cap (≈11.1 m/s) wins.
        /// </summary>
        internal void SetSpeed()
        {
            // Spawn tracks with no section in the current direction always start at a fixed 10
            // km/h.
            if ((this.SpawnTrack.Section(this.CurrentDirection) != null))
            {
                // The room left for braking is the spawn track length minus the train length, so a
                // train as long as its track gets a stopping speed of zero.
                if (SpawnTrack.Section(CurrentDirection).FirstTrack(CurrentDirection).Occupied == false)
                    this.Speed = Math.Min(MaxTechAllowed / 3.6, SpawnTrack.MaxSpeed / 3.6);
                else
                    this.Speed = Math.Min(Math.Min(Math.Min(MaxTechAllowed / 3.6, SpawnTrack.MaxSpeed / 3.6), Math.Sqrt(2 * BrakeDecel * (SpawnTrack.Length - Length))), 40.0 / 3.6);
            }
            else
                this.Speed = 10.0 / 3.6;
        }

        /// <summary>
        /// Holds the simulated time at which a power loss ends; both power-loss triggers overwrite
        /// it.
        /// </summary>
        public System.DateTime TimeFullPowerReturns
        {
            get { return timeFullPowerReturns; }
            set { timeFullPowerReturns = value; }
        }

        /// <summary>
        /// Full and partial loss are kept mutually exclusive by clearing the other flag.
        /// Random.Next(300) returns 0 to 299, so power returns between 60 and 359 seconds of sim
        /// time after now.
        /// </summary>
        internal void TriggerFullPowerLoss()
        {
            FullPowerLoss = true;
            PartialPowerLoss = false;

            Random random = new Random();
            TimeFullPowerReturns = simulation.timer.Now.AddSeconds(60 + random.Next(300));

            if (simulation.Console != null)
                simulation.Console.Write("Train " + ID + " has suffered a full power loss due to defect.",
                    Severity.Debug);
        }

        /// <summary>
        /// Uses the same return-time property as the full loss, here 300 to 2099 seconds ahead
        /// because Random.Next(1800) returns 0 to 1799.
        /// </summary>
        internal void TriggerPartialPowerLoss()
        {
            PartialPowerLoss = true;
            FullPowerLoss = false;

            Random random = new Random();
            TimeFullPowerReturns = simulation.timer.Now.AddSeconds(300 + random.Next(1800));

            if (simulation.Console != null)
                simulation.Console.Write("Train " + ID + " has suffered a partial power loss due to defect.",
                    Severity.Debug);
        }

        /// <summary>
        /// Marks the defect and applies the emergency brake in one step, so any check of either
        /// flag sees the defect.
        /// </summary>
        internal void TriggerDefectiveEmergencyBrake()
        {
            DefectiveEmergencyBrake = true;
            EmergencyBrakeTriggered = true;

            if (simulation.Console != null)
                simulation.Console.Write("Train " + ID + " has suffered an emergency brake application due to defect.",
                    Severity.Debug);

        }

        /// <summary>
        /// Searches the tracks the train is on followed by those ahead for a signal facing the
        /// opposite direction. The loop does not stop at a match, so the last such signal in the
        /// merged queue wins. Nothing changes when none is found.
        /// </summary>
        internal void InstructSpecialPullForward()
        {
            ConsistQueue totalInfo = ConsistQueue.Merge(On, Ahead);
            for (int i = 0; i < totalInfo.Count; i++)
            {
                if (totalInfo[i].Signal(Opposite(this.CurrentDirection)) != null)
                {
                    this.SpecialPullForwardTurnAroundSignal = totalInfo[i].Signal(Opposite(CurrentDirection));
                    this.SpecialPullForwardTurnAround = true;
                }
            }
        }

        /// <summary>
        /// Finds the chosen turnaround signal in the merged On+Ahead queue and walks forward from
        /// its track until the lengths add up to the train length plus 10 m. That track must be a
        /// Boundary, or no marker is placed. Example: train 100 m, tracks from the signal 50, 40
        /// and 80 m; the sums 50, 90, 170 first reach 110 on the 80 m track. The overshoot is 170 −
        /// 110 = 60, so the marker goes 80 − 60 = 20 m into that track, and 50 + 40 + 20 = 110.
        /// </summary>
        private void ComputeSpecialTurnAroundMarker()
        {
            ConsistQueue totalInfo = ConsistQueue.Merge(On, Ahead);

            double distanceOfTrack = 0.0;
            double length = 0.0;
            for (int i = 0; i < totalInfo.Count; i++)
            {
                if (totalInfo[i].Signal(Opposite(CurrentDirection)) != null &&
                    totalInfo[i].Signal(Opposite(CurrentDirection)) == SpecialPullForwardTurnAroundSignal)
                {
                    Track track = null;
                    // The walk starts at the signal's own track, so its length counts toward the
                    // train length + 10 m.
                    for (int t = i; t < totalInfo.Count; t++)
                    {
                        distanceOfTrack += totalInfo[t].Length; // the overall distance along the queue to the track that will trigger pass in the wrong-way track
                        if (length <= Length + 10) // If I haven't already flagged a track that will trigger the pass
                        {
                            length += totalInfo[t].Length;

                            if (length >= Length + 10) // If this is the track that triggers the pass
                            {
                                length -= totalInfo[t].Length - (On.Length - distance - Length);
                                track = totalInfo[t];
                                break;
                            }

                        }
                    }
                    // If the tracks run out before the required length, or the reached track is
                    // not a Boundary, the search ends without a marker.
                    if (track == null || track.TrackType != Track.Type.Boundary)
                        break;

                    //this is the distance FROM THE START OF THE TRACK where we have to put the turnaround order
                    double nextTrackLeftuntoonmarker = distanceOfTrack - (Length + 10);
                    double nextTrackRightafterwrongwndpass = track.Length - nextTrackLeftuntoonmarker;
                    // CurrentOrders must be non-empty and its first order must be a
                    // TurnaroundOrder, or this cast throws.
                    TurnaroundOrder turn = (TurnaroundOrder)CurrentOrders.First.Value;
                    // Existing reversal markers are removed first, so at most one remains from
                    // this placement.
                    ClearTurnAroundMarkers();

                    this.AddTurnAroundMarker(track, (int)nextTrackRightafterwrongwndpass, turn);
                    // The order records the track description and its station alongside the
                    // marker.
                    turn.TurnAroundTrack = track.Description;
                    turn.TurnAroundStation = simulation.StationOfTrack(track);



                    // Only the first occurrence of the signal in the queue is handled.
                    break;

                }
            }

        }

        /// <summary>
        /// Only Left maps to Right; every other value, Right included, gives Left.
        /// </summary>
        internal static Direction Opposite(Direction dir)
        {
            if (dir == Direction.Left)
                return Direction.Right;
            else
                return Direction.Left;
        }

        /// <summary>
        /// Detaches the train from the simulation's events, schedule and tick, then clears identity
        /// fields.
        /// </summary>
        internal void Unload()
        {
            // If simulation is already null, reading its handler throws, and the empty catch lets
            // the rest of Unload carry on.
            try
            {
                onStopOrStart -= simulation.consist_onStopOrStart;
            }
            catch { }
            if (simulation != null && simulation.schedule != null)
                simulation.schedule.DisconnectTrain(this);
            this.Guid = null;
            this.MaxTechAllowed = 0;
            this.ID = null;
            profile = null;
            if (simulation != null && simulation.timer != null)
                simulation.timer.OnTick -= timer_OnTick;
            // The reference is cleared only after the schedule and timer have been reached through
            // it.
            simulation = null;
        }

        /// <summary>
        /// A track counts as a buffer only when none of these hold: it is a spawn point, it has a
        /// signal or a section facing the current direction, it is a block section, or it has a
        /// stack in that direction.
        /// </summary>
        private bool IsBuffer(Track track)
        {
            bool buf = true;
            if (track.TrackType == Track.Type.SpawnPoint)
                buf = false;
            if (track.Signal(CurrentDirection) != null)
                buf = false;
            if ((track.Section(CurrentDirection) != null) || (track.IsBlockSection))
                buf = false;
            // Stacks are keyed by the signalling Direction enum, so the vehicle direction is
            // converted first.
            if (track.Stack(VehDirectionToSigDirection(CurrentDirection)) != null)
                buf = false;
            return buf;

        }

        /// <summary>
        /// Only Reversal markers go; platform and other markers stay in the list.
        /// </summary>
        private void ClearTurnAroundMarkers()
        {
            markers.RemoveAll(marker => marker.reason == MovementMarkerReason.Reversal);
        }

        /// <summary>
        /// Compares the two separate Direction enums. The result is true only when both are Left or
        /// both are Right, so Neutral never matches.
        /// </summary>
        private bool DirectionEquals(SimpleSignals.Direction direction, Vehicles.Direction CurrentDirection)
        {
            return ((direction == SimpleSignals.Direction.Left && CurrentDirection == Direction.Left) ||
                    ((direction == SimpleSignals.Direction.Right && CurrentDirection == Direction.Right)));
        }
        /// <summary>
        /// Left and Right map across and Neutral throws. Any other value falls through to Left.
        /// </summary>
        public static Direction SigDirectionToVehDirection(SimpleSignals.Direction direction)
        {
            if (direction == SimpleSignals.Direction.Left)
                return Direction.Left;
            if (direction == SimpleSignals.Direction.Right)
                return Direction.Right;
            if (direction == SimpleSignals.Direction.Neutral)
                throw new Exception("Cannot convert Neutral signal direction to vehicle direction.");
            return Direction.Left; //shouldn't get here
        }

        /// <summary>
        /// Vehicle Left and Right map to the same signalling values; anything else gives Left.
        /// </summary>
        public static SimpleSignals.Direction VehDirectionToSigDirection(Vehicles.Direction direction)
        {
            if (direction == Direction.Left)
                return SimpleSignals.Direction.Left;
            if (direction == Direction.Right)
                return SimpleSignals.Direction.Right;
            return SimpleSignals.Direction.Left; //shouldn't get here
        }

        /// <summary>
        /// Scans the stops in list order and stops at the first qualifying one. An arrival stop
        /// (ArriveOnly or ArriveDepart) qualifies when it is at stationName and not yet visited. A
        /// DepartOnly stop qualifies only when it is the first stop, is unvisited and at
        /// stationName, and the train has no SpawnTrack. Other stop types are ignored, and an empty
        /// list gives false.
        /// </summary>
        private bool StopsAtThisStation(string stationName)
        {
            bool doesStopAtThisStation = false;
            for (int i = 0; i < PlatformStops.Count; i++)
            {

                if (PlatformStops[i].StopType == PlatformItem.PlatformStopType.ArriveOnly ||
                    PlatformStops[i].StopType == PlatformItem.PlatformStopType.ArriveDepart)
                {
                    if (PlatformStops[i].Platform.Station != stationName)
                        continue;

                    if (PlatformStops[i].Visited == true)
                        continue;


                    doesStopAtThisStation = true;
                    break;
                }
                else if (PlatformStops[i].StopType == PlatformItem.PlatformStopType.DepartOnly)
                {
                    if (this.SpawnTrack == null && i == 0 && PlatformStops[i].Platform.Station == stationName && PlatformStops[i].Visited == false)
                    {
                        doesStopAtThisStation = true;
                        break;
                    }
                }
            }
            return doesStopAtThisStation;
        }

        /// <summary>
        /// Looks only at the last track in On, and only at Platform markers on that track for that
        /// track's platform. The train is at the platform when its remaining distance on the track
        /// is within 5 m of the marker's. Example: track 200 m, train 100 m, Distance 40 gives 60;
        /// a marker at 138 gives 62, a 2 m difference, so true. A marker at 135 gives 65, exactly
        /// 5, so false.
        /// </summary>
        private bool IsAtPlatform()
        {
            bool res = false;
            if (On.Last.HasPlatform)
            {
                foreach (MovementMarker m in this.markers)
                {
                    if (m.reason == MovementMarkerReason.Platform &&
                        m.track == On.Last && m.platform == on.Last.Platform)
                    {
                        double distanceToPlatformMarker = (on.Last.Length - this.Length - this.Distance);
                        double distanceToPlatformTrack = On.Last.Length - m.distance;
                        if (Math.Abs(distanceToPlatformMarker - distanceToPlatformTrack) < 5)
                        {
                            res = true;
                            break;
                        }
                    }
                }
            }
            return res;
        }

        #region Load & Save

        /// <summary>
        /// Rebuilds a consist from saved data. simulation must not be null, since its handler,
        /// timer and lookups are used here and in Load. The queues, markers and stops are allocated
        /// empty before Load runs. LoadConsistQueue appends to whatever queue it is given, so
        /// filled queues would duplicate tracks.
        /// </summary>
        internal Consist(Simulation.Sim simulation, SimpleSignals.Serialization.SimLoadSave.ConsistData data)
        {
            this.simulation = simulation;

            onStopOrStart += simulation.consist_onStopOrStart;

            this.Guid = data.guid;
            this.MaxTechAllowed = data.maxTechAllowed;
            this.ID = data.id;

            // Some fields set here, such as direction and isEngineeringTrain, are assigned again
            // by Load from the same data.
            this.spawnDirection = (SimpleSignals.Vehicles.Direction)data.spawnDirection;
            this.direction = (SimpleSignals.Vehicles.Direction)data.direction;
            this.IsEngineeringTrain = data.isEngineeringTrain;
            this.FAC = data.fac;

            this.headedTowards = data.headedTowards;
            // Load does not assign this field, so this is where the brake-release time is
            // restored.
            this.timeBrakesWillBeReleased = data.brakesAreNotReleasedBeforeTime;


            markers = new List<MovementMarker>();
            behind = new ConsistQueue();
            on = new ConsistQueue();
            ahead = new ConsistQueue();
            profile = new TrackProfile();
            // The tick subscription made here is the one Unload removes.
            simulation.timer.OnTick += new Common.Helpers.SimTimerTick(timer_OnTick);


            this.TimeToCallAboutBeingStopped = data.timeToCallAboutBeingStopped;
            PlatformStops = new List<PlatformItem>();

            Load(data);


        }

        /// <summary>
        /// Copies the full runtime state into data. Object references are written as identifiers:
        /// tracks and signals by Description, platforms by Guid, the route by hash, and the couple
        /// target by guid. An empty string stands for null, and enums are stored as int. Anything
        /// added to the state needs a matching line here and in Load to survive a save and load.
        /// </summary>
        internal void Save(ref SimpleSignals.Serialization.SimLoadSave.ConsistData data)
        {
            data.acceleration = _acceleration;
            data.ahead = new List<string>();
            SaveConsistQueue(this.ahead, ref data.ahead);
            data.behind = new List<string>();
            SaveConsistQueue(this.behind, ref data.behind);
            data.on = new List<string>();
            SaveConsistQueue(this.on, ref data.on);
            data.callingAboutSignalWrongExit = this.callingAboutSignalWrongExit;
            data.commCycle = this.commCycle;
            data.coupledPlatformStop = this.coupledPlatformStop;
            data.coupleTarget = this.coupleTarget == null ? "" : this.coupleTarget.guid;
            data.CurrentDistancePerceived = this.CurrentDistancePerceived;
            // Orders are stored through the lists' AsList form and rebuilt by the
            // MovementOrderList constructor in Load.
            data.currentOrders = this.currentOrders.AsList;
            data.CurrentSectionPerceived = this.CurrentSectionPerceived == null ? "" : this.CurrentSectionPerceived.Description;
            data.CurrentSignalPerceived = this.CurrentSignalPerceived == null ? "" : this.CurrentSignalPerceived.Description;
            data.currentSignalSpeed = this.currentSignalSpeed;
            data.CurrentTargetSpeedPerceived = this.CurrentTargetSpeedPerceived;
            data.DefectiveEmergencyBrake = this.DefectiveEmergencyBrake;
            data.departureApproved = this.departureApproved;
            data.departureProcedureDelay = this.departureProcedureDelay;
            data.didRunAwayFromCatenary = this.didRunAwayFromCatenary;
            data.didRunIntoEarthedCatenary = this.didRunInToEarthedCatenary;
            data.didRunIntoPossession = this.didRunInToPossession;
            data.direction = (int)this.direction;
            data.distance = this.distance;
            data.DoingCallOrder = this.DoingCallOrder;
            data.driverCommunication = this.driverCommunication;
            data.spawnTime = this.SpawnTime;
            data.emergencyBrakeTriggered = this.emergencyBrakeTriggered;
            data.exitFullName = this.exitFullName;
            data.expectedTime = this.expectedTime;
            data.fac = this.fac;
            data.failureTime = this.failureTime;
            data.FullPowerLoss = this.FullPowerLoss;
            data.guid = this.guid;
            data.headedTowards = this.headedTowards;
            data.hasDriver = this.hasDriver;
            data.id = this.id;
            data.interval = this.interval;
            data.isAtPlatformStop = this.isAtPlatformStop;
            data.isEngineeringTrain = this.isEngineeringTrain;
            data.lastUpdate = this.lastUpdate;
            data.length = this.length;
            // Markers refer to their turnaround order by Guid, which LoadMarkers matches against
            // currentOrders.
            this.SaveMarkers(ref data.markers);
            data.mayProceedOutOfPossession = this.mayProceedOutOfPossession;
            data.maxTechAllowed = this.maxTechAllowed;
            data.mode = (int)this.mode;
            data.needsToExecuteDepartureProcedure = this.needsToExecuteDepartureProcedure;
            data.observedBlockOccupation = this.observedBlockOccupation;
            data.observedBlockSectionIncVisibility = this.observedBlockSectionIncVisibility;
            data.observedConsist = this.observedConsist;
            data.observedMarker = this.observedMarker;
            data.observedSignal = this.observedSignal;
            data.observedSignalDistanceIncVisibility = this.observedSignalDistanceIncVisibility;
            data.observedSignalIncVisibility = this.observedSignalIncVisibility;
            data.ordersLocked = this.ordersLocked;
            data.PartialPowerLoss = this.PartialPowerLoss;
            data.permitted = this.permitted;
            data.physics = this.physics;
            SavePlatformStops(ref data.platformStops, platformStops);
            SavePlatformCache(ref data.platformCache, platformCache);
            data.preparedOrders = this.preparedOrders.AsList;
            data.readyToDie = this.readyToDie;
            data.route = this.route != null ? this.route.hash : "";
            data.runningOnSight = this.runningOnSight;
            data.signalAhead = this.signalAhead != null ? this.signalAhead.Description : "";
            data.SignalAheadOfPlatform = this.SignalAheadOfPlatform != null ? this.SignalAheadOfPlatform.Description : "";
            data.spawnOnce = this.spawnOnce;
            data.spawnTrack = this.spawnTrack != null ? this.spawnTrack.Description : "";
            data.specialPullForwardTurnAround = this.specialPullForwardTurnAround;
            data.specialPullForwardTurnAroundSignal = this.specialPullForwardTurnAroundSignal != null ? this.specialPullForwardTurnAroundSignal.Description : "";
            data.specialReverseTurnAround = this.specialReverseTurnAround;
            data.speed = this.speed;
            data.StackTrainHasReachedOfferPoint = this.StackTrainHasReachedOfferPoint;
            data.stackWaitForSignal = this.stackWaitForSignal != null ? this.stackWaitForSignal.Description : "";
            data.stationDepartTime = this.stationDepartTime;
            data.stoppedForTrain = this.stoppedForTrain;
            data.timeAtWhichTrainStopped = this.timeAtWhichTrainStopped;
            data.timeOut = this.timeOut;
            data.TimeTargetTrainCallsInForPower = this.TimeTargetTrainCallsInForPower;
            data.timeToBlowTrainWhistle = this.timeToBlowTrainWhistle;
            data.timeToCallAboutBeingStopped = this.timeToCallAboutBeingStopped;
            data.timeToCallAboutBeingStoppedforWrongSignalDirection = this.timeToCallAboutBeingStoppedforWrongSignalDirection;
            data.timeToCallReadyForDeparture = this.timeToCallReadyForDeparture;
            data.timeToTransferPreparedOrders = this.timeToTransferPreparedOrders;
            data.train_Type = this.train_type;
            data.trainContinuesinWrongDirection = this.trainContinuesInWrongDirection;
            data.trainInstructions = this.trainInstructions;
            data.trainIsSendInWrongDirection = this.trainIsSendInWrongDirection;
            data.vehicles = this.vehicles;
            data.waitForSignalAheadOfPlatform = this.waitForSignalAheadOfPlatform;
            data.waitingOnStack = this.waitingOnStack;
            data.waitingToCallAboutBeingStopped = this.waitingToCallAboutBeingStopped;
            data.WarnOnceSetRouteBeforeReady = this.WarnOnceSetRouteBeforeReady;
            data.wasInOverSpeedSituation = this.wasInOverspeedSituation;
            data.wasStanding = this.wasStanding;
            data.wrongLineTargetTrack = this.wrongLineTargetTrack != null ? this.wrongLineTargetTrack.Description : "";
            data.previousNextSignalTargetSpeed = this.previousNextSignalTargetSpeed;
            data.overNextSignalTargetSpeed = this.overNextSignalTargetSpeed;
            data.nextSignalTargetSpeed = this.nextSignalTargetSpeed;
            data.myLastSignalWasAYellowSignal = this.myLastSignalWasAYellowSignal;
            data.hasPassedSignal = this.hasPassedSignal;
            data.backValueOfNextSignalTargetSpeed = this.backValueOfnextSignalTargetSpeed;
        }

        /// <summary>
        /// Stores each cached queue as an ordered list of track descriptions, keyed by platform
        /// Guid. A null cache is saved as an empty dictionary, and two platforms sharing a Guid
        /// would make Add throw.
        /// </summary>
        private static void SavePlatformCache(ref Dictionary<string, List<string>> dictionary, Dictionary<Platform, ConsistQueue> platformCache)
        {
            dictionary = new Dictionary<string, List<string>>();
            if (platformCache != null)
            {
                foreach (var kv in platformCache)
                {
                    List<string> list = new List<string>();
                    SaveConsistQueue(kv.Value, ref list);
                    dictionary.Add(kv.Key.Guid, list);
                }
            }
        }

        /// <summary>
        /// Each stop keeps its times, visited flag and stop type (as int), and refers to its
        /// platform by Guid for LoadPlatformStops to resolve.
        /// </summary>
        internal static void SavePlatformStops(ref List<SimpleSignals.Serialization.SimLoadSave.PlatformItemData> list, List<PlatformItem> platformStops)
        {
            list = new List<SimpleSignals.Serialization.SimLoadSave.PlatformItemData>();
            foreach (var p in platformStops)
            {
                var data = new SimpleSignals.Serialization.SimLoadSave.PlatformItemData();
                data.arrive = p.Arrive;
                data.depart = p.Depart;
                data.platform = p.Platform.Guid;
                data.stopType = (int)p.StopType;
                data.visited = p.Visited;
                list.Add(data);
            }
        }

        /// <summary>
        /// Writes one record per marker. A missing order or platform is written as an empty string,
        /// and the track is written by its description.
        /// </summary>
        private void SaveMarkers(ref List<SimpleSignals.Serialization.SimLoadSave.MovementMarkerData> list)
        {
            list = new List<SimpleSignals.Serialization.SimLoadSave.MovementMarkerData>();
            foreach (var m in this.markers)
            {
                var data = new SimpleSignals.Serialization.SimLoadSave.MovementMarkerData();
                data.distance = m.distance;
                data.order = m.order == null ? "" : m.order.Guid;
                data.platform = m.platform == null ? "" : m.platform.Guid;
                data.reason = (int)m.reason;
                data.track = m.track.Description;
                list.Add(data);
            }
        }

        /// <summary>
        /// Builds a copy through temp.Enqueue(queue) and drains the copy, so the source queue is
        /// never dequeued here. The descriptions come out front to back.
        /// </summary>
        internal static void SaveConsistQueue(ConsistQueue queue, ref List<string> list)
        {
            list = new List<string>();
            ConsistQueue temp = new ConsistQueue();
            temp.Enqueue(queue);
            while (temp.Count > 0)
            {
                list.Add(temp.Dequeue().Description);
            }
        }
        /// <summary>
        /// Mirrors Save. Identifiers are resolved through the simulation's TrackByDescription,
        /// SignalByName, platform list and routeList.WithHash, so the layout must be loaded first.
        /// </summary>
        internal void Load(SimpleSignals.Serialization.SimLoadSave.ConsistData data)
        {
            _acceleration = data.acceleration;
            // The queues are appended to, not replaced, so they must be empty here; the data
            // constructor allocates them fresh just before calling Load.
            LoadConsistQueue(ref ahead, data.ahead);
            LoadConsistQueue(ref behind, data.behind);
            LoadConsistQueue(ref on, data.on);
            callingAboutSignalWrongExit = data.callingAboutSignalWrongExit;
            commCycle = data.commCycle;
            coupledPlatformStop = data.coupledPlatformStop;
            CurrentDistancePerceived = data.CurrentDistancePerceived;
            // currentOrders is restored before LoadMarkers, which links markers back to these
            // orders by Guid.
            currentOrders = new MovementOrderList(data.currentOrders);
            CurrentSectionPerceived = simulation.TrackByDescription(data.CurrentSectionPerceived);
            CurrentSignalPerceived = simulation.SignalByName(data.CurrentSignalPerceived);
            currentSignalSpeed = data.currentSignalSpeed;
            CurrentTargetSpeedPerceived = data.CurrentTargetSpeedPerceived;
            DefectiveEmergencyBrake = data.DefectiveEmergencyBrake;
            departureApproved = data.departureApproved;
            departureProcedureDelay = data.departureProcedureDelay;
            didRunAwayFromCatenary = data.didRunAwayFromCatenary;
            didRunInToEarthedCatenary = data.didRunIntoEarthedCatenary;
            didRunInToPossession = data.didRunIntoPossession;
            direction = (SimpleSignals.Vehicles.Direction)data.direction;
            distance = data.distance;
            DoingCallOrder = data.DoingCallOrder;
            driverCommunication = data.driverCommunication;
            SpawnTime = data.spawnTime;
            emergencyBrakeTriggered = data.emergencyBrakeTriggered;
            exitFullName = data.exitFullName;
            expectedTime = data.expectedTime;
            failureTime = data.failureTime;
            FullPowerLoss = data.FullPowerLoss;
            hasDriver = data.hasDriver;
            id = data.id;
            interval = data.interval;
            isAtPlatformStop = data.isAtPlatformStop;
            isEngineeringTrain = data.isEngineeringTrain;
            lastUpdate = data.lastUpdate;
            length = data.length;
            // Replaces the marker list wholesale; any markers present before are discarded.
            LoadMarkers(data.markers);
            mayProceedOutOfPossession = data.mayProceedOutOfPossession;
            mode = (SimpleSignals.Vehicles.Mode)data.mode;
            needsToExecuteDepartureProcedure = data.needsToExecuteDepartureProcedure;
            observedBlockOccupation = data.observedBlockOccupation;
            observedBlockSectionIncVisibility = data.observedBlockSectionIncVisibility;
            observedConsist = data.observedConsist;
            observedMarker = data.observedMarker;
            observedSignal = data.observedSignal;
            observedSignalDistanceIncVisibility = data.observedSignalDistanceIncVisibility;
            observedSignalIncVisibility = data.observedSignalIncVisibility;
            ordersLocked = data.ordersLocked;
            PartialPowerLoss = data.PartialPowerLoss;
            permitted = data.permitted;
            physics = data.physics;
            // Both stops and cache are rebuilt from scratch; PlatformItem resolves its own
            // platform from the saved data.
            LoadPlatformStops(data.platformStops, ref platformStops, simulation);
            LoadPlatformCache(data.platformCache, ref platformCache, simulation);
            preparedOrders = new MovementOrderList(data.preparedOrders);
            readyToDie = data.readyToDie;
            route = simulation.routeList.WithHash(data.route);
            runningOnSight = data.runningOnSight;
            signalAhead = simulation.SignalByName(data.signalAhead);
            SignalAheadOfPlatform = simulation.SignalByName(data.SignalAheadOfPlatform);
            spawnOnce = data.spawnOnce;
            spawnTrack = simulation.TrackByDescription(data.spawnTrack);
            specialPullForwardTurnAround = data.specialPullForwardTurnAround;
            specialPullForwardTurnAroundSignal = simulation.SignalByName(data.specialPullForwardTurnAroundSignal);
            specialReverseTurnAround = data.specialReverseTurnAround;
            speed = data.speed;
            StackTrainHasReachedOfferPoint = data.StackTrainHasReachedOfferPoint;
            stackWaitForSignal = simulation.SignalByName(data.stackWaitForSignal);
            stationDepartTime = data.stationDepartTime;
            stoppedForTrain = data.stoppedForTrain;
            timeAtWhichTrainStopped = data.timeAtWhichTrainStopped;
            timeOut = data.timeOut;
            TimeTargetTrainCallsInForPower = data.TimeTargetTrainCallsInForPower;
            timeToBlowTrainWhistle = data.timeToBlowTrainWhistle;
            timeToCallAboutBeingStopped = data.timeToCallAboutBeingStopped;
            timeToCallAboutBeingStoppedforWrongSignalDirection = data.timeToCallAboutBeingStoppedforWrongSignalDirection;
            timeToCallReadyForDeparture = data.timeToCallReadyForDeparture;
            timeToTransferPreparedOrders = data.timeToTransferPreparedOrders;
            train_type = data.train_Type;
            trainContinuesInWrongDirection = data.trainContinuesinWrongDirection;
            trainInstructions = data.trainInstructions;
            trainIsSendInWrongDirection = data.trainIsSendInWrongDirection;
            vehicles = data.vehicles;
            waitForSignalAheadOfPlatform = data.waitForSignalAheadOfPlatform;
            waitingOnStack = data.waitingOnStack;
            waitingToCallAboutBeingStopped = data.waitingToCallAboutBeingStopped;
            WarnOnceSetRouteBeforeReady = data.WarnOnceSetRouteBeforeReady;
            wasInOverspeedSituation = data.wasInOverSpeedSituation;
            wasStanding = data.wasStanding;
            wrongLineTargetTrack = simulation.TrackByDescription(data.wrongLineTargetTrack);
            previousNextSignalTargetSpeed = data.previousNextSignalTargetSpeed;
            overNextSignalTargetSpeed = data.overNextSignalTargetSpeed;
            nextSignalTargetSpeed = data.nextSignalTargetSpeed;
            myLastSignalWasAYellowSignal = data.myLastSignalWasAYellowSignal;
            hasPassedSignal = data.hasPassedSignal;
            backValueOfnextSignalTargetSpeed = data.backValueOfNextSignalTargetSpeed;
        }
        /// <summary>
        /// Rebuilds each saved queue, then finds its platform by Guid. An entry whose platform no
        /// longer exists is dropped without error.
        /// </summary>
        private void LoadPlatformCache(Dictionary<string, List<string>> savedPlatformCache, ref Dictionary<Platform, ConsistQueue> platformCache, Simulation.Sim simulation)
        {
            platformCache = new Dictionary<Platform, ConsistQueue>();
            foreach (var kv in savedPlatformCache)
            {
                String platformGUID = kv.Key;
                ConsistQueue queue = new ConsistQueue();
                LoadConsistQueue(ref queue, kv.Value);
                Platform platform = simulation.platforms.Find(p => p.Guid == platformGUID);
                if (platform != null)
                {
                    platformCache.Add(platform, queue);
                }
            }
        }

        /// <summary>
        /// Creates a queue only when given null; otherwise it appends each resolved track behind
        /// whatever is already queued, in saved order.
        /// </summary>
        private void LoadConsistQueue(ref ConsistQueue queue, List<string> list)
        {
            if (queue == null)
                queue = new ConsistQueue();
            foreach (string t in list)
            {
                queue.Enqueue(simulation.TrackByDescription(t));
            }
        }

        /// <summary>
        /// Replaces the list outright, building each stop through PlatformItem's data constructor
        /// with the simulation.
        /// </summary>
        internal static void LoadPlatformStops(List<SimpleSignals.Serialization.SimLoadSave.PlatformItemData> list, ref List<PlatformItem> platformStops, Simulation.Sim simulation)
        {
            platformStops = new List<PlatformItem>();
            foreach (var l in list)
            {
                platformStops.Add(new PlatformItem(l, simulation));
            }
        }

        /// <summary>
        /// The order is relinked by matching its saved Guid against currentOrders, taking the first
        /// match. The match is cast to TurnaroundOrder, so a match of another order type throws.
        /// With no match the order stays null. The platform is taken by Guid from the simulation's
        /// list and the track by description.
        /// </summary>
        private void LoadMarkers(List<SimpleSignals.Serialization.SimLoadSave.MovementMarkerData> list)
        {
            this.markers = new List<MovementMarker>();
            foreach (var l in list)
            {
                var m = new MovementMarker();
                m.distance = l.distance;
                m.order = null;
                foreach (var o in this.currentOrders)
                {
                    if (o.Guid == l.order)
                    {
                        m.order = (TurnaroundOrder)o;
                        break;
                    }
                }
                m.platform = simulation.platforms.Find(platform => l.platform == platform.Guid);
                m.reason = (MovementMarkerReason)l.reason;
                m.track = simulation.TrackByDescription(l.track);
                this.markers.Add(m);
            }
        }


        #endregion
    }
}
