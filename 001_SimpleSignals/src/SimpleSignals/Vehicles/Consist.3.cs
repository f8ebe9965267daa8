/*
 * Runs a train consist's phone and radio calls with the dispatcher, and holds the consist state
 * those calls read and change. Each CallIn method sets DriverCommunication, builds a
 * CommConversation with TRAIN, THISBOX and other macros, attaches a result handler and places the
 * call. The handler then acts on Ack, AllowAlternative, Proceed or Indeterminate, and for
 * Indeterminate it usually redials or sets a retry time. ConnectConversation attaches the same
 * handlers to a conversation that arrives from outside, chosen by its type.
 * ComputeTimeToCallAboutBeingStopped schedules when a held train calls in. Several property
 * setters have side effects: they recompute physics, clear timers or lock orders, and
 * DateTime.MaxValue marks a timer as unscheduled.
 */
using System;
using System.Collections.Generic;
using SimpleSignals.Infrastructure;
using System.Windows.Forms;
using SimpleSignals.UI;
using SimpleSignals.Vehicles;
using SimpleSignals.Comm;
using Common.Helpers;
using SimpleSignals.MovementOrders;
using System.Xml.Serialization;
using Common;

namespace SimpleSignals.Vehicles
{
    public partial class Consist
    {
        #region comm steps

