/*
 * Wraps one element of an interlocking route: either a Track, optionally with a Flank protection,
 * or a Switch together with the position the route requires of it. Callers get the element back
 * through AsTrack or AsSwitch, each returning null for the other kind, and String renders the item
 * for display.
 */
using System;
using System.Linq;
using System.Text;
using SimpleSignals.Infrastructure;

namespace SimpleSignals.Interlocking
{
    public class RouteItem
    {
        public RouteItem(Track element)
        {
            this.element = element;
            // Track items have no switch position, so RequiredState holds OutOfCorrespondence as a
            // placeholder.
            state = Switch.State.OutOfCorrespondence;
        }
        public RouteItem(Track element, Flank protection)
        {
            this.element = element;
            this.protection = protection;
            state = Switch.State.OutOfCorrespondence;
        }
        public RouteItem(Switch element, Switch.State state)
        {
            this.element = element;
            this.state = state;
        }

        ~RouteItem()
        {
            element = null;
            protection = null;
        }

        /// <summary>
        /// Typed as object so one list can hold both tracks and switches; each accessor below tests
        /// the runtime type.
        /// </summary>
        object element;
        Switch.State state;
        bool hilit;
          
	    Flank protection;
        public Flank Protection
        {
            get { return protection; }
            set { protection = value; }
        }
        #region Properties

        public bool HiLit 
        {
            get 
            {
                return hilit;
            }
            set 
            {
                if (this.hilit != value)
                {
                    this.hilit = value;
                    // Just set hilighting without informing listeners
                }
            }
        }
        public Switch.State RequiredState
        {
            get { return state; }
            set { state = value; }
        }
        /// <summary>
        /// Gives the runtime type of the wrapped element, which requires element to be non-null.
        /// </summary>
        public Type Type
        {
            get
            {
                return element.GetType();
            }
        }
        public object AsObject
        {
            get 
            {
                return element;
            }
        }
        public Track AsTrack
        {
            get
            {
                if (element is Track)
                    return element as Track;
                else
                    return null;
            }
        }
        public Switch AsSwitch
        {
            get
            {
                if (element is Switch)
                    return element as Switch;
                else
                    return null;
            }
        }

        #endregion

        /// <summary>
        /// Produces '{ Track: name }' plus an optional flank part, or '{ Switch: name   state }'.
        /// An element of any other type yields an empty string.
        /// </summary>
        public string String
        {
            get
            {

                StringBuilder sb = new StringBuilder();
                if (element is Track)
                {
                    sb.Append("{ Track: ");
                    sb.Append((element as Track).Description);
                    sb.Append(" }");
                    if(protection != null)
                        sb.Append(" {Flank: " + this.Protection.ToString() + " }");
                }
                if (element is Switch)
                {
                    sb.Append("{ Switch: ");
                    sb.Append((element as Switch).Description);
                    sb.Append("   ");
                    sb.Append(this.state.ToString());
                    sb.Append(" }");
                }

                return sb.ToString();
            }
        }
    }
}
