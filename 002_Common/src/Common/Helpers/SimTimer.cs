using System;
using System.Windows.Forms;


namespace Common.Helpers
{
	/// <summary>
	/// Delegate, that is invoked when timer is about to tick.
	/// </summary>
    public delegate void SimTimerTick(object sender, EventArgs e);
	/// <summary>
	/// Delegate, that is invoked when speed multiplier changes.
	/// </summary>
	public delegate void SpeedMultiplierChange(object sender, double multiplier);
	/// <summary>
	/// Delegate, that is invoked when the simtimer is paused.
	/// </summary>
    public delegate void OnPause(object sender);
	/// <summary>
	/// Delegate, that is invoked when the simtimer is resumed.
	/// </summary>
    public delegate void OnResume(object sender);
	/// <summary>
	/// Delegate, that is invoked when a new day has arrived.
	/// </summary>
	public delegate void OnNewDay(object sender);
	/// <summary>
	/// Delegate, that is invoked when a new minute has arrived.
	/// </summary>
	public delegate void OnNewMinute(object sender);
	/// <summary>
	/// Timer used in modelingframework. Is based on DateTime.
	/// </summary>
	public class SimTimer : IDisposable
	{
		private DateTime startTime;
        private DateTime currentDateTime;
        private System.Windows.Forms.Timer timer;
        private double speedMultiplier;
        private event SimTimerTick tickEvent;
		private event TimeChange timechangeEvent;
		private event SpeedMultiplierChange multiplierEvent;
		private event OnPause pauseEvent;
		private event OnResume resumeEvent;
		private event OnNewDay newDayEvent;
		private event OnNewMinute newMinuteEvent;

        private int baseInterval;

		/// <summary>
		/// The datetime at which the timer started counting.
		/// </summary>
		public DateTime StartTime
		{
			get { return startTime; }
			set { startTime = value; }
		}

        /// <summary>
        /// Fires an event whenever the Timer hits the inherent timertick interval.
        /// </summary>
		public event SimTimerTick OnTick
        {
            // Synchronized locks the whole instance while subscribing or unsubscribing; the ticks
            // themselves run on the UI thread that owns the Forms timer.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { tickEvent += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { tickEvent -= value; }
        }
		/// <summary>
		/// Fires an event when the simulationtime changes
		/// seconds. This one is used for controls subscribing.
		/// </summary>
		public event TimeChange onTimeChange
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { timechangeEvent += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { timechangeEvent -= value; }
		}
		/// <summary>
		/// Fires an event whenever the speedmultiplier changes.
		/// </summary>
		public event SpeedMultiplierChange onMultiplierChange
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { multiplierEvent += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { multiplierEvent -= value; }
		}
		/// <summary>
		/// Fires an event whenever the timer is paused.
		/// </summary>
		public event OnPause onPause
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { pauseEvent += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { pauseEvent -= value; }
		}
		/// <summary>
		/// Fires an event whenever the timer is resumed from
		/// paused.
		/// </summary>
		public event OnResume onResume
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { resumeEvent += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { resumeEvent -= value; }
		}
		/// <summary>
		/// Fires an event whenever the day changes.
		/// </summary>
		public event OnNewDay onNewDay
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { newDayEvent += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { newDayEvent -= value; }
		}
		/// <summary>
		/// Fires an event whenever the minute changes.
		/// </summary>
		public event OnNewMinute onNewMinute
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { newMinuteEvent += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { newMinuteEvent -= value; }
		}

		/// <summary>
		/// Constructor of the Timer.
		/// </summary>
		/// <param name="startDateTime">The datetime at which the timer should start counting.</param>
		/// <param name="tickInterval">The interval for the timer</param>
		/// <param name="speedMultiplier">The multiplier to reducate the wait time</param>
		public SimTimer(DateTime startDateTime, int tickInterval, double speedMultiplier)
		{
			startTime = startDateTime;
			currentDateTime = startDateTime;
            Init(tickInterval, speedMultiplier);
		}

        /// <summary>
        /// sets the current time to DateTime Now
        /// </summary>
        /// <param name="tickInterval">The interval for the timer</param>
        /// <param name="speedMultiplier">The multiplier to reducate the wait time</param>
        public SimTimer(int tickInterval, double speedMultiplier)
        {
            // This constructor leaves StartTime at DateTime.MinValue; only currentDateTime is set
            // to the wall clock.
            currentDateTime = DateTime.Now;
            Init(tickInterval, speedMultiplier);
        }

        /// <summary>
        /// the basic tick interval to which the spped multiplier is
        /// applied
        /// </summary>
        public int BaseInterval
        {
            get { return baseInterval; }
            set { baseInterval = value; }
        }

