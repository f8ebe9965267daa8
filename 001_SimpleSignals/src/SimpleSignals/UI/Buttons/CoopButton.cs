/*
 * Models a cooperation button with a position and ID, tied to a simulation whose sound manager it
 * uses. A press moves the button out of Off, raises onChange when its state really changes, asks
 * the assigned SpawnStack to cooperate, and plays a sound.
 */
using System.Collections.Generic;
using SimpleSignals.Infrastructure;
using System.Drawing;
using SimpleSignals.Simulation;

namespace SimpleSignals.UI.Buttons {
    public class CoopButton {

        public event CoopButtonChange onChange;

        public enum State { Off, Enabled, Proceed }
        private State buttonState = State.Off;
        public State ButtonState {
            get { return buttonState; }
            set {
                // onChange fires only when the new state differs from the current one, so repeated
                // assignments of the same state raise nothing.
                if (buttonState != value) {
                    buttonState = value;
                    if (onChange != null) {
                        onChange(this);
                    }
                }
            }
        }



        private Point location;

        public Point Location {
            get { return location; }
            internal set { location = value; }
        }
        private string id;

        public string ID {
            get { return id; }
            internal set { id = value; }
        }

        public CoopButton(string ID, Point location, Sim simulation) {
            this.Location = location;
            this.ID = ID;
            this.simulation = simulation;
        }

        private Sim simulation;
        private SpawnStack stack;
        public SpawnStack Stack {
            get { return stack; }
            set { stack = value; }
        }

        /// <summary>
        /// Only Off is lifted to Enabled, and Enabled or Proceed stay as they are. Stack.Cooperate
        /// still runs on every press, so Stack must be set first.
        /// </summary>
        internal void Press() {
            if (ButtonState == State.Off) {
                ButtonState = State.Enabled;
            }
            Stack.Cooperate();
            simulation.soundManager.Play("genericbutton");
        }
    }
}
