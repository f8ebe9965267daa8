/*
 * Draws cached panel bitmaps onto the canvas over the background and looks up signals, switches,
 * tracks, sections, stations and consists by number, name or ID, caching some results on the first
 * hit. It also runs yard power failure and resumption, the switch-reset indicator, the choice of
 * spawn tracks, phone labels for track sites and mouse hover reporting. The shared lockedPanel
 * flag stops DrawWithErase and Erase from invalidating the canvas one region at a time. Power
 * changes set it around bulk redraws and then invalidate the whole canvas once. Most lookups scan
 * their list in order and return the first match, or null when nothing matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using Common;
using Common.Helpers;
using Common.Wrappers;
using MajorFeedback;
using Signals_Basic.Forms;
using SimpleSignals.Interlocking;
using SimpleSignals.UI;
using SimpleSignals.UI.Buttons;
using SimpleSignals.Vehicles;

namespace SimpleSignals.Simulation
{
    public partial class Sim
    {

        /// <summary>
        /// Restores the background under the target rectangle, then copies the image over it, so
        /// anything drawn there before does not show through.
        /// </summary>
        public void DrawWithErase(object[] params_, Point location, XMLTree tree)
        {
            Bitmap backgroundBMP = panelBackground;
            bool isCached;
            // isCached tells whether the bitmap belongs to imgCache, which decides below whether
            // this method may dispose it.
            Bitmap guestBMP = Cached(params_, tree, out isCached);
            Rectangle sourceRect = new Rectangle(new Point(0, 0), guestBMP.Size);
            Rectangle targetRect = new Rectangle(location, guestBMP.Size);
            // A rectangle with negative X is not copied, but the canvas is still invalidated and
            // the magnifier is still notified.
            if (targetRect.Location.X >= 0)
            {
                Compositing.Operations.StraightCopy(backgroundBMP, targetRect, (Bitmap)panel.canvas.Image, targetRect);
                Compositing.Operations.StraightCopy(guestBMP, sourceRect, (Bitmap)panel.canvas.Image, targetRect);
            }
            // While the panel is locked, callers doing bulk redraws invalidate the whole canvas
            // once afterwards, as TriggerYardPowerFailure does.
            if(!lockedPanel)
                panel.canvas.Invalidate(targetRect);
            // Only a bitmap loaded outside the cache is disposed here. A cached one is reused by
            // later calls and must stay alive.
            if (!isCached)
            {
                guestBMP.Dispose();
            }
            NotifyMagnifier(targetRect);
        }

        
        /// <summary>
        /// Returns the bitmap for a parameter set, keyed by the concatenated ToString of each
        /// parameter. For example, {"Misc","Power","On"} gives the key "MiscPowerOn". On a miss,
        /// the resource name comes from tree.GetString and the loaded bitmap is stored under that
        /// key.
        /// </summary>
        private Bitmap Cached(object[] params_, XMLTree tree, out bool fromCache)
        {
            Bitmap ret = null;
            StringBuilder parser = new StringBuilder();
            foreach(object param in params_)
            {
                parser.Append(param.ToString());
            }
            // fromCache stays true unless the cached entry has to be replaced by a fresh load, so
            // the caller disposes only that fresh bitmap.
            fromCache = true;
            if (imgCache.ContainsKey(parser.ToString()))
            {
                ret = imgCache[parser.ToString()];
                // A cached bitmap reporting pixel format 0 is not drawn. A fresh copy is loaded
                // from resources for this call only, and the stored entry is left as it is.
                if(ret.PixelFormat == 0)
                {
                    ret = (Bitmap)rmSystem.GetObject(tree.GetString(params_));
                    fromCache = false;
                }
            }
            else
            {
                // On a cache miss the new bitmap goes into the cache and fromCache remains true,
                // so DrawWithErase will not dispose it.
                string rez = tree.GetString(params_);
                ret = (Bitmap)rmSystem.GetObject(rez);
                imgCache.Add(parser.ToString(), ret);

            }
           
            return ret;
        }

        /// <summary>
        /// Copies the same rectangle from a freshly loaded background resource onto the canvas. The
        /// background is disposed after each call, unlike the panelBackground field used by
        /// DrawWithErase.
        /// </summary>
        public void Erase(Rectangle rect)
        {
            Bitmap backgroundBMP = (Bitmap)rmPanel.GetObject("background");
            Rectangle targetRect = rect;
            if (targetRect.Location.X >= 0)
            {
                Compositing.Operations.StraightCopy(backgroundBMP, targetRect, (Bitmap)panel.canvas.Image, targetRect);
            }
            if (!lockedPanel)
                panel.canvas.Invalidate(rect);
            backgroundBMP.Dispose();
            NotifyMagnifier(targetRect);
        }


        /// <summary>
        /// Delegates to the compositing rectangle operation, with the colour packed as a 32-bit
        /// ARGB value.
        /// </summary>
        public void DrawRect(System.Drawing.Bitmap destBitmap, System.Drawing.Rectangle destRect, uint argb)
        {
            Compositing.Operations.Rectangle(destBitmap, destRect, argb);
        }

        /// <summary>
        /// While locked, DrawWithErase and Erase skip their per-rectangle canvas invalidation until
        /// UnlockPanel is called.
        /// </summary>
        public void LockPanel()
        {
            lockedPanel = true;
        }
        public void UnlockPanel()
        {
            lockedPanel = false;
        }

        
        /// <summary>
        /// Builds a sound position for a signal from its distance to the signal box and its
        /// horizontal place on the canvas.
        /// </summary>
        public Common.Wrappers.SoundLocation SignalSoundLocation(Signal signal)
        {
            // A distance of 0 maps to 100 and 3000 maps to 0, so 1500 gives 50. Distances above
            // 3000 give negative values.
            double anglePosition = (3000 - signal.DistanceFromSignalBox) / 3000.0 * 100;

            // Maps X across the canvas width to the range -10000 to 10000, using integer division.
            // For example, with a width of 2000 and X of 500, 20000*500/2000 is 5000, and
            // subtracting 10000 gives -5000.
            double distancePosition = 20000 * signal.Location.X / panel.canvas.Image.Width - 10000;
            return new Common.Wrappers.SoundLocation(anglePosition, distancePosition);
        }

        /// <summary>
        /// Looks in the signalByNumber cache first, then scans signals and caches only a hit. A
        /// miss is not cached, so the next call with that number scans again.
        /// </summary>
        public Signal SignalByNumber(int number)
        {
            Signal signal = null;
            if (signalByNumber.ContainsKey(number))
            {
                return signalByNumber[number];
            }

            // Negative numbers skip the scan and return null unless already cached.
            if (number >= 0)
            {
                foreach (Signal s in signals)
                {
                    if (s.Number == number)
                    {
                        signal = s;
                        signalByNumber.Add(number, signal);
                        break;
                    }
                }


            }
            return signal;
        }

        /// <summary>
        /// Works like SignalByNumber but matches on Description. An empty name returns null unless
        /// it is already in signalByName.
        /// </summary>
        public Signal SignalByName(string name)
        {
            Signal signal = null;
            if (signalByName.ContainsKey(name))
            {
                return signalByName[name];
            }

            if (name.Length > 0)
            {
                foreach (Signal s in signals)
                {
                    if (s.Description == name)
                    {
                        signal = s;
                        signalByName.Add(name, signal);
                        break;
                    }
                }


            }
            return signal;
        }

        /// <summary>
        /// Returns false only when a train on a route is found whose route starts at this signal,
        /// is that signal's attached route, and whose head is on the given track. In every other
        /// case, including when no such train exists, it returns true.
        /// </summary>
        public bool OutOfSequence(Signal signal, Track track)
        {
            bool ret = true;
            bool found = false;
            foreach (Route route in routeList)
            {
                if (route.StartSignal == signal && route == route.StartSignal.AttachedRoute)
                {
                    foreach (Consist c in consistList)
                    {
                        if (c.ConsistRoute == route)
                        {
                            found = true;
                            if (c.Head == track)
                            {
                                ret = false;
                                break;
                            }
                        }
                    }
                }
                // Stops scanning routes as soon as a matching head has been found.
                if (!ret)
                    break;
            }
            if (found)
                return ret;
            return true;
        }

        /// <summary>
        /// Cached lookup like SignalByNumber, but without the check for negative numbers.
        /// </summary>
        public EndButton EndButtonByNumber(int number)
        {
            EndButton btn = null;
            if (endButtonByNumber.ContainsKey(number))
            {
                return endButtonByNumber[number];
            }
            foreach (EndButton b in endbuttons)
            {
                if (b.Number == number)
                {
                    btn = b;
                    endButtonByNumber.Add(number, btn);
                    break;
                }
            }

            return btn;
        }

        /// <summary>
        /// Cached lookup by switch number. Only hits are added to switchByNumber.
        /// </summary>
        public Switch SwitchByNumber(int number)
        {
            Switch s = null;
            if (switchByNumber.ContainsKey(number))
            {
                return switchByNumber[number];
            }
            foreach (Switch s2 in switches)
            {
                if (s2.Number == number)
                {
                    s = s2;
                    switchByNumber.Add(number, s);
                    break;
                }
            }

            return s;
        }

        /// <summary>
        /// Not cached: each call scans switches and returns the first one whose Description equals
        /// the name, or null.
        /// </summary>
        public Switch SwitchByName(string name)
        {
            Switch s = null;
            foreach (Switch s2 in switches)
            {
                if (s2.Description == name)
                {
                    s = s2;
                    break;
                }
            }
            return s;
        }

        /// <summary>
        /// Linear scan that returns the first section with an equal Description, or null.
        /// </summary>
        public Section SectionWithDescription(string description)
        {
            Section section = null;
            foreach (Section s in sections)
            {
                if (s.Description == description)
                {
                    section = s;
                    break;
                }
            }
            return section;
        }

        /// <summary>
        /// Linear scan that returns the first section with an equal ID, or null.
        /// </summary>
        public Section SectionWithID(string id)
        {
            Section section = null;
            foreach (Section s in sections)
            {
                if (s.ID == id)
                {
                    section = s;
                    break;
                }
            }
            return section;
        }

        /// <summary>
        /// Returns the first track with this signal on either its left or right side, or null when
        /// no track has it.
        /// </summary>
        public Track TrackOfSignal(Signal signal)
        {
            Track track = null;
            foreach (Track t in tracks)
            {
                if (t.LeftSignal == signal || t.RightSignal == signal)
                {
                    track = t;
                    break;
                }

            }
            return track;
        }

        /// <summary>
        /// Null or empty descriptions return null without touching trackHashed. Any other key is
        /// read from the hash and cast to Track.
        /// </summary>
        public Track TrackByDescription(string desc)
        {

            if (string.IsNullOrEmpty(desc))
                return null;
            return (Track)trackHashed[desc];

        }

        /// <summary>
        /// List.Find returns the first track with a matching FriendlyName, or null when there is
        /// none.
        /// </summary>
        public Track TrackByFriendly(string friendly)
        {
            return tracks.Find(delegate(Track t)
            {
                return t.FriendlyName == friendly;
            });
        }

        /// <summary>
        /// Records a signal only when its aspect is one of the three activated variants. The
        /// Contains check keeps each signal in the list at most once.
        /// </summary>
        private void AddToActiveSignals(Signal signal)
        {
            if (signal.SignalAspect == Signal.VisualAspect.Activated || signal.SignalAspect == Signal.VisualAspect.TurnedUpActivated ||
                        signal.SignalAspect == Signal.VisualAspect.TurnedDownActivated)
            {
                if (!activeSignals.Contains(signal))
                    activeSignals.Add(signal);
            }
        }

        /// <summary>
        /// Removes the signal from activeSignals if it is present.
        /// </summary>
        private void RemoveFromActiveSignals(Signal signal)
        {
            if (activeSignals.Contains(signal))
            {
                activeSignals.Remove(signal);
            }
        }

        /// <summary>
        /// Matches flanks by their ToString text across every track's flank list. It returns the
        /// first match in dictionary enumeration order, or null.
        /// </summary>
        public static Flank FlankWithString(string str, Dictionary<Track, List<Flank>> flankData)
        {
            Flank ret = null;
            foreach (KeyValuePair<Track, List<Flank>> valuePair in flankData)
            {
                foreach (Flank f in valuePair.Value)
                {
                    if (str == f.ToString())
                    {
                        ret = f;
                        break;
                    }
                }
                // Leaves the outer loop once the inner loop has found a flank.
                if (ret != null)
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Forwards a track's occupation change to trackOccupationChanged subscribers, if there are
        /// any.
        /// </summary>
        private void track_onOccupationChange(Track track)
        {
            if (trackOccupationChanged != null)
                trackOccupationChanged(track);
        }

        /// <summary>
        /// A candidate is an unoccupied track whose Description starts with "SPAWN" and whose
        /// NeighbourName matches the given track's. The given track itself counts if it qualifies.
        /// </summary>
        internal bool AlternativeExists(Track track)
        {
            bool found = false;
            foreach (Track t in tracks)
            {
                if (t.Description.StartsWith("SPAWN") && this.NeighbourName(t.Description) == this.NeighbourName(track.Description) && t.Occupied == false)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// The exclude list belongs to the caller and is cleared here whenever every entry in it
        /// was met as a candidate. The check is then rerun with nothing excluded.
        /// </summary>
        internal bool AlternativeExists(Track track, List<Track> exclude)
        {
            bool found = false;
            int excludeCount = 0;
            RunAltCheck(track, exclude, ref excludeCount, ref found);
            // The comparison holds even when a non-excluded candidate was already found. For
            // example, with exclude [A] and candidates A then B, found is true and excludeCount is
            // 1, so the list is still cleared and the result stays true. With exclude [A] and only
            // A as a candidate, the rerun finds A.
            if (excludeCount == exclude.Count)//no alternative found. restart without excluding
            {
                // With an empty exclude list, 0 equals 0 but there is nothing to clear, so no
                // second pass runs.
                if (exclude.Count > 0)
                {
                    exclude.Clear();
                    RunAltCheck(track, exclude, ref excludeCount, ref found);
                }
            }
            return found;
        }

        /// <summary>
        /// Scans the spawn candidates in track order and stops at the first one not in exclude.
        /// excludeCount counts the excluded candidates met before that point. found is only ever
        /// set to true, never reset.
        /// </summary>
        private void RunAltCheck(Track track, List<Track> exclude, ref int excludeCount, ref bool found)
        {
            foreach (Track t in tracks)
            {
                if (t.Description.StartsWith("SPAWN") && this.NeighbourName(t.Description) == this.NeighbourName(track.Description) && t.Occupied == false)
                {
                    if (!exclude.Contains(t))
                    {
                        found = true;
                        break;
                    }
                    else
                    {
                        excludeCount++;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first unoccupied SPAWN track for the same neighbour, or null when there is
        /// none.
        /// </summary>
        internal Track Alternative(Track track)
        {

            Track ret = null;
            foreach (Track t in tracks)
            {
                if (t.Description.StartsWith("SPAWN") && this.NeighbourName(t.Description) == this.NeighbourName(track.Description) && t.Occupied == false)
                {
                    ret = t;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Unlike the one-argument overload, occupancy is ignored. It returns the first SPAWN track
        /// for the same neighbour that is neither the given track nor in the list, and otherwise
        /// falls back to the given track itself.
        /// </summary>
        internal Track Alternative(Track track, List<Track> list)
        {

            Track ret = null;
            foreach (Track t in tracks)
            {
                if (t.Description.StartsWith("SPAWN") && this.NeighbourName(t.Description) == this.NeighbourName(track.Description))
                {
                    if (list.Count == 0)
                    {
                        if (track != t)
                        {
                            ret = t;
                            break;
                        }
                    }
                    else if (!list.Contains(t) && track != t)
                    {
                        ret = t;
                        break;
                    }
                }
            }
            if (ret == null)
                ret = track;
            return ret;
        }


        /// <summary>
        /// Draws up to POORVISIBILITYMAXAT100 random tracks and returns the first boundary track
        /// hit, or null when none is drawn in that many tries. The tracks list must not be empty,
        /// since tracks[0] is read when the count is zero.
        /// </summary>
        internal Track GetRandomBoundaryTrack(Random rand)
        {
            Track ret = null;
            int count = 0;
            //to avoid infinite loops
            do
            {
                Track s = tracks[rand.Next(0, tracks.Count)];
                if (s.TrackType == Track.Type.Boundary)
                {
                    ret = s;
                }
                count++;
            }
            while (ret == null && count < POORVISIBILITYMAXAT100);


            return ret;
        }

        /// <summary>
        /// Reports whether any queued delayed delegate targets this switch, compared by reference.
        /// </summary>
        internal bool ContainsDelayedSwitch(Switch p)
        {
            bool found = false;
            for (int i = 0; i < delayedDelegates.Count; i++)
            {
                if (delayedDelegates[i].obj == (object)p)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// The index only advances when nothing is removed, so consecutive entries for the same
        /// switch are all removed.
        /// </summary>
        internal void RemoveDelayedSwitch(Switch p)
        {
            int i = 0;
            while (i < delayedDelegates.Count)
            {
                if (delayedDelegates[i].obj == (object)p)
                {
                    delayedDelegates.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// Setting the flag always redraws the indicator when the new value is applied.
        /// </summary>
        public bool SwitchReset
        {
            get
            {
                return switchReset;
            }
            set
            {
                // While the reset is on, any assignment, even true again, takes effect only if
                // PowerReturnChecksAreTrue passes. It then also sets TimeToResetSwitches to two
                // minutes of simulation time from now.
                if (switchReset)
                {
                     if (PowerReturnChecksAreTrue())
                     {
                         switchReset = value;
                         DrawSignalReset();
                         TimeToResetSwitches = timer.Now.AddMinutes(2);

                     }

                }
                else
                {
                    // While the reset is off, the new value is applied and drawn without any check
                    // or timer.
                    switchReset = value;
                    DrawSignalReset();
                }               

            }

        }


        /// <summary>
        /// Draws the "Misc"/"SwitchReset" image as "On" or "Off" at the position given by the panel
        /// resources SwitchResetX and SwitchResetY.
        /// </summary>
        private void DrawSignalReset()
        {
            object[] par;
            par = new string[] { "Misc", "SwitchReset",switchReset ? "On" : "Off" };
            int x = Convert.ToInt32(rmPanel.GetString("SwitchResetX"));
            int y = Convert.ToInt32(rmPanel.GetString("SwitchResetY"));
            Draw(par, new Point(x, y), miscTree);
        }
        /// <summary>
        /// True when every signal either shows the Normal aspect or is permissive. It is also true
        /// when there are no signals.
        /// </summary>
        private bool PowerReturnChecksAreTrue()
        {
            bool ret = true;
            foreach (Signal signal in signals)
            {
                if (signal.SignalAspect != Signal.VisualAspect.Normal)
                {
                    if (!signal.IsPermissive)
                    {
                        ret = false;
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Only a real change does anything. It updates the field and redraws the power light at
        /// PowerLightX/PowerLightY.
        /// </summary>
        public bool Powered
        {
            get
            {
                return powered;
            }
            set
            {
                if (powered != value)
                {
                    // On an off-to-on change, SwitchReset is set to true before powered is
                    // updated. When the reset is already on, that assignment goes through the
                    // signal checks in the setter.
                    if (value && !powered)
                        SwitchReset = true;
                    powered = value;
                    
                    object[] pars;
                    pars = new string[] { "Misc", "Power",  powered ? "On" : "Off" };

                    int x;
                    int y;                    
                    x = Convert.ToInt32(rmPanel.GetString("PowerLightX"));
                    y = Convert.ToInt32(rmPanel.GetString("PowerLightY"));                    

                    Draw(pars, new Point(x, y), miscTree);

                }
            }
        }

        /// <summary>
        /// For each non-permissive signal whose first track is unoccupied, clears that track's
        /// cascade reference on the side the signal faces: Left clears CascadeReferenceToLeft, any
        /// other direction clears CascadeReferenceToRight.
        /// </summary>
        private void RevokeAllRevokableRoutes()
        {
            foreach (Signal s in signals)
            {
                if (!s.IsPermissive && !s.FirstTrack.Occupied)
                {
                    if (s.SignalDirection == SimpleSignals.Direction.Left)
                        s.FirstTrack.CascadeReferenceToLeft = null;
                    else
                        s.FirstTrack.CascadeReferenceToRight = null;
                }
            }
        }

        /// <summary>
        /// Does nothing if already unpowered. The signal and track updates run with the panel
        /// locked, so their redraws are not invalidated one by one. One full-canvas invalidate and
        /// magnifier update follow at the end.
        /// </summary>
        public void TriggerYardPowerFailure()
        {
            if (Powered)
            {
                PowerChangeInEffect = true;
               
                // The setter redraws the power light as Off before the elements fail.
                Powered = false;
                lockedPanel = true;
                foreach (Signal s in signals)
                {
                    s.TriggerPowerFailure();
                }
                foreach (Track t in tracks)
                {
                    t.TriggerPowerFailure();
                }
                lockedPanel = false;
                // Routes are deactivated only after the panel is unlocked and the signals and
                // tracks have failed.
                foreach (Route r in routeList)
                {
                    r.Active = false;
                }

                PowerChangeInEffect = false;

                panel.canvas.Invalidate();
                NotifyMagnifier(panel.canvas.Bounds);
            }
        }
        /// <summary>
        /// The auxiliary UI is locked for the whole call and unlocked even when power was already
        /// on and nothing else happened.
        /// </summary>
        public void TriggerYardPowerResume()
        {
            this.LockAuxiliaryUI();
            if (!Powered)
            {
                PowerChangeInEffect = true;
              
                // Through the Powered setter this also starts a switch reset, before signals and
                // tracks resume.
                Powered = true;
                lockedPanel = true;
                foreach (Signal s in signals)
                {
                    s.TriggerPowerResumption();
                }
                foreach (Track t in tracks)
                {
                    t.TriggerPowerResumption();
                }
                lockedPanel = false;
                panel.canvas.Invalidate();
                PowerChangeInEffect = false;


                NotifyMagnifier(panel.canvas.Bounds);
            }
            UnlockAuxiliaryUI();
        }

        /// <summary>
        /// The trip sound is not started again while it is still playing. The close and open sounds
        /// play on every call.
        /// </summary>
        internal void CatenaryTrip()
        {
            if (!soundManager.IsPlaying("CatenarySwitchTrip"))
                soundManager.Play("CatenarySwitchTrip");
        }
        internal void CatenaryClose()
        {
            soundManager.Play("CatenarySwitchClose");
        }
        internal void CatenaryOpen()
        {
            soundManager.Play("CatenarySwitchOpen");
        }

        /// <summary>
        /// Sets the flag read through ShortCutsEnabled.
        /// </summary>
        public void EnableShortCuts()
        {
            shortCutsEnabled = true;
        }
        public void DisableShortCuts()
        {
            shortCutsEnabled = false;
        }
        public bool ShortCutsEnabled
        {
            get
            {
                return shortCutsEnabled;
            }
        }

        /// <summary>
        /// Maps a digit to a scroll fraction: 1 gives 0, 2 to 9 give 0.15 to 0.85 in steps of 0.1,
        /// and 0 gives 1. Any other value leaves 0.
        /// </summary>
        private void ScrollPanelToPosition(int pos)
        {
            double position = 0;
            switch (pos)
            {
                case 1:
                    position = 0;
                    break;
                case 2:
                    position = 0.15;
                    break;
                case 3:
                    position = 0.25;
                    break;
                case 4:
                    position = 0.35;
                    break;
                case 5:
                    position = 0.45;
                    break;
                case 6:
                    position = 0.55;
                    break;
                case 7:
                    position = 0.65;
                    break;
                case 8:
                    position = 0.75;
                    break;
                case 9:
                    position = 0.85;
                    break;
                case 0:
                    position = 1;
                    break;
            }
            panel.DoScroll( position);
        }

        /// <summary>
        /// Returns the minimum Visibility over all groups, or double.MaxValue when there are no
        /// groups.
        /// </summary>
        public double LowestVisibility()
        {
            double lowestVisibility = double.MaxValue;
            foreach (VisibilityGroup vg in visibilityGroups)
            {
                if (vg.Visibility < lowestVisibility)
                {
                    lowestVisibility = vg.Visibility;
                }
            }
            return lowestVisibility;
        }

        /// <summary>
        /// Keeps the helper's random availability until ValidUntil has passed, then draws a new
        /// value and a new expiry.
        /// </summary>
        internal bool DetermineAvailability(StackHelper helper)
        {
            if (helper.ValidUntil < timer.Now)
            {
                // Next returns 0 up to POORVISIBILITYMAXAT100 minus one, so the chance of being
                // available is ChanceOfAvailability out of POORVISIBILITYMAXAT100.
                helper.randomlyAvailable = RandomProvider.Next(POORVISIBILITYMAXAT100) < helper.ChanceOfAvailability;
                // The upper bound of Next is exclusive, so the new value lasts from 600 to 2399
                // seconds of simulation time.
                helper.ValidUntil = timer.Now.AddSeconds(RandomProvider.Next(600, 2400));
            }
            return helper.randomlyAvailable;
        }

        /// <summary>
        /// Returns the station keys in the dictionary's enumeration order.
        /// </summary>
        public string[] GetStationNames()
        {
            string[] ret = new string[StationTracks.Count];
            int c = 0;
            foreach (KeyValuePair<string, List<Track>> kvp in StationTracks)
            {
                ret[c] = kvp.Key;
                c++;
            }
            return ret;
        }
        /// <summary>
        /// An unknown station name makes the StationTracks indexer throw.
        /// </summary>
        public Track[] GetTrackForStation(string station)
        {
            return StationTracks[station].ToArray();
        }
        /// <summary>
        /// Like GetTrackForStation, an unknown station name makes the indexer throw instead of
        /// returning false.
        /// </summary>
        public bool IsMemberOfStation(string station, Track track)
        {
            bool ret = false;
            if (StationTracks[station].Contains(track))
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Returns the first station, in enumeration order, whose list holds the track, or "" when
        /// no station holds it.
        /// </summary>
        public string StationOfTrack(Track track)
        {
            string station = "";
            foreach (KeyValuePair<string, List<Track>> kvp in StationTracks)
            {
                for (int i = 0; i < kvp.Value.Count; i++)
                {
                    if (kvp.Value[i] == track)
                    {
                        station = kvp.Key;
                        break;
                    }
                }
                if (station.Length > 0)
                {
                    break;
                }
            }
            return station;
        }

        /// <summary>
        /// The wrong line is the opposite of the vehicle direction: Right maps to Left, any other
        /// direction maps to Right. It returns wrong-line spawn points whose SpawnDirection equals
        /// that line.
        /// </summary>
        internal List<Track> GetPossibleWrongLineTracks(Vehicles.Direction direction)
        {
            SimpleSignals.Direction wrongLine = SimpleSignals.Direction.Right;
            if (direction == Vehicles.Direction.Right)
                wrongLine = SimpleSignals.Direction.Left;
            List<Track> ret = new List<Track>();
            foreach (Track t in tracks)
            {
                if (t.IsWrongLine)
                {
                    if (t.TrackType == Track.Type.SpawnPoint)
                    {
                        if (wrongLine == t.SpawnDirection)
                        {
                            ret.Add(t);
                        }
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Collects stopped consists whose last track is a boundary track and that have a driver.
        /// Their exit must be the given neighbour or unset ("").
        /// </summary>
        internal List<Consist> GetPossibleWrongLineTrains(string neighbour)
        {
            List<Consist> ret = new List<Consist>();
            IDictionaryEnumerator ide = consistList.Consists.GetEnumerator();
            ide.Reset();
            while (ide.MoveNext())
            {
                Consist c = (Consist)ide.Value;
                if (c.Speed == 0)
                {
                    if (c.On.Last.TrackType == Track.Type.Boundary)
                    {
                        if (c.HasDriver)
                        {
                            if (c.ExitFullName == neighbour || c.ExitFullName == "")
                            {
                                ret.Add(c);
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Walks from the spawn track through the section next to it in its spawn direction,
        /// collecting the train on each occupied track. The walk stops after the first track that
        /// is not a block section, or when NextTrack returns null.
        /// </summary>
        internal List<Consist> TrainsHeadedForDispatcher(Track spawnTrack, Vehicles.Direction direction)
        {
            List<Consist> ret = new List<Consist>();

            Section nextSection = spawnTrack.NextSection(spawnTrack.SpawnDirection);

            if (nextSection != null)
            {
                // A train standing on the spawn track itself is collected first, before the walk
                // starts.
                if (spawnTrack.Occupied)
                {
                    Consist c = consistList.GetTrainOnTrack(spawnTrack);
                    if (c != null)
                    {
                        ret.Add(c);
                    }
                }
                Track s = spawnTrack;
                while (nextSection.NextTrack(s, direction) != null)
                {
                    s = nextSection.NextTrack(s, direction);
                    if (s.Occupied)
                    {
                        Consist c = consistList.GetTrainOnTrack(s);
                        if (c != null)
                        {
                            ret.Add(c);
                        }
                    }
                    if (s.IsBlockSection == false)//is a facing
                        break;
                }
            }
            // Tracks are visited from the spawn track outward, so reversing puts the train found
            // farthest along first.
            ret.Reverse();
            return ret;
        }


        /// <summary>
        /// Returns spawn-point tracks whose Description starts with "SPAWN_" plus the neighbour
        /// name in upper case. The match is case-sensitive.
        /// </summary>
        internal List<Track> NeighbourTracks(string neighbour)
        {
            string processWith = "SPAWN_" + neighbour.ToUpper();
            List<Track> processList = new List<Track>();
            foreach (Track t in tracks)
            {
                if (t.TrackType == Track.Type.SpawnPoint)
                {
                    if (t.Description.StartsWith(processWith))
                        processList.Add(t);
                }
            }
            return processList;
        }
        /// <summary>
        /// Picks a short label for a track site. A block section's short description wins first. A
        /// spawn point uses the right section and then the left. A boundary track uses a
        /// non-permissive signal on the end-point side, falling back to the other side's signal
        /// even if it is permissive. An interior track uses NearestSignal. Anything else gives "".
        /// </summary>
        internal string TranslateTrackToPhone(Track Site, SimpleSignals.Direction endPoint)
        {
            string translated = "";
            if (Site.IsBlockSection) // BTB
            {
                translated = Site.BlockSection.ShortDescription;
            }
            else if (Site.TrackType == Track.Type.SpawnPoint)
            {
                if (Site.sectionRight != null)
                {
                    translated = Site.sectionRight.ShortDescription;

                }
                else if (Site.sectionLeft != null)
                {
                    translated = Site.sectionLeft.ShortDescription;
                }

            }
            else if (Site.TrackType == Track.Type.Boundary) // Yard
            {
                if (endPoint == SimpleSignals.Direction.Right)
                {
                    if (Site.RightSignal != null && !Site.RightSignal.IsPermissive)
                    {
                        translated = Site.RightSignal.Description;
                    }
                    else if (Site.LeftSignal != null)
                    {
                        translated = Site.LeftSignal.Description;
                    }
                }
                else
                {
                    if (Site.LeftSignal != null && !Site.LeftSignal.IsPermissive)
                    {
                        translated = Site.LeftSignal.Description;
                    }
                    else if (Site.RightSignal != null)
                    {
                        translated = Site.RightSignal.Description;
                    }
                }
            }
            else if (Site.TrackType == Track.Type.Interior)
            {
                translated = Site.NearestSignal;
            }

            return translated;
        }

        /// <summary>
        /// Returns "" when the switch has no linked track. Otherwise it uses the one-argument track
        /// overload.
        /// </summary>
        internal string TranslateSwitchToPhone(Switch Site)
        {
            string translated = "";
            if (Site.LinkedTrack != null)
            {
                translated = TranslateTrackToPhone(Site.LinkedTrack);
            }

            return translated;
        }
        /// <summary>
        /// Unlike the end-point overload, a boundary track only takes a non-permissive signal, left
        /// before right. If neither exists the result is "". The block-section check still comes
        /// before the type checks.
        /// </summary>
        internal string TranslateTrackToPhone(Track Site)
        {
            string translated = "";
            if (Site.IsBlockSection) // BTB
            {
                translated = Site.BlockSection.ShortDescription;
            }
            else if (Site.TrackType == Track.Type.Boundary) // Yard
            {
                if (Site.LeftSignal != null && !Site.LeftSignal.IsPermissive)
                {
                    translated = Site.LeftSignal.Description;
                }
                else if (Site.RightSignal != null && !Site.RightSignal.IsPermissive)
                {
                    translated = Site.RightSignal.Description;
                }
            }
            else if (Site.TrackType == Track.Type.Interior)
            {
                translated = Site.NearestSignal;
            }
            else if (Site.TrackType == Track.Type.SpawnPoint)
            {
                if (Site.sectionRight != null)
                {
                    translated = Site.sectionRight.ShortDescription;

                }
                else if (Site.sectionLeft != null)
                {
                    translated = Site.sectionLeft.ShortDescription;
                }

            }
            return translated;
        }
        /// <summary>
        /// Raises onConsistSpeedChange for the train, if anyone has subscribed.
        /// </summary>
        internal void TrainMoved(Consist train)
        {
            if (onConsistSpeedChange != null)
                onConsistSpeedChange(train);
        }
        /// <summary>
        /// Searches a ToArray snapshot of the consists and returns the first whose Guid equals the
        /// string, or null.
        /// </summary>
        internal Consist ConsistWithUniqueID(string guid)
        {
            Consist ret = null;
            foreach (Consist c in consistList.ToArray())
            {
                if (guid == c.Guid)
                {
                    ret = c;
                    break;
                }
            }
            return ret;
        }
        /// <summary>
        /// Pauses the clock and records the title, button text and message in SevereEnd with
        /// Enabled set. Nothing is shown in this method, and the timer stays paused.
        /// </summary>
        internal void EndSevere(string title, string button, string message)
        {
            timer.Pause();
            SevereEnd.Enabled = true;
            SevereEnd.button = button;
            SevereEnd.title = title;
            SevereEnd.message = message;
        }

        /// <summary>
        /// Shows a modal window centred on the screen that holds the panel, with the clock paused
        /// until it closes. For example, a 1920-wide screen and a 400-wide window give Left =
        /// Bounds.Left + 760.
        /// </summary>
        internal void EndWarning(string title, string button, string message)
        {
            timer.Pause();
            FeedbackWindow fw = new FeedbackWindow(title,button,message,FeedbackType.Severe);
            fw.TopMost = true;
            fw.StartPosition = FormStartPosition.Manual;
            Screen s = Screen.FromControl(panel);
            fw.Left = s.Bounds.Left + (s.Bounds.Width-fw.Width)/2;
            fw.Top = s.Bounds.Top + (s.Bounds.Height-fw.Height)/2;
            fw.ShowDialog();
            timer.Start();
        }

        /// <summary>
        /// Delegates hit testing of a canvas point to hitpoints.
        /// </summary>
        public bool IsHitPoint(Point location){
            return hitpoints.IsHitPoint(location);
        }

        /// <summary>
        /// These event accessors forward subscriptions to the matching private delegate fields.
        /// </summary>
        public event OnSimTimeChange onSimTimeChange
        {
            add { simTimeChange += value; }
            remove { simTimeChange -= value; }
        }
        public event OnHoverText onHoverText
        {
            add { hoverTextChanged += value; }
            remove { hoverTextChanged -= value; }
        }
        /// <summary>
        /// Raises hoverTextChanged with this Sim as the sender, if there are subscribers.
        /// </summary>
        protected virtual void OnHoverTxt(SimObjectHoverArgs e)
        {
            if (hoverTextChanged != null)
                hoverTextChanged(this, e);
        }
        public event OnDesignClick onDesignClick
        {
            add { designClick += value; }
            remove { designClick -= value; }
        }

        public event OnDesignMove onDesignMove
        {
            add { designMove += value; }
            remove { designMove -= value; }
        }

        public event OnDesignHover onDesignHover
        {
            add { designHover += value; }
            remove { designHover -= value; }
        }
        public event OnFlankClick onFlankClick
        {
            add { flankClick += value; }
            remove { flankClick -= value; }
        }
        public event OnViewDebug onViewDebug
        {
            add { viewDebug += value; }
            remove { viewDebug -= value; }
        }
        public event OnDespawn OnDeSpawn
        {
            add { despawn += value; }
            remove { despawn -= value; }
        }
        /// <summary>
        /// Over a hit point, the cursor becomes a hand unless a danger label or hook is being
        /// placed or removed. A hover label is then built from the object's type, and a later
        /// matching type check overwrites an earlier one.
        /// </summary>
        private void canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (hitpoints.IsHitPoint(e.Location))
            {
                if (!PlacingDangerLabel && !RemovingDangerLabel && !RemovingDangerHook && !PlacingDangerHook)
                    panel.Cursor = Cursors.Hand;

                object o = hitpoints.ObjectAt(e.Location);
                string hover = "";
                if (o is Signal)
                {
                    hover = "Signal " + (o as Signal).Description + " [Nr: "+(o as Signal).Number+"]";
                }
                if (o is Track)
                {
                    Track t = (o as Track);
                    hover = "Track " + t.FriendlyName;
                }
                if (o is Switch)
                {
                    hover = "Switch " + (o as Switch).Description;
                }
                if (o is SwitchKey)
                {
                    hover = "SwitchKey " + (o as SwitchKey).Description;
                }
                if (o is EndButton)
                {
                    hover = "Endbutton " + (o as EndButton).FriendlyName;
                }
                if (o is SwitchKey)
                {
                    hover = "SwitchKey " + (o as SwitchKey).Description;
                }
                if (o is CoopButton)
                {
                    hover = "Cooperative Button " + (o as CoopButton).ID;
                }
                // hoverText is stored with the location appended, so it differs from the bare
                // label. The event therefore fires on each move over a hit point.
                if (hover != hoverText)
                {
                    hoverText = hover + " " + e.Location.ToString();
                    OnHoverTxt(new SimObjectHoverArgs(hoverText));
                }
            }
            else
            {
                // Away from hit points, the cursor returns to default under the same danger-mode
                // condition. A non-empty hoverText is replaced by the location alone and reported.
                if (!PlacingDangerLabel && !RemovingDangerLabel && !PlacingDangerHook && !RemovingDangerHook)
                    panel.Cursor = Cursors.Default;
                if (hoverText != "")
                {
                    hoverText = e.Location.ToString();
                    OnHoverTxt(new SimObjectHoverArgs(hoverText));
                }
            }
        }


        /// <summary>
        /// Passes the canvas mouse-down to TriggerMouseDown.
        /// </summary>
        private void canvas_MouseDown(object sender, MouseEventArgs e)
        {
            TriggerMouseDown(sender, e);
        }
        /// <summary>
        /// CheckSendButton runs only while the simulation timer is not paused.
        /// </summary>
        public void TriggerMouseUp(object sender, MouseEventArgs e)
        {
            if (!timer.Paused)
            {
                CheckSendButton();
            }

        }

        /// <summary>
        /// Forwards subscriptions to magnifyCenterChanged.
        /// </summary>
        public event MagnifyCenterChanged OnMagnifyCenterChanged
        {
            add { magnifyCenterChanged += value; }
            remove { magnifyCenterChanged -= value; }
        }
        /// <summary>
        /// Forwards subscriptions to drawOccurred.
        /// </summary>
        public event DrawOccurred OnDrawOccurred
        {
            add { drawOccurred += value; }
            remove { drawOccurred -= value; }
        }
        
    }
}
