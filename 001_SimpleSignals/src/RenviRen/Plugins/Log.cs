/*
 * Turns simulation events into short one-line text records and republishes them through
 * onLogEvent, each stamped with the simulation clock's current time. The constructor attaches
 * private handlers to every switch, signal, track, route, spawn stack, end button, switch key and
 * announcement button, and to the single salary, communication and consist-list objects. Each
 * handler builds a string from a one-letter category code, a sub-code of one or two letters, then
 * space-separated details, and hands it to OnLogEvent. Unload detaches the same handlers before it
 * clears the simulation reference, and after that no record is raised.
 */
using System;
using System.Linq;
using System.Text;
using SimpleSignals.Vehicles;
using SimpleSignals.UI.Buttons;
using SimpleSignals.Infrastructure;
using SimpleSignals.GamePlay;
using SimpleSignals.Comm;
using SimpleSignals.Simulation;
using SimpleSignals.Interlocking;

namespace SimpleSignals.Plugins
{
    /// <summary>
    /// Holds one simulation reference that every Connect and Disconnect helper enumerates and that
    /// OnLogEvent reads for the timestamp.
    /// </summary>
    public class Log
    {

        #region Constants

            /// <summary>
            /// One space separates the code from each detail field and the detail fields from one
            /// another.
            /// </summary>
            private const string DELIMETER = " ";

            /// <summary>
            /// Square brackets wrap names in signal, stack, consist and communication records, e.g.
            /// "SA [name]"; switch, track, key, route, salary, announcement and end-button records
            /// append their detail bare.
            /// </summary>
            private const string LSB = "[";
            private const string RSB = "]";

            // Event types        
            private const string SWITCH = "W";

                /// <summary>
                /// Sub-codes follow the category letter directly, so letters repeat between
                /// categories: "WR" is a switch commanded to reverse, while "RR" is a revoked
                /// route.
                /// </summary>
                private const string SWITCH_NORMAL = "N";
                private const string SWITCH_REVERSE = "R";
                private const string SWITCH_INCR = "I";
                private const string SWITCH_DECR = "D";

            /// <summary>
            /// Track records use this letter for occupancy, direction and cascade changes, so a
            /// direction record "TL" and a cascade record "TTL" both start with it.
            /// </summary>
            private const string TRACK = "T";

                private const string TRACK_ROUTE_INCR = "I";
                private const string TRACK_ROUTE_DECR = "D";
                private const string TRACK_OCC = "O";
                private const string TRACK_DEOCC = "P";
                private const string TRACK_DIR_LEFT = "L";
                private const string TRACK_DIR_RIGHT = "R";
                private const string TRACK_DIR_NEUTRAL = "N";

                /// <summary>
                /// Two-letter cascade sub-codes, From/To followed by Left/Right, matched to
                /// CascadeEventArgs.CascadeChangeType in trackCascadeChange; FromLeft yields "TFL".
                /// </summary>
                private const string TRACK_CRFL = "FL";
                private const string TRACK_CRTL = "TL";
                private const string TRACK_CRFR = "FR";
                private const string TRACK_CRTR = "TR";

            /// <summary>
            /// Route records append route.ToString() after the code, so their detail text depends
            /// on Route's own formatting.
            /// </summary>
            private const string ROUTE = "R";

                private const string ROUTE_CALLED = "C";
                private const string ROUTE_SET = "S";
                private const string ROUTE_REVOKED = "R";

            private const string SALARY = "F";

                private const string SALARY_INCR = "I";
                private const string SALARY_DECR = "D";

            private const string COMM = "M";

                private const string COMM_RX = "I";
                private const string COMM_TX = "O";
                private const string COMM_COMPLETE = "C";
                private const string COMM_INTERRUPT = "X";

            /// <summary>
            /// switchKeyReverse writes U and switchKeyNormal writes D, so in these records up
            /// stands for reverse and down for normal.
            /// </summary>
            private const string SWITCHKEY = "K"; // plus appended: D/U/...

                private const string SWITCHKEY_UP = "U";
                private const string SWITCHKEY_NEUTRAL = "N";
                private const string SWITCHKEY_DOWN = "D";

                private const string SWITCHKEY_DANGER_APPLY = "A";
                private const string SWITCHKEY_DANGER_REMOVE = "R";

            /// <summary>
            /// End-button records carry the button's Number rather than a description.
            /// </summary>
            private const string ENDBUTTON = "E";

