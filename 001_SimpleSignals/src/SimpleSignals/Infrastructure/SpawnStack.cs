/*
 * Manages a group of generated tracks between a spawn track and an access track, and negotiates,
 * over the comm system with the neighbour named for the spawn track, when a consist on the stack
 * may move past the access track. The constructor builds the tracks and wires them between the
 * spawn and access tracks. OfferTrain either starts a StackArrival conversation at once or queues
 * the consist in ToOffer, and a time-change handler retries the queue after random delays.
 * Conversation results reserve the access track and set ExpectingTrain, which the access track's
 * occupy event clears again. A tick handler drives three deadlines (direction flag, route setting,
 * route window) that switch the cooperation button and hold or release the access signal. Save and
 * Load persist this timing and queue state, keyed by stack name.
 */
using System;
using System.Collections.Generic;
using SimpleSignals.Infrastructure;
using SimpleSignals.Vehicles;
using SimpleSignals.Simulation;
using System.Drawing;
using Common.Helpers;
using SimpleSignals.Comm;
using SimpleSignals.UI.Buttons;
using SimpleSignals.Serialization;

namespace SimpleSignals.Infrastructure
{
    /// <summary>
    /// Derives from List&lt;Track&gt;, so the stack itself holds its tracks in index order; indices
    /// below CatenaryCount are the ones added to the catenary group.
    /// </summary>
    public class SpawnStack : List<Track>
    {
        private const int TIME_TO_ALLOW_ROUTE = 30;//let colonel by default allow to the stack 30 seconds after enabling button - but only if option is enabled.
        /// <summary>
        /// Queue entry for a consist awaiting an offer call; Offering is the flag GetWaitingTrains
        /// filters on and Save and Load persist.
        /// </summary>
        public struct Offer
        {
            public bool Offering;
            public Consist consist;
            public Offer(Consist consist)
            {
                this.consist = consist;
                Offering = false;
            }
            internal void OfferTrain()
            {
                if (!Offering)
                {
                    Offering = true;
                }
            }

            public override string ToString()
            {
                // A default Offer has no consist, so a placeholder is printed instead of
                // dereferencing null.
                if (consist == null)
                    return "???";
                return consist.ToString();
            }

        }

        private string name;
        private string friendlyName;
        private bool routeSettingAllowed;
        private Track access;
        private Track spawn;
        private int catenaryCount;
        private int length;
        private Sim simulation;
        private readonly List<Offer> toOffer;
        private bool waitForSignal;
        private bool restrictIncoming;
        private AnnounceButton annButton;
        private CoopButton button;
        private List<SimpleSignals.Vehicles.StackHelper> helpers;

        /// <summary>
        /// Backing delegate for onStackTrackReleased; OnStackTrackReleased invokes it with this
        /// stack as sender and does nothing while no handler is attached. The reserved event below
        /// works the same way.
        /// </summary>
        private StackTrackReleased ct;
        public event StackTrackReleased onStackTrackReleased
        {
            add
            {
                ct += value;
            }
            remove
            {
                ct -= value;
            }
        }

        private StackTrackReserved cu;
        public event StackTrackReserved onStackTrackReserved
        {
            add
            {
                cu += value;
            }
            remove
            {
                cu -= value;
            }
        }

        internal void OnStackTrackReleased(Track track)
        {
            if (ct != null)
                ct(this, track);
        }
        internal void OnStackTrackReserved(Track track)
        {
            if (cu != null)
                cu(this, track);
        }

        public string Name { get { return name; } set { name = value; } }
        public string FriendlyName { get { return friendlyName; } set { friendlyName = value; } }
        public bool RouteSettingAllowed { get { return routeSettingAllowed; } set { routeSettingAllowed = value; } }
        public Track Access { get { return access; } set { access = value; } }
        public Track Spawn { get { return spawn; } set { spawn = value; } }
        public int CatenaryCount { get { return catenaryCount; } set { catenaryCount = value; } }
        public int Length { get { return length; } }
        public Sim Simulation { get { return simulation; } set { simulation = value; } }
        public List<Offer> ToOffer { get { return toOffer; } }


