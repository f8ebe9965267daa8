/*
 * Models one railway switch (points) for the signalling simulation, keeping three views of its
 * position: the commanded state, the displayed state and a slower "real life" state. Setting
 * CommandedState to Normal or Reverse routes through SwitchState, which schedules a
 * DelayedDelegate on the shared simulation that later calls DelayState. Setting
 * SwitchStateRealLife to a Going state starts a 250 ms polling timer that finishes the move after
 * 4–6 simulated seconds, and only while powered. Lock status combines route count, forced lock,
 * track occupancy, flank and partner locks, and changes are mirrored to a coupled switch when
 * commanded Reverse. Save and Load copy these fields to and from SimLoadSave.SwitchData.
 */
using System;
using System.ComponentModel;
using System.Drawing ;
using Common;
using Common.Debug;
using Common.Helpers;
using SimpleSignals.Simulation;
using System.Resources;
using System.Threading;
using SimpleSignals.Serialization;
using System.Windows.Forms;

namespace SimpleSignals{

	/// <summary>
	/// Carries no data; it only marks switch state events.
	/// </summary>
	public class SwitchStateChangeArgs : EventArgs
	{
		public SwitchStateChangeArgs()
		{
		}
	}

	public class Switch
	{
		public enum SwitchType : int{Zero, One, Two,Three}
		public enum State : int{Normal, Reverse, OutOfCorrespondence, GoingToNormal, GoingToReverse}

		private int           routes;
		private int			  speedNormal;
		private int           speedReverse;
		private int			  lengthNormal;
		private int           lengthReverse;
		public  bool          forcedLocked = false;
		private State         state        = State.Normal;
		private State		  commandedState = State.Normal;
		private State		  stateRealLife = State.Normal;
		private Point         location;
		private int           number;
		private SwitchType    type;
		private string        description;
		private string		  coupledWith;
		private Switch		  coupleSwitch;

		/// <summary>
		/// These statics are shared by every switch and must be assigned before SwitchState,
		/// SwitchStateRealLife, Locked changes with a console, or SwitchSound are used.
		/// </summary>
		public static XMLTree soundTree;
		public static ResourceManager rm;
		public static Simulation.Sim simulation;

		private bool soundSuppress = false;
		public static SimTimer simTimer;
		private RandomProvider random;
	
		private Track linkedTrack = null;
		private bool linkedTrackOccupied = false;
		private bool specialRouteLock = false;
		private bool partnerLocked = false;
		private bool lockedForFlank = false;
		private bool lockedAsSwitchNotInRoute = false;
		public bool specialLoaded = false;

		/// <summary>
		/// Speed, in km/h, of the switch while in Normal.
		/// </summary>
		[Category("Properties")]
		[Description("Speed, in km/h, of the switch while in Normal.")]
		public   int SpeedNormal
		{
			get{return speedNormal;}
		}

		/// <summary>
		/// Speed, in km/h, of the switch while in Reverse.
		/// </summary>
		[Category("Properties")]
		[Description("Speed, in km/h, of the switch while in Reverse.")]
		public   int SpeedReverse
		{
			get{return speedReverse;}
		}

		/// <summary>
		/// Length, in m, of the switch while in Normal.
		/// </summary>
		[Category("Properties")]
		[Description("Length, in m, of the switch while in Normal.")]
		public   int LengthNormal
		{
			get{return lengthNormal;}
		}
		
		/// <summary>
		/// Length, in m, of the switch while in Reverse.
		/// </summary>
		[Category("Properties")]
		[Description("Length, in m, of the switch while in Reverse.")]
		public   int LengthReverse
		{
			get{return lengthReverse;}
		}

		public  event SwitchStateChange                stateChange;
		public  event SwitchStateChange                commandedStateChange;
		public  event SwitchStateRealLifeChange        stateChangeRealLife;
		public  event SwitchStateRealLifeChange        nonStaticChangeRealLife;
		public  event SwitchDeoccupied       	       deoccupy;
		public  event SwitchDeroute                    deroute;
		public  event SwitchRouteIncr				   onSwitchRouteIncr;
		public  event SwitchRouteDecr				   onSwitchRouteDecr;
		public  event SwitchLockChange				   lockchange;
		public  event SwitchLinkedTrackOccChange	   switchLinkedTrackOccChange;
		

		/// <summary>
		/// Gets the editor friendly name for the switch.
		/// </summary>
		public string FriendlyName
		{
			// For a coupled switch, drops the last character of Description, so a description of
			// 12A gives 12.
			get
			{
				if(this.CoupledWith == null)
					return Description;
				else
					return Description.Substring(0, Description.Length - 1);
			}
		}


