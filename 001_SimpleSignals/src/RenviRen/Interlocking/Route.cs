/*
 * Models an interlocking route as an ordered list of RouteItem entries between a start Signal and
 * an EndButton. Each entry wraps either a Track, with optional flank protection, or a Switch with
 * the position the route needs. Callers build the route with AddTrack and AddSwitch, then query it
 * through Occupied, MaxSpeed, NextTrack, Find and ContainsSwitch. Setting Highlight pushes the
 * HiLit flag onto every item and redraws tracks, switches and buttons through the attached Sim;
 * switch commands and drawing happen only once Simulation is assigned. Hash and MaxSpeed are
 * computed on first read and kept, and the internal On methods raise the called, set and revoked
 * events.
 */
namespace SimpleSignals.Interlocking
{
    using Common;
    using SimpleSignals;
    using SimpleSignals.Simulation;
    using SimpleSignals.UI.Buttons;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Security.Cryptography;
    using System.Text;

    public class Route : IEnumerable
    {
        private bool active;
        private Section automaticBlockSection;
        private bool chainedRoute;
        private string chainedName;
        private Route chainedTo;
        private EndButton endSignal;
        private bool fleetable;
        /// <summary>
        /// Public and lazily filled: the Hash getter replaces the initial value with the MD5 digest
        /// the first time it is read.
        /// </summary>
        public string hash = "";
        private bool hilight;
        private List<RouteItem> items;
        /// <summary>
        /// -1 marks the limit as not yet computed; MaxSpeed fills it on first read.
        /// </summary>
        private int maxSpeed = -1;
        private bool needsToBeep;
        private DateTime revokeTarget;
        private Signal startSignal;

        private Simulation.Sim simulation;

