using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using SimpleSignals.Serialization;
using SimpleSignals.Simulation;
using SimpleSignals.Interlocking;
using System.Windows.Forms;
using SimpleSignals.Vehicles;
using System.Collections;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Resources;
using SimpleSignals.Infrastructure;
using Common.Helpers;

namespace SimpleSignals
{
    
    public class Track
    {
        public enum Type { Boundary = 0, Interior = 1, SpawnPoint = 10, CatenaryStation }
        public enum MirrorType { Normal = 0, Reverse = 1, PositionAgnostic = 2 }
        public struct Mirror
        {
            public Point location;
            public MirrorType type;
        }

        private string foulPartnerString;       // If any, which track controls this track in case of occupation with the possibility to foul
        public string FoulPartnerString
        {
            get
            {
                return foulPartnerString;
            }
            set
            {
                foulPartnerString = value;
            }
        }

        List<Switch> flanks;
        
        private List<SimpleSignals.Track.Mirror> mirrors;
        public List<SimpleSignals.Track.Mirror> Mirrors
        {
            get { return mirrors; }
        }

        private List<Flank> protections;
        public List<Flank> Protections
        {
            get { return protections; }
            set { protections = value; }
        }

        private Direction spawnDirection;

        /// <summary>
        /// True when this track belongs to an active wrong line working section, false when this track has been set up spontaneously.
        /// </summary>
        private bool isWrongLine;

        private bool spawnRequestRequired = false;

        private bool isWrongLineNeighbour;

        /// <summary>
        /// Spawn stack that this track belongs to, or is currently busy with.
        /// </summary>
        private SpawnStack memberOfStack;

        /// <summary>
        /// Left spawn stack of which this track is the designated origin point in the cascade chain.
        /// </summary>
        private SpawnStack spawnStackLeft;

        /// <summary>
        /// Right spawn stack of which this track is the designated origin point in the cascade chain.
        /// </summary>
        private SpawnStack spawnStackRight;

        private string wrongLineReserved;

        /// <summary>
        /// Contains the guid of this consist if and only if it starts somewhere on this track, reserved by a vehicle with a human driver.
        /// </summary>
        private Consist reserved;

        /// <summary>
        /// This track is part of an earthed catenary section.
        /// </summary>
        private bool catenaryEarthed;

        /// <summary>
        /// This track is part of catenary section with power.
        /// </summary>
        private bool catenaryPowered;

        /// <summary>
        /// This track has a platform linked.
        /// </summary>
        private Platform platform;

        /// <summary>
        /// This track has a tunnel or bridge linked
        /// </summary>
        private SimpleSignals.Simulation.BridgeItem bridge;

        /// <summary>
        /// Spawning is disabled in this track.
        /// </summary>
        private bool spawningDisabled;

        /// <summary>
        /// Track friendly name.
        /// This friendly name appears in realtime time schedules.
        /// </summary>
        private string friendlyName;

        // Name of the nearby or attached signal
        private string nearestSignal;

        // Catenary group object
        private CatenaryGroup catenaryGroup;

        // Miimic group object
        private VisibilityGroup visibilityGroup;

        // Block section object
        private Section blockSection;

        private Point location;
        private int length;
        private string description;
        private Signal left;
        private Signal right;
        private int occupation;
        private int maxSpeed;
        
        #region properties

        public bool HasCascadeTo(Direction direction)
        {
            if (direction == Direction.Left)
                return (this.CascadeReferenceToLeft != null);
            else if (direction == Direction.Right)
                return (this.CascadeReferenceToRight != null);
            return false;
        }

        public Track CascadeTo(Direction direction)
        {
            if (direction == Direction.Left)
                return CascadeReferenceToLeft;
            else if (direction == Direction.Right)
                return CascadeReferenceToRight;
            else
                return null;
        }

        public bool HasCascadeFrom(Direction direction)
        {
            if (direction == Direction.Left)
                return (this.CascadeReferenceFromLeft != null);
            else if (direction == Direction.Right)
                return (this.CascadeReferenceFromRight != null);
            return false;
        }

        public Track CascadeFrom(Direction direction)
        {
            if (direction == Direction.Left)
                return CascadeReferenceFromLeft;
            else if (direction == Direction.Right)
                return CascadeReferenceFromRight;
            else
                return null;
        }

        private Track crtl;  // Track this track cascades to to the left (likely a switch)
        public Track CascadeReferenceToLeft
        {
            get { return crtl; }
            set
            {
                // Crtl will be set to null when there is cascading in the other direction being done.
                // Handle the first case.
                if (value == null && crtl != null && CascadeReferenceFromRight == null && !this.Occupied)
                {
                    RouteCount = 0;
                    crtl.CascadeReferenceFromRight = null;
                }

                if (crtl != value)
                {
                    crtl = value;
                    CascadeChange(new CascadeEventArgs(CascadeEventArgs.CascadeChangeType.ToLeft));
                }
            }
        }

        private Track crtr;  // Track this track cascades to to the right (likely a switch)
        public Track CascadeReferenceToRight
        {
            get { return crtr; }
            set
            {
                if (value == null && crtr != null && CascadeReferenceFromLeft == null && !this.Occupied)
                {
                    RouteCount = 0;
                    crtr.CascadeReferenceFromLeft = null;
                }

                if (crtr != value)
                {
                    crtr = value;
                    CascadeChange(new CascadeEventArgs(CascadeEventArgs.CascadeChangeType.ToRight));
                }
            }
        }

        private Track crfl;  // Track this track cascades from the left (likely a switch)
        public Track CascadeReferenceFromLeft
        {
            get { return crfl; }
            set 
            {
                // Clearing the incoming link on a free track tears down the outgoing link as well.
                // The outgoing track's own setters then continue the teardown down the chain.
                if (value == null && !this.Occupied && CascadeReferenceToRight != null)
                {
                    RouteCount = 0;
                    CascadeReferenceToRight.CascadeReferenceFromLeft = null;
                    CascadeReferenceToRight = null;
                }

                else if ((value == null) && (this.CascadeReferenceToRight == null))
                {
                    this.RouteCount = 0;
                    if (this.HasStack && this.Stack(Direction.Right).RestrictIncoming)
                    {
                        this.Stack(Direction.Right).RouteSettingAllowed = false;
                        this.Stack(Direction.Right).Button.ButtonState = SimpleSignals.UI.Buttons.CoopButton.State.Off;
                    }
                }

                if (crfl != value)
                {
                    crfl = value;
                    CascadeChange(new CascadeEventArgs(CascadeEventArgs.CascadeChangeType.FromLeft));
                }
            }
        }

