/*
 * Works out, on each pass of ComputeSpeed, the speed, acceleration and mode of a consist. It scans
 * the track profile for the tightest braking curve and combines that with the track, technical and
 * driver limits. It then handles catenary, possession and emergency-brake incidents, along with
 * the signaller calls they lead to, and picks traction or coasting from the power state.
 * CheckForOperationalRules runs after that and may overwrite the acceleration with signal and
 * visibility rules. Speed is then integrated over interval, and timetable stops are scored.
 * ConsistModeSetting is copied to ConsistMode only once TimeOut has passed. Speeds are kept in
 * m/s, while profile, signal target and rule thresholds are in km/h.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using SimpleSignals.Infrastructure;
using SimpleSignals.GamePlay;
using SimpleSignals.Simulation;
using SimpleSignals.Interlocking;
using SimpleSignals.MovementOrders;

using SalaryValues = SimpleSignals.GamePlay.Salary.SalaryValues;

namespace SimpleSignals.Vehicles
{
    /// <summary>
    /// A consist is a set of locomotives and cars.
    /// </summary>
    [Serializable()]
    public partial class Consist
    {
        #region Consist Public Constants
                
        public const double averageVisibility = 5000;

        #endregion Consist Public Constants        
        
        #region Consist Private Constants
        
        /// <summary>
        /// Time in seconds to check the consist vehicle times of staff change.
        /// </summary>
        private const double STAFF_CHANGE_MIN_TIME = 10;

        /// <summary>
        /// If the consist is a passenger train, then wait a few seconds before moving off.
        /// </summary>
        private const double DEPARTUREDELAY_PASSENGERS = 10;

        /// <summary>
        /// If the consist is not a passenger train, it needs to allow a little longer to ensure the driver
        /// has time to check the train's brakes, etc.
        /// </summary>
        private const double DEPARTUREDELAY_NON_PASSENGERS = 15;

        /// <summary>
        /// At 100% station dwelling, trains must stay in a station for at least 2 minutes.
        /// </summary>
        private const int MINSTATIONDWELLINGTIMEAT100 = 120;

        /// <summary>
        /// At 100% station dwelling, trains must stay in a station a maximum of 8 mins.
        /// </summary>
        private const int MAXSTATIONDWELLINGTIMEAT100 = 480;

        private const double COUPLE_DISTANCE_THRESHOLD = 1; // No need to be closer than this for a couple

        private const double STOPBUFFER = 10;

        /// <summary>
        /// 11.111 is 40kmh
        /// </summary>
        private const double PRESTOPLIMIT = 11.111;

        /// <summary>
        /// 8.333333 is 30kmh
        /// </summary>
        private const double PROPELLIMIT = 8.333333333333334;

        #endregion
        
        #region Consist Private Variables

        /// <summary>
        /// Mode chosen during the current ComputeSpeed pass; it only becomes ConsistMode at the end
        /// of that method, and only once TimeOut has passed and no cab switch or direction change
        /// is in progress.
        /// </summary>
        private Mode consistModeSetting;
        /// <summary>
        /// Recomputed on every ComputeSpeed pass: true when the tightest braking limit found in the
        /// profile is a Consist that is nearer than the next signal. CheckForOperationalRules uses
        /// it to keep a standing train from moving off.
        /// </summary>
        private bool iSeeATrainAheadBeforeFirstSignal;
        private bool isAtPlatformStop; // used to prevent consist stopping on platform for a second time
        private bool coupledPlatformStop;
        private bool DoingCallOrder; // this var is used for checking if we are due to execute a call order, so we can do it
        private bool specialReverseTurnAround; // this var is used for checking if we are due to execute a special reverse turn around

        /// <summary>
        /// Caches the consist queue per platform.
        /// </summary>
        private Dictionary<Platform, ConsistQueue> platformCache;

        private bool terminated;
        private DateTime spawnTime;
        private int minutesDelayed;
        private bool commCycle;
        private Track wrongLineTargetTrack; // used if the driver has been given verbal authority to set the route for the correct line this train should be on.
        
        private RollingStockList vehicles;

        private string lastUILocation;
        private string guid;

        private string trainInstructions;

        private MovementOrderList currentOrders; // the orders the drivers thinks he still has
        private MovementOrderList preparedOrders; // the orders the drivers has written down
        private bool ordersLocked; // this consist can no longer receive new orders

        private Consist coupleTarget;

        private string train_type;
        private string exitFullName;

        private List<PlatformItem> platformStops;

        /// <summary>
        /// Set to signalAhead, together with waitForSignalAheadOfPlatform = true, when a correct
        /// timetable arrival is scored at a platform.
        /// </summary>
        public Signal SignalAheadOfPlatform;
        public bool waitForSignalAheadOfPlatform;

        /// <summary>
        /// ComputeSpeed overwrites the speed of the profile entry observing this signal with the
        /// perceived target speed, so the braking curve follows what the driver believes, not the
        /// real aspect.
        /// </summary>
        private Signal CurrentSignalPerceived;
        /// <summary>
        /// As for CurrentSignalPerceived: the profile entry observing this track gets the perceived
        /// target speed.
        /// </summary>
        private Track CurrentSectionPerceived;
        private double CurrentDistancePerceived;

        private bool partialPowerLoss; // This will apply a random loss to the train's acceleration, to simulate partial failure of the power need to accelerate.
        private bool fullPowerLoss; // This will apply a random loss to the train's acceleration, to simulate full failure of the power need to accelerate.

        /// <summary>
        /// When set, it decides which call the driver makes after stopping from an emergency brake:
        /// a brake defect call while no repair time is set, and a repaired call once
        /// TimeToCallAboutBeingRepaired has passed.
        /// </summary>
        private bool defectiveEmergencyBrake;
                
        /// <summary>
        /// Source of the MaxAcceleration, AccelerationCorner, NormalDeceleration and
        /// MaxDeceleration values that ComputeSpeed uses through Physics.
        /// </summary>
        private VehiclePhysics physics;

        private DateTime expectedTime;
        private bool StackTrainHasReachedOfferPoint;
        
        private bool waitingToCallAboutBeingStopped; // used for unattended halts as in the USA
        private DateTime timeAtWhichTrainStopped;
        private ConsistStopStartChange stopStartChanged;
        private OnOrdersChange ordersChanged;

        /// <summary>
        /// Once set, ComputeSpeed skips normal integration and removes MaxDeceleration times
        /// interval from Speed each pass. Within ComputeSpeed, it is cleared only on the overspeed
        /// path once the train stands.
        /// </summary>
        private bool emergencyBrakeTriggered;
        
        /// <summary>
        /// These flags record which incident caused the emergency brake. After the stop, the first
        /// one that matches, in the order checked in ComputeSpeed, picks the call the driver makes.
        /// </summary>
        public bool didRunInToPossession;
        public bool didRunAwayFromCatenary;
        public bool didRunInToEarthedCatenary;
        public bool isEngineeringTrain;
        public bool wasInOverspeedSituation;
        /// <summary>
        /// Suppresses the possession emergency brake. ComputeSpeed clears it once neither On.First
        /// nor On.Last is in a possession.
        /// </summary>
        private bool mayProceedOutOfPossession;

        /// <summary>
        /// A wrong-direction call is made after an emergency stop only while this is set and
        /// trainContinuesInWrongDirection is not.
        /// </summary>
        private bool trainIsSendInWrongDirection;
        private bool trainContinuesInWrongDirection;

        private bool callingAboutSignalWrongExit; // if TD signalling, and no passing signal on platform, call about setting back of routes

        private string headedTowards;
        /// <summary>
        /// Edge detector for the stop/start event: it turns true on the first pass at Speed 0 and
        /// false once Speed exceeds 1.5 m/s, so onStopOrStart fires once per stop and once per
        /// start.
        /// </summary>
        private bool wasStanding;
        /// <summary>
        /// When set, the first pass that has positive acceleration starts the departure delay,
        /// during which acceleration is held at zero.
        /// </summary>
        private bool needsToExecuteDepartureProcedure;

        private bool waitingOnStack;
        private Signal stackWaitForSignal;
        
        private bool driverCommunication;

        /// <summary>
        /// Selects the on-sight branch in CheckForOperationalRules, and keeps an engineering train
        /// from being emergency-braked when it enters a possession.
        /// </summary>
        private bool runningOnSight;

        /// <summary>
        /// Ordered speed profile. Speed values are in km/h, and Distance is the distance to each
        /// item. Entry 0 gives the current limit, and each later entry is compared with the one
        /// before it to find braking curves.
        /// </summary>
        public TrackProfile profile;

        private Signal specialPullForwardTurnAroundSignal;
        /// <summary>
        /// While set, ComputeSpeed cuts traction at about 30 km/h and applies normal deceleration
        /// once a suitable stopping place (or the LOCATIONSTOPEXPERT setting) allows it.
        /// </summary>
        private bool specialPullForwardTurnAround;

        private List<MovementMarker> markers;

        /// <summary>
        /// Technical maximum in km/h; ComputeSpeed divides it by 3.6 both for the track limit and
        /// for tapering acceleration at high speed.
        /// </summary>
        private double maxTechAllowed;
        private double currentSignalSpeed;

        private ConsistQueue behind;
        /// <summary>
        /// Tracks under the train. Platform, possession and loco catenary checks read On.Last,
        /// multiple-unit catenary checks read both ends, and CheckForOperationalRules reads
        /// visibility from On.First.
        /// </summary>
        private ConsistQueue on;
        private ConsistQueue ahead;
        /// <summary>
        /// When set, ComputeSpeed keeps acceleration at zero instead of choosing traction.
        /// </summary>
        private bool stoppedForTrain;
        /// <summary>
        /// Until this time passes, ConsistModeSetting is not copied to ConsistMode; the station
        /// dwell sets it through SetTimeOut.
        /// </summary>
        private DateTime timeOut;
        private int length;
        private string id;
        /// <summary>
        /// Speed in m/s; SpeedKmh is compared with the km/h thresholds in the operational rules.
        /// </summary>
        private double speed;
        private Route route;
        internal Track spawnTrack;
        private Direction spawnDirection;
        private bool readyToDie;
        private bool fac;
        /// <summary>
        /// Acceleration in m/s² for the current pass, multiplied by interval when it is added to
        /// Speed.
        /// </summary>
        private double _acceleration;
        /// <summary>
        /// Step length by which acceleration and deceleration are multiplied to change Speed in
        /// each ComputeSpeed pass.
        /// </summary>
        private double interval;
        private double distance;
        private Mode mode;
        private DateTime lastUpdate;
        private Sim simulation;
        public Signal signalAhead;
        private string observedSignal;
        private string observedBlockSectionIncVisibility;
        private string observedSignalDistanceIncVisibility;
        private string observedConsist;
        private string observedMarker;
        private string observedBlockOccupation;
        /// <summary>
        /// Both are in m/s: permitted is the computed limit, and driverPermitted is the speed the
        /// driver aims for, which can be 5% below it.
        /// </summary>
        private double permitted;
        private double driverPermitted;
        private Direction direction;
        private bool WarnOnceSetRouteBeforeReady;
        private double distanceToNextSignal;
        private bool hasPassedSignal;
        /// <summary>
        /// Target speed of the next signal in km/h; a value of 0 makes a standing train hold in
        /// CheckForOperationalRules.
        /// </summary>
        private int nextSignalTargetSpeed;
        private int backValueOfnextSignalTargetSpeed;
        private int overNextSignalTargetSpeed;
        /// <summary>
        /// Selects the yellow-aspect branches of CheckForOperationalRules.
        /// </summary>
        private bool myLastSignalWasAYellowSignal;

        #endregion

        public Mode ConsistModeSetting
        {
            get { return consistModeSetting; }
            set { consistModeSetting = value; }
        }
        
        public bool ISeeATrainAheadBeforeFirstSignal
        {
            get { return iSeeATrainAheadBeforeFirstSignal; }
            set { iSeeATrainAheadBeforeFirstSignal = value; }
        }

        /// <summary>
        /// Runs once per simulation step. Each section below can overwrite acceleration, so their
        /// order matters: the profile limit comes first, then incidents, traction, operational
        /// rules and the departure delay, and last the integration into Speed.
        /// </summary>
        private void ComputeSpeed()
        {
            // Reset so that any branch which does not set acceleration leaves the train coasting
            // at its present speed.
            this.acceleration = 0;

            double max;
            // If no profile entry lowers the speed, next stays this placeholder and min stays
            // double.MaxValue, so the profile braking curve has no effect and the Reversal switch
            // below finds no match.
            ProfileItem next = new ProfileItem(1, 1, ""); // To make compiler happy

            double min = double.MaxValue;
            int i;
            Signal ThisSignalToCheck;
            Track ThisSectionToCheck;
            double prev; 
            double distanceToGo;
            
            // Find how much alpha impedance
            for (i = 0; i < profile.Count - 1; i++)
            {
                if (profile[i + 1].Observed is Signal)
                {
                    ThisSignalToCheck = profile[i + 1].Observed as Signal;
                    if (ThisSignalToCheck == CurrentSignalPerceived)
                    {
                        // Need to perceive here, not real signal, in case of heavy signal progression/regression.
                        if (ThisSignalToCheck.HasHeavySign && vehicles.IsHeavyFreight && ThisSignalToCheck.HeavySignActive)
                        {
                            profile[i + 1].Speed = 0;    
                        }
                        else
                        {
                            // Need to perceive here, not real speed, in case of call on requirement.
                            profile[i + 1].Speed = CurrentTargetSpeedPerceived * 3.6;
                        }
                    }
                }
                if (profile[i + 1].Observed is Track)
                {
                    ThisSectionToCheck = profile[i + 1].Observed as Track;
                    if (ThisSectionToCheck == CurrentSectionPerceived)
                    {
                        profile[i + 1].Speed = (CurrentTargetSpeedPerceived) * 3.6;
                    }
                }

                // Only a drop in speed from one entry to the next needs a braking curve.
                if (profile[i].Speed > profile[i + 1].Speed)
                {
                    prev = profile[i + 1].Speed / 3.6;
                    // Margin in front of the item where the target speed must be reached: 10
                    // normally, and 1 when coupling to a consist, at a platform or at a reversal,
                    // so the train can run right up to them.
                    distanceToGo = 10;
                    if ((profile[i + 1].Observed is Consist) && CurrentOrders.Count > 0 && CurrentOrders.First.Value.MovementKind == MovementOrder.Kind.Couple)
                    {
                        distanceToGo = 1;
                    }
                    if (profile[i + 1].Name == "Platform") {
                        distanceToGo = 1;
                    }
                    if (profile[i + 1].Name == "Reversal")
                    {
                        distanceToGo = 1;
                    }
                    // Highest speed from which braking at BrakeDecel over the usable distance
                    // still ends at prev: sqrt(2·b·d + prev²). For example, with BrakeDecel 0.5,
                    // Distance 110 and margin 10, d is 100, and with prev 0 the result is
                    // sqrt(100) = 10 m/s. Inside the margin d is held at 0, so the limit equals
                    // prev.
                    max = Math.Sqrt(2 * BrakeDecel * ((profile[i + 1].Distance - distanceToGo < 0 ? 0 : profile[i + 1].Distance - distanceToGo) + (prev * prev) / (2 * BrakeDecel)));
                    // The lowest curve wins, and next remembers which item caused it.
                    if (max < min)
                    {
                        min = max;
                        next = profile[i + 1];
                    }
                }
            }

            #region Check and act on things seen up ahead
            // A consist only counts as seen ahead when it is both the binding item and nearer than
            // the next signal.
            if (next.Distance < this.DistanceToNextSignal)
            {
                if (next.Observed is Consist)
                {
                    ISeeATrainAheadBeforeFirstSignal = true;
                }
                else
                {
                    ISeeATrainAheadBeforeFirstSignal = false;
                }
            }
            else
            {
                ISeeATrainAheadBeforeFirstSignal = false;
            }

            // Both limits are km/h values converted to m/s; the tightest of this, the profile
            // curve and profile[0] becomes Permitted.
            double trackLimit = Math.Min(LowestUnderTrain() / 3.6, MaxTechAllowed / 3.6);
            double calcSpeedIn_ms = Math.Min(Math.Min(trackLimit, min), profile[0].Speed / 3.6);
            
            Permitted = calcSpeedIn_ms;
            DriverPermitted = Permitted;

            #region Compute driver aiming for impedance and add hysteresis to driverPermitted
            // When the track limit is not the binding one, the driver aims 5% lower; for example,
            // Permitted 20 m/s gives driverPermitted 19 m/s. When the track limit binds, there is
            // no margin.
            if (trackLimit > Permitted)
            {
                driverPermitted = calcSpeedIn_ms * 0.95; // Forcing safe driving (< impedance)
            }    
            #endregion

            calcSpeedIn_ms = driverPermitted;

            // Catenary incidents are only checked while the train is electric and has a pantograph
            // up.
            if (this.vehicles.IsElectricTrain && this.vehicles.PantoGraphIsUp())
            {
                if (this.vehicles.IsLocoHauled)
                {
                    // Run away from catenary - use the loco catenary status to tell if they have left it
                    if (!this.On.Last.HasCatenary && this.vehicles.First.PantographIsUp && !DidRunAwayFromCatenary)
                    {
                        EmergencyBrakeTriggered = true;
                        DidRunAwayFromCatenary = true;
                        this.vehicles.LowerPantoGraphs();
                        simulation.salary.Update(SalaryValues.TrainCausedIncident);
                    }
                    else if (DidRunAwayFromCatenary && this.On.Last.HasCatenary)
                    {
                        DidRunAwayFromCatenary = false;
                        this.vehicles.RaisePantoGraphs();                         
                    }
                }
                else
                {
                    if (!this.On.First.HasCatenary || !this.On.Last.HasCatenary)
                    {
                        EmergencyBrakeTriggered = true;
                        DidRunAwayFromCatenary = true;
                        this.vehicles.LowerPantoGraphs();
                        simulation.salary.Update(SalaryValues.TrainCausedIncident);
                    }
                    else if (DidRunAwayFromCatenary && this.On.Last.HasCatenary)
                    {
                        didRunAwayFromCatenary = false;
                        this.vehicles.RaisePantoGraphs();      
                    }
                }

                // Run in to earthed catenary
                if (this.vehicles.PantoGraphIsUp())
                {
                    bool problemSpotted = false;
                    if (this.vehicles.IsLocoHauled && this.vehicles.First.PantographIsUp)
                    {
                        if (this.On.Last.CatenaryEarthed)
                        {
                            problemSpotted = true;
                        }
                    }
                    else
                    {
                        if (this.On.Last.CatenaryEarthed || this.On.First.CatenaryEarthed)
                        {
                            problemSpotted = true;
                        }
                    }
                    if (problemSpotted)
                    {
                        EmergencyBrakeTriggered = true;
                        DidRunInToEarthedCatenary = true;
                        this.vehicles.LowerPantoGraphs();
                        simulation.salary.Update(SalaryValues.TrainCausedIncident);
                    }
                }

                // A pending no-power call is cancelled once both ends are powered again.
                if (TimeToCallAboutNocatenaryPower < DateTime.MaxValue && On.Last.CatenaryPowered && On.First.CatenaryPowered)
                {
                    TimeToCallAboutNocatenaryPower = DateTime.MaxValue;
                }
            }

            // Emergency brake for running in to signalling possession
            if (this.On.Last.PossessionGiven && this.Speed > 0 && EmergencyBrakeTriggered == false)
            {
                if (!IsEngineeringTrain || (IsEngineeringTrain && RunningOnSight == false))
                {
                    if (!MayProceedOutOfPossession) // turns off after one call order 
                    {
                        EmergencyBrakeTriggered = true;
                        DidRunInToPossession = true;
                        simulation.salary.Update(SalaryValues.TrainCausedIncident);
                    }
                }
            }

            if (MayProceedOutOfPossession && this.On.Last.PossessionGiven == false && this.On.First.PossessionGiven == false)
            {
                MayProceedOutOfPossession = false;
            } 
            
            // Snaps Speed down to the target at once when it is more than 5% over a target above 1
            // m/s. For example, with a target of 10 m/s, a speed of 10.6 is set to 10, while 10.4
            // is left for the braking step below.
            if (calcSpeedIn_ms > 1 && this.Speed > (calcSpeedIn_ms * 1.05)) // If calculating slower speed, smooth speed wanted                   
            {                              
                this.Speed = calcSpeedIn_ms;
            }

            DoWrongExitCheck();
                     
            #endregion              
            #region Engine Commands

            // Emergency braking overrides every traction decision below; the train is braked in
            // the integration step further down.
            if (EmergencyBrakeTriggered)
            {
                if (Speed > 0)
                {
                    ConsistModeSetting = Mode.EmergencyBraking;

                    // After an overspeed situation the train is braked the hard way
                    if (this.wasInOverspeedSituation)
                    {
                        // Extra deceleration after overspeed; together with the MaxDeceleration
                        // step in the integration below, this usually removes four times
                        // MaxDeceleration per step.
                        Speed -= Physics.MaxDeceleration * 3 * interval;
                    }
                }
                else
                {
                    ConsistModeSetting = Mode.StoppedAfterEmergency;

                    // Call the signaller
                    if (!DriverCommunication)
                    {
                        DriverCommunication = true;

                        if (DidRunInToPossession)
                        {
                            CallInForRunIntoPossession();
                        }
                        else if (this.DidRunAwayFromCatenary)
                        {
                            CallInForLeaveCatenary();
                        }
                        else if (DidRunInToEarthedCatenary && ! this.vehicles.PantoGraphIsUp())
                        {
                            CallInForRunIntoEarthedCatenary();
                        }
                        else if (DefectiveEmergencyBrake && TimeToCallAboutBeingRepaired == DateTime.MaxValue)
                        {
                            CallInForBrakeDefect();
                        }
                        else if (DefectiveEmergencyBrake && TimeToCallAboutBeingRepaired < simulation.timer.Now)
                        {
                            TimeToCallAboutBeingRepaired = DateTime.MaxValue;
                            CallInForDefectRepaired();
                        }
                        else if (TrainIsSendInWrongDirection && !TrainContinuesInWrongDirection)
                        {
                            CallInForWrongDirection();
                        }
                        else
                        {
                            // With no incident to report, an overspeed stop releases the emergency
                            // brake; otherwise only the communication flag is reset, and the brake
                            // stays on.
                            if (this.wasInOverspeedSituation)
                            {
                                wasInOverspeedSituation = false;
                                driverCommunication = false;
                                EmergencyBrakeTriggered = false;
                            }
                            else
                            {
                                DriverCommunication = false;
                            }
                        }
                    }

                    if (DriverCommunication)
                    {
                        // After an earthed-catenary stop with pantographs down, the power-return
                        // call is made once On.Last has power again.
                        if (!DidRunInToPossession && DidRunInToEarthedCatenary && this.on.Last.CatenaryPowered && !this.vehicles.PantoGraphIsUp())
                        {
                            CallInForPowerAfterReturn();
                            DidRunInToEarthedCatenary = false; 
                        }
                    }
                }
            }
			            
            else
            {
                // Test for no power on all or part of the train.
                if (this.vehicles.IsElectricTrain && ((!this.on.First.CatenaryPowered || !this.on.Last.CatenaryPowered) || !this.vehicles.PantoGraphIsUp()))
                {
                    if (this.Speed == 0)
                    {
                        // DateTime.MaxValue means no call is pending; standing without power
                        // starts a one-minute wait before the driver calls.
                        if (TimeToCallAboutNocatenaryPower == DateTime.MaxValue)
                        {
                            TimeToCallAboutNocatenaryPower = this.simulation.timer.Now.AddMinutes(1);
                        }

                        if (TimeToCallAboutNocatenaryPower < this.simulation.timer.Now && ! this.DriverCommunication)
                        {
                            CallinForNoCatenaryPower();
                            ConsistModeSetting = Mode.NoPower;
                        }
                    }
                    else
                    {
                        // 40/3.6 is about 11.1 m/s; above that the powerless train loses 0.03 m/s²
                        // instead of 0.02.
                        if (this.Speed > 40 / 3.6d)
                        {
                            ConsistModeSetting = Mode.PowerlessCoasting;                            
                            this.acceleration = -0.03;
                        }
                        else
                        {
                            this.acceleration = -0.02;
                            ConsistModeSetting = Mode.PowerlessCoasting;
                        }
                    }
                }
                else
                {
                    if (this.StoppedForTrain)
                    {
                        this.acceleration = 0;
                    }
                    else
                    {
                        // Until the brakes are released no traction is applied, and any positive
                        // acceleration is cancelled.
                        if (this.TimeBrakesWillBeReleased < this.simulation.timer.Now)
                        {
                            // Traction is only considered below driverPermitted; otherwise
                            // acceleration stays 0 and the integration step brakes.
                            if (this.Speed < driverPermitted) // velocity is in m/s
                            {
                                consistModeSetting = Mode.Coasting;

                                if (this.FullPowerLoss)
                                {
                                    this.acceleration = 0;
                                    consistModeSetting = Mode.BrokenPower;
                                    if (this.TimeFullPowerReturns < this.simulation.timer.Now)
                                    {
                                        this.FullPowerLoss = false;
                                    }
                                }
                                else
                                {
                                    // Above the corner speed, acceleration falls linearly and
                                    // reaches zero at MaxTechAllowed. For example, with
                                    // MaxTechAllowed 144 km/h (40 m/s), MaxAcceleration 1.0 and
                                    // Speed 30 m/s, the result is -2·1·30/40 + 2 = 0.5 m/s².
                                    if (this.Speed > this.MaxTechAllowed / 3.6 * this.Physics.AccelerationCorner) // diminish acceleration at high speed
                                    {
                                        this.acceleration = -2 * this.Physics.MaxAcceleration * this.Speed / (MaxTechAllowed / 3.6) + 2 * this.Physics.MaxAcceleration;
                                        consistModeSetting = Mode.Motoring;
                                    }
                                    else
                                    {
                                        this.acceleration = this.Physics.MaxAcceleration;
                                        consistModeSetting = Mode.Motoring;
                                    }
                                }

                                // PartialPowerLoss reduces the acceleration that remains.
                                // Apply this after the above code so that FullPowerLoss takes precedence.
                                if (this.PartialPowerLoss && this.acceleration > 0)
                                {
                                    this.acceleration = this.acceleration * 0.25;
                                    consistModeSetting = Mode.BrokenPower;
                                    // Partial power loss ends at the same TimeFullPowerReturns as
                                    // full loss.
                                    if (this.TimeFullPowerReturns < this.simulation.timer.Now)
                                    {
                                        this.PartialPowerLoss = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (this.acceleration > 0)
                            {
                                this.acceleration = 0;
                                consistModeSetting = Mode.ReleasingBrakes;
                            }
                        }
                    }
                }
            }

            // Is the driver obeying the speed restrictions for propel operated trains?
            if (this.vehicles.IsPropelled && this.Speed >= 8.3333)
            {
                this.acceleration = 0;
            }

            // Special "pull forward turn around" - limit the speed, and stop once a suitable stopping place is reached
            if (SpecialPullForwardTurnAround)
            {
                // Set a max of 30 kmh if propelled
                if (this.Speed >= 8.3333)
                {
                    this.acceleration = 0;
                }

                // The LOCATIONSTOPEXPERT setting lets the train brake without waiting for a place
                // suitable for stopping.
                if (this.IsSuitableForStopping() || (bool)simulation.Settings["LOCATIONSTOPEXPERT"])
                {
                    this.acceleration = -1 * this.Physics.NormalDeceleration;
                }
            }
            #endregion

            #region Signals 12kmh ahead, 22kmh ahead, etc.

            // Runs after the traction choice so that its rules can zero or reverse the
            // acceleration chosen above.
            CheckForOperationalRules();

            #endregion

            // Test for DepartureProcedureDelay - this reflects either microswitch delay effects or time to check brake states, event markers, etc.
            if (NeedsToExecuteDepartureProcedure && this.acceleration > 0 && DepartureProcedureDelay < simulation.timer.Now)
            {
                NeedsToExecuteDepartureProcedure = false;
                if (this.vehicles.IsPassengerTrain())
                {
                    DepartureProcedureDelay = simulation.timer.Now.AddSeconds(DEPARTUREDELAY_PASSENGERS);
                }
                else
                {
                    DepartureProcedureDelay = simulation.timer.Now.AddSeconds(DEPARTUREDELAY_NON_PASSENGERS);
                }
            }

            // Test for DepartureProcedureDelay - this reflects either microswitch delay effects or time to check brake states, event markers, etc.
            if (DepartureProcedureDelay > simulation.timer.Now)
            {
                this.acceleration = 0;
                ConsistModeSetting = Mode.Departing;
            }

            // Normal integration, clamped to driverPermitted: for example, Speed 18.5,
            // acceleration 1, interval 1 and driverPermitted 19 give 19, not 19.5.
            if (Speed <= driverPermitted && !EmergencyBrakeTriggered) // not in emergency brake (including defective one)
            {
                if ((Speed + acceleration * interval) > driverPermitted)
                {
                    Speed = driverPermitted;
                }
                else
                {
                    Speed += acceleration * interval;
                }

                if (Speed < 0)
                {
                    Speed = 0;
                }
            }
            else
            {
                if (!EmergencyBrakeTriggered)
                {
                    // Service braking toward the target, but by no more than NormalDeceleration
                    // per unit of interval: for example, Speed 20, target 19, interval 1 and
                    // NormalDeceleration 0.7 give 19.3.
                    Speed -= Math.Min((Speed - calcSpeedIn_ms) / interval, this.Physics.NormalDeceleration) * interval;
                    ConsistModeSetting = Mode.Braking;
                }
                else
                {
                    // After a train has run away from the catenary at less than 40kmh, it only stops
                    // where stopping is suitable.
                    if (DidRunAwayFromCatenary && SpeedKmh < 40)
                    {
                        if (IsSuitableForStopping() || (bool)simulation.Settings["LOCATIONSTOPEXPERT"])
                        {
                            Speed -= Physics.MaxDeceleration * interval;
                        }
                    }
                    else
                    {
                        Speed -= Physics.MaxDeceleration * interval;
                    }
                    
                    ConsistModeSetting = Mode.EmergencyBraking;
                    NeedsToExecuteDepartureProcedure = true; // stops the train accidentally pulling away again as soon as the speed reaches zero
                }

                if (Speed < 0)
                {
                    Speed = 0;
                }
            }
             
            // Station timetable stops - depart
            PlatformItem currentStop;
            // A moving train on a platform can score a DepartOnly stop as passed through.
            if (Speed > 0 && this.On.Last.HasPlatform)
            {
                bool DepartForScoring = false;
                currentStop = this.FindFirstUnvisitedTimeTableStop();

                if (currentStop != null)
                {
                    if (currentStop.StopType == PlatformItem.PlatformStopType.DepartOnly && this.spawnTrack != null)
                    {
                        // Trains spawned on either of the two listed tracks do not score here;
                        // others score only at the stop's own station.
                        if (!(this.spawnTrack.Description == "SPAWN_TC2_0" || this.spawnTrack.Description == "SPAWN_TC1_0") && this.On.Last.Platform.Station == currentStop.Platform.Station)
                        {
                            DepartForScoring = true;
                        }
                    }
                    else if (currentStop.StopType == PlatformItem.PlatformStopType.DepartOnly && this.spawnTrack == null && this.platformStops[0].Platform.Station != currentStop.Platform.Station)
                    {
                        DepartForScoring = true;
                    }

                    if (DepartForScoring)
                    {
                        currentStop.Visited = true;
                        simulation.salary.Update(SalaryValues.TrainPassesThroughCorrectStation);
                    }
                }
            }

            #region Station Timetable Stops - stop, signalling instructions

            if (Speed == 0)
            {
                bool arrivalForScoring = true;

                // A generic platform is much easier to find here.
                PlatformItem stop = FindFirstUnvisitedTimeTableStop(this.On.Last.Platform);

                if (this.On.Last.HasPlatform)
                {
                    // Set the station arrival time so the layout can show a sensible quantity.
                    PlatformItem tempStop = this.FindCurrentTimeTableStop(this.On.Last.Platform);
                    // StationDepartTime is refreshed only after it has passed, so a departure time
                    // already set is kept.
                    if (tempStop != null && StationDepartTime < this.simulation.timer.Now)
                    {
                        StationDepartTime = this.GetDepartureTime(tempStop.Platform);
                        TimeAtWhichTrainStopped = StationDepartTime;
                    }

                    if (stop != null)
                    {
                        // Wrong station
                        if (this.On.Last.Platform.Station != stop.Platform.Station)
                        {
                            arrivalForScoring = false;
                        }
                        // Passenger train not stopped at a suitable place
                        else if (vehicles.IsPassengerTrain() && !this.IsSuitableForStopping())
                        {
                            arrivalForScoring = false;
                        }

                        // Stop at correct station
                        if (arrivalForScoring)
                        {
                            stop.Visited = true;
                            this.simulation.salary.Update(SalaryValues.TrainStopsAtCorrectStation);

                            // Award extra points for stopping at the correct platform
                            if (this.On.Last.Platform == stop.Platform)
                            {
                                simulation.salary.Update(SalaryValues.TrainStopsAtCorrectPlatform);
                            }

                            // Set the train to stop for a certain amount of time
                            this.StationDepartTime = this.GetDepartureTime(this.On.Last.Platform);
                            this.RemoveMarker(this.ID, this.On.Last.Description, MovementMarkerReason.Platform);

                            int temp_setting = (int)this.simulation.Settings["STATIONDWELLING"];
                            // The dwell scales with the STATIONDWELLING setting and adds a fixed
                            // 30000. At 100 the range is 150000 to 510000; at 50 it is 90000 to
                            // 270000.
                            SetTimeOut(this.simulation.RandomProvider.Next(((int)(MINSTATIONDWELLINGTIMEAT100 * temp_setting / 100f * 1000)) + 30000, ((int)(MAXSTATIONDWELLINGTIMEAT100 * temp_setting / 100f * 1000)) + 30000));

                            this.waitForSignalAheadOfPlatform = true;
                            this.SignalAheadOfPlatform = signalAhead;
                        }
                    }

                    // next comes from the profile scan; a Reversal item reached while standing at
                    // a platform runs the movement orders and clears its marker.
                    switch (next.Name)
                    {
                        case "Reversal":
                            // Special case for setting back
                            DoMovementOrders();
                            RemoveMarker(this.ID, this.On.Last.Description, MovementMarkerReason.Reversal);
                            break;
                    }
                }
            }
            #endregion

            if (Speed != 0)
            {
                // Cancel any "go-slow" order
                simulation.commSystem.CancelCallFromTrain(this.ID);
            }

            #region Stopped for any reason trigger signals call

            // First pass at a standstill: the stop event fires once and the departure procedure is
            // armed.
            if (Speed == 0 && !WasStanding)
            {
                if (onStopOrStart != null)
                {
                    onStopOrStart.Invoke(this);
                }
                WasStanding = true;
                NeedsToExecuteDepartureProcedure = true; // To ensure any acceleration wait (microswitch issue/guard RETB checks) is executed
               
                if(emergencyBrakeTriggered)
                {
                    TimeToCallAboutBeingStopped = DateTime.MaxValue;
                }
            }

            // Speed must pass 1.5 m/s, not just 0, before the start event fires, so small creeping
            // does not toggle the event.
            if (Speed > 1.5 && WasStanding)
            {
                if (onStopOrStart != null)
                {
                    onStopOrStart.Invoke(this);
                }
                WasStanding = false;
                NeedsToExecuteDepartureProcedure = false;
            }

            // Stop emergency braking call timer if trains goes off again
            if (Speed > 0 && WaitingToCallAboutBeingStopped)
            {
                WaitingToCallAboutBeingStopped = false; 
            }

            // Stop whistle call timer if train goes off again
            if (Speed > 0 && TimeToBlowTrainWhistle != DateTime.MaxValue)
            {
                TimeToBlowTrainWhistle = DateTime.MaxValue;
            }

            #endregion

            // Check to see whether the train is switching cab, or some other mode that overrides the normal ones, where set.
            if (TimeOut >= this.simulation.timer.Now && (ConsistMode == Mode.SwitchingCab || ConsistMode == Mode.ChangingDirection))
            {
                // Do not change mode when currently doing something.
                return;
            }

            // Apply the mode setting once the time-out has passed.
            if (TimeOut < this.simulation.timer.Now)
            {
                ConsistMode = ConsistModeSetting;
            }
        }

        /// <summary>
        /// Returns the first stop in PlatformStops at the same station as the platform, visited or
        /// not; returns null for a null platform or when no stop matches.
        /// </summary>
        private PlatformItem FindCurrentTimeTableStop(Platform CurrentPlatform)
        {
            PlatformItem foundStop = null;

            if (CurrentPlatform != null)
            {
                foreach (PlatformItem stop in this.PlatformStops)
                {
                    if (stop.Platform.Station == CurrentPlatform.Station)
                    {
                        foundStop = stop;
                        break;
                    }
                }
            }

            return foundStop;
        }

        /// <summary>
        /// Returns the first unvisited stop in list order, or null when every stop has been
        /// visited.
        /// </summary>
        private PlatformItem FindFirstUnvisitedTimeTableStop()
        {
            PlatformItem foundStop = null;

            foreach (PlatformItem platformitem in this.PlatformStops)
            {
                if (!platformitem.Visited)
                {
                    foundStop = platformitem;
                    break;
                }
            }

            return foundStop;
        }

        /// <summary>
        /// Returns the first unvisited stop that matches the platform itself or its station; list
        /// order decides between several matches, and a null platform gives null.
        /// </summary>
        private PlatformItem FindFirstUnvisitedTimeTableStop(Platform platform)
        {
            if (platform == null)
            {
                return null;
            }

            PlatformItem foundStop = null;

            foreach (PlatformItem platformitem in this.PlatformStops)
            {
                if (!platformitem.Visited)
                {
                    if (platformitem.Platform == platform || platformitem.Platform.Station == platform.Station)
                    {
                        foundStop = platformitem;
                        break;
                    }
                }
            }

            return foundStop;
        }

        /// <summary>
        /// Brakes at BrakeDecel while above the km/h threshold. It sets ConsistMode directly, which
        /// the end of ComputeSpeed overwrites with ConsistModeSetting whenever TimeOut has passed.
        /// </summary>
        private void ReduceSpeedToAtLeast(double BrakeUntilSpeedKmh)
        {
            if (this.SpeedKmh > BrakeUntilSpeedKmh)
            {
                this.acceleration = -BrakeDecel;
                ConsistMode = Mode.Braking;
            }
        }

        /// <summary>
        /// As ReduceSpeedToAtLeast, but with MaxBrakeDecel.
        /// </summary>
        private void ReduceSpeedFullForceToAtLeast(double BrakeUntilSpeedKmh)
        {
            if (this.SpeedKmh > BrakeUntilSpeedKmh)
            {
                this.acceleration = -MaxBrakeDecel;
                ConsistMode = Mode.Braking;
            }
        }

        /// <summary>
        /// Each of these helpers simply overwrites acceleration, so within a rule sequence the last
        /// call that fires wins; a later DoNotAccelerate call can cancel an earlier braking call.
        /// </summary>
        private void DoNotAccelerateIfSpeedKmhIsHigherThan(double doNotExceedSpeedKmh)
        {
            if (this.SpeedKmh > doNotExceedSpeedKmh)
            {
                this.acceleration = 0;
                ConsistMode = Mode.Coasting;
            }
        }

        /// <summary>
        /// This procedure looks at what's on the lead vehicle up at distance, and can affect
        /// the acceleration or speed of the train in accordance with operational rules.
        ///</summary>
        private void CheckForOperationalRules()
        {
            // Visibility at the track group under On.First, in the same units as dta, the distance
            // to the next signal.
            double distance = this.On.First.VisibilityGroup.Visibility;
            bool isplatform = this.On.First.IsRealPlatform;
            double dta = this.DistanceToNextSignal;

            #region Essential rules - train ahead, then rules for point of perception (on sight / sighted / clear)
            // A standing train that is not on a stack stays put while a train is seen ahead or the next signal shows stop.
            if (this.On.Last.IsStack == false && this.Speed == 0 && (ISeeATrainAheadBeforeFirstSignal || this.NextSignalTargetSpeed == 0))
            {
                this.acceleration = 0;
            }
            // On sight next
            else if (this.RunningOnSight)
            {
                if (dta < 100)
                {
                    this.DoNotAccelerateIfSpeedKmhIsHigherThan(15);
                }
                else if (dta < 200)
                {
                    this.DoNotAccelerateIfSpeedKmhIsHigherThan(20);
                }
                else
                {
                    this.DoNotAccelerateIfSpeedKmhIsHigherThan(30);
                }

                if(SpeedKmh > 40)
                {
                    speed = 40 / 3.6d;
                }

                if (distance < 100)
                {
                    if (this.vehicles.IsHeavyFreight || this.vehicles.IsPropelled)
                    {
                        this.DoNotAccelerateIfSpeedKmhIsHigherThan(10);
                    }
                    else if (this.vehicles.IsTrainSet)
                    {
                        this.DoNotAccelerateIfSpeedKmhIsHigherThan(20);
                    }
                    else if (this.vehicles.IsLocoHauled)
                    {
                        this.DoNotAccelerateIfSpeedKmhIsHigherThan(15);
                    }
                    else
                    {
                        this.DoNotAccelerateIfSpeedKmhIsHigherThan(20);
                    }

                    if (this.vehicles.IsPassengerTrain())
                    {
                        this.ReduceSpeedToAtLeast(22);
                    }
                    else if (this.vehicles.IsHeavyFreight)
                    {
                        this.ReduceSpeedToAtLeast(12);
                    }
                    else
                    {
                        this.ReduceSpeedToAtLeast(17);
                    }
                }
                else if (distance < 200)
                {
                    if (this.vehicles.IsHeavyFreight || this.vehicles.IsPropelled)
                    {
                        this.DoNotAccelerateIfSpeedKmhIsHigherThan(15);
                    }
                    else
                    {
                        this.DoNotAccelerateIfSpeedKmhIsHigherThan(20);
                    }

                    if (this.vehicles.IsHeavyFreight)
                    {
                        this.ReduceSpeedToAtLeast(20);
                    }
                    else
                    {
                        this.ReduceSpeedToAtLeast(22);
                    }
                }
                else if (distance < 400)
                {
                    if (this.vehicles.IsHeavyFreight)
                    {
                        this.DoNotAccelerateIfSpeedKmhIsHigherThan(20);
                        this.ReduceSpeedToAtLeast(25);
                    }
                    else
                    {
                        this.DoNotAccelerateIfSpeedKmhIsHigherThan(35);
                        this.ReduceSpeedToAtLeast(37);
                    }
                }
                else
                {
                    this.DoNotAccelerateIfSpeedKmhIsHigherThan(29);
                    this.ReduceSpeedToAtLeast(32);
                }

                // This second pass can undo braking from the first. For example, with visibility
                // 150, a train that is not heavy freight or propelled, and 30 km/h:
                // DoNotAccelerate(20) gives 0, ReduceSpeed(22) gives -BrakeDecel, then
                // DoNotAccelerate(25) gives 0, so the train coasts.
                if (distance < 400)
                {
                    this.DoNotAccelerateIfSpeedKmhIsHigherThan(25);

                    if (distance >= 100)
                    {
                        if (distance < 200)
                        {
                            if (this.vehicles.IsHeavyFreight)
                            {
                                this.ReduceSpeedToAtLeast(15);
                            }
                        }
                        else
                        {
                            this.ReduceSpeedToAtLeast(25);
                        }
                    }
                }
                else
                {
                    this.ReduceSpeedToAtLeast(32);
                }
            }
            else
            {
                // Approaching stop signal (includes Distant Signal On and approaching Directional Block in prep for the next signal).
                if (ISeeASignalShowingStop)
                {
                    if (distance < 100)
                    {
                        if (this.vehicles.IsHeavyFreight || this.vehicles.IsPropelled)
                        {
                            if (dta < 100)
                            {
                                DoNotAccelerateIfSpeedKmhIsHigherThan(6);
                            }
                            else
                            {
                                DoNotAccelerateIfSpeedKmhIsHigherThan(10);
                            }

                            // A heavy or propelled train above 15 km/h with short visibility gets
                            // full-force braking; ReduceSpeedFullForceToAtLeast(25) only acts
                            // above 25 km/h.
                            if (SpeedKmh > 15)
                            {
                                ReduceSpeedFullForceToAtLeast(25);
                            }
                            else if (dta < 200)
                            {
                                ReduceSpeedToAtLeast(12);
                            }
                            else
                            {
                                ReduceSpeedToAtLeast(15);
                            }
                        }
                        else
                        {
                            if (dta < 200)
                            {
                                DoNotAccelerateIfSpeedKmhIsHigherThan(15);
                            }
                            else
                            {
                                DoNotAccelerateIfSpeedKmhIsHigherThan(30);
                            }

                            if (SpeedKmh > 30)
                            {
                                ReduceSpeedFullForceToAtLeast(30);
                            }
                            else if (this.vehicles.IsPassengerTrain() && isplatform)
                            {
                                ReduceSpeedToAtLeast(30);
                            }
                            else if (dta < 100)
                            {
                                ReduceSpeedToAtLeast(10);
                            }
                            else
                            {
                                ReduceSpeedToAtLeast(20);
                            }
                        }
                    }
                    else if (distance < 200)
                    {
                        if (this.vehicles.IsHeavyFreight)
                        {
                            if (dta < 200)
                            {
                                DoNotAccelerateIfSpeedKmhIsHigherThan(10);
                            }
                            else
                            {
                                DoNotAccelerateIfSpeedKmhIsHigherThan(20);
                            }

                            if (SpeedKmh > 40)
                            {
                                ReduceSpeedFullForceToAtLeast(30);
                            }
                            else
                            {
                                ReduceSpeedToAtLeast(25);
                            }
                        }
                        else
                        {
                            if (distance < 150)
                            {
                                DoNotAccelerateIfSpeedKmhIsHigherThan(15);
                            }
                            else
                            {
                                DoNotAccelerateIfSpeedKmhIsHigherThan(35);
                            }
                            
                            if (SpeedKmh > 40)
                            {
                                ReduceSpeedFullForceToAtLeast(45);
                            }
                            else
                            {
                                ReduceSpeedToAtLeast(37);
                            }
                        }
                    }
                    else if (distance < 400)
                    {
                        // With medium visibility, anything above 100 km/h is braked at full force,
                        // regardless of vehicle type.
                        if (SpeedKmh > 100)
                        {
                            ReduceSpeedFullForceToAtLeast(100);
                        }
                        else if (this.vehicles.IsHeavyFreight)
                        {
                            DoNotAccelerateIfSpeedKmhIsHigherThan(30);
                            ReduceSpeedFullForceToAtLeast(40);
                        }
                        else
                        {
                            DoNotAccelerateIfSpeedKmhIsHigherThan(40);
                            ReduceSpeedToAtLeast(35);
                        }
                    } 
                    else
                    {
                        // With visibility of 400 or more, only the distance to the signal limits
                        // the train.
                        if (dta < 100)
                        {
                            DoNotAccelerateIfSpeedKmhIsHigherThan(15);
                        }
                        else if (dta < 200)
                        {
                            DoNotAccelerateIfSpeedKmhIsHigherThan(30);
                        }
                        else
                        {
                            DoNotAccelerateIfSpeedKmhIsHigherThan(40);
                            ReduceSpeedToAtLeast(42);
                        }
                    }
                }
                // Approaching restricted aspect, expecting stop signal ahead (or double yellow signal, or double yellow distant/adverse signal)
                else if (ISeeAYellowSignal && MyLastSignalWasAYellowSignal)
                {
                        DoNotAccelerateIfSpeedKmhIsHigherThan(40);

                        if (distance < 400)
                        {
                            ReduceSpeedFullForceToAtLeast(42);
                        }
                        else
                        {
                            ReduceSpeedToAtLeast(42);
                        }
                }
                else if (MyLastSignalWasAYellowSignal && SpeedKmh > NextSignalTargetSpeed)
                {
                    DoNotAccelerateIfSpeedKmhIsHigherThan(NextSignalTargetSpeed);
                }
                else if (MyLastSignalWasAYellowSignal && NextSignalTargetSpeed > 40)
                {
                    #region Approaching continuation/proceed aspect, probably single yellow signal
                    // The next signal is further away than can be seen.
                    if (dta > distance)
                    {
                        if (SpeedKmh > 40) 
                        {
                            ReduceSpeedToAtLeast(42);
                        }
                        else
                        {
                            DoNotAccelerateIfSpeedKmhIsHigherThan(40);
                        }
                    }

                    // The next signal is further away than the distance at which it becomes visible.
                    if (this.signalAhead != null && dta > signalAhead.VisibleAt)
                    {
                        if (SpeedKmh > 40)
                        {
                            ReduceSpeedToAtLeast(42);
                        }
                        else
                        {
                            DoNotAccelerateIfSpeedKmhIsHigherThan(40);
                        }
                    }
                    #endregion
                }
                else if (SpeedKmh > 40)
                {
                    // Irrespective of anything else ahead - do not accelerate beyond the next signal's speed if over 40kph.
                    DoNotAccelerateIfSpeedKmhIsHigherThan(NextSignalTargetSpeed);
                }
                else if (NextSignalTargetSpeed > 40 && SpeedKmh > NextSignalTargetSpeed && SpeedKmh > 40) // coming off a divergence
                {
                    ReduceSpeedToAtLeast(this.nextSignalTargetSpeed);
                }
            }
            #endregion

            #region Rules for pure driver behaviour - passenger trains held at platform
            // A stopped passenger train stays at the platform while the signal ahead shows stop, or while a yellow
            // signal is seen and the same platform continues ahead.
            if (vehicles.IsPassengerTrain() && this.Speed == 0)
            {
                // temp lists On.Last followed by the Ahead tracks; the loop starts at index 1 so
                // the track the train stands on is not counted.
                ConsistQueue temp = new ConsistQueue();

                temp.Enqueue(On.Last);
                temp.Enqueue(Ahead);

                if (ISeeASignalShowingStop && this.On.Last.IsRealPlatform)
                {
                    // Holds the train where it stands at a real platform while the next signal's
                    // target is 0.
                    if (this.IsSuitableForStopping() && NextSignalTargetSpeed == 0)
                    {
                        acceleration = 0;
                        return;
                    }
                }
                else if (ISeeAYellowSignal)
                {
                    bool WillStop = false;
                    if (this.On.Last.IsRealPlatform)
                    {
                        // Find its platform
                        Platform PlatformConsistIsStandingAt = this.On.Last.Platform;
                        // Go through the tracks ahead and look for the same platform
                        for (int checker = 1; checker < temp.Count; checker++)
                        {
                            Track check = temp[checker];
                            // Only a Boundary track of the same platform ahead counts as the
                            // platform continuing, and that holds the train.
                            if (check.IsRealPlatform && check.Platform == PlatformConsistIsStandingAt 
                            && check.TrackType == Track.Type.Boundary)
                            {
                                WillStop = true;
                            }
                        }
                    }

                    if (WillStop)
                    {
                        this.acceleration = 0;
                    }
                }
            }
            #endregion

        }
    }
}