                private const string ENDBUTTON_PRESS = "P";
                private const string ENDBUTTON_APPLY_LABEL = "A";
                private const string ENDBUTTON_REMOVE_LABEL = "R";
                private const string ENDBUTTON_APPLY_HOOK = "H";
                private const string ENDBUTTON_REMOVE_HOOK = "U";

            /// <summary>
            /// The letter is chosen from the button's state after it changed: Announce gives A, Lit
            /// gives K, any other state N.
            /// </summary>
            private const string ANNOUNCE = "A";

                private const string ANNOUNCE_ANNOUNCING = "A";
                private const string ANNOUNCE_ACKNOWLEDGED = "K";
                private const string ANNOUNCE_NORMAL = "N";

            private const string CONSIST = "C";

                private const string CONSIST_MODE_CHANGE = "M";
                private const string CONSIST_DEPART_TIME_SET = "S";
                private const string CONSIST_DEPART_PROCEDURE_INITIATED = "D";

            /// <summary>
            /// Stack records name both the stack and the affected track, each in its own brackets.
            /// </summary>
            private const string STACK = "X";

                private const string STACK_TRACK_RESERVED = "A";
                private const string STACK_TRACK_RELEASED = "R";

            /// <summary>
            /// VisualAspectToMnemonic maps each listed VisualAspect to one of these letters and
            /// falls back to N for any other aspect.
            /// </summary>
            private const string SIGNAL = "S";

                private const string SIGNAL_ACTIVATED = "A";
                private const string SIGNAL_ACTIVATED_FLEETED = "U";
                private const string SIGNAL_ACTIVATED_RUNONSIGHT = "D";
                private const string SIGNAL_NORMAL = "N";
                private const string SIGNAL_PROCEED = "P";
                private const string SIGNAL_PROCEED_FLEETED = "F";
                private const string SIGNAL_PROCEED_RUNONSIGHT = "Z";

        #endregion

        #region VARIABLES

            /// <summary>
            /// Raised with the simulation timer's Now and the finished record text, only while both
            /// the simulation and its timer are set.
            /// </summary>
            public event LogEvent onLogEvent;

            // PRIVATE -----------

            private Simulation.Sim simulation;

        #endregion

        #region CONSTRUCTION/DESTRUCTION

            /// <summary>
            /// Subscribes at once, so the simulation's collections must already be filled; objects
            /// added to them later get no handlers from this instance.
            /// </summary>
            public Log(Simulation.Sim simulation)
            {
                this.simulation = simulation;

                Connect();

            }

            /// <summary>
            /// Disconnect must run before the reference is cleared, because each disconnect helper
            /// enumerates the simulation's collections; once simulation is null, OnLogEvent drops
            /// every record.
            /// </summary>
            public void Unload()
            {
                Disconnect();
                this.simulation = null;
            }

        #endregion

        #region CONNECT/DISCONNECT

            /// <summary>
            /// Calls the same eleven helpers as Connect; only the communication, salary and route
            /// helpers check for a missing simulation or object before unsubscribing.
            /// </summary>
            private void Disconnect()
            {
                DisconnectSwitches();
                DisconnectSignals();
                DisconnectTracks();
                DisconnectRoutes();
                DisconnectSalary();
                DisconnectCommunication();
                DisconnectEndbuttons();
                DisconnectSwitchKeys();
                DisconnectAnnouncementButtons();
                DisconnectConsists();
                DisconnectStacks();
            }

            /// <summary>
            /// Called only from the constructor in this class; each helper walks the current
            /// members of one simulation collection and attaches its handlers to each.
            /// </summary>
            private void Connect()
            {
                ConnectSwitches();
                ConnectSignals();
                ConnectTracks();
                ConnectRoutes();
                ConnectSalary();
                ConnectCommunication();
                ConnectEndbuttons();
                ConnectSwitchKeys();
                ConnectAnnouncementButtons();
                ConnectConsists();
                ConnectStacks();
            }

            private void ConnectSignals()
            {
                // One shared handler serves every signal; the signal arrives as the first
                // argument, so no per-signal state is kept.
                foreach ( Signal signal in this.simulation.signals )
                {
                    signal.onLogAspectChange += new LogAspectChange(signal_onLogAspectChange);
                }
            }

            private void DisconnectSignals()
            {
                foreach ( Signal signal in this.simulation.signals )
                {
                    // Unsubscribing with a new delegate instance removes the earlier one because
                    // delegates compare equal when they refer to the same method on the same
                    // target.
                    signal.onLogAspectChange -= new LogAspectChange(signal_onLogAspectChange);
                }
            }