        private Track crfr;  // Track this track cascades from the right (likely a switch)
        public Track CascadeReferenceFromRight
        {
            get { return crfr; }
            set 
            {
                if (value == null && !this.Occupied && CascadeReferenceToLeft != null)
                {
                    RouteCount = 0;
                    CascadeReferenceToLeft.CascadeReferenceFromRight = null;
                    CascadeReferenceToLeft = null;
                }

                else if ((value == null) && (this.CascadeReferenceToLeft == null))
                {
                    this.RouteCount = 0;
                    if (this.HasStack && this.Stack(Direction.Left).RestrictIncoming)
                    {
                        this.Stack(Direction.Left).RouteSettingAllowed = false;
                        this.Stack(Direction.Left).Button.ButtonState = SimpleSignals.UI.Buttons.CoopButton.State.Off;
                    }
                }

                if (crfr != value)
                {
                    crfr = value;
                    CascadeChange(new CascadeEventArgs(CascadeEventArgs.CascadeChangeType.FromRight));
                }
            }
        }

        /// <summary>
        /// Direction python spawned this track from. Indicates which direction it will depart from when released.
        /// </summary>
        public Direction SpawnDirection
        {
            get { return spawnDirection; }
            set { spawnDirection = value; }
        }

        /// <summary>
        /// This track is part of an active wrong line working section: it contributes to the simulation logic.
        /// </summary>
        public bool IsWrongLine
        {
            get { return isWrongLine; }
            set { isWrongLine = value; }
        }

        /// <summary>
        /// This track is a normal spawn point that doesn't have any stacks, and that requires a request to spawnin any case.
        /// </summary>
        public bool SpawnRequestRequired
        {
            get { return spawnRequestRequired; }
            set { spawnRequestRequired = value; }
        }

        /// <summary>
        /// Actually, this might not be so much like a wrong line, as it is a normal spawn point named like a fake wrong line section.
        /// </summary>
        public bool IsWrongLineNeighbour
        {
            get { return isWrongLineNeighbour; }
            set { isWrongLineNeighbour = value; }
        }

        /// <summary>
        /// This track is part of a stack group: it indicates the right spawn point in case of a request.
        /// </summary>
        public SpawnStack MemberOfStack
        {
            get { return memberOfStack; }
            set { memberOfStack = value; }
        }

        /// <summary>
        /// This track is part of a stack group.
        /// </summary>
        public bool IsStack
        {
            get { return memberOfStack != null; }
        }

        /// <summary>
        /// Left spawn stack of which this track is the designated origin point in the cascade chain.
        /// </summary>
        public SpawnStack SpawnStackLeft
        {
            get { return spawnStackLeft; }
            set { spawnStackLeft = value; }
        }

        /// <summary>
        /// Right spawn stack of which this track is the designated origin point in the cascade chain.
        /// </summary>
        public SpawnStack SpawnStackRight
        {
            get { return spawnStackRight; }
            set { spawnStackRight = value; }
        }

        /// <summary>
        /// This track is managing a spawn stack in one or either direction.
        /// </summary>
        public bool HasStack
        {
            get { return (SpawnStackLeft != null) || (SpawnStackRight != null); }
        }

        /// <summary>
        /// Obtain a spawn stack, as seen from left or right
        /// </summary>
        /// <param name="direction">Left or Right</param>
        /// <returns>Stack object, or null when the chosen direction doesn't have a stack configured</returns>
        public SpawnStack Stack(Direction direction)
        {
            if (direction == Direction.Left)
                return SpawnStackLeft;
            else if (direction == Direction.Right)
                return SpawnStackRight;
            else
                return null;
        }

        public string WrongLineReserved
        {
            get { return wrongLineReserved; }
            set { wrongLineReserved = value; }
        }


        /// <summary>
        /// Consist requesting this track for the purpose of occupation
        /// </summary>
        public Consist Reserved
        {
            get { return reserved; }
            // Setting the same consist again does nothing. An actual change is reported to the
            // stack this track belongs to; otherwise it goes to the stack it manages, with the
            // left stack taking precedence over the right.
            internal set
            {
                if (reserved != value)
                {
                    reserved = value;

                    // In case of a stack, report changes to the stack
                    SpawnStack stack = null;
                    if (this.MemberOfStack != null)
                        stack = this.MemberOfStack;
                    else if (this.HasStack)
                    {
                        if (this.SpawnStackLeft != null)
                            stack = this.SpawnStackLeft;
                        else
                            stack = this.SpawnStackRight;
                    }
                    if (stack != null)
                    {
                        if (reserved == null)
                            stack.OnStackTrackReleased(this);
                        else
                            stack.OnStackTrackReserved(this);
                    }
                }
            }
        }

        /// <summary>
        /// Get reservation for the currently selected spawn point, if and only if not already reserved
        /// </summary>
        /// <param name="consist">Consist that we wish to reserve the spawn point for</param>
        public void GetReservation(Consist consist)
        {
            if (!this.IsReserved)
                this.Reserved = consist;
        }

        /// <summary>
        ///  Clear the reservation for the currently selected spawn point
        /// </summary>
        private void EndReservation()
        {
            this.Reserved = null;
        }

        /// <summary>
        /// This track is reserved for consist placement and will be spawned (a safe time) after the current simulation tick has finished.
        /// </summary>
        public bool IsReserved
        {
            get { return reserved != null; }
        }

        /// <summary>
        /// This track is part of a catenary section
        /// For internal use only, may be wrong if track isn't loaded
        /// </summary>
        public bool HasCatenary
        {
            get { return catenaryGroup != null; }
        }

