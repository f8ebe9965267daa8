#region Description
/*
 * --------------------------------------------------------------------------------
 * F_xxx() are the conversation functions.
 * --------------------------------------------------------------------------------
 */
#endregion
using System;
using System.Collections.Generic;
using System.Text;
using Common.Helpers;
using SimpleSignals.Infrastructure;
using SimpleSignals.Simulation;
using SimpleSignals.Vehicles;
using System.ComponentModel;
using SimpleSignals.Serialization;
using SimpleSignals.TimeTable;
using SimpleSignals.GamePlay;

namespace SimpleSignals.Comm
{
    /// <summary>
    /// Encapsulates a conversation between a train and the dispatcher - some conversations also involve other actors, such as 
    /// track controllers and maintenance workers.
    /// </summary>
    public class CommConversation
    {
        #region private vars

        /// <summary>
        /// The consist addressed by outgoing signal and track calls. ReceiverWillPickup and the
        /// DispatcherCallsSignal and DispatcherCallsTrack steps read it. Save stores its Guid, or
        /// an empty string when it is null.
        /// </summary>
        Consist calledTrain;
        /// <summary>
        /// Shared by every conversation. It must be assigned before any constructor runs, because
        /// both constructors subscribe to its Timer. Every step routes its buttons, spoken lines
        /// and endings through it.
        /// </summary>
        public static CommSystem commSystem;
        /// <summary>
        /// Pickup sets this only after step 1 has run. The -1 steps show the transmission-error
        /// line only when it is true, so a call that was never picked up ends without that message.
        /// </summary>
        bool answered;

        /// <summary>
        /// Only copied by Save and restored by the loading constructor; no step in this class reads
        /// it.
        /// </summary>
        bool handled;

        /// <summary>
        /// When true, ReceiverWillPickup checks the called train's speed, position and driver
        /// before an outgoing signal or track call is answered. Otherwise every call is answered.
        /// </summary>
        bool hasPickupConditions;

        bool option;

        /// <summary>
        /// Filled from outside when the player picks a train button. The stack and neighbour steps
        /// copy its ID into the TRAIN macro. The stack step 6 reserves stack track for it, and the
        /// brake-defect steps inspect where it stands.
        /// </summary>
        Consist selectedTrain;
        Track selectedTrack;
        StackHelper selectedHelper;
        TimeTableItem selectedTimeTableItem;
        

        /// <summary>
        /// Direction passed to the consist list in DispatcherCallsStack step 1. The list uses it,
        /// together with OfferableTrainHeadedTowards, to find trains the dispatcher may offer to
        /// the stack.
        /// </summary>
        Vehicles.Direction offerableTrainDirection;

        /// <summary>
        /// Destination text used with OfferableTrainDirection in DispatcherCallsStack step 1. Save
        /// writes it out as it is.
        /// </summary>
        string offerableTrainHeadedTowards;

        SpawnStack stack;

        /// <summary>
        /// SendResult raises OnResultUnique only when this is non-null, and passes it as the second
        /// argument.
        /// </summary>
        string id;
        /// <summary>
        /// A fresh Guid string in the live constructor, restored unchanged by the loading
        /// constructor.
        /// </summary>
        string guid;

        /// <summary>
        /// Passed as it is to OnResultTag and OnResultSenderTag. Save can persist it only when it
        /// is a string, a Track, a Consist, a TimeTableItem or an object array of TimeTableItems;
        /// any other value is not written.
        /// </summary>
        object tag;

        ConversationType type;

        /// <summary>
        /// Current step number. Writing it through the State property runs the step function
        /// immediately. Some steps write this field directly instead, which changes the number
        /// without running anything.
        /// </summary>
        int state;

        string channel;
        bool callingOutq;

        string startPointName;
        string endPointName;

        /// <summary>
        /// SendResult sets this before any event is raised. The -1 steps test it, so a conversation
        /// that has already reported a result does not report Indeterminate as well.
        /// </summary>
        public bool Success;

        /// <summary>
        /// Step function chosen by AttachFunction from Type. Both the State setter and Timer_OnTick
        /// invoke it, so it must be attached before State is assigned for the first time.
        /// </summary>
        UpdateState update;

        /// <summary>
        /// Named text substitutions such as TRAIN, TRACK, NEIGHBOUR, HELPER and AUTHORIZEDTRK. The
        /// dictionary is not created here. Steps that write through the indexer add or replace a
        /// key. Reading a key that is absent, as DispatcherCallsNeighbour does with NEIGHBOUR,
        /// throws KeyNotFoundException.
        /// </summary>
        public Dictionary<string, string> macros;

        /// <summary>
        /// Speaker name handed to every FloatBit call. The live constructor takes it from the
        /// sender argument.
        /// </summary>
        public string thisName;

        /// <summary>
        /// Gives the steps access to settings, localization, schedule, consists, tracks and
        /// neighbour lookups. Both constructors set it.
        /// </summary>
        Sim simulation;

        /// <summary>
        /// The instance passed to the live constructor. GetCaller compares result-delegate targets
        /// against it when saving. The loading constructor leaves it null.
        /// </summary>
        object obj;

        #endregion

        #region public methods
        /// <summary>
        /// Alternative consists. DispatcherCallsStack step 1 may replace the list, and StackArrival
        /// gives one button per entry. Save stores their Guids, and loading drops any Guid that no
        /// longer resolves.
        /// </summary>
        public List<Consist> AltTrains = new List<Consist>();

        /// <summary>
        /// Records which branch NeighbourRequestsAltTrack took: 3 for refused, 4 for accepted. Step
        /// 5 turns it into the result. -1 means no branch has been chosen, and it yields Deny like
        /// any value other than 4.
        /// </summary>
        int decisionResult = -1;

        /// <summary>
        /// Simulated time when the pending random delay ends. DateTime.MinValue means no delay is
        /// running; Timer_OnTick calls the step function only while this holds a real time.
        /// </summary>
        DateTime target = DateTime.MinValue;

        #endregion

        /// <summary>
        /// Builds a live conversation for a call. Type is stored, AttachFunction picks the step
        /// function for it, and then State is set to 0, which runs that step function once. No step
        /// function has a case for 0, so nothing happens yet and the conversation waits for Pickup.
        /// AttachFunction must run before the State assignment, because the State setter calls the
        /// update delegate directly and would throw on a null delegate.
        /// </summary>
        public CommConversation(object instance, ConversationType type, string sender, string Channel, Sim simulation)
        {
            // Used only by GetCaller during Save, to recognise this instance among delegate
            // targets.
            obj = instance;
            guid = System.Guid.NewGuid().ToString();
            thisName = sender;
            // Must be set before AttachFunction, which switches on Type.
            this.Type = type;
            this.Channel = Channel;
            this.simulation = simulation;
            AttachFunction();
            // Step 0 matches no case in any step function, so this stores the number and runs
            // nothing.
            this.State = 0;
            // Paired with the removal in SendResult. A conversation that never sends a result
            // keeps receiving ticks.
            commSystem.Timer.OnTick += new SimTimerTick(Timer_OnTick);
        }

        /// <summary>
        /// Lets a delayed step finish without a button press. While a delay is pending, every
        /// simulation tick re-runs the current step, which calls InitiateRandomDelay again until it
        /// returns true and the step can show its line and buttons. When no delay is pending, ticks
        /// do nothing and only a change of State moves the conversation on.
        /// </summary>
        void Timer_OnTick(object sender, EventArgs e)
        {
            if (target != DateTime.MinValue)
            {
                // Runs whatever step is current, which is the step that started the delay, because
                // State does not change while a delay is pending.
                update();
            }
        }

        /// <summary>
        /// Labels the conversation by its end point, else by its start point, else by its type
        /// alone. An end point "North" with type StackArrival gives "North StackArrival". The
        /// start-point form puts two spaces before the type.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(EndPointName))
            {
                return EndPointName + " " + Type.ToString();
            }

            if (!string.IsNullOrEmpty(StartPointName))
            {
                return StartPointName + "  " + Type.ToString();
            }

            return Type.ToString();
        }

        /// <summary>
        /// Maps Type to its step function. Every ConversationType member has a case here. A value
        /// outside the enum, such as an unknown integer cast from saved data, matches no case and
        /// leaves update null, so the next State assignment throws.
        /// </summary>
        void AttachFunction()
        {
            switch (Type)
            {
                // Each delegate wraps an instance method, so the step it runs works on this
                // conversation's own fields, macros and Stack.
                case ConversationType.TrainWaitingAtSignal:
                    update = new UpdateState(F_TrainWaitingAtSignal);
                    break;

                case ConversationType.NeighbourRequestsAltTrack:
                    update = new UpdateState(F_NeighbourRequestsAltTrack);
                    break;

                case ConversationType.NeighbourNotifiesDelay:
                    update = new UpdateState(F_NeighbourNotifiesDelay);
                    break;


                case ConversationType.NeighbourNotifiesArrivingDelayed:
                    update = new UpdateState(F_NeighbourNotifiesArrivingDelayedTrain);
                    break;

                case ConversationType.NeighbourRequestsDirectionChange:
                    update = new UpdateState(F_NeighbourRequestsDirChange);
                    break;

                case ConversationType.TrainEmergencyCallOfDriver:
                    update = new UpdateState(F_TrainEmergencyCallOfDriver);
                    break;

                case ConversationType.TrainEmergencyCallOfDriverAfterEarthingIndicent:
                    update = new UpdateState(F_TrainEmergencyCallOfDriverAfterEarthingIndicent);
                    break;

                case ConversationType.TrainEmergencyCallOfDriverAfterLeavingCatenary:
                    update = new UpdateState(F_TrainEmergencyCallOfDriverAfterLeavingCatenary);
                    break;

                case ConversationType.WorkerRequestsSwitchThrown:
                    update = new UpdateState(F_WorkerRequestsSwitchThrown);
                    break;

                case ConversationType.EngineeringManagerRequestsTrackPossession:
                    update = new UpdateState(F_EngineeringManagerRequestsTrackPossession);
                    break;

                case ConversationType.EngineeringManagerEndsTrackPossession:
                    update = new UpdateState(F_EngineeringManagerEndsTrackPossession);
                    break;

                case ConversationType.EngineeringManagerRequestsCatenaryEarthing:
                    update = new UpdateState(F_EngineeringManagerRequestsCatenaryEarthing);
                    break;

                case ConversationType.EngineeringManagerEndsCatenaryEarthing:
                    update = new UpdateState(F_EngineeringManagerEndsCatenaryEarthing);
                    break;

                case ConversationType.EngineeringManagerComplains:
                    update = new UpdateState(F_EngineeringManagerComplains);
                    break;

                case ConversationType.DispatcherCallsNeighbour:
                    update = new UpdateState(F_DispatcherCallsNeighbour);
                    break;

                case ConversationType.TrainCallsInAsThereIsPowerAgain:
                    update = new UpdateState(F_TrainCallsInAsThereIsPowerAgain);
                    break;

                case ConversationType.TrainSendInWrongDirection:
                    update = new UpdateState(F_TrainSendInWrongDirection);
                    break;

                case ConversationType.TrainStoppedAtSignalWrongDirection:
                    update = new UpdateState(F_TrainStoppedAtSignalWrongDirection);
                    break;

                case ConversationType.NeighbourNotifiesSingleLineArrival:
                    update = new UpdateState(F_NeighbourNotifiesSingleLineArrival);
                    break;

                case ConversationType.TrainCallOfDriverBrakeDefect:
                    update = new UpdateState(F_TrainCallOfDriverBrakeDefect);
                    break;

                case ConversationType.TrainCallOfDriverBrakeDefectRepaired:
                    update = new UpdateState(F_TrainCallOfDriverBrakeDefectRepaired);
                    break;

                case ConversationType.TrainAnnouncesReadyForDeparture:
                    update = new UpdateState(F_TrainAnnouncesReadyForDeparture);
                    break;

                case ConversationType.NeighbourNotifiesArrivingExtra:
                    update = new UpdateState(F_NeighbourNotifiesArrivingExtraTrain);
                    break;

                case ConversationType.NeighbourNotifiesArrivingFAC:
                    update = new UpdateState(F_NeighbourNotifiesArrivingFACTrain);
                    break;

                case ConversationType.NeighbourComplainsTrainArrivingWrongLine:
                    update = new UpdateState(F_NeighbourComplainsTrainArrivingWrongLine);
                    break;

                case ConversationType.NeighbourNotifiesDelayNoPrev:
                    update = new UpdateState(F_NeighbourNotifiesDelayNoPrev);
                    break;

                case ConversationType.StackArrival:
                    update = new UpdateState(F_StackArrival);
                    break;

                case ConversationType.DispatcherCallsStack:
                    update = new UpdateState(F_DispatcherCallsStack);
                    break;

                case ConversationType.DispatcherCallsSignal:
                    update = new UpdateState(F_DispatcherCallsSignal);
                    break;

                case ConversationType.TrainCallsDispatcherForOrder:
                    update = new UpdateState(F_TrainCallsDispatcherForOrder);
                    break;

                case ConversationType.StackNotifiesDelay:
                    update = new UpdateState(F_StackNotifiesDelay);
                    break;

                case ConversationType.StackNotifiesDelayNoPrev:
                    update = new UpdateState(F_StackNotifiesDelayNoPrev);
                    break;

                case ConversationType.StackNotifiesInPreparation:
                    update = new UpdateState(F_StackNotifiesInPreparation);
                    break;

                case ConversationType.NeighbourNotifiesArrivingWrongLine:
                    update = new UpdateState(F_NeighbourNotifiesArrivingWrongLine);
                    break;

                case ConversationType.DispatcherCallsTrack:
                    update = new UpdateState(F_DispatcherCallsTrack);
                    break;

                case ConversationType.NeighbourCallsForSpawnAuthorization:
                    update = new UpdateState(F_NeighbourCallsForSpawnAuthorization);
                    break;

                case ConversationType.TrainComplainsAboutNoCatenaryPower:
                    update = new UpdateState(F_TrainComplainsAboutNoCatenaryPower);
                    break;
            }
        }

