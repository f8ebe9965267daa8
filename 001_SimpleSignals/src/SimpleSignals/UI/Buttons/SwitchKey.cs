/*
 * Represents a panel key that operates a switch and, where one is configured, its coupled partner.
 * Changing State raises the Neutral, Normal or Reverse event. It then decides whether to lock and
 * command the switches through MoveSwitch and, for keys without a send button, whether to start
 * the physical movement at once through MoveSwitchRealLife; keys with a send button leave that
 * second step to SendButtonPress. Danger raises its own apply or remove event, and state changes
 * are announced through onChange. Save and Load carry the description, state, danger and disparity
 * flags through a SimLoadSave record, while SetImmediate sets the key and its switch directly.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Resources;
using SimpleSignals.Simulation;
using SimpleSignals.Serialization;
using Common.Helpers;
using Common;

namespace SimpleSignals.UI.Buttons
{
    public class SwitchKey
    {
        public PanelForm panel;

        /// <summary>
        /// When true, a State change only locks and commands the switch; the physical movement
        /// waits for SendButtonPress.
        /// </summary>
        private bool hasSendButton;
        /// <summary>
        /// Backing field for Danger; assign through the property so that the danger events fire.
        /// </summary>
        private bool danger;

        private string linkedSwitchName;
        private string description;
        private Point location;
        private Point lightLocation;
        private SwitchKeyState state;

        /// <summary>
        /// Switch object for linkedSwitchName. While it is null, State changes move nothing;
        /// SendButtonPress expects it to be set.
        /// </summary>
        private Switch linkedSwitch;

        /// <summary>
        /// Shared by all keys; both must be assigned before SwitchKeyNeutral or SwitchKeyNonNeutral
        /// is read.
        /// </summary>
        public static System.Resources.ResourceManager rm;
        public static XMLTree soundTree;

        #region Events
        public event SwitchKeyNormal onSwitchKeyNormal;
        public event SwitchKeyReverse onSwitchKeyReverse;
        public event SwitchKeyNeutral onSwitchKeyNeutral;
        public event SwitchKeyDangerApply onSwitchKeyDangerApply;
        public event SwitchKeyDangerRemove onSwitchKeyDangerRemove;
        #endregion

        /// <summary>
        /// Only stored, saved and restored in this class; nothing here reads it to decide
        /// behaviour.
        /// </summary>
        private bool offAfterDisparity;
        private bool suppressSound;

        /// <summary>
        /// Load sets this to true just before it applies the restored State; this class never
        /// clears it.
        /// </summary>
        public bool SpecialLoad;

        public bool Danger
        {
            get
            {
                return danger;
            }
            set
            {
                // Each assignment raises onChange, with SuppressSound true only for the duration
                // of that call, and then the apply or remove event, even when the value does not
                // change.
                danger = value;
                this.SuppressSound = true;
                this.OnStateChange(new EventArgs());
                this.SuppressSound = false;

                if (danger == true)
                {
                    if (this.onSwitchKeyDangerApply != null)
                    {
                        onSwitchKeyDangerApply(this);
                    }
                }
                else 
                {
                    if (this.onSwitchKeyDangerRemove != null)
                    {
                        onSwitchKeyDangerRemove(this);
                    }
                }
            }
        }

        public event OnChange onChange;
        /// <summary>
        /// Gates only the onChange raised by the State setter; Danger and SetImmediate raise
        /// onChange regardless of it.
        /// </summary>
        private bool events = true;

        /// <summary>
        /// One array shared by every key; its three entries are not filled here.
        /// </summary>
        public static Bitmap[] bmps= new Bitmap[3];

        /// <summary>
        /// LinkedSwitch starts null until it is assigned through its property, and state starts at
        /// default(SwitchKeyState).
        /// </summary>
        public SwitchKey(int x, int y, string linkedSwitchName, string description, Point lightLocation)
        {
            this.description = description;
            this.linkedSwitchName = linkedSwitchName;
            this.location = new Point(x, y);
            this.lightLocation = lightLocation;
        }

        public override string ToString()
        {
            return this.Description;
        }

        public bool Events
        {
            get
            {
                return events;
            }
            set
            {
                events = value;
            }
        }

        public bool HasSendButton
        {
            get
            {
                return hasSendButton;
            }
            set
            {
                hasSendButton = value;
            }
        }

        public SwitchKeyState State
        {
            get
            {
                return state;
            }
            set
            {
                // Assigning the current value does nothing: no events, no switch movement and no
                // onChange.
                if (value != state)
                {
                    state = value;

                    if (state == SwitchKeyState.Neutral)
                    {
                        if (this.onSwitchKeyNeutral != null)
                        {
                            onSwitchKeyNeutral(this);
                        }
                    }
                    else if (state == SwitchKeyState.Normal)
                    {
                        if (this.onSwitchKeyNormal != null)
                        {
                            onSwitchKeyNormal(this);
                        }
                    }
                    else if (this.onSwitchKeyReverse != null)
                    {
                        onSwitchKeyReverse(this);
                    }

                    if (LinkedSwitch != null)
                    {
                        // With a coupled partner, the key acts only when both switches are free
                        // (route 0 and track not occupied), when it is turning to Neutral, or when
                        // the new direction matches the switch's commanded state. For example,
                        // turning to Reverse while a route holds a switch commanded Normal moves
                        // nothing, yet the key still shows Reverse and onChange still fires.
                        if (LinkedSwitch.CoupledWith != null)
                        {
                            if (LinkedSwitch.Route == 0 && LinkedSwitch.LinkedTrackOccupied == false
                                && LinkedSwitch.CoupledWith.Route == 0 && LinkedSwitch.CoupledWith.LinkedTrackOccupied == false)
                            {
                                MoveSwitch();

                                // Keys without a send button start the physical movement at once;
                                // otherwise SendButtonPress does it later.
                                if (HasSendButton == false)
                                {
                                    MoveSwitchRealLife();
                                }
                            }
                            else if (State == SwitchKeyState.Neutral)
                            {
                                MoveSwitch();

                                if (HasSendButton == false)
                                {
                                    MoveSwitchRealLife();
                                }
                            }
                            else if (state == SwitchKeyState.Normal && LinkedSwitch.CommandedState == Switch.State.Normal)
                            {
                                MoveSwitch();

                                if (HasSendButton == false)
                                {
                                    MoveSwitchRealLife();
                                }
                            }
                            else if (state == SwitchKeyState.Reverse && LinkedSwitch.CommandedState == Switch.State.Reverse)
                            {
                                MoveSwitch();

                                if (HasSendButton == false)
                                {
                                    MoveSwitchRealLife();
                                }
                            }
                        }
                        else
                        {
                            // Without a coupled partner the move is always attempted; MoveSwitch
                            // itself does nothing if the switch is already locked.
                            MoveSwitch();

                            if (HasSendButton == false)
                            {
                                MoveSwitchRealLife();
                            }
                        }
                    }
                    if (events == true)
                    {
                        this.OnStateChange(new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// Starts the physical movement only when the key has a send button and neither the switch
        /// nor its partner is locked. LinkedSwitch must already be set, because it is read without
        /// a null check.
        /// </summary>
        public void SendButtonPress()
        {
            bool lockLogic = true;

            if (LinkedSwitch.CoupledWith != null)
            {
                if (LinkedSwitch.CoupledWith.Locked == true || LinkedSwitch.Locked == true)
                {
                    lockLogic = false;
                }
            }
            else
            {
                if (LinkedSwitch.Locked == true)
                {
                    lockLogic = false;
                }
            }

            if (lockLogic == true)
            {

                if (this.HasSendButton == true)
                {
                    this.MoveSwitchRealLife();
                }
            }
        }

        public bool OffAfterDisparity
        {
            get
            {
                return this.offAfterDisparity;
            }
            set
            {
                this.offAfterDisparity = value;
            }
        }

        /// <summary>
        /// True if either the switch or its coupled partner reports a disparity; false when no
        /// switch is linked.
        /// </summary>
        public bool Disparity
        {
            get
            {
                if (LinkedSwitch != null)
                {
                    if (LinkedSwitch.CoupledWith != null)
                    {
                        return LinkedSwitch.Disparity || LinkedSwitch.CoupledWith.Disparity;
                    }
                    else
                    {
                        return LinkedSwitch.Disparity;
                    }
                }
                else
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// Each switch is handled on its own: one that carries a route or has any occupancy is left
        /// alone, and one already in the target end state is not touched, so the partner may start
        /// moving while the main switch stays put. Neutral starts no movement.
        /// </summary>
        private void MoveSwitchRealLife()
        {
            if (state == SwitchKeyState.Normal)
            {
                if (LinkedSwitch.Route == 0 && LinkedSwitch.Occupancy == 0)
                {
                    if (LinkedSwitch.SwitchStateRealLife != Switch.State.Normal)
                    {
                        LinkedSwitch.SwitchStateRealLife = Switch.State.GoingToNormal;
                    }
                }

                if (LinkedSwitch.CoupledWith != null)
                {
                    if (LinkedSwitch.CoupledWith.Route == 0 && LinkedSwitch.CoupledWith.Occupancy == 0)
                    {
                        if (LinkedSwitch.CoupledWith.SwitchStateRealLife != Switch.State.Normal)
                        {
                            LinkedSwitch.CoupledWith.SwitchStateRealLife = Switch.State.GoingToNormal;
                        }
                    }
                }
            }

            if (state == SwitchKeyState.Reverse)
            {
                if (LinkedSwitch.Route == 0 && LinkedSwitch.Occupancy == 0)
                {
                    if (LinkedSwitch.SwitchStateRealLife != Switch.State.Reverse)
                    {
                        LinkedSwitch.SwitchStateRealLife = Switch.State.GoingToReverse;
                    }
                }

                if (LinkedSwitch.CoupledWith != null)
                {
                    if (LinkedSwitch.CoupledWith.Route == 0 && LinkedSwitch.CoupledWith.Occupancy == 0)
                    {
                        if (LinkedSwitch.CoupledWith.SwitchStateRealLife != Switch.State.Reverse)
                        {
                            LinkedSwitch.CoupledWith.SwitchStateRealLife = Switch.State.GoingToReverse;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For Normal or Reverse, the switch is locked and commanded only if it was unlocked; if
        /// the main switch is already locked, nothing happens, the partner included. The partner is
        /// commanded, with its sound suppressed, only if it is unlocked as well. Neutral releases
        /// the lock on both without any condition.
        /// </summary>
        private void MoveSwitch()
        {
            if (state == SwitchKeyState.Normal)
            {
                if (LinkedSwitch.Locked == false)
                {
                    LinkedSwitch.Locked = true;
                    LinkedSwitch.CommandedState = Switch.State.Normal;
                    if (LinkedSwitch.CoupledWith != null && LinkedSwitch.CoupledWith.Locked == false)
                    {
                        LinkedSwitch.CoupledWith.SuppressSound = true;
                        LinkedSwitch.CoupledWith.Locked = true;
                        LinkedSwitch.CoupledWith.CommandedState = Switch.State.Normal;
                        LinkedSwitch.CoupledWith.SuppressSound = false;
                    }
                }
            }

            if (state == SwitchKeyState.Reverse)
            {
                if (LinkedSwitch.Locked == false)
                {
                    LinkedSwitch.Locked = true;
                    LinkedSwitch.CommandedState = Switch.State.Reverse;

                    if (LinkedSwitch.CoupledWith != null && LinkedSwitch.CoupledWith.Locked == false)
                    {
                        LinkedSwitch.CoupledWith.SuppressSound = true;
                        LinkedSwitch.CoupledWith.Locked = true;
                        LinkedSwitch.CoupledWith.CommandedState = Switch.State.Reverse;
                        LinkedSwitch.CoupledWith.SuppressSound = false;
                    }
                }
            }

            if (state == SwitchKeyState.Neutral)
            {
                LinkedSwitch.Locked = false;
                if (LinkedSwitch.CoupledWith != null)
                {
                    LinkedSwitch.CoupledWith.Locked = false;
                }

            }
        }

        /// <summary>
        /// Its two results, "Neutral" and "NonNeutral", match the last key of the sound paths read
        /// by the two stream properties below.
        /// </summary>
        public string StateInNeutralTerms
        {
            get
            {
                if (this.state == SwitchKeyState.Neutral)
                {
                    return SwitchKeyState.Neutral.ToString();
                }
                return "NonNeutral";
            }
        }

        public Stream SwitchKeyNeutral
        {
            get
            {
                // Looks up the resource name under Sound, SwitchKey, Neutral in the sound tree and
                // opens that resource as a stream.
                return SwitchKey.rm.GetStream(SwitchKey.soundTree.GetString(new object[] { "Sound", "SwitchKey", "Neutral" }));
            }
        }

        public Stream SwitchKeyNonNeutral
        {
            get
            {
                return SwitchKey.rm.GetStream(SwitchKey.soundTree.GetString(new object[] { "Sound", "SwitchKey", "NonNeutral" }));
            }
        }

        public Point Location
        {
            get
            {
                return location;
            }
            set
            {
                location = value;
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
            
        }

        public string LinkedSwitchName
        {
            get
            {
                return linkedSwitchName;
            }
        }

        public Switch LinkedSwitch
        {
            get
            {
                return linkedSwitch;
            }
            set
            {
                linkedSwitch = value;
            }
        }

        public int LightTop
        {
            get
            {
                return lightLocation.Y; ;
            }
            set
            {
                // lightLocation is a field, so its Y can be written in place; the same assignment
                // through a Point property would not compile.
                lightLocation.Y = value;
            }
        }

        public bool SuppressSound
        {
            get
            {
                return suppressSound;
            }
            set
            {
                suppressSound = value;
            }
        }

        public int LightLeft
        {
            get
            {
                return lightLocation.X; ;
            }
            set
            {
                lightLocation.X = value;
            }
        }

        #region Events and handlers
        /// <summary>
        /// Raises onChange only when a handler is attached; it is virtual, so a subclass can hook
        /// every change notification.
        /// </summary>
        protected virtual void OnStateChange(EventArgs e)
        {
            if (onChange != null)
            {
                // Invokes OnChange
                onChange(this, e);
            }
        }
        #endregion

        /// <summary>
        /// Order matters here: Danger is applied first and raises its own events, and then
        /// SpecialLoad is set before State goes through the full setter. The restored state
        /// therefore locks and moves the switch like a key turn. If the saved state equals the
        /// current one, the setter does nothing.
        /// </summary>
        internal void Load(SimLoadSave.SwitchKeyData data)
        {
            Danger = data.Danger;
            OffAfterDisparity = data.OffAfterDisparity;

            SpecialLoad = true;
            State = (SwitchKeyState)data.state;
        }

        /// <summary>
        /// Writes one record per key, with the state stored as its integer value; Load casts that
        /// value back, so the enum values must stay stable between save and load.
        /// </summary>
        internal void Save(SimLoadSave saveObj)
        {
            SimLoadSave.SwitchKeyData item = new SimLoadSave.SwitchKeyData();
            item.description = Description;
            item.state = (int)State;
            item.Danger = Danger;
            item.OffAfterDisparity = OffAfterDisparity;
            saveObj.switchKeyData.Add(item);
        }

        /// <summary>
        /// Bypasses the State setter: it raises no Normal, Reverse or Neutral event, does no
        /// locking and ignores Events. The switch is set through its own SetImmediate, where Normal
        /// maps to Normal and every other key state maps to Reverse, and then onChange is raised
        /// once.
        /// </summary>
        internal void SetImmediate(SwitchKeyState switchKeyState)
        {
            state = switchKeyState;
            if (this.LinkedSwitch != null)
            {
                if (switchKeyState == SwitchKeyState.Normal)
                {
                    this.LinkedSwitch.SetImmediate(Switch.State.Normal);
                }
                else
                {
                    this.LinkedSwitch.SetImmediate(Switch.State.Reverse);
                }
            }
            this.OnStateChange(new EventArgs());
        }
    }
}
