using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Resources;
using System.IO;
using SimpleSignals.Simulation;
using SimpleSignals.UI;
using SimpleSignals.Interlocking;
using Common.Helpers;
using SimpleSignals.Serialization;

namespace SimpleSignals
{
    /// <summary>
    /// Represents a railway signal.
    /// </summary>
    public class Signal
    {
#region initialisation
        /// <summary>
        /// Described how the signal should be shown when the route it leads onto is set (or for permissive signals, if the track beyond is clear and pointing towards it).
        /// </summary>
        public enum VisualAspect
        {
            /// <summary>
            /// Default for a standard signal at red.
            /// </summary>
            Normal,
            /// <summary>
            /// Default for a depecited/out of use signal at red.
            /// </summary>
            Activated,
            /// <summary>
            /// A standard green aspect when a route is set or a signal is depicted as clear in a siding.
            /// </summary>
            Proceed,
            /// <summary>
            /// A standard downwards position when a route is set or a signal is depicted at a suitable position.
            /// </summary>
            TurnedDown,
            /// <summary>
            /// A downwards position once the route has been set.
            /// </summary>
            TurnedDownActivated,
            /// <summary>
            /// A downwards position with a green, split, or doubangeretc. aspect once the route has been set.
            /// </summary>
            TurnedDownProceed,
            /// <summary>
            /// A standard upwards position when a route is set or a signal is depicted at a suitable position.
            /// </summary>
            TurnedUp,
            /// <summary>
            /// An upwards position with a green, split, or doubanger etc. aspect once the route has been set.
            /// </summary>
            TurnedUpProceed,
            /// <summary>
            /// A upwards position once the route has been set.
            /// </summary>
            TurnedUpActivated
        }

        /// <summary>
        /// Defines the direction and orientation of a signal.
        /// </summary>
        public enum SignalType
        {
            Right,
            Left,
            RightUp,
            RightDown,
            LeftUp,
            LeftDown,
            RightUpUp,
            RightDownDown,
            LeftUpUp,
            LeftDownDown,
            LeftVerticalDown,
            RightVerticalUp,
            Right45Up,
            Right45Down,
            Left45Up,
            Left45Down,
            LeftverticalUp
        }

        private bool isPermissive;
        private bool delaySignalToProceed = false;
        private int milliSecondsToDelay = 0;
        private int defaultMilliSecondsToDelay;
        private List<Track> permissiveTracks;
        private int distanceFromSignalBox;
        public DangerLabel label;
        private List<Signal> heavyTriggers;
        public DangerLabel.OrientationType labelOrientation;        
        
        public Sim simulation;
        private Track firstTrack;
        private Track startTrack;
        DateTime timeToProceed = DateTime.MinValue;
        private readonly Point location;
        private readonly int number;
        private string description;
        private readonly SignalType type;
        private readonly bool allowup;
        private readonly bool allowDown = true;
        private VisualAspect visualaspect;
        private bool powered = true;         
        private bool canSeeHeadedTowards;
        private string headedTowards;
        private bool enabledForProceed;
        private ResourceManager rm;
        private XMLTree soundTree;
        private double visibleAt;

        /// <summary>
        /// If the signal is permissive (i.e. a 'clear' or 'green' aspect) whilst track ahead is clear.
        /// </summary>
        public bool IsPermissive
        {
            get { return isPermissive; }
            set { isPermissive = value; }
        }

        /// <summary>
        /// Used to get and set the time to proceed when the signal is delaying.
        /// </summary>
        public DateTime TimeToProceed
        {
            get { return timeToProceed; }
            set { timeToProceed = value; }
        }

        private int maxAllowedSpeedAtSignal;

#region Events
        /// <summary>
        /// Called when the signal is pressed by the user (i.e. they intend on requesting whether a route can be set).
        /// </summary>
        public event OnPress OnPress;
        /// <summary>
        /// Called when the signal is pulled by the user (i.e. they intend on requesting whether a route can be revoked).
        /// </summary>
        public event OnPull OnPull;

        /// <summary>
        /// Called when the signal, with multiple aspects, is turned into its upwards position (i.e. its highest position).
        /// </summary>
        public event OnTurnUp OnTurnUp;
        /// <summary>
        /// Called when the signal, with multiple aspects, is turned into its downwards position (i.e. its lowest position).
        /// </summary>
        public event OnTurnDown OnTurnDown;
        /// <summary>
        /// Called when the signal, with multiple aspects, is turned to normal (i.e. zero degrees tilt).
        /// </summary>
        public event OnTurnNormal OnTurnNormal;

        /// <summary>
        /// Called when the signal, with multiple aspects, is turned into its downwards position (i.e. its lowest position) with a proceed aspect now displayed.
        /// </summary>
        public event OnTurnDownProceed OnTurnDownProceed;
        /// <summary>
        /// Called when the signal, with multiple aspects, is turned into its upwards position (i.e. its highest position) with a proceed aspect now displayed.
        /// </summary>
        public event OnTurnUpProceed OnTurnUpProceed;
        /// <summary>
        /// Called when the signal now allows a proceed aspect.
        /// </summary>
        public event OnProceed OnProceed;

