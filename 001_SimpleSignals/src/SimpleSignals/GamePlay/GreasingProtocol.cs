/*
 * Runs a greasing tour: an ordered list of stops, each a switch with a time in minutes, walked by
 * a cursor that starts at 0. For the current stop, RequestThrow finds the phone for its switch and
 * starts a conversation asking for that switch to be thrown. The conversation's result comes back
 * through c_OnResult. A denial deactivates the tour, an indeterminate answer sets a retry target a
 * few seconds ahead, and an acknowledgement sets a target several minutes ahead on the simulation
 * clock. Stops must be added with AddSwitch before Current or RequestThrow is used. Unload drops
 * each stop's switch and then empties the list.
 */
using System;
using System.Collections.Generic;
using SimpleSignals.Comm;
using SimpleSignals.Simulation;
using Common.Helpers;
using System.Windows.Forms;

namespace SimpleSignals.GamePlay
{
    public class GreasingTour
    {
 
        private string name;
        public List<GreasingItem> tour;
        public DateTime startTime;
        private bool active;
        private int index;
        private Sim simulation;

        public LocalizationAgent Loc
        {
            get { return this.simulation.Loc; }
        }

        public GreasingItem this[int i]
        {
            get
            {
                return this.tour[i];
            }
        }

        public int Count
        {
            get
            {
                return this.tour.Count;
            }
        }
        /// <summary>
        /// MaxValue serves as the "not yet set" value. c_OnResult moves CallTimeTarget, but
        /// WalkingTimeTarget is not assigned anywhere in this class.
        /// </summary>
        public DateTime WalkingTimeTarget = DateTime.MaxValue;
        public DateTime CallTimeTarget = DateTime.MaxValue;

        public string Name { get { return name; } }
        public DateTime StartTime { get { return startTime; } internal set { startTime = value; } }
        public bool Active { get { return active; } set { active = value; } }

        public int Index { get { return index; } set { index = value; } }
        public GreasingTour(string name, Sim simulation)
        {
            this.name = name;
            this.tour = new List<GreasingItem>();
            this.Index = 0;
            this.simulation = simulation;
        }

        /// <summary>
        /// Each item's switch reference is cleared before the list is emptied, so an item still
        /// held elsewhere no longer points at a switch.
        /// </summary>
        internal void Unload()
        {
            foreach ( GreasingItem item in this.tour )
            {
                item.Sw = null;
            }
            this.tour.Clear();
        }
        public void SetStartTime(DateTime dateTime)
        {
            this.StartTime = dateTime;
        }
        public void AddSwitch(Switch sw, int time)
        {
            GreasingItem item = new GreasingItem(time, sw);
            this.tour.Add(item);
        }
        public override string ToString()
        {
            return this.Name;
        }

        public GreasingItem Current
        {
            get
            {
                // There is no bounds check, so an empty tour, or an Index set out of range through
                // the public setter, throws ArgumentOutOfRangeException.
                return this.tour[this.index];
            }
        }

        /// <summary>
        /// Stops at the last item instead of wrapping. With 3 items, repeated calls move Index
        /// through 0, 1, 2 and then leave it at 2.
        /// </summary>
        internal void Next()
        {
            if (this.HasNext())
            {
                this.Index++;
            }
        }

        internal bool HasNext()
        {
            return (this.Index + 1) < this.tour.Count;
        }

        internal void RequestThrow()
        {
            // The phone returned for the switch is also used as a signal name when the message
            // text is built below.
            string phoneToDial = this.simulation.TranslateSwitchToPhone(this.Current.Sw);
            string msg = " ";
            // Any exception from the signal lookup or from reading its Description is swallowed,
            // and the message stays a single space.
            try
            {
                msg = Loc.Get(70u, "Signal") + " " + this.simulation.SignalByName(phoneToDial).Description;
            }
            catch
            { }
            CommConversation conv = new CommConversation( this, CommConversation.ConversationType.WorkerRequestsSwitchThrown, Loc.Get(96u, "Switch Greaser") , msg, simulation);
            // Substitution values for THISBOX and SWITCH are handed to the conversation alongside
            // the message.
            conv.macros = new Dictionary<string, string>();
            conv.macros.Add("THISBOX", this.simulation.ThisBox);
            conv.macros.Add("SWITCH", this.Current.Sw.FriendlyName);
            // The handler is attached before Call, so it is in place whenever the conversation
            // reports its result.
            conv.OnResult += new CommConversation.CommConversationResult(this.c_OnResult);
            conv.Call(phoneToDial, CommSystem.Transceivers.Signal, CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// Only Deny, Indeterminate and Ack are handled. Deny stops the tour but leaves
        /// CallTimeTarget as it was. The two random delays are measured from the simulation timer,
        /// not from the wall clock: 5 to 20 seconds for a retry, and 240 to 360 seconds after an
        /// acknowledgement.
        /// </summary>
        void c_OnResult(CommConversation.CommResult result)
        {
            if (result == CommConversation.CommResult.Deny)
            {
                this.Active = false;
            }
            if ( result == CommConversation.CommResult.Indeterminate )
            {
                RandomProvider r = new RandomProvider();
                CallTimeTarget = simulation.timer.Now.AddSeconds(r.Range(5, 20));
            }
            if (result == CommConversation.CommResult.Ack)
            {
                RandomProvider r = new RandomProvider();
                CallTimeTarget = simulation.timer.Now.AddSeconds(r.Range(4 * 60, 6 * 60));
            }
        }

        /// <summary>
        /// Lets a conversation created elsewhere feed its result into the same handler that
        /// RequestThrow uses.
        /// </summary>
        internal void ConnectConversation(CommConversation conversation,string resultType)
        {
            conversation.OnResult += new CommConversation.CommConversationResult(this.c_OnResult);
        }
    }

    /// <summary>
    /// One stop of a tour: the switch to grease and its time in minutes.
    /// </summary>
    public class GreasingItem
    {

        private int time;
        private Switch sw;

        public Switch Sw
        {
            get { return sw; }
            set { sw = value; }
        }

        public int Time
        {
            get { return time; }
            set { time = value; }
        }

        public GreasingItem ( int time, Switch sw )
        {
            this.Time = time;
            this.Sw = sw;
        }

        public void Unload()
        {
            this.sw = null;
        }

        public override string ToString()
        {
            // Produces text such as "<switch>  @  5 min". It needs Sw to be non-null, so it cannot
            // be used after Unload has cleared the switch.
            return this.Sw.ToString() + "  @  " + this.Time.ToString() + " min";
        }
    }
}
