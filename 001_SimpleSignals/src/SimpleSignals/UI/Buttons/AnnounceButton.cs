/*
 * Drives a station announce button whose lit state follows trains approaching a track. Each
 * qualifying occupation of the watched track enqueues an Announcement, and the private internal
 * state moves through Announcing, Acknowledged, Suppressed and back to Normal. Setting that
 * internal state maps it to the public State, which raises onStateChange only when the displayed
 * value differs. The trigger signal's proceed events suppress the button, its normal events or a
 * deoccupied trigger track each remove one queued announcement, and the simulation timer times out
 * Announcing and Acknowledged states. Unload must be called to detach every handler the
 * constructor attached.
 */
using System;
using SimpleSignals;
using System.Collections;
using System.Drawing;
using Common.Debug;
using Common.Helpers;
using Common;

using System.Collections.Generic;
using SimpleSignals.Simulation;

namespace SimpleSignals.UI.Buttons
{
	/// <summary>
	/// Queue entry for one pending announcement; the announced flag starts false and is shown by
	/// Queue.
	/// </summary>
	[Serializable]
	public class Announcement
	{
		public bool  announced ;
		public Announcement()
		{
			this.announced = false;
		}
	}

	public class AnnounceButton
	{
		public enum AnnounceButtonState { Normal, Announce, Lit};
		private enum InternalState {NormalState, AnnouncingState, AcknowledgedState, SuppressedState};

		private Track track;
		private Direction direction;
		private Point location;
		private AnnounceButtonState state;
		private InternalState stateInternal;

		private InternalState StateInternal
		{
			get
			{
				return stateInternal;
			}
			set
			{
				// Only real changes act, so re-entering the current state leaves targetTime and
				// the display untouched.
				if(this.stateInternal != value)
				{
					this.stateInternal = value;
					switch(value)
					{
						case InternalState.NormalState:
							this.State = AnnounceButtonState.Normal;
							break;

						case InternalState.AnnouncingState:
							// If the trigger already shows a proceed aspect, a 2 s timeout is
							// armed, so timer_OnTick acknowledges the announcement by itself.
							if(trigger.SignalAspect == Signal.VisualAspect.Proceed ||
								trigger.SignalAspect == Signal.VisualAspect.TurnedUpProceed ||
								trigger.SignalAspect == Signal.VisualAspect.TurnedDownProceed)
							{
								targetTime = simulation.timer.Now.AddSeconds(2);
							}
							this.State = AnnounceButtonState.Announce;
							break;

						case InternalState.AcknowledgedState:
							this.State = AnnounceButtonState.Lit;
							break;

						// Suppressed looks the same as Normal on the panel but still holds queued
						// announcements until OnStop clears them.
						case InternalState.SuppressedState:
							this.State = AnnounceButtonState.Normal;
							break;
					}
				}
			}
		}

		public Point Location
		{
			get{return location;}
			set{location = value;}
		}

		public Direction Direction
		{
			get{return direction;}
			set{direction = value;}
		}

		public Track Track
		{
			get{return track;}
			set{track = value;}
		}


		public event OnAnnounceButtonStateChange onStateChange; 

		public override string ToString()
		{
			return Track.ToString();
		}

		public String Queue
		{
			get
			{
				// Lists each queued announced flag separated by two spaces, or " -- " when the
				// queue is empty.
				string ret = "";
				if(announcements.Count > 0)
				{
					Queue<Announcement>.Enumerator enumerator = announcements.GetEnumerator();
					while(enumerator.MoveNext())
						ret = ret + enumerator.Current.announced + "  ";
				}
				else
				{
					ret = " -- ";
				}
				return ret;
			}
		}

		private Queue<Announcement> Announcements;
		public Queue<Announcement> announcements
		{
			get{return Announcements;}
			set{Announcements = value;}
		}

		public DateTime targetTime = DateTime.MaxValue;
		SimTimer timer;

		SimpleSignals.Simulation.Sim simulation;
		
		public Signal trigger;
		public Track trackTrigger;

		public AnnounceButton(Point location, Direction direction, Track track, Signal trigger, Track trackTrigger)
		{
			this.Track = track;
			this.Direction = direction;
			Location = location;
			this.trackTrigger = trackTrigger;
			this.simulation = track.simulation;
			// The field already defaults to NormalState, so this assignment raises no event; it
			// runs before trigger is stored, which the Normal branch does not read.
			this.StateInternal = InternalState.NormalState;
			Announcements = new Queue<Announcement>();
			this.trigger = trigger;
			this.trackTrigger.OnDeoccupy += new OnTrackOccupy(trackTrigger_OnDeoccupy);
			track.OnOccupy +=new OnTrackOccupy(track_OnOccupy);
			if(trigger != null)
			{
				trigger.OnProceed += new OnProceed(trigger_OnProceed);
				trigger.OnTurnDownProceed += new OnTurnDownProceed(trigger_OnTurnDownProceed);
				trigger.OnTurnUpProceed += new OnTurnUpProceed(trigger_OnTurnUpProceed);
				trigger.OnNormal += new OnNormal(trigger_OnNormal);
				trigger.OnTurnDownNormal += new OnNormalDown(trigger_OnTurnDownNormal);
				trigger.OnTurnUpNormal += new OnNormalUp(trigger_OnTurnUpNormal);
			}
			timer = simulation.timer;
			timer.OnTick += new SimTimerTick(timer_OnTick);
		}

