/*
 * Handles mouse presses on the signalling panel and redraws panel objects after their state
 * changes. TriggerMouseDown looks up the object under the cursor through hitpoints and acts on it
 * according to its type. The objects then raise events such as press, pull, occupy or state
 * change, which come back into the handlers here. Those handlers play sounds, keep the
 * active-signal list, set or revoke routes through Interlocking, and redraw sprites chosen by key
 * arrays looked up in the drawing trees. Placing or removing a danger label or hook is a one-shot
 * mode that the next suitable click uses up. MagnifierLockCount holds back NotifyMagnifier while
 * nested redraws run, so one notification can cover the whole panel afterwards.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using Common;
using Common.Helpers;
using Common.Wrappers;
using SimpleSignals.Interlocking;
using SimpleSignals.UI;
using SimpleSignals.UI.Buttons;

namespace SimpleSignals.Simulation
{
    public partial class Sim
    {
        #region Fields

        /// <summary>
        /// Static, so one value is shared by every Sim instance. It is not readonly, so any code
        /// with access can reassign it.
        /// </summary>
        public static string INTERNAL_TIMETABLE_FILENAME = "***INTERNAL***";

        #region Timetable

        #region Structs

        /// <summary>
        /// A value type, so assigning an element copies it, and changing a field of the copy leaves
        /// the stored element unchanged.
        /// </summary>
        public struct RollingStockListStruct
        {
            public int ID;
            public int VehicleID;
            public bool Loaded;
        }

        /// <summary>
        /// The Serializable attribute lets runtime serializers write all four public fields of this
        /// struct.
        /// </summary>
        [Serializable]
        public struct TimeTableMetaData
        {
            public string author;
            public DateTime dateStamp;
            public string guid;
            public string comments;
        }

        /// <summary>
        /// Private to Sim, so only members of this partial class can build or read these records.
        /// </summary>
        private struct tempPath
        {
            public int ID;
            public int pathID;
            public string TrackID;
            public bool isPlatform;
        }

        #endregion

        /// <summary>
        /// Callback shape for code that acts on one Track; it returns nothing.
        /// </summary>
        public delegate void SpawnDelegate(Track track);
        #endregion

        #endregion

        #region Events

        /// <summary>
        /// Nothing happens when the point is not a hit point or the timer is paused. The type tests
        /// below are separate if statements, not an else chain, so every block whose type the hit
        /// object matches runs in turn.
        /// </summary>
        public void TriggerMouseDown(object sender, MouseEventArgs e)
        {
            if (hitpoints.IsHitPoint(e.Location) && !timer.Paused)
            {
                object hitpoint = hitpoints.ObjectAt(e.Location);
                // A switch key changes position only when none of the four danger modes is active.
                // With a mode active, only the label flags are used here, and a hook flag stays
                // set after a click on a switch key.
                if (hitpoint is SwitchKey)
                {
                    SwitchKey sk = hitpoint as SwitchKey;
                    if (!PlacingDangerLabel && !RemovingDangerLabel && !PlacingDangerHook && !RemovingDangerHook)
                    {

                        // A click on Normal or Reverse returns the key to Neutral whatever the
                        // button. From Neutral, a left click gives Normal and a right click gives
                        // Reverse. For example, Normal, then a click (Neutral), then a right click
                        // gives Reverse. A middle click on Neutral changes nothing.
                        switch (sk.State)
                        {
                            case SwitchKeyState.Normal:
                                sk.State = SwitchKeyState.Neutral;
                                break;
                            case SwitchKeyState.Reverse:
                                sk.State = SwitchKeyState.Neutral;
                                break;
                            case SwitchKeyState.Neutral:
                                if (e.Button == MouseButtons.Right)
                                {
                                    sk.State = SwitchKeyState.Reverse;
                                }
                                if (e.Button == MouseButtons.Left)
                                {
                                    sk.State = SwitchKeyState.Normal;
                                }
                                break;
                        }
                    }
                    // The mode flag is cleared as soon as it is applied, so each Place or Remove
                    // Danger Label command marks one key only.
                    if (PlacingDangerLabel)
                    {
                        sk.Danger = true;
                        PlacingDangerLabel = false;
                    }
                    if (RemovingDangerLabel)
                    {
                        sk.Danger = false;
                        RemovingDangerLabel = false;
                    }
                }

                // Signals check only the label flags, so a click here with a hook mode still
                // active works the signal normally.
                if (hitpoint is Signal)
                {
                    Signal signal = hitpoint as Signal;
                    if (!PlacingDangerLabel && !RemovingDangerLabel)
                    {

                        // Left clicks choose what is pressed: Shift turns the signal up, Ctrl
                        // turns it down (only from TurnedNormal), and a plain click presses it.
                        // With Shift and Ctrl both held, no branch matches and the click does
                        // nothing.
                        if (SHIFT && !CTRL && e.Button == MouseButtons.Left)
                        {
                            signal.TurnUp();
                        }
                        if (!SHIFT && CTRL && e.Button == MouseButtons.Left && signal.TurnedNormal == true)
                        {
                            signal.TurnDown();
                        }
                        if (!SHIFT && !CTRL && e.Button == MouseButtons.Left)
                        {
                            signal.Press();
                        }

                        //Until here was pressing an aspect.


                        if (!SHIFT && CTRL && e.Button == MouseButtons.Right && signal.TurnedDown == true)
                        {
                            signal.TurnNormal();
                        }
                        if (SHIFT && !CTRL && e.Button == MouseButtons.Right && signal.TurnedUp == true)
                        {
                            signal.TurnNormal();
                        }
                        if (!SHIFT && !CTRL && e.Button == MouseButtons.Right && signal.TurnedNormal == true)
                        {
                            signal.Pull();
                        }
                        //Until here was pulling an aspect.
                    }
                    // The same Warning call serves both placing and removing. The existing label
                    // decides whether the call is allowed: placing needs no label and removing
                    // needs one. The flag is cleared in both branches, so a click on an unsuitable
                    // signal still ends the mode.
                    if (PlacingDangerLabel)
                    {
                        if (signal.label == null)
                        {
                            signal.Warning();
                            PlacingDangerLabel = false;
                        }
                        else
                        {
                            PlacingDangerLabel = false;
                        }
                    }
                    if (RemovingDangerLabel)
                    {
                        if (signal.label != null)
                        {
                            signal.Warning();
                            RemovingDangerLabel = false;
                        }
                        else
                        {
                            RemovingDangerLabel = false;
                        }
                    }
                }

                // The button and the danger modes are handed over as they are.
                // ProcessEndButtonClick decides between pressing and labelling.
                if (hitpoint is EndButton)
                {
                    ProcessEndButtonClick(e.Button, hitpoint as EndButton);
                }
                // The pressed send button is remembered in isDown. CheckSendButton can then
                // release it on mouse up or when the pointer leaves the canvas. Danger modes do
                // not block send buttons.
                if (hitpoint is SendButton)
                {
                    SendButton sendbtn = hitpoint as SendButton;
                    sendbtn.Press();
                    isDown = sendbtn;
                }

                // Sections and announce buttons ignore clicks while a label mode is active, but
                // hook modes do not block them.
                if (hitpoint is Section && !PlacingDangerLabel && !RemovingDangerLabel)
                {
                    (hitpoint as Section).AttemptFlip();
                }

                if (hitpoint is AnnounceButton && !PlacingDangerLabel && !RemovingDangerLabel)
                {
                    (hitpoint as AnnounceButton).Press();
                    // This sound plays without checking the sounds setting that the event handlers
                    // below test.
                    this.soundManager.Play("genericbutton");
                }

                // Switches react in one of three ways. In design mode, a click first selects the
                // switch and a second click on the same switch toggles it. In flank mode, a click
                // toggles it at once. Otherwise, the click hurries any pending delayed delegate
                // for this switch.
                if (hitpoint is Switch)
                {
                    if (designing)
                    {
                        Switch sw = hitpoint as Switch;
                        // A switch is toggled only if it was already the last clicked switch. For
                        // example, clicking A, then A, then B, then A toggles A on the second
                        // click only: the first and fourth clicks just make A the selected switch.
                        if (sw == clickedSwitch)
                        {
                            // switch_stateChange reads SuppressSound. The flag is true only during
                            // these assignments, so any state-change event they raise is silent
                            // for the switch and for its coupled partner.
                            sw.SuppressSound = true;
                            if (sw.CommandedState == Switch.State.Normal)
                            {
                                sw.CommandedState = Switch.State.Reverse;
                                if (sw.CoupledWith != null)
                                {
                                    sw.CoupledWith.SuppressSound = true;
                                    sw.CoupledWith.CommandedState = Switch.State.Reverse;
                                    sw.CoupledWith.SuppressSound = false;
                                }
                            }
                            else
                            {
                                sw.CommandedState = Switch.State.Normal;
                                if (sw.CoupledWith != null)
                                {
                                    sw.CoupledWith.SuppressSound = true;
                                    sw.CoupledWith.CommandedState = Switch.State.Normal;
                                    sw.CoupledWith.SuppressSound = false;
                                }
                            }
                            sw.SuppressSound = false;

                        }
                        this.clickedSwitch = sw;
                    }
                    else if (hitpoint is Switch && this.flanking)
                    {
                        // In flank mode, the coupled partner is set to the same commanded state
                        // without muting sound.
                        Switch sw = hitpoint as Switch;
                        if (sw.CommandedState == Switch.State.Normal)
                        {
                            sw.CommandedState = Switch.State.Reverse;
                            if (sw.CoupledWith != null)
                            {
                                sw.CoupledWith.CommandedState = Switch.State.Reverse;
                            }
                        }
                        else
                        {
                            sw.CommandedState = Switch.State.Normal;
                            if (sw.CoupledWith != null)
                            {
                                sw.CoupledWith.CommandedState = Switch.State.Normal;
                            }
                        }
                    }
                    else
                    {
                        // Every entry whose obj is this switch, or its coupled partner, has its
                        // CallTime moved to the current simulation time. This brings forward
                        // whatever that delegate was scheduled to do. Entries are changed in
                        // place; none are removed here.
                        for (int i = 0; i < this.delayedDelegates.Count; i++)
                        {
                            DelayedDelegate d = this.delayedDelegates[i];
                            Switch obj = hitpoint as Switch;
                            if (d.obj == (object)obj)
                            {
                                d.CallTime = this.timer.Now;
                            }
                            else if (obj.CoupledWith != null)
                            {
                                if (d.obj == (object)obj.CoupledWith)
                                {
                                    d.CallTime = this.timer.Now;
                                }
                            }
                        }
                    }
                }

                // Clearing SwitchReset is the only effect of this button besides the button sound.
                if (hitpoint is SwitchResetButton)
                {
                    this.SwitchReset = false;
                    this.soundManager.Play("genericbutton");
                }
                // The dimmer's Toggle raises its own change, which onDimmerChange draws.
                if (hitpoint is SignalDimmer)
                {
                    (hitpoint as SignalDimmer).Toggle();
                }
                if (hitpoint is CoopButton)
                {
                    (hitpoint as CoopButton).Press();
                }
            }

        }

        /// <summary>
        /// A left click with no danger mode active presses the end button, unless it carries a
        /// danger label, in which case the click is ignored. Every other click, right click or a
        /// click in some mode, goes to the mode branch. A right click with no mode active does
        /// nothing.
        /// </summary>
        private void ProcessEndButtonClick(MouseButtons mouseButtons, EndButton endbutton)
        {
            if (mouseButtons == MouseButtons.Left && !PlacingDangerLabel && !RemovingDangerLabel && !PlacingDangerHook && !RemovingDangerHook)
            {
                if (!endbutton.HasDangerLabel())
                {
                    endbutton.Press();
                }
            }
            else
            {
                // Each of the four modes is handled on its own. It is applied only when the
                // button's current state allows it, and its flag is cleared either way. A mode
                // aimed at the wrong button therefore ends without changing anything.
                if (PlacingDangerLabel && !endbutton.HasDangerLabel())
                {
                    endbutton.AddDangerLabel();
                    PlacingDangerLabel = false;
                }
                else if (PlacingDangerLabel)
                {
                    PlacingDangerLabel = false;
                }


                if (RemovingDangerLabel && endbutton.HasDangerLabel())
                {
                    endbutton.RemoveDangerLabel();
                    RemovingDangerLabel = false;
                }
                else if (RemovingDangerLabel)
                {
                    RemovingDangerLabel = false;
                }


                if (PlacingDangerHook && !endbutton.HasDangerHook())
                {
                    endbutton.AddDangerHook();
                    PlacingDangerHook = false;
                }
                else if (PlacingDangerHook)
                {
                    PlacingDangerHook = false;
                }

                if (RemovingDangerHook && endbutton.HasDangerHook())
                {
                    endbutton.RemoveDangerHook();
                    RemovingDangerHook = false;
                }
                else if (RemovingDangerHook)
                {
                    RemovingDangerHook = false;
                }
            }
        }
        /// <summary>
        /// Releasing here stops a send button from staying down when the button is held and the
        /// pointer leaves before mouse up. The panel text goes back to Loc.Get with key 44 and the
        /// text "Panel".
        /// </summary>
        private void canvas_MouseLeave(object sender, EventArgs e)
        {
            this.CheckSendButton();
            this.panel.Text = this.Loc.Get(44u, "Panel");
        }
        private void canvas_MouseUp(object sender, MouseEventArgs e)
        {
            this.TriggerMouseUp(sender, e);
        }

        #region Switch

        private void switch_commandedStateChange(object sender, SwitchStateChangeArgs e)
        {
        }
        /// <summary>
        /// A sound plays only when sounds are on, the switch is not muted and specialLoaded is
        /// false. The redraw always happens.
        /// </summary>
        private void switch_stateChange(object sender, SwitchStateChangeArgs e)
        {
            Switch sw = sender as Switch;
            if (this.sounds)
            {
                if (!sw.SuppressSound)
                {
                    if (!sw.specialLoaded)
                    {
                        this.soundManager.Play("switch");
                        sw.specialLoaded = false;
                    }
                }
            }

            this.DrawSwitch(sw);
        }

        /// <summary>
        /// The sprite key is type, position and lock text, so a change to any of them needs this
        /// redraw. FastDraw is used without setting lockedPanel or invalidating the canvas here.
        /// </summary>
        private void DrawSwitch(Switch sw)
        {
            object[] obj = new object[] { "Switch", new Int((int)sw.Type), sw.SwitchState.ToString(), sw.LockedString };
            this.FastDraw(obj, sw.Location, this.switchTree);
        }

        private void switch_stateChangeRealLife(object sender, SwitchStateChangeArgs e)
        {
        }

        /// <summary>
        /// LockedString is part of the sprite key, so a lock change needs a redraw even when the
        /// position is unchanged.
        /// </summary>
        private void sw_lockchange(object sender, EventArgs e)
        {
            Switch sw = sender as Switch;
            this.DrawSwitch(sw);
        }

        #endregion

        #region EndButton

        private void endbutton_onPressPrevent(object sender, EventArgs e)
        { }
        /// <summary>
        /// Looks for a route from the active (pressed) signals to this end button and reports the
        /// result. With no active signal, no search is done, and the message is just a space and
        /// the RouteNotFound text.
        /// </summary>
        private void endbutton_onPress(object sender, EventArgs e)
        {
            EndButton endbutton = sender as EndButton;
            if (this.sounds)
            {
                this.soundManager.Play("EndButtonPressed");
            }

            string routeDescription = "";
            // The status starts as RouteNotFound. A route or superroute that is found but already
            // active leaves it that way.
            this.routeList.RouteStatus = RouteErrors.RouteNotFound;
            if (this.activeSignals.Count > 0)
            {
                // Plain routes are tried first. A superroute is searched only when FindRoute
                // returns null.
                Route r = Interlocking.Interlocking.FindRoute(this, endbutton);
                if (r != null)
                {
                    // The route is marked Active and reported as set whatever the start signal's
                    // aspect. SetRoute runs only for the three activated aspects, so with any
                    // other aspect the route is only flagged.
                    if (!(r.Active))
                    {
                        routeDescription = r.StartSignal.Description + " -> " + r.EndSignal.FriendlyName;
                        this.routeList.RouteStatus = RouteErrors.RouteSet;
                        r.Active = true;
                        switch (r.StartSignal.SignalAspect)
                        {
                            case Signal.VisualAspect.Activated:
                                Interlocking.Interlocking.SetRoute(this, r);
                                break;
                            case Signal.VisualAspect.TurnedDownActivated:
                                Interlocking.Interlocking.SetRoute(this, r);
                                break;
                            case Signal.VisualAspect.TurnedUpActivated:
                                Interlocking.Interlocking.SetRoute(this, r);
                                break;
                        }
                    }
                }
                else
                {
                    SuperRoute superroute = Interlocking.Interlocking.FindSuperRoute(this, endbutton);
                    if ((superroute != null) && !(superroute.Active))
                    {
                        superroute.Active = true;
                        routeDescription = superroute.Description;
                        this.routeList.RouteStatus = RouteErrors.RouteSet;
                        Interlocking.Interlocking.SetSuperRoute(this, superroute);
                    }
                }
            }
            // The status enum value is cast to uint and used as the localisation key, so each
            // RouteErrors value needs a matching text entry.
            this.routeList.InformUserRouteStatus(routeDescription + " " + this.Loc.Get((uint)this.routeList.RouteStatus));
        }

        /// <summary>
        /// Raising MagnifierLockCount makes any NotifyMagnifier call made during the redraw do
        /// nothing. One notification for the whole panel follows. If an outer caller still holds
        /// the count above zero, that call is skipped too.
        /// </summary>
        private void endbutton_onWarningChange(object sender, EventArgs e)
        {
            this.MagnifierLockCount++;
            this.DrawEndButton(sender as EndButton);
            this.MagnifierLockCount--;
            this.NotifyMagnifier(this.panel.Bounds);
        }

        /// <summary>
        /// lockedPanel is true only while the redraw runs. The whole canvas is then invalidated,
        /// because the redraw can touch other signals and end buttons.
        /// </summary>
        private void DrawEndButton(EndButton endbutton)
        {
            this.lockedPanel = true;

            this.DrawEndButtonCore(endbutton, true, true);

            this.lockedPanel = false;
            this.panel.canvas.Invalidate();
        }

        /// <summary>
        /// Redraws an end button in layers. Its label and hook areas are erased, then labelled
        /// signals and other labelled or hooked end buttons are redrawn, then this button's own
        /// label and hook, and finally the button body on top.
        /// </summary>
        private void DrawEndButtonCore(EndButton endbutton, bool drawSignals, bool erase)
        {
            object[] ob = new object[] { "EndButton", new Int((int)endbutton.direction), endbutton.ButtonType.ToString() };

            object[] labelObj = new object[]
                    {
                        "EndButton",
                        endbutton.LabelOrientation.ToString()
                    };

            object[] hookObj = new object[]
                    {
                        "EndButtonHook",
                        "Down"
                    };

            //Erasing the danger label and hook of the end button.
            if (erase)
            {
                Bitmap bm;
                // The areas are erased whether or not a label or hook is present, which is how a
                // removed label disappears. The bitmap is loaded only for its size and disposed
                // right after.
                bm = (Bitmap)rmSystem.GetObject(this.dangerLabelTree.GetString(labelObj));
                this.Erase(new Rectangle(endbutton.LabelLocation(this.dangerLabelTree), bm.Size));
                bm.Dispose();

                bm = (Bitmap)rmSystem.GetObject(this.dangerLabelTree.GetString(hookObj));
                this.Erase(new Rectangle(endbutton.HookLocation(this.dangerLabelTree), bm.Size));
                bm.Dispose();
            }

            //Redraw the signals and other end buttons that have
            //danger labels, because the erase may have covered them.
            if (drawSignals)
            {
                // The erase rectangles can overlap neighbouring labels, so those are drawn again.
                // The inner calls pass false for both flags, so this goes only one level deep and
                // does not erase anything more.
                foreach (Signal signal in this.signals)
                {
                    if (signal.HasDangerLabel())
                    {
                        this.DrawSignalCore(signal);
                    }
                }
                foreach (EndButton eb in this.endbuttons)
                {
                    if (eb != endbutton)
                    {
                        if (eb.HasDangerLabel() || eb.HasDangerHook())
                        {
                            this.DrawEndButtonCore(eb, false, false);
                        }
                    }
                }
            }


            //if an end button has the new danger label
            //simply draw it again
            if (endbutton.HasDangerLabel())
            {
                this.Draw(labelObj, endbutton.LabelLocation(this.dangerLabelTree), this.dangerLabelTree);
            }

            if (endbutton.HasDangerHook())
            {
                this.Draw(hookObj, endbutton.HookLocation(this.dangerLabelTree), this.dangerLabelTree);
            }

            this.Draw(ob, endbutton.Location, this.endButtonTree);
        }

        #endregion

        #region SendButton

        private void sendbutton_OnUp(object sender, EventArgs e)
        {
            this.SendButtonStateChange(sender as SendButton);
        }
        /// <summary>
        /// Every switch key linked to the send button gets SendButtonPress before the button is
        /// redrawn in its new state.
        /// </summary>
        private void sendbutton_OnDown(object sender, EventArgs e)
        {
            SendButton sb = sender as SendButton;
            for (int i = 0; i < sb.switchKeys.Length; i++)
            {
                SwitchKey skey = (sb.switchKeys[i]);
                skey.SendButtonPress();
            }
            this.SendButtonStateChange(sender as SendButton);
        }
        private void SendButtonStateChange(SendButton sb)
        {
            object[] ob = new object[] { "SendButton", sb.state.ToString() };
            this.Draw(ob, sb.Location, this.sendButtonTree);
        }
        /// <summary>
        /// Does nothing when no send button is held. isDown is cleared, so a second call does not
        /// release the button twice.
        /// </summary>
        private void CheckSendButton()
        {
            if (this.isDown != null)
            {
                this.isDown.Release();
                this.isDown = null;
            }
        }

        #endregion

        #region Signal

        /// <summary>
        /// Pressing only puts the signal in the active list that endbutton_onPress needs before it
        /// searches for a route.
        /// </summary>
        private void signal_OnPress(object sender, EventArgs e)
        {
            Signal signal = sender as Signal;
            if ((this.sounds))
            {
                this.soundManager.Play("SignalPress");
            }
            //no need of drawing, isnt any visible change

            this.AddToActiveSignals(signal);
        }

        /// <summary>
        /// A pull takes the signal out of the active list. If a route is attached, RevokeRoute gets
        /// it before DetachRoute is called on the signal.
        /// </summary>
        private void signal_OnPull(object sender, EventArgs e)
        {
            Signal signal = sender as Signal;
            if ((this.sounds))
            {
                this.soundManager.Play("SignalPull");
            }

            this.RemoveFromActiveSignals(signal);
            if (signal.AttachedRoute != null)
            {
                Interlocking.Interlocking.RevokeRoute(this, signal.AttachedRoute);
                signal.DetachRoute();
            }
        }


        /// <summary>
        /// Turning up or down both redraws the aspect and makes the signal a route start, like a
        /// press.
        /// </summary>
        private void signal_OnTurnUp(object sender, EventArgs e)
        {
            Signal signal = sender as Signal;
            if ((this.sounds))
            {
                this.soundManager.Play("SignalTurnedUp");
            }
            this.DrawSignal(signal);
            this.AddToActiveSignals(signal);
        }

        private void signal_OnTurnDown(object sender, EventArgs e)
        {
            Signal signal = sender as Signal;
            if ((this.sounds))
            {
                this.soundManager.Play("SignalTurnedDown");
            }
            this.DrawSignal(signal);
            this.AddToActiveSignals(signal);
        }

        /// <summary>
        /// Same as a pull, plus a redraw, because the turned aspect has to go back to its normal
        /// picture.
        /// </summary>
        private void signal_OnTurnNormal(object sender, EventArgs e)
        {
            //turn down/turn up/(purple)off pressed
            //press proceed back to normal stat

            Signal signal = sender as Signal;
            if ((this.sounds))
            {
                this.soundManager.Play("SignalTurnedMiddle");
            }
            this.DrawSignal(signal);
            this.RemoveFromActiveSignals(signal);

            if (signal.AttachedRoute != null)
            {
                Interlocking.Interlocking.RevokeRoute(this, signal.AttachedRoute);
                signal.DetachRoute();
            }
        }
        /// <summary>
        /// When any of the three proceed aspects is reached, the signal is dropped from the active
        /// list, so it no longer counts as a pending route start.
        /// </summary>
        private void signal_OnTurnUpProceed(object sender, EventArgs e)
        {
            //turned up aspect proceed
            this.DrawSignal(sender as Signal);
            this.RemoveFromActiveSignals(sender as Signal);
        }
        private void signal_OnTurnDownProceed(object sender, EventArgs e)
        {
            //turned down aspect proceed
            this.DrawSignal(sender as Signal);
            this.RemoveFromActiveSignals(sender as Signal);
        }
        private void signal_OnProceed(object sender, EventArgs e)
        {
            //activated aspect proceed
            this.DrawSignal(sender as Signal);
            this.RemoveFromActiveSignals(sender as Signal);
        }
        /// <summary>
        /// Changes back to a normal aspect only redraw. They leave the active list unchanged.
        /// </summary>
        private void signal_OnTurnUpNormal(object sender, EventArgs e)
        {
            //turned up aspect normal
            this.DrawSignal(sender as Signal);
        }
        private void signal_OnTurnDownNormal(object sender, EventArgs e)
        {
            //turned down aspect normal
            this.DrawSignal(sender as Signal);
        }
        private void signal_OnNormal(object sender, EventArgs e)
        {
            //activated aspect normal
            this.DrawSignal(sender as Signal);
        }
        private void signal_OnActivated(object sender, EventArgs e)
        {
            //activated aspect was activated
            this.DrawSignal(sender as Signal);
        }
        /// <summary>
        /// When the label has just been removed, its area is erased using the label bitmap's size.
        /// Then the signal is redrawn, and so are end buttons with labels or hooks, since the erase
        /// may have covered them. Other signals are not redrawn here. The whole canvas is
        /// invalidated, and the magnifier is told once, after the count drops.
        /// </summary>
        private void signal_onWarningChange(object sender, EventArgs e)
        {
            this.lockedPanel = true;
            this.MagnifierLockCount++;
            Signal signal = sender as Signal;
            if (!signal.HasDangerLabel())
            {
                object[] dangerLabelArray = new object[]
                    {
                        "Signal",
                        signal.labelOrientation.ToString()
                    };
                using (Bitmap bm = (Bitmap)this.rmSystem.GetObject(this.dangerLabelTree.GetString(dangerLabelArray)))
                {
                    this.Erase(new Rectangle(signal.LabelLocation(this.dangerLabelTree), bm.Size));
                }
            }

            this.DrawSignalCore(sender as Signal);
            if (this.endbuttons != null)
            {
                foreach (EndButton eb in this.endbuttons)
                {
                    if (eb.HasDangerHook() || eb.HasDangerLabel())
                    {
                        this.DrawEndButtonCore(eb, false, false);
                    }
                }
            }

            this.lockedPanel = false;
            this.MagnifierLockCount--;
            this.panel.canvas.Invalidate();
            this.NotifyMagnifier(this.panel.Bounds);
        }
        /// <summary>
        /// Same label erase as a warning change, but the signal is drawn without setting
        /// lockedPanel, invalidating or notifying the magnifier, and without redrawing end buttons.
        /// </summary>
        private void signal_onDeserializeSignal(object sender, EventArgs e)
        {
            Signal signal = sender as Signal;
            if (!(sender as Signal).HasDangerLabel())
            {
                object[] dangerLabelArray = new object[]
                    {
                        "Signal",
                        signal.labelOrientation.ToString()
                    };
                using (Bitmap bm = (Bitmap)this.rmSystem.GetObject(this.dangerLabelTree.GetString(dangerLabelArray)))
                {
                    this.Erase(new Rectangle((sender as Signal).LabelLocation(this.dangerLabelTree), bm.Size));
                }
            }
            this.DrawSignalFast(signal);
        }
        /// <summary>
        /// Only the signal's hit rectangle is invalidated, so an erased label area outside it is
        /// not repainted by this call.
        /// </summary>
        private void DrawSignal(Signal signal)
        {
            this.lockedPanel = true;
            this.DrawSignalCore(signal);
            this.lockedPanel = false;
            this.panel.canvas.Invalidate(this.hitpoints.ObjectRect(signal));
        }
        /// <summary>
        /// With a label, the label is drawn with erase and the signal body is then drawn without
        /// erase, so the label just drawn is not wiped. Without a label, the body itself is drawn
        /// with erase.
        /// </summary>
        private void DrawSignalCore(Signal signal)
        {
            if (signal.HasDangerLabel())
            {
                object[] dangerLabelArray = new object[] { "Signal", signal.labelOrientation.ToString() };
                this.DrawWithErase(dangerLabelArray, signal.LabelLocation(this.dangerLabelTree), this.dangerLabelTree);
                object[] signalObj = new object[]
                    {
                        "Signal",
                        new Int((int)signal.Type),
                        signal.SignalAspect.ToString()
                    };
                this.Draw(signalObj, signal.Location, this.startButtonTree);
            }
            else
            {
                object[] signalObj = new object[]
                    {
                        "Signal",
                        new Int((int)signal.Type),
                        signal.SignalAspect.ToString()
                    };
                this.DrawWithErase(signalObj, signal.Location, this.startButtonTree);
            }
        }
        /// <summary>
        /// Adds nothing to DrawSignalCore; callers use it to skip the lock and invalidate steps of
        /// DrawSignal.
        /// </summary>
        private void DrawSignalFast(Signal signal)
        {
            this.DrawSignalCore(signal);
        }
        #endregion

        #region Track

        /// <summary>
        /// The sprite key comes from PanelState alone. The same picture is drawn at the track's own
        /// location and at each mirror location, so mirrors always show the same state.
        /// </summary>
        private void track_OnDeoccupy(object sender, EventArgs e)
        {
            Track t = sender as Track;
            object[] obj =
                new object[]
                {
                    "Track",
                    t.PanelState.ToString()
                };
            this.DrawWithErase(obj, t.Location, this.trackTree);
            // Mirror draws.
            foreach (Track.Mirror m in t.Mirrors)
            {
                this.DrawWithErase(obj, m.location, this.trackTree);
            }
        }
        /// <summary>
        /// Same drawing as deoccupy; PanelState decides which picture appears.
        /// </summary>
        private void track_OnOccupy(object sender, EventArgs e)
        {
            Track t = sender as Track;
            object[] obj =
                new object[]
                {
                    "Track",
                    t.PanelState.ToString()
                };
            this.DrawWithErase(obj, t.Location, this.trackTree);
            // Mirror draws.
            foreach (Track.Mirror m in t.Mirrors)
            {
                this.DrawWithErase(obj, m.location, this.trackTree);
            }
        }

        #endregion

        #region Section

        #region Light change

        /// <summary>
        /// A change of direction on either side redraws both lights, because in the Single symmetry
        /// case each light is drawn at the other side's location.
        /// </summary>
        private void section_onSectionDirectionLeftChange(object sender, EventArgs e)
        {
            Section section = sender as Section;
            this.DrawSectionLightLeft(section);
            this.DrawSectionLightRight(section);
        }
        private void section_onSectionDirectionRightChange(object sender, EventArgs e)
        {
            Section section = sender as Section;
            this.DrawSectionLightRight(section);
            this.DrawSectionLightLeft(section);
        }

        #endregion

        #region Occupation

        /// <summary>
        /// The track light uses a fixed key, "Default" when free and "Occupied" when occupied, not
        /// the section's own state.
        /// </summary>
        private void section_onSectionDeoccupy(object sender, EventArgs e)
        {
            Section section = sender as Section;
            object[] obj =
                new object[]
                {
                    "Track",
                    "Default"
                };
            this.DrawWithErase(obj, section.TrackLightLocation, this.trackTree);
        }
        private void section_onSectionOccupy(object sender, EventArgs e)
        {
            Section section = sender as Section;
            object[] obj =
                new object[]
                {
                    "Track",
                    "Occupied"
                };
            this.DrawWithErase(obj, section.TrackLightLocation, this.trackTree);
        }

        #endregion

        #region Master button

        /// <summary>
        /// The key combines VisualDirection with LockedString, so a lock change alone also needs
        /// this redraw.
        /// </summary>
        private void section_onMasterButtonChange(object sender, EventArgs e)
        {
            Section section = sender as Section;
            object[] obj =
               new object[]
               {
                    "SectionLight",
                    section.VisualDirection.ToString(),
                    section.LockedString
               };
            this.DrawWithErase(obj, section.ButtonLocation, this.sectionLightTree);
        }

        /// <summary>
        /// Plays only a sound; the master button's picture is redrawn by
        /// section_onMasterButtonChange.
        /// </summary>
        private void section_onMasterSound(object sender, EventArgs e)
        {
            if ((this.sounds))
            {
                this.soundManager.Play("masterButton");
            }
        }

        #endregion

        #region Help methods

        /// <summary>
        /// For Single symmetry, the left light state is drawn as Red when On and Off otherwise, at
        /// RightLightLocation. For example, LeftLight On gives "Red" at the right location. Other
        /// symmetry types draw the state name at the left location.
        /// </summary>
        private void DrawSectionLightLeft(Section section)
        {
            if (section.SymmetryType != Section.Symmetry.Single)
            {
                object[] obj =
           new object[]
               {
                    "SectionLight",
                    section.LeftLight.ToString()
               };
                this.DrawWithErase(obj, section.LeftLightLocation, this.sectionLightTree);
            }
            else
            {
                object[] obj =
          new object[]
              {
                    "SectionLight",
                    section.LeftLight == Section.SectionLightState.On ? "Red" : "Off"
              };
                this.DrawWithErase(obj, section.RightLightLocation, this.sectionLightTree);
            }
        }
        private void DrawSectionLightRight(Section section)
        {
            // For other symmetry types, the right light's state name is drawn at its own location,
            // as for the left light.
            if (section.SymmetryType != Section.Symmetry.Single)
            {
                object[] obj =
                   new object[]
                       {
                            "SectionLight",
                            section.RightLight.ToString()
                       };
                this.DrawWithErase(obj, section.RightLightLocation, this.sectionLightTree);
            }
            else
            {
                string colour = "Off";
                // Without symmetry, the right-hand light shows Green for direction Right or Neutral
                // and Off otherwise, drawn at the left location.
                if (section.DirectionFlag == Direction.Right || section.DirectionFlag == Direction.Neutral)
                {
                    colour = "Green";
                }
                object[] obj = new object[] { "SectionLight", colour };
                this.DrawWithErase(obj, section.LeftLightLocation, this.sectionLightTree);
            }
        }
        #endregion

        #endregion

        #region Lamp

        /// <summary>
        /// A sound plays only when both the global sounds setting and the dimmer's own Sounds flag
        /// are true. The picture is redrawn every time.
        /// </summary>
        private void onDimmerChange(SignalDimmer sender)
        {
            if (this.sounds)
            {
                if (sender.Sounds)
                {
                    this.soundManager.Play("masterButton");
                }
            }
            object[] obj =
                new object[]
                {
                    "Misc",
                    "SignalDimmer",
                    sender.State.ToString()
                };
            this.DrawWithErase(obj, sender.Location, this.miscTree);
        }

        #endregion

        #region Switch key

        /// <summary>
        /// The sound name is "SwitchKey" followed by StateInNeutralTerms. SpecialLoad is reset
        /// after every change, so it mutes only the one change event that follows setting it.
        /// </summary>
        private void sk_onChange(object sender, EventArgs e)
        {
            SwitchKey sk = sender as SwitchKey;
            if (this.sounds)
            {
                if (!sk.SuppressSound)
                {
                    if (!sk.SpecialLoad)
                    {
                        this.soundManager.Play("SwitchKey" + sk.StateInNeutralTerms);
                    }
                }
            }
            object[] obj =
                new object[]
                {
                    "SwitchKey",
                    sk.State.ToString(),
                    sk.Danger ? "Danger" : "NoDanger"
                };
            this.DrawWithErase(obj, sk.Location, this.switchKeyTree);
            sk.SpecialLoad = false;
        }

        #endregion

        #region Announce Button

        /// <summary>
        /// The picture has two forms: Lit and Announce both show "Active", and every other state
        /// shows "Normal".
        /// </summary>
        private void announcebutton_onStateChange(object sender, EventArgs e)
        {
            AnnounceButton ab = sender as AnnounceButton;

            #region Drawing
            object[] obj = new object[]
                    {"AnnounceButton",
                    (ab.State.ToString() == "Lit" ||  ab.State.ToString() == "Announce") ? "Active":"Normal"
                    };

            this.Draw(obj, ab.Location, this.announceTree);
            #endregion

            #region Sound controlling

            // The looping announce sound stops on Lit or Normal and starts on Announce.
            if (ab.State == AnnounceButton.AnnounceButtonState.Lit || ab.State == AnnounceButton.AnnounceButtonState.Normal)
            {
                if ((this.sounds))
                {
                    this.soundManager.Kill("AnnounceButton");
                }
            }
            if (ab.State == AnnounceButton.AnnounceButtonState.Announce)
            {
                if ((this.sounds))
                {
                    // Maps the button's horizontal position from -10000 at the left edge to +10000
                    // at the right. For example, X = 250 on a 1000-wide image gives 20000*250/1000
                    // - 10000 = -5000. The integer multiply comes before the divide, so small
                    // positions are not truncated to zero first.
                    this.soundManager.PlayLoop("AnnounceButton", (20000 * (ab.Location.X)) / (this.panel.canvas.Image.Width) - 10000);
                }
            }
            #endregion
        }

        #endregion
        #region Cooperative mode button

        /// <summary>
        /// Uses FastDraw without invalidating or notifying the magnifier.
        /// </summary>
        private void coopButtonChange(CoopButton button)
        {
            object[] obj =
                    new object[]
                    {
                        "CoopButton",
                        button.ButtonState.ToString()
                    };
            this.FastDraw(obj, button.Location, this.coopButtonTree);
        }
        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// A nesting counter: each redraw that wants to hold back magnifier updates adds one and
        /// takes one away afterwards, so nested redraws stay held back until the outermost one
        /// ends.
        /// </summary>
        internal int MagnifierLockCount
        {
            get
            {
                return magnifierLockCount;
            }
            set
            {
                magnifierLockCount = value;
            }
        }

        /// <summary>
        /// True while any caller holds the counter above zero.
        /// </summary>
        public bool PreventMagnifierUpdate
        {
            get { return this.MagnifierLockCount > 0; }
        }
        #endregion

        #region Callbacks

        /// <summary>
        /// The callback runs only when one is set, no power change is in effect and no redraw holds
        /// the magnifier count.
        /// </summary>
        public void NotifyMagnifier(Rectangle rectangle)
        {
            if (this.drawOccurred != null)
            {
                if (!this.PowerChangeInEffect)
                {
                    if (!this.PreventMagnifierUpdate)
                    {
                        this.drawOccurred(rectangle);
                    }
                }
            }
        }

        /// <summary>
        /// Raises the simulation time event with this Sim as sender when there are subscribers.
        /// </summary>
        protected virtual void OnSimTimeChange(TimeChangeEventArgs e)
        {
            if (this.simTimeChange != null)
            {
                this.simTimeChange(this, e);
            }
        }

        /// <summary>
        /// Passes on the caller's sender and text unchanged; nothing happens when nobody
        /// subscribes.
        /// </summary>
        protected virtual void OnDebugView(object sender, string text)
        {
            if (this.viewDebug != null)
            {
                this.viewDebug(sender, text);
            }
        }
        #endregion


        /// <summary>
        /// Clears status about placing or removing danger structures.
        /// </summary>
        private void ClearPlacingStatus()
        {
            // After this call, the next click on a switch key, signal or end button performs its
            // normal action again.
            RemovingDangerLabel = false;
            PlacingDangerLabel = false;
            RemovingDangerHook = false;
            PlacingDangerHook = false;
        }
    }
}