        /// <summary>
        /// DateTime.MaxValue means no retry is scheduled; CheckIfTrainCanBeOffered acts only once
        /// the simulation clock passes this time.
        /// </summary>
        private DateTime timeToTryOffer = DateTime.MaxValue;
        private DateTime TimeToTryOffer { get { return timeToTryOffer; } set { timeToTryOffer = value; } }

        /// <summary>
        /// Set by Cooperate; MaxValue means idle.
        /// </summary>
        private DateTime timeToSetRoute = DateTime.MaxValue;
        public DateTime TimeToSetRoute { get { return timeToSetRoute; } set { timeToSetRoute = value; } }

        /// <summary>
        /// Set by CompleteOffering on restricted stacks; MaxValue means idle.
        /// </summary>
        private DateTime timeToSetDirFlag = DateTime.MaxValue;
        public DateTime TimeToSetDirFlag { get { return timeToSetDirFlag; } set { timeToSetDirFlag = value; } }

        /// <summary>
        /// Unlike the other deadlines, its idle value is MinValue, which is earlier than any clock
        /// time, so the tick handler's check on it passes on every idle tick.
        /// </summary>
        private DateTime timeToAllowRoute = DateTime.MinValue;
        public DateTime TimeToAllowRoute { get { return timeToAllowRoute; } set { timeToAllowRoute = value; } }

        public bool WaitForSignal { get { return waitForSignal; } set { waitForSignal = value; } }
        public bool RestrictIncoming
        {
            get
            {
                return restrictIncoming;
            }
            set
            {
                // Route setting is tied to the inverse of this flag: restricting incoming trains
                // closes the route window, lifting the restriction opens it. The constructor
                // writes the field directly, so RouteSettingAllowed is not changed there.
                restrictIncoming = value;
                if (value)
                {
                    RouteSettingAllowed = false;
                }
                else
                {
                    RouteSettingAllowed = true;
                }
            }
        }

        public AnnounceButton AnnButton { get { return annButton; } set { annButton = value; } }
        public CoopButton Button { get { return button; } set { button = value; } }
        public bool HasCoop { get { return this.Button != null; } }

        public List<SimpleSignals.Vehicles.StackHelper> Helpers { get { return helpers; } set { helpers = value; } }

        /// <summary>
        /// Resolved on first use from the access track, facing the spawn direction converted to a
        /// vehicle direction, then cached; Unload clears the cache.
        /// </summary>
        public Signal AccessSignal { get
        {
            if (this.accessSignal == null)
                this.accessSignal = this.Access.Signal(SimpleSignals.Vehicles.Consist.SigDirectionToVehDirection(Spawn.SpawnDirection));

            return this.accessSignal;
        }

        }


        public string ManagerTitle
        {
            get
            {
                // The title prefixes the neighbour's name in the conversation built by
                // CallUserToOfferTrain.
                switch (this.manager)
                {
                    case ManagerType.Dispatcher:
                        return this.simulation.Loc.Get(0u, "Dispatcher");
                    case ManagerType.Supervisor:
                        return this.simulation.Loc.Get(90012u, "Supervisor");
                }
                return "";
            }
        }

