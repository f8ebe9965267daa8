/*
 * Models one simulated train's bookkeeping. It wires the consist to the simulation clock and to
 * its stop/start event, and keeps three ordered track queues (behind, on, ahead). It fills the
 * ahead queue either from the spawn track's section or stack (FindStartSignal) or from an assigned
 * route (ConsistRoute). Several setters push changes to the simulation or its consist list, or arm
 * and disarm time-based callbacks that timer_OnTick fires. NextSignalSpeed walks the on and ahead
 * queues to the first signal or section in the travel direction and returns its speed and the
 * distance to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Common.Helpers;

using SimpleSignals.Infrastructure;
using SimpleSignals.Interlocking;
using SimpleSignals.Simulation;

namespace SimpleSignals.Vehicles
{
	public partial class Consist
	{
		string startNX = "";
		string endNX = "";
		private bool hasDriver = true;

		/// <summary>
		/// Several of these timestamps use DateTime.MaxValue as an idle marker. A check of the form
		/// "earlier than now" can never match MaxValue, so a timer parked there never fires until a
		/// real time is assigned.
		/// </summary>
		System.DateTime timeToTransferPreparedOrders = System.DateTime.MaxValue;
		double CurrentTargetSpeedPerceived = -1;
		bool departureApproved = true;
		System.DateTime timeToCallAboutBeingStoppedforWrongSignalDirection = System.DateTime.MaxValue;
		System.DateTime timeToCallAboutNocatenaryPower = System.DateTime.MaxValue;
		System.DateTime failureTime = System.DateTime.MaxValue;
		System.DateTime TimeTargetTrainCallsInForPower = System.DateTime.MaxValue;
		System.DateTime timeToCallAboutBeingRepaired = System.DateTime.MaxValue;
		/// <summary>
		/// Starts at MinValue so that the first assignment through the forward-only
		/// TimeBrakesWillBeReleased setter is always accepted.
		/// </summary>
		System.DateTime timeBrakesWillBeReleased = System.DateTime.MinValue;
		System.DateTime departureProcedureDelay = System.DateTime.MinValue;
		/// <summary>
		/// Is 1 until the spawn track has been put into the on queue, then 0. ConsistRoute and
		/// FindStartSignal both test it, so the spawn track is enqueued at most once whichever of
		/// them runs first.
		/// </summary>
		int spawnOnce = 1;
		private System.DateTime stationDepartTime = DateTime.MinValue;
		private string observedSignalIncVisibility = "";
		int previousNextSignalTargetSpeed = -1;
		DateTime timeFullPowerReturns = DateTime.MinValue;

		/// <summary>
		/// The order matters: spawnDirection must be stored before SpawnTrack is assigned, because
		/// the SpawnTrack setter calls FindStartSignal(SpawnDirection). The queues also have to
		/// exist before that setter enqueues into them.
		/// </summary>
		public Consist(Sim simulation, string ID, Direction spawnDirection, bool IsEngineeringTrain, string HeadedTowards, bool FAC)
		{
			this.simulation = simulation;
			SpawnTime = simulation.timer.Now;
			// Every change between standing and moving in the Speed setter is reported to the
			// simulation through this handler.
			onStopOrStart += simulation.consist_onStopOrStart;
			Guid = System.Guid.NewGuid().ToString();
			MaxTechAllowed = 0;
			this.ID = ID;
			this.spawnDirection = spawnDirection;
			direction = spawnDirection;
			this.IsEngineeringTrain = IsEngineeringTrain;
			this.FAC = FAC;
			headedTowards = HeadedTowards;
			// Because timeBrakesWillBeReleased starts at MinValue, this assignment passes the
			// forward-only setter. It leaves the brakes counted as released at spawn time.
			TimeBrakesWillBeReleased = simulation.timer.Now;
			markers = new List<MovementMarker>();
			behind = new ConsistQueue();
			on = new ConsistQueue();
			ahead = new ConsistQueue();
			profile = new TrackProfile();
			// From here on, each clock tick calls timer_OnTick. Ticks after the consist is
			// terminated are ignored inside the handler rather than unsubscribed.
			simulation.timer.OnTick += new SimTimerTick(timer_OnTick);
			TimeToCallAboutBeingStopped = System.DateTime.MaxValue;
			PlatformStops = new List<PlatformItem>();

			simulation.schedule.RecordSpawnedTrain(ID, simulation.timer.Now);
			// A null destination is replaced by the placeholder "***", so later reads of
			// HeadedTowards never see null.
			if (this.HeadedTowards == null)
				this.HeadedTowards = "***";
		}

		/// <summary>
		/// Polls two armed deadlines on each tick. A deadline fires on the first tick after it has
		/// passed.
		/// </summary>
		void timer_OnTick(object sender, EventArgs e)
		{
			if (!this.Terminated)
			{
				if (TimeTargetTrainPower < simulation.timer.Now)
				{
					// The deadline is reset to MaxValue before the callback runs. This keeps a
					// slow callback from being re-triggered on the next tick, and lets the
					// callback re-arm the deadline if it needs to.
					TimeTargetTrainPower = System.DateTime.MaxValue;
					this.CallInForPowerAfterReturn();
				}

				if (TimeToCallAboutBeingStopped < simulation.timer.Now)
				{
					TimeToCallAboutBeingStopped = System.DateTime.MaxValue;
					this.CallInForStoppedLongTime();
				}
			}
		}

		public DateTime StationDepartTime
		{
			get
			{
				return this.stationDepartTime;
			}
			set
			{
				// Assigning the same time again has no effect. Only a real change notifies the
				// consist list and disarms the stopped-too-long call and the whistle timer.
				if (this.stationDepartTime != value)
				{
					this.stationDepartTime = value;
					this.simulation.consistList.StationDepartSet(this);
					TimeToCallAboutBeingStopped = System.DateTime.MaxValue;
					TimeToBlowTrainWhistle = System.DateTime.MaxValue;
				}
			}
		}

		[Category("Driver Perception"), Description("The nearest signal observed by the driver, if any. INCLUDES Visibility Considerations.")]
		public String ObservedSignalIncVisibility
		{
			get { return observedSignalIncVisibility; }
			set { observedSignalIncVisibility = value; }
		}
		
		[Category("Driver Perception"), Description("The nearest block signal observed by the driver, if any. INCLUDES Visibility Considerations.")]
		public String ObservedBlockSectionIncVisibility
		{
			get { return observedBlockSectionIncVisibility; }
			set { observedBlockSectionIncVisibility = value; }
		}

		[Category("Driver Perception"), Description("The nearest signal/blocksignal distance observed by the driver, if any. INCLUDES Visibility Considerations.")]
		public String ObservedSignalDistanceIncVisibility
		{
			get { return observedSignalDistanceIncVisibility; }
			set { observedSignalDistanceIncVisibility = value; }
		}
		
		[Category("Driver"), Description("The nearest signal observed by the driver, if any.")]
		public String ObservedSignal
		{
			get { return observedSignal; }
			set { observedSignal = value; }
		}

		[Category("Driver"), Description("The nearest consist observed by the driver, if any.")]
		public String ObservedConsist
		{
			get { return observedConsist; }
			set { observedConsist = value; }
		}
		
		[Category("Driver"), Description("The nearest marker observed by the driver, if any.")]
		public String ObservedMarker
		{
			get { return observedMarker; }
			set { observedMarker = value; }
		}
		
		[Category("Driver"), Description("The nearest occupied block ahead observed by the driver, if any.")]
		public String ObservedBlockOccupation
		{
			get { return observedBlockOccupation; }
			set { observedBlockOccupation = value; }
		}

		public bool EmergencyBrakeTriggered
		{
			get { return emergencyBrakeTriggered; }
			set 
			{
				this.emergencyBrakeTriggered = value;
				// Only clearing the emergency brake schedules anything. The release time becomes
				// now plus Physics.TimeReleaseEmergencyBrake plus a random 10 to 19 seconds,
				// because Next's upper bound is exclusive. The forward-only
				// TimeBrakesWillBeReleased setter ignores the new time if a later release is
				// already pending.
				if (!this.emergencyBrakeTriggered)
				{
					// Physics is dereferenced here without a null check, unlike in BrakeDecel.
					this.TimeBrakesWillBeReleased = this.simulation.timer.Now.AddSeconds(Physics.TimeReleaseEmergencyBrake + this.simulation.RandomProvider.Next(10, 20));
				}
			}
		}

		public bool DidRunInToPossession
		{
			get { return this.didRunInToPossession; }
			set { this.didRunInToPossession = value; }
		}
		
		public bool DidRunAwayFromCatenary
		{
			get { return this.didRunAwayFromCatenary; }
			set { this.didRunAwayFromCatenary = value; }
		}
		
		public bool DidRunInToEarthedCatenary
		{
			get { return this.didRunInToEarthedCatenary; }
			set { this.didRunInToEarthedCatenary = value; }
		}

		public bool IsEngineeringTrain
		{
			get { return this.isEngineeringTrain; }
			set { this.isEngineeringTrain = value; }
		}
		
		public bool WasInOverspeedSituation
		{
			get { return this.wasInOverspeedSituation; }
			set{this.wasInOverspeedSituation = value;}
		}
		
		public bool MayProceedOutOfPossession
		{
			get { return this.mayProceedOutOfPossession; }
			set {this.mayProceedOutOfPossession = value;}
		}
		
		public bool TrainIsSendInWrongDirection
		{
			get { return this.trainIsSendInWrongDirection; }
			set { this.trainIsSendInWrongDirection = value; }
		}
		
		public bool TrainContinuesInWrongDirection
		{
			get { return this.trainContinuesInWrongDirection; }
			set { this.trainContinuesInWrongDirection = value; }
		}
		
		public bool CallingAboutSignalWrongExit
		{
			get { return this.callingAboutSignalWrongExit; }
			set { this.callingAboutSignalWrongExit = value; }
		}
		
		/// <summary>
		/// Backed by TimeTargetTrainCallsInForPower. When it is set to a past or present time, the
		/// next tick calls CallInForPowerAfterReturn once and the value goes back to MaxValue.
		/// </summary>
		public DateTime TimeTargetTrainPower
		{
			get { return this.TimeTargetTrainCallsInForPower; }
			set { this.TimeTargetTrainCallsInForPower = value; }
		}
		
		public DateTime TimeToCallAboutBeingRepaired
		{
			get { return this.timeToCallAboutBeingRepaired; }
			set { this.timeToCallAboutBeingRepaired = value; }
		}
		
		public string HeadedTowards
		{
			get { return this.headedTowards; }
			set { this.headedTowards = value; }
		}
		
		public DateTime TimeBrakesWillBeReleased
		{
			get { return this.timeBrakesWillBeReleased; }
			set 
			{
				// The release time only moves later. For example, with a pending release at
				// 10:00:30, setting 10:00:20 is ignored and setting 10:00:45 is kept.
				if (value > this.timeBrakesWillBeReleased)
				{
					this.timeBrakesWillBeReleased = value;
				}
			}
		}

		public bool WasStanding
		{
			get { return this.wasStanding; }
			set { this.wasStanding = value; }
		}
		
		public System.DateTime DepartureProcedureDelay
		{
			get { return this.departureProcedureDelay; }
			set 
			{
				// Any time after MinValue switches the consist to Departing, even when it equals
				// the stored delay. The consist list is notified only when the value actually
				// changes.
				if (value > DateTime.MinValue)
				{
					this.ConsistMode = Mode.Departing;
				}

				if (this.departureProcedureDelay != value)
				{
					this.departureProcedureDelay = value;
                    this.simulation.consistList.DepartureProcedureStarted(this);
				}
			}
		}
		
		public bool NeedsToExecuteDepartureProcedure
		{
			get { return this.needsToExecuteDepartureProcedure; }
			set { this.needsToExecuteDepartureProcedure = value; }
		}
		
		public bool WaitingOnStack
		{
			// The getter has a side effect: once the awaited signal shows proceed,
			// StackWaitForSignal is cleared. After that only the plain waitingOnStack flag counts.
			get 
			{
				if (this.StackWaitForSignal != null)
				{
					if (this.StackWaitForSignal.IsProceed)
					{
						this.StackWaitForSignal = null;
					}
				}

				if (this.StackWaitForSignal != null)
				{
					// While the awaited signal is still held, the consist counts as waiting if
					// either the flag is set or the signal is at stop.
					return this.waitingOnStack || this.StackWaitForSignal.IsStop;
				}
				else
				{
					return this.waitingOnStack;
				}
			}
			set 
			{
				this.waitingOnStack = value;
				// Releasing the consist from the stack calls SetTimeOut with a random value from
				// 30,000 up to but not including 120,000.
				if (!this.waitingOnStack)
				{
					this.SetTimeOut(this.simulation.RandomProvider.Next(30 * 1000, 120 * 1000));
				}
			}
		}
		
		public Signal StackWaitForSignal
		{
			get { return this.stackWaitForSignal; }
			set { this.stackWaitForSignal = value; }
		}
		
		public bool DriverCommunication
		{
			get { return this.driverCommunication; }
			set { driverCommunication = value; }
		}

        [Category("Driver"), Description("True when the driver is running on sight.")]
		public bool RunningOnSight
		{
			get { return this.runningOnSight; }
			set { this.runningOnSight = value; }
		}
		
		public TrackProfile Profile { get { return this.profile; } }	

		public Signal SpecialPullForwardTurnAroundSignal
		{
			get { return this.specialPullForwardTurnAroundSignal; }
			set { this.specialPullForwardTurnAroundSignal = value; }
		}
		
		public bool SpecialPullForwardTurnAround
		{
			get { return this.specialPullForwardTurnAround; }
			set { this.specialPullForwardTurnAround = value; }
		}
		
		public double MaxTechAllowed
		{
			get { return this.maxTechAllowed; }
			set { this.maxTechAllowed = value; }
		}
		
		public double CurrentSignalSpeed
		{
			get { return this.currentSignalSpeed; }
			set { this.currentSignalSpeed = value; }
		}

		public double CurrentVisibility
		{
            get
            {
                // Starts from the shared averageVisibility and adds a random offset from -50 to
                // 49. The condition below only holds for hours 0 to 7, and in those hours the
                // result is halved. For example, 1000 plus 20 at 06:00 gives 510.
                double vis = Consist.averageVisibility;
                Random random = new Random();

                vis += random.Next(-50, 50);

                if (this.simulation.timer.Now.Hour < 8 && this.simulation.timer.Now.Hour < 20)
                {
                    vis *= 0.50f;
                }
                
                return vis;
            }
		}

		/// <summary>
		/// All three Configure methods clear spawnOnce and set StoppedForTrain. As a result, later
		/// route or start-signal setup will not enqueue the spawn track onto the on queue.
		/// </summary>
		public void ConfigureForCoupling()
		{
			this.spawnOnce = 0;
			this.StoppedForTrain = true;
		}

		internal void ConfigureForUncoupling()
		{
			this.spawnOnce = 0;
			this.StoppedForTrain = true;
		}

		internal void ConfigureForPlacing()
		{
			this.spawnOnce = 0;
			this.StoppedForTrain = true;
		}
		
		public DateTime TimeOut
		{
			get { return this.timeOut; }
			// Like TimeBrakesWillBeReleased, the timeout can only be pushed later, never earlier.
			set { if (value > this.timeOut)this.timeOut = value; }
		}
		
		public bool ReadyToDie
		{
			get { return this.readyToDie; }
			set { this.readyToDie = value; }
		}
		
		public bool FAC
		{
			get { return this.fac; }
			set { this.fac = value; }
		}

		double acceleration { get { return _acceleration; } set { _acceleration = value; } }

		[Category("Physics"), Description("Track from where consist was spawned.")]
		public Track SpawnTrack
		{
			get{ return this.spawnTrack; }
			// Assigning the spawn track immediately seeds the queues through FindStartSignal,
			// using the SpawnDirection already stored.
			set
			{
				this.spawnTrack = value;
				FindStartSignal(this.SpawnDirection);
			}
		}

		/// <summary>
		/// Direction of travel when spawned.
		/// </summary>
		[Category("Physics"), Description("Direction of travel when spawned.")]
		public Direction SpawnDirection
		{
			get { return spawnDirection; }
			set { spawnDirection = value; }
		}
		
		/// <summary>
		/// Distance travelled on the current track.
		/// </summary>
		[Category("Physics"), Description("Distance travelled on the current track.")]
		public double Distance { get{return distance;} set{distance = value;} }
		
		/// <summary>
		/// DateTime of when object was last moved or updated.
		/// </summary>
		[Category("Physics"), Description("DateTime of when object was last moved or updated.")]
		public DateTime LastUpdate
		{
			get{ return this.lastUpdate; }
			internal set{ this.lastUpdate = value; }
		}
		
		/// <summary>
		/// The length of time between updates.
		/// </summary>
		[Category("Physics"), Description("The length of time between updates, in seconds.")]
		public double Interval
		{
			get{ return interval; }
			set{ interval = value; }
		}

		/// <summary>
		/// The consist's current attachedRoute.
		/// </summary>
		[Category("Physics"), Description("The consist's current attachedRoute.")]
		public SimpleSignals.Interlocking.Route ConsistRoute
		{
			get
			{
				return this.route;
			}
			set
			{
				// Setting null only stores null and leaves the queues untouched. A non-null route
				// appends to ahead without clearing it and without checking for duplicates, so
				// each route the driver adopts adds its tracks after those already queued.
				this.route = value;

				if (this.route != null)
				{
					if (spawnOnce == 1)
						on.Enqueue(this.SpawnTrack);
					spawnOnce = 0;

					// Only route items that are tracks are queued. Any other route items are
					// skipped.
					foreach (RouteItem ri in this.route.Items)
					{
						if (ri.AsObject is Track)
						{
							this.ahead.Enqueue(ri.AsTrack);
						}
					}

					if (this.route.AutomaticBlockSection != null)
					{
						// For a rightward block section the tracks are queued from index 0 upward,
						// followed by the Right end track. For a leftward one they are queued from
						// the last index down, followed by the Left end track. Either way, ahead
						// stays in travel order.
						if (this.route.AutomaticBlockSection.DirectionFlag == SimpleSignals.Direction.Right)
						{
							for (int i = 0; i < this.route.AutomaticBlockSection.Count; i++)
							{
								this.ahead.Enqueue(this.route.AutomaticBlockSection.Tracks[i]);
							}
							this.ahead.Enqueue(this.route.AutomaticBlockSection.Right);
						}
						else if (this.route.AutomaticBlockSection.DirectionFlag == SimpleSignals.Direction.Left)
						{
							for (int i = this.route.AutomaticBlockSection.Count - 1; i >= 0; i--)
							{
								this.ahead.Enqueue(this.route.AutomaticBlockSection.Tracks[i]);
							}
							this.ahead.Enqueue(this.route.AutomaticBlockSection.Left);
						}
					}
				}
			}
		}
		
		[Category("Physics"), Description("Last Update time, Second portion.")]
		public int LastUpdatedSec
		{
			// Returns only the seconds component (0 to 59) of the last update time, not elapsed
			// seconds.
			get { return this.lastUpdate.Second; }
		}
		
		[Category("Physics"), Description("Last Update time, Millisecond portion.")]
		public int LastUpdatedMilliSec
		{
			get { return this.lastUpdate.Millisecond; }
		}

		/// <summary>
		/// Permitted Speed of the train.
		/// </summary>
		[Category("Physics"), Description("Permitted Speed of the train.")]
		public double Permitted
		{
			get { return this.permitted; }
			set {this.permitted = value; }
		}
		
		/// <summary>
		/// Cruise control speed of the train.
		/// </summary>
		[Category("Physics"), Description("Cruise control speed of the train.")]
		public double DriverPermitted
		{
			get { return this.driverPermitted; }
			set { this.driverPermitted = value; }
		}
		
		[Category("Physics"), Description("Brake deceleration of the train, in m/s².")]
		public double BrakeDecel
		{
			get
			{
				// Returns 0 while no Physics object is attached.
				if (this.Physics != null)
					return this.Physics.NormalDeceleration;

				return 0;
			}
		}

		/// <summary>
		/// maximum brake deceleration of the train, in m/s².
		/// </summary>
		[Category("Physics"), Description("maximum brake deceleration of the train, in m/s².")]
        public double MaxBrakeDecel
        {
			get
			{
				if (this.Physics != null)
					return this.Physics.MaxDeceleration;

				return 0;
			}
		}

		/// <summary>
		/// Value used to control if this train is stopped while waiting for a signal to go to 'Proceed' after having stopped behind a train.
		/// </summary>
		[Category("Physics"), Description("Value used to control if this train is stopped while waiting for a signal to go to 'Proceed' after having stopped behind a train.")]
		public bool StoppedForTrain
		{
			get { return this.stoppedForTrain; }
			set 
			{
				this.stoppedForTrain = value;
			}
		}
		
		/// <summary>
		/// Target speed of the next signal, in km/h.
		/// </summary>
		[Category("Signalling"), Description("Target speed of the next signal, in km/h.")]
		public string SignalSpeedAhead
		{
			get
      		{
                double tempTargetDistance = 0;

               	// NextSignalSpeed returns -1 when no signal or section is found in the on and
               	// ahead queues, so this text can read "-1".
               	return NextSignalSpeed(ref tempTargetDistance).ToString();
      		}
		}
		
		/// <summary>
		/// Distance to next signal, in m.
		/// </summary>
		[Category("Signalling"), Description("Distance to next signal, in m.")]
		public string SignalDistanceAhead
		{
			get
      		{
                double tempTargetDistance = 0;
                NextSignalSpeed(ref tempTargetDistance);
                return tempTargetDistance.ToString();
      		}
		}

        /// <summary>
        /// Lowest track speed, in km/h.
        /// </summary>
        [Category("Signalling"), Description("Lowest track speed, in km/h.")]
        public string LowestTrackSpeedUnderTrain
        {
            get
            {
                // If the on queue is empty this shows Int32.MaxValue.
                return LowestUnderTrain().ToString();
            }
        }

		/// <summary>
		/// Tracks ahead of the train.
		/// </summary>
		[Category("Physics"), Description("Tracks ahead of the train.")]
		public ConsistQueue Ahead
		{
			get { return ahead;}
		}
		
		/// <summary>
		/// Tracks behind the train.
		/// </summary>
		[Category("Physics"), Description("Tracks behind the train.")]
		public ConsistQueue Behind
		{
			get { return behind; }
			set { behind = value; }
		}		
		
		/// <summary>
		/// Tracks under the train.
		/// </summary>
		[Category("Physics"), Description("Tracks under the train.")]
		public ConsistQueue On
		{
			get { return on; }
			set { on = value; }
		}		
		
		/// <summary>
		/// Location of the front of the train.
		/// </summary>
		[Category("Physics"), Description("Location of the front of the train.")]
		public Track Head
		{
			get
			{
				// The front of the train is taken as the first queued ahead track. It is null when
				// ahead is empty, for example when FindStartSignal returned early and no route has
				// been assigned yet.
				if (ahead.Count > 0)
				{
					return ahead.Peek(0);
				}
				
				return null;
			}
		}		

		/// <summary>
		/// Direction of travel, to determine which signals/sections to heed.
		/// </summary>
		public Direction CurrentDirection
		{
			get{ return this.direction; }
			set
			{
				this.direction = value;
				// Keeps the vehicles' reference direction in step with the consist whenever
				// vehicles are attached.
				if (this.Vehicles != null)
				{
					this.Vehicles.ReferenceDirection = this.direction;
				}
			}
		}
		/// <summary>
		/// Seeds the on and ahead queues from the spawn track in the given direction. If the spawn
		/// track already has a signal facing that way, it returns without queuing anything, and the
		/// queues are then filled when the driver adopts a route at that signal. If the spawn track
		/// has a section that way, the section's tracks and its far end are queued. Otherwise a
		/// spawn stack supplies an allocated track and its access track.
		/// </summary>
		private void FindStartSignal(Direction direction)
		{
			if (direction == Direction.Right)
			{
				if (SpawnTrack.RightSignal != null)
				{
                    return;
				}
				else if (SpawnTrack.sectionRight != null)
				{
					if (SpawnTrack.sectionRight != null)
					{
                            #region Spawn starts on track, rightward

                            if (spawnOnce == 1)
                            {
								on.Enqueue(this.SpawnTrack);
							}
							spawnOnce = 0;
							for (int i = 0; i < SpawnTrack.sectionRight.Tracks.Count; i++)
							{
								// Tracks already behind or under the train are skipped, so
								// re-running this does not queue them a second time.
								if ( !behind.Contains(SpawnTrack.sectionRight.Tracks[i]) &&
									 !on.Contains(SpawnTrack.sectionRight.Tracks[i]))
								{
									ahead.Enqueue(SpawnTrack.sectionRight.Tracks[i]);
								}
							}

							if ( !behind.Contains(SpawnTrack.sectionRight.Right) &&
								 !on.Contains(SpawnTrack.sectionRight.Right))
							{
								ahead.Enqueue(SpawnTrack.sectionRight.Right);
							}
							#endregion
                        }
                    }
				else
				{
					if (spawnOnce == 1)
					{
						on.Enqueue(this.SpawnTrack);
					}
					spawnOnce = 0;
					// Both fallback branches look up the stack with the spawn track's own
					// SpawnDirection, not with the method's direction parameter.
					SimpleSignals.Infrastructure.SpawnStack spawnStack = this.SpawnTrack.Stack(this.SpawnTrack.SpawnDirection);
					Track trackAllocated = spawnStack.AllocatedTrack(this);
					ahead.Enqueue(trackAllocated); //the track
					ahead.Enqueue(spawnStack.Access);
				}
			}
			else //Direction.Left
			{
				if (SpawnTrack.LeftSignal != null)
				{
					return;
				}
				else if (SpawnTrack.sectionLeft != null)
				{
					if (spawnOnce == 1)
					{
						on.Enqueue(this.SpawnTrack);
					}
					spawnOnce = 0;
					// For leftward travel the section's tracks are walked from the highest index
					// down, so ahead is still filled in travel order.
					for (int i = SpawnTrack.sectionLeft.Tracks.Count - 1; i >= 0; i--)
					{
						if ( !behind.Contains(SpawnTrack.sectionLeft.Tracks[i]) &&
							 !on.Contains(SpawnTrack.sectionLeft.Tracks[i]))
						{
							ahead.Enqueue(SpawnTrack.sectionLeft.Tracks[i]);
						}
					}

					if ( !behind.Contains(SpawnTrack.sectionLeft.Left) &&
						 !on.Contains(SpawnTrack.sectionLeft.Left))
					{
						ahead.Enqueue(SpawnTrack.sectionLeft.Left);
					}
				}
				else
				{
					if (spawnOnce == 1)
					{
						on.Enqueue(this.SpawnTrack);
					}
					spawnOnce = 0;
					SimpleSignals.Infrastructure.SpawnStack spawnStack = this.SpawnTrack.Stack(this.SpawnTrack.SpawnDirection);
					Track trackAllocated = spawnStack.AllocatedTrack(this);
					ahead.Enqueue(trackAllocated); //the track
					ahead.Enqueue(spawnStack.Access);
				}
			}
		}
		
		/// <summary>
		/// Identification string of the consist.
		/// </summary>
		[Category("Basic Properties"), Description("Identification string of the consist.")]
		public string ID
		{
			get { return id; }
			set { id = value; }
		}
		
		/// <summary>
		/// Speed of the train, in km/h.
		/// </summary>
		[Category("Train Control System"), Description("Speed of the train, in km/h.")]
		public double SpeedKmh { get{return speed * 3.6;} }
		
		/// <summary>
		/// Speed of the train, in m/s.
		/// </summary>
		[Category("Physics"), Description("Speed of the train, in m/s.")]
		public double Speed
		{
			get{ return speed; }
			set
            {
                if (speed > 0 && value == 0)
                {
                    speed = value;
                    if (onStopOrStart != null)
                    {
                        onStopOrStart(this);
                    }
                }

                if (speed == 0 && value > 0)
                {
                    speed = value;
                    if (onStopOrStart != null)
                    {
                        onStopOrStart(this);
                    }
                }
                speed = value;
            }
		}
		
		/// <summary>
		/// Length of the train, in metres.
		/// </summary>
		[Category("Basic Properties"), Description("Length of the train, in metres.")]
		public int Length
		{
			get { return length; }
			set { length = value; }
		}
		
		/// <summary>
		/// Acceleration of the train, in m/s².
		/// </summary>
		[Category("Physics"), Description("Acceleration of the train, in m/s².")]
		public double Acceleration
		{
			get { return acceleration; }
			set { acceleration = value; }
		}
		
		/// <summary>
		/// Controls whether the consist is motoring or braking.
		/// </summary>
		[Category("Physics"), Description("Controls whether the consist is motoring or braking.")]
		public Mode ConsistMode
        {
			get{ return mode; }
			set
			{
				if ( mode == Mode.Braking && 
				    (value != Mode.Braking))
				{
					if (value == Mode.Motoring || value == Mode.Coasting || value == Mode.Braking)
					{
						value = Mode.ReleasingBrakes;
						this.TimeBrakesWillBeReleased = this.simulation.timer.Now.AddSeconds(Physics.TimeReleaseBrakes);
					}
				}
				
				if (mode != value)
				{
					mode = value;
					this.simulation.TrainMoved(this);
					this.simulation.consistList.ModeChange(this);
				}
			}
		}
		
		private void DriverSeesSignal(Signal signal)
		{
			// A stop aspect changes nothing. A proceed aspect releases a train held behind another
			// train, and adopts the signal's route, which appends that route's tracks to ahead.
			if (signal.IsProceed)
			{
				if (this.StoppedForTrain)
				{
					this.StoppedForTrain = false;
				}
				
				if (signal.AttachedRoute != null)
				{
					this.ConsistRoute = signal.AttachedRoute;
				}
			}	
		}
		
		private void DriverSeesConsist(TrackProfile profile)
		{
			// Picks the first consist in the profile where both trains are stationary and the gap
			// is at most 1. It stops at that first match. If there is no match, CoupleTarget is
			// left unchanged.
			for (int i = 0; i < profile.Count; i++)
			{
				ProfileItem pi = profile[i];
				
				if (pi.Observed is Consist)
				{
					Consist other = pi.Observed as Consist;
					bool ok = true;
					if (other.Speed > 0)
						ok = false;
					if (this.Speed > 0)
						ok = false;
					if (pi.Distance > 1)
						ok = false;
					
					if (ok)
					{
						this.CoupleTarget = other;
						return;
					}
				}
			}
		}
		
		/// <summary>
		/// Attaches to a list of tracks.
		/// </summary>
		/// <param name="on"></param>
		public void AttachTracks(ConsistQueue on)
		{
			this.on = on;
		}
		
		void CheckForSignal(Signal signal, ref int speed, ref bool found)
		{
			// A signal always ends the search. Its speed is its target speed when at proceed, and
			// 0 otherwise.
			if (signal.IsProceed)
			{
				speed = signal.TargetSpeed;
			}
			else
			{
				speed = 0;
			}
			found = true;
		}
		void CheckForSection(Section section, ref int speed, ref bool found)
		{
			// A null section leaves both speed and found untouched, so the caller moves on to the
			// next track.
			if (section != null)
			{
				speed = section.MaxSpeed;
				found = true;
			}
		}
		
		/// <summary>
		/// Gets the lowest track speed under the train, used for determining overspeeding.
		/// </summary>
		/// <returns></returns>
		private int LowestUnderTrain()
		{
			Track nextTrack;
			// Starts at Int32.MaxValue so the first track's MaxSpeed always replaces it. With an
			// empty on queue that sentinel is returned as is.
			int lowestSpeed = System.Int32.MaxValue;

			for (int i = 0; i < On.Count; i++)
			{
				nextTrack = On.Peek(i);
				
				if (nextTrack.MaxSpeed < lowestSpeed)
					lowestSpeed = nextTrack.MaxSpeed;
			}

			return lowestSpeed;
		}

        private void CheckSignalsAndSections(Track track, ref int speed, ref bool found, ref double distanceToSignal, ref double tempSignalVisibility)
        {
            // Rightward travel checks only the right signal, or failing that the right section.
            // Any other direction checks the left side.
            if (this.CurrentDirection == Direction.Right && track.RightSignal != null)
            {
                CheckForSignal(track.RightSignal, ref speed, ref found);
                tempSignalVisibility = track.RightSignal.VisibleAt;
            }
            else if (this.CurrentDirection == Direction.Right)
            {
                CheckForSection(track.sectionRight, ref speed, ref found);
                // Sections have no VisibleAt of their own, so a fixed 2000 is used.
                tempSignalVisibility = 2000;
            }
            else if (track.LeftSignal != null)
            {
                CheckForSignal(track.LeftSignal, ref speed, ref found);
                tempSignalVisibility = track.LeftSignal.VisibleAt;
            }
            else
            {
                CheckForSection(track.sectionLeft, ref speed, ref found);
                tempSignalVisibility = 2000;
            }

            // The full track length is added even when the signal is found on this track. The
            // caller's total therefore reaches the far end of the track carrying the signal.
            distanceToSignal += track.Length;
        }

        private void CheckSignalsAndSections(Track track, ref int speed, ref bool found, ref double distanceToSignal)
        {
            if (this.CurrentDirection == Direction.Right && track.RightSignal != null)
            {
                CheckForSignal(track.RightSignal, ref speed, ref found);
            }
            else if (this.CurrentDirection == Direction.Right)
            {
                CheckForSection(track.sectionRight, ref speed, ref found);
            }
            else if (track.LeftSignal != null)
            {
                CheckForSignal(track.LeftSignal, ref speed, ref found);
            }
            else
            {
                CheckForSection(track.sectionLeft, ref speed, ref found);
            }

            distanceToSignal += track.Length;
        }

        private int NextSignalSpeed(ref double tempTargetDistance, ref double tempSignalVisibility)
        {
            // Starts at the last track in the on queue and scans ahead tracks in order until a
            // signal or section is hit. If none is found, speed stays at -1 and the distance
            // covers every scanned track.
            tempTargetDistance = 0;

            bool found = false;
            int speed = -1;

            Track t = this.On.Last;

            CheckSignalsAndSections(t, ref speed, ref found, ref tempTargetDistance, ref tempSignalVisibility);

            int i = 0;
            while (!found && this.ahead.Count > i)
            {
                t = this.ahead.Peek(i);
                CheckSignalsAndSections(t, ref speed, ref found, ref tempTargetDistance, ref tempSignalVisibility);
                i++;
            }
            // Removes the part of On.Last that the scan counted but the train has already passed.
            // The correction is On.Last.Length - (On.Length - (Distance + Length)). For example,
            // with On.Last.Length 200, On.Length 500, Distance 200 and Length 150, the correction
            // is 200 - 150 = 50. A scan total of 500 then becomes 450.
            tempTargetDistance -= ((this.On.Last.Length - ((this.On.Length - (this.Distance + this.Length)))));
            return speed;
        }

        /// <summary>
        /// Same scan and correction as the overload above, without reporting the signal's
        /// visibility.
        /// </summary>
        private int NextSignalSpeed(ref double distanceToSignal)
        {
            distanceToSignal = 0;

            bool found = false;
            int speed = -1;

            Track t = this.On.Last;

            CheckSignalsAndSections(t, ref speed, ref found, ref distanceToSignal);

            int i = 0;
            while (!found && this.ahead.Count > i)
            {
                t = this.ahead.Peek(i);
                CheckSignalsAndSections(t, ref speed, ref found, ref distanceToSignal);
                i++;
            }
            distanceToSignal -= ((this.On.Last.Length - ((this.On.Length - (this.Distance + this.Length)))));
            return speed;
        }
	
	}
}
