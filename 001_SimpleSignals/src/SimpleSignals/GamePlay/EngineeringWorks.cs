/*
 * Generates and runs engineering works for a simulation, and raises events when a work is added,
 * started or completed. Update is meant to be called repeatedly. It adds randomly placed works
 * when no scenario supplies any, schedules the scenario's fixed possessions and earthings once,
 * moves each work through its calls, and then removes finished or stale works. Random works are
 * placed in consecutive windows of period minutes that begin at StartTimeOffset, which moves
 * forward after each batch. The works list is the shared state: Save and Load copy it to and from
 * SimLoadSave, and Unload detaches it.
 */
using System;
using System.Collections.Generic;
using SimpleSignals.Vehicles;
using SimpleSignals.Simulation;
using SimpleSignals.Serialization;
using SimpleSignals.UI.Buttons;
using SimpleSignals.Comm;

namespace SimpleSignals.GamePlay {
    /// <summary>
    /// Provides the random scheduling of engineering works
    /// </summary>
    public class EngineeringWorks {
        /// <summary>
        /// Used in seconds: a random work lasts from 360 seconds up to, but not including, 1800
        /// seconds, so from 6 to just under 30 minutes.
        /// </summary>
        private const int MINIMUMPERIOD = 360;
        /// <summary>
        /// Used in minutes as the exclusive upper bound of the first start offset, and as part of
        /// the constant term of the period formula.
        /// </summary>
        private const int MAXIMUMPERIOD = 10;
        /// <summary>
        /// Each call to ScheduleWorks fills 8 hours, which is 480 minutes, with slots of period
        /// minutes.
        /// </summary>
        private const int HOURSTOSCHEDULE = 8;
        /// <summary>
        /// The chance out of 100 that a random slot becomes catenary earthing instead of an
        /// unspecified possession.
        /// </summary>
        private const int PERCENTCATENARY = 25;
        /// <summary>
        /// A work that is not active is marked stale once its end time is earlier than now plus
        /// this many minutes.
        /// </summary>
        public const int TIMERANGESTART = 6;
        public const int TIMERANGEEND = 30;

        private Scenario scenario;
        /// <summary>
        /// Set after the scenario's works have been scheduled, so that Update adds them only once
        /// unless ScenarioLoaded is cleared again.
        /// </summary>
        private bool scenarioLoaded;
        public bool ScenarioLoaded {
            get { return scenarioLoaded; }
            set { scenarioLoaded = value; }
        }

        /// <summary>
        /// Backing delegate for engineeringWorksUpdated. It is raised each time a work is added by
        /// scheduling, by the scenario or by Load.
        /// </summary>
        EngineeringWorksUpdated di;
        public event EngineeringWorksUpdated engineeringWorksUpdated {
            add { di += value; }
            remove { di -= value; }
        }

        /// <summary>
        /// Backing delegate for engineeringWorksStarted. It is raised when an item raises its own
        /// started event.
        /// </summary>
        EngineeringWorksStarted dj;
        public event EngineeringWorksStarted engineeringWorksStarted {
            add { dj += value; }
            remove { dj -= value; }
        }

        /// <summary>
        /// Backing delegate for engineeringWorksComplete. It is raised when an item raises
        /// completed, and again by CullWorks for every work it removes.
        /// </summary>
        EngineeringWorksCompleted dk;
        public event EngineeringWorksCompleted engineeringWorksComplete {
            add { dk += value; }
            remove { dk -= value; }
        }


        List<EngineeringWorkItem> works;
        /// <summary>
        /// A value of 0 turns off random scheduling. Larger values shorten period, which gives more
        /// slots per batch.
        /// </summary>
        int probability;
        Sim simulation;

        /// <summary>
        /// Start of the next window for random works. It begins 2 to 9 minutes after construction
        /// and moves forward by a whole batch each time.
        /// </summary>
        DateTime StartTimeOffset;
        /// <summary>
        /// Length of one scheduling window, in minutes. The formula runs in integer arithmetic
        /// before the result is stored. For probability 50: -17500 / 99 truncates to -176, and -176
        /// + 10 + 353 gives 187. Probability 0 gives 363.
        /// </summary>
        double period;

        public EngineeringWorks(int probability, Sim simulation, Scenario scenario) {
            works = new List<EngineeringWorkItem>();
            this.probability = probability;
            this.simulation = simulation;

            // Initialise mandatory references
            EngineeringWorkItem.simulation = simulation;

            // Random.Next(2, 10) excludes its upper bound, so the first window starts 2 to 9 whole
            // minutes from now.
            this.StartTimeOffset = simulation.timer.Now.AddMinutes(simulation.RandomProvider.Next(2, MAXIMUMPERIOD));

            // Linear formula: -350 * x / 99 + 363
            this.period = ((-350 * probability) / 99) + MAXIMUMPERIOD + 353;

            this.scenario = scenario;
        }