        /// <summary>
        /// This track (as well as all tracks in its catenary section) is earthed
        /// </summary>
        public bool CatenaryEarthed
        {
            get { return catenaryEarthed; }
            // Earthing always forces CatenaryPowered false. Un-earthing recalculates power from
            // the group and needs CatenaryGroup to be set; Earth and Unearth make sure of this by
            // checking HasCatenary first.
            set
            {
                catenaryEarthed = value;

                // Earthing is a local switch, and is not influenced by tracking
                if (value == true)
                    this.CatenaryPowered = false;

                // catenaryPowered will only be not-false when the catenaryGroup is powered and this track has no earth switch set
                else
                    this.CatenaryPowered = this.CatenaryGroup.Powered;
            }
        }

        /// <summary>
        /// Status of the memoize network for power: true when the catenaryGroup is connected anywhere with true.
        /// </summary>
        public bool CatenaryPowered
        {
            get { return catenaryPowered; }
            internal set 
            { 
                // CatenaryPowered affects routing and signal / ARS behaviour. It is however not a direct property, but a memoized result.
                catenaryPowered = value;

                // Earthing is a local swtich, and is not memoized.
                if (catenaryEarthed == true)
                    catenaryPowered = false;
            }
        }

        // Aliases
        public void Earth()
        {
            if (this.HasCatenary)
                this.CatenaryEarthed = true;
        }

        public void Unearth()
        {
            if (this.HasCatenary)
                this.CatenaryEarthed = false;
        }

        public void DisableCatenary()
        {
            this.CatenaryPowered = false;
        }

        public void EnableCatenary()
        {
            this.CatenaryPowered = true;
        }

        public SimpleSignals.Platform Platform
        {
            get { return platform; }
            set { platform = value; }
        }

        public bool HasPlatform
        {
            get { return (platform != null); }
        }

        // Platform excluding TimeTableStops
        public bool IsRealPlatform
        {
            get 
            { 
                if (this.HasPlatform)
                    return (!this.Platform.IsTimeTableStop);
                else
                    return false;
            }
        }

        // Platform with TimeTableStop only
        public bool IsTimeTableStopOnly
        {
            get
            {
                if (this.HasPlatform)
                    return this.Platform.IsTimeTableStop;
                else
                    return false;
            }
        }

        public SimpleSignals.Simulation.BridgeItem Bridge
        {
            get { return bridge; }
            set { bridge = value; }
        }

        public bool HasBridge
        {
            get 
            {
                if (this.Bridge == null)
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// Spawning disabled: this Track doesn't allow spawning cars.
        /// </summary>
        public bool SpawningDisabled
        {
            get { return spawningDisabled; }
            set { spawningDisabled = value; }
        }

        /// <summary>
        /// Friendly name used in the timetable
        /// </summary>
        public string FriendlyName
        {
            get { return friendlyName; }
            set { friendlyName = value; }
        }

        /// <summary>
        /// Attached user signal
        /// </summary>
        public string NearestSignal
        {
            get { return nearestSignal; }
            set { nearestSignal = value; }
        }

        /// <summary>
        /// Catenary group reference
        /// </summary>
        public CatenaryGroup CatenaryGroup
        {
            get { return catenaryGroup; }
            set { catenaryGroup = value; }
        }

        /// <summary>
        /// Miimic group reference
        /// </summary>
        public VisibilityGroup VisibilityGroup
        {
            get { return visibilityGroup; }
            set { visibilityGroup = value; }
        }
        
        /// <summary>
        /// Spawn ID that needs to be activated when this track is released.
        /// </summary>
        private int spawnRequestID = -1;
        public int SpawnRequestID
        {
            get { return spawnRequestID; }
            set { spawnRequestID = value; }
        }

        public Section BlockSection
        {
            get { return blockSection; }
            set { blockSection = value; }
        }

        public string blockLeft = "";
        public string blockRight = "";
        public string stackLeft = "";
        public string stackRight = "";

        public override string ToString()
        {
            return this.Description;
        }

        public event OnTrackOccupationChange onOccupationChange;
        public Direction direction_;
        public Direction direction
        {
            get { return direction_; }
            // Only a real change raises onTrackDirChange. Returning to Neutral also drops the
            // route count to 0, which can fire DeRoute.
            set
            {
                if (direction_ != value)
                {
                    direction_ = value;
                    if (onTrackDirChange != null)
                        onTrackDirChange(this);
                    if (direction_ == Direction.Neutral)
                        RouteCount = 0;
                }
            }
        }
        private Type type;
        public Section sectionLeft;
        public Section sectionRight;

        public DateTime TimeSpontanuousOccupationDisappears = DateTime.MinValue;
        public DateTime TimeLampWillBeActiveAgain = DateTime.MinValue;

        private bool powered = true;
        public Sim simulation;
        public List<Switch> switches;

        public event OnTrackOccupy OnOccupy;
        public event OnTrackOccupy OnDeoccupy;
        public event OnTrackDeRoute OnDeRoute;
        public event OnTrackRoute OnRoute;
        public OnFirstTrackOccupy onFirstTrackOccupy;
        public OnNonFirstTrackOccupy onNonFirstTrackOccupy;
        public event OnTrackDirChange onTrackDirChange;
        public event OnCascadeChange onCascadeChange;

        private void CascadeChange(CascadeEventArgs args)
        {
            if (onCascadeChange != null)
                onCascadeChange(this, args);
        }

        public Direction CascadeDirection
        {
            get
            {
                Direction result = Direction.Neutral;
                // Left is checked last, so a track linked in both directions reports Left. Neutral
                // means no cascade link is set.
                if (CascadeReferenceToRight != null || CascadeReferenceFromLeft != null)
                    result = Direction.Right;
                if (CascadeReferenceToLeft != null || CascadeReferenceFromRight != null)
                    result = Direction.Left;
                return result;
            }
        }

        private bool isBlockSection;
        private int storedMaxSpeed;
        private int ratedSpeed;

        public bool IsBlockSection
        {
            get { return isBlockSection; }
            set { isBlockSection = value; }
        }

        public int RatedSpeed
        {
            get { return ratedSpeed; }
        }

        public string LinkedSwitches
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (string nr in linksToSwitches)
                    sb.Append(nr + " ");
                return sb.ToString();
            }
        }

