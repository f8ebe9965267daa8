/*
 * Sets and releases train routes by changing signals, switches and tracks in the simulation,
 * mostly through timed actions added to simulation.delayedDelegates. SetRoute links the route's
 * tracks into a cascade and claims them, then schedules switch throws, flank protection, locking
 * of linked switches and the opposite-movement lock at staggered times. It then attaches the route
 * to its start signal and puts it into wait mode, which queues FinalSet to run once
 * FinalRouteCheckSet passes. Track occupancy handlers move the signal back to stop as the train
 * passes. RevokeRoute and RevokeChainedRoute set a release time, raise simulation.RevokationCount
 * and queue RevokeDelay, which undoes the links and lowers the count. FindRoute and FindSuperRoute
 * pick the first settable route from an active signal to a pressed end button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Helpers;
using Common.Debug;
using SimpleSignals.Simulation;
using SimpleSignals.GamePlay;
using SimpleSignals.Vehicles;

namespace SimpleSignals.Interlocking
{
    public class Interlocking
    {

        /// <summary>
        /// Check half of the revoke delayed delegate. It is true once the simulation clock reaches
        /// route.RevokeTarget, and equality counts as reached, so a target of "now" passes on the
        /// first check.
        /// </summary>
        internal static bool RouteRevokeTimeUp(Sim simulation, Route route)
        {
            if (route.RevokeTarget <= simulation.timer.Now)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Action half of the revoke delayed delegate, queued by RevokeRoute and
        /// RevokeChainedRoute. If the start signal has a route attached again by the time this
        /// runs, the whole body is skipped, including the RevokationCount decrement.
        /// </summary>
        internal static void RevokeDelay(Sim simulation, Route route)
        {
            if (route.StartSignal.AttachedRoute == null)
            {
                // The UI lock and the raised magnifier lock count bracket the release. They are
                // undone in reverse order at the end of this block.
                simulation.LockAuxiliaryUI();
                simulation.MagnifierLockCount++;

                route.Active = false; // this has to be the first place it is called, getters of this property changes the track to null when called.

                // Only the first Track item in route order is cleared, and only while the start
                // signal's first track is free; the flag stops any later track from matching.
                bool first = false;
                for (int i = 0; i < route.Items.Length; i++)
                {
                    RouteItem it = route.Items[i];
                    if (it.AsObject is Track && !first && !route.StartSignal.FirstTrack.Occupied)
                    {
                        first = true;
                        // A one-track route is linked through the signal's StartTrack and
                        // FirstTrack, so both sides of that link are cut, mirroring what SetRoute
                        // sets for a chained one-track route.
                        if (route.NumberOfTracks == 1)
                        {
                            if (route.StartSignal.SignalDirection == Direction.Left)
                            {
                                route.StartSignal.StartTrack.CascadeReferenceToLeft = null;
                                route.StartSignal.FirstTrack.CascadeReferenceFromRight = null;
                            }
                            else
                            {
                                route.StartSignal.StartTrack.CascadeReferenceToRight = null;
                                route.StartSignal.FirstTrack.CascadeReferenceFromLeft = null;
                            }
                        }
                        else
                        {
                            // On a longer route, only the first track's outbound cascade link in
                            // the running direction is cut; links further along are left in place.
                            if (route.StartSignal.SignalDirection == Direction.Right)
                            {
                                if (it.AsTrack.CascadeReferenceToRight != null)
                                {
                                    it.AsTrack.CascadeReferenceToRight = null;
                                }
                            }
                            else
                            {
                                if (it.AsTrack.CascadeReferenceToLeft != null)
                                {
                                    it.AsTrack.CascadeReferenceToLeft = null;
                                }
                            }
                        }
                    }
                }

                // Reads the last element, so ItemsArray must not be empty. The section beyond the
                // route end, on the side the route runs towards, is told its status changed.
                if (route.ItemsArray[route.ItemsArray.Count -1].AsObject is Track)
                {
                    Track end = (Track)route.ItemsArray[route.ItemsArray.Count - 1].AsTrack;
                    if (route.StartSignal.SignalDirection == Direction.Left)
                    {
                        if (end.sectionLeft != null)
                        {
                            end.sectionLeft.StatusChanged();
                        }
                    }
                    else
                    {
                        if (end.sectionRight != null)
                        {
                            end.sectionRight.StatusChanged();
                        }
                    }
                }

                // Pairs with the increment made when the revoke was queued.
                simulation.RevokationCount--;

                route.StartSignal.WasProceed = false; // this is to prevent the YES call from failing

                // Removes the next-track link that SetRoute put on the track holding the signal,
                // so the movement no longer continues into the released route.
                simulation.TrackOfSignal(route.StartSignal).SetNext(null, route.StartSignal.SignalDirection == Direction.Left ? Vehicles.Direction.Left : Vehicles.Direction.Right);

                // do not release switches, not a step back in derailment simulation


                if (route.ChainedTo != null)
                {
                    // A chained route is released at once; RevokeChainedRoute sets its target to
                    // the current time.
                    RevokeChainedRoute(simulation, route.ChainedTo);
                }

                simulation.MagnifierLockCount--;
                simulation.NotifyMagnifier(simulation.panel.canvas.Bounds);
                simulation.UnlockAuxiliaryUI();
            }

        }

        /// <summary>
        /// Starts a delayed release: proceed is withdrawn at once, and the route is freed when
        /// RevokeDelay runs. After a proceed, the delay is the signal's RevokeTime in seconds, for
        /// example RevokeTime 30 gives 30000 ms; otherwise it is a fixed 6000 ms. The salary
        /// penalty applies only if the signal had shown proceed, and OnRouteRevoked fires now,
        /// before the release.
        /// </summary>
        public static void RevokeRoute(Sim simulation, Route route)
        {

            route.StartSignal.EnabledForProceed = false;

            int delay;
            if (route.StartSignal.WasProceed)
            {
                delay = 1000 * route.StartSignal.RevokeTime;
            }
            else
            {
                delay = 6000;
            }

            route.RevokeTarget = simulation.timer.Now.AddMilliseconds(delay);
            simulation.RevokationCount++;

            // The same array serves as arguments for both the action and its check.
            object[] args = new object[2] { simulation, route };
            RevokeWithDelay act = new RevokeWithDelay(RevokeDelay);
            RouteTimeUp check = new RouteTimeUp(RouteRevokeTimeUp);

            DelayedDelegate del = new DelayedDelegate(act, args, check, args);
            simulation.delayedDelegates.Add(del);

            if (route.StartSignal.WasProceed)
            {
                simulation.salary.Update(Salary.SalaryValues.RouteRevoked);
            }

            route.OnRouteRevoked();

        }

        /// <summary>
        /// Same queueing as RevokeRoute, except that the target is the current time, so the check
        /// passes straight away, and EnabledForProceed is left unchanged.
        /// </summary>
        public static void RevokeChainedRoute(Sim simulation, Route route)
        {

            route.RevokeTarget = simulation.timer.Now;
            simulation.RevokationCount++;

            object[] args = new object[2] { simulation, route };
            RevokeWithDelay act = new RevokeWithDelay(RevokeDelay);
            RouteTimeUp check = new RouteTimeUp(RouteRevokeTimeUp);

            DelayedDelegate del = new DelayedDelegate(act, args, check, args);
            simulation.delayedDelegates.Add(del);

            if (route.StartSignal.WasProceed)
            {
                simulation.salary.Update(Salary.SalaryValues.RouteRevoked);
            }

            route.OnRouteRevoked();

        }

        internal delegate void RevokeWithDelay(Sim simulation, Route route);
        internal delegate bool RouteTimeUp(Sim simulation, Route route);

        /// <summary>
        /// Walks the route's tracks from the far end back to the start and, for every switch named
        /// in a track's linksToSwitches that is not itself in the route, schedules IncrRouteSwitch.
        /// All switches linked from one track share a delay. The delay starts at 50 ms and grows by
        /// 10 to 19 ms after each track, so the third track from the end fires between 70 and 88 ms
        /// after this runs.
        /// </summary>
        public static void FinalLinkedSwitchesLocking(Sim simulation, Route route)
        {
            int delayTime = 50;
            for (int i = route.Items.Length - 1; i >= 0; i--)
            {
                if (route.Items[i].AsObject is Track)
                {
                    Track track = route.Items[i].AsTrack;
                    foreach (string name in track.linksToSwitches)
                    {
                        Switch sw = simulation.SwitchByName(name);
                        if (!route.ContainsSwitch(sw))
                        {
                            IncrRouteSw incr = new IncrRouteSw(IncrRouteSwitch);
                            object[] args = new object[1] { sw };
                            DelayedDelegate delayedDelegate = new DelayedDelegate(incr, args, simulation.timer.Now + TimeSpan.FromMilliseconds(delayTime));
                            simulation.delayedDelegates.Add(delayedDelegate);
                        }
                    }
                    // Next(10) yields 0 to 9, which gives the 10 to 19 ms step.
                    delayTime += (10 + simulation.RandomProvider.Next(10));
                }
            }
        }

        /// <summary>
        /// Works in two steps. First, a switch that is free (Route 0, no occupancy) and not already
        /// in the target real state is set to the matching Going state, and its coupled partner
        /// gets the same treatment. Then, if the switch is not Locked, its CommandedState is set,
        /// and Route is set to 1 when asked. Route is set even when the switch is locked, and any
        /// state other than Normal or Reverse does nothing.
        /// </summary>
        public static void ThrowRouteSwitch(Route route, Switch sw, Switch.State state, bool incrRouteCount)
        {

            // this must be done for safety reasons (default move)
            if (state == Switch.State.Normal)
            {
                if (sw.Route == 0 && sw.Occupancy == 0 && sw.SwitchStateRealLife != Switch.State.Normal)
                {
                    sw.SwitchStateRealLife = Switch.State.GoingToNormal;
                }

                if (sw.CoupledWith != null && sw.CoupledWith.Route == 0 && sw.CoupledWith.Occupancy == 0 && sw.CoupledWith.SwitchStateRealLife != Switch.State.Normal)
                {
                    sw.CoupledWith.SwitchStateRealLife = Switch.State.GoingToNormal;
                }

            }

            if (state == Switch.State.Reverse)
            {
                if (sw.Route == 0 && sw.Occupancy == 0 && sw.SwitchStateRealLife != Switch.State.Reverse)
                {
                    sw.SwitchStateRealLife = Switch.State.GoingToReverse;
                }

                if (sw.CoupledWith != null && sw.CoupledWith.Route == 0 && sw.CoupledWith.Occupancy == 0 && sw.CoupledWith.SwitchStateRealLife != Switch.State.Reverse)
                {
                    sw.CoupledWith.SwitchStateRealLife = Switch.State.GoingToReverse;
                }

            }



            // This runs after the free check above, so setting Route to 1 here does not stop this
            // call's own movement.
            if (state == Switch.State.Normal)
            {
                if (!sw.Locked)
                {
                    // Sound is suppressed only when the switch is already commanded to Normal, so
                    // repeating the command is silent. The partner is always silent.
                    sw.SuppressSound = sw.CommandedState == Switch.State.Normal;
                    sw.CommandedState = Switch.State.Normal;
                    sw.SuppressSound = false;
                    if (sw.CoupledWith != null)
                    {
                        if (!sw.CoupledWith.Locked)
                        {
                            sw.CoupledWith.SuppressSound = true;
                            sw.CoupledWith.CommandedState = Switch.State.Normal;
                            sw.CoupledWith.SuppressSound = false;
                        }
                    }
                }
                // Route is set to 1, not incremented, so claiming a switch twice leaves the same
                // value.
                if (incrRouteCount)
                {
                    sw.Route = 1;
                }

            }

            if (state == Switch.State.Reverse)
            {
                if (!sw.Locked)
                {
                    // Same silent-repeat rule as the Normal branch.
                    sw.SuppressSound = Switch.State.Reverse == sw.CommandedState;
                    sw.CommandedState = Switch.State.Reverse;
                    sw.SuppressSound = false;
                    if (sw.CoupledWith != null)
                    {
                        if (!sw.CoupledWith.Locked)
                        {
                            sw.CoupledWith.SuppressSound = true;
                            sw.CoupledWith.CommandedState = Switch.State.Reverse;
                            sw.CoupledWith.SuppressSound = false;
                        }
                    }
                }
                if (incrRouteCount)
                {
                    sw.Route = 1;
                }

            }

        }

        /// <summary>
        /// Queued by FinalLinkedSwitchesLocking. It only raises the LockedAsSwitchNotInRoute flag
        /// on the given switch.
        /// </summary>
        public static void IncrRouteSwitch(Switch sw)
        {
            sw.LockedAsSwitchNotInRoute = true;
        }

        /// <summary>
        /// Handles three kinds of flank item. Obligatory items, marked neither Wish nor
        /// LiberalWish, are always thrown and locked for flank. Wish items are thrown and locked
        /// only if free and commanded otherwise. LiberalWish items are thrown under the same
        /// condition but not locked. If both flags are set, the Wish branch wins.
        /// </summary>
        public static void ActivateFlank(Route route, Flank flank)
        {
            for (int i = 0; i < flank.Count; i++)
            {
                FlankItem switchItem = flank[i];
                if (!switchItem.Wish && !switchItem.LiberalWish)
                {
                    ThrowRouteSwitch(route, switchItem.Item, switchItem.RequiredState, false); // if it is obligatory for the wrong signal / route, it can block it (the false kind of solves it)
                    switchItem.Item.LockedForFlank = true;
                }
                else if (switchItem.Wish)
                {
                    // A locked switch or one already commanded to the required state is left
                    // alone, so a wish never overrides another route's claim.
                    if (!switchItem.Item.Locked && switchItem.Item.CommandedState != switchItem.RequiredState)
                    {
                        ThrowRouteSwitch(route, switchItem.Item, switchItem.RequiredState, false);
                        switchItem.Item.LockedForFlank = true;
                    }
                }
                else if (switchItem.LiberalWish)
                {
                    if (!switchItem.Item.Locked && switchItem.Item.CommandedState != switchItem.RequiredState)
                    {
                        ThrowRouteSwitch(route, switchItem.Item, switchItem.RequiredState, false);
                    }
                }
            }
        }

        internal delegate void IncrRouteSw(Switch sw);
        internal delegate void ActivateFl(Route route, Flank flank);

        internal delegate void FinalLinkedSwitches(Sim simulation, Route route);

        /// <summary>
        /// Claims the route at once and spreads the physical actions over time. Cascade links,
        /// RouteCount and track.route are set immediately. Switch throws, flank activation and
        /// linked-switch locking are queued with growing delays. The signal is attached and waits
        /// for FinalRouteCheckSet. The route must contain at least one track, because tmp[0] is
        /// read below.
        /// </summary>
        public static void SetRoute(Sim simulation, Route route)
        {
            int routeSetDelay = 0;
            Random rand = new Random();

            // Sets the earliest time the signal may clear; FinalRouteCheckSet refuses proceed
            // before it.
            if (route.StartSignal.DelaySignalToProceed)
            {
                route.StartSignal.TimeToProceed = simulation.timer.Now.AddMilliseconds(route.StartSignal.MilliSecondsToDelay);
            }

            route.OnRouteCalled();

            // Both settings must hold boolean values. With expert and semi-expert on, only routes
            // flagged NeedsToBeep beep; with expert on and semi-expert off, every route beeps;
            // with expert off, no route beeps.
            if ((bool)simulation.Settings["ROUTESETAUDIBLEEXPERT"])
            {
                if ((bool)simulation.Settings["ROUTESETAUDIBLESEMIEXPERT"])
                {
                    if (route.NeedsToBeep)
                    {
                        simulation.soundManager.Play("genericbeep"); // if a call on interfers to a route to be locked --> beep
                    }
                }
                else
                {
                    simulation.soundManager.Play("genericbeep"); // does sound even if the normal signal is set properly at the end
                }
            }

            // CASCADE
            Track lastTrack = null;
            // Items are walked from the far end, and lastTrack holds the track further along. For
            // a Left route A, B, C: C gets ToLeft null; then C.FromRight is B and B.ToLeft is C;
            // then B.FromRight is A and A.ToLeft is B. A one-track route instead points its track
            // back to the signal's StartTrack.
            if (route.NumberOfTracks == 1)
            {
                lastTrack = route.StartSignal.StartTrack;
            }


            for (int i = route.Items.Length - 1; i >= 0; i--)
            {
                RouteItem item = route.Items[i];
                if (item.AsObject is Track)
                {
                    // Set to 1 rather than incremented.
                    item.AsTrack.RouteCount = 1;
                    if (route.StartSignal.SignalDirection == Direction.Left)
                    {
                        if (route.NumberOfTracks == 1)
                        {
                            // defining a one-track route
                            item.AsTrack.CascadeReferenceFromRight = lastTrack;
                        }
                        else
                        {
                            if (lastTrack != null)
                            {
                                lastTrack.CascadeReferenceFromRight = item.AsTrack;
                            }
                            item.AsTrack.CascadeReferenceToLeft = lastTrack;
                        }
                    }
                    else
                    {
                        // right signal
                        if (route.NumberOfTracks == 1)
                        {
                            // defining a one-track route
                            item.AsTrack.CascadeReferenceFromLeft = lastTrack;
                        }
                        else
                        {
                            if (lastTrack != null)
                            {
                                lastTrack.CascadeReferenceFromLeft = item.AsTrack;
                            }
                            item.AsTrack.CascadeReferenceToRight = lastTrack;
                        }
                    }
                    lastTrack = item.AsTrack;

                    if (item.AsTrack.HasStack)
                    {
                        if (item.AsTrack.Stack(route.StartSignal.SignalDirection).RestrictIncoming)
                        {
                            // this means that a route that was called and is being setting also sets the stackButtons isActive flag to false
                            // but the LinkedToSignal pointer remains!
                            item.AsTrack.Stack(route.StartSignal.SignalDirection).RouteSettingAllowed = false;
                        }
                    }
                }
            }
            // END OF CASCADE


            for (int i = route.Items.Length - 1; i >= 0; i--)
            {
                // Second pass, again from the far end. Each route switch is queued 100 to 139 ms
                // after the previous action, and each flank protection adds 250 to 499 ms. For
                // items (from the end) switch S2, a protected track, then switch S1: S2 runs at 0
                // ms, the flank at 100 to 139 ms, and S1 250 to 499 ms after that.
                RouteItem item = route.Items[i];
                if (item.AsObject is Switch)
                {
                    // Always true here, so every route switch gets Route set to 1, unlike flank
                    // switches.
                    bool incrRouteCount = true;

                    object[] args = new object[4] { route, item.AsSwitch, item.RequiredState, incrRouteCount };
                    ThrowSw mydel = new ThrowSw(ThrowRouteSwitch);
                    DelayedDelegate delayedDelegate = new DelayedDelegate(mydel, args, simulation.timer.Now + TimeSpan.FromMilliseconds(routeSetDelay));
                    simulation.delayedDelegates.Add(delayedDelegate);
                    routeSetDelay += (100 + rand.Next(40));
                }
                if (item.AsObject is Track)
                {
                    // The track's route link and its protection records are set now; only the
                    // flank switch throws wait for the delay.
                    item.AsTrack.route = route;
                    if (item.Protection != null)
                    {
                        item.AsTrack.AddFlankwitch(item.Protection.Switches);
                        object[] args = new object[2] { route, item.Protection };
                        ActivateFl mydel = new ActivateFl(ActivateFlank);
                        DelayedDelegate delayedDelegate = new DelayedDelegate(mydel, args, simulation.timer.Now + TimeSpan.FromMilliseconds(routeSetDelay));
                        simulation.delayedDelegates.Add(delayedDelegate);
                        routeSetDelay += (250 + rand.Next(250));
                        item.AsTrack.Protections.Add(item.Protection);
                    }
                }
            }

            // Runs 50 ms after the last switch or flank action, and its own per-track delays count
            // from when it runs.
            object[] args1 = { simulation, route };
            FinalLinkedSwitches mydel1 = new FinalLinkedSwitches(FinalLinkedSwitchesLocking);
            DelayedDelegate delayedDelegate1 = new DelayedDelegate(mydel1, args1, simulation.timer.Now + TimeSpan.FromMilliseconds(routeSetDelay + 50));
            simulation.delayedDelegates.Add(delayedDelegate1);

            // Must follow the cascade pass so that the occupancy handlers are wired to the route's
            // tracks in order.
            ConnectOccupationDelegates(route, simulation);

            // Lock opposite movement
            LockOppMovement lock1 = new LockOppMovement(LockOppositeMovement);
            object[] args2 = new object[2] { simulation, route };
            // The offset is routeSetDelay minus 500 plus 0 to 99 ms, so on a short route it lies
            // in the past; a route with no switches or protections gives -500 to -401 ms.
            DelayedDelegate lockOppDelegate = new DelayedDelegate(lock1, args2, simulation.timer.Now + TimeSpan.FromMilliseconds(routeSetDelay - 500 + rand.Next(100)));
            simulation.delayedDelegates.Add(lockOppDelegate);


            if (route.AutomaticBlockSection != null)
            {
                // The block section's direction follows the start signal.
                route.AutomaticBlockSection.DirectionFlag = route.StartSignal.SignalDirection;
            }

            // Attaching comes before wait mode. RevokeDelay later tests AttachedRoute to decide
            // whether a release still applies.
            route.StartSignal.AttachRoute(route);

            PutRouteInWaitMode(simulation, route);

            // Collects tracks in route order. HeadedTowards is overwritten by each track with a
            // non-empty value, so the last such track wins.
            List<Track> tmp = new List<Track>();
            foreach (RouteItem ri in route.Items)
            {
                if (ri.AsObject is Track)
                {
                    tmp.Add(ri.AsTrack);
                    if (route.StartSignal.SignalDirection == Direction.Left)
                    {
                        if (!String.IsNullOrEmpty(ri.AsTrack.HeadedTowardsLeft))
                        {
                            route.StartSignal.HeadedTowards = ri.AsTrack.HeadedTowardsLeft;
                        }
                    }
                    else if (!String.IsNullOrEmpty(ri.AsTrack.HeadedTowardsRight))
                    {
                        route.StartSignal.HeadedTowards = ri.AsTrack.HeadedTowardsRight;
                    }
                }
            }

            Vehicles.Direction dir = route.StartSignal.SignalDirection == Direction.Left ? Vehicles.Direction.Left : Vehicles.Direction.Right;
            // Links each track to the following one in the running direction; the last track gets
            // no link here.
            for (int i = 0; i < tmp.Count - 1; i++)
            {
                tmp[i].SetNext(tmp[i + 1], dir);
            }

            Track beforeStart = simulation.TrackOfSignal(route.StartSignal);
            // Joins the track holding the signal to the route's first track, which RevokeDelay
            // later clears.
            beforeStart.SetNext(tmp[0], dir);

            // A chained route is activated and set recursively. The link between its StartTrack
            // and FirstTrack is written after the recursion, so it replaces the one-track back
            // link the recursion set. It uses this route's direction.
            if (route.ChainedTo != null)
            {
                route.ChainedTo.Active = true;
                route.ChainedTo.StartSignal.SignalAspect = Signal.VisualAspect.Activated;
                SetRoute(simulation, route.ChainedTo);
                if (route.StartSignal.SignalDirection == Direction.Left)
                {
                    route.ChainedTo.StartSignal.FirstTrack.CascadeReferenceFromRight = route.ChainedTo.StartSignal.StartTrack;
                    route.ChainedTo.StartSignal.StartTrack.CascadeReferenceToLeft = route.ChainedTo.StartSignal.FirstTrack;
                }
                else
                {
                    route.ChainedTo.StartSignal.FirstTrack.CascadeReferenceFromLeft = route.ChainedTo.StartSignal.StartTrack;
                    route.ChainedTo.StartSignal.StartTrack.CascadeReferenceToRight = route.ChainedTo.StartSignal.FirstTrack;
                }
            }

        }

        /// <summary>
        /// Every track in the route learns its start signal and simulation. The first track in
        /// route order gets the TrackFirstOccupy handler, and all later tracks get
        /// TrackNonFirstOccupy.
        /// </summary>
        internal static void ConnectOccupationDelegates(Route route, Sim simulation)
        {
            bool first = false;
            for (int i = 0; i < route.Items.Length; i++)
            {
                RouteItem item = route.Items[i];
                if (item.AsObject is Track)
                {
                    item.AsTrack.StartSignal = route.StartSignal;
                    item.AsTrack.simulation = simulation;
                    if (!first)
                    {
                        item.AsTrack.onFirstTrackOccupy = new OnFirstTrackOccupy(TrackFirstOccupy);
                        first = true;
                    }
                    else
                    {
                        item.AsTrack.onNonFirstTrackOccupy = new OnNonFirstTrackOccupy(TrackNonFirstOccupy);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first route, in activeSignals order, from an active signal to the button
        /// that passes three checks. A fleeted signal needs a fleetable route. A red end button
        /// needs the signal turned down. A dark-territory button of the true type also needs the
        /// signal turned down. Each failed check writes RouteStatus, and a later check overwrites
        /// an earlier one. The result is null if the button is not in endbuttons or no route
        /// passes.
        /// </summary>
        public static Route FindRoute(Sim simulation, UI.Buttons.EndButton endbutton)
        {
            Route retval = null;
            int index = simulation.endbuttons.IndexOf(endbutton); // if-pro, ze se netrefime do nejakeho end-buttonu v rade kvuli pozdnimu zachyceni hodnoty
            if (index >= 0 && index < simulation.endbuttons.Count)
            {
                foreach (Signal s in simulation.activeSignals)
                {
                    Route route = simulation.routeList.FindRoute(s, endbutton);
                    if (route != null)
                    {
                        bool routeSettingNotAllowed = false;
                        bool roskRequired = false;
                        bool notFleetableRoute = false;

                        if (route.StartSignal.SignalAspect == Signal.VisualAspect.TurnedUpActivated && !route.Fleetable)
                        {
                            notFleetableRoute = true;
                            simulation.routeList.RouteStatus = RouteErrors.RouteNotFleetable;
                        }

                        if (endbutton.ButtonType == UI.Buttons.EndButton.Type.Red || endbutton.ButtonType == UI.Buttons.EndButton.Type.RedDown || endbutton.ButtonType == UI.Buttons.EndButton.Type.RedUp)
                        {
                            if (route.StartSignal.SignalAspect != Signal.VisualAspect.TurnedDownActivated) // we mustn't use HasDangerLabel, this is more constructorish
                            {
                                routeSettingNotAllowed = true;
                                simulation.routeList.RouteStatus = RouteErrors.RouteMustBeROSToWrongLine;
                            }
                        }

                        if (endbutton.DarkTerritory)
                        {
                            if (endbutton.DarkTerritoryType)
                            {
                                if (route.StartSignal.SignalAspect != Signal.VisualAspect.TurnedDownActivated)
                                {
                                    roskRequired = true;
                                    simulation.routeList.RouteStatus = RouteErrors.RouteMustBeROS;
                                }
                            }
                        }

                        // A rejected route does not end the search; the next active signal is
                        // tried.
                        if (routeSettingNotAllowed || roskRequired || notFleetableRoute)
                        {
                            continue;
                        }

                        retval = route;
                        if (simulation.Console != null)
                        {
                            simulation.Console.Write("Found Route: ", Severity.IMPORTANT);
                            simulation.Console.Write(retval.HoverText, Severity.IMPORTANT);
                        }
                        break;
                    }
                    else if (simulation.Console != null)
                    {
                        simulation.Console.Write("No Settable Routes Found!", Severity.Normal);
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Called when the train enters the route's first track; it returns a proceed aspect to its
        /// stop form. A turned-down proceed resets and detaches only when CALLONROUTESNOTAUTORESET
        /// is off. A turned-up proceed becomes TurnedUp but keeps its route attached. A plain
        /// Proceed becomes Normal and detaches. Any other aspect is left unchanged.
        /// </summary>
        public static void TrackFirstOccupy(Signal signal)
        {
            if (signal.SignalAspect == Signal.VisualAspect.TurnedDownProceed)
            {
                if (!(bool)signal.simulation.Settings["CALLONROUTESNOTAUTORESET"])
                {
                    signal.SignalAspect = Signal.VisualAspect.TurnedDown;
                    signal.DetachRoute();
                    signal.EnabledForProceed = false;
                    signal.WasProceed = false;
                }
            }
            else if (signal.SignalAspect == Signal.VisualAspect.TurnedUpProceed)
            {
                signal.SignalAspect = Signal.VisualAspect.TurnedUp;
                signal.EnabledForProceed = false;
                signal.WasProceed = false;
            }
            else if (signal.SignalAspect == Signal.VisualAspect.Proceed)
            {
                signal.SignalAspect = Signal.VisualAspect.Normal;
                signal.DetachRoute();
                signal.EnabledForProceed = false;
                signal.WasProceed = false;
            }
        }

        /// <summary>
        /// An out-of-sequence occupation puts the attached route back into wait mode, which queues
        /// a new final check. A fleeted signal waiting as TurnedUpActivated is enabled for proceed
        /// again.
        /// </summary>
        public static void TrackNonFirstOccupy(Sim simulation, Signal signal, Track track)
        {
            if (signal.AttachedRoute != null)
            {
                if (simulation.OutOfSequence(signal, track))
                {
                    PutRouteInWaitMode(simulation, signal.AttachedRoute);
                }
                if (signal.AttachedRoute.StartSignal.SignalAspect == Signal.VisualAspect.TurnedUpActivated)
                {
                    signal.AttachedRoute.StartSignal.EnabledForProceed = true;
                    // we don't need to check if the track is the correct one, it should be
                }
            }
        }

        /// <summary>
        /// Moves each proceed aspect back to its activated form and queues FinalSet, gated by
        /// FinalRouteCheckSet. Every call queues one more delayed delegate.
        /// </summary>
        public static void PutRouteInWaitMode(Sim simulation, Route route)
        {
            route.StartSignal.EnabledForProceed = true; // this has to look after the WasProceed property so that it cannot be blocked

            if (route.StartSignal.SignalAspect == Signal.VisualAspect.Proceed)
            {
                route.StartSignal.SignalAspect = Signal.VisualAspect.Activated;
            }
            if (route.StartSignal.SignalAspect == Signal.VisualAspect.TurnedDownProceed)
            {
                route.StartSignal.SignalAspect = Signal.VisualAspect.TurnedDownActivated;
            }
            if (route.StartSignal.SignalAspect == Signal.VisualAspect.TurnedUpProceed)
            {
                route.StartSignal.SignalAspect = Signal.VisualAspect.TurnedUpActivated;
            }

            object[] args = new object[2] { simulation, route };
            FinalRouteChkSt check = new FinalRouteChkSt(FinalRouteCheckSet);
            FinalSt act = new FinalSt(FinalSet);
            DelayedDelegate del = new DelayedDelegate(act, args, check, args);
            simulation.delayedDelegates.Add(del);
        }

        internal delegate bool FinalRouteChkSt(Sim simulation, Route route);
        internal delegate void FinalSt(Sim simulation, Route route);

        /// <summary>
        /// Moves each activated aspect to its proceed form. The salary update and OnRouteSet run
        /// whatever the aspect was.
        /// </summary>
        internal static void FinalSet(Sim simulation, Route route)
        {
            if (route.StartSignal.SignalAspect == Signal.VisualAspect.Activated)
            {
                route.StartSignal.SignalAspect = Signal.VisualAspect.Proceed;
            }
            if (route.StartSignal.SignalAspect == Signal.VisualAspect.TurnedDownActivated)
            {
                route.StartSignal.SignalAspect = Signal.VisualAspect.TurnedDownProceed;
            }
            if (route.StartSignal.SignalAspect == Signal.VisualAspect.TurnedUpActivated)
            {
                route.StartSignal.SignalAspect = Signal.VisualAspect.TurnedUpProceed;
            }

            simulation.salary.Update(Salary.SalaryValues.RouteSet);

            route.OnRouteSet();
        }

        /// <summary>
        /// Gives true only while the signal is enabled for proceed and every item passes. Each
        /// route switch must be in its required real-life state and locked. Unless the signal is
        /// turned down for a call-on, each track must be free, and so must an asymmetrical
        /// neighbour section facing the route's direction. All protections must be ready, and any
        /// proceed delay must have run out. There is no early exit; every item is checked.
        /// </summary>
        internal static bool FinalRouteCheckSet(Sim simulation, Route route)
        {
            bool ok = true;

            if (route.StartSignal.EnabledForProceed)
            { // even when the route is called it may check switches
                foreach (RouteItem item in route.Items)
                {
                    if (item.AsObject is Switch)
                    {
                        if (item.AsSwitch.SwitchStateRealLife == item.RequiredState)
                        {
                            if (!item.AsSwitch.Locked)
                            {
                                ok = false;
                            }
                        }
                        else
                        {
                            ok = false;
                        }
                    }
                    if (item.AsObject is Track)
                    {

                        if (route.StartSignal.SignalAspect != Signal.VisualAspect.TurnedDownActivated)
                        {
                            if (item.AsTrack.Occupied)
                            {
                                ok = false;
                            }
                            Direction dir = route.StartSignal.SignalDirection;
                            if (item.AsTrack.sectionLeft != null)
                            {
                                // For example, an AsymmetricalLeft section that is occupied blocks
                                // a Left route only; a Right route ignores it.
                                if (item.AsTrack.sectionLeft.SymmetryType == Section.Symmetry.AsymmetricalLeft && dir == Direction.Left && item.AsTrack.sectionLeft.IsSectionOccupied)
                                {
                                    ok = false;
                                }
                                if (item.AsTrack.sectionLeft.SymmetryType == Section.Symmetry.AsymmetricalRight && dir == Direction.Right && item.AsTrack.sectionLeft.IsSectionOccupied)
                                {
                                    ok = false;
                                }
                            }
                            if (item.AsTrack.sectionRight != null)
                            {
                                if (item.AsTrack.sectionRight.SymmetryType == Section.Symmetry.AsymmetricalLeft && dir == Direction.Left && item.AsTrack.sectionRight.IsSectionOccupied)
                                {
                                    ok = false;
                                }
                                if (item.AsTrack.sectionRight.SymmetryType == Section.Symmetry.AsymmetricalRight && dir == Direction.Right && item.AsTrack.sectionRight.IsSectionOccupied)
                                {
                                    ok = false;
                                }
                            }
                        }
                    }
                    if (item.Protection != null)
                    {
                        if (!item.Protection.Ready)
                        {
                            ok = false;
                        }
                    }
                }
                if (route.StartSignal.DelaySignalToProceed)
                {
                    if (route.StartSignal.TimeToProceed > simulation.timer.Now)
                    {
                        ok = false;
                    }
                }
            }
            else
            {
                ok = false;
            }

            return ok;
        }

        /// <summary>
        /// Sets the routes in order. Every route but the first is marked Activated first, while the
        /// first keeps the aspect it already has.
        /// </summary>
        internal static void SetSuperRoute(Sim sim, SuperRoute potentialSuperRoute)
        {
            foreach (Route route in potentialSuperRoute)
            {
                if (potentialSuperRoute.IndexOf(route) != 0)
                {
                    route.StartSignal.SignalAspect = Signal.VisualAspect.Activated;
                }
                SetRoute(sim, route);
            }
        }

        internal delegate void ThrowSw(Route route, Switch sw, Switch.State state, bool incrRouteCount);

        internal delegate void LockOppMovement(Sim simulation, Route route);
        /// <summary>
        /// Marks every track of the route with the start signal's direction; it is scheduled from
        /// SetRoute.
        /// </summary>
        internal static void LockOppositeMovement(Sim simulation, Route route)
        {
            for (int i = 0; i < route.Items.Length; i++)
            {
                RouteItem item = route.Items[i];
                if (item.AsObject is Track)
                {
                    Track track = item.AsTrack;
                    track.direction = route.StartSignal.SignalDirection;
                }
            }
        }


        #region "Route locking: RouteCheck struct"
        /// <summary>
        /// Result of routeList.CheckRoute. CheckSuperRoute needs switchesCheck and
        /// flankingAvailable true and oppositeMovement, autoblocksectionProblem and
        /// oppositeSignalProblem false, and, for all but the first route, startSignalActive false.
        /// </summary>
        public struct RouteCheck
        {
            public bool startSignalActive;
            public bool switchesCheck;
            public bool oppositeMovement;
            public bool flankingAvailable;
            public bool autoblocksectionProblem;
            public bool oppositeSignalProblem;
            public bool cooperationProblem;
            public List<String> lockedSwitches;
        }
        #endregion

        /// <summary>
        /// Takes the first super route, in activeSignals order, whose start signal and end match.
        /// The search stops at that match even when its check fails, and then null is returned
        /// without trying other candidates.
        /// </summary>
        internal static SuperRoute FindSuperRoute(Sim sim, UI.Buttons.EndButton endbutton)
        {
            SuperRoute retval = null;
            bool found = false;
            foreach (Signal start in sim.activeSignals)
            {
                foreach (SuperRoute sroute in sim.routeList.SuperRoutes)
                {
                    if (sroute.StartSignal == start && sroute.EndSignal == endbutton)
                    {
                        if (CheckSuperRoute(sim, sroute))
                        {
                            retval = sroute;
                        }
                        found = true;
                        break;
                    }
                }
                if (found)
                {
                    break;
                }
            }
            return retval;
        }

        /// <summary>
        /// Checks the routes in order and stops at the first failure. Each start signal must be
        /// Activated or Proceed. No route may be occupied. Danger labels on either signal are
        /// allowed only with SUPERROUTEEXPERT. CheckRoute's result must pass. RouteStatus is
        /// written only for the occupancy and danger-label failures.
        /// </summary>
        private static bool CheckSuperRoute(Sim sim, SuperRoute super)
        {
            bool ok = true;
            foreach (Route route in super)
            {
                // CheckRoute is evaluated for every route visited, before any of the tests below.
                Interlocking.RouteCheck check = sim.routeList.CheckRoute(sim, route);
                if (route.StartSignal.SignalAspect != Signal.VisualAspect.Activated && route.StartSignal.SignalAspect != Signal.VisualAspect.Proceed)
                {
                    ok = false;
                    break;
                }
                if (route.Occupied)
                {
                    ok = false;
                    sim.routeList.RouteStatus = RouteErrors.RouteTrackInSuperRouteOccupied;
                    break;
                }
                if (route.EndSignal.HasDangerLabel() && !(bool)sim.Settings["SUPERROUTEEXPERT"])
                {
                    ok = false;
                    sim.routeList.RouteStatus = RouteErrors.RouteDangerLabelFoundInSuperRoute;
                    break;
                }
                if (route.StartSignal.HasDangerLabel() && !(bool)sim.Settings["SUPERROUTEEXPERT"])
                {
                    ok = false;
                    sim.routeList.RouteStatus = RouteErrors.RouteDangerLabelFoundInSuperRoute;
                    break;
                }
                if (check.switchesCheck && !check.oppositeMovement && check.flankingAvailable && !check.autoblocksectionProblem)
                {
                    // A later route whose start signal is already active is refused, because
                    // SetSuperRoute will activate it itself.
                    if (super.IndexOf(route) != 0 && check.startSignalActive)
                    {
                        ok = false;
                        break;
                    }
                }
                else
                {
                    ok = false;
                    break;
                }
                if (check.oppositeSignalProblem)
                {
                    ok = false;
                    break;
                }
            }
            return ok;
        }
    }
}