        /// <summary>
        /// A polled delay that does not block. The first call fixes target at the current
        /// simulation time plus approximateLength plus a random offset from -deviation up to
        /// deviation - 1 milliseconds; for 3000 and 1000 that is 2000 to 3999 ms. Each later call
        /// returns false until the simulation clock reaches target. It then returns true once and
        /// clears target, so the next step starts a fresh delay.
        /// </summary>
        bool InitiateRandomDelay(int approximateLength, int deviation)
        {
            bool elapsed = false;

            if (target == DateTime.MinValue)
            {
                // Creates a new generator on each call that starts a delay; nothing else uses it.
                Random random = new Random();
                target = commSystem.Timer.Now;
                // Random.Next excludes its upper bound, so the offset can equal -deviation but
                // never +deviation.
                target = target.AddMilliseconds(approximateLength + random.Next(-deviation, deviation));
            }

            // This check runs in the same call that sets the target. A delay whose total comes to
            // zero or less is therefore reported as elapsed on the first call.
            if (target <= commSystem.Timer.Now)
            {
                elapsed = true;
                // Clearing target re-arms the helper for the next step. It also stops Timer_OnTick
                // from calling the step function again.
                target = DateTime.MinValue;
            }

            return elapsed;
        }

        /// <summary>
        /// Registers an incoming call with commSystem, but only when the call is addressed to the
        /// dispatcher. For any other receiver nothing is connected and the conversation stays idle.
        /// </summary>
        public void Call(string fromName, CommSystem.Transceivers from, CommSystem.Transceivers to)
        {
            if (to == CommSystem.Transceivers.Dispatcher)
                commSystem.Connect(fromName, from, this);
        }

        /// <summary>
        /// Places an outgoing call. Dispatcher, Signal and Track receivers all go through the same
        /// ConnectOut call with toName; any other receiver is ignored.
        /// </summary>
        public void CallOut(string toName, CommSystem.Transceivers from, CommSystem.Transceivers to)
        {
            if (to == CommSystem.Transceivers.Dispatcher)
                commSystem.ConnectOut(toName, from, this);

            if (to == CommSystem.Transceivers.Signal)
                commSystem.ConnectOut(toName, from, this);

            if (to == CommSystem.Transceivers.Track)
                commSystem.ConnectOut(toName, from, this);
        }

        /// <summary>
        /// Runs when the call is answered. It takes the comm lock for this conversation, moves to
        /// step 1 (which runs the step function at once), and only then sets Answered. If the
        /// auto-hide setting is on and simulation.transForm is hidden, the form is shown and
        /// brought to the front.
        /// </summary>
        internal void Pickup()
        {
            commSystem.Lock(this);
            State = 1;
            Answered = true;

            // The setting is cast straight to bool, so the key must exist and hold a boolean,
            // otherwise this throws.
            if ((bool)simulation.Settings["CONVERSATIONAUTOHIDEEXPERT"] && !simulation.transForm.Visible)
            {
                simulation.transForm.Show();
                simulation.transForm.BringToFront();
            }
        }

        /// <summary>
        /// Moves to step -1 through the State property. Each step function then reports
        /// Indeterminate, unless a result was already sent.
        /// </summary>
        internal void Terminate()
        {
            State = -1;
        }

        /// <summary>
        /// Reports the outcome to every kind of subscriber and tells commSystem whether the call
        /// completed or was interrupted. It then detaches the timer handler. Success is set first,
        /// so a later Terminate does not add an Indeterminate result. The method is virtual, so a
        /// subclass can change how results are delivered.
        /// </summary>
        protected virtual void SendResult(CommResult result)
        {
            Success = true;

            if (OnResult != null)
                OnResult(result);

            // A conversation without an ID never raises OnResultUnique, even when it has
            // subscribers.
            if ((ID != null) && (OnResultUnique != null))
                OnResultUnique(result, ID);

            // OnResultTag and OnResultSenderTag receive Tag even when it is null.
            if (OnResultTag != null)
                OnResultTag(result, Tag);

            if (OnResultSenderTag != null)
                OnResultSenderTag(this, result, Tag);

            // Indeterminate is the only result treated as an interruption. Deny, Cancel, Abort and
            // every other value count as completion.
            if (result != CommResult.Indeterminate)
                commSystem.OnCommunicationComplete(this);
            else
                commSystem.OnCommunicationInterrupted(this);

            // A new delegate built from the same method and instance compares equal, so this
            // removes the handler added in the constructor.
            commSystem.Timer.OnTick -= new SimTimerTick(Timer_OnTick);
        }

        /// <summary>
        /// Decides whether the far end answers an outgoing call. Without pickup conditions it
        /// always answers. With them, neighbour and stack calls and every type without its own case
        /// still answer, while signal and track calls depend on where the called train stands.
        /// </summary>
        internal bool ReceiverWillPickup()
        {
            bool willPickup = true;

            if (HasPickupConditions)
            {
                willPickup = false;

                switch (Type)
                {
                    // Neighbours and stacks answer whatever the train situation.
                    case ConversationType.DispatcherCallsNeighbour:
                        willPickup = true;
                        break;

                    case ConversationType.DispatcherCallsStack:
                        willPickup = true;
                        break;

                    case ConversationType.DispatcherCallsSignal:
                        {
                            // Free length left ahead of the train on its current track. For a
                            // track of length 1000, Distance 750 and train Length 100 this gives
                            // 150, which is under 200, so a stopped train with a driver answers.
                            // With Distance 600 it gives 300 and the call stays unanswered.
                            double distanceToEnd = CalledTrain.On.Length - CalledTrain.Distance - CalledTrain.Length;

                            if ((CalledTrain.Speed == 0) && (distanceToEnd < 200) && CalledTrain.HasDriver)
                                willPickup = true;
                        }
                        break;

                    case ConversationType.DispatcherCallsTrack:
                        {
                            // The train must be stopped and have a driver, and the last track it
                            // occupies must carry the call's end point name.
                            if ((CalledTrain.Speed == 0) && (CalledTrain.On.Last.FriendlyName == EndPointName) && CalledTrain.HasDriver)
                                willPickup = true;
                        }
                        break;

                    default:
                        willPickup = true;
                        break;
                }
            }

            return willPickup;
        }

        #region state functions
        /// <summary>
        /// Step function for a neighbour who complains that a train arrived on the wrong line. Step
        /// 1 offers the introduction button, which leads to step 2. Step 2 waits a random 2 to 4
        /// seconds, shows the complaint and offers the acknowledgement, which leads to step 3. Step
        /// 3 reports Ack and ends the conversation. Step -1 reports Indeterminate if nothing was
        /// reported yet.
        /// </summary>
        void F_NeighbourComplainsTrainArrivingWrongLine()
        {
            
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        // The number given with each button names the case of this switch that the
                        // button leads to. Step 1 needs no delay because the player has just
                        // picked up.
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        // Returns false when first entered. This block runs on a later tick once
                        // the delay ends, so the acknowledgement button appears together with the
                        // neighbour's line.
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "NeighbourWrongLineError", this);
                            commSystem.RequestButton("NeighbourWrongLineAcknowledge", 3, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                            commSystem.FloatBit(thisName, "NeighbourWrongLineErrorConfirm", this);

                        SendResult(CommResult.Ack);
                        commSystem.EndConversation(this);
                        // Writes the field rather than State, so the step function is not called
                        // again. No case handles 4, so any later call falls into default and
                        // returns.
                        state = 4;
                    }
                    break;