		/// <summary>
		/// Gets or sets the linked track.
		/// </summary>
		public  Track LinkedTrack
		{ 
			get 
			{ 
				return linkedTrack; 
			}
			set 
			{
				linkedTrack = value;
			}
		}
		private bool events = true;
		private bool powered = true;

		public Switch(int number, Point location, SwitchType type, int speedNormal, int speedReverse, int lengthNormal, int lengthReverse
					 ,String coupledWith, string description, ResourceManager rm, XMLTree soundTree, SimTimer simTimer )
		{
			// Created from the switch number; it supplies the jitter for the stuck delay in
			// SwitchState and for the real-life travel time.
			random = new RandomProvider(number);
			this.location    = location;
			this.number         = number;
			this.type           = type;
			this.speedNormal    = speedNormal;
			this.speedReverse   = speedReverse;
			this.lengthNormal   = lengthNormal;
			this.lengthReverse  = lengthReverse;
			this.description    = description;
			this.coupledWith    = coupledWith;
			routes              = 0;
			forcedLocked        = false;
			// Polls every 250 ms; timer_Tick compares the simulated clock against targetTime
			// rather than relying on the interval.
			timer               = new System.Windows.Forms.Timer();
			timer.Interval      = 250;
			timer.Tick         += new EventHandler(timer_Tick);
			timer.Enabled       = false;
			
			panelTimer          = new System.Windows.Forms.Timer();
			panelTimer.Interval = 50;
			panelTimer.Tick    += new EventHandler(panelTimer_Tick);
			panelTimer.Enabled  = false;
		}
		~Switch()
		{
			// Errors while clearing and disposing are swallowed, so finalization never throws.
			try
			{
				coupledWith         = null;
				coupleSwitch        = null;
				description         = null;
				linkedTrack         = null;
				panelTimer.Dispose();
				random              = null;
				timer.Dispose();
			}
			catch
			{
			}
			
		}

		public override string ToString()
		{
			return description;
		}

			

		public State CommandedState
		{
			get
			{
				return commandedState;
			}
			// SuppressSound is saved first and restored last because the SwitchState setter may
			// set it to true when the value is unchanged. Only Normal and Reverse move the
			// displayed state; other commanded values fire only the commanded event.
			set
			{
				bool supress = SuppressSound;
				commandedState = value;
				OnCommandedStateChange(new SwitchStateChangeArgs());
				if(commandedState == State.Normal)
					SwitchState = State.Normal;
				if(commandedState == State.Reverse)
					SwitchState = State.Reverse;
				SuppressSound = supress;
			}
		}

		public bool LinkedTrackOccupied
		{
			get{return linkedTrackOccupied;}
			set
			{
				bool wasLocked = Locked;
				linkedTrackOccupied = value;
				// While commanded Reverse, a coupled partner's PartnerLocked mirrors this
				// occupancy, which also redraws the partner through its lock event.
				if((CoupledWith != null)  && (CommandedState == State.Reverse))
				{
					if(value == true)
					{
						this.CoupledWith.PartnerLocked = true;
					}
					else
					{
						this.CoupledWith.PartnerLocked = false;
					}
				}
				// The lock event fires only if the combined Locked result changed, not on every
				// occupancy change.
				if(wasLocked != this.Locked)
				{
					this.OnLockChange(new EventArgs());
				}
				if(switchLinkedTrackOccChange != null)
					switchLinkedTrackOccChange(this);
			}
		}

		public State SwitchState
		{
			get
			{
				return state;
			}
			// The state is not changed here: a DelayedDelegate is queued that later calls
			// DelayState with the value and sound flag captured in data.
			set
			{
				bool localSuppressSound = SuppressSound;
				if(state == value)
					SuppressSound = true;
				// Any earlier pending change for this switch is dropped first, so only the latest
				// request takes effect.
				if(simulation.ContainsDelayedSwitch(this))
				{
					simulation.RemoveDelayedSwitch(this);
				}
				int switchDelayMin = 25000;
				int switchDelayMax = 35000;
				// With events on and a random draw in 0–2000 below the IRREGULARITIES setting, the
				// change is delayed 5–10 s; for example, a setting of 100 gives a 100 in 2000
				// chance. Otherwise the delay is 0–1 ms.
				if(random.Range(0, 2000) < (int)simulation.Settings["IRREGULARITIES"] && this.events == true)
				{
					switchDelayMin = 5000;
					switchDelayMax = 10000;
					if(simulation.Console != null)
						simulation.Console.Write("Switch " + Description + " will be stuck for 5-10 seconds. ", Common.Debug.Severity.Information);
				}
				else
				{
					switchDelayMin = 0;
					switchDelayMax = 1;
				}

				object[] data = new object[2];
				data[0] = value;
				// Captured after the same-value check, so re-setting the current state delivers a
				// silent change.
				data[1] = SuppressSound;
				SwitchDelay switchDelay = new SwitchDelay( this.DelayState);		
				DelayedDelegate switchChangeDelegate = new DelayedDelegate(switchDelay, data, simulation.timer.Now.AddMilliseconds(random.Range(switchDelayMin, switchDelayMax)), this);
				simulation.delayedDelegates.Add(switchChangeDelegate);
				SuppressSound = localSuppressSound;
			}
		}