        public SpawnStack(string name, string friendlyName, Track access, Track spawn, int length, int maxSpeed, int count, int catenaryCount, CatenaryGroup catenaryGroup, bool restrictIncoming, bool waitForSignal, CoopButton button, AnnounceButton annButton, ManagerType manager)
        {
            // Simulation is taken from the access track first, because the timer subscription and
            // the track registration below go through it.
            this.Simulation = access.simulation;
			toOffer = new List<Offer>();
            this.Simulation.timer.onTimeChange += new TimeChange(timer_onTimeChange);
            this.catenaryCount = catenaryCount;

            this.name = name;
            this.friendlyName = friendlyName;
            this.access = access;
            this.spawn = spawn;
            this.length = length;
            this.restrictIncoming = restrictIncoming;
            this.waitForSignal = waitForSignal;
            this.AnnButton = annButton;
            this.Button = button;
            this.manager = manager;

            // The spawn track points to this stack on its spawn-direction side and the access
            // track on the opposite side; the generated tracks below are linked the same way
            // round.
            if (Spawn.SpawnDirection == Direction.Left)
            {
                Spawn.SpawnStackLeft = this;
                Access.SpawnStackRight = this;
            }
            else
            {
                Spawn.SpawnStackRight = this;
                Access.SpawnStackLeft = this;
            }
            List<Track> tracks = new List<Track>();
            for (int i = 0; i < count; i++)
            {
                // Each generated track copies the access track's type and heading flags, gets the
                // given length and speed, and is named from the stack name and its index, e.g.
                // name_0, name_1; it is then registered in the simulation's track list and by its
                // Description.
                Track t = new Track(new Point(-1, -1), access.TrackType, length, maxSpeed, null, null, name + "_" + i, null, null, Direction.Neutral, access.HeadedTowardsLeft, access.HeadedTowardsRight);
                t.simulation = this.Simulation;
                t.MemberOfStack = this;
                t.VisibilityGroup = Access.VisibilityGroup;
                t.simulation.tracks.Add(t);
                t.simulation.trackHashed.Add(t.Description, t);
                if (Spawn.SpawnDirection == Direction.Left)
                {
                    t.Left = Access;
                    t.Right = Spawn;
                }
                else
                {
                    t.Left = Spawn;
                    t.Right = Access;
                }
                t.FriendlyName = Spawn.FriendlyName;

                // Only the first catenaryCount tracks are electrified, and
                // GetAvailableCatenaryTrack relies on this by scanning just those indices.
                if (i < catenaryCount)
                {
                    catenaryGroup.AddTrack(t.Description);
                }

                // With incoming trains restricted, the access signal is held by an unbounded
                // delay; the direction-flag deadline in timer_OnTick later replaces it with the
                // default delay.
                if (RestrictIncoming)
                {
                    this.AccessSignal.DelaySignalToProceed = true;
                    this.AccessSignal.MilliSecondsToDelay = int.MaxValue;
                }

                tracks.Add(t);
                this.Add(t);
            }
            Access.OnOccupy += new OnTrackOccupy(Access_OnOccupy);
            Access.OnDeoccupy += new OnTrackOccupy(Access_OnDeoccupy);
            // The generated tracks are listed under the spawn track's friendly name, which each of
            // them also carries.
            Simulation.StationTracks.Add(Spawn.FriendlyName, tracks);

            Simulation.timer.OnTick += new SimTimerTick(timer_OnTick);
            // A restricted stack starts with the access track's direction set to the spawn
            // direction, the same state timer_OnTick restores when its direction-flag deadline
            // passes.
            if (RestrictIncoming)
                Access.direction = Spawn.SpawnDirection;
        }

        /// <summary>
        /// Detaches the time-change and access occupancy handlers and drops the references to
        /// tracks, buttons, signal and simulation, so members that reach these cannot work
        /// afterwards.
        /// </summary>
        public void Unload()
        {
            simulation.timer.onTimeChange -= new TimeChange(timer_onTimeChange);
            Access.OnOccupy -= new OnTrackOccupy(Access_OnOccupy);
            Access.OnDeoccupy -= new OnTrackOccupy(Access_OnDeoccupy);

            if (helpers != null)
            {
                try
                {
                    helpers.Clear();
                    helpers = null;
                }
                catch { }
            }

            this.access = null;
            this.spawn = null;
            this.toOffer.Clear();

            this.name = null;
            this.friendlyName = null;
            this.button = null;
            this.annButton = null;

            this.accessSignal = null;
            this.access = null;
            this.simulation = null;
        }

        private void Access_OnOccupy(object sender, EventArgs e)
        {
            // A train reaching the access track ends a route window opened by timer_OnTick and
            // clears ExpectingTrain, so CanOfferTrain can succeed again once the track is free.
            if (this.Button != null && this.Button.ButtonState == CoopButton.State.Proceed)
                this.Button.ButtonState = CoopButton.State.Off;

            if (ExpectingTrain)
                ExpectingTrain = false;
        }