        public SimpleSignals.Interlocking.Route route;
        public string[] linksToSwitches;
        public string[] linkstoMirrors;

        private string headedTowardsRight;
        private string headedTowardsLeft;

        private bool wongLineWorkingIsActive;

        #endregion

        #region XML handling
        public static ResourceManager rm;
        public static XMLTree soundTree;
        public static SimTimer simTimer;
        #endregion

        #region constructor, deconstructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public Track(Point location, Type type, int length, int maxSpeed, Signal left, Signal right, string description, string[] linksToSwitches, string[] linkstoMirrors, Direction spawnDirection, string headedTowardsLeft, string headedTowardsRight)
        {
            this.location = location;
            this.type = type;
            this.length = length;
            this.maxSpeed = maxSpeed;
            this.ratedSpeed = maxSpeed;
            this.storedMaxSpeed = maxSpeed;
            this.left = left;
            this.right = right;
            this.description = description;
            this.linksToSwitches = linksToSwitches;
            this.spawnDirection = spawnDirection;
            this.mirrors = new List<Mirror>();
            // The field already defaults to the enum's first value. Setting it through the
            // property here raises no event, because handlers cannot have been attached yet.
            this.direction = Direction.Neutral;
            this.occupation = 0;
            this.flanks = new List<Switch>();
            this.protections = new List<Flank>();
            this.switches = new List<Switch>();
            HeadedTowardsLeft = headedTowardsLeft;
            HeadedTowardsRight = headedTowardsRight;
        }

        public void Unload()
        {
            foreach (Switch sw in this.switches)
                sw.nonStaticChangeRealLife -= new SwitchStateRealLifeChange(this.sw_nonStaticChangeRealLife);
            this.blockLeft = null;
            this.blockRight = null;
            this.bridge = null;
            this.catenaryGroup = null;
            this.description = null;
            this.foulPartnerString = null;
            this.flanks.Clear();
            this.flanks = null;
            this.friendlyName = null;
            this.headedTowardsLeft = null;
            this.headedTowardsRight = null;
            this.left = null;
            this.leftTrack = null;
            this.linkstoMirrors = null;
            this.linksToSwitches = null;
            this.memberOfStack = null;
            this.mirrors.Clear();
            this.mirrors = null;
            this.nearestSignal = null;
            this.onFirstTrackOccupy = null;
            this.onNonFirstTrackOccupy = null;
            this.platform = null;
            this.reserved = null;
            this.right = null;
            this.rightTrack = null;
            this.route = null;
            this.sectionLeft = null;
            this.sectionRight = null;
            this.signal = null;
            this.simulation = null;
            this.spawnStackLeft = null;
            this.spawnStackRight = null;
            this.stackLeft = null;
            this.stackRight = null;
            this.switches.Clear();
            this.switches = null;
            this.visibilityGroup = null;
            this.wrongLineReserved = null;
        }
        #endregion

        #region Interlocking

        public void ClearFlankSwitches()
        {
            flanks.Clear();
        }

        public void AddFlankwitch(Switch flank)
        {
            if (!flanks.Contains(flank))
                flanks.Add(flank);
        }

        public void AddFlankwitch(Switch[] flanks)
        {
            foreach (Switch flank in flanks)
                if (!this.flanks.Contains(flank))
                    this.flanks.Add(flank);
        }

        #endregion

        #region Parameters and Status
        public Type TrackType
        {
            get { return type; }
        }

        public int MaxSpeed
        {
            get { return maxSpeed; }
            set { maxSpeed = value; }
        }

        public enum State { Default, Occupied, Edit };
        public State PanelState
        {
            get
            {
                if (!edit)
                {
                    if ((occupation > 0) || ShortCutPlaced)
                    {
                        if (!LampIsDefective) return State.Occupied;
                    }
                    return State.Default;
                }
                else
                    return State.Edit;
            }
        }

        public bool lampIsDefective = false;
        public bool LampIsDefective
        {
            get { return lampIsDefective; }
            set
            {
                lampIsDefective = value;
                // Reset timer if lamp is to be activated
                if (!lampIsDefective)
                    TimeLampWillBeActiveAgain = DateTime.MinValue;
            }
        }

        public Signal LeftSignal
        {
            get { return left; }
            set { left = value; }
        }

        public Signal RightSignal
        {
            get { return right; }
            set { right = value; }
        }

