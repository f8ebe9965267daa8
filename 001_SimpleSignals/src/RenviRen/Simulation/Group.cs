/*
 * Holds an ID, a display name and an initially empty track list for one group, and ties every
 * group to one shared simulation; ToString shows the ID.
 */
using System.Collections.Generic;


namespace SimpleSignals.Simulation
{
    /// <summary>
    /// A group is a set of track pieces in a simulation.
    /// </summary>
    public class Group
    {
        #region Accessors

        protected string id;

        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        protected string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Static, so setting Simulation through any Group instance replaces it for every Group at
        /// once.
        /// </summary>
        protected static Sim simulation;

        public Sim Simulation
        {
            get { return simulation; }
            set { simulation = value; }
        }

        #endregion

        protected List<Track> tracks;

        public Group(string id, string name)
        {
            this.name = name;
            this.id = id;
            this.tracks = new List<Track>();
        }

        public override string ToString()
        {
            return this.ID;
        }
    }
}
