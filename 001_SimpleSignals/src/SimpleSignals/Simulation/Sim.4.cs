/*
 * Runs the simulation's per-tick logic and its teardown. The SimTimer created in the constructor
 * drives the work: each tick blinks lamps and buttons on an 800 ms phase of simulated time. It
 * then runs due delayed delegates, the schedule, greasing and works, random and scenario
 * irregularities, weather, consist movement and despawning, power and switch timers, and note-pad
 * flushes. New-minute and new-day events compare the signal dimmer with daylight and recompute
 * sunrise and sunset. DateTime.MaxValue marks a timed action as not scheduled and
 * DateTime.MinValue marks it as due at once. Unload detaches handlers, clears collections and
 * disposes forms and images while reporting progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;

using SimpleSignals.UI.Buttons;
using Common.Debug;
using Common.Helpers;
using Common.Wrappers;


namespace SimpleSignals.Simulation
{
    /// <summary>
    /// Base class for all child games, provides fundamental props
    /// and handling
    /// </summary>
    public partial class Sim
    {
        //events
        public event FailureScheduled       failureScheduled;
        /// <summary>
        /// Raised by consist_onStopOrStart, which relays each stop or start of a consist to
        /// subscribers.
        /// </summary>
        public event ConsistSpeedChange     onConsistSpeedChange;
        public event EndSimulation          endSimulation;
        /// <summary>
        /// Raised by UpdateWeather after it gives every visibility group a new random visibility.
        /// </summary>
        public event VisibilityChange       visibilityChange;
        /// <summary>
        /// Raised on each new simulated day, after sunrise and sunset have been recomputed for that
        /// day.
        /// </summary>
        public event SunTransitionChange    sunTransitionChange;

        /// <summary>
        /// Reports the progress of a lengthy operation.
        /// </summary>
        /// <param name="value">Progress between 0 and 1.</param>
        protected void UpdateLoadValue(double value)
        {
            // An event or delegate with no subscribers is null, so the call is skipped rather than
            // throwing.
            if (loadUpdate != null)
                loadUpdate(value);
        }

        //tweakables
        private double STABLED_TRAIN_LINK_MAX_DELAY = 5.00d;

        //public variables
        public string SavePath = "";
        /// <summary>
        /// Unload sets the backing field to null, so localized text is unavailable after teardown.
        /// </summary>
        public LocalizationAgent Loc
        {
            get { return loc; }
            set { loc = value; }
        }

        //private variables        
        private DateTime timeToResumePower;
        /// <summary>
        /// Like timeToResumePower, DateTime.MaxValue here means no yard power change is pending,
        /// because no simulated time can be later.
        /// </summary>
        private DateTime timeToCutPower;

        /// <summary>
        /// DateTime.MaxValue means no random failure is scheduled; the tick then calls
        /// ScheduleFailure, and it resets the field to MaxValue after each failure fires.
        /// </summary>
        private DateTime NextFailureTime;

        /// <summary>
        /// Simulated time of the next blink phase. MinValue means the blink cycle has not been
        /// started; Start uses this to set up the first phase only once.
        /// </summary>
        private DateTime blinkTarget;
        /// <summary>
        /// MinValue makes the first UpdateWeather call roll visibility at once instead of waiting
        /// 600 to 1200 seconds.
        /// </summary>
        private DateTime weatherUpdate;

        /// <summary>
        /// Lookup tables filled elsewhere; Unload clears all three.
        /// </summary>
        private readonly Dictionary<int, Signal> signalByNumber;
        private Dictionary<string, Signal> signalByName;

        private Dictionary<int, EndButton> endButtonByNumber;

        private Dictionary<int, Switch> switchByNumber;

        /// <summary>
        /// Starts true. The power-failure and power-resume triggers run from the tick, and the
        /// timed switch reset is skipped while Powered is false.
        /// </summary>
        private bool powered;

        //public variables
        public DateTime TimeToResetSwitches;

        //private variables
        private bool shortCutsEnabled;
        /// <summary>
        /// Unload sets this to null, not to an empty string.
        /// </summary>
        private string hoverText = "";

        /// <summary>
        /// Initializes a new simulation, which will use the parent from base panels.
        /// </summary>
        /// <param name="Parent">The parent of the baseclasses that are used.</param>
        /// <param name="rmPanel">The resource manager of the BasePanel.</param>
        public Sim(Form Parent, System.Resources.ResourceManager rmPanel,
            System.Resources.ResourceManager rmSystem,
            DateTime startDateTime, LocalizationAgent localization)
        {
            // init
            Switch.simulation = null;
            // The rmPanel assignment must come before ComputeSunTransitions at the end of the
            // constructor, because that method reads its location strings from this resource
            // manager.
            Loc = localization;
            this.rmPanel = rmPanel;
            this.rmSystem = rmSystem;
            // Overrides the field initializer with the same value of 5.
            STABLED_TRAIN_LINK_MAX_DELAY = 5;
            timeToResumePower = DateTime.MaxValue;
            timeToCutPower = DateTime.MaxValue;
            NextFailureTime = DateTime.MaxValue;
            // Left at MinValue until Start sets the first blink phase; the tick treats it as
            // already due.
            blinkTarget = DateTime.MinValue;
            weatherUpdate = DateTime.MinValue;
            signalByNumber = new Dictionary<int, Signal>();
            signalByName = new Dictionary<string, Signal>();
            endButtonByNumber = new Dictionary<int, EndButton>();
            switchByNumber = new Dictionary<int, Switch>();
            powered = true;
            TimeToResetSwitches = DateTime.MaxValue;
            shortCutsEnabled = true;
            parent = Parent;
            imgCache = new Dictionary<string, Bitmap>();
            toDelete = new List<string>();
            delayedDelegates = new List<DelayedDelegate>();

            // setup timer
            timer = new SimTimer(startDateTime, 250, 1);
            // Every periodic update in this class hangs off these four timer events, and Unload
            // removes the same four handlers.
            timer.OnTick += new SimTimerTick(timer_OnTick);
            timer.onNewDay += new OnNewDay(timer_onNewDay);
            timer.onNewMinute += new OnNewMinute(timer_onNewMinute);
            timer.onTimeChange += new TimeChange(timer_onTimeChange);
            // Must follow the timer creation, because the sunrise and sunset are computed for the
            // date in timer.Now.
            ComputeSunTransitions();

            //salary
            salary = new SimpleSignals.GamePlay.Salary(this);
        }

        /// <summary>
        /// Records a path to be deleted at the end of Unload and returns the path unchanged, so a
        /// caller can register and use a file in one expression.
        /// </summary>
        private string ForDeletion(string path)
        {
            toDelete.Add(path);
            return path;
        }

        //events
        private void timer_onTimeChange(object sender, TimeChangeEventArgs e)
        {
            // Forwards the timer's time change to OnSimTimeChange with the same event arguments.
            this.OnSimTimeChange(e);
        }

        /// <summary>
        /// Gets or sets the debug console form.
        /// </summary>
        public DebugConsole Console
        {
            get { return console; }
            set
            {
                console = value;
                // debug mirrors whether a console is attached; Unload calls console.Cleanup only
                // when it is set.
                debug = (console != null);
            }
        }

        /// <summary>
        /// Gets or sets the title bar of the rendering panel.
        /// </summary>
        public string TitleBar
        {
            // Reads and writes the Text of the rendering panel directly, so panel must exist
            // before use.
            get { return panel.Text; }
            set { panel.Text = value; }
        }
        
        /// <summary>
        /// Sunset time.
        /// </summary>
        public DateTime SunSetTime
        {
            get { return sunsetTime; }
            set { sunsetTime = value; }
        }

        /// <summary>
        /// Sunrise time.
        /// </summary>
        public DateTime SunRiseTime
        {
            get { return sunriseTime; }
            set { sunriseTime = value; }
        }

        /// <summary>
        /// Gets or sets the signal dimmer button.
        /// </summary>
        public SignalDimmer SignalDimmer
        {
            get { return signalDimmer; }
            set { signalDimmer = value; }
        }

        private void timer_onNewMinute(object sender)
        {
            // Checked once per simulated minute, so the salary penalty repeats every minute that
            // the dimmer setting is wrong for the light. Inside the transition buffers neither
            // check holds, so no penalty applies there.
            if (BrightOutside() && SignalDimmer.State == SignalDimmer.Position.Low)
                salary.Update(GamePlay.Salary.SalaryValues.SignalsTooDark);

            if (DarkOutside() && SignalDimmer.State == SignalDimmer.Position.High)
                salary.Update(GamePlay.Salary.SalaryValues.SignalsTooBright);
        }

        /// <summary>
        /// Bright means the time of day lies strictly between sunrise plus the buffer and sunset
        /// minus the buffer, compared in minutes of day. Only TimeOfDay is used, so the date parts
        /// of the stored sunrise and sunset do not matter.
        /// </summary>
        private bool BrightOutside()
        {
            bool ret = false;

            TimeSpan now = timer.Now.TimeOfDay;
            TimeSpan sunup = SunRiseTime.TimeOfDay;
            TimeSpan sundown = SunSetTime.TimeOfDay;

            // With sunrise at 06:00 (360 minutes) and sunset at 20:00 (1200 minutes), a time
            // counts as bright only when its minute of day is above 360 plus the buffer and below
            // 1200 minus the buffer.
            if (now.TotalMinutes > (sunup.TotalMinutes + SUN_TRANSITION_BUFFER) &&
                now.TotalMinutes < (sundown.TotalMinutes - SUN_TRANSITION_BUFFER))
                ret = true;

            return ret;
        }

        /// <summary>
        /// Dark is the mirror of BrightOutside: before sunrise minus the buffer or after sunset
        /// plus the buffer. The bands of twice the buffer around each transition are neither bright
        /// nor dark.
        /// </summary>
        private bool DarkOutside()
        {
            bool ret = false;
            
            TimeSpan now = timer.Now.TimeOfDay;
            TimeSpan sunup = SunRiseTime.TimeOfDay;
            TimeSpan sundown = SunSetTime.TimeOfDay;
            
            if (now.TotalMinutes < (sunup.TotalMinutes - SUN_TRANSITION_BUFFER) ||
                now.TotalMinutes > (sundown.TotalMinutes + SUN_TRANSITION_BUFFER))
                ret = true;

            return ret;
        }

        /// <summary>
        /// Returns true if the sun is up, false if down.
        /// </summary>
        public bool IsDayTime
        {
            get
            {
                // Unlike BrightOutside and DarkOutside, this compares full DateTimes with no
                // buffer. It relies on SunRiseTime and SunSetTime being computed for the current
                // date, which timer_onNewDay does.
                if (timer.Now > SunRiseTime && timer.Now < SunSetTime)
                    return true;
                else
                    return false;
            }
        }

        private void timer_onNewDay(object sender)
        {
            // Recompute before raising the event, so subscribers read the new day's sunrise and
            // sunset.
            ComputeSunTransitions();
            if (sunTransitionChange != null)
                sunTransitionChange();
        }

        private void ComputeSunTransitions()
        {
            double LatDeg = Convert.ToDouble(rmPanel.GetString("LatitudeDegrees"));
            double LongDeg = Convert.ToDouble(rmPanel.GetString("LongitudeDegrees"));

            double LatMin = Convert.ToDouble(rmPanel.GetString("LatitudeMinutes"));
            double LongMin = Convert.ToDouble(rmPanel.GetString("LongitudeMinutes"));

            double UTCOffset = Convert.ToDouble(rmPanel.GetString("LocalOffset"));

            // Both calls use the same decimal coordinates and offset, and the date of timer.Now.
            SunRiseTime = SunRiseSet.SunRiseTime(timer.Now,
                        DegreesMinutesToDecimal(LatDeg, LatMin),
                        DegreesMinutesToDecimal(LongDeg, LongMin), UTCOffset);
            SunSetTime = SunRiseSet.SunSetTime(timer.Now,
                        DegreesMinutesToDecimal(LatDeg, LatMin),
                        DegreesMinutesToDecimal(LongDeg, LongMin), UTCOffset);
        }

        /// <summary>
        /// Gets or sets a bool indicating wether the one-time tasks were
        /// executed or not.
        /// </summary>
        public bool Once
        {
            get { return once; }
            set { once = value; }
        }

        /// <summary>
        /// Adds the minutes as a fraction of a degree, so 52 degrees and 30 minutes gives 52 + 30 /
        /// 60 = 52.5.
        /// </summary>
        private static double DegreesMinutesToDecimal(double degrees, double minutes)
        {
            return degrees + (minutes / 60.0);
        }

        private void timer_OnTick(object sender, EventArgs e)
        {
            // The blink block runs at most once per 800 ms of simulated time. The flop flag,
            // toggled at the end, chooses the on or off image for every blinking item in that
            // phase.
            if (timer.Now >= blinkTarget) // Blink
            {
                // The next phase is measured from the current time, not from the previous target,
                // so a late tick shifts the rhythm rather than causing catch-up blinks.
                blinkTarget = timer.Now + TimeSpan.FromMilliseconds(800);

                // lockedPanel stops FastDraw from invalidating each small rectangle.
                // MagnifierLockCount is raised for the batch, and one canvas invalidation and
                // magnifier notification follow when anything was drawn.
                lockedPanel = true;
                ++MagnifierLockCount;
                bool redraw = false;

                // Switch key lights
                foreach (SwitchKey sk in switchKeys)
                {
                    // A key in disparity blinks: its light is drawn on during flop phases, and
                    // drawn off when flop is false or while flanking or designing.
                    if (sk.Disparity)
                    {
                        // Switch light
                        string lightState = "On";
                        // hasDesigned also forces the light off, the same as flanking and
                        // designing.
                        if (!flop || flanking || designing || hasDesigned)
                            lightState = "Off";

                        object[] p = { "SwitchKeyLight", lightState };
                        FastDraw(p, new Point(sk.Location.X + sk.LightLeft, sk.Location.Y + sk.LightTop),
                            switchKeyLightTree);

                        sk.OffAfterDisparity = false;
                        redraw = true;
                    }
                    else if (!sk.OffAfterDisparity)
                    {
                        // OffAfterDisparity makes the off image get drawn only once after a
                        // disparity ends, instead of redrawing it every phase. It is reset to
                        // false while the disparity lasts.
                        sk.OffAfterDisparity = true;

                        object[] p = { "SwitchKeyLight", "Off" };
                        FastDraw(p, new Point(sk.Location.X + sk.LightLeft, sk.Location.Y + sk.LightTop),
                            switchKeyLightTree);

                        redraw = true;
                    }
                }

                foreach (Signal sg in signals)
                {
                    // Only signals showing TurnedDownProceed blink; they alternate between the
                    // TurnedDownProceed and TurnedDown images, with the signal type wrapped in an
                    // Int as the first draw parameter.
                    switch (sg.SignalAspect)
                    {
                        case Signal.VisualAspect.TurnedDownProceed:

                            object[] p = { "Signal", new Common.Wrappers.Int((int)sg.Type),
                                             (flop) ? Signal.VisualAspect.TurnedDownProceed.ToString() :
                                             Signal.VisualAspect.TurnedDown.ToString() };
                            FastDraw(p, sg.Location, startButtonTree);

                            redraw = true;
                            
                            break;
                    }
                }

                foreach (Track track in tracks)
                {
                    // Expired lamp defects and short cuts are cleared here, so their end times are
                    // honoured with the 800 ms granularity of the blink phase, not every tick.
                    if (track.LampIsDefective)
                        if (timer.Now > track.TimeLampWillBeActiveAgain)
                            track.LampIsDefective = false;

                    // After removing the short cut, the end time is reset to MinValue.
                    if (track.ShortCutPlaced)
                        if (timer.Now > track.TimeSpontanuousOccupationDisappears)
                        {
                            track.RemoveShortCut();
                            track.TimeSpontanuousOccupationDisappears = DateTime.MinValue;
                        }
                }

                foreach (CoopButton cb in coopButtons)
                {
                    // Enabled coop buttons blink between the Enabled and Off images unless the
                    // COOPEXPERT setting is on, in which case they are not redrawn here.
                    if (cb.ButtonState == CoopButton.State.Enabled &&
                        !((bool)Settings["COOPEXPERT"]))
                    {
                        string lightState = CoopButton.State.Off.ToString();
                        if (flop) lightState = CoopButton.State.Enabled.ToString();
                        
                        object[] p = { "CoopButton", lightState };
                        FastDraw(p, cb.Location, coopButtonTree);

                        redraw = true;
                    }
                }

                // Unlocks before the single invalidation, so later FastDraw calls outside the
                // batch invalidate normally again.
                lockedPanel = false;
                --MagnifierLockCount;
                
                if (redraw)
                {
                    panel.canvas.Invalidate();
                    NotifyMagnifier(panel.canvas.Bounds);
                }

                // Toggled after all items are drawn, so each phase shows one state and the next
                // phase the other.
                flop = !flop;
            }

            bool locked;
            {
                // The first tick after Once is false sets it and holds an extra magnifier lock
                // across the delayed delegates. The magnifier is then notified once for the whole
                // canvas.
                if (!once)
                {
                    once = true;
                    locked = true;
                }
                else
                    locked = false;
            }
            {
                if (locked)
                	++MagnifierLockCount;
            }

            {
                
                // Runs every delegate whose time has come or whose conditions hold, and keeps the
                // rest for later ticks.
                if (delayedDelegates.Count > 0)
                {
                    // The index advances only when nothing was removed. Remove shifts later
                    // entries down, so the next entry then sits at the same index. Count is
                    // re-read each pass, so delegates appended by a call are examined in the same
                    // tick.
                    for (int i = 0; i < delayedDelegates.Count; )
                    {   
                        DelayedDelegate delayedDelegate = delayedDelegates[i];

                        switch (delayedDelegate.DelayType)
                        {
                            case DelayedDelegate.DelayedDelegateType.Time:
                                if (delayedDelegate.CallTime <= timer.Now)
                                {
                                    delayedDelegate.Call();
                                    // Each delegate is called before it is removed, so it fires
                                    // once. With entries A due, B not due and C due, A is called
                                    // and removed, B stays at index 0 and i becomes 1, then C is
                                    // called and removed.
                                    delayedDelegates.Remove(delayedDelegate);
                                }
                                else
                                    ++i;
                                break;
                            case DelayedDelegate.DelayedDelegateType.Condition:
                                if (delayedDelegate.ConditionsMet)
                                {
                                    delayedDelegate.Call();
                                    delayedDelegates.Remove(delayedDelegate);
                                }
                                else
                                    ++i;
                                break;
                        }
                    }
                }
            }
                
            {
                if (locked)
                {
                    --MagnifierLockCount;
                    NotifyMagnifier(panel.canvas.Bounds);
                }
                
                if (schedule != null)
                    schedule.Update();

                greasing.Update();
                works.Update();

                // A failure is always pending: whenever none is scheduled, a new one is placed 300
                // to 900 seconds ahead.
                if (NextFailureTime == DateTime.MaxValue)
                    ScheduleFailure();

                {
                    
                    if (NextFailureTime < timer.Now)
                    {
                        // Cleared first, so the next tick schedules a new failure whether or not
                        // this one hits a consist.
                        NextFailureTime = DateTime.MaxValue;

                        // Two rolls with the same bounds: defect picks the kind of failure from
                        // fixed bands, and hit is compared with the IRREGULARITIES setting to
                        // decide whether the consist kinds take effect.
                        int defect = RandomProvider.Next(0, POORVISIBILITYMAXAT100);

                        int hit = RandomProvider.Next(0, POORVISIBILITYMAXAT100);
                        double irregularities = (int)Settings["IRREGULARITIES"];

                        // A random consist may be rejected. This happens when its last track is a
                        // spawn point and it has a driver, or when its last track is a stack. The
                        // failure is then lost and not retried.
                        SimpleSignals.Vehicles.Consist consist = consistList.RandomDefectable(RandomProvider);
                        if (consist != null && consist.On.Last.TrackType == Track.Type.SpawnPoint && consist.HasDriver) consist = null;
                        if (consist != null && consist.On.Last.IsStack) consist = null;

                        // An IRREGULARITIES setting of 0 disables all random failures, including
                        // the catenary, lamp and short-cut kinds.
                        if (consist != null && irregularities > 0)
                        {
                            // The bands are tested in order. Full power loss needs hit <
                            // irregularities, partial loss needs hit < half of it, and the
                            // emergency brake needs hit < 0.9 of it. With irregularities 20,
                            // defect 60 and hit 15, the emergency-brake band applies and 15 < 18,
                            // so it triggers.
                            if (defect < POORVISIBILITYMIN)
                            {
                                if (hit < irregularities)
                                    consist.TriggerFullPowerLoss();
                            }
                            else if (defect < 50)
                            {
                                if (hit < (irregularities * 0.5))
                                    consist.TriggerPartialPowerLoss();
                            }
                            else if (defect < 75)
                            {
                                if (hit < (irregularities * 0.9))
                                    consist.TriggerDefectiveEmergencyBrake();
                            }
                            else if (defect < 85)
                            {
                                // The catenary, lamp and short-cut bands ignore the hit roll, so
                                // they take effect whenever a consist was picked. The catenary
                                // failure is skipped when CATENARYEXPERT is on.
                                if (!(bool)Settings["CATENARYEXPERT"])
                                {
                                    int which = RandomProvider.Next(0, catenarySuperGroups.Count - 1);
                                    int howLong = RandomProvider.Next(120, 720);
                                    catenarySuperGroups[which].TriggerFailure(howLong);
                                }
                            }
                            else if (defect < 90)
                            {
                                // The lamp of the consist's first track goes dark for 30 to 120
                                // simulated minutes. The blink block clears it once that time has
                                // passed.
                                consist.On.First.LampIsDefective = true;
                                consist.On.First.TimeLampWillBeActiveAgain = timer.Now.AddMinutes(RandomProvider.Next(30, 120));
                            }
                            else
                            {
                                // A short cut on the consist's last track lasts 120 to 600 seconds
                                // before the blink block removes it.
                                consist.On.Last.PlaceShortCut();
                                consist.On.Last.TimeSpontanuousOccupationDisappears = timer.Now.AddSeconds(RandomProvider.Next(120, 600));
                            }
                        }
                    }

                    // Scenario irregularities and weather are checked every tick, whether or not a
                    // failure fired.
                    DoScenarioIrregularities();

                    // Weather only changes once its next update time has passed.
                    UpdateWeather();

                    {
                        // Consists to despawn are collected first and removed after the loop, so
                        // consistList is not changed while it is being enumerated.
                        List<SimpleSignals.Vehicles.Consist> despawnConsists = new List<SimpleSignals.Vehicles.Consist>();

                        foreach (SimpleSignals.Vehicles.Consist consist in consistList)
                        {
                            bool despawn = false;
                            // A NullReferenceException inside a consist's update is swallowed and
                            // leaves despawn false, so that consist stays in the list for the next
                            // tick.
                            try { despawn = consist.Update(timer.Now); }
                            catch (NullReferenceException) { }
                            if (despawn) despawnConsists.Add(consist);
                        }
                        
                        foreach (SimpleSignals.Vehicles.Consist consist in despawnConsists)
                        {
                            // A consist sent on the wrong line ends the game severely when it
                            // leaves anywhere but its target track. It also does so when that
                            // track's wrong-line reservation names a different train ID.
                            if (consist.WrongLineTargetTrack != null)
                                if (consist.WrongLineTargetTrack != consist.On.Last ||
                                    (consist.On.Last.WrongLineReserved != null &&
                                    consist.On.Last.WrongLineReserved != consist.ID))
                                    EndSevere(
                                        Loc.Get(90, "Dangerous!"),
                                        Loc.Get(14, "Grrr!"),
                                        Loc.Get(89, StringHelper.Macro("TRAIN", consist.ID)));
                                    
                            // When wrong-line working is active on the track the consist leaves
                            // from, the neighbouring dispatcher calls to announce its arrival.
                            if (consist.On.Last.WrongLineWorkingIsActive)
                                NeighbourCallsDispatcherArrivingWrongLine(consist);

                            // Removed by Guid before the Despawn hook and Kill, so handlers of the
                            // despawn event no longer find it in the list.
                            consistList.Remove(consist.Guid);
                            Despawn(consist);
                            consist.Kill();
                        }
                        
                        {
                            // Work queued by consists runs in order from the front. Each item is
                            // removed only after its call, and items added during a call are
                            // handled in the same loop.
                            while (consistList.ToDoList.Count > 0)
                            {
                                DelayedDelegate dd = consistList.ToDoList[0];
                                dd.Call();
                                consistList.ToDoList.RemoveAt(0);
                            }

                            // Cutting power schedules its own resume, with a random offset from
                            // MAXFAILUREOFFSET to 30 seconds after the current time.
                            if (TimeToCutPower < timer.Now)
                            {
                                TimeToCutPower = DateTime.MaxValue;
                                TriggerYardPowerFailure();
                                TimeToResumePower = timer.Now.AddSeconds(RandomProvider.Next(MAXFAILUREOFFSET, 30));
                            }

                            if (TimeToResumePower < timer.Now)
                            {
                                TimeToResumePower = DateTime.MaxValue;
                                TriggerYardPowerResume();
                            }

                            // The reset time is cleared even when power is off, so a reset that
                            // falls due during a power failure is dropped.
                            if (TimeToResetSwitches < timer.Now)
                            {
                                TimeToResetSwitches = DateTime.MaxValue;
                                if (Powered)
                                {
                                    // Auxiliary UI and magnifier are locked while all revokable
                                    // routes are revoked and every track rechecks its linked
                                    // switches. The canvas is then reported to the magnifier once.
                                    LockAuxiliaryUI();
                                    ++MagnifierLockCount;
                                    RevokeAllRevokableRoutes();

                                    foreach (Track trk in tracks)
                                        trk.CheckLinkedSwitchesAfterDecascading();

                                    --MagnifierLockCount;
                                    NotifyMagnifier(panel.canvas.Bounds);
                                    UnlockAuxiliaryUI();
                                }
                            }

                            // Stabling notes gathered by consists go to the note form, then the
                            // buffer is cleared so each is pushed once.
                            foreach (var stabling in consistList.NotePadData)
                                consistList.StabledInfoToNoteForm(stabling.Key, stabling.Value);
                            consistList.NotePadData.Clear();

                            // Same for prespawn notes from the schedule.
                            foreach (string train in schedule.NotePadData)
                                schedule.PushToNoteFormPrespawnInfo(train);
                            schedule.NotePadData.Clear();

                            // The briefing is requested at most once, on the first tick after
                            // loading has finished; ShowedBriefing is set even when nobody handles
                            // the event.
                            if (!ShowedBriefing && !loading)
                            {
                                if (this.onBriefingRequired != null)
                                    this.onBriefingRequired();
                            
                                ShowedBriefing = true;
                            }
                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a call from the neighbouring dispatcher, named from the description of the
        /// consist's last track, announcing a wrong-line arrival. The consist rides along as the
        /// conversation Tag for the result handler.
        /// </summary>
        private void NeighbourCallsDispatcherArrivingWrongLine(SimpleSignals.Vehicles.Consist consist)
        {
            string neighbn = NeighbourName(consist.On.Last.Description);
            string reference = Loc.Get(0, "Dispatcher") + " " + StringHelper.TitleCase(neighbn);
            Comm.CommConversation conversation = new Comm.CommConversation(this,
                        Comm.CommConversation.ConversationType.NeighbourNotifiesArrivingWrongLine,
                        reference,
                        reference,
                        this);

            //macros
            conversation.macros = new Dictionary<string, string>();
            // Fills the TRAIN, TRACK, NEIGHBOUR and THISBOX macros for the conversation text.
            conversation.macros.Add("TRAIN", consist.ID);
            conversation.macros.Add("TRACK", consist.On.Last.FriendlyName);
            conversation.macros.Add("NEIGHBOUR", StringHelper.TitleCase(neighbn));
            conversation.macros.Add("THISBOX", ThisBox);
            conversation.Tag = consist;

            // The result comes back through wrongLineConsistArrives with the conversation Tag.
            conversation.OnResultSenderTag +=
                        new SimpleSignals.Comm.CommConversation.CommConversationResultWithSenderAndTag(wrongLineConsistArrives);

            conversation.Call(StringHelper.TitleCase(neighbn),
                        Comm.CommSystem.Transceivers.Dispatcher, Comm.CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// Ack clears the wrong-line reservation of the consist's target track. Indeterminate
        /// places the same call again, so it repeats until a decisive answer, and any other result
        /// changes nothing.
        /// </summary>
        private void wrongLineConsistArrives(Comm.CommConversation conversation, Comm.CommConversation.CommResult result, object tag)
        {
            if (result == Comm.CommConversation.CommResult.Ack)
                ((SimpleSignals.Vehicles.Consist)tag).WrongLineTargetTrack.WrongLineReserved = null;
            if (result == Comm.CommConversation.CommResult.Indeterminate)
                NeighbourCallsDispatcherArrivingWrongLine((SimpleSignals.Vehicles.Consist)tag);
        }

        /// <summary>
        /// Each scenario irregularity occupies its track when a tick falls strictly inside its
        /// start and end window, and releases it once the end has passed. inProgress makes Occupy
        /// and Deoccupy each happen once per irregularity.
        /// </summary>
        private void DoScenarioIrregularities()
        {
            for (int i = 0; i < trackIrregularities.Count; ++i)
            {
                // If no tick falls strictly inside the window, for example one shorter than the
                // tick interval, the track is never occupied and so never released.
                if (!trackIrregularities[i].inProgress && trackIrregularities[i].startTime < timer.Now
                    && trackIrregularities[i].endTime > timer.Now)
                {
                    trackIrregularities[i].inProgress = true;
                    trackIrregularities[i].track.Occupy();
                }

                if (trackIrregularities[i].endTime < timer.Now && trackIrregularities[i].inProgress)
                {
                    trackIrregularities[i].inProgress = false;
                    trackIrregularities[i].track.Deoccupy();
                }
            }
        }

        /// <summary>
        /// Relays a consist's stop or start to onConsistSpeedChange subscribers.
        /// </summary>
        internal void consist_onStopOrStart(SimpleSignals.Vehicles.Consist train)
        {
            if (onConsistSpeedChange != null)
                onConsistSpeedChange(train);
        }

        /// <summary>
        /// Gets or sets the date and time of the last update of the environmental visibility.
        /// </summary>
        public DateTime WeatherUpdate
        {
            get { return weatherUpdate; }
            set { weatherUpdate = value; }
        }

        /// <summary>
        /// Every 600 to 1200 simulated seconds, each visibility group gets a random visibility,
        /// with a range set by the POORWEATHER percentage p.
        /// </summary>
        private void UpdateWeather()
        {
            if (WeatherUpdate < timer.Now)
            {
                WeatherUpdate = timer.Now.AddSeconds(RandomProvider.Next(600, 1200));

                double gamePWMaxPercent = (int)Settings["POORWEATHER"];
                // maxRange = 2000 - 19p and minRange = 2000 - 19.75p. So p = 0 gives 2000 for
                // both, p = 100 gives 25 to 100, and p = 50 gives 1012.5 to 1050.
                double maxRange = (((-1900.0d * gamePWMaxPercent) / 100.0d) + 2000.0d);
                double minRange = (((-1975.0d * gamePWMaxPercent) / 100.0d) + 2000.0d);

                // The bounds are cast to int before being multiplied by 1000, and the draw is
                // divided by 1000. With p = 50 this draws from 1012000 to 1050000 and yields a
                // visibility between about 1012 and 1050.
                for (int i = 0; i < visibilityGroups.Count; ++i)
                    visibilityGroups[i].Visibility = (float)((RandomProvider.Next((int)minRange * 1000, (int)maxRange * 1000)) / 1000.0f);

                // Raised once per weather update, after every group has its new value.
                if (visibilityChange != null) visibilityChange();
            }
        }

        private void ScheduleFailure()
        {
            // Places the next failure 300 to 900 simulated seconds ahead and announces the time to
            // subscribers.
            NextFailureTime = timer.Now.AddSeconds(RandomProvider.Next(300, 900));
                                        
            if (failureScheduled != null)
                failureScheduled(NextFailureTime);
        }

        /// <summary>
        /// Prepares a train for despawning.
        /// </summary>
        /// <param name="consist">The train to be despawned</param>
        protected virtual void Despawn(SimpleSignals.Vehicles.Consist consist)
        {
            // Overridable hook that raises despawn for the consist. The tick calls it after the
            // consist has left consistList and before Kill.
            if (despawn != null)
                despawn(consist);
        }

        /// <summary>
        /// Resume the simulation.
        /// </summary>
        public void Start()
        {
            // On the first Start the blink cycle begins 800 ms later with flop false, so the first
            // phase draws blinking items off. Later Starts after Pause keep the existing phase.
            timer.Start();

            if (blinkTarget == DateTime.MinValue)
            {
                flop = false;
                blinkTarget = timer.Now + TimeSpan.FromMilliseconds(800);
            }
        }

        /// <summary>
        /// Puts the simulation on hold.
        /// </summary>
        public void Pause()
        {
            timer.Pause();
        }

        /// <summary>
        /// Frees the resources and does all cleanups
        /// </summary>
        public void Unload()
        {

            // 25 progress reports are made with max 24, so they run from 0/24 up to 24/24 = 1.0.
            double current = 0;
            double max = 24;

            // Stack helper

            foreach (KeyValuePair<string, List<SimpleSignals.Vehicles.StackHelper>> pairs in stackHelpers)
                pairs.Value.Clear();
            UpdateLoadValue((current++) / max);

            stackHelpers.Clear();
            UpdateLoadValue((current++) / max);

            Log.Unload();
            UpdateLoadValue((current++) / max);

            // Works
            works.Unload();
            UpdateLoadValue((current++) / max);

            // Greasing
            greasing.Unload();
            UpdateLoadValue((current++) / max);

            // Path templates
            if (pathTemplates != null)
            	foreach (SimpleSignals.Prespawning.Path pt in pathTemplates)
            		pt.Unload();
            UpdateLoadValue((current++) / max);

            // Schedule
            schedule.Unload();
            UpdateLoadValue((current++) / max);

            // Transceiver
            commSystem.Unload();
            UpdateLoadValue((current++) / max);

            // Announce buttons
            foreach (AnnounceButton ab in announcebuttons)
                    ab.Unload();
            UpdateLoadValue((current++) / max);

            // Switch
            foreach (Switch sw in switches)
            {
                // Removing a newly created delegate works because delegates compare equal when
                // they have the same target and method. This detaches the handlers attached when
                // the switches were set up.
                sw.lockchange -= new SwitchLockChange(sw_lockchange);
                sw.stateChange -= new SwitchStateChange(switch_stateChange);
                sw.stateChangeRealLife -= new SwitchStateRealLifeChange(switch_stateChangeRealLife);
            }
            UpdateLoadValue((current++) / max);

            // Tracks
            foreach (Track t in tracks)
            {
                t.onOccupationChange -= new OnTrackOccupationChange(track_onOccupationChange);
                t.OnDeoccupy -= new OnTrackOccupy(track_OnDeoccupy);
                t.OnOccupy -= new OnTrackOccupy(track_OnOccupy);
                t.Unload();
            }
            UpdateLoadValue((current++) / max);

            // Signals
            foreach (Signal s in signals)
            {
                s.OnPress -= new OnPress(signal_OnPress);
                s.OnPull -= new OnPull(signal_OnPull);
                s.OnTurnDown -= new OnTurnDown(signal_OnTurnDown);
                s.OnTurnUp -= new OnTurnUp(signal_OnTurnUp);
                s.OnTurnNormal -= new OnTurnNormal(signal_OnTurnNormal);
                s.OnProceed -= new OnProceed(signal_OnProceed);
                s.OnTurnDownProceed -= new OnTurnDownProceed(signal_OnTurnDownProceed);
                s.OnTurnUpProceed -= new OnTurnUpProceed(signal_OnTurnUpProceed);
                s.OnNormal -= new OnNormal(signal_OnNormal);
                s.OnTurnDownNormal -= new OnNormalDown(signal_OnTurnDownNormal);
                s.OnTurnUpNormal -= new OnNormalUp(signal_OnTurnUpNormal);
                s.OnActivated -= new OnActivated(signal_OnActivated);
                s.onWarningChange -= new OnWarningChange(signal_onWarningChange);
                s.onDeserializeSignal -= new OnDeserializeSignal(signal_onDeserializeSignal);
            }
            UpdateLoadValue((current++) / max);

            // Sections
            foreach (Section s in sections)
            {
                s.onSectionDirectionLeftChange -= new OnSectionDirectionLeftChange(section_onSectionDirectionLeftChange);
                s.onSectionDirectionRightChange -= new OnSectionDirectionRightChange(section_onSectionDirectionRightChange);
                s.onSectionOccupy -= new OnSectionOccupy(section_onSectionOccupy);
                s.onSectionDeoccupy -= new OnSectionDeoccupy(section_onSectionDeoccupy);
                s.onMasterSound -= new OnMasterSound(section_onMasterSound);
                s.Unload();
            }
            UpdateLoadValue((current++) / max);

            // Spawn stacks
            foreach (SimpleSignals.Infrastructure.SpawnStack ss in spawnStacks)
                ss.Unload();
            UpdateLoadValue((current++) / max);

            // These lists are cleared here and some again below; clearing an empty list does
            // nothing.
            tracks.Clear();
            signals.Clear();
            sections.Clear();
            announcebuttons.Clear();
            coopButtons.Clear();

            // Consists
            consistList.Unload();
            UpdateLoadValue((current++) / max);
            
            // Others
            catenarySystem = null;
            catenaryGroups.Clear();
            activeSignals.Clear();
            activeRoutes.Clear();
            consistTemplates.Clear();
            endButtonByNumber.Clear();
            endbuttons.Clear();
            flankList = null;
            greasing = null;
            hitpoints = null;
            hoverText = null;
            loc = null;
            this.MovementOrders.Clear();
            movementOrderTemplates.Clear();
            if (pathTemplates != null)
            	pathTemplates.Clear();
            if (permissiveTrackData != null)
            	permissiveTrackData.Clear();
            if (platforms != null)
            	platforms.Clear();
            randomProvider = null;
            rmPanel = null;
            rmSystem = null;
            if (rollingStockLists != null)
            	rollingStockLists.Clear();
            routeList = null;
            salary = null;
            SavePath = null;
            scenario = null;
            schedule = null;
            sections.Clear();
            signalByName.Clear();
            signalByNumber.Clear();
            signals.Clear();
            if (softOrders != null)
            	softOrders.Clear();
            if (spawnStacks != null)
            	spawnStacks.Clear();
            spawnTrackForCallingOut = null;
            stackHelpers.Clear();
            staffNames.Clear();
            stationLocations.Clear();
            StationTracks.Clear();
            switchByNumber.Clear();
            switches.Clear();
            switchKeyLightTree = null;
            switchKeys.Clear();
            switchKeyTree = null;
            switchOOCIrregularities.Clear();
            thisBox = null;
            trackHashed.Clear();
            trackIrregularities.Clear();
            tracks.Clear();
            transForm.Close();
            transForm.Dispose();
            vehicleTemplates.Clear();
            visibilityGroups.Clear();

            // Xml Trees
            switchTree = null;
            startButtonTree = null;
            endButtonTree = null;
            switchKeyTree = null;
            trackTree = null;
            announceTree = null;
            sendButtonTree = null;
            switchKeyLightTree = null;
            soundTree = null;
            sectionLightTree = null;
            dangerLabelTree = null;
            miscTree = null;
            coopButtonTree = null;

            
            // The timer is paused and its four handlers are removed, so no later tick calls into
            // the emptied collections.
            timer.Pause();
            UpdateLoadValue((current++) / max);
            
            // The dimmer handler is detached through the property, so SignalDimmer must still be
            // set at this point.
            SignalDimmer.onDimmerChange -= new OnDimmerChange(onDimmerChange);
            timer.OnTick -= new SimTimerTick(timer_OnTick);
            timer.onNewDay -= new OnNewDay(timer_onNewDay);
            timer.onNewMinute -= new OnNewMinute(timer_onNewMinute);
            timer.onTimeChange -= new TimeChange(timer_onTimeChange);
            soundManager.Dispose();

            panelBackground.Dispose();

            UpdateLoadValue((current++) / max);
            
            // Cached bitmaps belong to imgCache and are disposed only here; DrawUnsafe keeps them
            // alive.
            foreach (Bitmap im in imgCache.Values)
                im.Dispose();

            // Mess
            try    { panel.Dispose(); }
            catch (Exception) { }
            UpdateLoadValue((current++) / max);

            try    { commForm.Unload(); }
            catch (Exception) { }
            UpdateLoadValue((current++) / max);

            try    { commForm.panel.Unload(); }
            catch (Exception) { }
            UpdateLoadValue((current++) / max);

            try    { commForm.clock.Dispose(); }
            catch (Exception) { }
            UpdateLoadValue((current++) / max);

            try    { commForm.digiClock.Dispose(); }
            catch (Exception) { }
            UpdateLoadValue((current++) / max);

            try    { commForm.Dispose(); }
            catch (Exception) { }
            UpdateLoadValue((current++) / max);

            try    { transForm.Dispose(); }
            catch (Exception) { }
            UpdateLoadValue((current++) / max);
            
            // The console is cleaned up only when one was attached through the Console property.
            if (debug) console.Cleanup();

            // Files registered through ForDeletion are deleted last. A failure to delete one is
            // ignored and the rest are still tried.
            foreach (string s in toDelete)
                try { File.Delete(s); }
                catch (Exception) { }
            UpdateLoadValue((current++) / max);
        }

        /// <summary>
        /// (Re)draws the specified object instantly.
        /// </summary>
        /// <param name="params_">Objects of the XMLable of the object</param>
        /// <param name="location">Point where the object should be drawn</param>
        /// <param name="tree">XMLtree of the element to draw</param>
        public void FastDraw(object[] params_, Point location, Common.Helpers.XMLTree tree)
        {
            // Draws at once and invalidates only the drawn rectangle. While lockedPanel is set,
            // the caller must invalidate the canvas itself, as the blink block does.
            Rectangle drawRect;
            DrawUnsafe(params_, location, tree, out drawRect);

            if (!lockedPanel)
                panel.canvas.Invalidate(drawRect);
        }

        /// <summary>
        /// (Re)draws the specified object.
        /// </summary>
        /// <param name="params_">Objects of the XMLable of the object</param>
        /// <param name="location">Point where the object should be drawn</param>
        /// <param name="tree">XMLtree of the element it should draw</param>        
        public void Draw(object[] params_, Point location, Common.Helpers.XMLTree tree)
        {
            // Same steps as FastDraw: draw, then invalidate the drawn rectangle unless the panel
            // is locked.
            Rectangle drawRect;
            DrawUnsafe(params_, location, tree, out drawRect);

            if (!lockedPanel)
                panel.canvas.Invalidate(drawRect);
        }

        /// <summary>
        /// (Re)draws the specified object.
        /// </summary>
        /// <param name="params_">Objects of the XMLable of the object</param>
        /// <param name="location">Point where the object should be drawn</param>
        /// <param name="tree">XMLtree of the element it should draw</param>
        /// <param name="drawRect">Reference to the rectangle in which the image can now be found in the panel.</param>
        public void DrawUnsafe(object[] params_, Point location, Common.Helpers.XMLTree tree, out Rectangle drawRect)
        {
            // Cached reports whether the bitmap belongs to imgCache. Only a bitmap built for this
            // call is disposed after copying.
            bool cached = false;
            Bitmap img = Cached(params_, tree, out cached);
            // The target rectangle has the image's own size at the given location, and it is
            // handed back to the caller for invalidation.
            drawRect = new Rectangle(location, img.Size);

            Compositing.Operations.StraightCopy(img, new Rectangle(new Point(0, 0), img.Size),
                (Bitmap)panel.canvas.Image, drawRect);
            
            if (!cached) img.Dispose();

            // The magnifier is told about every draw, even while the panel is locked, so it can
            // track the changed area.
            NotifyMagnifier(drawRect);
        }
    }
}
