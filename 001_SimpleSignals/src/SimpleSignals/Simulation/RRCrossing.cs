/*
 * Models a level crossing on a track: where it sits along the referenced track, its configured
 * opening and closing durations, and its current mode and alarm state. The mode runs from Open
 * through the transitional Opening and Closing states to Closed and two failure modes. Status can
 * be assigned only from within the assembly, and assigning Closed stamps the closure time and an
 * alarm deadline from the simulation clock. Two read-only checks report safety: IsSafe accepts
 * only a normal closure, while IsSafeForRoute also accepts the broken and crashed modes.
 */
using System;

namespace SimpleSignals.Simulation
{
    class RRCrossing
    {
        /// <summary>
        /// Values are explicit, so the integer form of each mode stays fixed even if members are
        /// reordered.
        /// </summary>
        public enum Mode
        {
            Open = 0,
            Opening = 1,
            Closed = 2,
            Closing = 3,
            ClosedBroken = 4,
            Crashed = 5,
        }

        public enum Alarm
        {
            Silent = 0,
            Alarm = 1,
            Acknowledged = 2,
        }

        /// <summary>
        /// Clock source read by the Status setter when the crossing is set to Closed.
        /// </summary>
        private Sim simulation;

        private string description;
        private Track referenceToTrack;
        /// <summary>
        /// Distance from the track's left end to the crossing, in the same units as Track.Length;
        /// the right-hand distance is derived from it.
        /// </summary>
        private int distanceFromTrackLeft;

        private int closingProcedureDuration;
        private int openingProcedureDuration;

        /// <summary>
        /// Number of seconds from closure to MaximumClosureExpiryTime, because the Status setter
        /// adds it with AddSeconds.
        /// </summary>
        private int alarmTime;
        private bool alarmed;

        /// <summary>
        /// Points on the simulation clock; the Status setter writes TimeClosed and
        /// MaximumClosureExpiryTime.
        /// </summary>
        private DateTime maximumClosureExpiryTime;
        private DateTime timeToBecomeUnsafe;
        private DateTime timeClosed;
        private DateTime timeToProceedToNextMode;

        private Mode status;
        private Alarm alarmStatus;

        public RRCrossing()
        {
        }

        #region CrossingProperties

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        public Track ReferenceToTrack
        {
            get
            {
                return referenceToTrack;
            }
            set
            {
                referenceToTrack = value;
            }
        }

        public int DistanceFromTrackLeft
        {
            get
            {
                return distanceFromTrackLeft;
            }
            set
            {
                distanceFromTrackLeft = value;
            }
        }

        /// <summary>
        /// Derived, not stored: a track of Length 500 with DistanceFromTrackLeft 120 gives 380.
        /// Without a referenced track the result is 0.
        /// </summary>
        public int DistanceFromTrackRight 
        {
            get
            {
                if( referenceToTrack != null)
                {
                    return referenceToTrack.Length - distanceFromTrackLeft;
                }
                return 0;
            }
                
        }

        public int ClosingProcedureDuration
        {
            get
            {
                return closingProcedureDuration;
            }
            set
            {
                closingProcedureDuration = value;
            }
        }

        public int OpeningProcedureDuration
        {
            get
            {
                return openingProcedureDuration;
            }
            set
            {
                openingProcedureDuration = value;
            }
        }

        private int AlarmTime
        {
            get
            {
                return alarmTime;
            }
            set
            {
                alarmTime = value;
            }
        }

        private bool RaisedAlarm
        {
            get
            {
                return alarmed;
            }
            set
            {
                alarmed = value;
            }
        }

        private DateTime MaximumClosureExpiryTime
        {
            get
            {
                return maximumClosureExpiryTime;
            }
            set
            {
                maximumClosureExpiryTime = value;
            }
        }

        private DateTime TimeToBecomeUnsafe
        {
            get
            {
                return timeToBecomeUnsafe;
            }
            set
            {
                timeToBecomeUnsafe = value;
            }
        }

        private DateTime TimeClosed
        {
            get
            {
                return timeClosed;
            }
            set
            {
                timeClosed = value;
            }
        }

        private DateTime TimeToProceedToNextMode
        {
            get
            {
                return timeToProceedToNextMode;
            }
            set
            {
                timeToProceedToNextMode = value;
            }
        }

        public Mode Status
        {
            get
            {
                return status;
            }
            // Internal setter, so only code in this assembly can change the mode. When the new
            // value is Closed, the current simulation time becomes TimeClosed and
            // MaximumClosureExpiryTime becomes that time plus AlarmTime seconds; for example,
            // closing at time T with AlarmTime 300 gives T plus five minutes. Other modes are
            // stored without touching the timestamps.
            internal set
            {
                if (value == Mode.Closed)
                {
                    if (this.status != Mode.Closed || this.status != Mode.ClosedBroken || this.status != Mode.Crashed)
                    {
                        TimeClosed = simulation.timer.Now;
                        MaximumClosureExpiryTime = simulation.timer.Now.AddSeconds(AlarmTime);
                    }
                }
                    

                status = value;
            }
        }

        public Alarm AlarmStatus
        {
            get
            {
                return alarmStatus;
            }
            internal set
            {
                alarmStatus = value;
            }
        }

        /// <summary>
        /// True only for Mode.Closed; ClosedBroken and Crashed count as unsafe here, unlike in
        /// IsSafeForRoute.
        /// </summary>
        public bool IsSafe
        {
            get
            {
                if (status == Mode.Closed)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Accepts all three closed-type modes, so a broken or crashed crossing still counts as
        /// safe for a route; Open, Opening and Closing do not.
        /// </summary>
        public bool IsSafeForRoute
        {
            get
            {
                if (status == Mode.Closed || status == Mode.ClosedBroken || status == Mode.Crashed)
                {
                    return true;
                }
                return false;
            }
        }

        #endregion

        #region CrossingLogic

        private void CloseCommand()
        {
            if (status == Mode.Open)
            {
                status = Mode.Closing;
                timeToProceedToNextMode = simulation.timer.Now.AddSeconds(ClosingProcedureDuration);
                return;
            }
            if (status == Mode.Opening)
            {
                status = Mode.Closing;
                timeToProceedToNextMode = simulation.timer.Now.AddSeconds(OpeningProcedureDuration + closingProcedureDuration);
            }
        }

        private void CheckForNextOperation()
        {
            switch (status)
            {
                case Mode.Closing:
                    {
                        if (simulation.timer.Now > timeToProceedToNextMode)
                        {
                            status = Mode.Closed;
                        }
                        break;
                    }
                case Mode.Opening:
                    {
                        if (simulation.timer.Now > timeToProceedToNextMode)
                        {
                            status = Mode.Open;
                            RaisedAlarm = false;
                            AlarmStatus = Alarm.Silent;
                        }
                        break;
                    }
                case Mode.Closed:
                    {
                        if (simulation.timer.Now > maximumClosureExpiryTime && RaisedAlarm == false)
                        {
                            RaisedAlarm = true;
                            this.AlarmStatus = Alarm.Alarm;
                            TimeToBecomeUnsafe = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(60, 600));
                        }
                        if (simulation.timer.Now > TimeToBecomeUnsafe && status != Mode.ClosedBroken)
                        {
                            status = Mode.ClosedBroken;
                        }
                        break; 
                    }
            }
        }
        #endregion
    }
}