        public Route()
        {
            this.items = new List<RouteItem>();
        }
        /// <summary>
        /// Drops the references the route holds when it is collected; any exception here is
        /// swallowed.
        /// </summary>
        ~Route()
        {
            try
            {
                this.items.Clear();
                this.items = null;
                this.chainedName = null;
                this.chainedTo = null;
                this.endSignal = null;
                this.hash = null;
                this.simulation = null;
                this.startSignal = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a new route over the same start signal, end button and simulation with its own
        /// item list. The list is new but holds the same RouteItem objects, so changing an item's
        /// RequiredState or HiLit affects both routes. Hash, the speed cache, flags, events and
        /// chaining are not copied and start at their defaults.
        /// </summary>
        public Route(Route route)
        {
            this.EndSignal = route.endSignal;
            this.startSignal = route.startSignal;
            this.simulation = route.simulation;
            this.items = new List<RouteItem>(route.items);
            this.revokeTarget = DateTime.MinValue;
        }

        /// <summary>
        /// True as soon as one track item reports Occupied; switch items are not consulted, and an
        /// empty route counts as unoccupied.
        /// </summary>
        public bool Occupied
        {
            get
            {
                bool flag = false;
                foreach (RouteItem item in this.items)
                {
                    if ((item.AsObject is Track) && ((Track)item.AsObject).Occupied)
                    {
                        flag = true;
                        break;
                    }
                }
                return flag;
            }
        }

        public DateTime RevokeTarget
        {
            get
            {
                return this.revokeTarget;
            }
            set
            {
                this.revokeTarget = value;
            }
        }

        public Simulation.Sim Simulation
        {
            get
            {
                return this.simulation;
            }
            set
            {
                this.simulation = value;
            }
        }

        public Signal StartSignal
        {
            get
            {
                return this.startSignal;
            }
            set
            {
                this.startSignal = value;
            }
        }

        /// <summary>
        /// Returns a snapshot array, so changes made through it do not reach the route; ItemsArray
        /// exposes the live list instead.
        /// </summary>
        public RouteItem[] Items
        {
            get
            {
                return this.items.ToArray();
            }
        }

        public EndButton EndSignal
        {
            get
            {
                return this.endSignal;
            }
            set
            {
                this.endSignal = value;
            }
        }

        /// <summary>
        /// Calls CalculatedMaxSpeed on the first read and stores the result; later reads return the
        /// stored value without rescanning the items.
        /// </summary>
        [Category("Properties"), Description("Lowest speed, in km/h of any item (switches and tracks) in the attachedRoute.")]
        public int MaxSpeed
        {
            get
            {
                if (this.maxSpeed < 0)
                {
                    this.maxSpeed = this.CalculatedMaxSpeed();
                }
                return this.maxSpeed;
            }
        }

        public int NumberOfTracks
        {
            get
            {
                int num = 0;
                foreach (RouteItem item in this.items)
                {
                    if ((item.AsObject is Track) == true) num++;
                }
                return num;
            }
        }

        /// <summary>
        /// Takes the lowest limit over the route, starting from Int32.MaxValue, so a route with no
        /// limiting items reports Int32.MaxValue. A switch's limit depends on the position the
        /// route requires: a switch required Reverse with SpeedNormal 80 and SpeedReverse 40 lowers
        /// the result to 40. A required state other than Normal or Reverse contributes nothing.
        /// </summary>
        private int CalculatedMaxSpeed()
        {
            int num = Int32.MaxValue;
            foreach (RouteItem item in this.items)
            {
                if (item.AsObject is Track)
                {
                    if (((Track)item.AsObject).MaxSpeed < num)
                    {
                        num = ((Track)item.AsObject).RatedSpeed;
                    }
                }
                if ((item.AsObject is Switch))
                {
                    switch (item.RequiredState)
                    {
                        case Switch.State.Normal:
                            if (((Switch)item.AsObject).SpeedNormal < num)
                            {
                                num = ((Switch)item.AsObject).SpeedNormal;
                            }
                            break;

                        case Switch.State.Reverse:
                            if (((Switch)item.AsObject).SpeedReverse < num)
                            {
                                num = ((Switch)item.AsObject).SpeedReverse;
                            }
                            break;
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Combines the start signal description, end button number and item count, e.g. S[A12]E[5]
        /// Items[7]. Two routes between the same buttons with equal item counts get the same name,
        /// and both signals must be set.
        /// </summary>
        public string UniqueName
        {
            get { return "S[" + this.startSignal.Description + "]E[" + this.endSignal.Number.ToString() + "] Items[" + this.items.Count.ToString() + "]"; }
        }
        public override string ToString()
        {
            return this.startSignal.Description + " to " + this.endSignal.Number.ToString();
        }

        public Section AutomaticBlockSection
        {
            get
            {
                return this.automaticBlockSection;
            }
            set
            {
                this.automaticBlockSection = value;
            }
        }

        /// <summary>
        /// Returns the first track item after routeItem in list order, or null if none follows. If
        /// routeItem is not in the route, IndexOf gives -1, the search starts at index 0, and the
        /// route's first track is returned.
        /// </summary>
        public RouteItem NextTrack(RouteItem routeItem)
        {
            RouteItem item = null;
            int num = this.items.IndexOf(routeItem);
            for (int i = num + 1; i < this.items.Count; i++)
            {
                if (this.items[i].AsObject is Track)
                {
                    item = this.items[i];
                    break;
                }
            }
            return item;
        }

        /// <summary>
        /// Multi-line tooltip listing the start signal, each switch with its required position,
        /// each track with its flank protection if any, the end button number and whether the route
        /// is fleetable.
        /// </summary>
        public string HoverText
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("Start Signal Name: " + this.startSignal.Description);
                foreach (RouteItem item in this.items)
                {
                    if (item.AsObject is Switch)
                    {
                        builder.AppendLine("   Switch: " + item.AsSwitch.Description);
                        builder.AppendLine("      Position: " + item.RequiredState.ToString());
                    }
                    if (item.AsObject is Track)
                    {
                        builder.AppendLine("   Track: " + item.AsTrack.Description);
                        if (item.Protection != null)
                        {
                            builder.AppendLine("      Flank: " + item.Protection.ToString());
                        }
                    }
                }
                builder.AppendLine("End Signal Number: " + this.endSignal.Number);
                builder.Append("");
                builder.Append(this.fleetable ? "Fleetable" : "NOT Fleetable");
                return builder.ToString();
            }
        }

        /// <summary>
        /// Live list; changes made through it bypass the duplicate checks in AddTrack and AddSwitch
        /// and are not drawn.
        /// </summary>
        public List<RouteItem> ItemsArray
        {
            get
            {
                return this.items;
            }
        }


        /// <summary>
        /// The setter copies the flag to every item's HiLit before redrawing, because
        /// DrawRouteComponents reads item.HiLit to decide whether to show or hide each track's
        /// flank protection.
        /// </summary>
        public bool Highlight
        {
            get
            {
                return this.hilight;
            }
            set
            {
                this.hilight = value;
                foreach (RouteItem item in this.items)
                {
                    item.HiLit = this.hilight;
                }
                this.DrawRouteComponents();
            }
        }

        /// <summary>
        /// Redraws every switch and track of the route, their flank protection, the start signal
        /// unless it is permissive, and the end button, all between LockPanel and UnlockPanel. It
        /// then invalidates and updates the canvas so the change shows at once. While highlighted,
        /// each button gets a tinted rectangle sized from its bitmap; otherwise it is redrawn from
        /// its image tree.
        /// </summary>
        private void DrawRouteComponents()
        {
            if (this.Simulation != null)
            {
                this.Simulation.LockPanel();
            }
            foreach (RouteItem item in this.items)
            {
                if (item.AsObject is Switch)
                {
                    this.HiLit(item.AsSwitch);
                }
                if (item.AsObject is Track)
                {
                    this.HiLit(item.AsTrack);
                    if (item.Protection != null)
                    {
                        if (item.HiLit == true)
                        {
                            item.Protection.Show();
                        }
                        else
                        {
                            item.Protection.Hide();
                        }
                    }
                }
            }
            if ((this.StartSignal != null) && (this.StartSignal.IsPermissive == false))
            {
                // Key into startButtonTree: element kind, signal type as a wrapped int, and the
                // current aspect text.
                object[] objArray = new object[] { "Signal", new Common.Wrappers.Int((int)this.StartSignal.Type), this.StartSignal.SignalAspect.ToString() };
                if (this.Highlight == true)
                {
                    // The bitmap is needed only for its size and is disposed once the rectangle is
                    // drawn.
                    Bitmap source = (Bitmap)this.Simulation.rmSystem.GetObject(this.Simulation.startButtonTree.GetString(objArray));
                    this.Simulation.DrawRect((Bitmap)this.Simulation.panel.canvas.Image, new Rectangle(this.StartSignal.Location, source.Size), 0x4555FF55u);
                    source.Dispose();
                }
                else if (this.Simulation != null)
                {
                    this.Simulation.DrawWithErase(objArray, this.StartSignal.Location, simulation.startButtonTree);
                }
            }
            if (this.endSignal != null)
            {
                object[] objArray = new object[] { "EndButton", new Common.Wrappers.Int((int)this.EndSignal.direction), this.EndSignal.ButtonType.ToString() };
                if (this.Highlight == true)
                {
                    Bitmap source = (Bitmap)this.Simulation.rmSystem.GetObject(this.Simulation.endButtonTree.GetString(objArray));
                    this.Simulation.DrawRect((Bitmap)this.Simulation.panel.canvas.Image, new Rectangle(this.EndSignal.Location, source.Size), 0x88FF8888u);
                    source.Dispose();
                }
                else
                {
                    this.Simulation.DrawWithErase(objArray, this.EndSignal.Location, this.Simulation.endButtonTree);
                }
            }
            if (this.Simulation != null)
            {
                this.Simulation.UnlockPanel();
                this.Simulation.panel.canvas.Invalidate();
                this.Simulation.panel.canvas.Update();
            }
        }

        /// <summary>
        /// Moves the switch to the position this route stores for it, with sound suppressed. Locked
        /// is cleared before commanding and afterwards set from Highlight, so the switch ends
        /// locked only while the route is highlighted.
        /// </summary>
        private void HiLit(Switch sw)
        {
            if (this.simulation != null)
            {
                sw.Locked = false;
                sw.SuppressSound = true;
                sw.CommandedState = this.StoredState(sw);
                sw.Locked = this.Highlight;
                sw.SuppressSound = false;
            }
        }

        /// <summary>
        /// Marks the track occupied while the route is highlighted and unoccupied otherwise, then
        /// redraws it from its PanelState; nothing happens before Simulation is assigned.
        /// </summary>
        private void HiLit(Track tk)
        {
            if (this.simulation != null)
            {
                if (this.hilight)
                {
                    tk.Occupy();
                }
                else
                {
                    tk.Deoccupy();
                }
                object[] parameters = new object[] { "Track", tk.PanelState.ToString() };
                this.simulation.DrawWithErase(parameters, tk.Location, this.simulation.trackTree);
            }
        }

        /// <summary>
        /// Returns the required position recorded for sw, matched by reference, or Normal if the
        /// switch is not part of the route.
        /// </summary>
        private Switch.State StoredState(Switch sw)
        {
            Switch.State normal = Switch.State.Normal;
            foreach (RouteItem item in this.items)
            {
                if ((item.AsObject is Switch) && (((Switch)item.AsObject) == sw))
                {
                    normal = item.RequiredState;
                    break;
                }
            }
            return normal;
        }
        /// <summary>
        /// Tracks are de-duplicated by Description, so a second track with the same description is
        /// ignored. A newly added track is drawn at once in the route's current highlight state.
        /// </summary>
        public void AddTrack(Track track)
        {
            if (!this.ContainsTrack(track))
            {
                this.items.Add(new RouteItem(track));
                this.HiLit(track);
            }
        }
        /// <summary>
        /// Removes every item holding this track, matched by reference. i is left unchanged after a
        /// removal because the next item shifts into slot i. Example: with items [T1, T1, S3],
        /// removing T1 removes twice at i=0, then i reaches S3 and the loop ends.
        /// </summary>
        public void RemoveTrack(Track track)
        {
            int i = 0;
            while (i < this.items.Count)
            {
                if (this.items[i].AsObject is Track)
                {
                    if (((Track)this.items[i].AsObject) == track)
                    {
                        this.items.Remove(this.items[i]);
                    }
                    else
                    {
                        i++;
                    }
                }
                else
                {
                    i++;
                }
            }
        }
        /// <summary>
        /// Same scan as RemoveTrack, applied to switch items.
        /// </summary>
        public void RemoveSwitch(Switch switch_)
        {
            int i = 0;
            while (i < this.items.Count)
            {
                if (this.items[i].AsObject is Switch)
                {
                    if (((Switch)this.items[i].AsObject) == switch_)
                    {
                        this.items.Remove(this.items[i]);
                    }
                    else
                    {
                        i++;
                    }
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// Like AddTrack, but also records the flank protection that is shown or hidden with the
        /// track's highlight.
        /// </summary>
        public void AddTrack(Track track, Flank protection)
        {
            if (!this.ContainsTrack(track))
            {
                this.items.Add(new RouteItem(track, protection));
                this.HiLit(track);
            }
        }

        /// <summary>
        /// A switch already present with the same Number is not added again. Instead the matching
        /// item's RequiredState is overwritten, so the last call decides the position.
        /// </summary>
        public void AddSwitch(Switch switch_, Switch.State state)
        {
            if (!ContainsSwitch(switch_))
            {
                this.items.Add(new RouteItem(switch_, state));
                this.HiLit(switch_);
            }
            else
            {
                foreach (RouteItem item in this.items)
                {
                    if (item.AsSwitch == switch_)
                    {
                        item.RequiredState = state;
                        break;
                    }
                }
            }
        }
        private bool Contains(object obj)
        {
            bool flag = false;
            foreach (RouteItem item in this.items)
            {
                if (item.AsObject == obj)
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }
        /// <summary>
        /// Matches by switch Number, not by reference.
        /// </summary>
        public bool ContainsSwitch(Switch sw)
        {
            bool flag = false;
            foreach (RouteItem item in this.items)
            {
                if ((item.AsObject is Switch) && (((Switch)item.AsObject).Number == sw.Number))
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }

        /// <summary>
        /// True when the route holds the switch, matched by Number, in a position the caller
        /// allows. normal=true accepts a Normal requirement and reverse=true a Reverse one; passing
        /// both as false always gives false.
        /// </summary>
        public bool ContainsSwitch(Switch sw, bool normal, bool reverse)
        {
            bool flag = false;
            foreach (RouteItem item in this.items)
            {
                if ((item.AsObject is Switch) && (((Switch)item.AsObject).Number == sw.Number))
                {
                    if (normal && item.RequiredState == Switch.State.Normal)
                    {
                        flag = true;
                        break;
                    }
                    if (reverse && item.RequiredState == Switch.State.Reverse)
                    {
                        flag = true;
                        break;
                    }
                }
            }
            return flag;
        }

        public bool Active
        {
            get
            {
                return this.active;
            }
            set
            {
                this.active = value;
            }
        }
        /// <summary>
        /// On first read it joins the start number, end number and each item's String into one
        /// ASCII string and hashes it with MD5. The 16 bytes are stored as 32 upper-case hex digits
        /// and then kept, so items added later do not change the hash. The setter can preload a
        /// stored hash.
        /// </summary>
        public string Hash
        {
            get
            {
                if (this.hash == "")
                {
                    StringBuilder input = new StringBuilder();
                    input.Append(this.StartSignal.Number);
                    input.Append(this.EndSignal.Number);
                    foreach (RouteItem item in this.Items)
                    {
                        input.Append(item.String);
                    }
                    byte[] bytes = Encoding.ASCII.GetBytes(input.ToString());
                    byte[] buffer2 = new MD5CryptoServiceProvider().ComputeHash(bytes);
                    StringBuilder builder2 = new StringBuilder(buffer2.Length);
                    for (int i = 0; i < buffer2.Length; i++)
                    {
                        builder2.Append(buffer2[i].ToString("X2"));
                    }
                    this.hash = builder2.ToString();
                }
                return this.hash;
            }
            set
            {
                this.hash = value;
            }
        }
        /// <summary>
        /// Matches by Description, like ContainsTrack, and returns null when the track is absent.
        /// </summary>
        public RouteItem Find(Track tk)
        {
            RouteItem item = null;
            foreach (RouteItem item2 in this.items)
            {
                if ((item2.AsObject is Track) && (((Track)item2.AsObject).Description == tk.Description))
                {
                    item = item2;
                    break;
                }
            }
            return item;
        }

        /// <summary>
        /// Matches by switch Number and returns null when the switch is absent.
        /// </summary>
        public RouteItem Find(Switch sw)
        {
            RouteItem item = null;
            foreach (RouteItem item2 in this.items)
            {
                if ((item2.AsObject is Switch) && (((Switch)item2.AsObject).Number == sw.Number))
                {
                    item = item2;
                    break;
                }
            }
            return item;
        }

        private bool ContainsTrack(Track tk)
        {
            bool flag = false;
            foreach (RouteItem item in this.items)
            {
                if ((item.AsObject is Track) && (((Track)item.AsObject).Description == tk.Description))
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }

        /// <summary>
        /// Enumerates the live list through RoutesEnumerator, so it sees later changes to the
        /// route.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return new RoutesEnumerator(this.items);
        }

        /// <summary>
        /// Scans from the end to the last switch item in the route and returns whether that item is
        /// sw; a route without switches gives false.
        /// </summary>
        internal bool LastSwitch(Switch sw)
        {
            bool flag = false;
            for (int i = Items.Length - 1; i >= 0; i--)
            {
                if (Items[i].AsObject is Switch)
                {
                    if (Items[i].AsSwitch != sw) break;
                    flag = true;
                    break;
                }
            }
            return flag;
        }
        /// <summary>
        /// Raised through OnRouteCalled, OnRouteRevoked and OnRouteSet, which pass this route and
        /// do nothing when there are no subscribers.
        /// </summary>
        public event RouteCalled onRouteCalled;
        public event RouteRevoked onRouteRevoked;
        public event RouteSet onRouteSet;
        internal void OnRouteCalled()
        {
            if (this.onRouteCalled != null)
            {
                this.onRouteCalled(this);
            }
        }
        internal void OnRouteRevoked()
        {
            if (this.onRouteRevoked != null)
            {
                this.onRouteRevoked(this);
            }
        }
        internal void OnRouteSet()
        {
            if (this.onRouteSet != null)
            {
                this.onRouteSet(this);
            }
        }

        public bool NeedsToBeep
        {
            get
            {
                return this.needsToBeep;
            }
            set
            {
                this.needsToBeep = value;
            }
        }

        /// <summary>
        /// Setting marks the target route as chained, not this one; setting null leaves the earlier
        /// target's flag as it was.
        /// </summary>
        public Route ChainedTo
        {
            get
            {
                return this.chainedTo;
            }
            set
            {
                this.chainedTo = value;
                if (this.chainedTo != null)
                {
                    this.ChainedTo.chainedRoute = true;
                }
            }
        }

        public bool ChainedRoute
        {
            get
            {
                return this.chainedRoute;
            }
        }

        public string ChainedName
        {
            get
            {
                return this.chainedName;
            }
            set
            {
                this.chainedName = value;
            }
        }

        public bool Fleetable
        {
            get
            {
                return this.fleetable;
            }
            set
            {
                this.fleetable = value;
            }
        }
    }
}
