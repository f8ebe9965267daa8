/*
 * Models one clickable panel element (neighbour, signal, track, block, call button or lamp) whose
 * ElementState changes on mouse press and release. Every real change raises onElementStateChange.
 * Lamp elements also hold a queue of CommConversation objects: queuing lights the lamp,
 * TriggerNext or HangUp terminates the head conversation and turns the lamp off, and when more are
 * waiting a target time is set. The simulation timer checks that target and relights the lamp once
 * it passes. The timer hookup is made when Simulation is assigned and removed by Unload, so
 * Simulation must be set before any queue method that touches the timer or comm system.
 */
namespace SimpleSignals.UI
{
    using Common.Helpers;
    using SimpleSignals.Comm;
    using SimpleSignals.Interlocking;
    using SimpleSignals.Simulation;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    public class Element
    {
        private Point location;
        private string name;
        private string nameB;
        private Element.ElementState state;
        private Element.ElementType type;
        private Element top;
        private Element bottom;
        private System.Windows.Forms.PictureBox picturebox;
        private Queue<CommConversation> _waitingConversations;
        private Simulation.Sim simulation;
        private int width;
        private CommConversation conversation;
        private CommConversation outgoing;
        /// <summary>
        /// DateTime.MaxValue means no relight is pending; TriggerNext and HangUp set it two seconds
        /// ahead when conversations remain.
        /// </summary>
        private DateTime target = DateTime.MaxValue;

        public System.Windows.Forms.PictureBox canvas
        {
            get
            {
                return this.picturebox;
            }
            set
            {
                this.picturebox = value;
            }
        }

        public Queue<CommConversation> waitingConversations
        {
            get
            {
                return this._waitingConversations;
            }
            set
            {
                this._waitingConversations = value;
            }
        }
        /// <summary>
        /// Zero for elements without a queue, which is every element not built as a Lamp through
        /// the first constructor.
        /// </summary>
        public int NumWaiting
        {
            get
            {
                if (this.waitingConversations != null)
                {
                    return this.waitingConversations.Count;
                }
                return 0;
            }
        }

        public Element.ElementType Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }

        /// <summary>
        /// Raises StateChange only when the value actually differs and passes the old state;
        /// assigning the current state does nothing.
        /// </summary>
        public Element.ElementState State
        {
            get
            {
                return this.state;
            }
            set
            {
                if (this.state != value)
                {
                    Element.ElementState previous = this.state;
                    this.state = value;
                    this.StateChange(new EventArgs(), previous);
                }
            }
        }

        /// <summary>
        /// Each assignment subscribes timer_onTimeChange to the new simulation's timer, so both
        /// value and its timer must be non-null.
        /// </summary>
        public Simulation.Sim Simulation
        {
            get
            {
                return this.simulation;
            }
            set
            {
                this.simulation = value;
                this.simulation.timer.onTimeChange += new TimeChange(this.timer_onTimeChange);
            }
        }