        /// <summary>
        /// Called when the signal, with multiple aspects, is turned into its downwards position (i.e. its lowest position) with a non-proceed aspect now displayed.
        /// </summary>
        public event OnNormalDown OnTurnDownNormal;
        /// <summary>
        /// Called when the signal, with multiple aspects, is turned into its upwards position (i.e. its highest position) with a non-proceed aspect now displayed.
        /// </summary>
        public event OnNormalUp OnTurnUpNormal;
        /// <summary>
        /// Called when signal is set into its normal aspect.
        /// </summary>
        public event OnNormal OnNormal;

        /// <summary>
        /// Called when the signal is displaying an 'activated' aspect.
        /// </summary>
        public event OnActivated OnActivated;
        /// <summary>
        /// Called when the signal is no longer displaying an 'activated' aspect.
        /// </summary>
        public event OnStop OnStop;

        /// <summary>
        /// Called when the signal now shows a warning via a danger label (i.e. for the approach to a red signal).
        /// </summary>
        public event OnWarningChange onWarningChange;

        public event OnDeserializeSignal onDeserializeSignal;
        public event LogAspectChange onLogAspectChange;
#endregion

        /// <summary>
        /// Do the signal aspect changing code
        /// </summary>
        public bool DelaySignalToProceed
        {
            get { return delaySignalToProceed; }
            set { delaySignalToProceed = value; }
        }

        /// <summary>
        /// Signal delay, in milliseconds
        /// </summary>
        public int MilliSecondsToDelay
        {
            get { return milliSecondsToDelay; }
            set { milliSecondsToDelay = value; }
        }

        /// <summary>
        /// Default Signal delay, in milliseconds
        /// </summary>
        public int DefaultMilliSecondsToDelay
        {
            get { return defaultMilliSecondsToDelay; }
            internal set { defaultMilliSecondsToDelay = value; }
        }

        /// <summary>
        /// If the signal is permissive, the tracks which are visible and should be safety checked.
        /// </summary>
        private List<Track> PermissiveTracks
        {
            get
            {
                if (permissiveTracks == null)
                    permissiveTracks = new List<Track>();
                return permissiveTracks;
            }
        }

        public int DistanceFromSignalBox
        {
            get { return distanceFromSignalBox; }
            set 
            {
                // Negative distances are stored as int.MaxValue rather than rejected.
                if (value >= 0)
                    distanceFromSignalBox = value;
                else
                    distanceFromSignalBox = int.MaxValue;
            }
        }

        /// <summary>
        /// If the signal is permissive, adds a track to the list of tracks which need safety checking to the one in question.
        /// </summary>
        /// <param name="track">The new track to add to the above list.</param>
        public void AddPermissiveTrack(Track track)
        {
            if (!PermissiveTracks.Contains(track))
                PermissiveTracks.Add(track);
        }

        public bool HasDangerLabel()
        {
            return !(label == null);
        }

        private List<Signal> HeavyTriggers
        {
            get { return heavyTriggers; }
        }

        public void AddHeavyTrigger(Signal trigger)
        {
            if(heavyTriggers == null)
                heavyTriggers = new List<Signal>();
            if (!HeavyTriggers.Contains(trigger))
                HeavyTriggers.Add(trigger);
        }

        public bool HeavySignActive
        {
            get
            {
                bool retBool = false;
                if (HeavyTriggers != null)
                {
                    foreach (Signal sig in HeavyTriggers)
                    {
                        if (sig.IsDriverShouldExpectStop)
                        {
                            retBool = true;
                            break;
                        }
                    }
                }
                return retBool;
            }
        }

        public bool HasHeavySign
        {
            get { return (HeavyTriggers != null && HeavyTriggers.Count > 0) ? true : false; }
        }

        public Track FirstTrack
        {
            get { return firstTrack; }
            set { firstTrack = value; }
        }

        public Track StartTrack
        {
            get { return startTrack; }
            set { startTrack = value; }
        }

        public bool CanSeeHeadedTowards
        {
            get { return canSeeHeadedTowards; }
            set { canSeeHeadedTowards = value; }
        }

        public string HeadedTowards
        {
            get { return headedTowards; }
            set { headedTowards = value; }
        }