            /// <summary>
            /// Example: a signal with description d showing Proceed yields "SP [d]": category S,
            /// aspect letter, space, bracketed description.
            /// </summary>
            void signal_onLogAspectChange(Signal signal, Signal.VisualAspect aspect)
            {
                StringBuilder sb = new StringBuilder();
                
                sb.Append(SIGNAL);
                sb.Append(VisualAspectToMnemonic(aspect));
                sb.Append(DELIMETER);
                sb.Append(LSB);
                sb.Append(signal.Description);
                sb.Append(RSB);

                OnLogEvent(sb.ToString());
            }

            /// <summary>
            /// TurnedDown aspects take the run-on-sight letters and TurnedUp aspects the fleeted
            /// ones; plain Activated and Proceed take A and P.
            /// </summary>
            private string VisualAspectToMnemonic(Signal.VisualAspect aspect)
            {
                switch ( aspect )
                {
                    case Signal.VisualAspect.Activated:
                        return SIGNAL_ACTIVATED;

                    case Signal.VisualAspect.Proceed:
                        return SIGNAL_PROCEED;

                    case Signal.VisualAspect.TurnedDownActivated:
                        return SIGNAL_ACTIVATED_RUNONSIGHT;

                    case Signal.VisualAspect.TurnedDownProceed:                        
                        return SIGNAL_PROCEED_RUNONSIGHT;

                    case Signal.VisualAspect.TurnedUpProceed:
                        return SIGNAL_PROCEED_FLEETED;

                    case Signal.VisualAspect.TurnedUpActivated:
                        return SIGNAL_ACTIVATED_FLEETED;

                    default:
                        return SIGNAL_NORMAL;
                }
            }

            private void ConnectStacks()
            {
                foreach ( SpawnStack stack in this.simulation.spawnStacks )
                {
                    // Both stack events pass the stack and the track, so the two handlers differ
                    // only in their sub-code.
                    stack.onStackTrackReleased += new StackTrackReleased(stackTrackReleased);
                    stack.onStackTrackReserved += new StackTrackReserved(stackTrackReserved);

                    // note: not logged: train leaves the stack via a route, thus the route is logged, and indirectly the route "claims" the train
                }
            }

            private void DisconnectStacks()
            {
                foreach (SpawnStack stack in this.simulation.spawnStacks)
                {
                    stack.onStackTrackReleased -= new StackTrackReleased(stackTrackReleased);
                    stack.onStackTrackReserved -= new StackTrackReserved(stackTrackReserved);
                }
            }

            /// <summary>
            /// Example: reserving track d in a stack named n yields "XA [n] [d]".
            /// </summary>
            private void stackTrackReserved(SpawnStack stack, Track track)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(STACK);
                sb.Append(STACK_TRACK_RESERVED);
                
                sb.Append(DELIMETER);
                sb.Append(LSB);
                sb.Append(stack.Name);
                sb.Append(RSB);

                sb.Append(DELIMETER);
                sb.Append(LSB);
                sb.Append(track.Description); // was track.Block.Description earlier. but it doesn't seem applicable for the tool used.
                sb.Append(RSB);

                OnLogEvent(sb.ToString());
            }

            /// <summary>
            /// Example: releasing track d from a stack named n yields "XR [n] [d]".
            /// </summary>
            private void stackTrackReleased(SpawnStack stack, Track track)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(STACK);
                sb.Append(STACK_TRACK_RELEASED);

                sb.Append(DELIMETER);
                sb.Append(LSB);
                sb.Append(stack.Name);
                sb.Append(RSB);

                sb.Append(DELIMETER);
                sb.Append(LSB);
                sb.Append(track.Description);   // was track.Block.Description earlier. but it doesn't seem applicable for the tool used.
                sb.Append(RSB);

