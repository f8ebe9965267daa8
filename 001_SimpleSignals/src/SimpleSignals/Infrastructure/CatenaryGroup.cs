/*
 * Groups a set of tracks into one catenary section that holds power and earthing state. It applies
 * each change to every member track and raises the power-change event after a power change.
 * Behaviour depends on whether the simulation's catenary system is valid. If it is, earthing a
 * powered group asks CatenaryNetwork to trip the group's feeder. If not, the group switches its
 * own power on or off, following its supergroup and its earthed flag. Tracks are attached by
 * description through AddTrack and connectors through AddConnector, and Save and Load carry the
 * flags and the feeder, keyed by group name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;

using SimpleSignals.Simulation;
using SimpleSignals.Serialization;


namespace SimpleSignals.Infrastructure
{
    /// <summary>
    /// Composite group of tracks.
    /// </summary>
    public class CatenaryGroup : Group
    {
        #region Fields

        // Events
        private OnCatenaryEarthingChange dv;
        /// <summary>
        /// Backing delegates for the two events below; this one is invoked straight after power
        /// changes, with a null check first because it stays null until a handler is added.
        /// </summary>
        private OnCatenaryPowerChange dw;

        /// <summary>
        /// Delegate for the onEarthingChange event.
        /// This event is raised when the Earthed property of the instance changes.
        /// </summary>
        public event OnCatenaryEarthingChange onEarthingChange
        {
            // Synchronized on an instance accessor locks the whole object, so concurrent
            // subscribes and unsubscribes on one group cannot lose a handler while the delegates
            // are combined.
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                dv += value;
            }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                dv -= value;
            }
        }

        /// <summary>
        /// Delegate for the onPowerChange event.
        /// This event is raised when the Powered property of the instance changes.
        /// </summary>
        public event OnCatenaryPowerChange onPowerChange
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                dw += value;
            }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                dw -= value;
            }
        }


        /// <summary>
        /// Filled through AddConnector, which keeps each connector at most once.
        /// </summary>
        private List<CatenaryConnector> connectors;
        private string feeder;
        private Color uiColor;
        private bool visited;
        /// <summary>
        /// Read by the Earthed and Powered setters when the catenary system is not valid, so it
        /// must be set before those setters run in that mode.
        /// </summary>
        private CatenarySuperGroup superGroup;
        private bool earthed;
        private bool powered;
        /// <summary>
        /// Cached text for the Tracks property; null means it has not been built yet.
        /// </summary>
        private string trackStr;

        #endregion

        #region Properties

        public int ConnectorCount
        {
            get
            {
                return connectors.Count;
            }
        }

        public string Feeder
        {
            get
            {
                return feeder;
            }

            set
            {
                if (feeder != value)
                    feeder = value;
            }
        }

        public Color UIColor
        {
            get
            {
                return uiColor;
            }

            set
            {
                uiColor = value;
            }
        }

        public bool Visited
        {
            get
            {
                return visited;
            }

            set
            {
                visited = value;
            }
        }

        public CatenaryConnector this[int index]
        {
            get
            {
                return connectors[index];
            }
        }
        #endregion

        #region Constructor

        public CatenaryGroup(string id, string name, Color color)
            : base(id, name)
        {
            this.connectors = new List<CatenaryConnector>();

            this.UIColor = color;

            // The setting is stored as an object and unboxed to bool; when it is off the group
            // starts powered. No handler can be attached yet, so the event raised by Enable
            // reaches nobody.
            if (!(bool)Simulation.Settings["CATENARYEXPERT"])
                this.Enable();
        }
        ~CatenaryGroup()
        {
            // Runs on the finalizer thread when the group is collected; it only empties lists and
            // drops references.
            this.connectors.Clear();
            this.connectors = null;

            this.feeder = null;

            this.id = null;
            this.name = null;
            this.superGroup = null;

            this.tracks.Clear();
            this.tracks = null;

            this.trackStr = null;
        }
        #endregion

        /// <summary>
        /// Adds a track to a tracks array.
        /// </summary>
        /// <param name="groupName">Track ID/description.</param>
        public void AddTrack(string groupName)
        {
            // Throws when no track has this description; see AttachGroupAndAdd.
            this.AttachGroupAndAdd(groupName);
        }

        /// <summary>
        /// The supergroup this group belongs to.
        /// </summary>
        public CatenarySuperGroup SuperGroup
        {
            set
            {
                superGroup = value;
            }
            get
            {
                return superGroup;
            }
        }

        /// <summary>
        /// Does this group pass the tests to claim earthed
        /// status in the simulation.
        /// </summary>
        [Description("True when the group is earthed, false otherwise.")]
        [Category("Properties")]
        public bool Earthed
        {
            get
            {
                return this.earthed;
            }
            set
            {
                // The field is set before any branch below, so TriggerTrip, Earth and the
                // power-change handlers already see the new earthed value.
                earthed = value;
                if (earthed)
                {
                    // With a valid system a live group is not earthed here: the network's visited
                    // marks are cleared and the feeder is tripped instead. A dead group is earthed
                    // directly.
                    if (Group.simulation.catenarySystem.Valid)
                    {
                        if (this.Powered)
                        {
                            CatenaryNetwork.ClearVisitedGroups(Group.simulation);
                            CatenaryNetwork.TriggerTrip(Feeder, Group.simulation);
                        }
                        else
                            this.Earth();
                    }
                    else
                    {
                        // Without a valid system the group powers itself down; the Powered setter
                        // routes this to Disable, which also clears the feeder, and then its
                        // tracks are earthed.
                        this.Powered = false;
                        if (this.dw != null)
                            this.dw(this);
                        this.Earth();
                    }
                }
                else
                {
                    if (Group.simulation.catenarySystem.Valid)
                    {
                        this.UnEarth();
                    }
                    else
                    {
                        // In this mode unearthing re-powers the group only when its supergroup is
                        // powered. Because earthed is already false, the Powered setter then calls
                        // Enable. Example: supergroup powered gives an enabled group, and
                        // supergroup dead leaves it unpowered.
                        this.UnEarth();
                        if (SuperGroup.Powered)
                        {
                            this.Powered = true;
                            if (this.dw != null)
                                this.dw(this);
                        }
                    }

                }


            }
        }

        /// <summary>
        /// Does this group pass the tests to claim powered
        /// status in the simulation.
        /// </summary>
        [Category("Properties")]
        [Description("True when the group is powered, false otherwise.")]
        public bool Powered
        {
            get
            {
                return powered;
            }
            set
            {
                // With a valid system the value is stored as given and the tracks are left alone.
                // Otherwise it is only a request: power comes on only if the supergroup is powered
                // and the group is unearthed, and any other case disables the group. Example:
                // setting true on an earthed group calls Disable.
                if (Group.simulation.catenarySystem.Valid)
                {
                    powered = value;

                    if (this.dw != null)
                        this.dw(this);
                }
                else
                {
                    if (value && SuperGroup.Powered && !Earthed)
                        Enable();
                    else
                        Disable();
                }

            }
        }

        /// <summary>
        /// Attaches the named track to this group and adds it to the group's tracks.
        /// </summary>
        /// <param name="groupName"></param>
        private void AttachGroupAndAdd(string groupName)
        {
            // A failed lookup throws with the name in the message, so the bad entry in the group
            // data can be found.
            Track tk = Group.simulation.TrackByDescription(groupName);
            if (tk == null)
            {
                throw (new Exception("Error attaching catenary group to track named '" + groupName + "'.  Check the name of the track in the catenary group data."));
            }
            // Sets the track's back-reference, then unearths it and enables its catenary, whatever
            // this group's current state is.
            tk.CatenaryGroup = this;
            tracks.Add(tk);


            tk.Unearth();
            tk.EnableCatenary();
        }

        /// <summary>
        /// Earths the catenary group and all its tracks.
        /// </summary>
        public bool Earth()
        {
            // Returns true only when a powered group in a valid system triggered a feeder trip.
            // Tracks are earthed in every case before power is looked at.
            bool tripped = false;
            foreach (Track tk in this.tracks)
                tk.Earth();

            if (this.Powered)
            {
                if (this.Simulation.catenarySystem.Valid)
                {
                    CatenaryNetwork.ClearVisitedGroups(Group.simulation);
                    CatenaryNetwork.TriggerTrip(this.Feeder, this.Simulation);
                    tripped = true;
                }
                else
                {
                    // Writes the field rather than the Powered setter, so Disable is not run and
                    // the feeder is kept.
                    this.powered = false;
                    if (this.dw != null)
                        this.dw(this);
                }

            }
            // When Earth is called directly rather than from the Earthed setter, any handlers
            // raised above still saw the old earthed value.
            this.earthed = true;

            return tripped;
        }
        /// <summary>
        /// Unearths the catenary group and all its tracks.
        /// </summary>
        public void UnEarth()
        {
            // Only the tracks and the flag change; power is left as it is and no event is raised.
            foreach (Track tk in this.tracks)
                tk.Unearth();

            earthed = false;
        }

        /// <summary>
        /// Disables the catenary group and all its routines.
        /// </summary>
        public void Disable()
        {
            // Does nothing on an unpowered group, so repeated calls raise the event only on the
            // first power-down. The feeder is cleared to an empty string, not null.
            if (this.Powered)
            {
                foreach (Track tk in this.tracks)
                    tk.DisableCatenary();

                this.Feeder = "";
                powered = false;
                if (this.dw != null)
                    this.dw(this);
            }
        }

        /// <summary>
        /// Sets the group and all its routines to powered (or not).
        /// </summary>
        public void Enable()
        {
            // Mirror of Disable: does nothing when already powered, and it leaves the feeder
            // unchanged.
            if (!this.Powered)
            {
                foreach (Track tk in this.tracks)
                    tk.EnableCatenary();

                powered = true;
                if (this.dw != null)
                    this.dw(this);
            }
        }

        /// <summary>
        /// The track that make up the group.
        /// </summary>
        [Description("The list of component tracks contained within the catenary group.")]
        [Category("Components")]
        public string Tracks // This is for view purposes only.
        {
            get
            {
                // Built once on first read by joining descriptions with two spaces, trailing pair
                // included; for example, tracks A and B give "A  B  ".
                if (trackStr == null) // If not up-to-date.
                {
                    StringBuilder str = new StringBuilder();
                    foreach (Track track in this.tracks)
                    {
                        str.Append(track.Description);
                        str.Append("  ");
                    }
                    trackStr = str.ToString();
                }
                return trackStr;
            }
        }

        internal void AddConnector(CatenaryConnector connector)
        {
            // Uses the list's default equality, so ConnectorCount counts distinct connectors.
            if (this.connectors.Contains(connector) == false)
                this.connectors.Add(connector);
        }




        internal void Save(SimLoadSave saveObj)
        {
            SimLoadSave.CatenaryGroupData catgroup = new SimLoadSave.CatenaryGroupData();
            // Only the flags, the feeder and the name are stored; the name is the key Load uses to
            // find this record again.
            catgroup.earthed = this.earthed;
            catgroup.feeder = this.feeder;
            catgroup.powered = this.powered;
            catgroup.name = this.name;
            saveObj.catenaryGroupData.Add(catgroup);
        }
        internal void Load(SimLoadSave saveObj)
        {
            // Takes the first saved record with the same name and copies its fields directly,
            // bypassing the setters, so no track is updated and no event is raised.
            SimLoadSave.CatenaryGroupData catgroup = saveObj.catenaryGroupData.Find(delegate(SimLoadSave.CatenaryGroupData data) { return data.name == this.name; });
            this.earthed = catgroup.earthed;
            this.feeder = catgroup.feeder;
            this.powered = catgroup.powered;
        }
    }
}