                // Reached through Terminate. Once any result has been sent, Success is true and
                // this case does nothing.
                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a stack reporting a delayed train. It follows the same three steps:
        /// introduction, the stack's delay notice after a random wait with a confirmation button,
        /// then Ack and the end of the conversation.
        /// </summary>
        void F_StackNotifiesDelay()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        // The stack's notice and the confirmation button appear together once the
                        // 2 to 4 second wait has run out.
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "StackNotifiesDelay", this);
                            commSystem.RequestButton("ConfirmationStackNotifiesDelay", 3, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                            commSystem.FloatBit(thisName, "StackConfirmMessage", this);

                        SendResult(CommResult.Ack);
                        commSystem.EndConversation(this);
                        // As in the other notice conversations, the field write parks the
                        // conversation on a step number that no case handles.
                        state = 4;
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a neighbour announcing a train arriving on the wrong line. Unlike the
        /// delay notices, step 3 also waits a random delay before the neighbour's confirmation. The
        /// Ack result and the end of the conversation come in the same tick as that line, once the
        /// delay has run out.
        /// </summary>
        void F_NeighbourNotifiesArrivingWrongLine()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "NeighbourAnnouncesArrivingWrongLine", this);
                            commSystem.RequestButton("DispatcherConfirmArrivingWrongLine", 3, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            // The Ack is sent only after this line, so subscribers learn of the
                            // result after the neighbour has spoken.
                            commSystem.FloatBit(thisName, "NeighbourConfirmMessage", this);

                            SendResult(CommResult.Ack);
                            commSystem.EndConversation(this);
                        }
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a neighbour reporting a delayed train: introduction, the neighbour's
        /// notice and a confirmation button after a random wait, then Ack. Step -1 covers
        /// termination.
        /// </summary>
        void F_NeighbourNotifiesDelay()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            // The notice text is looked up by key by commSystem; the key here
                            // differs from the no-previous-track variant.
                            commSystem.FloatBit(thisName, "NeighbourNotifiesDelay", this);
                            commSystem.RequestButton("ConfirmationNeighbourNotifiesDelay", 3, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                            commSystem.FloatBit(thisName, "NeighbourConfirmMessage", this);

                        SendResult(CommResult.Ack);
                        commSystem.EndConversation(this);
                        state = 4;

                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a stack delay notice of the no-previous-track kind. Apart from the
        /// text keys it runs exactly like StackNotifiesDelay: three steps ending in Ack.
        /// </summary>
        void F_StackNotifiesDelayNoPrev()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "StackNotifiesDelayNoPrev", this);
                            commSystem.RequestButton("ConfirmationStackNotifiesDelayNoPrev", 3, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                            commSystem.FloatBit(thisName, "StackConfirmMessage", this);

                        SendResult(CommResult.Ack);
                        commSystem.EndConversation(this);
                        state = 4;
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"

                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a neighbour asking for authorization to spawn a train. Step 2 offers
        /// two answers. Granting leads to step 3 and reports Allow. Denying leads to step 4 and
        /// reports Deny. Both answers first wait a random delay and show the neighbour's reply,
        /// then end the conversation in the same tick.
        /// </summary>
        void F_NeighbourCallsForSpawnAuthorization()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "NeighbourRequestsSpawningAuthorization", this);
                            // Both buttons are offered together; the player's choice picks the
                            // case, and through it the result.
                            commSystem.RequestButton("DispatcherGivesSpawningAuthorization", 3, this);
                            commSystem.RequestButton("DispatcherDeniesSpawningAuthorization", 4, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "DispatcherGivesSpawningAuthorizationResponse", this);
                            SendResult(CommResult.Allow);
                            commSystem.EndConversation(this);
                        }
                    }
                    break;

                case 4:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "DispatcherDeniesSpawningAuthorizationResponse", this);
                            SendResult(CommResult.Deny);
                            commSystem.EndConversation(this);
                        }
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"

                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a neighbour delay notice of the no-previous-track kind. Apart from its
        /// text keys it runs like NeighbourNotifiesDelay and ends in Ack.
        /// </summary>
        void F_NeighbourNotifiesDelayNoPrev()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "NeighbourNotifiesDelayNoPrev", this);
                            commSystem.RequestButton("ConfirmationNeighbourNotifiesDelayNoPrev", 3, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                            commSystem.FloatBit(thisName, "NeighbourConfirmMessage", this);

                        SendResult(CommResult.Ack);
                        commSystem.EndConversation(this);
                        state = 4;
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a stack saying a train is being prepared. Steps 1 and 2 follow the
        /// usual pattern. Step 3 shows the stack's confirmation and ends with Ack at once, with no
        /// second delay.
        /// </summary>
        void F_StackNotifiesInPreparation()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "StackNotifiesInPrep", this);
                            commSystem.RequestButton("ConfirmationStackNotifiesInPrep", 3, this);
                        }
                    }
                    break;

                case 3:
                    {
                        // Runs in the same call as the button press, so the confirmation appears
                        // without a pause.
                        commSystem.FloatBit(thisName, "StackConfirmMessage", this);
                        SendResult(CommResult.Ack);
                        commSystem.EndConversation(this);
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a neighbour announcing a delayed train. As with the stack preparation
        /// notice, step 3 shows the neighbour's confirmation, reports Ack and ends the conversation
        /// without a delay.
        /// </summary>
        void F_NeighbourNotifiesArrivingDelayedTrain()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "NeighbourNotifiesArrivingDelayed", this);
                            commSystem.RequestButton("ConfirmationNeighbourNotifiesArrivingDelayed", 3, this);
                        }
                    }
                    break;

                case 3:
                    {
                        commSystem.FloatBit(thisName, "NeighbourConfirmMessage", this);
                        SendResult(CommResult.Ack);
                        commSystem.EndConversation(this);
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a neighbour asking to send a train on another track. Step 2 offers
        /// accept (step 4) and refuse (step 3). Each branch shows the neighbour's reply after a
        /// delay, offers a confirm leading to step 5, and records its branch in decisionResult.
        /// Step 5 turns that record into the result: 4 gives Allow, any other value gives Deny.
        /// </summary>
        void F_NeighbourRequestsAltTrack()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "NeighbourRequestSendTrainOnTrack", this);

                            // The accept button is requested before the refuse button, although it
                            // leads to the higher step number.
                            commSystem.RequestButton("AcceptanceRequestSendTrainOnTrack", 4, this);
                            commSystem.RequestButton("RefusalRequestSendTrainOnTrack", 3, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "AcknowledgementRefusalRequestSendTrainOnTrack", this);
                            commSystem.RequestButton("ConfirmMessage", 5, this);
                            // Set in the same tick as the button leading to step 5, so step 5
                            // always sees this branch's value.
                            this.decisionResult = 3;
                        }
                    }
                    break;

                case 4:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "ConfirmationRequestSendTrainOnTrack", this);
                            commSystem.RequestButton("ConfirmMessage", 5, this);
                            this.decisionResult = 4;

                        }
                    }
                    break;

                case 5:
                    {
                        // decisionResult is saved and restored, so a conversation loaded between
                        // the answer and the confirm still reports the branch that was taken.
                        CommResult result = CommResult.Deny;

                        switch (decisionResult)
                        {
                            case 4:
                                result = CommResult.Allow;
                                break;

                            default:
                                result = CommResult.Deny;
                                break;
                        }

                        SendResult(result);
                        commSystem.EndConversation(this);
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a driver waiting at a signal. After the dispatcher confirms the stop,
        /// step 3 shows that the driver will wait. It offers a plain confirm (step 4, which reports
        /// Ack) and, when the train has prepared orders, a button to issue them. The orders button
        /// leads through step 5 to step 6, which reports Allow.
        /// </summary>
        void F_TrainWaitingAtSignal()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "WaitingAtSignalXTime", this);
                            commSystem.RequestButton("ConfirmTrainStopped", 3, this);
                        }
                    }
                    break;

                case 3:
                    { // ask train for orders.
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "WillWaitAtSignal", this);
                            // CalledTrain must be set by this point. With no prepared orders only
                            // the confirm button appears, and the call can end only with Ack.
                            if (CalledTrain.PreparedOrders.Count > 0)
                                commSystem.RequestButton("DispatcherGivesOrdersTrainAtSignal2", 5, this);
                            commSystem.RequestButton("ConfirmMessage", 4, this);
                        }
                    }
                    break;

                case 4:
                    {
                        SendResult(CommResult.Ack);
                        commSystem.EndConversation(this);
                    }
                    break;

                case 5: // And issue any pre prepared orders.
                    if (InitiateRandomDelay(3000, 1000))
                    {
                        // The driver's line confirming receipt of orders is shown after a delay,
                        // before the final confirm.
                        commSystem.FloatBit(thisName, "DispatcherReceivesOrdersTrainAtSignal", this);
                        commSystem.RequestButton("ConfirmMessage", 6, this);
                    }
                    break;

                case 6:
                    SendResult(CommResult.Allow);
                    commSystem.EndConversation(this);
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a neighbour asking for a change of direction. Step 2 offers three
        /// answers. Accepting leads to step 4 and Allow. Refusing until another train has passed
        /// leads to step 5 and Deny. Refusing outright leads to step 3, where the neighbour asks
        /// for an alternative track; the dispatcher then refuses (step 6, Deny) or accepts (step 7,
        /// AllowAlternative).
        /// </summary>
        void F_NeighbourRequestsDirChange()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "NeighbourRequestDirectionChange", this);

                            commSystem.RequestButton("DispatcherRefusesDirectionChange", 3, this);
                            commSystem.RequestButton("DispatcherAcceptsDirectionChange", 4, this);
                            commSystem.RequestButton("DispatcherRefusesDirectionChangeAfterOtherTrain", 5, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "NeighbourRequestAltTrackAfterDirectionChangeRefusal", this);

                            // In this second round the refusal button leads to 6 and the
                            // acceptance to 7. Both of those steps report at once, without a
                            // delay.
                            commSystem.RequestButton("RefusalRequestSendTrainOnTrack", 6, this);
                            commSystem.RequestButton("AcceptanceRequestSendTrainOnTrack", 7, this);
                        }
                    }
                    break;

                case 4:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "ConfirmationRequestSendTrainOnTrack", this);
                            SendResult(CommResult.Allow);
                            commSystem.EndConversation(this);
                        }
                    }
                    break;

                case 5:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "NeighbourAcknowledge", this);

                            SendResult(CommResult.Deny);
                            commSystem.EndConversation(this);
                        }
                    }
                    break;

                case 6:
                    {
                        commSystem.FloatBit(thisName, "AcknowledgementRefusalRequestSendTrainOnTrack", this);
                        SendResult(CommResult.Deny);
                        commSystem.EndConversation(this);
                    }
                    break;

                case 7:
                    {
                        commSystem.FloatBit(thisName, "ConfirmationRequestSendTrainOnTrack", this);
                        // AllowAlternative tells the caller that the train goes by the alternative
                        // track rather than through a direction change.
                        SendResult(CommResult.AllowAlternative);
                        commSystem.EndConversation(this);
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a neighbour announcing a train arriving from a single line. The
        /// dispatcher repeats the message, and the neighbour acknowledges after a random delay. Ack
        /// is then reported and the conversation ends in that same tick.
        /// </summary>
        void F_NeighbourNotifiesSingleLineArrival()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "NeighbourNotifiesArrivingFromSingleLine", this);

                            commSystem.RequestButton("DispatcherRepeatNeighbourNotifiesArrivingFromSingleLine", 3, this);

                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "NeighbourAcknowledge", this);
                            SendResult(CommResult.Ack);
                            commSystem.EndConversation(this);
                        }
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a driver announcing readiness to depart. After the driver's line, a
        /// single acknowledgement button leads to step 3. Step 3 reports Ack immediately, and the
        /// driver does not reply.
        /// </summary>
        void F_TrainAnnouncesReadyForDeparture()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "TrainAnnouncesReady", this);

                            commSystem.RequestButton("TrainAnnouncesReadyAcknowledge", 3, this);
                        }

                    }
                    break;

                case 3:
                    {
                        SendResult(CommResult.Ack);
                        commSystem.EndConversation(this);
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a driver reporting that the brakes are repaired. The wording depends
        /// on where the train stands. If the last track it occupies is a catenary station or a
        /// block section, the texts for standing at a track are used; otherwise the texts for
        /// standing at a signal. Both paths lead to step 3, then a confirm, and Ack.
        /// </summary>
        void F_TrainCallOfDriverBrakeDefectRepaired()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            // SelectedTrain must be set before the delay ends, because it is
                            // dereferenced here.
                            if ((SelectedTrain.On.Last.TrackType == Track.Type.CatenaryStation) || (SelectedTrain.On.Last.IsBlockSection))
                            {
                                commSystem.FloatBit(thisName, "DriverNotifiesRepairedTrainAtTrack", this);
                                commSystem.RequestButton("DispatcherAcknowledgesRepairedTrainAtTrack", 3, this);
                            }
                            else
                            {
                                commSystem.FloatBit(thisName, "DriverNotifiesRepairedTrainAtSignal", this);
                                commSystem.RequestButton("DispatcherAcknowledgesRepairedTrainAtSignal", 3, this);
                            }
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            // The driver's final line is the same whichever location text was used
                            // in step 2.
                            commSystem.FloatBit(thisName, "DriverIsHappyAgain", this);
                            commSystem.RequestButton("ConfirmMessage", 4, this);
                        }
                    }
                    break;

                case 4:
                    {
                        SendResult(CommResult.Ack);
                        commSystem.EndConversation(this);
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a driver reporting a brake defect. It uses the same location test as
        /// the repaired call. The dispatcher chooses the quick option (step 3: the driver's
        /// follow-up line, then a confirm and Ack) or the slow option (step 4: a confirm only, then
        /// AllowAlternative).
        /// </summary>
        void F_TrainCallOfDriverBrakeDefect()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {

                            // A catenary station or a block section counts as standing at a track;
                            // anything else counts as standing at a signal.
                            if ((SelectedTrain.On.Last.TrackType == Track.Type.CatenaryStation) || (SelectedTrain.On.Last.IsBlockSection))
                            {
                                commSystem.FloatBit(thisName, "DriverNotifiesFailureAtTrack", this);
                                commSystem.RequestButton("DispatcherAcknowledgesFailureFixQuickAtTrack", 3, this);
                                commSystem.RequestButton("DispatcherAcknowledgesFailureFixSlowAtTrack", 4, this);
                            }
                            else
                            {
                                commSystem.FloatBit(thisName, "DriverNotifiesFailureAtSignal", this);
                                commSystem.RequestButton("DispatcherAcknowledgesFailureFixQuickAtSignal", 3, this);
                                commSystem.RequestButton("DispatcherAcknowledgesFailureFixSlowAtSignal", 4, this);
                            }

                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "DriverNotifiesFailure2", this);
                            commSystem.RequestButton("ConfirmMessage", 5, this);
                        }
                    }
                    break;

                case 4:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            // The slow branch shows no driver line; after the delay only the
                            // confirm button appears.
                            commSystem.RequestButton("ConfirmMessage", 6, this);
                        }
                    }
                    break;

                case 5:
                    {
                        SendResult(CommResult.Ack);
                        commSystem.EndConversation(this);
                    }
                    break;

                case 6:
                    {
                        SendResult(CommResult.AllowAlternative);
                        commSystem.EndConversation(this);
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a driver's emergency call about an incident in a possession. After the
        /// dispatcher's first response, the driver asks to continue. "Not my fault" leads to step 6
        /// and AllowAlternative. "My fault" leads straight to step 5 and Allow.
        /// </summary>
        void F_TrainEmergencyCallOfDriver()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {

                            commSystem.FloatBit(thisName, "DriverIncidentAtPossession", this);
                            commSystem.RequestButton("DispatcherResponseAfterIncidentAtPossession", 3, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "DriverIncidentAtPossessionWantToContinue", this);
                            commSystem.RequestButton("DispatcherResponseAfterIncidentNotMyFault", 6, this);
                            // This button leads straight to step 5, so the driver's line for
                            // continuing is not shown on this path.
                            commSystem.RequestButton("DispatcherResponseAfterIncidentMyFault", 5, this);
                        }
                    }
                    break;

                case 4:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "DriverIncidentAtPossessionContinues", this);
                            commSystem.RequestButton("ConfirmMessage", 5, this);
                        }
                    }
                    break;

                case 5:
                    {
                        SendResult(CommResult.Allow);
                        commSystem.EndConversation(this);
                    }
                    break;

                case 6:
                    {
                        SendResult(CommResult.AllowAlternative);
                        commSystem.EndConversation(this);
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for an emergency call after an earthing incident. It has the same shape as
        /// the possession emergency call, with earthing texts. Here "my fault" goes through step 4,
        /// where the driver's continuation line and a confirm come first, and the call then reports
        /// Ack instead of Allow.
        /// </summary>
        void F_TrainEmergencyCallOfDriverAfterEarthingIndicent()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {

                            commSystem.FloatBit(thisName, "DriverIncidentAtPossessionEarth", this);
                            commSystem.RequestButton("DispatcherResponseAfterIncidentAtPossessionEarth", 3, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "DriverIncidentAtPossessionWantToContinueEarth", this);
                            commSystem.RequestButton("DispatcherResponseAfterIncidentNotMyFaultEarth", 6, this);
                            // "My fault" leads to 4, which shows the driver's continuation line;
                            // "not my fault" leads to 6 and ends at once.
                            commSystem.RequestButton("DispatcherResponseAfterIncidentMyFaultEarth", 4, this);
                        }
                    }
                    break;

                case 4:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "DriverIncidentAtPossessionContinuesEarth", this);
                            commSystem.RequestButton("ConfirmMessage", 5, this);
                        }
                    }
                    break;

                case 5:
                    {
                        SendResult(CommResult.Ack);
                        commSystem.EndConversation(this);
                    }
                    break;

                case 6:
                    {
                        SendResult(CommResult.AllowAlternative);
                        commSystem.EndConversation(this);
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a driver reporting that the train has left the catenary. After the
        /// acknowledgement, "not my fault" ends at once with AllowAlternative. "My fault" shows the
        /// driver's reply, waits for a confirm, and ends with Ack.
        /// </summary>
        void F_TrainEmergencyCallOfDriverAfterLeavingCatenary()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "DriverReportsLeavingCatenary", this);
                            commSystem.RequestButton("DispatcherAcknowledgeTrainLeftCatenary", 3, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "DriverStandingLeftCatenary", this);
                            commSystem.RequestButton("DispatcherResponseNOTMyFault", 6, this);
                            commSystem.RequestButton("DispatcherResponseMyFault", 4, this);
                        }
                    }
                    break;

                case 4:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "DriverResponseCatenaryLeft", this);
                            commSystem.RequestButton("ConfirmMessage", 5, this);
                        }
                    }
                    break;

                case 5:
                    {
                        SendResult(CommResult.Ack);
                        commSystem.EndConversation(this);
                    }
                    break;

                case 6:
                    {
                        SendResult(CommResult.AllowAlternative);
                        commSystem.EndConversation(this);
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a worker asking for a switch to be thrown. The dispatcher can
        /// acknowledge (step 3), ask the worker to wait (step 4) or stop the work (step 5). Steps 3
        /// and 4 show the same confirmation and both report Ack, so their results look the same to
        /// subscribers. Step 5 reports Deny.
        /// </summary>
        void F_WorkerRequestsSwitchThrown()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "GreaseRequest", this);
                            commSystem.RequestButton("DispatcherGreaseRequestAcknowledge", 3, this);
                            commSystem.RequestButton("DispatcherGreaseRequestWait", 4, this);
                            commSystem.RequestButton("DispatcherGreaseRequestStop", 5, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "GreaseRequestConfirm", this);

                            SendResult(CommResult.Ack);
                            commSystem.EndConversation(this);
                        }
                    }
                    break;

                case 4:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "GreaseRequestConfirm", this);

                            SendResult(CommResult.Ack);
                            commSystem.EndConversation(this);
                        }
                    }
                    break;

                case 5:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            // Only the stop branch uses its own confirmation text and a negative
                            // result.
                            commSystem.FloatBit(thisName, "GreaseRequestConfirmStop", this);

                            SendResult(CommResult.Deny);
                            commSystem.EndConversation(this);
                        }
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for an engineering manager requesting a track possession. Allowing it
        /// leads through the worker's acceptance line to Allow. Denying it leads through the
        /// worker's promise to call again to Deny. Each ending waits for the dispatcher's final
        /// confirm, with no delay in that last step.
        /// </summary>
        void F_EngineeringManagerRequestsTrackPossession()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "WorkerRequestPossession", this);
                            commSystem.RequestButton("DispatcherResponseToRequestPossessionAllowed", 3, this);
                            commSystem.RequestButton("DispatcherResponseToRequestPossessionDenial", 5, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "WorkerRequestPossessionAcceptance", this);
                            commSystem.RequestButton("ConfirmMessage", 4, this);
                        }
                    }
                    break;

                case 4:
                    {
                        SendResult(CommResult.Allow);
                        commSystem.EndConversation(this);
                    }
                    break;

                case 5:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "WorkerRequestPossessionContactAgain", this);
                            commSystem.RequestButton("ConfirmMessage", 6, this);
                        }
                    }
                    break;

                case 6:
                    {
                        SendResult(CommResult.Deny);
                        commSystem.EndConversation(this);
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for the end of a track possession: the worker's notice, the dispatcher
        /// ending the possession, the worker's closing line after a delay, then a confirm and Ack.
        /// </summary>
        void F_EngineeringManagerEndsTrackPossession()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "WorkerEndsPossession", this);
                            commSystem.RequestButton("DispatcherEndsPossession", 3, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "WorkerEndsPossessionFinish", this);
                            commSystem.RequestButton("ConfirmMessage", 4, this);
                        }
                    }
                    break;

                case 4:
                    {
                        SendResult(CommResult.Ack);
                        commSystem.EndConversation(this);
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for an engineering manager requesting catenary earthing. It has the same
        /// shape as the possession request. Allowing leads through the worker's acceptance to
        /// Allow; denying leads through the worker's promise to call again to Deny.
        /// </summary>
        void F_EngineeringManagerRequestsCatenaryEarthing()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "WorkerRequestingEarthingOfGroup", this);
                            commSystem.RequestButton("DispatcherResponseToEarthingAllowed", 3, this);
                            commSystem.RequestButton("DispatcherResponseToEarthingDenial", 5, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "WorkerRequestingEarthingOfGroupAcceptance", this);
                            commSystem.RequestButton("ConfirmMessage", 4, this);
                        }
                    }
                    break;

                case 4:
                    {
                        SendResult(CommResult.Allow);
                        commSystem.EndConversation(this);
                    }
                    break;

                case 5:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "WorkerRequestingEarthingOfGroupWillContactAgain", this);
                            commSystem.RequestButton("ConfirmMessage", 6, this);
                        }
                    }
                    break;

                case 6:
                    {
                        SendResult(CommResult.Deny);
                        commSystem.EndConversation(this);
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for the end of catenary earthing. It follows the same four steps as the
        /// end of a possession and finishes with Ack.
        /// </summary>
        void F_EngineeringManagerEndsCatenaryEarthing()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "WorkerEndsEarthing", this);
                            commSystem.RequestButton("DispatcherEndsEarthing", 3, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "WorkerEndsEarthingFinish", this);
                            commSystem.RequestButton("ConfirmMessage", 4, this);
                        }
                    }
                    break;

                case 4:
                    {
                        SendResult(CommResult.Ack);
                        commSystem.EndConversation(this);
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for an engineering manager complaining about a train. Admitting fault
        /// leads through the worker's conciliatory line and a confirm to Ack. Denying fault reports
        /// Cancel at once, with no reply from the worker.
        /// </summary>
        void F_EngineeringManagerComplains()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "WorkerCatenaryComplains", this);
                            commSystem.RequestButton("DispatcherWorkerCatenaryComplains_AtFault", 3, this);
                            commSystem.RequestButton("DispatcherWorkerCatenaryComplains_NotAtFault", 5, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "WorkerEndsComplaintNicely", this);
                            commSystem.RequestButton("ConfirmMessage", 4, this);
                        }
                    }
                    break;

                case 4:
                    {
                        SendResult(CommResult.Ack);
                        commSystem.EndConversation(this);
                    }
                    break;

                case 5:
                    {
                        SendResult(CommResult.Cancel);
                        commSystem.EndConversation(this);
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a driver calling in because power is back. "Continue" leads through
        /// the driver's line and a confirm to Allow. "Must wait" leads through the driver's
        /// agreement to wait and a confirm to Deny.
        /// </summary>
        void F_TrainCallsInAsThereIsPowerAgain()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {

                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "DriverWantsToContinueAsThereIsPowerAgain", this);
                            commSystem.RequestButton("DispatcherAcknowledgesPowerAgain", 3, this);
                            commSystem.RequestButton("DispatcherAcknowledgesPowerButMustWait", 5, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "DriverPowerContinues", this);
                            commSystem.RequestButton("ConfirmMessage", 4, this);
                        }
                    }
                    break;

                case 4:
                    {
                        SendResult(CommResult.Allow);
                        commSystem.EndConversation(this);
                    }
                    break;

                case 5:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "DriverPowerWillWait", this);
                            commSystem.RequestButton("ConfirmMessage", 6, this);
                        }
                    }
                    break;

                case 6:
                    {
                        SendResult(CommResult.Deny);
                        commSystem.EndConversation(this);
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a driver who went in the wrong direction: the driver's report, the
        /// dispatcher's response, the driver's reply after a delay, then a confirm and Ack.
        /// </summary>
        void F_TrainSendInWrongDirection()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "DriverCallsWentWrongDirection", this);
                            commSystem.RequestButton("DispatcherResponseWrongDirection", 3, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "DriverResponseToWrongDirection", this);
                            commSystem.RequestButton("ConfirmMessage", 4, this);
                        }
                    }
                    break;

                case 4:
                    {
                        SendResult(CommResult.Ack);
                        commSystem.EndConversation(this);
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for an outgoing call to a spawn stack. After a delay, step 1 lays out
        /// every option at once: turning spawning off or on, offering a train to the stack,
        /// cancelling its accepted train, letting it send a waiting train, asking for a helper, or
        /// hanging up. Each branch ends through EndOutGoingConversation with its own result: Wait,
        /// Proceed, Allow, Deny, Ack, Offer, NoOffer, Abort, HelperSent or HelperRefused.
        /// </summary>
        void F_DispatcherCallsStack()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "IntroductionStack", this);

                            // The toggle follows the current spawn setting. With spawning on, the
                            // dispatcher can ask for no trains (step 2, ending Wait). With it off,
                            // the dispatcher can ask for trains again (step 3, ending Proceed).
                            if (!this.Stack.Spawn.SpawningDisabled)
                                commSystem.RequestButton("DispatcherRequestStackNoTrains", 2, this);
                            else
                                commSystem.RequestButton("DispatcherRequestStackSendTrains", 3, this);

                            Consist accepted = this.Stack.GetAcceptedTrain();

                            // Trains are offered to the stack only when its access is not
                            // reserved, it holds no accepted train, and it expects none.
                            if ((this.Stack.Access.Reserved == null) && accepted == null && !this.Stack.ExpectingTrain)
                            {
                                // Replaces AltTrains with the trains moving in
                                // OfferableTrainDirection towards OfferableTrainHeadedTowards.
                                // Each one gets a button, with the TRAIN macro set to its ID, that
                                // leads to step 6 and carries the consist.
                                AltTrains = simulation.consistList.GetOfferableTrainsGoing(OfferableTrainDirection, OfferableTrainHeadedTowards);
                                foreach (Consist c in AltTrains)
                                    if (accepted != c)
                                        commSystem.RequestMacroButton("DispatcherRequestSendTrain", new string[] { "TRAIN", c.ID }, 6, this, c);
                            }

                            // Cancelling the train the stack has accepted leads to step 9.
                            if (accepted != null)
                                commSystem.RequestMacroButton("DispatcherRequestCancelTrain", new string[] { "TRAIN", accepted.ID }, 9, this, accepted);

                            // Each train the stack is holding gets its own button, which leads to
                            // step 10 and carries that train.
                            List<Consist> waiting = this.Stack.GetWaitingTrains();

                            for (int x = 0; x < waiting.Count; x++)
                                commSystem.RequestMacroButton("DispatcherRequestStackOffer", new string[] { "TRAIN", waiting[x].ID }, 10, this, waiting[x]);

                            // Hanging up leads to step 13, which reports Abort.
                            commSystem.RequestCancelButton(13, this);

                            // The helper button appears only when the stack lists helpers. Which
                            // helpers are still free is checked in step 14.
                            if (this.Stack.Helpers.Count > 0)
                                commSystem.RequestButton("DispatcherAsksForHelper", 14, this);
                        }
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "DispatcherRequestStackNoTrainsResponse", this);
                            commSystem.RequestButton("ConfirmMessage", 4, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "DispatcherRequestStackSendTrainsResponse", this);
                            commSystem.RequestButton("ConfirmMessage", 5, this);
                        }
                    }
                    break;

                case 4:
                    {
                        SendResult(CommResult.Wait);
                        // Outgoing conversations are closed through EndOutGoingConversation
                        // instead of EndConversation.
                        commSystem.EndOutGoingConversation(this);
                    }
                    break;

                case 5:
                    {
                        SendResult(CommResult.Proceed);
                        commSystem.EndOutGoingConversation(this);
                    }
                    break;

                // Decides whether the stack takes SelectedTrain. The access must not be reserved.
                // An electric train needs a free catenary track, any other train needs any free
                // track, and both need CanAcceptTrain. On success the chosen track and the access
                // are reserved for the train before the dispatcher confirms, and the confirm leads
                // to step 7 and Allow. Otherwise the denial confirm leads to step 8 and Deny.
                case 6:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {

                            if (!this.Stack.Access.IsReserved)
                            {
                                if (this.SelectedTrain.Vehicles.IsElectricTrain)
                                {
                                    if (this.Stack.HasCatenaryTrackAvailable && this.Stack.CanAcceptTrain)
                                    {
                                        // GetTrack(true) asks for a catenary track. Its return
                                        // value is used as an index into the stack.
                                        int reserve = this.Stack.GetTrack(true);

                                        this.Stack[reserve].Reserved = this.SelectedTrain;
                                        this.Stack.Access.Reserved = this.SelectedTrain;
                                        // The TRAIN macro is set before FloatBit in every branch,
                                        // so the stack's line names the selected train.
                                        macros["TRAIN"] = this.SelectedTrain.ID;
                                        commSystem.FloatBit(thisName, "DispatcherRequestSendTrainAllowed", this);
                                        commSystem.RequestButton("ConfirmMessage", 7, this);
                                    }
                                    else
                                    {
                                        // A stack that has catenary but no free catenary track
                                        // gives the plain denial. A stack with no catenary at all
                                        // gives the incompatible-train text.
                                        if (this.Stack.HasCatenary)
                                        {
                                            macros["TRAIN"] = this.SelectedTrain.ID;
                                            commSystem.FloatBit(thisName, "DispatcherRequestSendTrainDenied", this);
                                            commSystem.RequestButton("DispatcherRequestStackDeniedConfirm", 8, this);
                                        }
                                        else
                                        {
                                            macros["TRAIN"] = this.SelectedTrain.ID;
                                            commSystem.FloatBit(thisName, "DispatcherRequestSendTrainDeniedIncompatible", this);
                                            commSystem.RequestButton("DispatcherRequestStackDeniedConfirmIncompatible", 8, this);
                                        }
                                    }
                                }
                                else
                                {
                                    if (this.Stack.HasTrackAvailable && this.Stack.CanAcceptTrain)
                                    {
                                        // GetTrack(false) asks for a track without the catenary
                                        // requirement.
                                        int reserve = this.Stack.GetTrack(false);

                                        this.Stack[reserve].Reserved = this.SelectedTrain;
                                        this.Stack.Access.Reserved = this.SelectedTrain;
                                        macros["TRAIN"] = this.SelectedTrain.ID;
                                        commSystem.FloatBit(thisName, "DispatcherRequestSendTrainAllowed", this);
                                        commSystem.RequestButton("ConfirmMessage", 7, this);
                                    }
                                    else
                                    {
                                        macros["TRAIN"] = this.SelectedTrain.ID;
                                        commSystem.FloatBit(thisName, "DispatcherRequestSendTrainDenied", this);
                                        commSystem.RequestButton("DispatcherRequestStackDeniedConfirm", 8, this);
                                    }
                                }
                            }
                            else
                            {
                                // The access is already reserved, so the train is refused whatever
                                // track is free.
                                macros["TRAIN"] = this.SelectedTrain.ID;
                                commSystem.FloatBit(thisName, "DispatcherRequestSendTrainDenied", this);
                                commSystem.RequestButton("DispatcherRequestStackDeniedConfirm", 8, this);
                            }
                        }
                    }
                    break;

                case 7:
                    {
                        SendResult(CommResult.Allow);
                        commSystem.EndOutGoingConversation(this);
                    }
                    break;

                case 8:
                    {
                        SendResult(CommResult.Deny);
                        commSystem.EndOutGoingConversation(this);
                    }
                    break;

                // Cancelling the accepted train needs only the stack's acknowledgement; it reports
                // Ack and ends in the tick that shows it.
                case 9:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "StackAckCancelTrain", this);
                            SendResult(CommResult.Ack);
                            commSystem.EndOutGoingConversation(this);
                        }
                    }
                    break;

                // The stack agrees to send the waiting train when CanOfferTrain holds, which leads
                // to step 11 and Offer. Otherwise it refuses, which leads to step 12 and NoOffer.
                case 10:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            macros["TRAIN"] = this.SelectedTrain.ID;

                            if (Stack.CanOfferTrain)
                            {
                                commSystem.FloatBit(thisName, "StackAllowsSendingTrain", this);
                                commSystem.RequestButton("ConfirmMessage", 11, this);
                            }
                            else
                            {
                                commSystem.FloatBit(thisName, "StackDeniesSendingTrain", this);
                                commSystem.RequestButton("DispatcherRequestStackDeniedConfirm", 12, this);
                            }
                        }
                    }
                    break;

                case 11:
                    {
                        SendResult(CommResult.Offer);
                        commSystem.EndOutGoingConversation(this);
                    }
                    break;

                case 12:
                    {
                        SendResult(CommResult.NoOffer);
                        commSystem.EndOutGoingConversation(this);
                    }
                    break;

                case 13:
                    {
                        SendResult(CommResult.Abort);
                        commSystem.EndOutGoingConversation(this);
                    }
                    break;

                // Lists only helpers that are not checked out. Each one gets a button with the
                // HELPER macro that leads to step 17 and carries the helper.
                case 14:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "StackAsksWhichHelperTrain", this);

                            foreach (StackHelper helper in this.Stack.Helpers)
                                if (!helper.checkedOut)
                                    commSystem.RequestMacroButton("DispatcherRequestHelperTrain", new string[] { "HELPER", helper.SpareTrainDescription }, 17, this, helper);
                        }
                    }
                    break;

                case 15:
                    {
                        SendResult(CommResult.HelperRefused);
                        commSystem.EndOutGoingConversation(this);
                    }
                    break;

                // The result is sent and the call closed before SpawnHelper runs, so subscribers
                // see HelperSent before the helper is handed to the schedule.
                case 16:
                    {
                        SendResult(CommResult.HelperSent);
                        commSystem.EndOutGoingConversation(this);
                        simulation.schedule.SpawnHelper(this.SelectedHelper, this.Stack);
                    }
                    break;

                // Runs at once, with no delay. The helper is allowed when the simulation reports
                // it available and CanSpawnHelper passes for the electric flag of its consist
                // template; the confirm then leads to step 16. Otherwise the dispatcher must try
                // again later, which leads to step 15 and HelperRefused.
                case 17:
                    {
                        macros["HELPER"] = this.SelectedHelper.SpareTrainDescription;

                        bool available = simulation.DetermineAvailability(this.SelectedHelper);

                        // The template is looked up by the helper's ConsistTemplate key. That key
                        // must exist in consistTemplates, or the lookup throws.
                        if (available && CanSpawnHelper(this.simulation.consistTemplates[this.SelectedHelper.ConsistTemplate].IsElectricTrain))
                        {
                            commSystem.FloatBit(thisName, "StackAllowsHelperTrain", this);
                            commSystem.RequestButton("ConfirmMessage", 16, this);
                        }
                        else
                        {
                            commSystem.FloatBit(thisName, "StackDeniesHelperTrain", this);
                            commSystem.RequestButton("DispatcherWillReattemptLater", 15, this);
                        }

                    }
                    break;

                // For outgoing calls the termination path closes the call before it sends
                // Indeterminate.
                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        commSystem.EndOutGoingConversation(this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a driver complaining that there is no catenary power. After the
        /// acknowledgement button, step 3 reports Ack and ends the conversation.
        /// </summary>
        void F_TrainComplainsAboutNoCatenaryPower()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "DriverNotifiesNoPower", this);
                            commSystem.RequestButton("DispatcherAcknowledgeNoPower", 3, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                            commSystem.FloatBit(thisName, "DriverConfirmsNoPower", this);

                        SendResult(CommResult.Ack);
                        commSystem.EndConversation(this);
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Checks whether the stack can receive a spawned helper. An electric helper needs a free
        /// catenary track; any other helper needs a free track of any kind. In both cases the spawn
        /// point must be unoccupied and spawning enabled. Example: a non-electric helper with a
        /// free track returns false when spawning is disabled.
        /// </summary>
        bool CanSpawnHelper(bool isElectric)
        {
            bool result = true;

            if (isElectric)
            {
                if (!this.Stack.HasCatenaryTrackAvailable)
                    result = false;
            }
            else
            {
                if (!this.Stack.HasTrackAvailable)
                    result = false;
            }

            if (this.Stack.Spawn.Occupied)
                result = false;

            if (this.Stack.Spawn.SpawningDisabled)
                result = false;

            return result;
        }

        public Consist CalledTrain
        {
            get { return calledTrain; }
            set { calledTrain = value; }
        }

        /// <summary>
        /// Step function for an outgoing call to a train standing at a track. Step 1 offers a
        /// special turnaround only when the train is not suitable for stopping, plus a cancel
        /// button (step 5, Abort). Confirming the turnaround reaches step 3, which reports Proceed
        /// whichever way the turnaround check goes.
        /// </summary>
        void F_DispatcherCallsTrack()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "IntroductionTrainAtTrack", this);

                            // A train suitable for stopping gets only the cancel button.
                            if (!CalledTrain.IsSuitableForStopping())
                                commSystem.RequestButton("InstructTrainToPerformSpecialTurnaround", 2, this);

                            commSystem.RequestCancelButton(5, this);
                        }
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "InstructTrainToPerformSpecialTurnaroundConfirm", this);
                            commSystem.RequestButton("ConfirmMessage", 3, this);
                        }
                    }
                    break;

                case 3:
                    {
                        ConsistQueue queue = null;

                        // When a turnaround back to the origin is possible, the returned queue is
                        // reversed and becomes the train's Behind list before the turnaround is
                        // ordered. Otherwise the simulation ends with a severe message built from
                        // localized texts 19, 17 and 91.
                        if (CalledTrain.CheckTurnAroundToOrigin(out queue))
                        {
                            queue.Reverse();
                            CalledTrain.Behind = queue;
                            CalledTrain.InstructSpecialTurnAround();
                        }
                        else
                        {
                            simulation.EndSevere(simulation.Loc.Get(19, "Oh No!"), simulation.Loc.Get(17, "OK"), simulation.Loc.Get(91));
                        }

                        SendResult(CommResult.Proceed);
                        commSystem.EndOutGoingConversation(this);
                    }
                    break;

                case 5:
                    {
                        SendResult(CommResult.Abort);
                        commSystem.EndOutGoingConversation(this);
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        commSystem.EndOutGoingConversation(this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for an outgoing call to a train at a signal. Step 1 offers cancelling the
        /// train when it has no prepared orders (step 2, Cancel), otherwise issuing the orders
        /// (step 3, then step 4 submits them and reports Proceed). It also offers one written order
        /// per eligible wrong-line track (steps 6 and 7, Allow) and a hang-up button (step 5,
        /// Abort).
        /// </summary>
        void F_DispatcherCallsSignal()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "IntroductionTrainAtSignal", this);

                            // Exactly one of the two buttons appears, chosen by whether the train
                            // has prepared orders.
                            if (CalledTrain.PreparedOrders.Count == 0)
                                commSystem.RequestButton("DispatcherCancelsTrainAtSignal", 2, this);
                            else
                                commSystem.RequestButton("DispatcherGivesOrdersTrainAtSignal", 3, this);

                            if (CalledTrain != null)
                            {
                                List<Track> tracks = simulation.GetPossibleWrongLineTracks(this.CalledTrain.CurrentDirection);

                                // In expert mode every possible wrong-line track is offered.
                                // Otherwise only tracks whose WrongLineReserved equals this
                                // train's ID are offered.
                                bool wrongline_expert = ((bool)simulation.Settings["WRONGLINEOFFEREXPERT"]);

                                foreach (Track t in tracks)
                                {
                                    // This local array hides the macros field. It only supplies
                                    // the NEIGHBOUR name for the button text.
                                    string[] macros = { "NEIGHBOUR", Common.Helpers.StringHelper.TitleCase(simulation.NeighbourName(t.Description)) };

                                    if ((!wrongline_expert && (t.WrongLineReserved == this.CalledTrain.ID)) || wrongline_expert)
                                        commSystem.RequestMacroButton("IssueWrittenOrder", macros, 6, this, t);
                                }
                            }

                            commSystem.RequestCancelButton(5, this);

                        }
                    }
                    break;

                case 2:
                    {
                        SendResult(CommResult.Cancel);
                        commSystem.EndOutGoingConversation(this);
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "DispatcherReceivesOrdersTrainAtSignal", this);
                            commSystem.RequestButton("ConfirmMessage", 4, this);
                        }
                    }
                    break;

                case 4:
                    {
                        // Orders are submitted only after the dispatcher confirms the driver's
                        // read-back, and before Proceed is reported.
                        CalledTrain.SubmitOrders();
                        SendResult(CommResult.Proceed);
                        commSystem.EndOutGoingConversation(this);
                    }
                    break;

                case 5:
                    {
                        SendResult(CommResult.Abort);
                        commSystem.EndOutGoingConversation(this);
                    }
                    break;

                case 6:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            // The neighbour name for the driver's confirmation comes from the
                            // track picked in step 1.
                            macros["NEIGHBOUR"] = Common.Helpers.StringHelper.TitleCase(simulation.NeighbourName(this.SelectedTrack.Description));
                            commSystem.FloatBit(thisName, "DriverConfirmIssueWrittenOrder", this);
                            commSystem.RequestButton("ConfirmMessage", 7, this);
                        }
                    }
                    break;

                case 7:
                    {
                        // In expert mode the player may pick a track that is not reserved for this
                        // train. The target is still set, and the simulation then ends with a
                        // severe message that names the train through the TRAIN macro. Without
                        // expert mode only reserved tracks were offered, so the target is set
                        // directly.
                        if ((bool)simulation.Settings["WRONGLINEOFFEREXPERT"])
                        {
                            this.CalledTrain.WrongLineTargetTrack = this.SelectedTrack;

                            if (SelectedTrack.WrongLineReserved != this.CalledTrain.ID)
                                simulation.EndSevere(simulation.Loc.Get(90, "Dangerous!"), simulation.Loc.Get(14, "Grrr!"), simulation.Loc.Get(89, Common.Helpers.StringHelper.Macro("TRAIN", CalledTrain.ID)));
                        }
                        else
                            this.CalledTrain.WrongLineTargetTrack = this.SelectedTrack;

                        SendResult(CommResult.Allow);
                        commSystem.EndOutGoingConversation(this);
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        commSystem.EndOutGoingConversation(this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for an outgoing call to a neighbouring dispatcher about
        /// simulation.SpawnTrackForCallingOut. Step 1 builds its options from the state of that
        /// track and of the section next to it in its spawn direction. Each option runs through a
        /// neighbour reply and a confirm and ends with its own result. Step 15 opens a second menu
        /// of spawning controls for each track.
        /// </summary>
        void F_DispatcherCallsNeighbour()
        {
            // Evaluated before the switch on every call, including the -1 step run by Terminate.
            // SpawnTrackForCallingOut must therefore stay set for the whole conversation.
            Track track = simulation.SpawnTrackForCallingOut;
            Section next = track.NextSection(track.SpawnDirection);

            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "IntroductionNeighbour", this);

                            // Leads to the spawning-control menu in step 15.
                            commSystem.RequestButton("DispatcherRequestsTrafficChange", 15, this);

                            List<Track> tracks = simulation.NeighbourTracks(simulation.NeighbourName(simulation.SpawnTrackForCallingOut.Description));

                            string[] macros_2 = new string[2];

                            // Finds trains the dispatcher turned down earlier. A track of this
                            // neighbour qualifies when its spawn request ID is 0 or more, it is
                            // not occupied, and it requires spawn approval. Each timetable item
                            // found gets a button, with the TRAIN macro, that leads to step 20 and
                            // carries the item.
                            foreach (Track requestedtrack in tracks)
                            {
                                if ((requestedtrack.SpawnRequestID >= 0) && (!requestedtrack.Occupied) && (requestedtrack.SpawnRequestRequired))
                                {
                                    TimeTableItem item = simulation.schedule.FindItem(requestedtrack.SpawnRequestID);

                                    if (item != null)
                                    {
                                        macros_2[0] = "TRAIN";
                                        macros_2[1] = item.Train_ID;

                                        // All qualifying tracks write the same key, so with
                                        // several of them AUTHORIZEDTRK ends up naming the last
                                        // one.
                                        if (this.macros.ContainsKey("AUTHORIZEDTRK"))
                                            this.macros["AUTHORIZEDTRK"] = requestedtrack.FriendlyName;
                                        else
                                            this.macros.Add("AUTHORIZEDTRK", requestedtrack.FriendlyName);

                                        commSystem.RequestMacroButton("DispatcherAcceptsPreviouslyDeniedTrain", macros_2, 20, this, item);
                                    }

                                }
                            }

                            // A direction change (step 2, then step 6 and Ack) can be requested
                            // only on a normal line whose next section exists, is free, has no
                            // route set into it, and is cooperative, and whose direction flag
                            // already matches the spawn direction.
                            if ((!track.IsWrongLine) && (next != null) && (!next.IsSectionOccupied) && (!next.IsRouteSetIntoSection) && (next.SectionType == Section.Type.Cooperative) && (next.DirectionFlag == track.SpawnDirection))
                                commSystem.RequestButton("DispatcherRequestsNeighbourDirectionChange", 2, this);

                            if (track.IsWrongLine)
                            {
                                // Wrong-line trains can be proposed when the next section is free
                                // and has no route set, wrong-line working is not yet active, and
                                // that section is not a master section.
                                if ((next != null) && (!next.IsRouteSetIntoSection) && (!next.IsSectionOccupied) && (!track.WrongLineWorkingIsActive) && (next.SectionType != Section.Type.Master))
                                {
                                    // Trains are searched in the direction opposite to the spawn
                                    // direction: a Left spawn direction searches Right, and any
                                    // other direction searches Left.
                                    Vehicles.Direction searchdirection = Vehicles.Direction.Left;

                                    if (track.SpawnDirection == Direction.Left)
                                        searchdirection = Vehicles.Direction.Right;

                                    // Reads the NEIGHBOUR macro, which must already be present in
                                    // macros at this point.
                                    List<Consist> possibletrains = simulation.GetPossibleWrongLineTrains(this.macros["NEIGHBOUR"]);

                                    foreach (Consist c in possibletrains)
                                    {
                                        if (c.CurrentDirection == searchdirection)
                                        {
                                            string[] t = { "TRAIN", c.ID };
                                            // Each matching train gets a button that leads to step
                                            // 5, where the neighbour agrees and the call ends with
                                            // Proceed via step 9.
                                            commSystem.RequestMacroButton("DispatcherRequestsToSendTrainWrongLine", t, 5, this, c);
                                        }
                                    }
                                }

                                // While wrong-line working is active for a reserved train and the
                                // next section is still free and has no route set, the dispatcher
                                // can cancel it. The TRAIN macro names the reserved train, and the
                                // path runs through steps 10 and 11 to Cancel.
                                if ((track.WrongLineWorkingIsActive) && (next != null) && (!next.IsRouteSetIntoSection) && (!next.IsSectionOccupied) && (!string.IsNullOrEmpty(track.WrongLineReserved)))
                                {
                                    if (this.macros.ContainsKey("TRAIN"))
                                        this.macros["TRAIN"] = track.WrongLineReserved;
                                    else
                                        this.macros.Add("TRAIN", track.WrongLineReserved);

                                    commSystem.RequestButton("DispatcherCancelsToSendTrainWrongLine", 10, this);
                                }

                                string neighbourname = simulation.NeighbourName(track.Description);

                                List<Track> wrongtracks = simulation.NeighbourTracks(neighbourname);

                                // On the neighbour's wrong-line tracks, a train still reserved
                                // whose next section is free can be reported as arrived. Step 13
                                // then clears the reservation.
                                foreach (Track t in wrongtracks)
                                {
                                    if ((t.IsWrongLineNeighbour) && (!string.IsNullOrEmpty(t.WrongLineReserved)))
                                    {
                                        Section searchsection = t.NextSection(t.SpawnDirection);

                                        if ((searchsection != null) && (!searchsection.IsSectionOccupied))
                                        {
                                            string[] m = { "TRAIN", t.WrongLineReserved };
                                            commSystem.RequestMacroButton("WrongLineTrainArrived", m, 13, this, t);
                                        }
                                    }
                                }
                            }
                            // The hang-up button always appears and leads through step 12 to
                            // Abort.
                            commSystem.RequestCancelButton(12, this);
                        }
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "NeighbourAllowsDirectionChange", this);
                            commSystem.RequestButton("ConfirmMessage", 6, this);
                        }
                    }
                    break;

                // Handles cessation of trains on SelectedTrack. The search direction is Right
                // unless the track spawns Left. If the section in that direction exists and trains
                // are already heading for the dispatcher, the neighbour repeats the cessation with
                // their numbers joined into the TRAIN macro; otherwise the neighbour repeats it
                // without numbers. Both forms lead to step 7 and Allow.
                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            Vehicles.Direction search = Vehicles.Direction.Right;
                            
                            if (SelectedTrack.SpawnDirection == Direction.Left)
                                search = Vehicles.Direction.Left;

                            // Only checked for null; if no section exists in that direction, the
                            // form without train numbers is used even when trains are found.
                            Section next_ = SelectedTrack.Section(search);

                            List<Consist> consists = simulation.TrainsHeadedForDispatcher(SelectedTrack, search);

                            macros["TRACK"] = this.SelectedTrack.FriendlyName;

                            if ((next_ != null) && (consists.Count > 0))
                            {
                                if (macros.ContainsKey("TRAIN"))
                                    this.macros["TRAIN"] = ConvertTrainListToConversationMacro(consists);
                                else
                                    macros.Add("TRAIN", ConvertTrainListToConversationMacro(consists));

                                commSystem.FloatBit(thisName, "NeighbourRepeatsCessationofTrainsWithTrainNumbers", this);
                                commSystem.RequestButton("NeighbourRepeatsCessationofTrainsWithTrainNumbersConfirm", 7, this);
                            }
                            else
                            {
                                commSystem.FloatBit(thisName, "NeighbourRepeatsCessationofTrains", this);
                                commSystem.RequestButton("ConfirmMessage", 7, this);
                            }

                        }
                    }
                    break;

                // Resumption of trains on SelectedTrack. The neighbour repeats it after a delay,
                // and the confirm leads to step 8 and AllowAlternative.
                case 4:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            macros["TRACK"] = this.SelectedTrack.FriendlyName;

                            commSystem.FloatBit(thisName, "NeighbourRepeatsResumptionofTrains", this);
                            commSystem.RequestButton("ConfirmMessage", 8, this);

                        }
                    }
                    break;

                case 5:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            // SelectedTrain is the consist carried by the wrong-line button from
                            // step 1.
                            macros["TRAIN"] = this.SelectedTrain.ID;
                            commSystem.FloatBit(thisName, "NeighbourAllowsToSendTrainWrongLine", this);
                            commSystem.RequestButton("ConfirmMessage", 9, this);
                        }
                    }
                    break;

                case 6:
                    {
                        SendResult(CommResult.Ack);
                        commSystem.EndOutGoingConversation(this);
                    }
                    break;

                case 7:
                    {
                        SendResult(CommResult.Allow);
                        commSystem.EndOutGoingConversation(this);
                    }
                    break;

                case 8:
                    {
                        SendResult(CommResult.AllowAlternative);
                        commSystem.EndOutGoingConversation(this);
                    }
                    break;

                case 9:
                    {
                        SendResult(CommResult.Proceed);
                        commSystem.EndOutGoingConversation(this);
                    }
                    break;

                // Cancelling wrong-line working needs the neighbour's confirmation first; the
                // following confirm reports Cancel.
                case 10:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "NeighbourCancelsToSendTrainWrongLine", this);
                            commSystem.RequestButton("ConfirmMessage", 11, this);
                        }
                    }
                    break;

                case 11:
                    {
                        SendResult(CommResult.Cancel);
                        commSystem.EndOutGoingConversation(this);
                    }
                    break;


                case 12:
                    {
                        SendResult(CommResult.Abort);
                        commSystem.EndOutGoingConversation(this);
                    }
                    break;

                case 13:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            // The reservation is cleared as soon as the neighbour's reply appears,
                            // before the dispatcher presses the final confirm.
                            SelectedTrack.WrongLineReserved = null;

                            commSystem.FloatBit(thisName, "NeighbourConfirmWrongLineTrainArrived", this);
                            commSystem.RequestButton("ConfirmMessage", 14, this);
                        }
                    }
                    break;

                case 14:
                    {
                        SendResult(CommResult.Ack);
                        commSystem.EndOutGoingConversation(this);
                    }
                    break;

                // Spawning-control menu for every track of this neighbour. The first pass offers
                // cease (step 3) or resume (step 4) for each track, chosen by whether spawning is
                // disabled on it. The second pass, for tracks that are not wrong-line neighbours,
                // offers require-approval (step 16) or cancel-approval (step 17), chosen by
                // SpawnRequestRequired. A hang-up button follows.
                case 15:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "DispatcherRequestsTrafficChangeResponse", this);

                            List<Track> tracks = simulation.NeighbourTracks(simulation.NeighbourName(simulation.SpawnTrackForCallingOut.Description));
                            // Local name pair for the button text, hiding the macros field. Both
                            // entries are rewritten before every button request.
                            string[] macros = new string[2];

                            foreach (Track requestedtrack in tracks)
                            {
                                macros[0] = "TRACK";
                                macros[1] = requestedtrack.FriendlyName;

                                if (!requestedtrack.SpawningDisabled)
                                    commSystem.RequestMacroButton("DispatcherRequestsCessationofTrains", macros, 3, this, requestedtrack);
                                else
                                    commSystem.RequestMacroButton("DispatcherRequestsResumingofTrains", macros, 4, this, requestedtrack);
                            }

                            foreach (Track requestedtrack in tracks)
                            {
                                macros[0] = "TRACK";
                                macros[1] = requestedtrack.FriendlyName;

                                if (!requestedtrack.IsWrongLineNeighbour)
                                {
                                    if (!requestedtrack.SpawnRequestRequired)
                                        commSystem.RequestMacroButton("DispatcherRequiresApprovalofTrains", macros, 16, this, requestedtrack);
                                    else
                                        commSystem.RequestMacroButton("DispatcherCancelsApprovalofTrains", macros, 17, this, requestedtrack);
                                }
                            }

                            commSystem.RequestCancelButton(12, this);
                        }
                    }
                    break;

                // Neighbour
                case 16:
                    {

                        if (InitiateRandomDelay(3000, 1000))
                        {
                            // TRACK is set from the track carried by the button from step 15, so
                            // the neighbour names it in the reply.
                            macros["TRACK"] = this.SelectedTrack.FriendlyName;

                            commSystem.FloatBit(thisName, "NeighbourRepeatsApprovalofTrains", this);
                            commSystem.RequestButton("ConfirmMessage", 18, this);
                        }
                    }
                    break;


                // Neighbour
                case 17:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            macros["TRACK"] = this.SelectedTrack.FriendlyName;

                            commSystem.FloatBit(thisName, "NeighbourRepeatsCancellationApprovalofTrains", this);
                            commSystem.RequestButton("ConfirmMessage", 19, this);
                        }
                    }
                    break;

                // Dispatcher
                case 18:
                    {
                        // The approval flag changes only after the dispatcher confirms the
                        // neighbour's repeat. Steps 18 and 19 are the only places in this class
                        // that set it.
                        SelectedTrack.SpawnRequestRequired = true;

                        SendResult(CommResult.Ack);
                        commSystem.EndOutGoingConversation(this);
                    }
                    break;

                // Dispatcher
                case 19:
                    {
                        // Reverses the require-approval choice made through step 16.
                        SelectedTrack.SpawnRequestRequired = false;

                        SendResult(CommResult.Ack);
                        commSystem.EndOutGoingConversation(this);
                    }
                    break;

                case 20:
                    {
                        // Dispatcher authorizes the train
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "DispatcherAcceptsPreviouslyDeniedTrainResponse", this);
                            commSystem.RequestButton("ConfirmMessage", 21, this);
                        }
                    }
                    break;

                case 21:
                    // Marks the previously refused timetable item as authorized.
                    // SelectedTimeTableItem must have been set by the button from step 1.
                    this.SelectedTimeTableItem.Authorized = true;
                    SendResult(CommResult.Ack);
                    commSystem.EndOutGoingConversation(this);
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        commSystem.EndOutGoingConversation(this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Joins train IDs with " - ". For IDs A1, B2 and C3 the result is "A1 - B2 - C3"; a single
        /// ID is returned alone, and an empty list gives an empty string.
        /// </summary>
        string ConvertTrainListToConversationMacro(List<Consist> trainsHeadedForDispatcher)
        {
            StringBuilder b = new StringBuilder();

            for (int x = 0; x < trainsHeadedForDispatcher.Count; x++)
            {
                b.Append(trainsHeadedForDispatcher[x].ID);

                // Adds a separator after every ID except the last, so the string never ends with "
                // - ".
                if (x < (trainsHeadedForDispatcher.Count - 1))
                    b.Append(" - ");
            }

            return b.ToString();
        }

        /// <summary>
        /// Step function for a driver stopped at a signal that shows the wrong direction. One
        /// answer (step 3) gets the driver's reply and ends with Proceed. The other (step 4) gets a
        /// different reply and ends with Wait. Unlike most incoming calls, step -1 also closes the
        /// conversation after reporting Indeterminate.
        /// </summary>
        void F_TrainStoppedAtSignalWrongDirection()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;

                case 2:
                    // call out
                    if (InitiateRandomDelay(3000, 1000))
                    {
                        commSystem.FloatBit(thisName, "DriverCallsSignalShowsWrongDirection", this);

                        commSystem.RequestButton("DispatcherResponseWrongDirection", 3, this);
                        // Both answers are offered together, and each leads to its own driver
                        // reply.
                        commSystem.RequestButton("DispatcherResponseSignalWrongDirection", 4, this);
                    }
                    break;

                case 3:
                    if (InitiateRandomDelay(3000, 1000))
                    {
                        commSystem.FloatBit(thisName, "DriverResponseToWrongDirection", this);
                        commSystem.RequestButton("ConfirmMessage", 5, this);
                    }
                    break;

                case 4:
                    if (InitiateRandomDelay(3000, 1000))
                    {
                        commSystem.FloatBit(thisName, "DriverResponseToWrongDirectionSignal", this);
                        commSystem.RequestButton("ConfirmMessage", 6, this);
                    }
                    break;

                case 5:
                    SendResult(CommResult.Proceed);
                    commSystem.EndConversation(this);
                    break;

                case 6:
                    SendResult(CommResult.Wait);
                    commSystem.EndConversation(this);
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                        commSystem.EndConversation(this);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a neighbour announcing an extra train. The dispatcher confirms, the
        /// neighbour replies after a random delay, and Ack is reported in that same tick.
        /// </summary>
        void F_NeighbourNotifiesArrivingExtraTrain()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "NeighbourNotifiesArrivingExtra", this);
                            commSystem.RequestButton("ConfirmationNeighbourNotifiesArrivingExtra", 3, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "NeighbourConfirmMessage", this);

                            SendResult(CommResult.Ack);
                            commSystem.EndConversation(this);
                        }
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a neighbour announcing a train whose kind is named FAC by the text
        /// keys. It follows the same three steps as the extra-train notice and ends with Ack.
        /// </summary>
        void F_NeighbourNotifiesArrivingFACTrain()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "NeighbourNotifiesArrivingFAC", this);
                            commSystem.RequestButton("ConfirmationNeighbourNotifiesArrivingFAC", 3, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "NeighbourConfirmMessage", this);

                            SendResult(CommResult.Ack);
                            commSystem.EndConversation(this);
                        }
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a stack offering a train ready to depart. The dispatcher can allow it
        /// (Allow), take one of AltTrains instead (AllowAlternative) or deny it (Deny). Each answer
        /// waits for the stack's confirmation before the result is sent.
        /// </summary>
        void F_StackArrival()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    {
                        commSystem.RequestButton("Introduction", 2, this);
                    }
                    break;

                case 2:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "StackOffer", this);
                            commSystem.RequestButton("StackAllow", 3, this);

                            // One button per alternative train, each carrying its consist and the
                            // ALTERNATIVE macro. With an empty list only Allow and Deny appear.
                            foreach (Consist consist in AltTrains)
                            {
                                string[] macros = { "ALTERNATIVE", consist.ID };
                                commSystem.RequestMacroButton("StackAllowAlt", macros, 4, this, consist);
                            }

                            commSystem.RequestButton("StackDeny", 5, this);
                        }
                    }
                    break;

                case 3:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "StackAllowConfirm", this);

                            SendResult(CommResult.Allow);
                            commSystem.EndConversation(this);
                        }
                    }
                    break;

                case 4:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "StackConfirmAllowAlt", this);
                            SendResult(CommResult.AllowAlternative);
                            commSystem.EndConversation(this);
                        }
                    }
                    break;

                case 5:
                    {
                        if (InitiateRandomDelay(3000, 1000))
                        {
                            commSystem.FloatBit(thisName, "StackDenyConfirm", this);
                            SendResult(CommResult.Deny);
                            commSystem.EndConversation(this);
                        }
                    }
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Step function for a train asking the dispatcher for orders. Giving orders leads through
        /// the driver's read-back and a confirm to Ack. Having no orders leads through the driver's
        /// reply and a confirm to Proceed. Step 4 closes the conversation before it sends the
        /// result, the reverse of most steps.
        /// </summary>
        void F_TrainCallsDispatcherForOrder()
        {
            switch (State)
            {
                default:
                    return;

                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;

                case 2:
                    // call out
                    if (InitiateRandomDelay(3000, 1000))
                    {
                        commSystem.FloatBit(thisName, "TrainRequestInstructions", this);
                        commSystem.RequestButton("DispatcherGivesOrders", 3, this);
                        commSystem.RequestButton("DispatcherHasNoOrders", 5, this);
                    }
                    break;

                case 3:
                    if (InitiateRandomDelay(3000, 1000))
                    {
                        commSystem.FloatBit(thisName, "DispatcherReceivesOrdersTrainAtSignal", this);
                        commSystem.RequestButton("ConfirmMessage", 4, this);
                    }
                    break;

                case 4:
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Ack);
                    break;

                case 5:
                    if (InitiateRandomDelay(3000, 1000))
                    {
                        commSystem.FloatBit(thisName, "TrainReceivedNoOrders", this);
                        commSystem.RequestButton("ConfirmMessage", 6, this);
                    }
                    break;

                case 6:
                    SendResult(CommResult.Proceed);
                    commSystem.EndConversation(this);
                    break;

                case -1:
                    if (!Success)
                    {
                        if (Answered)
                            commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this); // "Transmission Error or Terminated"
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        #endregion

        #region public props

        /// <summary>
        /// Written by Pickup and by the loading constructor; the -1 steps read it to decide whether
        /// to show the transmission-error line.
        /// </summary>
        [Category("State"), Description("True when he call was answered successfully, and completed with a non-indeterminant result.")]
        public bool Answered
        {
            get { return answered; }
            set { answered = value; }
        }

        /// <summary>
        /// Used with outgoing calls, this identifies that someone has picked up the call.
        /// </summary>
        [Category("State"), Description("True when an outgoing call has been picked up by the recipient.")]
        public bool Handled
        {
            get { return handled; }
            set { handled = value; }
        }

        /// <summary>
        /// Used with outgoing calls to let the reciver determine if it is able to pick up
        /// the call or not.
        /// </summary>
        [Category("Behaviour"), Description("True when an outgoing call has conditions which determine if the call will be answered.")]
        public bool HasPickupConditions
        {
            get { return hasPickupConditions; }
            set { hasPickupConditions = value; }
        }

        /// <summary>
        /// Used to customize the call behaviour without unique conversation methods.
        /// </summary>
        [Category("Behaviour"), Description("Used to select one of two options, depending on the type of conversation. ")]
        public bool Option
        {
            // Only stored and restored in this class; no step here reads it.
            get { return option; }
            set { option = value; }
        }

        [Category("Data"), Description("Used when the user must select a train from a list of trains.")]
        public Consist SelectedTrain
        {
            get { return selectedTrain; }
            set { selectedTrain = value; }
        }

        [Category("Data"), Description("Used when the user must select a track from a list of tracks.")]
        public Track SelectedTrack
        {
            get { return selectedTrack; }
            set { selectedTrack = value; }
        }

        [Category("Data"), Description("Used when the user must select a stack helper from a list of helpers.")]
        public StackHelper SelectedHelper
        {
            get { return selectedHelper; }
            set { selectedHelper = value; }
        }

        [Category("Data"), Description("Used when the user must select a timetable item from a list of timetable items.")]
        public TimeTableItem SelectedTimeTableItem
        {
            get { return selectedTimeTableItem; }
            set { selectedTimeTableItem = value; }
        }
        
        [Category("Data"), Description("This is the direction trains must be going if they are offerable to a stack.")]
        public Vehicles.Direction OfferableTrainDirection
        {
            get { return offerableTrainDirection; }
            set { offerableTrainDirection = value; }
        }

        [Category("Data"), Description("This is the headed towards string of a trains if they are offerable to a stack.")]
        public string OfferableTrainHeadedTowards
        {
            get { return offerableTrainHeadedTowards; }
            set { offerableTrainHeadedTowards = value; }
        }

        [Category("Data"), Description("This is the spawnstack called when a call to a stack is made.")]
        public SpawnStack Stack
        {
            // Read by every DispatcherCallsStack step and by CanSpawnHelper, so it must be set
            // before such a call is picked up.
            get { return stack; }
            set { stack = value; }
        }
        [Category("Data"), Description("A unique ID that is sometimes used by conversations for linking up to a result.")]
        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        public string Guid
        {
            get { return guid; }
            set { guid = value; }
        }
        /// <summary>
        /// A generic tag containing whatever is needed for the result..
        /// </summary>
        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        /// <summary>
        /// Only stored and restored in this class.
        /// </summary>
        public bool CallingOut
        {
            get { return callingOutq; }
            set { callingOutq = value; }
        }

        public string Channel
        {
            get { return channel; }
            set { channel = value; }
        }

        public string StartPointName
        {
            get { return startPointName; }
            set { startPointName = value; }
        }

        public string EndPointName
        {
            get { return endPointName; }
            set { endPointName = value; }
        }
        /// <summary>
        /// Every assignment runs the step function synchronously before the setter returns, even
        /// when the value does not change. update must be attached before the first assignment.
        /// </summary>
        public int State
        {
            get { return state; }
            set
            {
                state = value;
                update();
            }
        }

        public ConversationType Type
        {
            get { return type; }
            set { type = value; }
        }

        #endregion

        #region public callback: delegates/events
        /// <summary> Informs any listener (found through delegates) of the outcome of the dialog. </summary>
        /// <param name="result">Outcome of the conversation: A user-defined value - typically either <c>true</c>/<c>false</c>, or <see href="CommConversation.CommResult">CommConversation.CommResult</see>. It is then up to the conversation function to interpret this result accordingly.</param>
        public delegate void CommConversationResult(CommResult result);

        /// <summary> Informs any listener (found through delegates) of the outcome of the dialog, that includes an object identifying the sender of the triggering event. </summary>
        /// <param name="conversation">Ref to the conversation object that triggered the delegate.</param>
        /// <param name="result">Outcome of the conversation: A user-defined value - typically either <c>true</c>/<c>false</c>, or <see href="CommConversation.CommResult">CommConversation.CommResult</see>. It is then up to the conversation function to interpret this result accordingly.</param>
        /// <param name="tag">A generic object holding the data being returned by the conversation.</param>
        public delegate void CommConversationResultWithSenderAndTag(CommConversation conversation, CommResult result, object tag);

        /// <summary> Informs any listener (including other signallers on the same conversation line) of the outcome of the dialog. </summary>
        /// <param name="result">Outcome of the conversation: A user-defined value - typically either <c>true</c>/<c>false</c>, or <see href="CommConversation.CommResult">CommConversation.CommResult</see>. It is then up to the conversation function to interpret this result accordingly.</param>
        /// <param name="tag">A generic object holding the data being returned by the conversation.</param>
        /// *** Used for messages that remain on a comm-thread after task has completed.  (ie. Notify Schedules that entry has arrived)
        public delegate void CommConversationResultWithTag(CommResult result, object tag);

        /// <summary> Informs any listener (including other signallers on the same conversation line) of the outcome of the dialog. </summary>
        /// <param name="result">Outcome of the conversation: A user-defined value - typically either <c>true</c>/<c>false</c>, or <see href="CommConversation.CommResult">CommConversation.CommResult</see>. It is then up to the conversation function to interpret this result accordingly.</param>
        /// <param name="ID">The unique ID of the conversation.</param>
        /// *** Used for messages that remain on a comm-thread after task has completed.  (ie. Notify Schedules that entry has arrived)
        public delegate void CommConversationResultWithUniqueID(CommResult result, string ID);

        /// <summary> Occurs when the conversation is complete (may be response to a question, or once all the conversation has been exchanged, whatever). </summary>
        public event CommConversationResult OnResult;
        /// <summary>
        /// Raised only when ID is non-null, and receives that ID.
        /// </summary>
        public event CommConversationResultWithUniqueID OnResultUnique;

        /// <summary> Occurs when the conversation is complete, specified by a tag). </summary>
        public event CommConversationResultWithTag OnResultTag;

        /// <summary> Occurs when the conversation is complete, passes the sender and a tag). </summary>
        public event CommConversationResultWithSenderAndTag OnResultSenderTag;
        #endregion

        /// <summary>
        /// The reply-result of a conversation between a train and the dispatcher.
        /// </summary>
        public enum CommResult
        {
            /// <summary> he dispatcher gives permission for a piece of work to be done </summary>
            Allow = 0,

            /// <summary> denotes positive when situation is progressing differently to expectations (as with an alternative route) </summary>
            AllowAlternative,

            /// <summary> Just that - 'no'. </summary>
            Deny,

            /// <summary> Denotes simple 'Ack', and nothing more. </summary>
            Ack,

            /// <summary> Used when the answer is known to be independent of the receivers answer, but may be caused by some other interruption. </summary>
            Indeterminate,

            /// <summary> A generic method of indicating that the train should proceed in response to a conversation.</summary>
            Proceed,

            /// <summary> Generic method of indicating that the signaller wants the train to stop or wait. </summary>
            Wait,

            /// <summary> Generic negative that can be reused across conversations - this definitely indicates a 'no'. </summary>
            Cancel,

            /// <summary> Used to confirm an outgoing call to a stack that they wish to send a train. </summary>
            Offer,

            /// <summary> Used to confirm an outgoing call to a stack that they *do not* want a train. </summary>
            NoOffer,

            /// <summary> Internal state used instead of indeterminate when a conversation is aborted notification. </summary>
            Abort,

            /// <summary> Used when dispatcher confirms that a helper train will be spawned.</summary>
            HelperSent,

            /// <summary> Used when dispatcher knows that he can't send a helper tran.</summary>
            HelperRefused
        }

        /// <summary>
        /// The values are explicit because Save writes (int)type and the loading constructor casts
        /// it back. Renumbering a member would make saved conversations load as a different type.
        /// </summary>
        public enum ConversationType
        {

            #region Selcted SeriousDelay
            TrainWaitingAtSignal = 0,      // A waiting at signal (Increasing delay)     [Selected]
            
            NeighbourRequestsAltTrack = 1, // B Neighbour Requests alt track ( Ignore ) [Selected]
            
            NeighbourNotifiesDelay = 2, // C Neighbour is notifying of delays                     [Selected]
            
            NeighbourNotifiesDelayNoPrev = 3, // Same in general the only difference is that this doesn't have a previous track to check [Selected]
            
            NeighbourNotifiesArrivingDelayed = 4,   // D Neighbour is notifying of delays                             [Selected]
            
            StackNotifiesInPreparation = 5,   // E "Stack" is notifying of delays. Similar to call but we don't want the player to do anything *here*. [Selected]
            #endregion

            #region Selected Additional

            NeighbourNotifiesArrivingExtra = 6,     // F [Selected]
            
            NeighbourNotifiesArrivingFAC = 7,       // G [Selected]
            
            NeighbourRequestsDirectionChange = 8,   // H Neighbour Request Direction change ( Appears ) Same as 17 bottom left [Selected]
            
            NeighbourNotifiesSingleLineArrival = 9,   // C
            #endregion// Same as C [Selected]

            #region Selected Train related
            TrainEmergencyCallOfDriver = 10,   // J Emergency call of driver ( Appears Tested )      Actually at 17 top left [Selected]

            TrainEmergencyCallOfDriverAfterEarthingIndicent = 11, // Executed only when train was earthed. 

            TrainEmergencyCallOfDriverAfterLeavingCatenary = 12,  // Executed when train left the catenary (workers)

            TrainCallsInAsThereIsPowerAgain = 13,       // Train calls in as there is power again [Selected]

            TrainSendInWrongDirection = 14,     // Train keeps going wrong direction - call the signaller [Selected]

            TrainStoppedAtSignalWrongDirection = 15,    // Casued by the train being notified that wrong direction is set.  He stops. Clears allowing it to pass [Selected]
            
            TrainAnnouncesReadyForDeparture = 16,  // At ready signal the train announces that he's leaving now. [Selected]
            #endregion// There are few signals / setups when the train must announce himself [Selected]


            #region Selected Engineers - all
            WorkerRequestsSwitchThrown = 17,   // K Opening AB Switch [Selected]
            
            EngineeringManagerRequestsTrackPossession = 18,   // L Track possession - Controller return "OK" ( Appears ) [Selected]
            
            EngineeringManagerEndsTrackPossession = 19, // End the track possession - Controller return "OK" ( Appears )       [Selected]
            
            EngineeringManagerEndsCatenaryEarthing = 20, // End the track possession - Controller return "OK" ( Appears )     [Selected]
            
            EngineeringManagerRequestsCatenaryEarthing = 21, // L2 Catenary possession - Controller return "OK"                                  [Selected]

            EngineeringManagerComplains = 22,    // Controller complains due to train [Selected]
            #endregion


            DispatcherCallsNeighbour = 23,                  // ({T} Arriving....) The dispatcher notifies a neighbour that a train is arriving. [Selected]

            #region MissingSounds

            TrainCallOfDriverBrakeDefect = 24,              // Call of driver because of the brake defect.

            TrainCallOfDriverBrakeDefectRepaired = 25,      // Train back from the repairs        

            NeighbourComplainsTrainArrivingWrongLine = 26,  // Neighbour complainis that train came the wrong way

            #endregion

            #region New

            StackArrival = 27, // When a stack has a train waiting to depart which can be successfully received. 

            DispatcherCallsStack = 28, // This conversation will be initiated whenever you press a stack for an outgoing call

            DispatcherCallsSignal = 29,   // This conversation will be iniated to issue orders to a train or to prompt departure from a station

            TrainCallsDispatcherForOrder = 30,   // Train calls signaller for orders - fires whenever DispatcherCallsSignal occurs

            StackNotifiesDelay = 31,    // Stack regarding a delayed train [Selected]

            StackNotifiesDelayNoPrev = 32, // Same in general the only difference is that this doesn't have a previous track to check [Selected]

            NeighbourNotifiesArrivingWrongLine = 33, // neighbour notifies a train arriving from a wrong line [Selected]
            #endregion
            DispatcherCallsTrack = 34,   // [Selected]
            NeighbourCallsForSpawnAuthorization = 35,   // [Selected]
            TrainComplainsAboutNoCatenaryPower = 36 // [Selected]
        }

        #region Serialization

        /// <summary>
        /// Fills callerType and callerID from the Target of a result delegate. When that target is
        /// an object array, only obj, the instance given to the live constructor, is described, and
        /// only if the array contains it. Otherwise the target itself is described.
        /// </summary>
        private void GetCaller(object target, ref string callerType, ref string callerID)
        {
            if (target is object[])
            {
                object[] list = (object[])target;
                foreach (object o in list)
                {
                    if (o.Equals(obj))
                    {
                        // Describes obj rather than the matching array element, and stops at the
                        // first match.
                        this.TypifyCaller(obj, ref callerType, ref callerID);
                        break;
                    }
                }
            }
            else
                this.TypifyCaller(target, ref callerType, ref callerID);
        }

        /// <summary>
        /// Records a type tag and an identifying key: the name for greasing tours and stacks, the
        /// Guid for consists, and the numeric ID as text for engineering work items. Sim and
        /// Schedule set only the type and leave callerID as it was. Any other type changes neither
        /// value.
        /// </summary>
        private void TypifyCaller(object o, ref string callerType, ref string callerID)
        {
            if (o is GreasingTour)
            {
                callerType = "GreasingTour";
                callerID = (o as GreasingTour).Name;
            }
            else if (o is Consist)
            {
                callerType = "Consist";
                callerID = (o as Consist).Guid;
            }
            else if (o is EngineeringWorkItem)
            {
                callerType = "EngineeringWorkItem";
                callerID = (o as EngineeringWorkItem).ID.ToString();
            }
            else if (o is SpawnStack)
            {
                callerType = "SpawnStack";
                callerID = (o as SpawnStack).Name;
            }
            else if (o is Sim)
                callerType = "Sim";
            else if (o is Schedule)
                callerType = "Schedule";
        }

        /// <summary>
        /// Captures the conversation as ConversationData and replaces object references with keys:
        /// Guids for consists, descriptions for tracks, DB_IDs for timetable items. The step number
        /// and the pending delay time are stored as they are, so a restored conversation resumes
        /// the same step.
        /// </summary>
        public SimLoadSave.ConversationData Save()
        {
            SimLoadSave.ConversationData cd = new SimpleSignals.Serialization.SimLoadSave.ConversationData();

            string callerType = "";
            string resultType = "";
            string callerID = "";

            // The four checks run in this order and each overwrites the earlier values. When
            // several events have subscribers, the last one checked wins, in the order
            // OnResultUnique, OnResultTag, OnResult, OnResultSenderTag.
            if (OnResultSenderTag != null)
            {
                resultType = "OnResultSenderTag";
                GetCaller(OnResultSenderTag.Target, ref callerType, ref callerID);
            }

            if (OnResult != null)
            {
                resultType = "OnResult";
                GetCaller(OnResult.Target, ref callerType, ref callerID);
            }

            if (OnResultTag != null)
            {
                resultType = "OnResultTag";
                GetCaller(OnResultTag.Target, ref callerType, ref callerID);
            }

            if (OnResultUnique != null)
            {
                resultType = "OnResultUnique";
                GetCaller(OnResultUnique.Target, ref callerType, ref callerID);
            }

            cd.callerID = callerID;
            cd.callerType = callerType;
            cd.resultType = resultType;

            // Tag
            if (this.tag is string)
            {
                cd.tag = tag;
                cd.tagType = "string";
            }
            else if (this.tag is Track)
            {
                cd.tag = (this.tag as Track).Description;
                cd.tagType = "Track";
            }
            else if (this.tag is Consist)
            {
                cd.tag = (this.tag as Consist).Guid;
                cd.tagType = "Consist";
            }
            else if (this.tag is TimeTableItem)
            {
                cd.tag = (this.tag as TimeTableItem).DB_ID;
                cd.tagType = "TimeTableItem";
            }
            else if (this.tag is object[])
            {
                // An object array tag is written as timetable DB_IDs joined by underscores, so
                // items 12 and 40 give "12_40". The first element has no underscore before it.
                // Every element is cast to TimeTableItem, so any other element throws
                // InvalidCastException.
                string tagstr = "";

                bool connector = true;
                foreach (object o in (this.tag as object[]))
                {
                    tagstr += (connector ? "" : "_") + ((TimeTableItem)o).DB_ID;
                    connector = false;
                }
                cd.tag = tagstr;
                cd.tagType = "TimeTableItem[]";
            }

            cd.guid = guid;

            cd.thisName = thisName;


            // Stored as its number; see the explicit values on ConversationType.
            cd.type = (int)this.type;
            cd.channel = this.channel;

            cd.state = state;

            List<string> altTrainList = new List<string>();

            if (AltTrains != null)
                foreach (Consist c in this.AltTrains)
                    altTrainList.Add(c.Guid);

            cd.altTrains = altTrainList.ToArray();
            cd.answered = this.answered;

            if (this.calledTrain != null)
                cd.calledTrain = this.calledTrain.Guid;
            else
                cd.calledTrain = "";

            cd.callingOutq = this.callingOutq;
            cd.decisionResult = this.decisionResult;
            cd.endPointName = this.endPointName;
            cd.handled = this.handled;
            cd.hasPickupConditions = this.hasPickupConditions;
            cd.id = this.id;
            // The dictionary reference is handed over, so the data and this conversation share one
            // macros dictionary.
            cd.macros = this.macros;
            cd.option = this.option;
            cd.offerableTrainHeadedTowards = this.offerableTrainHeadedTowards;
            cd.offerableTrainDirection = (int)this.offerableTrainDirection;

            if (this.selectedTrack != null)
                cd.selectedTrack = this.selectedTrack.Description;
            else
                cd.selectedTrack = "";

            if (this.selectedTrain != null)
                cd.selectedTrain = this.selectedTrain.Guid;
            else
                cd.selectedTrain = "";

            // The pending-delay time, or DateTime.MinValue when no delay is running.
            cd.target = target;
            return cd;
        }

        /// <summary>
        /// Rebuilds a conversation from saved data and resolves keys back to objects through the
        /// simulation. A key with no match leaves that field or tag null, and alternative trains
        /// that no longer exist are dropped. The step number goes straight into the state field,
        /// not through State, so loading does not run the step again.
        /// </summary>
        public CommConversation(SimLoadSave.ConversationData data, Sim simulation)
        {
            guid = data.guid;
            thisName = data.thisName;
            this.Type = (ConversationType)data.type;
            this.channel = data.channel;
            this.simulation = simulation;
            // Must run after Type is restored, for the same reason as in the live constructor.
            AttachFunction();
            this.state = data.state;

            // Reattaches the timer handler, so a saved pending delay resumes on the next tick.
            commSystem.Timer.OnTick += new SimTimerTick(Timer_OnTick);

            AltTrains = new List<Consist>();

            foreach (string id in data.altTrains)
            {
                Consist consist = simulation.consistList.WithID(id);

                if (consist != null)
                    AltTrains.Add(consist);
            }

            this.answered = data.answered;

            // An empty saved value, written when there was no called train, is looked up like any
            // other key.
            this.calledTrain = simulation.consistList.WithID(data.calledTrain);

            this.callingOutq = data.callingOutq;
            this.decisionResult = data.decisionResult;
            this.endPointName = data.endPointName;
            this.handled = data.handled;
            this.hasPickupConditions = data.hasPickupConditions;
            this.id = data.id;
            this.macros = data.macros;
            this.option = data.option;

            offerableTrainHeadedTowards = data.offerableTrainHeadedTowards;
            offerableTrainDirection = (Vehicles.Direction)data.offerableTrainDirection;

            selectedTrack = simulation.TrackByDescription(data.selectedTrack);
            selectedTrain = simulation.consistList.WithID(data.selectedTrain);

            if (data.tagType == "string")
            {
                this.tag = (string)data.tag;
            }
            else if (data.tagType == "Track")
            {
                this.tag = simulation.TrackByDescription((string)data.tag);
            }
            else if (data.tagType == "Consist")
            {
                this.tag = simulation.consistList.WithID((string)data.tag);
            }
            else if (data.tagType == "TimeTableItem")
            {
                // The saved tag is unboxed with an int cast, which needs a boxed int.
                this.tag = simulation.schedule.FindItem((int)data.tag);
            }
            else if (data.tagType == "TimeTableItem[]")
            {
                // Reverses the underscore join in Save: "12_40" becomes FindItem(12) and
                // FindItem(40). A part that is not a number makes Convert.ToInt32 throw
                // FormatException.
                string[] parts = ((string)data.tag).Split(new char[] { '_' });

                object[] items = new object[parts.Length];

                for (int x = 0; x < parts.Length; x++)
                {
                    int res = System.Convert.ToInt32(parts[x]);
                    items[x]= simulation.schedule.FindItem(res);
                }

                this.tag = items;
            }

            // Restoring target lets InitiateRandomDelay continue the saved delay instead of
            // starting a new one.
            this.target = data.target;
        }

        #endregion
    }
}