        /// <summary>
        /// The driver calls the dispatcher after running under earthed catenary.
        /// DriverCommunication is set before the call so other code can tell the driver is busy.
        /// The handler below is attached before Call so it is in place for the result.
        /// </summary>
        private void CallInForRunIntoEarthedCatenary()
        {
            DriverCommunication = true;
            CommConversation conv = new CommConversation(this, CommConversation.ConversationType.TrainEmergencyCallOfDriverAfterEarthingIndicent,
                ID, Loc.Get(0, "Dispatcher") + " " + simulation.ThisBox, simulation);

            conv.ID = ID;
            // Each call builds a new macro dictionary, so a redial starts without keys from the
            // previous conversation. A duplicate key would make Add throw.
            conv.macros = new Dictionary<string, string>();
            conv.macros.Add("TRAIN", ID);
            conv.macros.Add("THISBOX", simulation.ThisBox);
            conv.macros.Add("TRACK", On.Last.FriendlyName);
            conv.OnResult += new CommConversation.CommConversationResult(c_OnResultDidRunIntoEarthedCatenary);
            // The number comes from the lead track (On.Last) and the current direction converted
            // to a signal direction. The call goes from the Track transceiver to the Dispatcher
            // transceiver.
            conv.Call(simulation.TranslateTrackToPhone(On.Last, VehDirectionToSigDirection(CurrentDirection)), CommSystem.Transceivers.Track, CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// Ack lowers the pantographs. AllowAlternative ends the game with a severe failure.
        /// Indeterminate calls CallInForRunIntoEarthedCatenary again, which builds a new
        /// conversation. No branch here clears DriverCommunication.
        /// </summary>
        void c_OnResultDidRunIntoEarthedCatenary(CommConversation.CommResult result)
        {
            if (result == CommConversation.CommResult.Ack)
            {
                this.vehicles.LowerPantoGraphs();
            }
            else if (result == CommConversation.CommResult.AllowAlternative)
            {
                simulation.EndSevere(simulation.Loc.Get(19, "Oh No!"),
                    simulation.Loc.Get(17, "OK"),
                    simulation.Loc.Get(15, "You endangered the lives of several workers! You're FIRED!"));
            }
            else if (result == CommConversation.CommResult.Indeterminate)
            {
                CallInForRunIntoEarthedCatenary();
            }
        }

        /// <summary>
        /// The driver reports running into a track possession, using the TrainEmergencyCallOfDriver
        /// conversation type. The macros and routing match the earthed-catenary call.
        /// </summary>
        private void CallInForRunIntoPossession()
        {
            DriverCommunication = true;
            CommConversation conv = new CommConversation(this, CommConversation.ConversationType.TrainEmergencyCallOfDriver,
                ID, Loc.Get(0, "Dispatcher") + " " + simulation.ThisBox, simulation);

            conv.ID = ID;
            conv.macros = new Dictionary<string, string>();
            conv.macros.Add("TRAIN", ID);
            conv.macros.Add("THISBOX", simulation.ThisBox);
            conv.macros.Add("TRACK", On.Last.FriendlyName);
            conv.OnResult += new CommConversation.CommConversationResult(c_OnResultDidRunIntoPossession);
            conv.Call(simulation.TranslateTrackToPhone(On.Last, VehDirectionToSigDirection(CurrentDirection)), CommSystem.Transceivers.Track, CommSystem.Transceivers.Dispatcher);

        }

        /// <summary>
        /// Ack clears the emergency brake, the driver call and the possession flag, and sets
        /// MayProceedOutOfPossession so the train can move on. AllowAlternative keeps
        /// DriverCommunication set and ends the game with a severe failure. Indeterminate redials.
        /// Any other result changes nothing.
        /// </summary>
        void c_OnResultDidRunIntoPossession(CommConversation.CommResult result)
        {
            if (result == CommConversation.CommResult.Ack)
            {
                this.EmergencyBrakeTriggered = false;
                this.DriverCommunication = false;
                this.DidRunInToPossession = false;
                this.MayProceedOutOfPossession = true;
            }
            else if (result == CommConversation.CommResult.AllowAlternative)
            {
                DriverCommunication = true;
                simulation.EndSevere(simulation.Loc.Get(19, "Oh No!"),
                    simulation.Loc.Get(17, "OK"),
                    simulation.Loc.Get(15, "You endangered the lives of several workers! You're FIRED!"));
            }
            else if (result == CommConversation.CommResult.Indeterminate)
            {
                CallInForRunIntoPossession();
            }
        }

        /// <summary>
        /// The driver reports a brake defect. SelectedTrain points the conversation at this
        /// consist. The SIGNAL macro gets a phone label only when the lead track is Interior;
        /// otherwise the initial value of tpo is passed.
        /// </summary>
        private void CallInForBrakeDefect()
        {
            DriverCommunication = true;
            CommConversation conv = new CommConversation(this, CommConversation.ConversationType.TrainCallOfDriverBrakeDefect,
                ID, Loc.Get(0, "Dispatcher") + " " + simulation.ThisBox, simulation);
            conv.SelectedTrain = this;
            conv.ID = ID;
            conv.macros = new Dictionary<string, string>();
            conv.macros.Add("TRAIN", ID);
            conv.macros.Add("THISBOX", simulation.ThisBox);
            conv.macros.Add("TRACK", On.Last.FriendlyName);
            string tpo = "";
            if (On.Last.TrackType == Track.Type.Interior)
            {
                // This is the one-argument TranslateTrackToPhone, without the direction used by
                // the Call further down.
                tpo = simulation.TranslateTrackToPhone(On.Last);
            }
            conv.macros.Add("SIGNAL", tpo);
            conv.OnResult += new CommConversation.CommConversationResult(c_OnResultCallsInFordefect);
            conv.Call(simulation.TranslateTrackToPhone(On.Last, VehDirectionToSigDirection(CurrentDirection)), CommSystem.Transceivers.Track, CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// Ack holds the train on its emergency brake, raises the pantographs on electric trains,
        /// and schedules the repaired call for a random number of seconds from
        /// Next(MINSTATIONDWELLINGTIMEAT100, 300). AllowAlternative also holds the brake but lowers
        /// the pantographs and uses the longer Next(600, 1020) range. Only one of the three
        /// independent ifs can match a single result.
        /// </summary>
        void c_OnResultCallsInFordefect(CommConversation.CommResult result)
        {
            if (result == CommConversation.CommResult.Ack)
            {
                this.EmergencyBrakeTriggered = true;
                if (this.vehicles.IsElectricTrain)
                {
                    this.vehicles.RaisePantoGraphs();
                }
                // TimeToCallAboutBeingRepaired is measured on the simulation clock, not wall time,
                // so pausing or speeding up the simulation moves it too.
                this.TimeToCallAboutBeingRepaired = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(MINSTATIONDWELLINGTIMEAT100, 300));
                this.DriverCommunication = false;
            }
            if (result == CommConversation.CommResult.AllowAlternative)
            {
                this.EmergencyBrakeTriggered = true;
                if (this.vehicles.IsElectricTrain)
                {
                    this.vehicles.LowerPantoGraphs();
                }
                this.TimeToCallAboutBeingRepaired = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(600, 1020));
                this.DriverCommunication = false;
            }
            if (result == CommConversation.CommResult.Indeterminate)
            {
                // Indeterminate starts a fresh defect call. DriverCommunication stays true
                // throughout.
                CallInForBrakeDefect();
            }
        }

        /// <summary>
        /// The driver reports that the brake defect is repaired. The macros and routing match
        /// CallInForBrakeDefect, and the result goes to c_OnResultCallsInForContinue.
        /// </summary>
        private void CallInForDefectRepaired()
        {
            DriverCommunication = true;
            CommConversation conv = new CommConversation(this, CommConversation.ConversationType.TrainCallOfDriverBrakeDefectRepaired,
               ID, Loc.Get(0, "Dispatcher") + " " + simulation.ThisBox, simulation);
            conv.ID = ID;
            conv.SelectedTrain = this;
            conv.macros = new Dictionary<string, string>();
            conv.macros.Add("TRAIN", ID);
            conv.macros.Add("THISBOX", simulation.ThisBox);
            conv.macros.Add("TRACK", On.Last.FriendlyName);
            string tpo = "";
            if (On.Last.TrackType == Track.Type.Interior)
            {
                tpo = simulation.TranslateTrackToPhone(On.Last);
            }
            conv.macros.Add("SIGNAL", tpo);
            conv.OnResult += new CommConversation.CommConversationResult(c_OnResultCallsInForContinue);
            conv.Call(simulation.TranslateTrackToPhone(On.Last, VehDirectionToSigDirection(CurrentDirection)), CommSystem.Transceivers.Track, CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// Ack releases the emergency brake, clears DefectiveEmergencyBrake so TrainHasDefect can
        /// become false, raises the pantographs on electric trains and ends the driver call.
        /// Indeterminate redials. There is no AllowAlternative branch here, so that result leaves
        /// every flag unchanged.
        /// </summary>
        void c_OnResultCallsInForContinue(CommConversation.CommResult result)
        {
            if (result == CommConversation.CommResult.Ack)
            {
                this.EmergencyBrakeTriggered = false;
                this.DefectiveEmergencyBrake = false;

                if (this.vehicles.IsElectricTrain)
                {
                    this.vehicles.RaisePantoGraphs();
                }

                this.DriverCommunication = false;
            }
            if (result == CommConversation.CommResult.Indeterminate)
            {
                CallInForDefectRepaired();
            }
        }

        /// <summary>
        /// The neighbouring box's dispatcher calls about this train arriving on the wrong line. The
        /// neighbour is found from the description of the lead track. Its title-cased name is used
        /// both as the caller label and as the number dialled between two Dispatcher transceivers.
        /// Tag carries this consist to the sender-and-tag handler.
        /// </summary>
        public void NeighbourCallsAboutUnexpectedWronglineTrain()
        {

            DriverCommunication = true;

            string neigh = simulation.NeighbourName(On.Last.Description);
            CommConversation conv = new CommConversation(this, CommConversation.ConversationType.NeighbourComplainsTrainArrivingWrongLine, simulation.Loc.Get(0, "Dispatcher") + " " + StringHelper.TitleCase(neigh), simulation.Loc.Get(0, "Dispatcher") + " " + StringHelper.TitleCase(neigh), simulation);
            conv.macros = new Dictionary<string, string>();
            conv.macros.Add("THISBOX", simulation.ThisBox);
            conv.macros.Add("NEIGHBOUR", neigh);
            conv.macros.Add("TRAIN", ID);
            conv.Tag = this;
            conv.OnResultSenderTag += c_OnResultSenderTag;
            conv.Call(StringHelper.TitleCase(neigh), CommSystem.Transceivers.Dispatcher, CommSystem.Transceivers.Dispatcher);

        }

        /// <summary>
        /// Ack clears DriverCommunication and ends the session with a warning built from
        /// localisation entry 21. Indeterminate places the neighbour call again. The conversation
        /// and tag arguments are not read.
        /// </summary>
        void c_OnResultSenderTag(CommConversation conversation, CommConversation.CommResult result, object tag)
        {
            if (result == CommConversation.CommResult.Ack)
            {
                DriverCommunication = false;
                simulation.EndWarning(simulation.Loc.Get(19, "Oh No!"),
                      simulation.Loc.Get(17, "OK"),
                      simulation.Loc.Get(21));
            }
            if (result == CommConversation.CommResult.Indeterminate)
            {
                NeighbourCallsAboutUnexpectedWronglineTrain();
            }
        }

        /// <summary>
        /// The driver asks the dispatcher for an order over the phone at the first signal ahead.
        /// FirstSignalAhead throws if no signal can be found, so this call fails before
        /// DriverCommunication takes effect anywhere else.
        /// </summary>
        private void CallInForOrder()
        {
            this.DriverCommunication = true;
            Signal sig = this.FirstSignalAhead();
            CommConversation conv = new CommConversation(this, CommConversation.ConversationType.TrainCallsDispatcherForOrder,
                ID, Loc.Get(70, "Signal") + " " + sig.Description, this.simulation);
            conv.macros = new Dictionary<string, string>();
            conv.macros.Add("THISBOX", this.simulation.ThisBox);
            conv.macros.Add("TRAIN", ID);
            conv.OnResult += new CommConversation.CommConversationResult(this.callOrderResult);
            conv.Call(sig.Description,
                CommSystem.Transceivers.Signal, CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// Ack submits the consist's orders and then refreshes them. Proceed drops the first
        /// current order and refreshes. Indeterminate clears DriverCommunication and DoingCallOrder
        /// and sets a random timeout from Next(5000, 15000) in SetTimeOut's own units, so a later
        /// call can be made. Ack and Proceed both clear DriverCommunication after UpdateOrders.
        /// </summary>
        private void callOrderResult(CommConversation.CommResult result)
        {
            if (result == CommConversation.CommResult.Ack)
            {
                this.SubmitOrders();
                this.UpdateOrders();
                this.DriverCommunication = false;
            }
            if (result == CommConversation.CommResult.Proceed)
            {
                this.CurrentOrders.RemoveFirst();
                UpdateOrders();
                this.DriverCommunication = false;
            }
            if (result == CommConversation.CommResult.Indeterminate)
            {
                this.DriverCommunication = false;
                this.DoingCallOrder = false;
                this.SetTimeOut(this.simulation.RandomProvider.Next(5000, 15000));
            }
        }

        /// <summary>
        /// The driver tells the dispatcher the train is ready to leave, over the signal phone at
        /// the first signal ahead, with a TRACK macro for the lead track. The result goes to
        /// readyForDeparture through the sender-and-tag event.
        /// </summary>
        private void CallDispatcherReadyForDeparture()
        {
            this.DriverCommunication = true;
            Signal sig = this.FirstSignalAhead();
            CommConversation conv = new CommConversation(this, CommConversation.ConversationType.TrainAnnouncesReadyForDeparture,
                ID, Loc.Get(70, "Signal") + " " + sig.Description, this.simulation);
            conv.macros = new Dictionary<string, string>();
            conv.macros.Add("THISBOX", this.simulation.ThisBox);
            conv.macros.Add("TRAIN", ID);
            conv.macros.Add("TRACK", On.Last.FriendlyName);
            conv.OnResultSenderTag += new CommConversation.CommConversationResultWithSenderAndTag(this.readyForDeparture);
            conv.Call(sig.Description,
                CommSystem.Transceivers.Signal, CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// Finds the first signal facing CurrentDirection in two stages. The first stage scans the
        /// queue made by ConsistQueue.Merge(On, Ahead), starting at index On.Count - 1. With three
        /// tracks in On, for example, the scan starts at index 2. If that finds nothing, the second
        /// stage walks onward from the last entry of that queue.
        /// </summary>
        private Signal FirstSignalAhead()
        {
            Signal sig = null;
            ConsistQueue alg = ConsistQueue.Merge(On, Ahead);
            for (int i = On.Count - 1; i < alg.Count; i++)
            {
                if (alg[i].Signal(CurrentDirection) != null)
                {
                    sig = alg[i].Signal(CurrentDirection);
                    break;
                }
            }
            if (sig == null)
            {
                Track t = alg.Last;
                int cnt = 0;
                // The walk stops at the first track with a signal, or when Next returns null at
                // the end of the line.
                while (t != null && t.Signal(CurrentDirection) == null)
                {
                    cnt++;
                    // The cap stops an endless walk on a looped layout. After the break, t still
                    // has no signal, so sig stays null and the exception below is thrown.
                    if (cnt > 100000)
                    {
                        break;
                    }
                    t = t.Next(CurrentDirection);
                }
                if (t != null && t.Signal(CurrentDirection) != null)
                {
                    sig = (t.Signal(CurrentDirection));
                }
            }
            if (sig == null)
            {
                // The exception text lists the consist, its direction, the lookahead queue and the
                // lead track, so a layout with no signal ahead can be found from the message.
                string s = "FirstSignalAhead() cannot find signal!  Details:\r\n\r\n";
                s += "Consist: " + this + "\r\n";
                s += "Direction: " + CurrentDirection + "\r\n";
                s += "Lookahead consist queue: " + alg + "\r\n";
                s += "Locomotive track: " + On.Last + "\r\n";
                throw new Exception(s);
            }
            else
            {
                return sig;
            }

        }

        /// <summary>
        /// Ack approves departure and sets TimeToCallReadyForDeparture to MaxValue, so no further
        /// ready call is due. Indeterminate leaves DepartureApproved as it was and schedules
        /// another ready call 5 to 10 simulated seconds later.
        /// </summary>
        private void readyForDeparture(CommConversation conversation, CommConversation.CommResult result, object tag)
        {
            if (result == CommConversation.CommResult.Ack)
            {
                this.DriverCommunication = false;
                this.DepartureApproved = true;
                this.TimeToCallReadyForDeparture = DateTime.MaxValue;
            }
            if (result == CommConversation.CommResult.Indeterminate)
            {
                this.DriverCommunication = false;
                this.TimeToCallReadyForDeparture = this.simulation.timer.Now.AddSeconds(this.simulation.RandomProvider.Next(5, 10));
            }
        }

        /// <summary>
        /// Decides whether a stopped train should schedule a call about being held. callNoSignal
        /// starts true, and any one of these turns it off: the train is moving, the next signal is
        /// not STOP, a call is already pending, the train is waiting on a stack, its station
        /// departure time is still in the future, or a ready-for-departure call is scheduled.
        /// </summary>
        private void ComputeTimeToCallAboutBeingStopped()
        {
            bool callNoSignal = true;
            if (this.Speed > 0)
            {
                callNoSignal = false;
            }
            if (!NextSignalIsSTOP())
            {
                callNoSignal = false;
            }
            if (this.WaitingToCallAboutBeingStopped)
            {
                callNoSignal = false;
            }
            if (this.WaitingOnStack)
            {
                callNoSignal = false;
            }
            if (this.StationDepartTime > this.simulation.timer.Now)
            {
                callNoSignal = false;
            }
            if (this.TimeToCallReadyForDeparture < DateTime.MaxValue)
            {
                callNoSignal = false;
            }
            // With a couple, uncouple or turnaround order, failWanting is true when a section
            // exists behind the train, in the opposite direction. The call is suppressed only if
            // the lead track is not a block section, not a spawn point and has no section behind
            // it.
            if (CurrentOrders.Has(MovementOrder.Kind.Couple) || CurrentOrders.Has(MovementOrder.Kind.Uncouple)
                || CurrentOrders.Has(MovementOrder.Kind.Turnaround))
            {
                bool failWanting = false;
                Section next = On.Last.NextSection(VehDirectionToSigDirection(Opposite(CurrentDirection)));
                if (next != null)
                {
                    failWanting = true;
                }

                if (On.Last.IsBlockSection == false && On.Last.TrackType != Track.Type.SpawnPoint && (failWanting == false))
                {
                    callNoSignal = false;
                }
            }
            // Once the call is due, the consist is marked as waiting and the stop time is
            // recorded. Steam trains also get a whistle time 600 to 900 seconds ahead. Because
            // WaitingToCallAboutBeingStopped is now true, later runs cannot reschedule until it is
            // cleared.
            if (callNoSignal)
            {
                WaitingToCallAboutBeingStopped = true;
                TimeAtWhichTrainStopped = simulation.timer.Now;
                if (vehicles.First.IsSteamLoco)
                {
                    TimeToBlowTrainWhistle = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(600, 900));
                }
                // The wait in minutes depends on the train type, whether the lead track has a
                // platform, and the TRAINWAITINGEXPERT setting. Passenger trains at a platform
                // wait 2 to 4 in expert mode and 4 to 8 otherwise; away from a platform, 5 to 8 or
                // 7 to 10. Other trains wait 15 to 20 or 20 to 30 at a platform, and 10 to 14 or
                // 15 to 20 elsewhere. The setting value is unboxed with a bool cast, which throws
                // if it holds a non-bool value.
                if (Vehicles.IsPassengerTrain())
                {
                    if (On.Last.HasPlatform)
                    {
                        if (((bool)simulation.Settings["TRAINWAITINGEXPERT"]))
                        {
                            TimeToCallAboutBeingStopped = RandomFutureMinutes(2, 4);
                        }
                        else
                        {
                            TimeToCallAboutBeingStopped = RandomFutureMinutes(4, 8);
                        }
                    }
                    else
                    {
                        if (((bool)simulation.Settings["TRAINWAITINGEXPERT"]))
                        {
                            TimeToCallAboutBeingStopped = RandomFutureMinutes(5, 8);
                        }
                        else
                        {
                            TimeToCallAboutBeingStopped = RandomFutureMinutes(7, 10);
                        }
                    }
                }
                else
                {
                    if (On.Last.HasPlatform)
                    {
                        if (((bool)simulation.Settings["TRAINWAITINGEXPERT"]))
                        {
                            TimeToCallAboutBeingStopped = RandomFutureMinutes(15, 20);
                        }
                        else
                        {
                            TimeToCallAboutBeingStopped = RandomFutureMinutes(20, 30);
                        }
                    }
                    else
                    {
                        if (((bool)simulation.Settings["TRAINWAITINGEXPERT"]))
                        {
                            TimeToCallAboutBeingStopped = RandomFutureMinutes(10, 14);
                        }
                        else
                        {
                            TimeToCallAboutBeingStopped = RandomFutureMinutes(15, 20);
                        }
                    }
                }

            }
            else
            {
                // A pending call is cancelled only when the next signal is no longer STOP. If the
                // call was vetoed for another reason, for example the train was moving, an
                // existing schedule is kept.
                if (!NextSignalIsSTOP())
                {
                    WaitingToCallAboutBeingStopped = false;
                    TimeToCallAboutBeingStopped = DateTime.MaxValue;
                }
            }
        }

        /// <summary>
        /// The driver of an electric train complains that the catenary has no power. The macros and
        /// routing match the other track-phone calls.
        /// </summary>
        private void CallinForNoCatenaryPower()
        {
            DriverCommunication = true;
            CommConversation conv = new CommConversation(this, CommConversation.ConversationType.TrainComplainsAboutNoCatenaryPower,
               ID, Loc.Get(0, "Dispatcher") + " " + simulation.ThisBox, simulation);
            conv.macros = new Dictionary<string, string>();
            conv.macros.Add("TRAIN", ID);
            conv.macros.Add("THISBOX", simulation.ThisBox);
            conv.macros.Add("TRACK", On.Last.FriendlyName);
            conv.OnResult += new CommConversation.CommConversationResult(callinforNoCatenaryResult);
            conv.Call(simulation.TranslateTrackToPhone(On.Last, VehDirectionToSigDirection(CurrentDirection)), CommSystem.Transceivers.Track, CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// DriverCommunication is cleared for every result, before the retry time is chosen.
        /// Indeterminate retries in 5 minutes and Ack in 30. Any other result leaves the timer as
        /// it was.
        /// </summary>
        private void callinforNoCatenaryResult(CommConversation.CommResult result)
        {
            DriverCommunication = false;
            if (result == CommConversation.CommResult.Indeterminate)
            {
                TimeToCallAboutNocatenaryPower = simulation.timer.Now.AddMinutes(5);
            }
            if (result == CommConversation.CommResult.Ack)
            {
                TimeToCallAboutNocatenaryPower = simulation.timer.Now.AddMinutes(30);
            }
        }

        #endregion

        #region allocation

        /// <summary>
        /// Attaches this consist's result handler to a conversation chosen by its type, so the
        /// consist reacts to that conversation's result. Handlers are added with +=, so connecting
        /// the same conversation twice runs the handler twice. The worker, engineering, neighbour,
        /// stack and signal types get no handler, and so does any type not listed.
        /// </summary>
        internal void ConnectConversation(CommConversation conversation, string resultType)
        {
            switch (conversation.Type)
            {
                case CommConversation.ConversationType.TrainWaitingAtSignal:
                    conversation.OnResult += new CommConversation.CommConversationResult(c_OnResult);
                    break;

                case CommConversation.ConversationType.TrainEmergencyCallOfDriver:
                    conversation.OnResult += new CommConversation.CommConversationResult(c_OnResultDidRunIntoPossession);
                    break;

                case CommConversation.ConversationType.TrainEmergencyCallOfDriverAfterEarthingIndicent:
                    conversation.OnResult += new CommConversation.CommConversationResult(c_OnResultDidRunIntoEarthedCatenary);
                    break;

                case CommConversation.ConversationType.TrainEmergencyCallOfDriverAfterLeavingCatenary:
                    conversation.OnResult += new CommConversation.CommConversationResult(c_OnResultDidLeaveCatenary);
                    break;

                case CommConversation.ConversationType.TrainCallsInAsThereIsPowerAgain:
                    conversation.OnResult += new CommConversation.CommConversationResult(c_OnResultTrainCallsInForPower);
                    break;

                case CommConversation.ConversationType.TrainSendInWrongDirection:
                    conversation.OnResult += new CommConversation.CommConversationResult(c_OnResultCalledInForWrongDirection);
                    break;

                case CommConversation.ConversationType.TrainStoppedAtSignalWrongDirection:
                    conversation.OnResult += new CommConversation.CommConversationResult(result_CallInForWrongDirectionAtSignal);
                    break;

                case CommConversation.ConversationType.TrainAnnouncesReadyForDeparture:
                    conversation.OnResultSenderTag += readyForDeparture;
                    break;

                case CommConversation.ConversationType.TrainCallOfDriverBrakeDefect:
                    conversation.OnResult += new CommConversation.CommConversationResult(c_OnResultCallsInFordefect);
                    break;

                case CommConversation.ConversationType.TrainCallOfDriverBrakeDefectRepaired:
                    conversation.OnResult += new CommConversation.CommConversationResult(c_OnResultCallsInForContinue);
                    break;

                case CommConversation.ConversationType.NeighbourComplainsTrainArrivingWrongLine:
                    conversation.OnResultSenderTag += c_OnResultSenderTag;
                    break;

                case CommConversation.ConversationType.TrainCallsDispatcherForOrder:
                    conversation.OnResult += new CommConversation.CommConversationResult(this.callOrderResult);
                    break;

                case CommConversation.ConversationType.WorkerRequestsSwitchThrown:
                case CommConversation.ConversationType.EngineeringManagerRequestsTrackPossession:
                case CommConversation.ConversationType.EngineeringManagerEndsTrackPossession:
                case CommConversation.ConversationType.EngineeringManagerEndsCatenaryEarthing:
                case CommConversation.ConversationType.EngineeringManagerRequestsCatenaryEarthing:
                case CommConversation.ConversationType.EngineeringManagerComplains:
                case CommConversation.ConversationType.DispatcherCallsNeighbour:
                case CommConversation.ConversationType.StackArrival:
                case CommConversation.ConversationType.DispatcherCallsStack:
                case CommConversation.ConversationType.DispatcherCallsSignal:
                    break;
            }
        }

        /// <summary>
        /// The platform cache dictionary is created on first read, so callers never see null.
        /// </summary>
        private Dictionary<Platform, ConsistQueue> PlatformCache
        {
            get
            {
                if (platformCache == null)
                {
                    platformCache = new Dictionary<Platform, ConsistQueue>();
                }
                return platformCache;
            }
        }

        /// <summary>
        /// The getter always returns false. Any assignment, true or false, triggers a brake defect,
        /// for example from a property grid.
        /// </summary>
        public bool Debug_TriggerBrakeDefect
        {
            get { return false; }
            set { TriggerDefectiveEmergencyBrake(); }
        }

        public string StartNX
        {
            get
            {
                return startNX;
            }
            set
            {
                startNX = value;
            }
        }
        public string EndNX
        {
            get
            {
                return endNX;
            }
            set
            {
                endNX = value;
            }
        }



        public bool Terminated
        {
            get
            {
                return terminated;
            }
            set
            {
                terminated = value;
            }
        }


        public DateTime SpawnTime
        {
            get
            {
                return spawnTime;
            }
            set
            {
                spawnTime = value;

            }
        }

        public int MinutesDelayed
        {
            get { return minutesDelayed; }
            set { minutesDelayed = value; }
        }

        public bool CommCycle
        {
            get
            {
                return commCycle;
            }
            set
            {
                commCycle = value;
            }
        }

        public Track WrongLineTargetTrack
        {
            get
            {
                return wrongLineTargetTrack;
            }
            set
            {
                wrongLineTargetTrack = value;
            }
        }

        /// <summary>
        /// Setting false clears both the stop-call time and the whistle time to MaxValue, so a
        /// train without a driver neither calls in nor whistles. Setting true sets
        /// NeedsToExecuteDepartureProcedure, even if the train already had a driver.
        /// </summary>
        public bool HasDriver
        {
            get
            {
                return hasDriver;
            }
            set
            {
                hasDriver = value;
                if (hasDriver == false)
                {
                    TimeToCallAboutBeingStopped = DateTime.MaxValue;
                    TimeToBlowTrainWhistle = DateTime.MaxValue;
                }
                else
                {
                    NeedsToExecuteDepartureProcedure = true;
                }

            }
        }

        /// <summary>
        /// The setter copies Length and MaxTechAllowed from the new list. It recomputes physics
        /// only when Physics is already set; the Physics setter does the same check against
        /// Vehicles, so the two can be assigned in either order. It then aligns the list to
        /// CurrentDirection and raises the pantographs. A null value throws when Length is read.
        /// </summary>
        public RollingStockList Vehicles
        {
            get
            {
                return vehicles;
            }
            set
            {
                vehicles = value;
                Length = vehicles.Length;
                MaxTechAllowed = vehicles.MaxTechAllowed;
                if (Physics != null)
                {
                    ComputePhysicsProperties();
                }
                Vehicles.ReferenceDirection = CurrentDirection;
                Vehicles.RaisePantoGraphs();
            }
        }

        public string LastUILocation
        {
            get
            {
                return lastUILocation;
            }
            set
            {
                lastUILocation = value;
            }
        }

        /// <summary>
        /// Builds the location text shown for the train, in order of preference. A non-Interior
        /// lead track gives its own name. On an Interior lead track, the first Boundary track in On
        /// gives "&lt; name". Failing both, the first non-Interior track in Ahead gives "&gt;
        /// name". LastUILocation is updated only in these three cases. The final fallback returns
        /// On.Last's name and leaves LastUILocation unchanged.
        /// </summary>
        public string UILocation
        {
            get
            {
                string str = "";
                if (On.Count > 0)
                {
                    if (On.Last.TrackType != Track.Type.Interior)
                    {
                        str = On.Last.FriendlyName;
                        LastUILocation = str;
                    }
                    else
                    {
                        for (int i = 0; i < On.Count; i++)
                        {
                            if (On[i].TrackType == Track.Type.Boundary)
                            {
                                str = "< " + On[i].FriendlyName;
                                LastUILocation = str;
                                break;
                            }
                        }
                    }
                }
                if (str == "" && Ahead.Count > 0)
                {
                    for (int i = 0; i < Ahead.Count; i++)
                    {
                        if (Ahead[i].TrackType != Track.Type.Interior)
                        {
                            str = "> " + Ahead[i].FriendlyName;
                            LastUILocation = str;
                            break;
                        }
                    }
                }
                if (str == "")
                {
                    str = On.Last.FriendlyName;
                }
                return str;
            }
        }

        private void ComputePhysicsProperties()
        {
            VehiclePhysics p = new VehiclePhysics(Physics);
            ModifyPhysics(p, Vehicles);
        }

        /// <summary>
        /// The factor is the train's total power divided by its weight. MaxAcceleration is only
        /// ever reduced: at factor 0.5 (power 2000, weight 4000) it halves. AccelerationCorner is
        /// always scaled: at factor 2.0 (power 8000, weight 4000) it doubles while MaxAcceleration
        /// is left as it was. Both operands are cast to double, so a zero weight gives infinity or
        /// NaN instead of an exception.
        /// </summary>
        public static void ModifyPhysics(VehiclePhysics Physics, RollingStockList Vehicles)
        {
            double factor = ((double)Vehicles.FindAllPowerInTrain() / (double)Vehicles.Weight);
            if (factor < 1)
            {
                Physics.MaxAcceleration = Physics.MaxAcceleration * factor;
            }
            Physics.AccelerationCorner = Physics.AccelerationCorner * factor;
        }

        public string Guid
        {
            get
            {
                return guid;
            }
            set
            {
                guid = value;
            }
        }

        /// <summary>
        /// A null value is replaced with an empty string on first read, so the getter never returns
        /// null.
        /// </summary>
        public string TrainInstructions
        {
            get
            {
                if (trainInstructions == null)
                {
                    trainInstructions = "";
                }
                return trainInstructions;
            }
            set
            {
                trainInstructions = value;
            }
        }

        /// <summary>
        /// Assigning any order list clears SpecialPullForwardTurnAround.
        /// </summary>
        public MovementOrderList CurrentOrders
        {
            get
            {
                return currentOrders;
            }
            set
            {
                currentOrders = value;
                if (SpecialPullForwardTurnAround)
                {
                    SpecialPullForwardTurnAround = false;
                }
            }
        }

        public MovementOrderList PreparedOrders
        {
            get
            {
                return preparedOrders;
            }
            set
            {
                preparedOrders = value;
            }
        }

        /// <summary>
        /// Any time earlier than MaxValue locks the orders until the prepared orders are
        /// transferred. Setting MaxValue unlocks them.
        /// </summary>
        public DateTime TimeToTransferPreparedOrders
        {
            get
            {
                return timeToTransferPreparedOrders;
            }
            set
            {
                timeToTransferPreparedOrders = value;
                if (timeToTransferPreparedOrders < DateTime.MaxValue)
                {
                    OrdersLocked = true;
                }
                else
                {
                    OrdersLocked = false;
                }
            }
        }

        /// <summary>
        /// The setter calls UpdateOrders only when the value actually changes, so repeated
        /// assignments of the same value do not refresh the orders.
        /// </summary>
        public bool OrdersLocked
        {
            get
            {
                return ordersLocked;
            }
            internal set
            {
                if (ordersLocked != value)
                {
                    ordersLocked = value;
                    UpdateOrders();
                }
            }
        }

        public Consist CoupleTarget
        {
            get
            {
                return coupleTarget;
            }
            set
            {
                coupleTarget = value;
            }
        }

        public string Train_Type
        {
            get { return train_type; }
            set
            {
                train_type = value;
            }
        }


        public string ExitFullName
        {
            get
            {
                return exitFullName;
            }
            set
            {
                exitFullName = value;
            }
        }

        public List<PlatformItem> PlatformStops
        {
            get
            {
                return platformStops;
            }
            set
            {
                platformStops = value;
            }
        }

        internal void SetCurrentSignalPerceived(Signal currentSignalPerceived)
        {
            CurrentSignalPerceived = currentSignalPerceived;
        }

        /// <summary>
        /// The train counts as defective if it has partial power loss, full power loss or a
        /// defective emergency brake.
        /// </summary>
        public bool TrainHasDefect
        {
            get
            {
                return (PartialPowerLoss || FullPowerLoss || DefectiveEmergencyBrake);
            }
        }

        public bool PartialPowerLoss
        {
            get
            {
                return partialPowerLoss;
            }
            set
            {
                partialPowerLoss = value;
            }
        }

        public bool FullPowerLoss
        {
            get
            {
                return fullPowerLoss;
            }
            set
            {
                fullPowerLoss = value;
            }
        }

        public bool DefectiveEmergencyBrake
        {
            get
            {
                return defectiveEmergencyBrake;
            }
            set
            {
                defectiveEmergencyBrake = value;
            }
        }

        public event ConsistStopStartChange onStopOrStart;

        public event OnOrdersChange onOrdersChange;

        /// <summary>
        /// Assigning physics recomputes the vehicle-dependent acceleration values when Vehicles is
        /// already set.
        /// </summary>
        public VehiclePhysics Physics
        {
            get { return physics; }
            set
            {
                physics = value;
                if (Vehicles != null)
                {
                    ComputePhysicsProperties();
                }
            }
        }

        public DateTime ExpectedTime
        {
            get { return expectedTime; }
            set { expectedTime = value; }
        }

        public bool WaitingToCallAboutBeingStopped
        {
            get
            {
                return waitingToCallAboutBeingStopped;
            }
            set
            {
                waitingToCallAboutBeingStopped = value;
            }
        }

        /// <summary>
        /// MaxValue means no call is scheduled. ComputeTimeToCallAboutBeingStopped sets it and
        /// HasDriver resets it.
        /// </summary>
        private DateTime timeToCallAboutBeingStopped = DateTime.MaxValue;

        public DateTime TimeToCallAboutBeingStopped
        {
            get
            {
                return timeToCallAboutBeingStopped;
            }
            set
            {
                timeToCallAboutBeingStopped = value;
            }
        }
        /// <summary>
        /// ComputeTimeToCallAboutBeingStopped treats any value below MaxValue as a pending
        /// ready-for-departure call and does not schedule a stop call while one is pending.
        /// </summary>
        private DateTime timeToCallReadyForDeparture = DateTime.MaxValue;

        public DateTime TimeToCallReadyForDeparture
        {
            get
            {
                return timeToCallReadyForDeparture;
            }
            set
            {
                timeToCallReadyForDeparture = value;
            }
        }

        public bool DepartureApproved
        {
            get
            {
                return departureApproved;
            }
            set
            {
                departureApproved = value;
            }
        }

        public DateTime TimeAtWhichTrainStopped
        {
            get
            {
                return timeAtWhichTrainStopped;
            }
            set
            {
                timeAtWhichTrainStopped = value;
            }
        }

        /// <summary>
        /// Set to MaxValue when the driver leaves the train, and 600 to 900 seconds ahead when a
        /// steam train starts waiting.
        /// </summary>
        private DateTime timeToBlowTrainWhistle = DateTime.MaxValue;

        public DateTime TimeToBlowTrainWhistle
        {
            get
            {
                return timeToBlowTrainWhistle;
            }
            set
            {
                timeToBlowTrainWhistle = value;
            }
        }

        public DateTime TimeToCallAboutBeingStoppedforWrongSignalDirection
        {
            get
            {
                return timeToCallAboutBeingStoppedforWrongSignalDirection;
            }
            set
            {
                timeToCallAboutBeingStoppedforWrongSignalDirection = value;
            }
        }

        /// <summary>
        /// callinforNoCatenaryResult sets this to 5 minutes after an unanswered call or 30 minutes
        /// after an acknowledged one.
        /// </summary>
        public DateTime TimeToCallAboutNocatenaryPower
        {
            get
            {
                return timeToCallAboutNocatenaryPower;
            }
            set
            {
                timeToCallAboutNocatenaryPower = value;
            }
        }

        #endregion

    }
}
