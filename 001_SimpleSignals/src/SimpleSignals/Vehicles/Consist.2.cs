/*
 * Implements the part of a consist (a train on the track layout) that decides where it may stop,
 * when it departs from a platform, and how it carries out its queued movement orders: couple,
 * uncouple, renumber, turnaround and call. DoMovementOrders takes orders from the head of
 * CurrentOrders; each order must first pass its matching Check method, which compares the order's
 * station and track with the tracks under the train. On holds those tracks, and On.Last is the
 * front of the train in its current direction. Most order actions remove their order and then
 * raise the orders-changed event through UpdateOrders. The rest of the file runs driver radio
 * calls: each call sets DriverCommunication, and its result handler clears the flag, schedules a
 * retry, or calls again.
 */
using System;
using Common.Helpers;
using System.Collections.Generic;
using System.Windows.Forms;
using SimpleSignals.GamePlay;

using SimpleSignals.Infrastructure;
using SimpleSignals.MovementOrders;
using SimpleSignals.TimeTable;
using SimpleSignals.Simulation;

namespace SimpleSignals.Vehicles
{
    public partial class Consist
    {
        /// <summary>
        /// Setting this to true also sets CoupledPlatformStop. Setting it to false leaves
        /// CoupledPlatformStop unchanged, so that flag stays set until something clears it
        /// directly.
        /// </summary>
        public bool IsAtPlatformStop
        {
            get
            {
                return this.isAtPlatformStop;
            }
            set
            {
                this.isAtPlatformStop = value;
                if (isAtPlatformStop)
                {
                    CoupledPlatformStop = true;
                }
            }

        }

        /// <summary>
        /// A location suits a stop when every track under the train is a spawn point. Otherwise no
        /// interior track under the train may lack a platform, and the front track must be a spawn
        /// point or have a platform. Passenger trains also reject interior tracks that are marked
        /// timetable-stop-only. With an empty On list, CompleteTrainOnBoundaryTracks returns true,
        /// so this returns true before On.Last is read.
        /// </summary>
        internal bool IsSuitableForStopping()
        {
            bool result = false;
            // A train standing wholly on boundary (spawn point) tracks is accepted at once, before
            // any platform rule is checked.
            if (this.CompleteTrainOnBoundaryTracks())
            {
                return true;
            }
            bool flag = true;
            if (this.Vehicles.IsPassengerTrain())
            {
                for (int i = 0; i < this.On.Count; i++)
                {
                    Track track = On[i];
                    if ((track.TrackType == Track.Type.Interior) && (!track.HasPlatform || track.IsTimeTableStopOnly))
                    {
                        flag = false;
                        break;
                    }
                }
            }
            else
            {
                for (int j = 0; j < this.On.Count; j++)
                {
                    Track track2 = On[j];
                    if ((track2.TrackType == Track.Type.Interior) && !track2.HasPlatform)
                    {
                        flag = false;
                        break;
                    }
                }
            }
            // This front-track test runs for both kinds of train. It can reject a location even
            // when every track under the train passed the loop above.
            if ((this.On.Last.TrackType != Track.Type.SpawnPoint) && (!this.On.Last.HasPlatform))
            {
                flag = false;
            }
            result = flag;
            return result;
        }