        /// <summary>
        /// Initializes the tick timer
        /// </summary>
        /// <param name="tickInterval">The interval for the timer</param>
        /// <param name="speedMultiplier">The multiplier to reducate the wait time</param>
        private void Init(int tickInterval, double speedMultiplier)
        {
            timer = new System.Windows.Forms.Timer();
            BaseInterval = tickInterval;
            // Sets the interval before SpeedMultiplier so the Forms timer has a valid interval;
            // with tickInterval 100 and multiplier 2 it fires every 50 ms of real time.
            timer.Interval = (int)Math.Round(((double)BaseInterval / speedMultiplier));
            // The setter recomputes the same interval and fires onMultiplierChange, but no handler
            // can be attached yet inside the constructor.
            SpeedMultiplier = speedMultiplier;
			timer.Tick += new System.EventHandler(timer_Tick);
        }

        /// <summary>
        /// Executed whenever the intervals of the Timer is reached.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_Tick(object sender, System.EventArgs e)
        {
			// Make a copy of current time.
			DateTime oldTime = currentDateTime;
			// Simulate the ticking.
            currentDateTime = currentDateTime + TimeSpan.FromMilliseconds(baseInterval);
			// Compare the time but only for seconds without fractions.
            TimeSpan t1 = currentDateTime - DateTime.MinValue;
            // Whole seconds are counted from DateTime.MinValue so the comparison works across
            // minute, day and year boundaries; with 100 ms ticks, only every tenth tick raises
            // onTimeChange.
            TimeSpan t2 = oldTime - DateTime.MinValue;
            if (Math.Floor(t2.TotalSeconds) < Math.Floor(t1.TotalSeconds))
            {
                OnTimeChange(new TimeChangeEventArgs(currentDateTime));
            }
			// Test if a new minute has arrived.
            if ((int)oldTime.TimeOfDay.TotalMinutes < 
                (int)currentDateTime.TimeOfDay.TotalMinutes || 
                // or midnight has passed
                ((int)oldTime.TimeOfDay.TotalMinutes == 1439 && 
                (int)currentDateTime.TimeOfDay.TotalMinutes == 0))
            {
                if (newMinuteEvent != null)
                    newMinuteEvent(this);
            }
			// Test if a new day has arrived.
			if (oldTime.Date.DayOfYear < currentDateTime.Date.DayOfYear || 
                // or a new year has begun
                (oldTime.Date.DayOfYear >= 365 &&
                currentDateTime.Date.DayOfYear == 1))
			{
				if (newDayEvent != null) 
					newDayEvent(this);
			}

			// The plain tick is raised last, so its handlers see Now already advanced and the
			// second, minute and day events already fired.
			OnThisTick(e);
        }

        /// <summary>
        /// Speedmultiplier. Default is one that corresponds to real time.
        /// </summary>
        public double SpeedMultiplier
        {
            get { return speedMultiplier; }
            set { 
                // Negative values are ignored without notice. Zero is accepted, which divides to
                // infinity before the cast to int.
                if (value >= 0){
                    speedMultiplier = value;
                    // The simulated step per tick stays BaseInterval; only the real wait changes.
                    // Setting BaseInterval later does not update the timer until this setter runs
                    // again.
                    timer.Interval = (int)Math.Round(((double)BaseInterval / speedMultiplier));
					if (multiplierEvent != null)
						multiplierEvent(this, speedMultiplier);
                }
            }
        }

        /// <summary>
        /// Start/resume the timer.
        /// </summary>
        public void Start()
        {
            // resumeEvent fires on every Start call, including the first one, not only after a
            // pause.
            timer.Start();
			if (resumeEvent != null)
				resumeEvent(this);
        }

        /// <summary>
        /// Pauses the timer.
        /// </summary>
        public void Pause()
        {
            timer.Stop();
			if (pauseEvent != null)
				pauseEvent(this);
        }

        /// <summary>
        /// Current time of the simulation timer.
        /// </summary>
        public DateTime Now
        {
            get { return currentDateTime; }
        }

        /// <summary>
        /// Test if the timer is paused or not.
        /// </summary>
        public bool Paused
        {
            // Paused is true before Start is first called, because a new Forms timer is disabled.
            get { return !timer.Enabled; }
        }


		protected virtual void OnThisTick(EventArgs e)
		{
			if (tickEvent != null) tickEvent(this, e);
		}

		protected virtual void OnTimeChange(TimeChangeEventArgs e)
		{
			if (timechangeEvent != null) timechangeEvent(this, e);
		}

        public void Dispose()
        {
            // Only the Forms timer is released; subscribers are kept.
            this.timer.Dispose();
        }

    }
}