        public bool IsHeadedCorrectDirection(string desiredHeadedTowards)
        {
            bool retVal = false;
            // A null or empty request matches any signal, and so does a signal with no
            // destinations set.
            if (string.IsNullOrEmpty(desiredHeadedTowards))
                retVal = true;
            else
            {
                string[] splitStops = ParseHeadedTowards();
                if (splitStops.Length == 0)
                    retVal = true;
                else
                {
                    foreach (string s in splitStops)
                    {
                        if (s.Equals(desiredHeadedTowards))
                            retVal = true;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Joins the underscore-separated destinations with ", "; for example "A_B_C" becomes "A,
        /// B, C".
        /// </summary>
        public string HeadedTowardsFriendly()
        {
            string retString = "";
            string[] splitStops = ParseHeadedTowards();
            if (splitStops.Length == 1)
                retString = splitStops[0];
            else
            {
                for (int i = 0; i < splitStops.Length; i++)
                {
                    if (i + 1 < splitStops.Length)
                        retString = retString + splitStops[i] + ((i + 1 < splitStops.Length) ? ", " : "");
                    else
                        retString += splitStops[i];
                }
            }
            return retString;
        }

        private string[] ParseHeadedTowards()
        {
            char[] splitCharacter = {'_'};
            // Replaces a null field with an empty string as a side effect, so reading destinations
            // never leaves headedTowards null.
            if (headedTowards == null) headedTowards = "";
            return headedTowards.Split(splitCharacter, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// The maximum angle at which you can see the signal - it is not visible outside of this.
        /// </summary>
        public double VisibleAt
        {
            get { return visibleAt; }
            set { visibleAt = value; }
        }

        public int MaxAllowedSpeedAtSignal
        {
            get { return maxAllowedSpeedAtSignal; }
            set { maxAllowedSpeedAtSignal = value; }
        }


        /// <summary>
        /// Initialises a new signal.
        /// </summary>
        /// <param name="number">Number for indexing (currently unused).</param>
        /// <param name="location">Location of the ground signal (if ground).</param>
        /// <param name="type">Type of signal.</param>
        /// <param name="allowUp">If upwards position possible.</param>
        /// <param name="allowDown">If downwards position is possible.</param>
        /// <param name="description">A human-readable name for the signal.</param>
        /// <param name="labelOrientation">If the signal should have a left or right label for a heavy sign.</param>
        /// <param name="VisibleAt">The max angle a driver can see the signal at.</param>
        /// <param name="canSeeHeadedTowards">If the signal can display 'is headed towards' signs by placing a board near the track.</param>
        /// <param name="rm">Resource file for accessing sound filenames.</param>
        public Signal(int number, Point location, SignalType type, bool allowUp, bool allowDown,
            string description, DangerLabel.OrientationType labelOrientation, double VisibleAt, bool canSeeHeadedTowards,
            ResourceManager rm, XMLTree soundTree, int MaxSpeed, int SecondsToDelay, int distanceFromSignalBox, int revokeNormalTime, int revokeROSTime)
        {
            this.location = location;
            this.number = number;
            this.description = description;
            this.type = type;
            this.allowup = allowUp;
            this.allowDown = allowDown;
            this.VisibleAt = VisibleAt;
            this.labelOrientation = labelOrientation;

            //Set danger label to random orientation (if the user defined this)
            if (this.labelOrientation == DangerLabel.OrientationType.Any)
            {
                Random rnd = new Random();
                int randomNumber = rnd.Next(1000);
                this.labelOrientation = ((randomNumber > 500) ? DangerLabel.OrientationType.Up : DangerLabel.OrientationType.Down);
            }

            CanSeeHeadedTowards = canSeeHeadedTowards;

            this.rm = rm;
            this.soundTree = soundTree;
            this.visualaspect = VisualAspect.Normal;
            maxAllowedSpeedAtSignal = MaxSpeed;
            this.distanceFromSignalBox = distanceFromSignalBox;
            this.RevokeDurationNormal = revokeNormalTime;
            this.RevokeDurationROS = revokeROSTime;
            // The parameter is in seconds and is stored in milliseconds; for example 3 becomes
            // 3000. Large values can overflow int.
            milliSecondsToDelay = SecondsToDelay * 1000;
            defaultMilliSecondsToDelay = milliSecondsToDelay;
        }

        /// <summary>
        /// Called when a new signal is destroyed in memory.
        /// </summary>
        ~Signal() //NOTE: Not guaranteed to be called
        {
            attachedRoute = null;
            description = null;
            headedTowards = null;
            label = null;
            rm = null;
            simulation = null;
            soundTree = null;
        }


#endregion
        /// <summary>
        /// If signal is allowed to be proceeded through by the electrical engineer.
        /// </summary>
        public bool EnabledForProceed
        {
            get { return enabledForProceed; }
            set { enabledForProceed = value; }
        }
        /// <summary>
        /// If the signal can display its 'turned up' aspect.
        /// </summary>
        public bool AllowedUp
        {
            get { return allowup; }
        }
        /// <summary>
        /// If the signal can display its 'turned down' aspect.
        /// </summary>
        public bool AllowedDown
        {
            get { return allowDown; }
        }
        /// <summary>
        /// Describes the signal's current visual aspect.
        /// </summary>
        public VisualAspect SignalAspect
        {
            get
            {
                // A permissive signal shows Proceed only if no checked track cascades against this
                // signal's direction and none is occupied; an empty PermissiveTracks list
                // therefore always yields Proceed.
                if (IsPermissive)
                {
                    bool cascade = true;
                    bool occupied = false;
                    foreach (Track t in PermissiveTracks)
                    {
                        // Tracks with no cascade direction do not block; a track cascading the
                        // same way as the signal is accepted.
                        if ((t.CascadeDirection != Direction.Neutral) && (t.CascadeDirection != SignalDirection))
                        {
                            cascade = false;
                            break;
                        }
                        //no need to check for pointsnotset - if points aren't set for a permissive signal you wouldn't be able to see it.
                        if (t.Occupied)
                        {
                            occupied = true;
                            break;
                        }
                    }
                    if (cascade && !occupied)
                        return VisualAspect.Proceed;
                    return VisualAspect.Normal;
                }
                return visualaspect;
            }
            set
            {
                VisualAspect prevAspect = visualaspect;
                if (!IsPermissive)
                {
                    VisualAspect aspect = value;
                    // Each case only moves from specific prior aspects, so a requested change from
                    // any other aspect leaves visualaspect unchanged and raises no event.
                    switch (aspect)
                    {
                        case VisualAspect.Proceed:
                            if (visualaspect == VisualAspect.Activated)
                            {
                                visualaspect = value;
                                onProceed(new EventArgs());
                                WasProceed = true;
                            }
                            break;
                        case VisualAspect.TurnedUpProceed:
                            if (visualaspect == VisualAspect.TurnedUpActivated)
                            {
                                visualaspect = value;
                                onTurnUpProceed(new EventArgs());
                                WasProceed = true;
                            }
                            break;
                        case VisualAspect.TurnedDownProceed:
                            if (visualaspect == VisualAspect.TurnedDownActivated)
                            {
                                visualaspect = value;
                                onTurnDownProceed(new EventArgs());
                                WasProceed = true;
                            }
                            break;
                        // These checks run in sequence on the updated field; once one matches,
                        // visualaspect is Normal and no later check matches, so at most one event
                        // fires before onStop. onStop is raised even when the aspect was already
                        // Normal.
                        case VisualAspect.Normal:
                            if (visualaspect == VisualAspect.Proceed)
                            {
                                visualaspect = value;
                                onNormal(new EventArgs());
                            }
                            if (visualaspect == VisualAspect.TurnedDown)
                            {
                                visualaspect = value;
                                onNormal(new EventArgs());
                            }
                            if (visualaspect == VisualAspect.TurnedUp)
                            {
                                visualaspect = value;
                                onNormal(new EventArgs());
                            }
                            if (visualaspect == VisualAspect.TurnedDownProceed)
                            {
                                visualaspect = value;
                                onNormal(new EventArgs());
                            }
                            if (visualaspect == VisualAspect.TurnedUpProceed)
                            {
                                visualaspect = value;
                                onTurnNormal(new EventArgs());
                                WasProceed = true;
                            }
                            if (visualaspect == VisualAspect.Activated)
                            {
                                visualaspect = value;
                                onNormal(new EventArgs());
                            }
                            if (visualaspect == VisualAspect.TurnedDownActivated)
                            {
                                visualaspect = value;
                                onNormal(new EventArgs());
                            }
                            if (visualaspect == VisualAspect.TurnedUpActivated)
                            {
                                visualaspect = value;
                                onNormal(new EventArgs());
                            }
                            onStop(new EventArgs());
                            break;
                        case VisualAspect.TurnedDown:
                            //NOTE:Just in case!
                            if (visualaspect == VisualAspect.TurnedDownProceed)
                            {
                                visualaspect = value;
                                onTurnDownNormal(new EventArgs());
                                onStop(new EventArgs());
                                WasProceed = true;
                            }
                            if (visualaspect == VisualAspect.Normal)
                            {
                                visualaspect = value;
                            }
                            break;
                        case VisualAspect.TurnedUp:
                            // The aspect is briefly set to TurnedUp for the events, then put back
                            // to TurnedUpProceed and the attached route is re-set; this branch
                            // dereferences attachedRoute, so it must not be null here.
                            if (visualaspect == VisualAspect.TurnedUpProceed)
                            {
                                visualaspect = value;
                                onTurnUpNormal(new EventArgs());
                                onStop(new EventArgs());
                                visualaspect = VisualAspect.TurnedUpProceed; attachedRoute.Active = true;
                                Interlocking.Interlocking.SetRoute(this.simulation, attachedRoute);
                            }
                            break;
                        case VisualAspect.Activated:
                            visualaspect = value;
                            onActivated(new EventArgs());
                            break;
                        case VisualAspect.TurnedUpActivated:
                            // Activation by turning up is refused only from Proceed; every other
                            // prior aspect, including the TurnedDown ones, is overwritten.
                            if (visualaspect != VisualAspect.Proceed)
                            {
                                visualaspect = value;
                                onActivated(new EventArgs());
                            }
                            break;
                        default:
                            visualaspect = value;
                            break;
                    }
                }
                // Logging fires only on an actual change, so rejected transitions are not logged.
                if ((prevAspect != visualaspect) && (onLogAspectChange != null))
                {
                    onLogAspectChange(this, visualaspect);
                }

                // Reads through the getter, so for a permissive signal this depends on track state
                // rather than the stored aspect.
                if (IsStop)
                    HeadedTowards = null;
            }
        }

        /// <summary>
        /// Orientation of the signal (which will be modified by signal type to get direction).
        /// </summary>
        public Direction SignalDirection
        {
            get
            {
                // Types without a case, such as LeftverticalUp, fall back to Left.
                Direction dir = Direction.Left;
                switch (type)
                {
                    case SignalType.Right:
                        dir = Direction.Right;
                        break;
                    case SignalType.Left:
                        dir = Direction.Left;
                        break;
                    case SignalType.RightUp:
                        dir = Direction.Right;
                        break;
                    case SignalType.RightDown:
                        dir = Direction.Right;
                        break;
                    case SignalType.LeftUp:
                        dir = Direction.Left;
                        break;
                    case SignalType.LeftDown:
                        dir = Direction.Left;
                        break;
                    case SignalType.RightUpUp:
                        dir = Direction.Right;
                        break;
                    case SignalType.RightDownDown:
                        dir = Direction.Right;
                        break;
                    case SignalType.LeftUpUp:
                        dir = Direction.Left;
                        break;
                    case SignalType.LeftDownDown:
                        dir = Direction.Left;
                        break;
                    case SignalType.LeftVerticalDown:
                        dir = Direction.Left;
                        break;
                    case SignalType.RightVerticalUp:
                        dir = Direction.Right;
                        break;
                    case SignalType.Right45Up:
                        dir = Direction.Right;
                        break;
                    case SignalType.Right45Down:
                        dir = Direction.Right;
                        break;
                    case SignalType.Left45Up:
                        dir = Direction.Left;
                        break;
                    case SignalType.Left45Down:
                        dir = Direction.Left;
                        break;
                }
                return dir;
            }
        }

        /// <summary>
        /// The location in the world map of the ground signal (left as default 0,0 if it is at a position).
        /// </summary>
        public Point Location
        {
            get { return location; }
        }

        /// <summary>
        /// If the current visual aspect is turned up in any manner (which may or may not include a proceed aspect).
        /// </summary>
        public bool TurnedUp
        {
            get { return (SignalAspect == VisualAspect.TurnedUpActivated ||
                            SignalAspect == VisualAspect.TurnedUp || 
                            SignalAspect == VisualAspect.TurnedUpProceed); }
        }
        /// <summary>
        /// If the current visual aspect is turned down in any manner (which may or may not include a proceed aspect).
        /// </summary>
        public bool TurnedDown
        {
            get { return (SignalAspect == VisualAspect.TurnedDownActivated ||
                            SignalAspect == VisualAspect.TurnedDown ||
                            SignalAspect == VisualAspect.TurnedDownProceed); }
        }
        /// <summary>
        /// If the signal is not turned up or down in any way - i.e. the opposite of the other two functions.
        /// </summary>
        public bool TurnedNormal
        {
            get { return (!(TurnedDown) && !(TurnedUp)); }
        }

        /// <summary>
        /// The route which this signal leads onto.
        /// </summary>
        private Route attachedRoute;

        /// <summary>
        /// Sets the route which, once attached, provides a proceed aspect to the approaching train(s).
        /// </summary>
        public void AttachRoute(Route route)
        {
            attachedRoute = route;
            // Dereferences route, so a null route throws here.
            targetSpeed = route.MaxSpeed;
        }

        /// <summary>
        /// Detaches the route from this signal, and does not provide a proceed aspect to the approaching train(s).
        /// </summary>
        public void DetachRoute()
        {
            if (attachedRoute != null)
            {
                attachedRoute.Active = false;

                // Cascade references are cleared only for single-track routes, on the side facing
                // the signal's direction.
                if (attachedRoute.NumberOfTracks == 1)
                {
                    if (this.SignalDirection == Direction.Left)
                    {
                        if (this.FirstTrack.CascadeReferenceFromRight != null)
                            this.FirstTrack.CascadeReferenceFromRight.CascadeReferenceToLeft = null;
                        this.FirstTrack.CascadeReferenceFromRight = null;
                    }
                    else
                    {
                        if (this.FirstTrack.CascadeReferenceFromLeft != null)
                            this.FirstTrack.CascadeReferenceFromLeft.CascadeReferenceToRight = null;
                        this.FirstTrack.CascadeReferenceFromLeft = null;
                    }
                }
            }
            // Permissive signals keep their route and target speed after detaching; only the
            // route's Active flag is cleared.
            if (!IsPermissive)
            {
                attachedRoute = null;
                targetSpeed = 0;
            }

        }
        /// <summary>
        /// Proxy for '(signalAspect == VisualAspect.Proceed) || (signalAspect == VisualAspect.TurnedDownProceed) || (signalAspect == VisualAspect.TurnedUpProceed)'
        /// </summary>
        public bool IsProceed
        {
            get { 
                if((SignalAspect == VisualAspect.Proceed) || 
                    (SignalAspect == VisualAspect.TurnedDownProceed) ||
                    (SignalAspect == VisualAspect.TurnedUpProceed))
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Proxy for '!IsProceed'
        /// </summary>
        public bool IsStop
        {
            get { return !IsProceed; }
        }
        /// <summary>
        /// Proxy for '(signalAspect == VisualAspect.Activated) || (signalAspect == VisualAspect.TurnedDownActivated) || (signalAspect == VisualAspect.TurnedUpActivated)'
        /// </summary>
        public bool IsActivated
        {
            get
            {
                if ((SignalAspect == VisualAspect.Activated) ||
                    (SignalAspect == VisualAspect.TurnedDownActivated) ||
                    (SignalAspect == VisualAspect.TurnedUpActivated))
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Proxy for '!((signalAspect == VisualAspect.Proceed) || (signalAspect == VisualAspect.TurnedUpProceed))'
        /// </summary>
        public bool IsDriverShouldExpectStop
        {
            get
            {
                bool proceed = true;
                if (IsProceed)
                {
                    // Only TurnedDownProceed among the proceed aspects still warns of a stop, so
                    // this returns true for every stop aspect and for TurnedDownProceed, and false
                    // for Proceed and TurnedUpProceed.
                    if (SignalAspect != VisualAspect.TurnedDownProceed)
                        proceed = false;
                }
                return proceed;
            }
        }

        #region route handling
        int targetSpeed = 0;
        /// <summary>
        /// Proxy for the attached route which gets the target speed
        /// </summary>
        public int TargetSpeed
        {
            get
            {
                int retVal;
                // The signal's own limit caps the route speed only when positive; zero or negative
                // means no cap. Example: route 60, signal 40 gives 40; route 60, signal 0 gives
                // 60.
                if (MaxAllowedSpeedAtSignal > 0 && MaxAllowedSpeedAtSignal < targetSpeed)
                    retVal = MaxAllowedSpeedAtSignal;
                else
                    retVal = targetSpeed;
                return retVal;
            }
        }
        
        /// <summary>
        /// Returns the attached route (if any is attached) - otherwise returns null.
        /// </summary>
        public Route AttachedRoute
        {
            get { return attachedRoute; }
        }

        public bool WasProceed
        {
            get { return wasProceed; }
            set { wasProceed = value; }
        }
        private bool wasProceed = false;

        private int revokeDurationNormal;
        private int revokeDurationROS;

        private int revokeTime = 0;

        public int RevokeDurationNormal
        {
            get { return revokeDurationNormal; }
            set { revokeDurationNormal = value; }
        }

        public int RevokeDurationROS
        {
            get { return revokeDurationROS; }
            set { revokeDurationROS = value; }
        }

        public int RevokeTime
        {
            get { return revokeTime; }
            set{ revokeTime = value;}
        }
        #endregion

        #region accessors
        /// <summary>
        /// The number of the signal.
        /// </summary>
        public int Number
        {
            get { return number; }
        }

        /// <summary>
        /// The description of the signal as defined by the XML authoring tool.
        /// </summary>
        public string Description
        {
            get { return description; }
        }

        /// <summary>
        /// Defines the direction and orientation of a signal.
        /// </summary>
        public SignalType Type
        {
            get { return type;}
        }
#endregion
#region overrides
        /// <summary>
        /// Prints out the description of the signal.
        /// </summary>
        /// <returns>The description of the signal as defined by the XML authoring tool.</returns>
        public override string ToString()
        {
            return description; 
        }
#endregion


        //User interaction methods & associated sounds
        public void Press()
        {
            if (TurnedNormal)
            {
                // The press event is raised whenever the signal is untilted, even if activation
                // was refused because the aspect was not Normal or the track was not free.
                if (SignalAspect == VisualAspect.Normal && CanBeOperated)
                {
                    SignalAspect = VisualAspect.Activated;
                    RevokeTime = revokeDurationNormal;
                }
                onPress(new EventArgs());
            }
        }

        public Stream PressSound
        {
            get { return rm.GetStream(soundTree.GetString("Sound", "SignalButton", "Pressed")); }
        }

        public Stream PullSound
        {
            get { return rm.GetStream(soundTree.GetString("Sound", "SignalButton", "Pulled")); }
        }

        public Stream TurnedDownSound
        {
            get { return rm.GetStream(soundTree.GetString("Sound", "SignalButton", "TurnedDown")); }
        }

        public Stream TurnedMiddleSound
        {
            get { return rm.GetStream(soundTree.GetString("Sound", "SignalButton", "TurnedMiddle")); }
        }

        public Stream TurnedUpSound
        {
            get { return rm.GetStream(soundTree.GetString("Sound", "SignalButton", "TurnedDown")); }
        }

        public void Pull()
        {
            // SignalAspect = Normal already raises onStop, so onStop is raised twice here;
            // handlers must tolerate repeats.
            if (SignalAspect != VisualAspect.Normal)
            {
                SignalAspect = VisualAspect.Normal;
                onStop(new EventArgs());
            }
            onPull(new EventArgs());
        }

        public void TurnUp()
        {
            if (TurnedNormal && AllowedUp)
            {
                SignalAspect = VisualAspect.TurnedUpActivated;
                onTurnUp(new EventArgs());
                RevokeTime = revokeDurationNormal;
            }
        }

        public void TurnDown()
        {
            if (AllowedDown && TurnedNormal && SignalAspect == VisualAspect.Normal)
            {
                // Running on sight skips the first-track occupancy check that CanBeOperated
                // applies, so it can activate onto an occupied first track.
                if (CanBeOperatedForRunningOnSight)
                {
                    SignalAspect = VisualAspect.TurnedDownActivated;
                    RevokeTime = revokeDurationROS;
                }
                else
                {
                    SignalAspect = VisualAspect.TurnedDown;
                }
                onTurnDown(new EventArgs());
            }
        }

        public void TurnNormal()
        {
            // Setting Normal from a turned aspect raises its own events before onTurnNormal and
            // onStop are raised again here.
            if (TurnedNormal == false)
            {
                SignalAspect = VisualAspect.Normal;
                onTurnNormal(new EventArgs());
                onStop(new EventArgs());
            }
        }

        /// <summary>
        /// Called when the signal is pushed by any means.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected virtual void onPress(EventArgs e)
        {
            if (OnPress != null)
                OnPress(this, e);
        }

        /// <summary>
        /// Called when the signal is pulled by any means.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected virtual void onPull(EventArgs e)
        {
            if (OnPull != null)
                OnPull(this, e);
        }

        /// <summary>
        /// Called when the signal is turned up by any means (e.g. to increase a safe speed limit).
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected virtual void onTurnUp(EventArgs e)
        {
            if (OnTurnUp != null)
                OnTurnUp(this, e);
        }

        /// <summary>
        /// Called when the signal is turned down by any means (e.g. to show deceptive routing).
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected virtual void onTurnDown(EventArgs e)
        {
            if (OnTurnDown != null)
                OnTurnDown(this, e);
        }

        /// <summary>
        /// Called when the signal is set to its normal position (i.e. no tilt or turn).
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected virtual void onTurnNormal(EventArgs e)
        {
            if (OnTurnNormal != null)
                OnTurnNormal(this, e);
        }

        /// <summary>
        /// Called when the signal allows a proceed aspect to be shown when a route is set (similar to a green aspect).
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected virtual void onProceed(EventArgs e)
        {
            if (OnProceed != null)
                OnProceed(this, e);
        }

        /// <summary>
        /// Called when the signal is set is turned up, with a proceed aspect being displayed (similar to a route).
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected virtual void onTurnUpProceed(EventArgs e)
        {
            if (OnTurnUpProceed != null)
                OnTurnUpProceed(this, e);
        }

        /// <summary>
        /// Called when the signal is set is turned down, with a proceed aspect being displayed (similar to a route).
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected virtual void onTurnDownProceed(EventArgs e)
        {
            if (OnTurnDownProceed != null)
                OnTurnDownProceed(this, e);
        }

        /// <summary>
        /// Called when the signal allows a non-proceed aspect to be shown when a route is set (similar to a red aspect).
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected virtual void onNormal(EventArgs e)
        {
            if (OnNormal != null)
                OnNormal(this, e);
        }

        /// <summary>
        /// Called when the signal is set to turn down with a non-proceed aspect being displayed (i.e. similar to a red aspect).
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected virtual void onTurnDownNormal(EventArgs e)
        {
            if (OnTurnDownNormal != null)
                OnTurnDownNormal(this, e);
        }

        /// <summary>
        /// Called when the signal is set to turn up with a non-proceed aspect being displayed (i.e. similar to a red aspect).
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected virtual void onTurnUpNormal(EventArgs e)
        {
            if (OnTurnUpNormal != null)
                OnTurnUpNormal(this, e);
        }

        /// <summary>
        /// Called when the signal is 'activated', i.e. after a route is selected (to indicate its part of a route).
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected virtual void onActivated(EventArgs e)
        {
            if (OnActivated != null)
                OnActivated(this, e);
        }

        /// <summary>
        /// Called when the signal should show as danger (excluding the 'activated' state).
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected virtual void onStop(EventArgs e)
        {
            if (OnStop != null)
                OnStop(this, e);
        }

        #region warning
        internal void Warning()
        {
            // Toggles the label: each call either creates it or removes it, and listeners are
            // notified both times.
            if (label == null)
            {
                label = new DangerLabel(DangerLabel.ItemType.Signal, labelOrientation);
                DrawLabel(new EventArgs());
            }
            else
            {
                label = null;
                DrawLabel(new EventArgs());
            }
        }

        public virtual void DrawLabel(EventArgs eventArgs)
        {
            if(onWarningChange != null)
                onWarningChange(this, eventArgs);
        }

        internal Point LabelLocation(XMLTree dangerLabelTree)
        {
            string xLocationElement = labelOrientation + "_X";
            string yLocationElement = labelOrientation + "_Y";

            // Offsets are read per orientation from the XML tree and added to the signal location;
            // a missing or non-numeric entry makes Convert throw.
            return new Point(Convert.ToInt32(dangerLabelTree.GetString("Signal", xLocationElement)) + this.Location.X, Convert.ToInt32(dangerLabelTree.GetString("Signal", yLocationElement)) + this.Location.Y);
        }
        #endregion

        /// <summary>
        /// Loads options from the save file.
        /// </summary>
        internal void Load(SimLoadSave.SignalData data)
        {
            labelOrientation = (DangerLabel.OrientationType)data.labelOrientation;
            enabledForProceed = data.enabledForProceed;
            // Requires simulation to be set before loading.
            attachedRoute = simulation.routeList.WithHash(data.route);
            visualaspect = (VisualAspect)data.visualaspect;
            wasProceed = data.wasProceed;
            // Restoring a danger label goes through Warning, which toggles, so this assumes no
            // label exists yet; in that case the deserialize event is not raised.
            if (data.dangerlabel)
                Warning();
            else if (onDeserializeSignal != null && this.visualaspect != VisualAspect.Normal)
                onDeserializeSignal(this, new EventArgs());
            powered = data.powered;
            targetSpeed = data.targetSpeed;
            this.timeToProceed = data.timeToProceed;
            headedTowards = data.headedTowards;
        }

        /// <summary>
        /// Saves this signal.
        /// </summary>
        internal void Save(SimLoadSave saveObj)
        {
            SimLoadSave.SignalData tmp = new SimLoadSave.SignalData();
            tmp.dangerlabel = !(label == null);
            tmp.labelOrientation = (int)labelOrientation;
            tmp.description = this.Description;
            tmp.enabledForProceed = this.EnabledForProceed;
            if (attachedRoute != null)
            {
                tmp.route = attachedRoute.Hash;
            }
            else
            {
                tmp.route = "";
            }
            // Saves the getter value, so a permissive signal stores its derived aspect; powered
            // and timeToProceed are read by Load but not written here.
            tmp.visualaspect = (int)this.SignalAspect;
            tmp.wasProceed = this.WasProceed;
            tmp.targetSpeed = targetSpeed;
            tmp.headedTowards = this.headedTowards;
            saveObj.signalData.Add(tmp);
        }


        #region power checks and failure
        /// <summary>
        /// Whether the signal is powered.
        /// </summary>
        public bool Powered
        {
            get { return powered; }
            set { powered = value; }
        }

        /// <summary>
        /// Switches this signal off.
        /// </summary>
        internal void TriggerPowerFailure()
        {
            if (Powered == true)
            {
                // Cleared first so the aspect changes below already see the signal as unpowered.
                Powered = false;
                //Detach any route.
                if ((this.SignalAspect == VisualAspect.Activated || this.SignalAspect == VisualAspect.Proceed))
                {
                    this.SignalAspect = VisualAspect.Normal;
                }
                if (this.SignalAspect == VisualAspect.TurnedDownActivated || this.SignalAspect == VisualAspect.TurnedDownProceed)
                {
                    this.SignalAspect = VisualAspect.TurnedDown;
                }
                if ((this.SignalAspect == VisualAspect.TurnedUpActivated || this.SignalAspect == VisualAspect.TurnedUpProceed))
                {
                    this.SignalAspect = VisualAspect.TurnedUp;
                }
                this.enabledForProceed = false;
                if (!IsPermissive)
                    attachedRoute = null;

            }
        }

        /// <summary>
        /// Switches this signal on.
        /// </summary>
        internal void TriggerPowerResumption()
        {
            if (Powered == false)
            {
                Powered = true;
            }
        }
        
        /// <summary>
        /// Check if student can operate signal - i.e. if there are tracks to the left / right of the signal that are free.
        /// </summary>
        public bool CanBeOperated
        {
            get
            {
                bool retBool = true;
                // Dereferences FirstTrack and StartTrack, so both must be assigned before the
                // signal is operated.
                if (FirstTrack.Occupied)
                    retBool = false;
                if (SignalDirection == Direction.Left && StartTrack.CascadeReferenceFromLeft != null)
                    retBool = false;
                if (SignalDirection == Direction.Right && StartTrack.CascadeReferenceFromRight != null)
                    retBool = false;
                return retBool;
            }
        }

        /// <summary>
        /// Check if student can operate signal - i.e. if there are tracks to the left / right of the signal that are free.
        /// </summary>
        public bool CanBeOperatedForRunningOnSight
        {
            get
            {
                bool retBool = true;
                if (SignalDirection == Direction.Left && StartTrack.CascadeReferenceFromLeft != null)
                    retBool = false;
                if (SignalDirection == Direction.Right && StartTrack.CascadeReferenceFromRight != null)
                    retBool = false;
                return retBool;
            }
        }

        #endregion


    }
}