        public Point Location
        {
            get { return location; }
        }
        public int Length
        {
            get { return length; }
        }
        public string Description
        {
            get { return description; }
        }
        public void Deoccupy()
        {
            // Occupy: locked.
            simulation.LockAuxiliaryUI();

            if (occupation > 0)
            {
                occupation--;
                if (onOccupationChange != null)
                    onOccupationChange(this);
                // Route release and the deoccupy event happen only on the last decrement, and only
                // with power on. Without power the counter drops but the cascade and switch state
                // are left as they are.
                if (occupation == 0 && Powered && !Occupied)
                {
                    // Find the start signals using this track.
                    bool isTouched = false;
                    if (StartSignal != null && StartSignal.SignalAspect == SimpleSignals.Signal.VisualAspect.TurnedUpActivated)
                        isTouched = true;
                    if (StartSignal != null && StartSignal.SignalAspect == SimpleSignals.Signal.VisualAspect.TurnedDownProceed)
                        isTouched = true;

                    // Recursividy break the unbroken routes.
                    if (!isTouched)
                    {
                        // A forward cascade is cut only when nothing cascades into this track from
                        // the opposite side. Otherwise this track is in the middle of a chain that
                        // is still in use.
                        if (CascadeReferenceToRight != null && CascadeReferenceFromLeft == null)
                            CascadeReferenceToRight = null;
                        if (CascadeReferenceToLeft != null && CascadeReferenceFromRight == null)
                            CascadeReferenceToLeft = null;
                        if (this.CascadeDirection == Direction.Neutral)
                            routeCount = 0;

                        CheckLinkedSwitchesAfterDecascading();
                    }
                    CheckLinkedSwitchesAfterDeoccupation();

                    onDeocc(new EventArgs());

                    // Post-deocc fouling occupation
                    if (!string.IsNullOrEmpty(this.FoulPartnerString))
                    {
                        Track ptnr = this.simulation.TrackByDescription(this.FoulPartnerString);
                        if (ptnr != null && ptnr.Occupied)
                            ptnr.Deoccupy();
                    }
                }
            }

            // Unlocked: allow update of auxilary UI (python)
            simulation.UnlockAuxiliaryUI();
        }
        internal void CheckLinkedSwitchesAfterDecascading()
        {
            // If there is no route
            if (RouteCount == 0 && !Occupied)
            {
                // Unlocked track is not used by a route, thus switches are no longer locked by that track
                if (linksToSwitches != null)
                {
                    foreach (String nr in linksToSwitches)
                    {
                        Switch sw;

                        sw = simulation.SwitchByName(nr);
                        sw.LockedAsSwitchNotInRoute = false;

                        if (sw.CoupledWith != null)
                        {
                            // A reversed coupled switch holds its partner through PartnerLocked. A
                            // switch sharing this track with its partner holds the partner through
                            // LockedAsSwitchNotInRoute. Each case is released through its own
                            // flag.
                            if (sw.CommandedState == Switch.State.Reverse)
                            {
                                sw.CoupledWith.PartnerLocked = false;
                            }
                            else if (sw.LinkedTrack == sw.CoupledWith.LinkedTrack)
                            {
                                sw.CoupledWith.LockedAsSwitchNotInRoute = false;
                            }
                        }

                        if (sw.Route > 0)
                            sw.Route = 0;
                    }
                    // But since this has an effect on overlapping routes we need to check for that.
                    foreach (String nr in linksToSwitches)
                    {
                        Switch sw;

                        sw = simulation.SwitchByName(nr);
                        if (sw.Route == 0)
                        {
                            sw.Draw();
                        }
                        else
                        {
                            // The switch is deroutable by now, we just need to force that
                            sw.Route = 0;
                        }
                    }
                }

                // Handle batched route releases for low speed
                DoChainedRouteRevokeCheck();
            }

        }

        internal void CheckLinkedSwitchesAfterDeoccupation()
        {
            // Done: Let it draw, so the waiting will be removed, leave locks in place.
            if (!Occupied)
            {
                // reset the flags so the switches cannot be moved anymore
                // Only do this when there is no occupation anymore.
                if (linksToSwitches != null)
                {
                    foreach (String nr in linksToSwitches)
                    {
                        Switch sw;

                        sw = simulation.SwitchByName(nr);
                        sw.LinkedTrackOccupied = false;

                        if (sw.CoupledWith != null)
                        {
                            if (sw.CommandedState == Switch.State.Reverse)
                            {
                                sw.CoupledWith.PartnerLocked = false;
                            }
                            else if (sw.LinkedTrack == sw.CoupledWith.LinkedTrack)
                            {
                                sw.CoupledWith.LockedAsSwitchNotInRoute = false;
                            }
                        }

                        sw.Draw();
                    }

                    // But since this has an effect on overlapping routes we need to check for that.
                    foreach (String nr in linksToSwitches)
                    {
                        Switch sw;

                        sw = simulation.SwitchByName(nr);
                        sw.Draw();
                    }
                }
        }
        }

        private void DoChainedRouteRevokeCheck()
        {
            // After occupying a track, it may be that the next track also needs to be auto-released because there is a batch-release token.
            if (left != null && left.AttachedRoute != null && left.AttachedRoute.ChainedRoute == true && left.AttachedRoute.Items[0].AsTrack.Occupied == false)
            {
                SimpleSignals.Interlocking.Interlocking.RevokeChainedRoute(simulation, left.AttachedRoute);
            }
            if (right != null && right.AttachedRoute != null && right.AttachedRoute.ChainedRoute == true && right.AttachedRoute.Items[0].AsTrack.Occupied == false)
            {
                SimpleSignals.Interlocking.Interlocking.RevokeChainedRoute(simulation, right.AttachedRoute);
            }
        }


        /// <summary>
        /// Place a train on one or multiple connected tracks.
        /// </summary>
        public void Occupy()
        {
            if (occupation < int.MaxValue)
            {
                occupation++;

                if (onOccupationChange != null)
                    onOccupationChange(this);

                // Lock in place when we just occupied (as there are always two vehicles involved, front and rear).
                if (occupation == 1)
                {
                    if (Powered && !simulation.designing && !simulation.flanking && linksToSwitches != null)
                    {
                        foreach (String nr in linksToSwitches)
                        {
                            Switch sw;

                            sw = simulation.SwitchByName(nr);
                            sw.LinkedTrackOccupied = true;
                            sw.LockedAsSwitchNotInRoute = true;
                            if (sw.CoupledWith != null && sw.CommandedState == Switch.State.Reverse)
                            {
                                sw.CoupledWith.PartnerLocked = true;   // Lock the other switch
                            }
                        }
                    }

                    onOcc(new EventArgs());

                    // Post-occ fouling occupation
                    if (!string.IsNullOrEmpty(this.FoulPartnerString))
                    {
                        Track ptnr = this.simulation.TrackByDescription(this.FoulPartnerString);
                        if (ptnr != null && !ptnr.Occupied)
                            ptnr.Occupy();
                    }
                }
            }
        }
        
        bool shortCutPlaced;
        public bool ShortCutPlaced { get { return shortCutPlaced; } internal set { shortCutPlaced = value; } }
        public void PlaceShortCut()
        {
            ShortCutPlaced = true;
        }
        public void RemoveShortCut()
        {
            ShortCutPlaced = false;
        }

        bool possessionGiven;
        public bool PossessionGiven { get { return possessionGiven; } set { possessionGiven = value; } }
        public bool Occupied { get { return (ShortCutPlaced || occupation > 0); } }
        public Section NextSection(Direction Direction)
        {
            Section next = null;
            if (Direction == Direction.Left && sectionLeft != null) next = sectionLeft;
            if (Direction == Direction.Right && sectionRight != null) next = sectionRight;

            return next;
        }

        Track leftTrack;
        public Track Left { get { return leftTrack; } set { leftTrack = value; } }
        Track rightTrack;
        public Track Right { get { return rightTrack; } set { rightTrack = value; } }

