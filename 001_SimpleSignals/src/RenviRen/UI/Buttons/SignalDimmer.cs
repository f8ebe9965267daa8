using System.Drawing;
using SimpleSignals.UI;

namespace SimpleSignals.UI.Buttons
{
    /// <summary>
    /// Represents clickable dimmer - relay - button object
    /// </summary>
    public class SignalDimmer
    {
        private bool sounds = true;

        // PUBLIC -------------

        /// <summary>
        /// Indicates the position of the dimmer / relay - <see cref="Position"/>.
        /// </summary>
        public enum Position
        {
            /// <summary>
            /// Names in the comments are alternative labels for the two positions.
            /// </summary>
            Low,            // Neutral
            High            // Normal
        }

        // PRIVATE ------------
        private Point location;
        private Position state;

        // PROPERTIES ---------
        /// <summary>
        /// Gets or sets the location of the dimmer in pixel units.
        /// </summary>
        public Point Location
        {
            get { return location; }
            set { location = value; }
        }

        /// <summary>
        /// Gets or sets wether this is to generate sounds when changing state. 
        /// Use this to turn "off" the sound, for example when initializing.
        /// </summary>
        public bool Sounds
        {
            get { return sounds; }
            set{ sounds = value; }
        }
        
        /// <summary>
        /// Gets or sets the state of the dimmer - <see cref="Position"/>.
        /// </summary>
        public Position State
        {
            get { return state; }
            set
            {
                // The event fires only on a real change, so setting the current value is silent.
                if (state != value)
                {
                    state = value;
                    ChangeDimmer();
                }
            }
        }

        // EVENTS --------------
        /// <summary>
        /// Represents the event that is invoked whenever the dimmer changes it's state.
        /// </summary>
        public event OnDimmerChange onDimmerChange;

        // METHODS -------------
        private void ChangeDimmer()
        {
            // The Sounds flag is not read here, so the event is raised whatever its value.
            if (onDimmerChange != null)
            {
                onDimmerChange(this);
            }
        }

        /// <summary>
        /// Flips between the two positions and always raises onDimmerChange, since the state always
        /// changes.
        /// </summary>
        internal void Toggle()
        {
            if (State == Position.High)
            {
                State = Position.Low;
            }
            else
            {
                State = Position.High;
            }
        }

    }
}
