/*
 * Holds the interlocking's routes, reads them and their grouped super routes from XML, and decides
 * whether a requested route from a signal to an end button can be set. FindRoute walks the list
 * through RouteListEnumerator and runs CheckRoute on each matching inactive route. CheckRoute
 * writes each failure reason into the simulation's routeList.RouteStatus, so the last failure
 * found is what remains there. Routes must be loaded before LoadSuperRoutes and Load, because both
 * look routes up in the same list. Chained routes are linked by hash after a whole document has
 * been read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Xml;
using SimpleSignals.Vehicles;
using SimpleSignals.UI.Buttons;
using Common.Helpers;
using SimpleSignals.Simulation;
using SimpleSignals.Serialization;

namespace SimpleSignals.Interlocking {
    public class RouteList : IEnumerable {
        /// <summary>
        /// Holds the last failure reason that CheckRoute wrote, and starts as RouteSet. Nothing in
        /// this class sets it back to RouteSet.
        /// </summary>
        public RouteErrors RouteStatus  {
            get { return routeStatus; }
            set { if (routeStatus != value) routeStatus = value; }
        }
        /// <summary>
        /// Backing delegate for onRouteMessage. InformUserRouteStatus invokes it.
        /// </summary>
        RouteMessage dh;
        public event RouteMessage onRouteMessage {
            add { dh += value; }
            remove { dh -= value; }
        }
        private RouteErrors routeStatus = RouteErrors.RouteSet;
        private List<SuperRoute> superRoutes;
        public List<SuperRoute> SuperRoutes { get { return superRoutes; } }

        private List<Route> routes;
        private Sim simulation;

        public RouteList(Sim simulation) {
            this.simulation = simulation;
            routes = new List<Route>();
            superRoutes = new List<SuperRoute>();
        }

        // For destructing
        ~RouteList() {
            // Runs when the garbage collector finalizes the object. It clears and drops both
            // lists.
            simulation = null;
            routes.Clear();
            routes = null;

            superRoutes.Clear();
            superRoutes = null;
        }

        /// <summary>
        /// Allows route list to be enumeratable
        /// </summary>
        /// <returns>Enumerator</returns>
        public IEnumerator GetEnumerator() {
            // The enumerator holds this same list with no change check, so adding routes during a
            // foreach changes what the loop sees.
            return new RouteListEnumerator(routes);
        }

        /// <summary>
        /// Checks whether the route can be attempted to be set
        /// e.g. Checks point switchesCheck, autoblock section availability, etc.
        /// </summary>
        /// <param name="route">The desired route</param>
        /// <returns>The results of the individual checks</returns>
        public Interlocking.RouteCheck CheckRoute(Sim simulation, Route route) {
            // Every flag starts at its passing value and is only switched to failure below, except
            // in the third region, which can clear an earlier autoblock failure. Each region reads
            // the last entry of ItemsArray, so the route must hold at least one item.
            Interlocking.RouteCheck result = new Interlocking.RouteCheck();

            result.lockedSwitches = new List<string>();
            result.switchesCheck = true;

            // The start signal counts as requested when it shows any of the three Activated
            // aspects.
            result.startSignalActive = route.StartSignal.SignalAspect == Signal.VisualAspect.Activated ||
                route.StartSignal.SignalAspect == Signal.VisualAspect.TurnedUpActivated ||
                route.StartSignal.SignalAspect == Signal.VisualAspect.TurnedDownActivated;

            result.flankingAvailable = true;
            result.autoblocksectionProblem = false;
            result.oppositeSignalProblem = false;
            result.cooperationProblem = false;

            // Starts true and is cleared further down when a switch in the route is unlocked and
            // has to move.
            route.NeedsToBeep = true;

            #region Find out if Autoblock is available

            if (route.ItemsArray[route.ItemsArray.Count - 1].AsObject is Track) {
                Track lastTrack = route.ItemsArray[route.ItemsArray.Count - 1].AsTrack;

                if (route.StartSignal.SignalDirection == Direction.Left) {

                    if (lastTrack.sectionLeft != null) {
                        // The block section is recorded on the route even when the direction check
                        // below fails.
                        route.AutomaticBlockSection = lastTrack.sectionLeft;

                        // Setting the flag by OR with its own value keeps an earlier failure. The
                        // block must allow running toward the signal's direction, either alone or
                        // as neutral.
                        if (lastTrack.sectionLeft.DirectionFlag == Direction.Left || lastTrack.sectionLeft.DirectionFlag == Direction.Neutral)
                            result.autoblocksectionProblem = false | result.autoblocksectionProblem;
                        else {
                            result.autoblocksectionProblem = true;
                            simulation.routeList.RouteStatus = RouteErrors.RouteBlockDirectionIsWrong;
                        }

                        // A master section fails when its visual direction is opposite to the
                        // route's direction, even if its direction flag passed the test above.
                        if (lastTrack.sectionLeft.SectionType == Section.Type.Master) {
                            if (lastTrack.sectionLeft.VisualDirection == Direction.Right) {
                                result.autoblocksectionProblem = true;
                                simulation.routeList.RouteStatus = RouteErrors.RouteBlockDirectionIsWrong;
                            }
                        }
                    }
                }
                else {
                    // Mirror of the left branch, using the right-hand section. A missing
                    // right-hand section sets the flag to false outright.
                    if (lastTrack.sectionRight != null) {
                        route.AutomaticBlockSection = lastTrack.sectionRight;
                        if (route.AutomaticBlockSection.DirectionFlag == Direction.Right || route.AutomaticBlockSection.DirectionFlag == Direction.Neutral)
                            result.autoblocksectionProblem = false | result.autoblocksectionProblem;
                        else {
                            result.autoblocksectionProblem = true;
                            simulation.routeList.RouteStatus = RouteErrors.RouteBlockDirectionIsWrong;
                        }

                        if (lastTrack.sectionRight.SectionType == Section.Type.Master) {
                            if (lastTrack.sectionRight.VisualDirection == Direction.Left) {
                                result.autoblocksectionProblem = true;
                                simulation.routeList.RouteStatus = RouteErrors.RouteBlockDirectionIsWrong;
                            }
                        }
                    }
                    else result.autoblocksectionProblem = false;
                }
            }

            #endregion

            #region Find out if Route Cooperation would fail

            if (route.ItemsArray[route.ItemsArray.Count - 1].AsObject is Track) {
                Track lastTrack = route.ItemsArray[route.ItemsArray.Count - 1].AsTrack;

                // Cooperation fails only when the last track's stack for this direction restricts
                // incoming routes and does not allow route setting now.
                if (lastTrack.HasStack) {
                    if (lastTrack.Stack(route.StartSignal.SignalDirection).RestrictIncoming) {
                        if (lastTrack.Stack(route.StartSignal.SignalDirection).RouteSettingAllowed) {
                            result.cooperationProblem = false;
                        }
                        else {
                            result.cooperationProblem = true;
                            simulation.routeList.RouteStatus = RouteErrors.RouteCooperationProblem;
                        }
                    }
                    else {
                        result.cooperationProblem = false;
                    }
                }
                else result.cooperationProblem = false;
            }

            #endregion

            #region Find out if the autoblock section's wrong

            if (route.ItemsArray[route.ItemsArray.Count - 1].AsObject is Track) {
                Track lastTrack = route.ItemsArray[route.ItemsArray.Count - 1].AsTrack;

                // Converts the signal direction to the Vehicles.Direction value 0 for Left and 1
                // for anything else, to pick the section at the route's end.
                if (lastTrack.Section((SimpleSignals.Vehicles.Direction)(route.StartSignal.SignalDirection == Direction.Left ? (byte)0 : (byte)1)) != null) {
                    Section s = lastTrack.Section((SimpleSignals.Vehicles.Direction)(route.StartSignal.SignalDirection == Direction.Left ? (byte)0 : (byte)1));
                    if (s.SectionType == Section.Type.Passive) {
                        if (route.StartSignal.SignalDirection == Direction.Left ?
                            s.Left.IsWrongLine : s.Right.IsWrongLine) {
                            // A passive section whose end on the route's side is wrong-line clears
                            // any autoblock failure found above. Only the flag is cleared, and
                            // RouteStatus keeps any value written earlier.
                            result.autoblocksectionProblem = false;
                        }
                    }
                }
            }

            #endregion

            #region Check for conflicts with routes set in the opposite direction

            // The loop stops at the first track whose cascade runs against the route. Tracks that
            // cascade in the route's direction or in neither are not conflicts.
            for (int h = 0; h < route.Items.Length; h++) {
                RouteItem ritem = route.Items[h];
                if (ritem.AsObject is Track) {
                    if (ritem.AsTrack.CascadeDirection == route.StartSignal.SignalDirection || ritem.AsTrack.CascadeDirection == Direction.Neutral)
                        result.oppositeMovement = false;
                    else {

                        // Only an opposing route whose start signal is cleared blocks the request.
                        if (route.StartSignal.TurnedDown) {
                            // An opposing track with no route, or with a route whose start signal
                            // cannot proceed, is passed over, and the search continues with the
                            // next track.
                            if (ritem.AsTrack.route == null || !ritem.AsTrack.route.StartSignal.EnabledForProceed) {
                                continue;
                            }
                            result.oppositeMovement = true;
                            simulation.routeList.RouteStatus = RouteErrors.RouteOppositeSignalIsProceed;

                            break;
                        }
                        // When the start signal is not turned down, any track that cascades
                        // against the route is a conflict.
                        result.oppositeMovement = true;
                        simulation.routeList.RouteStatus = RouteErrors.RouteOppositeRouteSet;
                        break;
                    }
                }

            }

            #endregion

            #region Check opposite-facing signals, flanking protection and points

            for (int h = 0; h < route.Items.Length; h++) {
                RouteItem ritem = route.Items[h];
                if (ritem.AsObject is Track) {
                    Track ritr = ritem.AsTrack;
                    Direction routingSignal = route.StartSignal.SignalDirection;

                    // The opposite direction is Left unless the route runs Left.
                    SimpleSignals.Vehicles.Direction oppositeDirection = SimpleSignals.Vehicles.Direction.Left;
                    if (routingSignal == Direction.Left) oppositeDirection = SimpleSignals.Vehicles.Direction.Right;

                    Signal opposingSignal = ritr.Signal(oppositeDirection);

                    // Checking the flag means only the first opposing signal with an attached
                    // route writes the status.
                    if (opposingSignal != null && opposingSignal.AttachedRoute != null && !result.oppositeSignalProblem) {
                        result.oppositeSignalProblem = true;
                        simulation.routeList.RouteStatus = RouteErrors.RouteOppositeRouteSet;
                    }

                    // Check whether flanking protection can be set
                    if (ritem.Protection != null) {
                        for (int p = 0; p < ritem.Protection.Count; p++) {
                            // Protection entries marked Wish or LiberalWish are never checked, so
                            // they can never block the route.
                            if (!ritem.Protection[p].Wish) {
                                if (!ritem.Protection[p].LiberalWish) {
                                    // A flank switch is usable when it is free, or when it is
                                    // locked already in the required state. It then still fails if
                                    // it is coupled to a switch locked in another state.
                                    if (!ritem.Protection[p].Item.Locked ||
                                        (ritem.Protection[p].Item.Locked && ritem.Protection[p].RequiredState == ritem.Protection[p].Item.CommandedState)) {

                                        // Check whether the switch is coupled and whether it is baulked
                                        if (ritem.Protection[p].Item.CoupledWith != null) {
                                            Switch withSwitch = ritem.Protection[p].Item.CoupledWith;
                                            if (withSwitch.Locked && (withSwitch.Locked && ritem.Protection[p].RequiredState != withSwitch.CommandedState)) {
                                                result.flankingAvailable = false;
                                                simulation.routeList.RouteStatus = RouteErrors.RouteCannotThrowFlank;
                                            }
                                        }
                                    }
                                    else {
                                        result.flankingAvailable = false;
                                        simulation.routeList.RouteStatus = RouteErrors.RouteCannotThrowFlank;
                                    }
                                }
                            }
                        }
                    }
                }

                // Check whether points
                if (ritem.AsObject is Switch) {
                    Switch sw = ritem.AsSwitch;
                    // A switch already commanded to the required position passes, unless its
                    // coupled partner is locked in a different position.
                    if (sw.CommandedState == ritem.RequiredState) {
                        result.switchesCheck = result.switchesCheck;

                        if (sw.CoupledWith != null) {
                            if (sw.CoupledWith.CommandedState != ritem.RequiredState && sw.CoupledWith.Locked) {
                                result.switchesCheck = false;
                                simulation.routeList.RouteStatus = RouteErrors.RouteCannotThrowFlank;
                            }
                        }
                    }
                    else {
                        if (!sw.Locked) {
                            // A switch that must be thrown and is free to move clears NeedsToBeep.
                            route.NeedsToBeep = false;

                            result.switchesCheck = result.switchesCheck;

                            if (sw.CoupledWith != null) {
                                if (sw.CoupledWith.CommandedState != ritem.RequiredState && sw.CoupledWith.Locked) {
                                    result.switchesCheck = false;
                                    simulation.routeList.RouteStatus = RouteErrors.RouteCannotThrowFlank;
                                }
                            }
                        }
                        else {
                            // A switch that must move but is locked fails the route. Its
                            // description is added to lockedSwitches so that the caller can name
                            // it.
                            result.switchesCheck = false;
                            result.lockedSwitches.Add(sw.Description);
                            simulation.routeList.RouteStatus = RouteErrors.RouteCannotThrowSwitchInRoute;
                        }
                    }
                }
            }

            #endregion

            return result;
        }

        /// <summary>
        /// Scans through the route list for a suitable route
        /// </summary>
        /// <param name="startSignal">Requested start signal</param>
        /// <param name="endSignal">Requested end signal</param>
        /// <returns>Route if it is found, otherwise null</returns>
        public Route FindRoute(Signal startSignal, EndButton endSignal) {
            // Returns the first inactive route between the two signals that passes every check, or
            // null. Active routes are skipped without being checked.
            Route returnRoute = null;
            Interlocking.RouteCheck check;
            foreach (Route r in this) {
                if (r.StartSignal == startSignal && r.EndSignal == endSignal) {

                    // If the route's active, don't bother trying to reset it!
                    if (r.Active) continue;

                    // CheckRoute also sets NeedsToBeep and AutomaticBlockSection on the route and
                    // may overwrite RouteStatus, even when this route is then rejected.
                    check = CheckRoute(simulation, r);
                    // All seven results must pass. The first route in list order that passes them
                    // all is taken.
                    if (check.switchesCheck)
                        if (check.startSignalActive)
                            if (!check.oppositeMovement)
                                if (check.flankingAvailable)
                                    if (check.autoblocksectionProblem == false)
                                        if (!check.oppositeSignalProblem)
                                            if (!check.cooperationProblem) {
                                                returnRoute = r;
                                                break;
                                            }
                }
            }
            return returnRoute;
        }

        #region Send Route Message

        /// <summary>
        /// Runs the route message event
        /// </summary>
        /// <param name="message">The message to inform the user with</param>
        internal void InformUserRouteStatus(string message) {
            if (dh != null) {
                // The message is prefixed with the simulation time in square brackets. When no
                // handler is attached, it is dropped.
                dh("[" + DateHelper.FormatTimeLong(simulation.timer.Now) + "]: " + message);
            }
        }
        #endregion

        #region Castable Route List

        /// <summary>
        /// A null string loads nothing. Otherwise each SuperRoute element becomes one SuperRoute,
        /// added after any loaded earlier.
        /// </summary>
        public void LoadSuperRoutes(string superRouteList) {
            if (superRouteList != null) {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(superRouteList);
                loadSuperFromXmlDoc(doc);
            }
        }

        private void loadSuperFromXmlDoc(XmlDocument doc) {
            XmlNodeList superNodes = doc.GetElementsByTagName("SuperRoute");

            foreach (XmlNode superNode in superNodes) {
                // Each SuperRoute element must have a description attribute, and each of its
                // children must carry StartSignalNumber and EndSignalNumber.
                SuperRoute s = new SuperRoute(superNode.Attributes["description"].Value);

                XmlNodeList childNodes = superNode.ChildNodes;

                int startSignalNo = -1;
                int endSignalNo = -1;

                foreach (XmlNode route in childNodes) {
                    startSignalNo = Convert.ToInt32(route.Attributes["StartSignalNumber"].Value);
                    endSignalNo = Convert.ToInt32(route.Attributes["EndSignalNumber"].Value);

                    Route thisRoute = null;
                    // The route is matched by end and start signal numbers among the routes loaded
                    // so far.
                    foreach (Route r in this) {
                        if (r.EndSignal.Number == endSignalNo && r.StartSignal.Number == startSignalNo) {
                            thisRoute = r;
                            break;
                        }
                    }

                    // When no loaded route matches, null is added to the super route.
                    s.Add(thisRoute);
                }

                superRoutes.Add(s);
            }
        }

        #endregion

        #region Route building

        /// <summary>
        /// A null string loads nothing, and routes are added after any routes already held.
        /// </summary>
        public void LoadRoutes(string routeList) {
            if (routeList != null) {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(routeList);
                loadFromXmlDoc(doc);
            }
        }

        public Route[] AsArray() {
            return routes.ToArray();
        }

        /// <summary>
        /// Loads an XML file of routes
        /// </summary>
        /// <param name="Filename">The filename to parse</param>
        public void LoadRouteFile(string Filename) {
            // Same as LoadRoutes, but reads the XML from a file.
            XmlDocument doc = new XmlDocument();
            doc.Load(Filename);
            loadFromXmlDoc(doc);
        }

        private void loadFromXmlDoc(XmlDocument doc) {
            XmlNodeList routeNodes = doc.GetElementsByTagName("Route");

            // One builder is reused for every flank hash and is emptied before each track.
            StringBuilder sb = new StringBuilder();

            foreach (XmlNode route in routeNodes) {
                Route thisRoute = new Route();

                // The MD5 attribute becomes the route's hash, which is used for chaining and for
                // Save and Load.
                string routeHash = route.Attributes["MD5"].Value;

                thisRoute.Hash = routeHash;

                thisRoute.StartSignal = simulation.SignalByNumber(System.Convert.ToInt32(route.Attributes["StartSignalNumber"].Value));
                thisRoute.EndSignal = simulation.EndButtonByNumber(System.Convert.ToInt32(route.Attributes["EndSignalNumber"].Value));


                // Only the exact text True, with that case, makes a route fleetable. Any other
                // value gives false.
                if (route.Attributes["Fleetable"].Value == "True")
                    thisRoute.Fleetable = true;
                else thisRoute.Fleetable = false;

                XmlElement r = (XmlElement)route;

                // ChainedTo is optional and holds the hash of another route, which is resolved
                // after the whole document has been read.
                if (r.HasAttribute("ChainedTo")) thisRoute.ChainedName = route.Attributes["ChainedTo"].Value;

                XmlNodeList childNodes = route.ChildNodes;
                foreach (XmlNode item in childNodes) {
                    if (item.Attributes["Type"].Value == "Switch") {
                        // A switch item gives the switch number as its text and the required
                        // position as an integer cast to Switch.State.
                        thisRoute.AddSwitch(simulation.SwitchByNumber(Convert.ToInt32(item.InnerText)), (Switch.State)(Convert.ToInt32(item.Attributes["Position"].Value)));
                    }
                    if (item.Attributes["Type"].Value == "Track") {
                        sb.Length = 0;
                        XmlElement e = (XmlElement)item;
                        if (e.HasAttribute("Flank")) {
                            sb.Append(item.Attributes["Flank"].Value);

                            // The flank is chosen by comparing its hash with the Flank attribute
                            // among the flanks of this track.
                            Track t = simulation.TrackByDescription(item.InnerText);
                            List<Flank> flanklib = simulation.flankList.FlanksOfTrack(t);
                            Flank chosenFlank = null;

                            foreach (Flank f in flanklib) {
                                if (f.Hash == sb.ToString()) {
                                    chosenFlank = f;
                                    break;
                                }
                            }

                            // When no flank of the track has that hash, the track is added with a
                            // null flank.
                            thisRoute.AddTrack(t, chosenFlank);
                        }
                        else {
                            thisRoute.AddTrack(simulation.TrackByDescription(item.InnerText));
                        }
                    }
                }
                routes.Add(thisRoute);
                // Called per route, so a start signal shared by several routes ends up with the
                // first track of the last of them loaded.
                ConnectFirstTrack(thisRoute);
            }

            // Chains are resolved after every route exists, so a route can chain to one that
            // appears later in the document. Every route held is resolved again, and an unknown
            // hash leaves ChainedTo null.
            foreach (Route r in routes) {
                if (r.ChainedName != null) {
                    Route chosen = RouteWithHash(r.ChainedName);
                    r.ChainedTo = chosen;
                }
            }
        }

        /// <summary>
        /// Tells the signal what the first track of the route is
        /// </summary>
        /// <param name="route">The route</param>
        private void ConnectFirstTrack(Route route) {
            // Takes the first Track in the route's items. A route with no tracks leaves the
            // signal's FirstTrack unchanged.
            for (int i = 0; i < route.Items.Length; i++) {
                if (route.Items[i].AsObject is Track) {
                    route.StartSignal.FirstTrack = route.Items[i].AsTrack;
                    return;
                }
            }
        }
        #endregion

        #region Route Management

        /// <summary>
        /// Linear search by the Hash property that returns the first match or null.
        /// </summary>
        private Route RouteWithHash(string hash) {
            int i = 0;
            Route result = null;

            while (i < routes.Count) {
                if (routes[i].Hash == hash) {
                    result = routes[i];
                    break;
                }
                i++;
            }

            return result;
        }

        /// <summary>
        /// List.Find returns the first route whose hash matches, or null when none does.
        /// </summary>
        internal Route WithHash(string hashID) {
            return routes.Find(r => r.hash == hashID);
        }

        #endregion

        #region Serialization
        /// <summary>
        /// Entries are keyed by hash, so every route needs its own hash.
        /// </summary>
        internal void Save(SimLoadSave saveObj) {
            foreach (Route r in routes) {
                SimLoadSave.RouteData d = new SimLoadSave.RouteData();
                d.active = r.Active;
                d.hash = r.hash;
                d.revokeTarget = r.RevokeTarget;

                saveObj.routeData.Add(d.hash, d);
            }
        }

        /// <summary>
        /// Routes with no saved entry keep their current state. Each route that is active after the
        /// restore gets its occupation delegates connected through Interlocking.
        /// </summary>
        internal void Load(SimLoadSave saveObj) {
            foreach (Route r in routes) {
                if (saveObj.routeData.ContainsKey(r.hash)) {
                    r.Active = saveObj.routeData[r.hash].active;
                    r.RevokeTarget = saveObj.routeData[r.hash].revokeTarget;
                }

                if (r.Active)
                    Interlocking.ConnectOccupationDelegates(r, simulation);
            }
        }
        #endregion
    }

    /// <summary>
    /// Walks the route list by index. It starts before the first item, so MoveNext must be called
    /// before Current.
    /// </summary>
    internal class RouteListEnumerator : IEnumerator {
        private List<Route> routes;
        private int current;

        public RouteListEnumerator(List<Route> routes) {
            this.routes = routes;
            current = -1;
        }

        /// <summary>
        /// Reading Current before the first MoveNext, or after MoveNext has returned false, throws
        /// InvalidOperationException.
        /// </summary>
        public object Current {
            get {
                if (current < 0)
                    throw new
                    InvalidOperationException("MoveNext() must be called first.");
                if (current > routes.Count - 1)
                    throw new InvalidOperationException("Range exceeded.");
                return routes[current];
            }
        }

        /// <summary>
        /// The index keeps increasing on every call, so after the end is reached every further call
        /// also returns false until Reset.
        /// </summary>
        public bool MoveNext() {
            current++;
            if (current > routes.Count - 1) return false;
            else return true;
        }

        public void Reset() {
            current = -1;
        }
    }
}