        SimpleSignals.Vehicles.Direction routeDirection;
        SimpleSignals.Vehicles.Direction RouteDirection { get { return routeDirection; } set { routeDirection = value; } }
        public bool HasNext(SimpleSignals.Vehicles.Direction Direction)
        {
            if (Direction == SimpleSignals.Vehicles.Direction.Left) return Left != null;
            else
                return Right != null;
        }
        public Track Next(SimpleSignals.Vehicles.Direction Direction)
        {
            if (Direction == SimpleSignals.Vehicles.Direction.Left) return Left;
            else
                return Right;
        }
        public Track GetNext(SimpleSignals.Vehicles.Direction Direction, Consist consist)
        {
            Track result = null;
            SpawnStack stack = Stack(Direction == SimpleSignals.Vehicles.Direction.Left ? SimpleSignals.Direction.Left : SimpleSignals.Direction.Right);

            if (stack != null)
            {
                // In case of a stack, handle that one instead.
                result = stack.AllocatedTrack(consist);
            }

            return result;
        }
        public void SetNext(Track next, SimpleSignals.Vehicles.Direction Direction)
        {
            if (Direction == SimpleSignals.Vehicles.Direction.Right)
            {
                if (next != null)
                    next.Left = this;
                Right = next;
                RouteDirection = SimpleSignals.Vehicles.Direction.Right;
            }
            else
            {
                if (next != null)
                    next.Right = this;
                Left = next;
                RouteDirection = SimpleSignals.Vehicles.Direction.Left;
            }
        }

        private void InformStartSignal()
        {
            if (onFirstTrackOccupy != null)
            {
                onFirstTrackOccupy(StartSignal);
            }

            if (onNonFirstTrackOccupy != null)
            {
                onNonFirstTrackOccupy(this.simulation, StartSignal, this);
            }
        }
        
        private void LockLinkedSwitches()
        {
            // Now ONLY lock, right after occupation even if there are no non-static switches (so switches with only two tracks)
            // The rest will be sorted out after moving the train.

            // Don't do this while designing, or flanking, as otherwise the signal won't update, because it is locked in the python / other added route.
            if (!simulation.designing && !simulation.flanking && linksToSwitches != null)
            {
                Switch sw;
                // Lock the associated switch(es) if applicable
                foreach (String nr in linksToSwitches)
                {

                    sw = simulation.SwitchByName(nr);
                    if (sw != null)
                        sw.Route += 1;

                }
            }
        }

        public bool Edit { get { return edit; } set { edit = value; } }

        #endregion
        #region XML
        /// <summary>
        /// These overloads skip switch locking, fouling and the per-vehicle change notification.
        /// They only fire occupy or deoccupy when the counter crosses 0.
        /// </summary>
        private void Occupy(int count)
        {
            int lastOcc = occupation;
            occupation += count;

            if (lastOcc == 0)
            {
                onOcc(new EventArgs());
            }
        }
        private void Deoccupy(int count)
        {
            occupation -= count;

            if (occupation == 0)
            {
                onDeocc(new EventArgs());
            }
        }

        public Signal StartSignal { get { return signal; } set { signal = value; } }
        private Signal signal;

        protected virtual void onOcc(EventArgs e)
        {
            if (OnOccupy != null)
                OnOccupy(this, e);

            // No need to respond to track occupations when there is no power.
            if (Powered)
            {
                // Prepare for things starting
                InformStartSignal();

                if (this.sectionLeft != null) this.sectionLeft.OccupationChanged();
                if (this.sectionRight != null) this.sectionRight.OccupationChanged();


            }
        }

        protected virtual void onDeocc(EventArgs e)
        {
            if (OnDeoccupy != null)
                OnDeoccupy(this, e);

            if (RouteCount == 0)    // This should never be, but it never hurts to be sure.
                SwitchRouteDecrement();

            // Cascade decascading now handled in Track.Deoccupy()

            if (this.sectionLeft != null) this.sectionLeft.OccupationChanged();
            if (this.sectionRight != null) this.sectionRight.OccupationChanged();

            UnlockFlanks();

            if (HasNext(RouteDirection))
            {
                Track NextTrack = Next(RouteDirection);
                // A boundary track ahead that only this route used is reset to Neutral. It is
                // freed as well if it is not occupied.
                if (NextTrack.TrackType == Track.Type.Boundary && NextTrack.RouteCount == 1)
                {
                    NextTrack.direction = Direction.Neutral;

                    // cascade decascading occurs in Track.Deoccupy()

                    if (!NextTrack.Occupied)
                        NextTrack.RouteCount = 0;

                }
            }

        }

        private void UnlockFlanks()
        {
            flanks.Clear();
        }
        private void SwitchRouteDecrement()
        {
            if (linksToSwitches != null)
            {
                Switch sw;
                foreach (String nr in linksToSwitches)
                {
                    sw = simulation.SwitchByName(nr);
                }
            }
        }
        int routeCount;
        public int RouteCount
        {
            get { return routeCount; }
            set
            {
                // Only the 1-to-0 transition fires DeRoute and clears the direction, and only the
                // 0-to-1 transition fires Route and runs the stack check. A jump such as 2 to 0
                // just stores the value and fires neither event.
                if (value == 0 && routeCount == 1)
                {
                    routeCount = value;

                    // Remove direction info, required for DecrcasdeAfterDerouteThreshold function
                    this.direction = Direction.Neutral;
                    DeRoute();
                }
                else if (value == 1 && routeCount == 0)
                {
                    routeCount = value;


                    Route();
                    // When this track is part of a stack, clear that.
                    CheckStackCoopSituation();
                }
                else if (value < 0)
                    routeCount = 0;
                else
                    routeCount = value;

                // Negative values are already stored as 0 by the branch above, so this guard is
                // only a second line of defence against a negative count.
                if (routeCount < 0)
                    RouteCount = 0;

                // Always check linked switches on route count change
                CheckLinkedSwitchesAfterDecascading();

                // Reset flank protection data when there is no route
                CheckFlankProtectionsAfterDecascading();
            }
        }