        private void Access_OnDeoccupy(object sender, EventArgs e)
        {
            // Once the access track clears, the signal is held again until the next direction-flag
            // deadline releases it.
            if (RestrictIncoming && this.AccessSignal.DelaySignalToProceed)
            {
                this.AccessSignal.MilliSecondsToDelay = int.MaxValue;
            }
        }

        private void timer_OnTick(object sender, EventArgs e)
        {
            // Direction-flag deadline, set 10–15 s after an accepted offer: the access direction
            // goes back to the spawn direction, an announcement is made, an Enabled button is
            // switched off and, on restricted stacks, the signal's TimeToProceed is set its
            // default delay from now.
            if (TimeToSetDirFlag < Simulation.timer.Now)
            {
                Access.direction = Spawn.SpawnDirection;
                this.AnnButton.ManualAnnounce();
                if (this.Button != null && this.Button.ButtonState == CoopButton.State.Enabled)
                    this.Button.ButtonState = CoopButton.State.Off;
                TimeToSetDirFlag = DateTime.MaxValue;
                if (RestrictIncoming && this.AccessSignal.DelaySignalToProceed)
                {
                    this.AccessSignal.MilliSecondsToDelay = accessSignal.DefaultMilliSecondsToDelay;
                    this.AccessSignal.TimeToProceed = this.simulation.timer.Now.AddMilliseconds(this.AccessSignal.MilliSecondsToDelay);
                }
            }
            // Route deadline, set by Cooperate: an Enabled button moves to Proceed, the access
            // direction goes neutral and routes may be set. In expert mode the window closes after
            // TIME_TO_ALLOW_ROUTE seconds; otherwise TimeToAllowRoute becomes MaxValue and no
            // closing deadline is set.
            if (TimeToSetRoute < Simulation.timer.Now)
            {
                if (this.Button != null && this.Button.ButtonState == CoopButton.State.Enabled)
                {
                    this.Button.ButtonState = CoopButton.State.Proceed;
                    Access.direction = Direction.Neutral;
                    this.RouteSettingAllowed = true;
                    if ((bool)this.simulation.Settings["ROUTETOSTACKEXPERT"])
                    {
                        this.TimeToAllowRoute = this.simulation.timer.Now.AddSeconds(TIME_TO_ALLOW_ROUTE);
                    }
                    else
                        this.TimeToAllowRoute = DateTime.MaxValue;
                }

                // Cleared even when the button was not Enabled, so a passed deadline is not
                // retried.
                TimeToSetRoute = DateTime.MaxValue;
            }

            // Route-window deadline: a Proceed button goes Off, the access direction is set back
            // and route setting is withdrawn; the deadline then returns to its idle MinValue.
            if (TimeToAllowRoute < Simulation.timer.Now)
            {
                if (this.Button != null && this.Button.ButtonState == CoopButton.State.Proceed)
                {
                    this.Button.ButtonState = CoopButton.State.Off;
                    Access.direction = Spawn.SpawnDirection;
                    this.RouteSettingAllowed = false;
                }
                TimeToAllowRoute = DateTime.MinValue;
            }
        }

        private void timer_onTimeChange(object sender, TimeChangeEventArgs e)
        {
            CheckIfTrainCanBeOffered();
        }

        /// <summary>
        /// Retries queued consists once TimeToTryOffer has passed. Each entry not flagged Offering
        /// goes through OfferTrain while CanOfferTrain holds; afterwards the next try is set
        /// 180–300 s ahead, replacing any 30–60 s retry that OfferTrain chose during the loop.
        /// </summary>
        private void CheckIfTrainCanBeOffered()
        {
            if (TimeToTryOffer < Simulation.timer.Now && ToOffer.Count > 0)
            {
                for (int i = 0; i < ToOffer.Count; i++)
                {
                    if (this.CanOfferTrain)
                    {
                        if (!ToOffer[i].Offering)
                        {
                            ToOffer[i].OfferTrain();
                            OfferTrain(ToOffer[i].consist);
                        }
                    }
                }
                TimeToTryOffer = Simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(180, 300));
            }
        }