        /// <summary>
        /// Immediately destroys all engineering works, and outstanding references
        /// </summary>
        internal void Unload() {
            // Handlers are removed before the list is dropped, so an item that is still held
            // elsewhere no longer calls back into this object.
            foreach (EngineeringWorkItem item in works) {
                item.started -= new EngineeringStarted(item_started);
                item.completed -= new EngineeringCompleted(item_completed);
                item.Site = null;
            }
            works.Clear();
            // After this call the object has no list, simulation or scenario, so no other member
            // can be used on it.
            works = null;
            simulation = null;
            scenario = null;
        }

        /// <summary>
        /// Adds a randomly generated work, subscribes to its start and completion, and reports it
        /// through the updated event.
        /// </summary>
        private void ScheduleItem(DateTime StartTime, DateTime EndTime, Track Site,
            EngineeringWorkType type) {
            EngineeringWorkItem item = new EngineeringWorkItem(StartTime, EndTime, Site, type);
            works.Add(item);
            item.started += new EngineeringStarted(item_started);
            item.completed += new EngineeringCompleted(item_completed);

            if (di != null) {
                di(item);
            }
        }

        private void item_completed(EngineeringWorkItem item) {
            if (dk != null) {
                dk(item);
            }
        }

        private void item_started(EngineeringWorkItem item) {
            if (dj != null) {
                dj(item);
            }
        }

        /// <summary>
        /// The order matters. New works are added first, PerformWorks then advances every work
        /// including the new ones, and CullWorks last removes whatever PerformWorks finished or
        /// marked stale in the same pass.
        /// </summary>
        public void Update() {
            if (UpdateRequired()) {
                ScheduleWorks(StartTimeOffset);
            }

            if (scenario != null && !this.ScenarioLoaded) {
                this.ScheduleScenarioWorks();
                this.ScenarioLoaded = true;
            }

            PerformWorks();
            CullWorks();
        }

        /// <summary>
        /// Turns the scenario's possessions into Unspecified works and its earthings into
        /// CatenaryEarthing works. An entry whose track description finds no track is skipped.
        /// </summary>
        private void ScheduleScenarioWorks() {
            foreach (ScenarioEngineeringWork item in this.scenario.TrackPossessions) {
                Track track = simulation.TrackByDescription(item.track);
                if (track != null) {
                    EngineeringWorkItem work = new EngineeringWorkItem(item.startTime,
                        item.endTime, track, EngineeringWorkType.Unspecified);

                    this.works.Add(work);
                    work.started += new EngineeringStarted(item_started);
                    work.completed += new EngineeringCompleted(item_completed);

                    if (di != null) {
                        di(work);
                    }

                    // Immediately execute if the start time is past
                    if (work.StartTime <= simulation.timer.Now) {
                        work.PreStart();
                    }
                }
            }

            foreach (ScenarioEngineeringWork item in this.scenario.CatenaryEarthing) {
                Track track = simulation.TrackByDescription(item.track);
                if (track != null) {
                    EngineeringWorkItem work = new EngineeringWorkItem(item.startTime,
                        item.endTime, track, EngineeringWorkType.CatenaryEarthing);

                    this.works.Add(work);
                    work.started += new EngineeringStarted(item_started);
                    work.completed += new EngineeringCompleted(item_completed);

                    if (di != null) {
                        di(work);
                    }

                    // Immediately execute if the start time is past
                    if (work.StartTime <= simulation.timer.Now) {
                        work.PreStart();
                    }
                }
            }
        }

        /// <summary>
        /// The index advances only when nothing is removed, because RemoveAt moves the next work
        /// into the same position.
        /// </summary>
        private void CullWorks() {
            int i = 0;

            while (i < works.Count) {
                if (works[i].Complete || works[i].Stale) {
                    // Stale works that never ran also raise the completed event before they are
                    // removed.
                    item_completed(works[i]);
                    works.RemoveAt(i);
                }
                else {
                    i++;
                }
            }
        }

        private void PerformWorks() {
            for (int i = 0; i < works.Count; i++) {
                EngineeringWorkItem item = works[i];

                // Example: at 10:00, an inactive work ending at 10:05 is before 10:06 and becomes
                // stale. Such a work can no longer start.
                if (item.EndTime < simulation.timer.Now.AddMinutes(TIMERANGESTART) && !item.Active) {
                    item.Stale = true;
                }

                // The Calling flag stops the start call from being repeated on later updates while
                // the first call is still in progress.
                if (item.StartTime < simulation.timer.Now &&
                    item.ConditionsMet &&
                    !item.Calling &&
                    !item.Stale) {
                    // Set to active, or call
                    item.Calling = true;
                    item.InitiateCall();
                }

                // Ending sets Complete here, so the next CullWorks in the same Update removes the
                // work.
                if (item.EndTime < simulation.timer.Now && item.Active &&
                    !item.Complete && !item.Calling) {
                    item.Calling = true;
                    item.Active = false;
                    item.Complete = true;
                    item.EndCall();
                }
            }
        }