		/// <summary>
		/// Runs from the delayed delegate; it applies the suppress flag only while the state event
		/// is raised, then restores the previous flag.
		/// </summary>
		internal void DelayState(Switch.State newState, bool Suppress)
		{
			bool localSuppressSound = SuppressSound;
			SuppressSound = Suppress;
			this.state = newState;
			OnStateChange(new SwitchStateChangeArgs());
			SuppressSound = localSuppressSound;
		}

		public State SwitchStateRealLife
		{
			get{return stateRealLife;}
			set
			{
				stateRealLife = value;
				// A Going state starts a move only if the timer is idle; a second request during
				// travel keeps the original targetTime. Settled states raise the real-life event
				// at once.
				if((stateRealLife == State.GoingToReverse) || ( stateRealLife == State.GoingToNormal))
				{
					if(timer.Enabled == false)
					{
						targetTime = simTimer.Now + TimeSpan.FromMilliseconds(random.Range(4000, 6000));
						timer.Start();
					}
				}
				else
				{
					OnStateRealLifeChange(new SwitchStateChangeArgs());	
				}
			}
		}
		
		public  bool      Disparity
		{
			get{
				return (commandedState != stateRealLife);
			}
		}

		public bool SuppressSound
		{
			get{return soundSuppress;}
			set{soundSuppress = value;}
		}

		public bool SpecialRouteLock
		{
			get{return specialRouteLock;}
			set{specialRouteLock = value;}
		}


		/// <summary>
		/// True if any one of six conditions holds, so clearing the forced lock alone may leave the
		/// switch locked.
		/// </summary>
		public bool Locked
		{
			get
			{
				return (routes > 0 || forcedLocked || LinkedTrackOccupied || LockedForFlank || LockedAsSwitchNotInRoute || PartnerLocked);
			}
			set
			{
				// The setter writes only forcedLocked; events fire only when the combined result
				// flips, and when it becomes unlocked while commanded Reverse the coupled partner
				// is told too.
				bool wasLocked = Locked;
				this.forcedLocked = value;
				if(Locked != wasLocked)
				{
					this.OnLockChange(new EventArgs());
					if(this.CommandedState == State.Reverse && Locked == false && this.CoupledWith != null)
					{
						this.CoupledWith.OnLockChange(new EventArgs());
					}
				}
			}
		}

		public bool PartnerLocked
		{
			get{return partnerLocked;}
			set
			{
				partnerLocked = value;
				// Draw only raises the lock change event, which lets listeners repaint.
				Draw();
			}
		}

		public int Occupancy
		{
			get{return this.routes;}
		}

		public bool LockedForFlank
		{
			get{return lockedForFlank;}
			set
			{
				lockedForFlank = value;
				if((CoupledWith != null)  && (CommandedState == State.Reverse))
				{
					if(value == true)
					{
						this.CoupledWith.PartnerLocked = true;
					}
					else
					{
						this.CoupledWith.PartnerLocked = false;
					}
				}
				if(lockchange != null)
					lockchange(this, new EventArgs());
			}
		}