        /// <summary>
        /// For a consist already queued, it calls at once if CanOfferTrain holds, otherwise it only
        /// moves the retry 30–60 s ahead without adding the consist twice. A new consist is called
        /// at once or queued, and its retry time is set only when none is pending, so an earlier
        /// scheduled retry is not pushed back.
        /// </summary>
        public void OfferTrain(Consist consist)
        {
            if (WaitingToBeOffered(consist))
            {
                if (CanOfferTrain == true)
                {
                    CallUserToOfferTrain(consist);
                }
                else
                {
                    TimeToTryOffer = Simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(TIME_TO_ALLOW_ROUTE, 60));
                }
            }
            else
            {
                if (CanOfferTrain == true)
                {
                    CallUserToOfferTrain(consist);
                }
                else
                {
                    ToOffer.Add(new Offer(consist));
                    if (TimeToTryOffer == DateTime.MaxValue)
                    {
                        TimeToTryOffer = Simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(TIME_TO_ALLOW_ROUTE, 60));//Add some random time so it doesnt call people too quick
                    }
                }
            }
        }

        /// <summary>
        /// Matches by reference, so only the same Consist object counts as already queued.
        /// </summary>
        private bool WaitingToBeOffered(Consist consist)
        {
            for (int i = 0; i < ToOffer.Count; i++)
            {
                if (ToOffer[i].consist == consist)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True from an accepted offer in CompleteOffering until the access track is occupied or
        /// CancelTrain clears a stack track reservation; while true, CanOfferTrain is false.
        /// </summary>
        private bool expectingTrain = false;
        public bool ExpectingTrain { get { return expectingTrain; } set { expectingTrain = value; } }

        /// <summary>
        /// The four checks are independent: an occupied access track, an open route window, an
        /// expected train or a call already running to the neighbour each make the result false.
        /// </summary>
        public bool CanOfferTrain
        {
            get
            {
                bool can = true;

                if (Access.Occupied)
                    can = false;
                if (RouteSettingAllowed)
                    can = false;
                if (ExpectingTrain)
                    can = false;

                // The neighbour is looked up from the spawn track and title-cased the same way
                // CallUserToOfferTrain names its call target, so IsCalling checks that same party.
                string remote = StringHelper.TitleCase(this.simulation.NeighbourName(Spawn.Description));

                if (this.simulation.commSystem.IsCalling(remote))
                    can = false;
               
                return can;
            }
        }
        /// <summary>
        /// Unlike CanOfferTrain, only the access track's occupancy counts here.
        /// </summary>
        public bool CanAcceptTrain
        {
            get
            {
                bool can = true;

                if (Access.Occupied)
                    can = false;
                
                return can;
            }
        }

        public List<Track> Contents { get { return this; } }

        /// <summary>
        /// True if a track at any index has catenary and is neither reserved nor occupied, while
        /// GetTrack(true) looks only at the first CatenaryCount indices.
        /// </summary>
        public bool HasCatenaryTrackAvailable
        {
            get
            {
                bool val = false;
                for (int i = 0; i < this.Count; i++)
                {
                    Track t = this[i];
                    if (t.HasCatenary && !t.IsReserved && !t.Occupied)
                    {
                        val = true;
                        break;
                    }
                }
                return val;
            }
        }
        public bool HasCatenary
        {
            get
            {
                bool val = false;
                for (int i = 0; i < this.Count; i++)
                {
                    Track t = this[i];
                    if (t.HasCatenary)
                    {
                        val = true;
                        break;
                    }
                }
                return val;
            }
        }
        public bool HasTrackAvailable
        {
            get
            {
                bool val = false;
                for (int i = 0; i < this.Count; i++)
                {
                    Track t = this[i];
                    if (!t.IsReserved && !t.Occupied)
                    {
                        val = true;
                        break;
                    }
                }
                return val;
            }
        }

        /// <summary>
        /// Returns an index into the stack, or -1 when no suitable track is free. With four tracks
        /// and CatenaryCount 2, GetTrack(true) tries 0 then 1 and GetTrack(false) tries 3, 2, 1, 0,
        /// so trains without catenary fill from the end and leave the electrified tracks free
        /// longest.
        /// </summary>
        public int GetTrack(bool NeedsCatenary)
        {
            int val;
            if (NeedsCatenary)
            {
                val = GetAvailableCatenaryTrack();
            }
            else
            {
                val = GetAvailableTrack();
            }
            return val;
        }

        private int GetAvailableCatenaryTrack()
        {
            int i = -1;
            for (int n = 0; n < CatenaryCount; n++)
            {
                if (!this[n].Occupied && !this[n].IsReserved)
                {
                    i = n;
                    break;
                }
            }
            return i;
        }

        /// <summary>
        /// Scans from the last index down: n = 0 maps to Count - 1.
        /// </summary>
        private int GetAvailableTrack()
        {
            int i = -1;
            for (int n = 0; n < this.Count; n++)
            {
                if (!this[(this.Count - 1) - n].Occupied && !this[(this.Count - 1) - n].IsReserved)
                {
                    i = (this.Count - 1) - n;
                    break;
                }
            }
            return i;
        }

        /// <summary>
        /// Matches reservations by Guid rather than by reference; returns null when no track is
        /// reserved for the consist.
        /// </summary>
        internal Track AllocatedTrack(Consist consist)
        {
            Track t = Find(delegate(Track aTrack)
                {
                    if (aTrack.Reserved != null)
                        return aTrack.Reserved.Guid == consist.Guid;
                    else
                        return false;
                }
            );
            return t;
        }

        /// <summary>
        /// Builds a StackArrival conversation addressed to the manager title plus the neighbour's
        /// name, fills the text macros, lists other trains standing on the stack as alternatives
        /// and tags it with the consist, so c_OnResultSenderTag can tell which train the answer is
        /// for.
        /// </summary>
        private void CallUserToOfferTrain(Consist consist)
        {
            var dest = this.simulation.NeighbourName(Spawn.Description);
            string remote = StringHelper.TitleCase(dest);
            string remoteName = this.ManagerTitle + " " + remote;

            var conversation = new CommConversation(this, CommConversation.ConversationType.StackArrival, remoteName, remoteName, this.Simulation);
            conversation.macros = new Dictionary<string, string>();
            conversation.macros.Add("THISBOX", this.simulation.ThisBox);
            conversation.macros.Add("STACKDISPATCHER", remoteName);
            conversation.macros.Add("TRAIN", consist.ID);
            conversation.macros.Add("TRACK", this.Access.FriendlyName);

            conversation.AltTrains.AddRange(this.OtherTrains(consist));

            conversation.Tag = consist;

            // ConnectConversation attaches this same handler to other StackArrival conversations.
            conversation.OnResultSenderTag += new CommConversation.CommConversationResultWithSenderAndTag(c_OnResultSenderTag);
            conversation.Call(remote,
                CommSystem.Transceivers.Dispatcher, 
                CommSystem.Transceivers.Dispatcher); 
        }

        Signal accessSignal;

        public enum ManagerType { Dispatcher, Supervisor }
        SpawnStack.ManagerType manager;

        /// <summary>
        /// Returns a list of all other trains which are also waiting to enter this
        /// stack, stand still on one of its tracks and are headed in the stack's direction.
        /// </summary>
        private List<Consist> OtherTrains(Consist consist)
        {
            // Iterates a ToArray snapshot of the simulation's consists; a train qualifies only if
            // it is stopped, flagged WaitingOnStack, its last track belongs to this stack and it
            // faces the spawn direction.
            List<Consist> result = new List<Consist>();
            foreach(Consist cons in this.simulation.consistList.ToArray())
            {
                if (cons != consist && cons.WaitingOnStack && cons.Speed == 0 && this.Contains(cons.On.Last) && DirectionCorrect(cons.CurrentDirection, this.Spawn.SpawnDirection))
                {
                    result.Add(cons);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true if the Vehicles API Direction maps to the
        /// simulation Direction in the same way.
        /// </summary>
        private static bool DirectionCorrect(Vehicles.Direction direction, Direction direction_2)
        {
            // Only Left with Left and Right with Right match; any other value on either side, such
            // as a neutral spawn direction, gives false.
            return ((direction == Vehicles.Direction.Left && direction_2 == Direction.Left) || (direction == Vehicles.Direction.Right && direction_2 == Direction.Right));
        }

        /// <summary>
        /// Each result has its own check. Indeterminate and Deny requeue the tagged consist if it
        /// is not queued, but Deny waits 300–480 s instead of 30–60 s before the next try. Allow
        /// releases the tagged consist from waiting, reserves the access track for the selected
        /// train and completes the tagged offer. AllowAlternative keeps the tagged consist queued
        /// and completes the offer for the selected alternative instead.
        /// </summary>
        private void c_OnResultSenderTag(CommConversation conversation, CommConversation.CommResult result, object tag)
        {
            if (result == CommConversation.CommResult.Indeterminate)
            {
                if (!WaitingToBeOffered((Consist)conversation.Tag))
                {
                    ToOffer.Add(new Offer((Consist)conversation.Tag));
                }
                TimeToTryOffer = Simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(TIME_TO_ALLOW_ROUTE, 60));//Add some random time so it doesnt call people too quick
            }
            if (result == CommConversation.CommResult.Allow)
            {
                ((Consist)conversation.Tag).WaitingOnStack = false;
                Access.Reserved = conversation.SelectedTrain;
                CompleteOffering((Consist)conversation.Tag);
            }
            if (result == CommConversation.CommResult.Deny)
            {
                if (!WaitingToBeOffered((Consist)conversation.Tag))
                {
                    ToOffer.Add(new Offer((Consist)conversation.Tag));
                }
                TimeToTryOffer = Simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(300, 480));//Add some random time so it doesnt call people too quick
            }
            if (result == CommConversation.CommResult.AllowAlternative)
            {
                if (!WaitingToBeOffered((Consist)conversation.Tag))
                {
                    ToOffer.Add(new Offer((Consist)conversation.Tag));
                }
                conversation.SelectedTrain.WaitingOnStack = false;
                Access.Reserved = conversation.SelectedTrain;
                CompleteOffering(conversation.SelectedTrain);
            }
        }

        /// <summary>
        /// Marks a train as expected, which blocks CanOfferTrain, and removes the first queue entry
        /// for the consist. Restricted stacks get a direction-flag deadline 10–15 s ahead, and an
        /// empty queue stops retries by setting MaxValue.
        /// </summary>
        public void CompleteOffering(Consist consist)
        {
            this.ExpectingTrain = true;

            for (int i = 0; i < ToOffer.Count; i++)
            {
                if(ToOffer[i].consist == consist)
                {
                    ToOffer.RemoveAt(i);
                    break;
                }
            }
            if (RestrictIncoming)
            {
                TimeToSetDirFlag = simulation.timer.Now.AddMilliseconds(simulation.RandomProvider.Next(10000, 15000));//Add some time to allow the train to roll out of the way if the box could not set the direction quick enough.
            }
            if (ToOffer.Count == 0)
            {
                TimeToTryOffer = DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Returns the train of the first reserved but unoccupied stack track whose last track is
        /// neither the spawn nor the access track, or null when there is none.
        /// </summary>
        internal Consist GetAcceptedTrain()
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Reserved != null && !this[i].Occupied && this[i].Reserved.On.Last != Spawn && this[i].Reserved.On.Last != Access)
                {
                    return this[i].Reserved;
                }
            }
            return null;
        }

        /// <summary>
        /// Frees the first stack track reserved by the consist and, only in that case, clears
        /// ExpectingTrain; the access track reservation is dropped separately. A null consist is
        /// ignored.
        /// </summary>
        internal void CancelTrain(Consist toCancel)
        {
            if (toCancel != null)
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].Reserved == toCancel)
                    {
                        this[i].Reserved = null;
                        this.ExpectingTrain = false;
                        break;
                    }
                }
                if (Access.Reserved == toCancel)
                {
                    Access.Reserved = null;
                }
            }
        }

        /// <summary>
        /// Returns the queued consists whose Offering flag is false, in queue order.
        /// </summary>
        internal List<Consist> GetWaitingTrains()
        {
            List<Consist> returnList = new List<Consist>();
            for (int i = 0; i < ToOffer.Count; i++)
            {
                if (!ToOffer[i].Offering)
                    returnList.Add(ToOffer[i].consist);
            }
            return returnList;
        }

        /// <summary>
        /// Acts only while a train is expected; timer_OnTick then opens the route window 30–60 s
        /// later if the button is Enabled.
        /// </summary>
        internal void Cooperate()
        {
            if (this.ExpectingTrain)
            {
                this.TimeToSetRoute = this.simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(TIME_TO_ALLOW_ROUTE, 60));
            }
        }

        /// <summary>
        /// Writes a StackData keyed by name with the deadlines, flags and helpers; the cooperation
        /// button's state is stored as an int, or -1 without a button. Queue entries are stored by
        /// the consist's Guid string, and terminated consists are left out.
        /// </summary>
        internal void Save(SimLoadSave saveObj)
        {
            SimLoadSave.StackData d = default(SimLoadSave.StackData);
            d.expectingTrain = expectingTrain;
            d.helpers = helpers;
            d.timeToAllowRoute = timeToAllowRoute;
            d.timeToSetDirFlag = timeToSetDirFlag;
            d.timeToSetRoute = timeToSetRoute;
            d.timeToTryOffer = timeToTryOffer;
            d.name = name;
            d.routeSettingAllowed = routeSettingAllowed;
            if (button != null)
                d.coopButtonState = (int)button.ButtonState;
            else
                d.coopButtonState = -1;

            d.offered = new List<SimLoadSave.OfferedTrains>();
            foreach (Offer off in toOffer)
            {
                if (!off.consist.Terminated)
                {
                    SimLoadSave.OfferedTrains t = default(SimLoadSave.OfferedTrains);
                    t.offered = off.Offering;
                    t.consist = off.consist.Guid.ToString();
                    d.offered.Add(t);
                }
            }
            saveObj.stackData.Add(d);
        }

        

        /// <summary>
        /// Restores from the first saved StackData whose name matches this stack. Queued consists
        /// are found again by their saved Guid, skipped if no longer present and appended to
        /// whatever the queue already holds; the button state is applied only when this stack has a
        /// button.
        /// </summary>
        internal void Load(SimLoadSave saveObj)
        {
            SimLoadSave.StackData d = saveObj.stackData.Find(data => data.name == this.name);
            expectingTrain = d.expectingTrain;
            helpers = d.helpers;
            timeToAllowRoute = d.timeToAllowRoute;
            timeToSetDirFlag = d.timeToSetDirFlag;
            timeToSetRoute = d.timeToSetRoute;
            timeToTryOffer = d.timeToTryOffer;
            routeSettingAllowed = d.routeSettingAllowed;
            if (button != null)
                Button.ButtonState = (CoopButton.State)d.coopButtonState;

            foreach (SimLoadSave.OfferedTrains svt in d.offered)
            {
                Consist svc = this.simulation.consistList.WithID(svt.consist);
                if (svc != null)
                {
                    SpawnStack.Offer off = new SpawnStack.Offer(svc);
                    off.Offering = svt.offered;
                    toOffer.Add(off);
                }
            }
        }

        /// <summary>
        /// Attaches the result handler to StackArrival conversations; other conversation types are
        /// ignored.
        /// </summary>
        internal void ConnectConversation(CommConversation conversation, string resultType)
        {
            if (conversation.Type == CommConversation.ConversationType.StackArrival)
            {
                conversation.OnResultSenderTag += new CommConversation.CommConversationResultWithSenderAndTag(c_OnResultSenderTag);
            }
        }
    }
}