        /// <summary>
        /// This returns true only when no track in On has a type other than SpawnPoint. An empty
        /// list counts as true.
        /// </summary>
        private bool CompleteTrainOnBoundaryTracks()
        {
            bool result = true;
            for (int i = 0; i < this.On.Count; i++)
            {
                if (On[i].TrackType != Track.Type.SpawnPoint)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }


        public bool CoupledPlatformStop
        {
            get { return coupledPlatformStop; }
            set { coupledPlatformStop = value; }
        }

        /// <summary>
        /// Returns DateTime.MaxValue when platform is null or no stop matches. Stops are scanned in
        /// order. A stop in the same station sets the result, and a later stop in that station
        /// overwrites it. A stop on the exact platform sets the result and usually ends the scan.
        /// When a stop has no departure time that applies, the current simulation time is used,
        /// which means depart now.
        /// </summary>
        public DateTime GetDepartureTime(Platform platform)
        {
            DateTime result = DateTime.MaxValue;
            if (platform != null)
            {
                for (int i = 0; i < this.PlatformStops.Count; i++)
                {
                    var pl = PlatformStops[i];
                    // Each stop's reference date is computed against ExpectedTime before its
                    // Depart value is read below.
                    TimeTableItem.ComputeReferenceDate(this.ExpectedTime, pl);
                    // For passenger trains, the timetabled Depart counts only for ArriveDepart and
                    // DepartOnly stops. Any other stop type means depart now.
                    if (vehicles.IsPassengerTrain())
                    {
                        if (platform.Station == pl.Platform.Station)
                        {
                            if (pl.StopType == PlatformItem.PlatformStopType.ArriveDepart || pl.StopType == PlatformItem.PlatformStopType.DepartOnly)
                            {
                                result = pl.Depart;
                            }
                            else
                            {
                                result = this.simulation.timer.Now;
                            }
                        }
                        if (pl.Platform == platform)
                        {
                            if (pl.StopType == PlatformItem.PlatformStopType.ArriveDepart || pl.StopType == PlatformItem.PlatformStopType.DepartOnly)
                            {
                                result = pl.Depart;
                            }
                            else
                            {
                                result = this.simulation.timer.Now;
                            }
                            break;
                        }
                    }
                    else
                    {
                        // For other trains, each stop first gives today's date plus the stop's
                        // departure time of day. For example, with now at 14:20 and Depart at
                        // 06:05 on some other date, the result is today at 06:05. The checks below
                        // may then replace it with now.
                        DateTime now = simulation.timer.Now;
                        result = now.Date + pl.Depart.TimeOfDay;
                        if (platform.Station == pl.Platform.Station)
                        {
                            if (pl.StopType == PlatformItem.PlatformStopType.ArriveDepart)
                            {
                                // The dwell is Depart minus Arrive. For example, an arrival at
                                // 10:00 and departure at 10:08 gives 8 minutes, which is 10 or
                                // less, so the train may leave now. A departure at 10:15 gives 15
                                // minutes, so the timetabled time is kept.
                                TimeSpan t = pl.Depart - pl.Arrive;
                                if (t.TotalMinutes <= 10)
                                {
                                    result = this.simulation.timer.Now;
                                }
                            }
                            else if (pl.StopType == PlatformItem.PlatformStopType.DepartOnly)
                            {
                                result = this.simulation.timer.Now;
                            }
                            else
                            {
                                result = this.simulation.timer.Now;
                            }
                        }
                        if (pl.Platform == platform)
                        {
                            if (pl.StopType == PlatformItem.PlatformStopType.ArriveDepart)
                            {
                                TimeSpan t2 = pl.Depart - pl.Arrive;
                                // On the exact platform, a dwell longer than 10 minutes ends the
                                // scan and keeps today's date plus the departure time. A dwell of
                                // 10 minutes or less sets now without leaving the loop, so a later
                                // stop in the list can still replace it.
                                if (t2.TotalMinutes <= 10)
                                {
                                    result = this.simulation.timer.Now;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else if (pl.StopType == PlatformItem.PlatformStopType.DepartOnly)
                            {
                                result = this.simulation.timer.Now;
                                break;
                            }
                            else
                            {
                                result = this.simulation.timer.Now;
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// True only when CurrentOrders exists and holds at least one order. Callers check this
        /// before reading CurrentOrders.First.
        /// </summary>
        private bool HasMovementOrders()
        {
            if (this.CurrentOrders != null && this.CurrentOrders.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when the head order is a turnaround whose location matches the front track but
        /// which cannot be carried out there now.
        /// </summary>
        private bool TurnAroundFittingError()
        {
            bool result = false;
            if (this.HasMovementOrders() && this.CurrentOrders.First.Value.MovementKind == MovementOrder.Kind.Turnaround && this.IsProblemExecutingTurnAroundOrder((TurnaroundOrder)this.CurrentOrders.First.Value))
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Reports a problem only in one case: the turnaround's place matches the front track
        /// (On.Last) but CheckTurnAroundOrder rejects it. One reason CheckTurnAroundOrder can
        /// reject it is that the rear track is an interior track with no platform.
        /// </summary>
        private bool IsProblemExecutingTurnAroundOrder(TurnaroundOrder order)
        {
            bool result = false;
            bool flag = this.TurnAroundOccursOn(this.On.Last);
            bool flag2 = this.CheckTurnAroundOrder(order);
            if (flag && !flag2)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// The track matches when the order names no turnaround track or names exactly this track,
        /// and in both cases the track belongs to the order's station. Returns false when the head
        /// order is not a turnaround.
        /// </summary>
        private bool TurnAroundOccursOn(Track track)
        {
            bool result = false;
            if (this.HasMovementOrders() && this.CurrentOrders.First.Value.MovementKind == MovementOrder.Kind.Turnaround)
            {
                bool flag = true;
                TurnaroundOrder turnaroundOrder = (TurnaroundOrder)this.CurrentOrders.First.Value;
                if (!string.IsNullOrEmpty(turnaroundOrder.TurnAroundTrack) && this.simulation.TrackByDescription(turnaroundOrder.TurnAroundTrack) != track)
                {
                    flag = false;
                }
                if (!this.simulation.IsMemberOfStation(turnaroundOrder.TurnAroundStation, track))
                {
                    flag = false;
                }
                result = flag;
            }
            return result;
        }

        /// <summary>
        /// Runs head orders one after another until one fails its check, the list empties, or a
        /// couple, uncouple or call order has run. Renumber and turnaround orders let the loop go
        /// on to the next order, so a turnaround followed by a renumber can both run in one pass.
        /// CheckOrder returns false for any kind it does not list, which ends the loop.
        /// </summary>
        private void DoMovementOrders()
        {
            bool flag = false;
            while (this.CurrentOrders.Count > 0 && !flag)
            {
                bool flag2 = this.CheckOrder(this.CurrentOrders.First.Value);
                if (!flag2)
                {
                    break;
                }
                switch (this.CurrentOrders.First.Value.MovementKind)
                {
                    case MovementOrder.Kind.Couple:
                        // Couple, uncouple and call end this pass. Coupling and uncoupling are
                        // only requested through the consist list here, and a call order stays at
                        // the head of the list, so later orders wait until a later pass.
                        this.DoCoupleOrder();
                        flag = true;
                        break;
                    case MovementOrder.Kind.Renumber:
                        this.DoRenumberOrder();
                        break;
                    case MovementOrder.Kind.Turnaround:
                        this.DoTurnAroundOrder();
                        break;
                    case MovementOrder.Kind.Uncouple:
                        this.DoUnCoupleOrder();
                        flag = true;
                        break;
                    case MovementOrder.Kind.Call:
                        this.DoCallOrder();
                        flag = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Looks through the orders from the head. It returns true, with mo set to the first couple
        /// order, only when that couple order is preceded by nothing but turnaround orders. Any
        /// other kind of order first, an empty list, or a list of only turnarounds returns false
        /// and leaves mo unchanged.
        /// </summary>
        private bool CoupleExistsAfterTurnArounds(ref MovementOrder mo)
        {
            bool flag = true;
            bool result = false;
            var enumerator = this.CurrentOrders.GetEnumerator();
            while (enumerator.MoveNext())
            {
                MovementOrder movementOrder = enumerator.Current;
                if (movementOrder.MovementKind != MovementOrder.Kind.Turnaround && movementOrder.MovementKind != MovementOrder.Kind.Couple)
                {
                    flag = false;
                    break;
                }
                if (movementOrder.MovementKind == MovementOrder.Kind.Couple)
                {
                    result = true;
                    mo = movementOrder;
                    break;
                }
            }
            if (flag)
            {
                return result;
            }
            return false;
        }

        /// <summary>
        /// The order is removed from the list before the consist list is asked to uncouple. The
        /// request then receives the order object itself and not the list head.
        /// </summary>
        private void DoUnCoupleOrder()
        {
            UncoupleOrder cc = this.CurrentOrders.First.Value as UncoupleOrder;
            this.CurrentOrders.RemoveFirst();
            this.simulation.consistList.RequestUncouple(this, cc);
        }

        /// <summary>
        /// CoupleTarget must already be set. CheckCoupleOrder rejects the order when it is null,
        /// and DoMovementOrders only reaches this method after that check.
        /// </summary>
        private void DoCoupleOrder()
        {
            CoupleOrder cc = this.CurrentOrders.First.Value as CoupleOrder;
            this.CurrentOrders.RemoveFirst();
            this.simulation.consistList.RequestCouple(this, this.CoupleTarget, cc);
        }

        /// <summary>
        /// DoingCallOrder makes sure the driver calls in only once. The call order is not removed
        /// here, and CheckCallOrder returns false while DoingCallOrder is set, so DoMovementOrders
        /// stops at this order on later passes.
        /// </summary>
        private void DoCallOrder()
        {
            if (!this.DoingCallOrder)
            {
                this.DoingCallOrder = true;
                this.CallInForOrder();
            }
        }

        /// <summary>
        /// Reverses the train in place. The direction is flipped, and the distance is measured
        /// again from the other end of the occupied tracks. The track list is reversed so that
        /// On.Last becomes the new front, and the cached view ahead is flushed. The head order must
        /// still be a turnaround here, because it is read before it is removed.
        /// </summary>
        private void DoTurnAroundOrder()
        {
            if (this.CurrentDirection == Direction.Left)
            {
                this.CurrentDirection = Direction.Right;
            }
            else
            {
                this.CurrentDirection = Direction.Left;
            }
            // The new distance is the gap left at the other end. For example, 500 m of track under
            // the train, a 120 m train and a distance of 100 m give 500 - 120 - 100 = 280 m.
            double distance = this.On.Length - this.Length - this.distance;
            this.Distance = distance;
            this.On.Reverse();
            this.Ahead.Flush();
            TurnaroundOrder turnaroundOrder = (TurnaroundOrder)this.CurrentOrders.First.Value;
            // A stack turnaround makes the train wait on its stack. If the stack waits for a
            // signal, the access track's signal for the new direction is recorded. If the access
            // track is not reserved, the link on one side is cleared: the right link when the
            // spawn direction is Left, otherwise the left link.
            if (turnaroundOrder.StackTurnAround)
            {
                this.WaitingOnStack = true;
                SpawnStack memberOfStack = On.Last.MemberOfStack;
                if (memberOfStack.WaitForSignal)
                {
                    this.StackWaitForSignal = memberOfStack.Access.Signal(this.CurrentDirection);
                }
                Track access = memberOfStack.Access;
                if (access.Reserved == null)
                {
                    if (memberOfStack.Spawn.SpawnDirection == SimpleSignals.Direction.Left)
                    {
                        access.Right = null;
                    }
                    else
                    {
                        access.Left = null;
                    }
                }
            }
            // The order is removed only after its StackTurnAround flag has been read above.
            this.CurrentOrders.RemoveFirst();
            this.ClearTurnAroundMarkers();
            if (this.vehicles.IsLocoHauled)
            {
                // Loco-hauled trains go into ChangingDirection mode. Other trains go into
                // SwitchingCab mode.
                this.ConsistMode = Mode.ChangingDirection;
            }
            else
            {
                this.ConsistMode = Mode.SwitchingCab;
            }
            this.PlatformCache.Clear();
            this.UpdateOrders();
            // The platform cache is cleared because the front track has changed. The timeout
            // passed on is the vehicles' TurnAroundTime multiplied by 1000, and the train must
            // then run its departure procedure again.
            this.SetTimeOut(this.vehicles.TurnAroundTime * 1000);
            this.NeedsToExecuteDepartureProcedure = true;
            if (this.SpecialPullForwardTurnAround)
            {
                this.SpecialPullForwardTurnAround = false;
            }
        }

        /// <summary>
        /// Gives the train its new ID, then loads the timetable entry for that ID. IsExtra supplies
        /// the key that FindItem uses. If no timetable entry is found, soft orders stored under the
        /// new ID replace the current orders. If there are none, the orders left after this one
        /// stay as they are.
        /// </summary>
        private void DoRenumberOrder()
        {
            RenumberOrder order = this.CurrentOrders.First.Value as RenumberOrder;
            this.ID = order.RenumberID;
            this.CurrentOrders.RemoveFirst();
            string text;
            bool isExtra = this.simulation.schedule.IsExtra(this.ID, out text);
            TimeTableItem timeTableItem = this.simulation.schedule.FindItem(text);
            if (timeTableItem != null)
            {
                this.TrainInstructions = timeTableItem.TrainInstructions;
                if (isExtra)
                {
                    // An extra train gets an empty order list. Otherwise it gets a list built from
                    // the timetable entry's orders, or an empty list when that entry has none.
                    this.CurrentOrders = new MovementOrderList();
                }
                else if (timeTableItem.Orders != null)
                {
                    this.CurrentOrders = new MovementOrderList(timeTableItem.Orders);
                }
                else
                {
                    this.CurrentOrders = new MovementOrderList();
                }
                this.PreparedOrders = new MovementOrderList();
                this.HeadedTowards = timeTableItem.HeadedTowards;
                this.ExitFullName = timeTableItem.End_NX;
                // The old platform stops are kept in a local list before PlatformStops is cleared,
                // so they can be handed over below for non-extra trains.
                List<PlatformItem> list = new List<PlatformItem>();
                list.AddRange(this.PlatformStops);
                this.PlatformStops.Clear();
                PlatformItem[] platformStops = timeTableItem.GetPlatformStops();

                if (isExtra)
                {
                    foreach (PlatformItem item in platformStops)
                    {
                        // For an extra train, each timetable stop becomes a new stop that departs
                        // at the current simulation time. A stop with an arrival of
                        // DateTime.MaxValue becomes DepartOnly; every other stop becomes
                        // ArriveDepart.
                        PlatformItem.PlatformStopType type = PlatformItem.PlatformStopType.ArriveDepart;

                        if (item.Arrive == DateTime.MaxValue)
                        {
                            type = PlatformItem.PlatformStopType.DepartOnly;
                        }

                        this.platformStops.Add(new PlatformItem(item.Platform, item.Arrive, simulation.timer.Now, type));
                    }
                }
                else
                {
                    // Reference dates are computed against ExpectedTime before the stops are
                    // added, as GetDepartureTime also does.
                    for (int i = 0; i < platformStops.Length; i++)
                    {
                        TimeTableItem.ComputeReferenceDate(this.ExpectedTime, platformStops[i]);
                    }
                    this.PlatformStops.AddRange(platformStops);
                }
                
                // Only non-extra trains hand over the old stops and run the platform checks again.
                if (!isExtra)
                {
                    ConsistList.HandoverPlatformStops(this, list);
                    ConsistList.DoPlatformChecks(this, this.simulation);
                }
            }
            else if (this.simulation.SoftOrders.ContainsKey(this.ID))
            {
                this.CurrentOrders = new MovementOrderList(this.simulation.SoftOrders[this.ID]);
            }
            // PreparedOrders is reset on every path, so orders prepared under the old ID do not
            // carry over. Listeners are then told about both the order change and the stop/start
            // change.
            this.PreparedOrders = new MovementOrderList();
            this.UpdateOrders();
            this.simulation.consist_onStopOrStart(this);
        }

        /// <summary>
        /// Sends each order to the check for its kind. The as-casts rely on MovementKind agreeing
        /// with the order's real type. Any kind not listed here returns false.
        /// </summary>
        private bool CheckOrder(MovementOrder order)
        {
            bool result = false;
            switch (order.MovementKind)
            {
                case MovementOrder.Kind.Couple:
                    result = this.CheckCoupleOrder(order as CoupleOrder);
                    break;
                case MovementOrder.Kind.Renumber:
                    result = this.CheckRenumberOrder(order as RenumberOrder);
                    break;
                case MovementOrder.Kind.Turnaround:
                    result = this.CheckTurnAroundOrder(order as TurnaroundOrder);
                    break;
                case MovementOrder.Kind.Uncouple:
                    result = this.CheckUnCoupleOrder(order as UncoupleOrder);
                    break;
                case MovementOrder.Kind.Call:
                    result = this.CheckCallOrder(order as CallOrder);
                    break;
            }
            return result;
        }



        /// <summary>
        /// All conditions are tested and any failure gives false. The order's track, if one is
        /// named, must be the front track, and the front track must belong to the order's station.
        /// A standing train must be at a place that suits stopping unless the LOCATIONSTOPEXPERT
        /// setting is on. There must be at least two cars to split.
        /// </summary>
        private bool CheckUnCoupleOrder(UncoupleOrder uncoupleOrder)
        {
            bool result = true;
            if (uncoupleOrder.Track != null && (uncoupleOrder.Track.Length > 0) && uncoupleOrder.Track != On.Last.Description)
            {
                result = false;
            }
            if (!this.simulation.IsMemberOfStation(uncoupleOrder.Station, On.Last))
            {
                result = false;
            }
            if (this.Speed == 0 && !this.IsSuitableForStopping() && !(bool)this.simulation.Settings["LOCATIONSTOPEXPERT"])
            {
                result = false;
            }
            if (Vehicles.CarCount < 2)
            {
                result = false;
            }
            return result;
        }

        private bool CheckCoupleOrder(CoupleOrder couple)
        {
            bool result = true;
            if (this.CoupleTarget == null)
            {
                result = false;
            }
            else
            {
                Consist c;
                Consist c2;
                // The pair is passed to CouplersMatch in a fixed order that depends on direction.
                // Heading left, the target comes first and this train second; otherwise this train
                // comes first.
                if (this.CurrentDirection == Direction.Left)
                {
                    c = this.CoupleTarget;
                    c2 = this;
                }
                else
                {
                    c = this;
                    c2 = this.CoupleTarget;
                }
                if (!this.simulation.consistList.CouplersMatch(c, c2))
                {
                    result = false;
                }
                if (couple.ID_Partner != this.CoupleTarget.ID)
                {
                    result = false;
                }
                if (!string.IsNullOrEmpty(couple.Track) && couple.Track != On.Last.Description)
                {
                    result = false;
                }
                // Unlike the uncouple check, this location rule applies whatever the speed, and
                // the LOCATIONSTOPEXPERT setting lifts it in the same way.
                if (!this.IsSuitableForStopping() && !(bool)this.simulation.Settings["LOCATIONSTOPEXPERT"])
                {
                    result = false;
                }
                // If the front track is not in the order's station, the order is still accepted
                // when the front track has a platform and the rear track (On.First) is in that
                // station.
                if (!simulation.IsMemberOfStation(couple.Station, On.Last))
                {
                    if (!On.Last.HasPlatform)
                    {
                        result = false;
                    }
                    else if (!simulation.IsMemberOfStation(couple.Station, On.First))
                    {
                        result = false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Besides checking the track and station, this rejects the order while a call is already
        /// in progress. That is how DoCallOrder's single call holds the order queue.
        /// </summary>
        private bool CheckCallOrder(CallOrder callOrder)
        {
            bool result = true;
            if (!string.IsNullOrEmpty(callOrder.Track) && callOrder.Track != On.Last.Description)
            {
                result = false;
            }
            if (!this.simulation.IsMemberOfStation(callOrder.Station, On.Last))
            {
                result = false;
            }
            if (this.DoingCallOrder)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// The named turnaround track may be anywhere under the train, not only at the front. The
        /// station check is skipped during a special pull-forward turnaround. The rear track, which
        /// becomes the front after reversing, must not be an interior track without a platform.
        /// </summary>
        private bool CheckTurnAroundOrder(TurnaroundOrder turnAround)
        {
            bool result = true;
            if (!string.IsNullOrEmpty(turnAround.TurnAroundTrack) && !this.On.Contains(this.simulation.TrackByDescription(turnAround.TurnAroundTrack)))
            {
                result = false;
            }
            if (!this.SpecialPullForwardTurnAround && !this.simulation.IsMemberOfStation(turnAround.TurnAroundStation, this.On.Last))
            {
                result = false;
            }
            if (this.On.First.TrackType == Track.Type.Interior && !this.On.First.HasPlatform)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Passes when any named renumber track is the front track and the front track belongs to
        /// the renumber station.
        /// </summary>
        private bool CheckRenumberOrder(RenumberOrder renumber)
        {
            bool result = true;
            if (renumber.RenumberTrack != null && (renumber.RenumberTrack.Length > 0) && renumber.RenumberTrack != this.On.Last.Description)
            {
                result = false;
            }
            if (!this.simulation.IsMemberOfStation(renumber.RenumberStation, this.On.Last))
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// OrdersLocked decides which path handles prepared orders. Both paths pause the simulation
        /// timer while a modal message box is shown.
        /// </summary>
        internal void SubmitOrders()
        {
            if (this.OrdersLocked)
            {
                this.TransferDelayedOrders();
                return;
            }
            this.TransferImmediateOrders();
        }

        /// <summary>
        /// Shows a localized message, with TRAIN filled in, and then discards the prepared orders.
        /// The timer is restarted whatever the dialog returns.
        /// </summary>
        private void TransferImmediateOrders()
        {
            this.simulation.timer.Pause();
            string text = this.simulation.Loc.Get(100u, StringHelper.Macro("TRAIN", this.ID));
            if (MessageBox.Show(text, "DEMO", MessageBoxButtons.OK, MessageBoxIcon.Asterisk) == DialogResult.OK)
            {
                this.PreparedOrders = new MovementOrderList();
                this.UpdateOrders();
            }
            this.simulation.timer.Start();
        }

        /// <summary>
        /// Also resets TimeToTransferPreparedOrders to DateTime.MaxValue, so no delayed transfer is
        /// left pending.
        /// </summary>
        public void TransferDelayedOrders()
        {
            this.simulation.timer.Pause();
            if (MessageBox.Show("The demo does not allow issuing movement orders to drivers. Train " + this.ID + " will not receive the prepared orders.", "DEMO", MessageBoxButtons.OK, MessageBoxIcon.Asterisk) == DialogResult.OK)
            {
                this.PreparedOrders = new MovementOrderList();
                this.TimeToTransferPreparedOrders = DateTime.MaxValue;
                this.UpdateOrders();
            }
            this.simulation.timer.Start();
        }



        /// <summary>
        /// Raises onOrdersChange with this consist when a handler is attached. Methods that change
        /// CurrentOrders or PreparedOrders call this afterwards.
        /// </summary>
        public void UpdateOrders()
        {
            if (this.onOrdersChange != null)
            {
                this.onOrdersChange(this);
            }
        }

        public bool SpecialReverseTurnAround
        {
            get { return specialReverseTurnAround; }
            set { specialReverseTurnAround = value; }
        }

        /// <summary>
        /// Puts a turnaround order with placeholder values (-1 and empty strings) at the head of
        /// the list and runs it at once, without CheckTurnAroundOrder. DoTurnAroundOrder reads that
        /// head order and removes it.
        /// </summary>
        internal void InstructSpecialTurnAround()
        {
            this.SpecialReverseTurnAround = true;
            this.CurrentOrders.AddFirst(new TurnaroundOrder(-1, -1, this.ID, "", "", -1));
            this.DoTurnAroundOrder();
        }


        /// <summary>
        /// Walks back from the rear track (On.First), against the direction of travel, through
        /// cascaded tracks. It then adds the last track reached and its next neighbour in that
        /// direction, if there is one. The answer is true when a signal facing back is found before
        /// any occupied track other than the rear track. It is false when an occupied track comes
        /// first or no such signal is found. newBehindQueue receives the collected tracks without
        /// its first entry.
        /// </summary>
        internal bool CheckTurnAroundToOrigin(out ConsistQueue newBehindQueue)
        {
            bool flag = true;
            bool result = false;
            ConsistQueue consistQueue = new ConsistQueue();
            Track track = this.On.First;
            // The cascade walk takes a signal direction converted from the vehicle direction,
            // while Next and Signal below take the vehicle direction.
            for (SimpleSignals.Direction dir = VehDirectionToSigDirection(Opposite(this.CurrentDirection)); track.HasCascadeFrom(dir); track = track.CascadeFrom(dir))
            {
                consistQueue.Enqueue(track);
            }
            consistQueue.Enqueue(track);
            if (track.Next(Opposite(this.CurrentDirection)) != null)
            {
                consistQueue.Enqueue(track.Next(Opposite(this.CurrentDirection)));
            }
            newBehindQueue = new ConsistQueue();
            newBehindQueue.Enqueue(consistQueue);
            newBehindQueue.Dequeue();
            for (int i = 0; i < consistQueue.Count; i++)
            {
                Track track2 = consistQueue[i];
                // The scan stops at the first track that either blocks the way or carries a
                // backward-facing signal. An occupied track is tested first, so an occupied track
                // that also has a signal still gives false.
                if (track2.Occupied && track2 != this.On.First)
                {
                    flag = false;
                    break;
                }
                if (track2.Signal(Opposite(this.CurrentDirection)) != null)
                {
                    result = true;
                    break;
                }
            }
            if (flag)
            {
                return result;
            }
            return false;
        }

        /// <summary>
        /// Two tracks are connected only when each links to the other on opposite sides. If either
        /// track is null, the result is false.
        /// </summary>
        private bool IsConnectedTrack(Track A, Track B)
        {
            return !(A == null) && !(B == null) && ((A.Left == B && B.Right == A) || (A.Right == B && B.Left == A));
        }

        public LocalizationAgent Loc
        {
            get { return this.simulation.Loc; }
        }

        /// <summary>
        /// The driver phones the dispatcher from the front track to report that power is back.
        /// c_OnResultTrainCallsInForPower handles the answer.
        /// </summary>
        private void CallInForPowerAfterReturn()
        {
            this.DriverCommunication = true;
            SimpleSignals.Comm.CommConversation converse = new SimpleSignals.Comm.CommConversation(this, SimpleSignals.Comm.CommConversation.ConversationType.TrainCallsInAsThereIsPowerAgain, this.ID, this.Loc.Get(0, "Dispatcher") + " " + simulation.ThisBox, this.simulation);
            converse.ID = this.ID;
            converse.macros = new Dictionary<string, string>();
            converse.macros.Add("TRAIN", this.ID);
            converse.macros.Add("THISBOX", this.simulation.ThisBox);
            converse.macros.Add("TRACK", this.on.Last.FriendlyName);
            converse.OnResult += new SimpleSignals.Comm.CommConversation.CommConversationResult(this.c_OnResultTrainCallsInForPower);
            converse.Call(this.simulation.TranslateTrackToPhone(this.On.Last, VehDirectionToSigDirection(this.CurrentDirection)), SimpleSignals.Comm.CommSystem.Transceivers.Track, SimpleSignals.Comm.CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// Ack clears the earthed-catenary and emergency-brake flags and raises the pantographs.
        /// Deny schedules another power request 600 to 800 seconds of simulation time later.
        /// Indeterminate calls again at once. For any other result, DriverCommunication stays set.
        /// </summary>
        private void c_OnResultTrainCallsInForPower(SimpleSignals.Comm.CommConversation.CommResult result)
        {
            if (result == SimpleSignals.Comm.CommConversation.CommResult.Ack)
            {
                this.DidRunInToEarthedCatenary = false;
                this.EmergencyBrakeTriggered = false;
                this.vehicles.RaisePantoGraphs();
                this.DriverCommunication = false;
                return;
            }
            if (result == SimpleSignals.Comm.CommConversation.CommResult.Deny)
            {
                this.TimeTargetTrainPower = this.simulation.timer.Now.AddSeconds(this.simulation.RandomProvider.Next(600, 800));
                this.DriverCommunication = false;
                return;
            }
            if (result == SimpleSignals.Comm.CommConversation.CommResult.Indeterminate)
            {
                this.CallInForPowerAfterReturn();
            }
        }

        /// <summary>
        /// TimeToCallAboutBeingStoppedforWrongSignalDirection is set to DateTime.MaxValue first, so
        /// that this call is not triggered again while it is in progress. The call goes through the
        /// signal ahead's transceiver, with the train's destination and the signal's direction as
        /// macros.
        /// </summary>
        private void CallInForWrongDirectionAtSignal()
        {
            this.DriverCommunication = true;
            this.TimeToCallAboutBeingStoppedforWrongSignalDirection = DateTime.MaxValue;
            SimpleSignals.Comm.CommConversation converse = new SimpleSignals.Comm.CommConversation(this, SimpleSignals.Comm.CommConversation.ConversationType.TrainStoppedAtSignalWrongDirection, this.ID, this.Loc.Get(70, "Signal") + " " + this.signalAhead.Description, this.simulation);
            converse.ID = this.ID;
            converse.macros = new Dictionary<string, string>();
            converse.macros.Add("TRAIN", this.ID);
            converse.macros.Add("SIGNAL", this.signalAhead.Description);
            converse.macros.Add("THISBOX", this.simulation.ThisBox);
            converse.macros.Add("DIRECTION", this.HeadedTowards);
            converse.macros.Add("WRONGDIR", this.signalAhead.HeadedTowardsFriendly());
            converse.OnResult += new SimpleSignals.Comm.CommConversation.CommConversationResult(this.result_CallInForWrongDirectionAtSignal);
            this.simulation.commSystem.Connect(this.signalAhead.Description, SimpleSignals.Comm.CommSystem.Transceivers.Signal, converse);
        }

        /// <summary>
        /// Proceed lets the train continue in the wrong direction. Wait schedules another call 240
        /// to 360 seconds later. Indeterminate schedules one 10 to 30 seconds later.
        /// CallingAboutSignalWrongExit is cleared for every result.
        /// </summary>
        private void result_CallInForWrongDirectionAtSignal(SimpleSignals.Comm.CommConversation.CommResult result)
        {
            if (result == SimpleSignals.Comm.CommConversation.CommResult.Proceed)
            {
                this.TrainContinuesInWrongDirection = true;
                this.DriverCommunication = false;
            }
            if (result == SimpleSignals.Comm.CommConversation.CommResult.Wait)
            {
                this.TimeToCallAboutBeingStoppedforWrongSignalDirection = this.simulation.timer.Now.AddSeconds(this.simulation.RandomProvider.Next(240, 360));
                this.DriverCommunication = false;
            }
            if (result == SimpleSignals.Comm.CommConversation.CommResult.Indeterminate)
            {
                this.TimeToCallAboutBeingStoppedforWrongSignalDirection = this.simulation.timer.Now.AddSeconds(this.simulation.RandomProvider.Next(10, 30));
                this.DriverCommunication = false;
            }
            this.CallingAboutSignalWrongExit = false;
        }

        /// <summary>
        /// The driver phones the dispatcher from the front track, giving both the intended
        /// direction and the direction the track leads.
        /// </summary>
        private void CallInForWrongDirection()
        {
            this.DriverCommunication = true;
            SimpleSignals.Comm.CommConversation converse = new SimpleSignals.Comm.CommConversation(this, SimpleSignals.Comm.CommConversation.ConversationType.TrainSendInWrongDirection, this.ID, this.Loc.Get(0, "Dispatcher") + " " + this.simulation.ThisBox, simulation);
            converse.ID = this.ID;
            converse.macros = new Dictionary<string, string>();
            converse.macros.Add("TRAIN", this.ID);
            converse.macros.Add("THISBOX", this.simulation.ThisBox);
            converse.macros.Add("TRACK", this.on.Last.FriendlyName);
            converse.macros.Add("DIRECTION", HeadedTowards);
            converse.macros.Add("WRONGDIR", this.On.Last.HeadedTowardsFriendly(this.CurrentDirection));
            converse.OnResult += new SimpleSignals.Comm.CommConversation.CommConversationResult(this.c_OnResultCalledInForWrongDirection);
            converse.Call(this.simulation.TranslateTrackToPhone(this.On.Last, VehDirectionToSigDirection(this.CurrentDirection)), SimpleSignals.Comm.CommSystem.Transceivers.Track, SimpleSignals.Comm.CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// Ack releases the emergency brake and lets the train continue. Indeterminate calls again
        /// at once. For any other result, DriverCommunication stays set.
        /// </summary>
        private void c_OnResultCalledInForWrongDirection(SimpleSignals.Comm.CommConversation.CommResult result)
        {
            if (result == SimpleSignals.Comm.CommConversation.CommResult.Ack)
            {
                this.EmergencyBrakeTriggered = false;
                this.DriverCommunication = false;
                this.TrainIsSendInWrongDirection = false;
                this.TrainContinuesInWrongDirection = true;
                return;
            }
            if (result == SimpleSignals.Comm.CommConversation.CommResult.Indeterminate)
            {
                this.CallInForWrongDirection();
            }
        }
        /// <summary>
        /// The check is skipped when HeadedTowards is "***" or a turnaround probably lies ahead.
        /// The salary penalty and the flag are applied only once, until the train is again headed
        /// correctly and the flag is cleared. If the rear track is a stack, the emergency brake is
        /// not applied.
        /// </summary>
        private void DoWrongExitCheck()
        {
            if (this.HeadedTowards != "***" && !this.TrainLikelyDoesTurnaroundAhead() && !this.On.Last.IsHeadedCorrectDirection(this.CurrentDirection, this.HeadedTowards))
            {
                if (!this.TrainIsSendInWrongDirection && !this.TrainContinuesInWrongDirection)
                {
                    this.simulation.salary.Update(Salary.SalaryValues.TrainExitsWrongTrack);
                    this.TrainIsSendInWrongDirection = true;
                    if (!this.On.First.IsStack)
                    {
                        this.EmergencyBrakeTriggered = true;
                        return;
                    }
                }
            }
            else
            {
                this.TrainIsSendInWrongDirection = false;
            }
        }

        /// <summary>
        /// Works out what the driver reports from. That is the first signal ahead, unless the front
        /// track is a block section or a spawn point. Next comes the block section's short
        /// description, and then the section in the current direction. If none of these exists, no
        /// call is made.
        /// </summary>
        private void CallInForStoppedLongTime()
        {
            string text = "";
            Signal signal = this.FirstSignalAhead();
            if (signal != null && !this.on.Last.IsBlockSection && this.on.Last.TrackType != Track.Type.SpawnPoint)
            {
                text = signal.Description;
            }
            else if (this.on.Last.IsBlockSection)
            {
                text = this.on.Last.BlockSection.ShortDescription;
            }
            else if (this.on.Last.Section(this.CurrentDirection) != null)
            {
                text = this.on.Last.Section(this.CurrentDirection).ShortDescription;
            }
            if (!string.IsNullOrEmpty(text))
            {
                this.DriverCommunication = true;
                SimpleSignals.Comm.CommConversation converse = new SimpleSignals.Comm.CommConversation(this, SimpleSignals.Comm.CommConversation.ConversationType.TrainWaitingAtSignal, this.ID, this.Loc.Get(70, " Signal") + " " + text, this.simulation);
                converse.ID = this.ID;
                converse.CalledTrain = this;
                converse.macros = new Dictionary<string, string>();
                converse.macros.Add("TRAIN", this.ID);
                converse.macros.Add("SIGNAL", text);
                converse.macros.Add("THISBOX", this.simulation.ThisBox);
                TimeSpan timeSpan = this.simulation.timer.Now - this.TimeAtWhichTrainStopped;
                // The waiting time is reported in whole minutes, rounded. For example, 7 minutes
                // 36 seconds is 7.6 minutes, which becomes "8".
                converse.macros.Add("WAITINGTIME", Convert.ToString((int)Math.Round(timeSpan.TotalMinutes)));
                converse.OnResult += new SimpleSignals.Comm.CommConversation.CommConversationResult(this.c_OnResult);
                this.simulation.commSystem.Connect(text, SimpleSignals.Comm.CommSystem.Transceivers.Signal, converse);
            }
        }

        /// <summary>
        /// Indeterminate calls again at once. Ack and Proceed both reset the stop timers to
        /// DateTime.MaxValue. Proceed also turns the prepared orders into the current orders.
        /// </summary>
        private void c_OnResult(SimpleSignals.Comm.CommConversation.CommResult result)
        {
            if (result == SimpleSignals.Comm.CommConversation.CommResult.Indeterminate)
            {
                this.CallInForStoppedLongTime();
                return;
            }
            if (result == SimpleSignals.Comm.CommConversation.CommResult.Ack)
            {
                this.TimeAtWhichTrainStopped = DateTime.MaxValue;
                this.TimeToCallAboutBeingStopped = DateTime.MaxValue;
                this.DriverCommunication = false;
                return;
            }
            if (result == SimpleSignals.Comm.CommConversation.CommResult.Proceed)
            {
                // The new current list is built from PreparedOrders before PreparedOrders is
                // cleared. The clear must not come first.
                this.CurrentOrders = new SimpleSignals.MovementOrders.MovementOrderList(this.PreparedOrders);
                this.PreparedOrders.Clear();
                this.UpdateOrders();
                this.TimeAtWhichTrainStopped = DateTime.MaxValue;
                this.TimeToCallAboutBeingStopped = DateTime.MaxValue;
                this.DriverCommunication = false;
            }
        }

        /// <summary>
        /// The driver's emergency call to the dispatcher after leaving the catenary.
        /// c_OnResultDidLeaveCatenary handles the answer.
        /// </summary>
        private void CallInForLeaveCatenary()
        {
            this.DriverCommunication = true;
            SimpleSignals.Comm.CommConversation converse = new SimpleSignals.Comm.CommConversation(this, SimpleSignals.Comm.CommConversation.ConversationType.TrainEmergencyCallOfDriverAfterLeavingCatenary, this.ID, this.Loc.Get(0, "Dispatcher") + " " + this.simulation.ThisBox, this.simulation);
            converse.ID = this.ID;
            converse.macros = new Dictionary<string, string>();
            converse.macros.Add("TRAIN", this.ID);
            converse.macros.Add("THISBOX", this.simulation.ThisBox);
            converse.macros.Add("TRACK", this.on.Last.FriendlyName);
            converse.OnResult += new SimpleSignals.Comm.CommConversation.CommConversationResult(this.c_OnResultDidLeaveCatenary);
            converse.Call(this.simulation.TranslateTrackToPhone(this.On.Last, VehDirectionToSigDirection(this.CurrentDirection)), SimpleSignals.Comm.CommSystem.Transceivers.Track, SimpleSignals.Comm.CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// Ack releases the emergency brake and lowers the pantographs. AllowAlternative ends the
        /// game with a severe outcome. Every other result, including Deny and Indeterminate,
        /// repeats the call.
        /// </summary>
        private void c_OnResultDidLeaveCatenary(SimpleSignals.Comm.CommConversation.CommResult result)
        {
            if (result == SimpleSignals.Comm.CommConversation.CommResult.Ack)
            {
                this.EmergencyBrakeTriggered = false;
                this.vehicles.LowerPantoGraphs();
                this.DriverCommunication = false;
                return;
            }
            if (result == SimpleSignals.Comm.CommConversation.CommResult.AllowAlternative)
            {
                this.simulation.EndSevere(this.simulation.Loc.Get(19, "Oh No!"), this.simulation.Loc.Get(17, "OK"), this.simulation.Loc.Get(15, "You endangered the lives of several workers! You're FIRED!"));
                return;
            }
            this.CallInForLeaveCatenary();
        }
    }
}