		public bool LockedAsSwitchNotInRoute
		{
			get{return lockedAsSwitchNotInRoute;}
			set
			{
				lockedAsSwitchNotInRoute = value;
				Draw();
				if((CoupledWith != null)  && (CommandedState == State.Reverse))
				{
					if(value == true)
					{
						this.CoupledWith.PartnerLocked = true;
					}
					else
					{
						this.CoupledWith.PartnerLocked = false;
					}
				}
			}
		}	
		
		
		/// <summary>
		/// Route counts the routes using this switch; it is the "routes &gt; 0" part of Locked.
		/// </summary>
		public  int Route
		{
			get 
			{ 
				return routes; 
			}
			set
			{
				bool wasLocked = Locked;
				if(routes != value)
				{
					int oldRoute = routes;
					routes = value;
					// The increment or decrement event fires before clamping; for example, setting
					// -1 from 0 raises the decrement event, clamps to 0 and then raises deroute.
					if(oldRoute < routes)
					{
						if(onSwitchRouteIncr != null)
							onSwitchRouteIncr(this);
					}
					else
					{
						if(onSwitchRouteDecr != null)
							onSwitchRouteDecr(this);
					}
					if(routes < 0)
						routes = 0;
					if( routes == 0)
					{
						OnDeroute(new EventArgs());	
					}
				}
				if(Locked != wasLocked)
				{
					this.OnLockChange(new EventArgs());
					// Both this switch and any coupled partner get a lock event, since
					// LockedString on the partner depends on this switch.
					if(CoupledWith != null)	
					{
						CoupledWith.OnLockChange(new EventArgs());
					}
				}
			}
		}


		public bool Events
		{
			get{return events;}
			set{events = value;}
		}

		internal void Draw()
		{
			this.OnLockChange(new EventArgs());
		}


		public string LockedString
		{
			get
			{
				if(Locked)
					return "Locked";
				else
				{
					if(CoupledWith != null)
					{
						// A coupled switch commanded Reverse also shows Locked when its partner is
						// locked, even if its own conditions are all false.
						if(CommandedState == State.Reverse && CoupledWith.Locked)
						{
							return "Locked";
						}
						else
						{
							return "Unlocked";
						}						
					}
					return "Unlocked";
				}
			}
		}

		public SwitchType Type
		{
			get{return type;}
		}

		public  int MaxSpeed
		{
			get
			{
				// Uses the commanded, not the displayed, state; OutOfCorrespondence gives 0.
				if(commandedState == State.GoingToNormal || commandedState == State.Normal )
					return speedNormal;
				else if (commandedState == State.GoingToReverse || commandedState == State.Reverse)
					return speedReverse;
				else
					return 0;
			} 
		}
		public Point Location
		{
			get{return location;}
		}
		public int Number
		{
			get{return number;}
		}

		public string Description
		{
			get{return description;}
		}

		public System.IO.Stream SwitchSound
		{
			get
			{
				// The stream comes from the static resource manager at the path stored under
				// Sounds/Sound/SwitchFlag in the static sound tree.
				object[] pathArgs = new object[]{"Sounds", "Sound", "SwitchFlag"};
				string path = soundTree.GetString(pathArgs);
				return rm.GetStream(path);
			}
		}

		public String CoupledString
		{
			get{return coupledWith;}
		}

		public Switch CoupledWith
		{
			get{return coupleSwitch;}
			set{coupleSwitch = value;}
		}

		DateTime targetTime;
		System.Windows.Forms.Timer timer;
		System.Windows.Forms.Timer panelTimer;

		private void panelTimer_Tick(object sender, EventArgs e)
		{	
		}
		private void timer_Tick(object sender, EventArgs e)
		{
			// While unpowered the timer keeps ticking without completing, so a move that was in
			// travel finishes after power returns once the target time has passed.
			if(simTimer.Now >= targetTime && Powered == true)
			{
				if(stateRealLife == State.GoingToReverse)
				{
					// After each final state is reached, both the filtered real-life event and the
					// unfiltered non-static event are raised; the timer then stops.
					stateRealLife = State.Reverse;
					OnStateRealLifeChange(new SwitchStateChangeArgs());
				    OnNonStaticRealLifeChange(new SwitchStateChangeArgs());
				}
				if(stateRealLife == State.GoingToNormal)
				{
					stateRealLife = State.Normal;
					OnStateRealLifeChange(new SwitchStateChangeArgs());
					OnNonStaticRealLifeChange(new SwitchStateChangeArgs());
				}
				timer.Stop();
			}
		}

		/// <summary>
		/// Raises stateChange only when events are enabled; the same events flag gates the
		/// commanded, real-life, deroute, deoccupy and lock events.
		/// </summary>
		public void ChangeState(object data)
		{
			if(stateChange != null)
				if(events == true)
				{
					stateChange(this, (SwitchStateChangeArgs)data);
					return;
				}
		}
		
		public void CommandedChangeState(object data)
		{
			if(commandedStateChange != null)
				if(events == true)

				{
					commandedStateChange(this, (SwitchStateChangeArgs)data);
					return;
				}
		}

