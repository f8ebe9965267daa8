namespace SimpleSignals.Interlocking
{
    using System.Collections.Generic;

    /// <summary>
    /// A sequence of routes that is handled as one.
    /// </summary>	
    public class SuperRoute : System.Collections.Generic.List<Route>
    {
        /// <summary>
        /// The description
        /// </summary>
        private string description = null;

        /// <summary>
        /// Gets or sets the Description.
        /// </summary>
        public string Description
        {
            // Null is accepted and stored unchanged; the constructor passes its argument straight
            // through here.
            get { return this.description; }
            set { this.description = value; }
        }

        /// <summary>
        /// Gets or sets the state whether this SuperRoute is active.
        /// SuperRoute is active if all its routes are active.
        /// </summary>
        public bool Active
        {
            get
            {
                // Starts true, so a SuperRoute with no routes reports itself active.
                bool active = true;
                foreach (Route route in this)
                {
                    if (route.Active == false)
                    {
                        active = false;
                        break;
                    }
                }
                return active;
            }
            set
            {
                // Sets or clears every route in list order, with no check that each route accepted
                // the change.
                foreach (Route route in this) route.Active = value;
            }
        }

        /// <summary>
        /// Gets the start of this superroute.
        /// </summary>
        public Signal StartSignal
        {
            get
            {
                // The list order defines the path: the first route's start signal starts the whole
                // group. Returns null when the list is empty.
                if (this.Count > 0)
                    return this[0].StartSignal;
                else
                    return null;
            }
        }

        /// <summary>
        /// Gets the end of this superroute.
        /// </summary>
        public SimpleSignals.UI.Buttons.EndButton EndSignal
        {
            get
            {
                // Returns null when the list is empty, otherwise the last route's end button.
                if (this.Count > 0)
                    return this[this.Count - 1].EndSignal;
                else
                    return null;
            }
        }

        /// <summary>
        /// Creates a Super Route
        /// </summary>
        /// <param name="description">The description</param>
        public SuperRoute(string description)
        {
            this.Description = description;
        }

    }
}