		public void Unload()
		{
			// Removing a new delegate instance works because delegates compare equal by target and
			// method.
			this.trackTrigger.OnDeoccupy -= new OnTrackOccupy(trackTrigger_OnDeoccupy);
			this.track.OnOccupy -= new OnTrackOccupy(track_OnOccupy);
			if(this.trigger != null)
			{
				this.trigger.OnProceed -= new OnProceed(trigger_OnProceed);
				this.trigger.OnTurnDownProceed -=new OnTurnDownProceed(this.trigger_OnTurnDownProceed);
				this.trigger.OnTurnUpProceed -=new OnTurnUpProceed(this.trigger_OnTurnUpProceed);
				this.trigger.OnNormal -= new OnNormal(this.trigger_OnNormal);
				this.trigger.OnTurnDownNormal -= new OnNormalDown(this.trigger_OnTurnDownNormal);
				this.trigger.OnTurnUpNormal -= new OnNormalUp(this.trigger_OnTurnUpNormal);
			}
			this.trigger = null;
			this.timer.OnTick -= new SimTimerTick(this.timer_OnTick);
			this.timer = null;
		}

		private void trackTrigger_OnDeoccupy(object sender, EventArgs e)
		{
			if(trigger.IsProceed == false)
				OnStop();
		}

		private void timer_OnTick(object sender, EventArgs e)
		{
			// targetTime is reset to MaxValue before the switch, so an expired timeout fires once.
			// For example, Announcing times out, becomes Acknowledged and rearms for 8 s, and then
			// that timeout moves it to Suppressed.
			if(targetTime < timer.Now)
			{
				targetTime = DateTime.MaxValue;
				switch(this.StateInternal)
				{
					case InternalState.AnnouncingState :
						this.targetTime = this.timer.Now.AddSeconds(8);
						this.StateInternal = InternalState.AcknowledgedState;
						break;
					case InternalState.AcknowledgedState :
						this.StateInternal = InternalState.SuppressedState;
						break;
				}
			}
		}

		private void trigger_OnTurnUpProceed(object sender, EventArgs e)
		{
			onProceed();
		}

		private void trigger_OnTurnDownProceed(object sender, EventArgs e)
		{
			onProceed();
		}

		private void trigger_OnProceed(object sender, EventArgs e)
		{
			onProceed();
		}

		private void trigger_OnTurnUpNormal(object sender, EventArgs e)
		{
			if(trackTrigger.Occupied == false)
			{
				this.OnStop();
			}
		}

		private void trigger_OnTurnDownNormal(object sender, EventArgs e)
		{
			if(trackTrigger.Occupied == false)
			{
				this.OnStop();
			}
		}

		private void trigger_OnNormal(object sender, EventArgs e)
		{
			if(trackTrigger.Occupied == false)
			{
				this.OnStop();
			}
		}

		private void OnStop()
		{
			// Acts only in Suppressed or Announcing. It removes one announcement; if others remain
			// the state stays or becomes Announcing, otherwise it returns to Normal.
			if((this.StateInternal == InternalState.SuppressedState || this.StateInternal == InternalState.AnnouncingState))
			{
				this.announcements.Dequeue();
				if(this.announcements.Count > 0)
				{
					this.StateInternal = InternalState.AnnouncingState;
					return;
				}
				this.StateInternal = InternalState.NormalState;
				return;
			}
		}

		private void onProceed()
		{			
			if((this.StateInternal == InternalState.AcknowledgedState || this.StateInternal == InternalState.AnnouncingState))
			{
				this.StateInternal = InternalState.SuppressedState;
			}
		}

		private void track_OnOccupy(object sender, EventArgs e)
		{
			// Occupations of a track whose HasStack is true are ignored.
			if((sender as Track).HasStack == false)
			{
				if(this.StateInternal == InternalState.NormalState)
				{
					// The direction filter applies only when the button is idle; while busy, every
					// occupation is queued regardless of direction.
					if(this.Direction == Direction.Neutral || this.Direction == (sender as Track).BlockSection.DirectionFlag)
					{
						this.announcements.Enqueue(new Announcement());
						if(this.StateInternal == InternalState.NormalState)
						{
							this.StateInternal = InternalState.AnnouncingState;
						}
					}
				}
				else
				{
					this.announcements.Enqueue(new Announcement());
				}
			}
		}
	
		/// <summary>
		/// Queues an announcement with no direction check and starts announcing only if the button
		/// is idle.
		/// </summary>
		internal void ManualAnnounce()
		{
			this.announcements.Enqueue(new Announcement());
			if(this.StateInternal == InternalState.NormalState)
			{
				this.StateInternal = InternalState.AnnouncingState;
			}
		}

		/// <summary>
		/// Acknowledges only from Announcing and arms no timeout itself.
		/// </summary>
		public void Press()
		{
			if(this.StateInternal == InternalState.AnnouncingState)
			{
				this.StateInternal = InternalState.AcknowledgedState;
			}
		}

		
		public AnnounceButtonState State
		{
			get
			{
				return state;
			}
			set
			{
				if(state != value)
				{
					state = value;
					OnStatechange(new EventArgs());
				}
			}
		}

		protected void OnStatechange(EventArgs e)
		{
			if(onStateChange != null)
			{
				onStateChange(this, e);
				return;
			}
		}

		public delegate void OnAnnounceButtonStateChange(object sender, EventArgs e);

		/// <summary>
		/// Restores the ordinal from GetInternalState through the setter, so the displayed State
		/// and its event follow, and Announcing may arm the 2 s timeout.
		/// </summary>
		internal void LoadStateInternal(int p)
		{
			StateInternal = (InternalState)p;
		}

		internal int GetInternalState()
		{
			return (int)StateInternal;
		}
	}
}