		protected virtual void OnStateChange(SwitchStateChangeArgs e)
		{
			this.ChangeState(e);
		}

		protected virtual void OnCommandedStateChange(SwitchStateChangeArgs e)
		{
			this.CommandedChangeState(e);
		}
		
		protected virtual void OnStateRealLifeChange(SwitchStateChangeArgs e)
		{
			if (stateChangeRealLife != null)
				if(events == true)

				{
					stateChangeRealLife(this, e);
					return;
				}
			
		}

		/// <summary>
		/// Unlike the other raisers, this one ignores the events flag.
		/// </summary>
		protected virtual void OnNonStaticRealLifeChange(SwitchStateChangeArgs e)
		{
			if (nonStaticChangeRealLife != null)
			{
				nonStaticChangeRealLife(this, e);
				return;
			}
		}


		protected virtual void OnDeoccupy(EventArgs e)
		{
			if(deoccupy != null)
				if(events == true)
				{
					deoccupy(this, e);
					return;
				}
		}

		protected virtual void OnDeroute(EventArgs e)
		{
			if(deroute != null)
				if(events == true)
				{
					deroute(this, e);
					return;
				}
		}

		protected virtual void OnLockChange(EventArgs e)
		{
			if(lockchange != null)
				if(events == true)
				{
					lockchange(this, e);
					return;
				}
			
		}


		private bool Powered
		{
			get {return powered;}
			set {powered = value;}
		}

		/// <summary>
		/// Clearing Route raises deroute events before the forced lock is set.
		/// </summary>
		internal void TriggerPowerFailure()
		{
			Powered = false;
			Route = 0;
			Locked = true;
		}

		/// <summary>
		/// Clears only the forced lock; other lock conditions still apply.
		/// </summary>
		internal void TriggerPowerResumption()
		{
			Powered = true;
			Locked = false;
		}

		
		/// <summary>
		/// CommandedState is set through its property, which raises events and queues a delayed
		/// SwitchState change. The raw fields that follow overwrite state directly, and
		/// specialLoaded marks a saved state other than Normal.
		/// </summary>
		internal void Load(SimLoadSave.SwitchData data)
		{
			this.targetTime = data.targetTime;
			this.CommandedState = (State)data.commandedState;
			this.routes = data.routes;
			this.forcedLocked = data.forcedLocked;
			this.partnerLocked = data.partnerLocked;
			this.lockedAsSwitchNotInRoute = data.lockedAsSwitchNotInRoute;
			this.lockedForFlank = data.lockedForFlank;
			this.state = (State)data.state;
			if(this.state != 0)
				specialLoaded = true;
			this.stateRealLife = (State)data.stateRealLife;
			this.linkedTrackOccupied = data.linkedTrackOccupied;
			this.specialRouteLock = data.specialRouteLock;
			this.powered = data.powered;
			
			// A move that was still travelling when saved resumes polling toward its saved
			// targetTime.
			if(targetTime > simulation.timer.Now)
				timer.Start();
		}

		internal void Save(SimLoadSave saveObj)
		{	SimLoadSave.SwitchData saveData = new SimLoadSave.SwitchData();
			saveData.targetTime = targetTime;
			saveData.description = this.Description;
			saveData.commandedState = (int)this.CommandedState;
			saveData.routes = this.routes;
			saveData.forcedLocked = this.forcedLocked;
			saveData.partnerLocked = this.partnerLocked;
			saveData.lockedAsSwitchNotInRoute = this.lockedAsSwitchNotInRoute;
			saveData.lockedForFlank = this.lockedForFlank;
			saveData.state = (int)this.state;
			saveData.stateRealLife = (int)this.stateRealLife;
			saveData.linkedTrackOccupied = this.linkedTrackOccupied;
			saveData.specialRouteLock = this.specialRouteLock;
			saveData.events = this.events;
			saveData.powered = this.powered;
			saveObj.switchData.Add(saveData);
		}

		/// <summary>
		/// Writes all three states and the forced lock directly on this switch and its partner,
		/// skipping the delays, but raises the state event only for this switch.
		/// </summary>
		internal void SetImmediate(State state)
		{
			this.stateRealLife = state;
			this.state = state;
			this.commandedState = state;
			this.forcedLocked = true;
			if(this.CoupledWith != null)
			{
				this.CoupledWith.state = state;
				this.CoupledWith.stateRealLife = state;
				this.CoupledWith.commandedState = state;
				this.CoupledWith.forcedLocked = true;
			}
			this.OnStateChange(new SwitchStateChangeArgs());
		}
		
	}


}