        private void CheckStackCoopSituation()
        {
            // When this track is part of a stack, clear that.
            if (this.HasStack && this.RouteCount == 0)
            {
                if (this.stackLeft != null)
                {
                    if (this.Stack(Direction.Left).RestrictIncoming)
                    {
                        this.Stack(Direction.Left).Button.ButtonState = SimpleSignals.UI.Buttons.CoopButton.State.Off;
                    }
                }
                else
                {
                    if (this.Stack(Direction.Right).RestrictIncoming)
                    {
                        this.Stack(Direction.Right).Button.ButtonState = SimpleSignals.UI.Buttons.CoopButton.State.Off;
                    }
                }
            }

        }

        private void CheckFlankProtectionsAfterDecascading()
        {

            // Unlock here 
            if (this.RouteCount == 0)
            {
                for (int kk = 0; kk < this.protections.Count; kk++)
                {
                    for (int item = 0; item < this.protections[kk].Count; item++)
                    {
                        this.protections[kk][item].Item.LockedForFlank = false;
                    }
                }
                this.protections.Clear();
            }

        }

        protected virtual void DeRoute()
        {
            if (OnDeRoute != null)
                OnDeRoute(this, new EventArgs());
        }

        protected virtual void Route()
        {
            if (OnRoute != null)
                OnRoute(this, new EventArgs());
        }

        #endregion

        internal void AddLinkedSwitch(Switch sw)
        {
            this.switches.Add(sw);
            sw.nonStaticChangeRealLife += new SwitchStateRealLifeChange(sw_nonStaticChangeRealLife);
        }

        void sw_nonStaticChangeRealLife(object sender, SwitchStateChangeArgs e)
        {
            ComputeLowestLinkedSwitchSpeed();
        }

        private void ComputeLowestLinkedSwitchSpeed()
        {
            int minSpeed = Int32.MaxValue;
            foreach (Switch s in switches)
            {
                if (minSpeed > s.MaxSpeed)
                    minSpeed = s.MaxSpeed;
            }
            // The track limit is the lowest of its own configured speed and every linked switch's
            // current speed. With no switches, Int32.MaxValue falls back to the stored speed.
            this.MaxSpeed = Math.Min(minSpeed, storedMaxSpeed);
        }
        #region screen events
        bool edit;

        internal Signal Signal(SimpleSignals.Vehicles.Direction CurrentDirection)
        {
            Signal result = null;

            switch (CurrentDirection)
            {
                case SimpleSignals.Vehicles.Direction.Left:
                    result = LeftSignal;
                    break;

                case SimpleSignals.Vehicles.Direction.Right:
                    result = RightSignal;
                    break;
            }

            return result;
        }

        internal Section Section(SimpleSignals.Vehicles.Direction CurrentDirection)
        {
            Section result = null;

            switch (CurrentDirection)
            {
                case SimpleSignals.Vehicles.Direction.Left:
                    result = sectionLeft;
                    break;

                case SimpleSignals.Vehicles.Direction.Right:
                    result = sectionRight;
                    break;
            }

            return result;
        }

        #endregion

        #region loading

        internal void AddMirror(MirrorType mirrorType, int x, int y)
        {
            Mirror mirror;
            mirror = new Mirror();
            mirror.location = new Point(x, y);
            mirror.type = mirrorType;

            mirrors.Add(mirror);
        }

        internal void Save(SimLoadSave saveObj)
        {
            SimLoadSave.TrackData data;
            data = new SimLoadSave.TrackData();
            data.catenaryEarthed = catenaryEarthed;
            if (this.CatenaryGroup != null)
            {
                data.CatenaryGroup = this.CatenaryGroup.ID;
            }
            data.powered = powered;
            data.catenaryPowered = catenaryPowered;
            data.Description = Description;
            data.Direction = (int)direction;
            if (Left != null)
                data.leftTrack = Left.Description;
            if (Right != null)
                data.rightTrack = Right.Description;
            data.MaxSpeed = MaxSpeed;
            data.occupation = occupation;
            data.PossessionGiven = PossessionGiven;
            data.RatedSpeed = RatedSpeed;

            if (this.IsReserved)
                data.Reserved = this.Reserved.Guid;

            data.routeCount = routeCount;
            data.ShortCutPlaced = ShortCutPlaced;
            if (signal != null)
                data.signal = signal.Number.ToString();
            data.SpawningDisabled = this.SpawningDisabled;
            data.SpawnRequestRequired = this.SpawnRequestRequired;
            data.WrongLineWorkingIsActive = this.WrongLineWorkingIsActive;
            data.WrongLineWorkingReserved = this.WrongLineReserved;
            data.spawnRequestID = spawnRequestID;

            if (this.crtr != null)
                data.cascadeToRight = this.CascadeReferenceToRight.description;
            else
                data.cascadeToRight = string.Empty;

            if (this.crtl != null)
                data.cascadeToLeft = this.CascadeReferenceToLeft.description;
            else
                data.cascadeToLeft = string.Empty;

            if (this.crfl != null)
                data.cascadeFromLeft = this.CascadeReferenceFromLeft.description;
            else
                data.cascadeFromLeft = string.Empty;

            if (this.crfr != null)
                data.cascadeFromRight = this.CascadeReferenceFromRight.description;
            else
                data.cascadeFromRight = string.Empty;

            data.routeDirection = (int)this.routeDirection;
            data.timeSpontanuousOccupationDisappears = TimeSpontanuousOccupationDisappears;
            data.timeLampWillBeActiveAgain = TimeLampWillBeActiveAgain;

            data.lampIsDefective = this.LampIsDefective;

            data.protections = new List<string>();
            foreach (Flank flank in this.protections)
            {
                data.protections.Add(flank.Hash);
            }

            if (route != null)
                data.route = route.Hash;
            else
                data.route = "";

            saveObj.trackData.Add(data);
        }