        /// <summary>
        /// Runs its branch once the simulation clock passes target. The target is reset to
        /// MaxValue, and the lamp is lit again if conversations still wait or turned off if none
        /// do. This needs a queue, and only the queue methods ever set target.
        /// </summary>
        private void timer_onTimeChange(object sender, TimeChangeEventArgs e)
        {
            if (this.target < e.Now)
            {
                this.target = DateTime.MaxValue;
                this.State = (this.waitingConversations.Count > 0) ? Element.ElementState.On : Element.ElementState.Off;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public string NameB
        {
            get
            {
                return this.nameB;
            }
            set
            {
                this.nameB = value;
            }
        }

        public Point Location
        {
            get
            {
                return this.location;
            }
            set
            {
                this.location = value;
            }
        }

        public Element Top
        {
            get
            {
                return this.top;
            }
            set
            {
                this.top = value;
            }
        }

        public Element Bottom
        {
            get
            {
                return this.bottom;
            }
            set
            {
                this.bottom = value;
            }
        }

        public int Width
        {
            get
            {
                return this.width;
            }
            set
            {
                this.width = value;
            }
        }

        /// <summary>
        /// Peeks the head of the queue without removing it; returns null when there is no queue or
        /// it is empty.
        /// </summary>
        public CommConversation Conversation
        {
            get
            {
                this.conversation = null;
                if ((this.waitingConversations != null) && (this.waitingConversations.Count > 0))
                {
                    this.conversation = this.waitingConversations.Peek();
                }
                return this.conversation;
            }
        }

        public CommConversation OutGoing
        {
            get
            {
                return this.outgoing;
            }
            set
            {
                this.outgoing = value;
            }
        }

        
        public event OnElementStateChange onElementStateChange;

        /// <summary>
        /// State is assigned before any handler can be subscribed, so construction raises no event.
        /// Only Lamp elements get a conversation queue here.
        /// </summary>
        public Element(string name, Element.ElementType type, Element.ElementState state, Point location)
        {
            this.Name = name;
            this.State = state;
            this.Location = location;
            this.Type = type;
            if (this.Type == Element.ElementType.Lamp)
            {
                this.waitingConversations = new Queue<CommConversation>();
            }
        }

        /// <summary>
        /// Creates no queue whatever the type, so the queue methods need waitingConversations
        /// assigned first.
        /// </summary>
        public Element(string name, string nameB, Element.ElementType type, Element.ElementState state, Point location)
        {
            this.Name = name;
            this.NameB = nameB;
            this.State = state;
            this.Location = location;
            this.Type = type;
        }

        /// <summary>
        /// Disposes the picture box if one was set and ignores any exception.
        /// </summary>
        ~Element()
        {
            if (this.canvas != null)
            {
                try
                {
                    this.canvas.Dispose();
                }
                catch
                {
                }
            }
            if (this.picturebox != null)
            {
                try
                {
                    this.picturebox.Dispose();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Models spring return on button release. A neighbour pressed Down with the left button
        /// returns to Neutral. A call button returns to Neutral from Down on a left release or from
        /// Up on a right release. Signal, track and block positions stay as they are after release.
        /// </summary>
        internal void Release(MouseButtons mouseButtons)
        {
            if (((this.Type == Element.ElementType.Neighbour) && (mouseButtons == MouseButtons.Left)) && (this.State == Element.ElementState.Down))
            {
                this.State = Element.ElementState.Neutral;
            }
            if (this.Type == Element.ElementType.Call)
            {
                if ((mouseButtons == MouseButtons.Left) && (this.State == Element.ElementState.Down))
                {
                    this.State = Element.ElementState.Neutral;
                }
                if ((mouseButtons == MouseButtons.Right) && (this.State == Element.ElementState.Up))
                {
                    this.State = Element.ElementState.Neutral;
                }
            }
        }

        /// <summary>
        /// For call, signal, track and block elements the buttons step through three positions.
        /// Left moves Up to Neutral to Down, right moves Down to Neutral to Up, and a press at the
        /// end position does nothing. Lamps ignore presses.
        /// </summary>
        internal void Press(MouseButtons mouseButtons)
        {
            string str;
            if (this.Type == Element.ElementType.Call)
            {
                if (mouseButtons == MouseButtons.Left)
                {
                    switch (this.State)
                    {
                        case Element.ElementState.Up:
                            this.State = Element.ElementState.Neutral;
                            break;

                        case Element.ElementState.Neutral:
                            this.State = Element.ElementState.Down;
                            break;
                    }
                }
                if (mouseButtons == MouseButtons.Right)
                {
                    switch (this.State)
                    {
                        case Element.ElementState.Neutral:
                            this.State = Element.ElementState.Up;
                            break;

                        case Element.ElementState.Down:
                            this.State = Element.ElementState.Neutral;
                            break;
                    }
                }
            }
            // Neighbours differ: left only brings Up back to Neutral and never goes to Down, and
            // right from Neutral also picks the spawn track used for calling out.
            if (this.Type == Element.ElementType.Neighbour)
            {
                if (mouseButtons == MouseButtons.Left)
                {
                    if (this.State == Element.ElementState.Up)
                    {
                        this.State = Element.ElementState.Neutral;
                    }
                }
                if (mouseButtons == MouseButtons.Right)
                {
                    switch (this.State)
                    {
                        case Element.ElementState.Neutral:
                            // The track description is built from the upper-cased name, e.g. name
                            // west gives SPAWN_WEST_0.
                            str = "SPAWN_" + this.name.ToUpper() + "_0";
                            this.simulation.SpawnTrackForCallingOut = this.simulation.TrackByDescription(str);
                            this.State = Element.ElementState.Up;
                            break;

                        case Element.ElementState.Down:
                            this.State = Element.ElementState.Neutral;
                            break;
                    }
                }
            }
            if (this.Type == Element.ElementType.Signal)
            {
                if (mouseButtons == MouseButtons.Left)
                {
                    switch (this.State)
                    {
                        case Element.ElementState.Up:
                            this.State = Element.ElementState.Neutral;
                            break;

                        case Element.ElementState.Neutral:
                            this.State = Element.ElementState.Down;
                            break;
                    }
                }
                if (mouseButtons == MouseButtons.Right)
                {
                    switch (this.State)
                    {
                        case Element.ElementState.Neutral:
                            this.State = Element.ElementState.Up;
                            break;

                        case Element.ElementState.Down:
                            this.State = Element.ElementState.Neutral;
                            break;
                    }
                }
            }
            if (this.Type == Element.ElementType.Track)
            {
                if (mouseButtons == MouseButtons.Left)
                {
                    switch (this.State)
                    {
                        case Element.ElementState.Up:
                            this.State = Element.ElementState.Neutral;
                            break;

                        case Element.ElementState.Neutral:
                            this.State = Element.ElementState.Down;
                            break;
                    }
                }
                if (mouseButtons == MouseButtons.Right)
                {
                    switch (this.State)
                    {
                        case Element.ElementState.Neutral:
                            this.State = Element.ElementState.Up;
                            break;

                        case Element.ElementState.Down:
                            this.State = Element.ElementState.Neutral;
                            break;
                    }
                }
            }
            if (this.Type == Element.ElementType.Block)
            {
                if (mouseButtons == MouseButtons.Left)
                {
                    switch (this.State)
                    {
                        case Element.ElementState.Up:
                            this.State = Element.ElementState.Neutral;
                            break;

                        case Element.ElementState.Neutral:
                            this.State = Element.ElementState.Down;
                            break;
                    }
                }
                if (mouseButtons == MouseButtons.Right)
                {
                    switch (this.State)
                    {
                        case Element.ElementState.Neutral:
                            this.State = Element.ElementState.Up;
                            break;

                        case Element.ElementState.Down:
                            this.State = Element.ElementState.Neutral;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Changes only an Off element, so Up, Down, Neutral or On are left untouched; a null
        /// element is ignored.
        /// </summary>
        private void TurnOn(Element element)
        {
            if ((element != null) && (element.State == Element.ElementState.Off))
            {
                element.State = Element.ElementState.On;
            }
        }

        /// <summary>
        /// Changes only an On element to Off; a null element is ignored.
        /// </summary>
        private void TurnOff(Element element)
        {
            if ((element != null) && (element.State == Element.ElementState.On))
            {
                element.State = Element.ElementState.Off;
            }
        }

        /// <summary>
        /// Virtual so a subclass can add behaviour; the base raises onElementStateChange with the
        /// previous state.
        /// </summary>
        protected virtual void StateChange(EventArgs e, Element.ElementState previous)
        {
            if (this.onElementStateChange != null)
            {
                this.onElementStateChange(this, e, previous);
            }
        }

        /// <summary>
        /// Lights the lamp and increments the comm system's Lit counter; requires the lamp's queue
        /// and an assigned Simulation.
        /// </summary>
        internal void QueueConversation(CommConversation conversation)
        {
            this.waitingConversations.Enqueue(conversation);
            this.State = Element.ElementState.On;
            this.simulation.commSystem.Lit++;
        }

        /// <summary>
        /// Queues without lighting the lamp or touching the Lit counter.
        /// </summary>
        internal void QueueOutGoingConversation(CommConversation conversation)
        {
            this.waitingConversations.Enqueue(conversation);
        }

        /// <summary>
        /// Terminates and removes the head conversation, turns the lamp off and unlocks the comm
        /// system. If more remain, target is set ahead by Random.Next(2, 3), which always returns 2
        /// because the upper bound is exclusive. The lamp then relights two simulation seconds
        /// later through timer_onTimeChange.
        /// </summary>
        internal void TriggerNext()
        {
            if (this.waitingConversations.Count > 0)
            {
                CommConversation conversation = this.waitingConversations.Dequeue();
                conversation.Terminate();
            }

            if (this.waitingConversations.Count > 0)
            {
                Random random = new Random();
                this.target = this.simulation.timer.Now.AddSeconds((double)random.Next(2, 3));
            }
            this.State = Element.ElementState.Off;
            CommConversation.commSystem.Unlock();
        }

        /// <summary>
        /// Performs the same steps as TriggerNext.
        /// </summary>
        internal void HangUp()
        {
            if (this.waitingConversations.Count > 0)
            {
                CommConversation conversation = this.waitingConversations.Dequeue();
                conversation.Terminate();
            }
            if (this.waitingConversations.Count > 0)
            {
                Random random = new Random();
                this.target = this.simulation.timer.Now.AddSeconds((double)random.Next(2, 3));
            }
            this.State = Element.ElementState.Off;
            CommConversation.commSystem.Unlock();
        }

        /// <summary>
        /// Ends only the head conversation, with no state change, no relight timer and no
        /// comm-system unlock.
        /// </summary>
        internal void SoftHangUp()
        {
            if (this.waitingConversations.Count > 0)
            {
                CommConversation conversation = this.waitingConversations.Dequeue();
                conversation.Terminate();
            }
        }

        /// <summary>
        /// Searches a copied array of the queue and returns true on the first conversation with
        /// that ID.
        /// </summary>
        internal bool ContainsConsistID(string consistID)
        {
            bool flag = false;
            CommConversation[] array = new CommConversation[this.waitingConversations.Count];
            this.waitingConversations.CopyTo(array, 0);
            foreach (CommConversation conversation in array)
            {
                if (conversation.ID == consistID)
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }

        /// <summary>
        /// Rebuilds the queue in the same order, dropping every conversation whose ID matches
        /// without terminating it. The field then points at a new Queue, so any reference obtained
        /// earlier from waitingConversations is left empty.
        /// </summary>
        internal void RemoveConversation(string consistID)
        {
            Queue<CommConversation> queue = new Queue<CommConversation>();
            while (this.waitingConversations.Count > 0)
            {
                CommConversation conversation = this.waitingConversations.Peek();
                if (conversation.ID != consistID)
                {
                    queue.Enqueue(this.waitingConversations.Dequeue());
                }
                else
                {
                    this.waitingConversations.Dequeue();
                }
            }
            this.waitingConversations = queue;
        }

        /// <summary>
        /// Drops references and detaches the timer handler; the removal works because a new
        /// delegate for the same method and target compares equal. Exceptions while clearing or
        /// detaching are swallowed, and the element's State is left as it was.
        /// </summary>
        public void Unload()
        {
            this.name = null;
            this.nameB = null;
            this.outgoing = null;
            this.conversation = null;
            if (this.waitingConversations != null)
            {
                try
                {
                    this.waitingConversations.Clear();
                }
                catch
                {
                }
            }
            this.bottom = null;
            this.top = null;
            if ((this.simulation != null) && (this.simulation.timer != null))
            {
                try
                {
                    this.simulation.timer.onTimeChange -= new TimeChange(this.timer_onTimeChange);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Up, Down and Neutral are button positions used by Press and Release; Off and On are lamp
        /// states set by the queue methods and the timer.
        /// </summary>
        public enum ElementState
        {
            Up,
            Down,
            Neutral,
            Off,
            On,
            Transition
        }

        public enum ElementType
        {
            Neighbour,
            Signal,
            Track,
            Block,
            Lamp,
            Call
        }

        /// <summary>
        /// Handler signature for onElementStateChange: sender is the element and PreviousState is
        /// the value before the change.
        /// </summary>
        public delegate void OnElementStateChange(object sender, EventArgs e, Element.ElementState PreviousState);
    }
}