                OnLogEvent(sb.ToString());
            }

            private void ConnectConsists()
            {
                // The consist list is one object rather than a collection, so three subscriptions
                // cover every consist.
                this.simulation.consistList.onConsistModeChange += new OnConsistModeChange(onConsistModeChange);
                this.simulation.consistList.onConsistSetStationDepart += new OnConsistSetStationDepart(onConsistSetStationDepart);
                this.simulation.consistList.onConsistDepartStarted += new OnConsistDepartStarted(onConsistDepartStarted);
            }

            private void DisconnectConsists()
            {
                this.simulation.consistList.onConsistModeChange -= new OnConsistModeChange(onConsistModeChange);
                this.simulation.consistList.onConsistSetStationDepart -= new OnConsistSetStationDepart(onConsistSetStationDepart);
                this.simulation.consistList.onConsistDepartStarted -= new OnConsistDepartStarted(onConsistDepartStarted);
            }

            /// <summary>
            /// Writes "CD [id]" with the train ID in brackets and nothing after it.
            /// </summary>
            private void onConsistDepartStarted(string trainID)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(CONSIST);
                sb.Append(CONSIST_DEPART_PROCEDURE_INITIATED);
                sb.Append(DELIMETER);
                sb.Append(LSB);
                sb.Append(trainID);
                sb.Append(RSB);

                OnLogEvent(sb.ToString());
            }

            /// <summary>
            /// The time uses the 12-hour pattern hh:mm:ss with no AM/PM marker, so 14:05:30 is
            /// written as 02:05:30 and the record reads "CS [id] 02:05:30".
            /// </summary>
            private void onConsistSetStationDepart(string trainID, DateTime stationDepartTime)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(CONSIST);
                sb.Append(CONSIST_DEPART_TIME_SET);
                sb.Append(DELIMETER);
                sb.Append(LSB);
                sb.Append(trainID);
                sb.Append(RSB);
                sb.Append(DELIMETER);
                sb.Append(stationDepartTime.ToString("hh:mm:ss"));
                
                OnLogEvent(sb.ToString());
            }

            /// <summary>
            /// Writes both the numeric value and the name of the mode: a mode whose value is 2 and
            /// whose name is X gives "CM [id] 2 X".
            /// </summary>
            private void onConsistModeChange(string trainID, Mode consistMode)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(CONSIST);
                sb.Append(CONSIST_MODE_CHANGE);
                sb.Append(DELIMETER);
                sb.Append(LSB);
                sb.Append(trainID);
                sb.Append(RSB);
                sb.Append(DELIMETER);
                sb.Append(((int)consistMode).ToString());
                sb.Append(DELIMETER);
                sb.Append(consistMode.ToString());
                
                OnLogEvent(sb.ToString());
            }

            private void ConnectAnnouncementButtons()
            {
                foreach ( AnnounceButton announce in this.simulation.announcebuttons )
                {
                    // Announcement buttons raise one state-change event, and the handler reads the
                    // new state from the sender.
                    announce.onStateChange += new AnnounceButton.OnAnnounceButtonStateChange(annnouncement_onStateChange);
                }
            }

            private void DisconnectAnnouncementButtons()
            {
                foreach (AnnounceButton announce in this.simulation.announcebuttons)
                {
                    announce.onStateChange -= new AnnounceButton.OnAnnounceButtonStateChange(annnouncement_onStateChange);
                }
            }

            /// <summary>
            /// The sender is cast with as and its current State decides the letter; a lit button
            /// whose track has description d yields "AK d" with no brackets.
            /// </summary>
            private void annnouncement_onStateChange(object sender, EventArgs e)
            {
                AnnounceButton button = sender as AnnounceButton;
                string state = "";

                if ( button.State == AnnounceButton.AnnounceButtonState.Announce )
                {
                    state = ANNOUNCE_ANNOUNCING;
                }
                else if ( button.State == AnnounceButton.AnnounceButtonState.Lit )
                {
                    state = ANNOUNCE_ACKNOWLEDGED;
                }
                else
                {
                    state = ANNOUNCE_NORMAL;
                }

                StringBuilder sb = new StringBuilder();
                sb.Append(ANNOUNCE);
                sb.Append(state);
                sb.Append(DELIMETER);
                sb.Append(button.Track.Description);

                OnLogEvent(sb.ToString());
            }

            private void ConnectEndbuttons()
            {
                foreach ( EndButton end in this.simulation.endbuttons )
                {
                    end.onPress         += new OnEndButtonPress(enbuttonOnPress);
                    // Presses and label or hook changes arrive through separate events, each
                    // passing the button as sender.
                    end.onWarningChangeInfo += new OnEndButtonWarningChangeInfo(endbuttonWarningChange);
                }
            }

            private void DisconnectEndbuttons()
            {
                foreach (EndButton end in this.simulation.endbuttons)
                {
                    end.onPress -= new OnEndButtonPress(enbuttonOnPress);
                    end.onWarningChangeInfo -= new OnEndButtonWarningChangeInfo(endbuttonWarningChange);
                }
            }

            /// <summary>
            /// Example: HookAdded on button 5 yields "EH 5"; a change kind without a case leaves
            /// delta empty, giving "E 5".
            /// </summary>
            private void endbuttonWarningChange(object sender, EndButton.LabelChangeType change)
            {
                string delta = "";

                switch ( change )
                {
                    case EndButton.LabelChangeType.HookAdded:
                        delta = ENDBUTTON_APPLY_HOOK;
                        break;

                    case EndButton.LabelChangeType.HookRemoved:
                        delta = ENDBUTTON_REMOVE_HOOK;
                        break;

                    case EndButton.LabelChangeType.LabelAdded:
                        delta = ENDBUTTON_APPLY_LABEL;
                        break;

                    case EndButton.LabelChangeType.LabelRemoved:
                        delta = ENDBUTTON_REMOVE_LABEL;
                        break;
                }

                StringBuilder sb = new StringBuilder();
                sb.Append(ENDBUTTON);
                sb.Append(delta);
                sb.Append(DELIMETER);
                sb.Append((sender as EndButton).Number.ToString());

                OnLogEvent(sb.ToString());
            }

            /// <summary>
            /// Example: pressing button 5 yields "EP 5".
            /// </summary>
            private void enbuttonOnPress(object sender, EventArgs e)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(ENDBUTTON);
                sb.Append(ENDBUTTON_PRESS);
                sb.Append(DELIMETER);
                sb.Append((sender as EndButton).Number.ToString());

                OnLogEvent(sb.ToString());
            }

            private void ConnectSwitchKeys()
            {
                foreach ( SwitchKey key in this.simulation.switchKeys )
                {
                    // Five separate key events, each with its own handler, all passing the key as
                    // the only argument.
                    key.onSwitchKeyDangerApply  += new SwitchKeyDangerApply(switchKeyDangerApply);
                    key.onSwitchKeyDangerRemove += new SwitchKeyDangerRemove(switchKeyDangerRemove);
                    key.onSwitchKeyNeutral      += new SwitchKeyNeutral(switchKeyNeutral);
                    key.onSwitchKeyNormal       += new SwitchKeyNormal(switchKeyNormal);
                    key.onSwitchKeyReverse      += new SwitchKeyReverse(switchKeyReverse);
                }
            }

            private void DisconnectSwitchKeys()
            {
                foreach (SwitchKey key in this.simulation.switchKeys)
                {
                    key.onSwitchKeyDangerApply  -= new SwitchKeyDangerApply(switchKeyDangerApply);
                    key.onSwitchKeyDangerRemove -= new SwitchKeyDangerRemove(switchKeyDangerRemove);
                    key.onSwitchKeyNeutral      -= new SwitchKeyNeutral(switchKeyNeutral);
                    key.onSwitchKeyNormal       -= new SwitchKeyNormal(switchKeyNormal);
                    key.onSwitchKeyReverse      -= new SwitchKeyReverse(switchKeyReverse);
                }
            }

            /// <summary>
            /// Reverse is logged as up: "KU d" for a key with description d.
            /// </summary>
            private void switchKeyReverse(SwitchKey sender)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(SWITCHKEY);
                sb.Append(SWITCHKEY_UP);
                sb.Append(DELIMETER);
                sb.Append(sender.Description);

                OnLogEvent(sb.ToString());
            }

            /// <summary>
            /// Normal is logged as down: "KD d".
            /// </summary>
            private void switchKeyNormal(SwitchKey sender)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(SWITCHKEY);
                sb.Append(SWITCHKEY_DOWN);
                sb.Append(DELIMETER);
                sb.Append(sender.Description);

                OnLogEvent(sb.ToString());
            }

            /// <summary>
            /// Writes "KN d" when the key goes to neutral.
            /// </summary>
            private void switchKeyNeutral(SwitchKey sender)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(SWITCHKEY);
                sb.Append(SWITCHKEY_NEUTRAL);
                sb.Append(DELIMETER);
                sb.Append(sender.Description);

                OnLogEvent(sb.ToString());
            }

            /// <summary>
            /// Writes "KR d" when the danger marker is removed.
            /// </summary>
            private void switchKeyDangerRemove(SwitchKey sender)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(SWITCHKEY);
                sb.Append(SWITCHKEY_DANGER_REMOVE);
                sb.Append(DELIMETER);
                sb.Append(sender.Description);

                OnLogEvent(sb.ToString());
            }

            /// <summary>
            /// Writes "KA d" when the danger marker is applied.
            /// </summary>
            private void switchKeyDangerApply(SwitchKey sender)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(SWITCHKEY);
                sb.Append(SWITCHKEY_DANGER_APPLY);
                sb.Append(DELIMETER);
                sb.Append(sender.Description);

                OnLogEvent(sb.ToString());
            }

            private void ConnectCommunication()
            {
                // The communication system is one object; its four events cover outgoing and
                // incoming messages and the completion or interruption of a conversation.
                this.simulation.commSystem.onCommunicationOutgoingMessage   += new CommunicationOutgoingMessage(commSystem_onCommunicationOutgoingMessage);
                this.simulation.commSystem.onCommunicationIncomingMessage   += new CommunicationIncomingMessage(commSystem_onCommunicationIncomingMessage);
                this.simulation.commSystem.onCommunicationComplete          += new CommunicationComplete(commSystem_onCommunicationComplete);
                this.simulation.commSystem.onCommunicationInterrupted       += new CommunicationInterrupted(commSystem_onCommunicationInterrupted);
            }

            private void DisconnectCommunication()
            {
                // Guarded so Unload still completes when the simulation or its communication
                // system is absent.
                if ( this.simulation != null && this.simulation.commSystem != null )
                {
                    this.simulation.commSystem.onCommunicationOutgoingMessage -= new CommunicationOutgoingMessage(commSystem_onCommunicationOutgoingMessage);
                    this.simulation.commSystem.onCommunicationIncomingMessage -= new CommunicationIncomingMessage(commSystem_onCommunicationIncomingMessage);
                    this.simulation.commSystem.onCommunicationComplete -= new CommunicationComplete(commSystem_onCommunicationComplete);
                    this.simulation.commSystem.onCommunicationInterrupted -= new CommunicationInterrupted(commSystem_onCommunicationInterrupted);
                }
            }

            /// <summary>
            /// Writes only the code, with no channel, sender or text.
            /// </summary>
            private void commSystem_onCommunicationInterrupted(CommConversation conversation)
            {
                StringBuilder sb = new StringBuilder();
                
                sb.Append(COMM);
                sb.Append(COMM_INTERRUPT);
                sb.Append(DELIMETER);

                OnLogEvent(sb.ToString());
            }

            /// <summary>
            /// Writes just "MC".
            /// </summary>
            private void commSystem_onCommunicationComplete(CommConversation conversation)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(COMM);
                sb.Append(COMM_COMPLETE);

                OnLogEvent(sb.ToString());
            }

            /// <summary>
            /// Example: text t from sender s on channel c yields "MI [c] [s] t"; the text itself is
            /// not bracketed and always comes last.
            /// </summary>
            private void commSystem_onCommunicationIncomingMessage(CommConversation conversation, string channel, string sender, string text)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(COMM);
                sb.Append(COMM_RX);
                sb.Append(DELIMETER);
                sb.Append(LSB);
                sb.Append(channel);
                sb.Append(RSB);
                sb.Append(DELIMETER);
                sb.Append(LSB);
                sb.Append(sender);
                sb.Append(RSB);
                sb.Append(DELIMETER);
                sb.Append(text);

                OnLogEvent(sb.ToString());
            }

            /// <summary>
            /// Same layout as incoming messages with O as sub-code: "MO [c] [s] t".
            /// </summary>
            private void commSystem_onCommunicationOutgoingMessage(CommConversation conversation, string channel, string sender, string text)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(COMM);
                sb.Append(COMM_TX);
                sb.Append(DELIMETER);
                sb.Append(LSB);
                sb.Append(channel);
                sb.Append(RSB);
                sb.Append(DELIMETER);
                sb.Append(LSB);
                sb.Append(sender);
                sb.Append(RSB);
                sb.Append(DELIMETER);
                sb.Append(text);
                
                OnLogEvent(sb.ToString());
            }

            private void ConnectSalary()
            {
                // Salary is a single object raising one event for both gains and losses.
                this.simulation.salary.onSalaryLog += new SalaryLog(salaryLog);
            }

            private void DisconnectSalary()
            {
                // Guarded like the communication helper, so a missing salary object is skipped.
                if ( this.simulation != null && this.simulation.salary != null )
                {
                    this.simulation.salary.onSalaryLog -= new SalaryLog(salaryLog);
                }
            }

            /// <summary>
            /// The code letter and the sign come from the same test, so zero counts as an increase:
            /// delta 0 yields "FI +0 r" and delta -50 yields "FD -50 r". Math.Abs throws
            /// OverflowException for int.MinValue.
            /// </summary>
            private void salaryLog(string reason, int delta)
            {
                StringBuilder sb = new StringBuilder();
               
                string sign = "";

                if ( delta >= 0 )
                {
                    sign = "+";
                    sb.Append(SALARY);
                    sb.Append(SALARY_INCR);
                }
                else
                {
                    sign = "-";
                    sb.Append(SALARY);
                    sb.Append(SALARY_DECR);
                }

                sb.Append(DELIMETER);
                sb.Append(sign);
                sb.Append(Math.Abs(delta).ToString());
                sb.Append(DELIMETER);
                sb.Append(reason);

                OnLogEvent(sb.ToString());
            }

            private void ConnectRoutes()
            {
                // Each route raises called, set and revoked separately; the three handlers share
                // one layout and differ only in sub-code.
                foreach ( Route route in simulation.routeList )
                {
                    route.onRouteCalled += new RouteCalled(routeCalled);
                    route.onRouteSet += new RouteSet(routeSet);
                    route.onRouteRevoked += new RouteRevoked(routeRevoked);
                }
            }

            private void DisconnectRoutes()
            {
                // Checks both the simulation and its route list before enumerating.
                if ( simulation != null && simulation.routeList != null )
                {
                    foreach (Route route in simulation.routeList)
                    {
                        route.onRouteCalled -= new RouteCalled(routeCalled);
                        route.onRouteSet -= new RouteSet(routeSet);
                        route.onRouteRevoked -= new RouteRevoked(routeRevoked);
                    }
                }
            }

            /// <summary>
            /// Writes "RR" followed by the route's own text.
            /// </summary>
            private void routeRevoked(Route route)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(ROUTE);
                sb.Append(ROUTE_REVOKED);
                sb.Append(DELIMETER);
                sb.Append(route.ToString());

                OnLogEvent(sb.ToString());
            }

            /// <summary>
            /// Writes "RS" followed by the route's own text.
            /// </summary>
            private void routeSet(Route route)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(ROUTE);
                sb.Append(ROUTE_SET);
                sb.Append(DELIMETER);
                sb.Append(route.ToString());

                OnLogEvent(sb.ToString());
            }

            /// <summary>
            /// Writes "RC" followed by the route's own text.
            /// </summary>
            private void routeCalled(Route route)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(ROUTE);
                sb.Append(ROUTE_CALLED);
                sb.Append(DELIMETER);
                sb.Append(route.ToString());

                OnLogEvent(sb.ToString());
            }

            private void ConnectTracks()
            {
                foreach ( Track track in simulation.tracks )
                {
                    // Occupy and deoccupy share the OnTrackOccupy delegate type and differ only in
                    // which handler is attached.
                    track.OnDeoccupy += new OnTrackOccupy(trackDeoccupy);
                    track.OnOccupy += new OnTrackOccupy(trackOccupy);
                    track.onTrackDirChange += new OnTrackDirChange(trackDirChange);
                    track.onCascadeChange += new OnCascadeChange(trackCascadeChange);
                }
            }

            private void DisconnectTracks()
            {
                foreach (Track track in simulation.tracks)
                {
                    track.OnDeoccupy -= new OnTrackOccupy(trackDeoccupy);
                    track.OnOccupy -= new OnTrackOccupy(trackOccupy);
                    track.onTrackDirChange -= new OnTrackDirChange(trackDirChange);
                    track.onCascadeChange -= new OnCascadeChange(trackCascadeChange);
                }
            }

            /// <summary>
            /// Reads the track's direction after the change: Left gives "TL d", Right gives "TR d",
            /// any other value "TN d".
            /// </summary>
            private void trackDirChange(Track t)
            {
                StringBuilder sb = new StringBuilder();

                string direction = TRACK_DIR_NEUTRAL;

                if ( t.direction == Direction.Left )
                {
                    direction = TRACK_DIR_LEFT;
                }
                else if ( t.direction == Direction.Right )
                {
                    direction = TRACK_DIR_RIGHT;
                }

                sb.Append(TRACK);
                sb.Append(direction);
                sb.Append(DELIMETER);
                sb.Append(t.Description);

                OnLogEvent(sb.ToString());
            }

            /// <summary>
            /// The sender is cast to Track with as; an occupied track d yields "TO d".
            /// </summary>
            private void trackOccupy(object sender, EventArgs e)
            {
                StringBuilder sb = new StringBuilder();

                Track track = sender as Track;

                sb.Append(TRACK);
                sb.Append(TRACK_OCC);
                sb.Append(DELIMETER);
                sb.Append(track.Description);

                OnLogEvent(sb.ToString());
            }

            /// <summary>
            /// A cleared track d yields "TP d".
            /// </summary>
            private void trackDeoccupy(object sender, EventArgs e)
            {
                StringBuilder sb = new StringBuilder();

                Track track = sender as Track;

                sb.Append(TRACK);
                sb.Append(TRACK_DEOCC);
                sb.Append(DELIMETER);
                sb.Append(track.Description);

                OnLogEvent(sb.ToString());
            }

            /// <summary>
            /// The cascade sub-code follows the track letter with no space, e.g. ToRight yields
            /// "TTR d"; a type without a case writes just "T d".
            /// </summary>
            private void trackCascadeChange(Track track, CascadeEventArgs args)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(TRACK);

                switch (args.Type)
                {
                   case CascadeEventArgs.CascadeChangeType.FromLeft:
                        sb.Append(TRACK_CRFL);
                        break;

                    case CascadeEventArgs.CascadeChangeType.FromRight:
                        sb.Append(TRACK_CRFR);
                        break;
                    
                    case CascadeEventArgs.CascadeChangeType.ToLeft:
                        sb.Append(TRACK_CRTL);
                        break;

                    case CascadeEventArgs.CascadeChangeType.ToRight:
                        sb.Append(TRACK_CRTR);
                        break;
                }

                sb.Append(DELIMETER);
                sb.Append(track.Description);

                OnLogEvent(sb.ToString());
            }

            private void ConnectSwitches()
            {
                foreach ( Switch swtch in this.simulation.switches )
                {
                    // The state handler is attached to commandedStateChange, and it reads
                    // CommandedState from the switch.
                    swtch.commandedStateChange += new SwitchStateChange(switchChange);
                    swtch.onSwitchRouteDecr    += new SwitchRouteDecr(switchRouteDecr);
                    swtch.onSwitchRouteIncr    += new SwitchRouteIncr(switchRouteIncr);
                }
            }

            private void DisconnectSwitches()
            {
                foreach (Switch swtch in this.simulation.switches)
                {
                    swtch.commandedStateChange -= new SwitchStateChange(switchChange);
                    swtch.onSwitchRouteDecr    -= new SwitchRouteDecr(switchRouteDecr);
                    swtch.onSwitchRouteIncr    -= new SwitchRouteIncr(switchRouteIncr);
                }
            }

            /// <summary>
            /// Writes "WI d" for switch d.
            /// </summary>
            private void switchRouteIncr(object sender)
            {
                StringBuilder sb = new StringBuilder();

                Switch swtch = sender as Switch;

                sb.Append(SWITCH);
                sb.Append(SWITCH_INCR);
                sb.Append(DELIMETER);
                sb.Append(swtch.Description);

                OnLogEvent(sb.ToString());
            }

            /// <summary>
            /// Writes "WD d" for switch d.
            /// </summary>
            private void switchRouteDecr(object sender)
            {
                StringBuilder sb = new StringBuilder();
                
                Switch swtch = sender as Switch;

                sb.Append(SWITCH);
                sb.Append(SWITCH_DECR);
                sb.Append(DELIMETER);
                sb.Append(swtch.Description);

                OnLogEvent(sb.ToString());
            }

            /// <summary>
            /// The position comes from swtch.CommandedState, not from the event arguments: Normal
            /// gives "WN d", Reverse "WR d", and any other state leaves the code empty, giving "W
            /// d".
            /// </summary>
            private void switchChange(object sender, SwitchStateChangeArgs e)
            {
                StringBuilder sb = new StringBuilder();

                Switch swtch = sender as Switch;

                string status = "";

                switch (swtch.CommandedState)
                {
                    case Switch.State.Normal:
                        status = SWITCH_NORMAL;
                        break;

                    case Switch.State.Reverse:
                        status = SWITCH_REVERSE;
                        break;
                }

                sb.Append(SWITCH);
                sb.Append(status);
                sb.Append(DELIMETER);
                sb.Append(swtch.Description);

                OnLogEvent(sb.ToString());
            }


        #endregion

        // PRIVATE METHODS ----------

        private void OnLogEvent(string logText)
        {
            // The timer supplies the timestamp, so without it nothing is raised; after Unload the
            // null simulation makes this drop every record.
            if (this.simulation != null && this.simulation.timer != null )
            {
                // With no subscribers the finished record is simply discarded.
                if (this.onLogEvent != null)
                {
                    this.onLogEvent(this.simulation.timer.Now, logText);
                }
            }
        }
    }
}