        internal void Load(SimLoadSave.TrackData data)
        {
            this.catenaryEarthed = data.catenaryEarthed;
            if (data.CatenaryGroup != null && data.CatenaryGroup.Length > 0)
            {
                this.CatenaryGroup = simulation.catenaryGroups.Find(cg => cg.ID == data.CatenaryGroup);
            }
            powered = data.powered;
            this.catenaryPowered = data.catenaryPowered;
            direction = (Direction)data.Direction;
            if (!string.IsNullOrEmpty(data.leftTrack))
            {
                Left = simulation.TrackByDescription(data.leftTrack);
            }

            if (!string.IsNullOrEmpty(data.rightTrack))
            {
                Right = simulation.TrackByDescription(data.rightTrack);
            }

            MaxSpeed = data.MaxSpeed;
            // The fields are written directly so that no route, switch or cascade logic runs again
            // on restore. Only OnOccupy is raised, to redraw an occupied track.
            occupation = data.occupation;
            if (OnOccupy != null && occupation > 0)
                OnOccupy(this, new EventArgs());
            PossessionGiven = data.PossessionGiven;
            ratedSpeed = data.RatedSpeed;

            routeCount = data.routeCount;
            ShortCutPlaced = data.ShortCutPlaced;

            if (data.signal != null && data.signal.Length > 0)
                this.signal = simulation.SignalByNumber(Convert.ToInt32(data.signal));

            this.SpawningDisabled = data.SpawningDisabled;

            this.WrongLineWorkingIsActive = data.WrongLineWorkingIsActive;
            this.SpawnRequestRequired = data.SpawnRequestRequired;

            spawnRequestID = data.spawnRequestID;

            routeDirection = (SimpleSignals.Vehicles.Direction)data.routeDirection;
            if (!string.IsNullOrEmpty(data.route))
                this.route = simulation.routeList.WithHash(data.route);

            foreach (String hash in data.protections)
            {
                protections.Add(simulation.flankList.WithHash(hash));
            }

            TimeSpontanuousOccupationDisappears = data.timeSpontanuousOccupationDisappears;
            TimeLampWillBeActiveAgain = data.timeLampWillBeActiveAgain;
            LampIsDefective = data.lampIsDefective;

        }

        internal void Load2ndPass(SimLoadSave.TrackData data)
        {
            if (!string.IsNullOrEmpty(data.WrongLineWorkingReserved))
            {
                Consist consistWLW = simulation.consistList.WithID(data.WrongLineWorkingReserved);
                if (consistWLW != null)
                    WrongLineReserved = consistWLW.ID;
            }

            if (!string.IsNullOrEmpty(data.Reserved))
            {
                this.reserved = simulation.consistList.WithID(data.Reserved);
            }

            if (!string.IsNullOrEmpty(data.cascadeToRight))
                this.crtr = simulation.TrackByDescription(data.cascadeToRight);

            if (!string.IsNullOrEmpty(data.cascadeToLeft))
                this.crtl = simulation.TrackByDescription(data.cascadeToLeft);

            if (!string.IsNullOrEmpty(data.cascadeFromLeft))
                this.crfl = simulation.TrackByDescription(data.cascadeFromLeft);

            if (!string.IsNullOrEmpty(data.cascadeFromRight))
                this.crfr = simulation.TrackByDescription(data.cascadeFromRight);

        }
        #endregion

        #region Failure

        public bool Powered
        {
            get { return powered; }
            set { powered = value; }
        }

        internal void TriggerPowerFailure()
        {
            if (Powered)
            {
                Powered = false;
                LampIsDefective = false;
                Occupy(100);

                foreach (Switch switzelement in switches) switzelement.Route = occupation;
            }
        }

        internal void TriggerPowerResumption()
        {
            if (Powered == false)
            {
                Powered = true;
                Deoccupy(100);    // deavalanche
            }
        }
        #endregion

        public string HeadedTowardsRight
        {
            get
            {
                return this.headedTowardsRight;
            }
            set
            {
                this.headedTowardsRight = value;
            }
        }

        public string HeadedTowardsLeft
        {
            get
            {
                return this.headedTowardsLeft;
            }
            set
            {
                this.headedTowardsLeft = value;
            }
        }

        /// <summary>
        /// Is the consist headed towards the spawn point headed towards value in the definition?
        /// </summary>
        /// <param name="directionOfTravel">Direction (Left or Right) the vehicle will travel after its spawned</param>
        /// <param name="desiredHeadedTowards">the headed towards code reported by the vehicle/consist running the leve crossing or what-have-you</param>
        public bool IsHeadedCorrectDirection(SimpleSignals.Vehicles.Direction directionOfTravel, string desiredHeadedTowards)
        {
            bool isOK = false;

            // An empty wish always matches, and so does a track with no configured options for
            // that direction.
            if (String.IsNullOrEmpty(desiredHeadedTowards)) // headed towards is not mandatory, a safety trigger not requiring braking
                isOK = true;

            else
            {
                String[] options = ParseHeadedTowards(directionOfTravel);
                if (options.Length == 0)
                    isOK = true;
                else
                    foreach (String option in options)
                        if (option.Equals(desiredHeadedTowards))
                            isOK = true;
            }

            return isOK;
        }

        public string HeadedTowardsFriendly(SimpleSignals.Vehicles.Direction directionOfTravel)
        {
            string str = "";

            String[] options = ParseHeadedTowards(directionOfTravel);
            // The options are joined with ", ", so {"A","B"} becomes "A, B".
            for (int i = 0; i < options.Length; i++)
                str += options[i] + ((i + 1 < options.Length) ? ", " : "");

            return str;

        }

        /// <summary>
        /// Options are joined with '_' and empty entries are dropped. For example, "A__B" for Left
        /// yields {"A","B"}. Null fields are normalised to "" first so that Split is safe.
        /// </summary>
        private String[] ParseHeadedTowards(SimpleSignals.Vehicles.Direction directionOfTravel)
        {
            if (headedTowardsLeft == null)
                headedTowardsLeft = "";
            if (headedTowardsRight == null)
                headedTowardsRight = "";
            String[] options;
            Char[] delimiters = { '_' };
            if ((directionOfTravel == SimpleSignals.Vehicles.Direction.Left))
                options = headedTowardsLeft.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
            else
                options = headedTowardsRight.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
            return options;
        }

        public bool WrongLineWorkingIsActive
        {
            get
            {
                return wongLineWorkingIsActive;
            }
            set
            {
                this.wongLineWorkingIsActive = value;
            }
        }
    }

}
