/*
 * Models a block section between two boundary tracks, Left and Right. The constructor creates
 * Count interior tracks and registers them with the simulation. Direction is held in two places.
 * DirectionFlag is the direction the section currently allows, and how it reacts depends on the
 * section type: Passive and Cooperative sections switch their left and right lights, while a
 * Master section accepts a change only while unlocked. VisualDirection is the master button
 * position, and it drives DirectionFlag whenever the section is unlocked. Route and deroute events
 * on the boundary tracks, together with occupancy events on the interior tracks, feed
 * StatusChanged and the section events, and the section counts as locked while any track is
 * occupied or a route is set into it. FirstTrack and NextTrack step a train through the interior
 * tracks in order. Unload detaches every handler that the constructor attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using SimpleSignals.Comm;
using Common.Debug;
using SimpleSignals.Serialization;
using SimpleSignals.Vehicles;

namespace SimpleSignals
{
    /// <summary>
    /// A part of the model in which Sections are combined into a solid layout.
    /// </summary>
    public class Section
    {
        public enum Type { Normal, Master, Cooperative, Passive, WrongLineWorking = 5 }
        public enum Symmetry { Symmetrical, AsymmetricalLeft, AsymmetricalRight, Single }
        /// <summary>
        /// Each light is switched only by the DirectionFlag setter or by Load, and starts Off.
        /// </summary>
        public enum SectionLightState { On, Off }
        /// <summary>
        /// Only stored and exposed here; nothing in this class acts on it.
        /// </summary>
        public enum CallForTrains { Never, Leftwards, RightWards }

        private Type type;
        private int length;
        private int maxSpeed;
        private Symmetry symmetry;
        private Track left;
        private Track right;
        private string id;
        private string description;
        private Point leftLightLocation;
        private Point rightLightLocation;
        private Point buttonLocation;
        private SectionLightState leftLight;
        private SectionLightState rightLight;
        private Point trackLightLocation;
        public CallForTrains CallInForTrains
        {
            get { return callForTrains; }
            set { callForTrains = value; }
        }

        private Direction defaultDirection;
        private Direction directionFlag;
        private CallForTrains callForTrains;
        /// <summary>
        /// Starts at Left. A Master section then moves it to its default direction in the
        /// constructor.
        /// </summary>
        private Direction visualDirection = Direction.Left;
        private Simulation.Sim simulation;
        private List<Track> tracks;
        private string shortDesc;
        private CommSystem commSystem;
        public string ShortDescription { get { return this.shortDesc; } set { this.shortDesc = value; } }

        public event OnSectionDirectionLeftChange onSectionDirectionLeftChange;
        public event OnSectionDirectionRightChange onSectionDirectionRightChange;
        public event OnSectionOccupy onSectionOccupy;
        public event OnSectionDeoccupy onSectionDeoccupy;


        public event OnSectionDirectionChange onDirectionChange;
        public event OnMasterButtonChange onMasterButtonChange;


        public event OnMasterSound onMasterSound;

        /// <summary>
        /// Left and right must be non-null, because handlers are attached to them straight away.
        /// Each of the count interior tracks gets the section's length and max speed and is named
        /// from the description plus its index. For example, description "A" with count 3 gives
        /// A_0, A_1 and A_2. Each one is added to simulation.tracks and trackHashed.
        /// </summary>
        public Section(Type type, int length, int maxSpeed, int count, Symmetry symmetry, Track left, string id, Track right, string description, string shortDesc, Point leftLight, Point rightLight, Point button, Point trackLightLocation, Direction defaultDirection, OnMasterButtonChange onMasterButtonChange, Simulation.Sim simulation)
        {
            this.type = type;
            this.length = length;
            this.maxSpeed = maxSpeed;
            this.symmetry = symmetry;
            this.left = left;
            this.right = right;
            this.id = id;
            this.description = description;
            this.leftLightLocation = leftLight;
            this.rightLightLocation = rightLight;
            this.buttonLocation = button;
            this.trackLightLocation = trackLightLocation;
            this.leftLight = SectionLightState.Off;
            this.rightLight = SectionLightState.Off;
            this.shortDesc = shortDesc;
            this.simulation = simulation;
            this.left.OnDeRoute += new OnTrackDeRoute(this.t_OnDeRoute);
            this.left.OnRoute += new OnTrackRoute(this.t_OnRoute);
            this.right.OnDeRoute += new OnTrackDeRoute(this.t_OnDeRoute);
            this.right.OnRoute += new OnTrackRoute(this.t_OnRoute);
            this.tracks = new List<Track>();
            for (int i = 0; i < count; i++)
            {
                // Interior tracks have no position and no neighbour links. They are chained only
                // through FirstTrack and NextTrack.
                Track t = new Track(new Point(-1, -1), Track.Type.Interior, length, maxSpeed, null, null, this.description + "_" + i.ToString(), null, null, Direction.Neutral, null, null);

                t.IsBlockSection = true;
                t.BlockSection = this;
                t.simulation = this.simulation;
                t.OnOccupy += new OnTrackOccupy(this.track_OnOccupy);
                t.OnDeoccupy += new OnTrackOccupy(this.track_OnDeoccupy);
                t.FriendlyName = this.Description;
                this.tracks.Add(t);
                simulation.tracks.Add(t);
                simulation.trackHashed.Add(t.Description,t);
            }
            // A Passive section keeps defaultDirection at Neutral (the zero value) and gets no
            // master button handler.
            if (type != Type.Passive)
            {
                this.defaultDirection = defaultDirection;
                this.onMasterButtonChange += onMasterButtonChange;
            }

            // For Master, VisualDirection is set first, and its setter may already drive
            // DirectionFlag. DirectionFlag is then set for every type, which for Passive and
            // Cooperative also switches the initial light.
            if (this.type == Type.Master)
                this.VisualDirection = defaultDirection;
            this.DirectionFlag = defaultDirection;
        }

        /// <summary>
        /// Handlers are removed with fresh delegate instances, which works because delegates
        /// compare equal by target and method. After this call the boundary tracks and track list
        /// are null, so most members of the section throw if used.
        /// </summary>
        public void Unload()
        {
            this.left.OnDeRoute -= new OnTrackDeRoute(this.t_OnDeRoute);
            this.left.OnRoute -= new OnTrackRoute(this.t_OnRoute);
            this.right.OnDeRoute -= new OnTrackDeRoute(this.t_OnDeRoute);
            this.right.OnRoute -= new OnTrackRoute(this.t_OnRoute);
            for (int i = 0; i < this.tracks.Count; i++)
            {
                this.tracks[i].OnOccupy -= new OnTrackOccupy(this.track_OnOccupy);
                this.tracks[i].OnDeoccupy -= new OnTrackOccupy(this.track_OnDeoccupy);
            }
            if ( this.type != Type.Passive )
            {
                // Subtracting the event's own invocation list from itself removes every
                // subscriber, not only the handler given to the constructor.
                this.onMasterButtonChange -= this.onMasterButtonChange;
            }

            this.commSystem = null;
            this.description = null;
            this.left = null;
            this.right = null;
            this.shortDesc = null;
            this.simulation = null;
            this.tracks.Clear();
            this.tracks = null;
        }

        public CommSystem commsystem
        {
            get { return commSystem; }
            set { commSystem = value; }
        }

        /// <summary>
        /// Re-raises the master button change for Master sections only; other types do nothing.
        /// </summary>
        public void Update()
        {
            if (this.SectionType == Type.Master)
                this.onMasterChange(new EventArgs());
        }

        public string LockedString
        {
            get
            {
                return (this.Locked) ? "Locked" : "Unlocked";
            }
        }

        /// <summary>
        /// Counts occupancy only. Locked also counts routes set into the boundary tracks.
        /// </summary>
        public bool IsSectionOccupied
        {
            get
            {
                return this.LeftOcc || this.RightOcc || this.Occupied;
            }
        }

        public bool IsRouteSetIntoSection
        {
            get
            {
                return this.left.RouteCount > 0 || this.right.RouteCount > 0;
            }
        }

        /// <summary>
        /// The section is locked while either boundary track or any interior track is occupied, or
        /// while a route is set into either boundary track.
        /// </summary>
        public bool Locked
        {
            get
            {
                if (this.LeftOcc || this.RightOcc || this.Occupied || this.left.RouteCount > 0 || this.right.RouteCount > 0)
                {
                    return true;
                }
                return false;
            }
        }


        public Point TrackLightLocation { get { return this.trackLightLocation; } set { this.trackLightLocation = value; } }

        /// <summary>
        /// Fires only after the last interior track clears. A train spanning interior tracks 1 and
        /// 2 raises nothing when it leaves track 1, and raises the event when it leaves track 2.
        /// </summary>
        void track_OnDeoccupy(object sender, EventArgs e)
        {
            if (!this.Occupied)
            {
                this.onDeoccupy(new EventArgs());
            }
        }
        /// <summary>
        /// Unlike deoccupy, this fires for every interior track that becomes occupied, so one train
        /// can raise it several times.
        /// </summary>
        void track_OnOccupy(object sender, EventArgs e)
        {
            this.onOccupy(new EventArgs());
        }

        void t_OnDeRoute(object sender, EventArgs e)
        {
            this.StatusChanged();
        }
        void t_OnRoute(object sender, EventArgs e)
        {
            this.StatusChanged();
        }

        public Simulation.Sim Simulation { get { return simulation; } set { simulation = value; } }

        /// <summary>
        /// The current direction of the section, meaning the direction which it will allow a signal to clear and a train to come.
        /// </summary>
        public Direction DirectionFlag
        {
            get
            {
                return this.directionFlag;
            }
            // Setting Neutral first turns off wrong-line working on both boundary tracks. Passive
            // and Cooperative sections always store the value. Master sections store it only while
            // unlocked, or when the value is Neutral. Any other type leaves directionFlag
            // unchanged.
            set
            {
                if (value == Direction.Neutral)
                {
                    if (this.left.WrongLineWorkingIsActive)
                    {
                        this.left.WrongLineWorkingIsActive = false;
                    }
                    if (this.right.WrongLineWorkingIsActive)
                    {
                        this.right.WrongLineWorkingIsActive = false;
                    }

                }
                if (this.type == Type.Passive || this.type == Type.Cooperative)
                {
                    Boolean changed = false;
                    Direction previousValue = this.directionFlag;
                    // Thanks to the changed flag, at most one light is switched and one light
                    // event raised per set. For example, going from Neutral to Left turns the left
                    // light On, and going from Left to Neutral turns it Off.
                    this.directionFlag = value;
                    if (this.leftLight == SectionLightState.Off)
                    {
                        if (previousValue == Direction.Neutral || previousValue == Direction.Right)
                        {
                            if (this.directionFlag == Direction.Left && !changed)
                            {
                                this.leftLight = SectionLightState.On;
                                this.onDirectionLeftChange(new EventArgs());
                                changed = true;
                            }
                        }
                    }


                    if (this.rightLight == SectionLightState.Off)
                    {
                        if (previousValue == Direction.Neutral || previousValue == Direction.Left)
                        {
                            if (this.directionFlag == Direction.Right && !changed)
                            {
                                this.rightLight = SectionLightState.On;
                                this.onDirectionRightChange(new EventArgs());
                                changed = true;
                            }
                        }
                    }


                    if (this.leftLight == SectionLightState.On)
                    {
                        if (previousValue == Direction.Left && !changed && this.directionFlag != previousValue)
                        {
                            this.leftLight = SectionLightState.Off;
                            this.onDirectionLeftChange(new EventArgs());
                            changed = true;
                        }
                    }

                    if (this.rightLight == SectionLightState.On)
                    {
                        if (previousValue == Direction.Right && !changed && this.directionFlag != previousValue)
                        {
                            this.rightLight = SectionLightState.Off;
                            this.onDirectionRightChange(new EventArgs());
                            changed = true;
                        }
                    }
                }
                if (this.type == Type.Master)
                {
                    // A Master section raises no light events. Its change is reported through
                    // onMasterButtonChange instead.
                    if (!this.Locked)
                    {
                        this.directionFlag = value;
                        if ( simulation.Console != null )
                            this.simulation.Console.Write("Master button set to " + this.directionFlag.ToString() + ".", Severity.Debug);
                        this.onMasterChange(new EventArgs());
                    }
                    else
                    {
                        // While locked, the only change accepted is a move to Neutral, and it is
                        // ignored when the flag is already Neutral.
                        if (value == Direction.Neutral && value != this.directionFlag)
                        {
                            this.directionFlag = value;
                            if ( simulation.Console != null )
                                this.simulation.Console.Write("Master button set to " + this.directionFlag.ToString() + ".", Severity.Debug);
                            this.onMasterChange(new EventArgs());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This is the master button position. It can move even while the section is locked, and
        /// DirectionFlag follows it only when the section is unlocked.
        /// </summary>
        public Direction VisualDirection
        {
            get { return this.visualDirection; }
            internal set
            {
                // Setting the same value again raises neither the master change nor the sound
                // event.
                if (this.visualDirection != value)
                {
                    this.visualDirection = value;
                    if (!this.Locked)
                    {
                        this.DirectionFlag = value;
                    }
                    if (this.simulation.Console!=null)
                        this.simulation.Console.Write("Master button Visual Direction set to " + this.visualDirection.ToString() + ".", Severity.Debug);
                    this.onMasterChange(new EventArgs());
                    this.onMasterSoundEvent(new EventArgs());
                }
            }
        }

        public Type SectionType { get { return this.type; } set { this.type = value; } }
        public int Length { get { return this.length; } set { this.length = value; } }
        public int MaxSpeed { get { return this.maxSpeed; } set { this.maxSpeed = value; } }
        public int Count { get { return tracks.Count; } }
        public Symmetry SymmetryType { get { return this.symmetry; } set { this.symmetry = value; } }
        public Track Left { get { return this.left; } set { this.left = value; } }
        public Track Right { get { return this.right; } set { this.right = value; } }
        public string ID { get { return this.id; } set { this.id = value; } }
        public string Description { get { return this.description; } set { this.description = value; } }
        public Point LeftLightLocation { get { return this.leftLightLocation; } set { this.leftLightLocation = value; } }
        public Point RightLightLocation { get { return this.rightLightLocation; } set { this.rightLightLocation = value; } }
        public Point ButtonLocation { get { return this.buttonLocation; } set { this.buttonLocation = value; } }
        public SectionLightState LeftLight { get { return this.leftLight; } set { this.leftLight = value; } }
        public SectionLightState RightLight { get { return this.rightLight; } set { this.rightLight = value; } }

        public override string ToString()
        {
            return this.Description;
        }

        /// <summary>
        /// Looks at interior tracks only. The boundary tracks are covered by LeftOcc and RightOcc.
        /// </summary>
        public bool Occupied
        {
            get
            {
                Boolean occupied = false;
                foreach (Track t in this.tracks)
                {
                    if (t.Occupied)
                    {
                        occupied = true;
                        break;
                    }
                }
                return occupied;
            }
        }
        public List<Track> Tracks { get { return tracks; } }

        public void OccupationChanged()
        {
            this.StatusChanged();
        }

        /// <summary>
        /// While unlocked, a non-master section goes back to its default direction (Cooperative) or
        /// to Neutral once both boundary tracks' directions are Neutral. A Master section instead
        /// re-syncs its flag with its button. The master change event is raised even when the
        /// section is locked, so listeners can show the lock state.
        /// </summary>
        public void StatusChanged()
        {
            if (!this.Locked)
            {
                if (this.SectionType != Type.Master)
                {
                    if (this.Left.direction == Direction.Neutral && this.Right.direction == Direction.Neutral)
                    {
                        if ( this.SectionType == Type.Cooperative )
                            this.DirectionFlag = this.defaultDirection;
                        else
                            this.DirectionFlag = Direction.Neutral;
                    }
                }
                else
                {
                    this.DirectionFlag = this.VisualDirection;
                }
            }
            if ( this.simulation.Console != null )
                this.simulation.Console.Write("Master button " + this.LockedString + ".", Severity.Debug);
            this.onMasterChange(new EventArgs());
        }


        /// <summary>
        /// A missing boundary track counts as unoccupied.
        /// </summary>
        public Boolean LeftOcc
        {
            get
            {
                if (this.Left == null)
                {
                    return false;
                }
                else
                {
                    return this.Left.Occupied;
                }
            }
        }
        public Boolean RightOcc
        {
            get
            {
                if (this.Right == null)
                {
                    return false;
                }
                else
                {
                    return this.Right.Occupied;
                }
            }
        }

        protected virtual void onDirectionLeftChange(EventArgs e)
        {
            if (this.onSectionDirectionLeftChange != null)
            {
                this.onSectionDirectionLeftChange(this, e);
            }
        }

        protected virtual void onDirectionRightChange(EventArgs e)
        {
            if (this.onSectionDirectionRightChange != null)
            {
                this.onSectionDirectionRightChange(this, e);
            }
        }

        protected virtual void onOccupy(EventArgs e)
        {
            if (this.onSectionOccupy != null)
            {
                this.onSectionOccupy(this, e);
            }
        }

        protected virtual void onDeoccupy(EventArgs e)
        {
            if (this.onSectionDeoccupy != null)
            {
                this.onSectionDeoccupy(this, e);
            }
        }

        protected virtual void onChangeDirectionFlag(EventArgs e)
        {
            if (this.onDirectionChange != null)
            {
                this.onDirectionChange(this, e);
            }
        }

        protected virtual void onMasterChange(EventArgs e)
        {
            if (this.onMasterButtonChange != null)
            {
                this.onMasterButtonChange(this, e);
            }
        }

        protected virtual void onMasterSoundEvent(EventArgs e)
        {
            if (this.onMasterSound != null)
            {
                this.onMasterSound(this, e);
            }
        }

        /// <summary>
        /// Left flips to Right, and anything else, including Neutral, flips to Left. The logged
        /// value is the direction flag, which stays unchanged while the section is locked.
        /// </summary>
        public void AttemptFlip()
        {
            if (this.VisualDirection == Direction.Left)
            {
                this.VisualDirection = Direction.Right;
            }
            else
            {
                this.VisualDirection = Direction.Left;
            }
            if ( this.simulation.Console != null )
                this.simulation.Console.Write("Master button direction set to " + this.directionFlag.ToString() + ".", Severity.Debug);
        }
        /// <summary>
        /// Moving Right enters at tracks[0], and any other direction enters at the last track. A
        /// section with no interior tracks throws here.
        /// </summary>
        internal Track FirstTrack(Vehicles.Direction CurrentDirection)
        {
            if (CurrentDirection == Vehicles.Direction.Right)
            {
                return this.tracks[0];
            }
            else
            {
                return this.tracks[this.tracks.Count - 1];
            }
        }
        /// <summary>
        /// Example with 3 interior tracks moving Right: from Left it returns tracks[0], then
        /// tracks[1] and tracks[2], and after tracks[2] it returns Right. Moving Left runs the same
        /// path in reverse. A track not in the list has index -1, so it leads to tracks[0] moving
        /// Right, or to Left moving Left.
        /// </summary>
        internal Track NextTrack(Track track, Vehicles.Direction direction)
        {
            Track t = null;
            if (direction == Vehicles.Direction.Left)
            {
                if (track == this.Right)
                {
                    t = this.FirstTrack(direction);
                }
                else
                {
                    if ((this.Tracks.IndexOf(track) - 1) >= 0)
                    {
                        t = this.Tracks[this.Tracks.IndexOf(track) - 1];
                    }
                    else
                    {
                        t = this.Left;
                    }
                }

            }
            else
            {
                if (track == this.Left)
                {
                    t = this.FirstTrack(direction);
                }
                else
                {
                    if ((this.Tracks.IndexOf(track) + 1) < this.Tracks.Count)
                    {
                        t = this.Tracks[this.Tracks.IndexOf(track) + 1];
                    }
                    else
                    {
                        t = this.Right;
                    }
                }
            }
            return t;
        }

        /// <summary>
        /// Stores only the direction, the light states and the visual direction, keyed by
        /// description. Occupancy and type are not saved.
        /// </summary>
        internal void Save(SimLoadSave saveObj)
        {
            SimLoadSave.SectionData data = new SimLoadSave.SectionData();
            data.description = this.description;
            data.directionFlag = (int)this.DirectionFlag;
            data.leftLight = (int)this.LeftLight;
            data.rightLight = (int)this.RightLight;
            data.visualDirection = (int)this.VisualDirection;


            saveObj.sectionData.Add(data);
        }

        /// <summary>
        /// The order matters. DirectionFlag is set first and may switch lights as a side effect.
        /// The saved light states then overwrite those, and VisualDirection is applied last, which
        /// may drive DirectionFlag again if the section is unlocked. Both light events are then
        /// raised unconditionally so listeners pick up the restored state.
        /// </summary>
        internal void Load(SimLoadSave.SectionData data)
        {
            this.DirectionFlag = (Direction)data.directionFlag;
            this.LeftLight = (SectionLightState)data.leftLight;
            this.RightLight = (SectionLightState)data.rightLight;
            this.VisualDirection = (Direction)data.visualDirection;

            this.onDirectionLeftChange(new EventArgs());
            this.onDirectionRightChange(new EventArgs());
        }
    }

}
