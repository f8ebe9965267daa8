/*
 * Models a two-state send button that remembers its location and the switch key links it was
 * given. Press and Release set the state to Down or Up and then raise OnDown or OnUp.
 */
using System;
using System.Drawing;
using System.Resources;
using Common.Helpers;

namespace SimpleSignals.UI.Buttons
{
    public class SendButton
    {
        /// <summary>
        /// Only stored by the constructor; switchKeys is not filled anywhere in this class.
        /// </summary>
        public string[] switchKeyLinks;
        public SwitchKey[] switchKeys;
        public State state;
        private Point location;
        private ResourceManager rm;
        private XMLTree soundTree;

        public event SendButtonDown OnDown;
        public event SendButtonUp OnUp;

        public SendButton(Point location, string[] switchKeyLinks, ResourceManager rm, XMLTree soundTree)
        {
            this.location = location;
            this.rm = rm;
            this.soundTree = soundTree;
            this.switchKeyLinks = switchKeyLinks;
            state = State.Up;
        }
        public Point Location
        {
            get { return location; }
        }
        public void Press()
        {
            // The state is updated before the event fires, so handlers reading state already see
            // Down.
            state = State.Down;
            OnSendButtonDown(new EventArgs());
        }
        public void Release()
        {
            state = State.Up;
            OnSendButtonUp(new EventArgs());
        }

        /// <summary>
        /// Virtual so a subclass can change how the press is announced. With no subscribers nothing
        /// happens.
        /// </summary>
        protected virtual void OnSendButtonDown(EventArgs e)
        {
            if (OnDown != null)
                OnDown(this, e);

        }

        protected virtual void OnSendButtonUp(EventArgs e)
        {
            if (OnUp != null)
                OnUp(this, e);

        }

        public enum State
        {
            Up,
            Down
        }
    }
}