        /// <summary>
        /// Random works are used only when the scenario has no fixed works. A top-up is needed when
        /// there are two works or fewer, or when the middle work has already started. Example: with
        /// 5 works, works[2] is checked.
        /// </summary>
        private bool UpdateRequired() {
            return ((this.scenario == null || (this.scenario.CatenaryEarthing.Count == 0
                && this.scenario.TrackPossessions.Count == 0))
                && (works.Count <= 2 ||
                works[works.Count / 2].StartTime < simulation.timer.Now));
        }

        /// <summary>
        /// Example with period 187: 480 / 187 is about 2.57, so there are 3 slots. Slot 1 starts at
        /// offset + 187 minutes plus 0 to 186 random minutes, and the offset then moves forward 561
        /// minutes.
        /// </summary>
        private void ScheduleWorks(DateTime day) {
            Random r = new Random();

            if (probability > 0) {
                int numSlots = (int)Math.Ceiling(HOURSTOSCHEDULE * 60 / period);
                for (int i = 0; i < numSlots; i++) {
                    double randomStart = r.Next(0, (int)period);

                    DateTime window = StartTimeOffset.AddMinutes(period * i);
                    // The random start is a whole number of minutes, and it is converted to
                    // seconds here.
                    DateTime requestedStartTime = window.AddSeconds(randomStart * 60);

                    DateTime requestedEndTime = requestedStartTime.AddSeconds(r.Next(MINIMUMPERIOD, 1800));

                    Track t = simulation.GetRandomBoundaryTrack(r);

                    // A slot is dropped when its track already has a work that overlaps the
                    // requested time.
                    if (!IsScheduledForPossession(t, requestedStartTime, requestedEndTime)) {
                        EngineeringWorkType workType =
                        (r.Next(0, 100) < PERCENTCATENARY) ?
                            EngineeringWorkType.CatenaryEarthing : EngineeringWorkType.Unspecified;

                        if (workType == EngineeringWorkType.CatenaryEarthing &&
                            !t.HasCatenary) {
                            // An earthing drawn for a track without catenary drops the slot. No
                            // unspecified work is put there in its place.
                            continue;
                        }
                        ScheduleItem(requestedStartTime, requestedEndTime, t,
                            workType);
                    }
                }

                // The offset moves forward by the full batch even when some slots were dropped.
                StartTimeOffset = StartTimeOffset.AddMinutes(numSlots * period);
            }
        }

        /// <summary>
        /// Overlap test with strict comparisons. Example: an existing work from 10:00 to 10:20 does
        /// not clash with a request from 10:20 to 10:30, because 10:20 &gt; 10:20 is false.
        /// </summary>
        private bool IsScheduledForPossession(Track track, DateTime start, DateTime end) {
            bool result = false;

            foreach (EngineeringWorkItem work in works) {
                if (work.Site == track) {
                    if (work.StartTime < end && work.EndTime > start) {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        #region Work Serializing

        /// <summary>
        /// The track is stored by its description, so Load can find it again through the
        /// simulation.
        /// </summary>
        internal void Save(SimLoadSave saveObj) {
            foreach (EngineeringWorkItem item in works) {
                SimLoadSave.EngWorkData o = new SimLoadSave.EngWorkData();
                o.active = item.Active;
                o.calling = item.Calling;
                o.complete = item.Complete;
                o.endTime = item.EndTime;
                o.site = item.Site.Description;
                o.stale = item.Stale;
                o.startTime = item.StartTime;
                o.type = (int)item.Type;
                o.timeToComplainAboutElectrocution = item.TimeToComplainAboutElectrocution;
                o.timeToEarth = item.TimeToEarth;
                saveObj.engineeringWorks.Add(o);
            }
        }

        /// <summary>
        /// Restores the works saved by Save and wires each one to the same events as a newly
        /// scheduled work. The static simulation reference is set before any item is built, as in
        /// the constructor.
        /// </summary>
        internal void Load(SimLoadSave saveObj) {
            EngineeringWorkItem.simulation = simulation;
            foreach (SimLoadSave.EngWorkData item in saveObj.engineeringWorks) {
                EngineeringWorkItem workItem = new EngineeringWorkItem();
                workItem.Load(item, simulation);
                works.Add(workItem);
                workItem.started += new EngineeringStarted(item_started);
                workItem.completed += new EngineeringCompleted(item_completed);
                if (di != null) {
                    di(workItem);
                }
            }
        }

        /// <summary>
        /// Matches the caller id against each work's ID as a string. Only the first matching work
        /// gets the conversation.
        /// </summary>
        internal void ConnectConversation(CommConversation conversation,
            string resultType, string callerId) {

            foreach (EngineeringWorkItem item in works) {
                if (callerId == item.ID.ToString()) {
                    item.ConnectConversation(conversation);
                    break;
                }
            }
        }
        #endregion
    }
}
