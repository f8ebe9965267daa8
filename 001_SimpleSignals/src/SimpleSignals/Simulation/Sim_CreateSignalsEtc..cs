/*
 * Builds the simulation's panel objects from comma-separated resources in rmPanel. Each Create
 * method parses one resource and turns every row into a signal, button, track or section. It
 * subscribes the Sim's handlers to that object's events and, for clickable objects, records a
 * screen rectangle in hitpoints. Cross-references are resolved by name, so signals must exist
 * before tracks, and tracks before announce buttons, mirrors and sections. The Link methods then
 * join tracks to switches and sections, and couple switches in pairs. The Init methods reset and
 * redraw switches and switch keys, load the sound manager, and fill a position-keyed dictionary of
 * staff names from XML.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using Common.Wrappers;
using System.Resources;
using SimpleSignals.UI.Buttons;
using Common.Parsing;
using System.Xml;
using Common.Helpers;
using SimpleSignals.UI;
using SimpleSignals;

namespace SimpleSignals.Simulation
{
    public partial class Sim
    {
        /// <summary>
        /// Reads one row per signal from the "signalbuttons" resource. Columns 0 to 3 give id,
        /// location and type, and columns 4 and 10 are integer flags where any nonzero value means
        /// true. Column 8 is the flashing flag, column 9 heavy-signal text and column 11 the
        /// permissive track list; the rest are passed to the constructor. The two side tables are
        /// filled only for rows that use those columns.
        /// </summary>
        private void CreateSignals()
        {

            // Both side tables are keyed by the Signal instance and rebuilt on every call, so data
            // from an earlier load does not carry over.
            permissiveTrackData = new Dictionary<Signal, string[]>();
            heavySignalData = new Dictionary<Signal, string>();

            if (debug && console != null)
                console.Write("Creating Signals...", Common.Debug.Severity.Information);

            // activeSignals starts empty here; nothing in this method adds to it.
            activeSignals = new List<Signal>();
            signals = new List<Signal>();

            // Each inner list is one row of fields. The indexing below needs every row to reach at
            // least column 17, otherwise an index exception ends the whole load.
            List<List<string>> all = Parser.ParseCommaSeparatedResource((string)rmPanel.GetObject("signalbuttons"));
            char[] cquote = new char[] { '"' };

            // Size.Empty means "not measured yet". The first signal's bitmap sets it, and every
            // later signal reuses that size for its hit rectangle.
            Size signalSize = Size.Empty;

            for (int i = 0; i < all.Count; i++)
            {
                List<string> s = all[i];
                // Only a field that trims to exactly "1" counts as flashing; "0", an empty field
                // or any other text gives false.
                bool flashing = ((s[8].Trim() == "1") ? true : false);
                bool MPAHold_ = false;
                // Column 17 maps inversely: the value 1 gives MPAHold_ false, and any other
                // number, such as 0 or 2, gives true.
                int MPAHold = Convert.ToInt32(s[17]);
                if (MPAHold == 1)
                {
                    MPAHold_ = false;
                }
                else
                {
                    MPAHold_ = true;
                }

                // Convert.ToInt32 throws FormatException on a non-numeric field, and
                // Convert.ToBoolean of an int is true for any nonzero value. Column 6 has its
                // quotes trimmed before conversion, so a field such as "2" still parses.
                Signal signal = new Signal(Convert.ToInt32(s[0]),
                    new Point(Convert.ToInt32(s[1]), Convert.ToInt32(s[2])),
                    (Signal.SignalType)Convert.ToInt32(s[3]),
                    Convert.ToBoolean(Convert.ToInt32(s[4])),
                     MPAHold_,
                    s[5].Trim(cquote),
                    (SimpleSignals.UI.DangerLabel.OrientationType)Convert.ToInt32(s[6].Trim(cquote)),
                    Convert.ToDouble(s[7]),
                    flashing, rmSystem, soundTree,
                    Convert.ToInt32(s[12]),
                    Convert.ToInt32(s[13]),
                    Convert.ToInt32(s[14]),
                    Convert.ToInt32(s[MAXFAILUREOFFSET]),
                    Convert.ToInt32(s[16]));

                // Quotes are stripped before the length test, so a field holding only a pair of
                // quotes counts as no heavy-signal data.
                string heavy = s[9].Trim(cquote);
                if (heavy.Length > 0)
                {
                    heavySignalData.Add(signal, heavy);
                }

                // The permissive track list is split on underscores with empty entries kept. For
                // example, A_B gives two names, while an empty field gives one empty string.
                signal.IsPermissive = Convert.ToBoolean(Convert.ToInt32(s[10]));
                if (signal.IsPermissive)
                {
                    char[] underline = new char[] { '_' };
                    string[] tracks_ = s[11].Trim(cquote).Split(underline);
                    permissiveTrackData.Add(signal, tracks_);
                }
                // All handlers are attached before Warning may be called below, so any event that
                // call raises already reaches the simulation.
                signal.OnPress += new OnPress(signal_OnPress);
                signal.OnPull += new OnPull(signal_OnPull);
                signal.OnTurnDown += new OnTurnDown(signal_OnTurnDown);
                signal.OnTurnUp += new OnTurnUp(signal_OnTurnUp);
                signal.OnTurnNormal += new OnTurnNormal(signal_OnTurnNormal);
                signal.OnProceed += new OnProceed(signal_OnProceed);
                signal.OnTurnDownProceed += new OnTurnDownProceed(signal_OnTurnDownProceed);
                signal.OnTurnUpProceed += new OnTurnUpProceed(signal_OnTurnUpProceed);
                signal.OnNormal += new OnNormal(signal_OnNormal);
                signal.OnTurnDownNormal += new OnNormalDown(signal_OnTurnDownNormal);
                signal.OnTurnUpNormal += new OnNormalUp(signal_OnTurnUpNormal);
                signal.OnActivated += new OnActivated(signal_OnActivated);
                signal.onWarningChange += new OnWarningChange(signal_onWarningChange);
                signal.onDeserializeSignal += new OnDeserializeSignal(signal_onDeserializeSignal);
                signals.Add(signal);
                // Back reference that lets the signal reach its owning simulation.
                signal.simulation = this;

                if (signalSize.IsEmpty)
                {
                    // The bitmap key is "Signal", the type number and the aspect name, resolved
                    // through startButtonTree. The bitmap is disposed as soon as its size is read
                    // because only the size is kept.
                    object[] tn = new Object[] { "Signal", new Int((int)signal.Type), signal.SignalAspect.ToString() };
                    Bitmap qq = (Bitmap)rmSystem.GetObject(startButtonTree.GetString(tn));
                    signalSize = qq.Size;
                    qq.Dispose();
                }
                // Maps a click inside this rectangle at the signal's location back to this signal
                // object.
                hitpoints.Add(new Rectangle(signal.Location, signalSize), signal);

                // With no scenario loaded, no warnings are applied. With one, a signal whose
                // Description is in the scenario's start-button danger list starts with Warning()
                // called.
                if (Scenario != null)
                {
                    if (Scenario.dangerLabels.startbuttons.Contains(signal.Description))
                    {
                        signal.Warning();
                    }
                }
            }
        }

        /// <summary>
        /// Builds coop buttons from the "coopbuttons" resource. Columns 0 and 1 are the location,
        /// and column 2 is a resource name trimmed of whitespace only, so any quotes in it are
        /// kept.
        /// </summary>
        private void CreateCoopButtons()
        {

            if (debug && console != null)
                console.Write("Creating Coop Buttons...", Common.Debug.Severity.Information);

            coopButtons = new List<CoopButton>();

            List<List<string>> all = Parser.ParseCommaSeparatedResource((string)rmPanel.GetObject("coopbuttons"));

            Size buttonSize = Size.Empty;

            foreach (List<string> s in all)
            {
                string res = s[2].Trim();
                int x = Convert.ToInt32(s[0]);
                int y = Convert.ToInt32(s[1]);

                CoopButton button = new CoopButton(res, new Point(x, y), this);
                button.onChange += new CoopButtonChange(coopButtonChange);

                // Measured once, from the first button's current ButtonState bitmap, and reused
                // for every coop button's hit rectangle.
                if (buttonSize.IsEmpty)
                {
                    object[] coopButtonLoader = new object[] { "CoopButton", button.ButtonState.ToString() };
                    Bitmap asd = (Bitmap)rmSystem.GetObject(coopButtonTree.GetString(coopButtonLoader));
                    buttonSize = asd.Size;
                    asd.Dispose();
                }
                hitpoints.Add(new Rectangle(button.Location, buttonSize), button);
                coopButtons.Add(button);
            }
        }

        /// <summary>
        /// Builds end buttons from "endbuttons". Each button gets a key equal to its row position
        /// (0, 1, 2, ...), and column 3 holds a code that picks its type and direction in the
        /// switch below. Column 0 is never read.
        /// </summary>
        private void CreateEndButtons()
        {
            if (debug && console != null)
                console.Write("Creating End Buttons...", Common.Debug.Severity.Information);

            endbuttons = new List<EndButton>();

            List<List<string>> all = Parser.ParseCommaSeparatedResource((string)rmPanel.GetObject("endbuttons"));

            char[] cquote = new char[] { '"' };

            Size buttonSize = Size.Empty;

            // Counts rows, so keys stay unique and contiguous even if two rows share a name.
            int key = 0;
            foreach (List<string> s in all)
            {
                EndButton button = new EndButton(key, s[5].Trim(cquote),
                    new Point(Convert.ToInt32(s[1]), Convert.ToInt32(s[2])),
                    Convert.ToBoolean(Convert.ToInt32(s[4])),
                    (SimpleSignals.UI.DangerLabel.OrientationType)Convert.ToInt32(s[6]),
                    rmSystem, soundTree);
                key++;
                // Attached straight after construction, before the danger labels and hooks are
                // added at the end of the loop.
                button.onWarningChange += new OnEndButtonWarningChange(endbutton_onWarningChange);

                // Codes 0-5 select the black variants and codes 100-114 the blue, red and angled
                // ones. For example, code 3 gives BlackDown facing Left and code 112 gives
                // BlueUp60 facing Right. A code not listed leaves whatever type and direction the
                // constructor set.
                switch (Convert.ToInt32(s[3]))
                {
                    case 0:
                        button.ButtonType = EndButton.Type.Black;
                        button.direction = EndButton.Direction.Left;
                        break;
                    case 1:
                        button.ButtonType = EndButton.Type.Black;
                        button.direction = EndButton.Direction.Right;
                        break;
                    case 2:
                        button.ButtonType = EndButton.Type.BlackDown;
                        button.direction = EndButton.Direction.Right;
                        break;
                    case 3:
                        button.ButtonType = EndButton.Type.BlackDown;
                        button.direction = EndButton.Direction.Left;
                        break;
                    case 4:
                        button.ButtonType = EndButton.Type.BlackUp;
                        button.direction = EndButton.Direction.Left;
                        break;
                    case 5:
                        button.ButtonType = EndButton.Type.BlackUp;
                        button.direction = EndButton.Direction.Right;
                        break;
                    case 100:
                        button.ButtonType = EndButton.Type.Blue;
                        button.direction = EndButton.Direction.Left;
                        break;
                    case 101:
                        button.ButtonType = EndButton.Type.Blue;
                        button.direction = EndButton.Direction.Right;
                        break;
                    case 102:
                        button.ButtonType = EndButton.Type.Red;
                        button.direction = EndButton.Direction.Left;
                        break;
                    case 103:
                        button.ButtonType = EndButton.Type.BlueUp;
                        button.direction = EndButton.Direction.Left;
                        break;
                    case 104:
                        button.ButtonType = EndButton.Type.RedUp;
                        button.direction = EndButton.Direction.Left;
                        break;
                    case 105:
                        button.ButtonType = EndButton.Type.RedDown;
                        button.direction = EndButton.Direction.Right;
                        break;
                    case 106:
                        button.ButtonType = EndButton.Type.Red;
                        button.direction = EndButton.Direction.Right;
                        break;
                    case 107:
                        button.ButtonType = EndButton.Type.BlackVertDown;
                        button.direction = EndButton.Direction.Right;
                        break;
                    case 108:
                        button.ButtonType = EndButton.Type.BlackVertDown;
                        button.direction = EndButton.Direction.Left;
                        break;
                    case 109:
                        button.ButtonType = EndButton.Type.BlueVertDown;
                        button.direction = EndButton.Direction.Right;
                        break;
                    case 110:
                        button.ButtonType = EndButton.Type.BlueVertDown;
                        button.direction = EndButton.Direction.Left;
                        break;
                    case 111:
                        button.ButtonType = EndButton.Type.BlueUp60;
                        button.direction = EndButton.Direction.Left;
                        break;
                    case 112:
                        button.ButtonType = EndButton.Type.BlueUp60;
                        button.direction = EndButton.Direction.Right;
                        break;
                    case 113:
                        button.ButtonType = EndButton.Type.BlueDown60;
                        button.direction = EndButton.Direction.Right;
                        break;
                    case 114:
                        button.ButtonType = EndButton.Type.BlueDown60;
                        button.direction = EndButton.Direction.Left;
                        break;
                }
                button.onPress += new OnEndButtonPress(endbutton_onPress);
                button.onPressPrevent += new OnEndButtonPressPrevent(endbutton_onPressPrevent);

                endbuttons.Add(button);

                // The measuring key uses the first button's direction and type after the switch
                // has set them. Moving this block above the switch would measure with the
                // constructor's values instead.
                if (buttonSize.IsEmpty)
                {
                    object[] eb = new object[] { "EndButton", new Int((int)button.direction), button.ButtonType.ToString() };
                    Bitmap qq = (Bitmap)rmSystem.GetObject(endButtonTree.GetString(eb));
                    buttonSize = qq.Size;
                    qq.Dispose();
                }
                hitpoints.Add(new Rectangle(button.Location, buttonSize), button);

                // Label and hook are checked independently by FriendlyName, so one button can get
                // both, either or neither.
                if (Scenario != null)
                {
                    if (Scenario.dangerLabels.endButtonLabels.Contains(button.FriendlyName))
                    {
                        button.AddDangerLabel();
                    }
                    if (Scenario.dangerLabels.endButtonHooks.Contains(button.FriendlyName))
                    {
                        button.AddDangerHook();
                    }
                }
            }
        }

        /// <summary>
        /// Builds send buttons from "sendbuttons". Columns 0-1 give the location, and column 2 is
        /// an underscore-separated track list, split with empty entries kept.
        /// </summary>
        private void CreateSendButtons()
        {
            if (debug && console != null)
                console.Write("Creating Send Buttons...", Common.Debug.Severity.Information);

            sendbuttons = new List<SendButton>();

            List<List<string>> all = Parser.ParseCommaSeparatedResource((string)rmPanel.GetObject("sendbuttons"));

            char[] cquote = new char[] { '"' };

            Size buttonSize = Size.Empty;
            foreach (List<string> s in all)
            {
                string tracks_ = s[2].Trim(cquote);
                char[] underline = new char[] { '_' };
                string[] tracks = tracks_.Split(underline);

                SendButton button = new SendButton(new Point(Convert.ToInt32(s[0]), Convert.ToInt32(s[1])), tracks, rmSystem, soundTree);
                button.OnDown += new SendButtonDown(sendbutton_OnDown);
                button.OnUp += new SendButtonUp(sendbutton_OnUp);

                sendbuttons.Add(button);

                // Measured once, from the first button's state bitmap via sendButtonTree.
                if (buttonSize.IsEmpty)
                {
                    object[] eb = new Object[] { "SendButton", button.state.ToString() };
                    Bitmap qq = (Bitmap)rmSystem.GetObject(sendButtonTree.GetString(eb));
                    buttonSize = qq.Size;
                    qq.Dispose();
                }
                hitpoints.Add(new Rectangle(button.Location, buttonSize), button);
            }
        }

        /// <summary>
        /// Builds announce buttons from "announcebuttons". Columns 2 and 5 are track descriptions
        /// and column 4 is a signal name, resolved through TrackByDescription and SignalByName, so
        /// tracks and signals must already be built. Column 3 is cast to Direction.
        /// </summary>
        private void CreateAnnounceButtons()
        {
            if (debug && console != null)
                console.Write("Creating Announcement Buttons...", Common.Debug.Severity.Information);

            announcebuttons = new List<AnnounceButton>();

            List<List<string>> all = Parser.ParseCommaSeparatedResource((string)rmPanel.GetObject("announcebuttons"));

            char[] cquote = new char[] { '"' };

            Size buttonSize = Size.Empty;
            foreach (List<string> s in all)
            {
                Point location = new Point(Convert.ToInt32(s[0]), Convert.ToInt32(s[1]));
                int direction_ = Convert.ToInt32(s[3]);

                AnnounceButton button = new AnnounceButton(location, (Direction)direction_, TrackByDescription(s[2].Trim(cquote)), SignalByName(s[4].Trim(cquote)), TrackByDescription(s[5].Trim(cquote)));
                announcebuttons.Add(button);
                button.onStateChange += new AnnounceButton.OnAnnounceButtonStateChange(announcebutton_onStateChange);

                // Measured once, from the first button's State bitmap looked up in announceTree.
                if (buttonSize.IsEmpty)
                {
                    object[] eb = new object[] { "AnnounceButton", button.State.ToString() };
                    Bitmap qq = (Bitmap)rmSystem.GetObject(announceTree.GetString(eb));
                    buttonSize = qq.Size;
                    qq.Dispose();
                }
                hitpoints.Add(new Rectangle(button.Location, buttonSize), button);
            }
        }

        /// <summary>
        /// Adds mirror entries to existing tracks from the "mirrors" resource. Each row is a track
        /// description followed by repeating triples of mirror type, x and y, so a row of 7 fields
        /// gives two mirrors.
        /// </summary>
        private void CreateMirrors()
        {
            string key = "";
            char[] cquote = new char[] { '"' };
            // Any exception, such as an incomplete triple or a non-numeric field, is swallowed.
            // Mirrors added before it stay, and all later rows are skipped.
            try
            {
                key = (string)rmPanel.GetObject("mirrors");
                List<List<string>> all = Parser.ParseCommaSeparatedResource(key);

                foreach (List<string> s in all)
                {
                    string description = s[0].Trim(cquote);
                    for (int j = 1; j < s.Count; j += 3)
                    {
                        Track.MirrorType type = (Track.MirrorType)Convert.ToInt32(s[j]);
                        int x = Convert.ToInt32(s[j + 1]);
                        int y = Convert.ToInt32(s[j + 2]);

                        // A description that matches no track is ignored for that triple.
                        Track track = TrackByDescription(description);
                        if (track != null)
                            track.AddMirror(type, x, y);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds tracks from "tracks" and indexes them by Description in trackHashed. Signal names
        /// in columns 5 and 6 are resolved with SignalByName, so CreateSignals must run first. Each
        /// resolved signal gets this track as its StartTrack.
        /// </summary>
        private void CreateTracks()
        {

            trackHashed = new Hashtable();

            // These static fields are shared by every Track and are set before any track is
            // constructed.
            Track.simTimer = timer;
            Track.soundTree = soundTree;
            Track.rm = rmPanel;

            if (debug && console != null)
                console.Write("Creating Tracks...", Common.Debug.Severity.Information);

            // Prefixes marking names in columns 5 and 6 that are not signals but references to a
            // block section or a stack.
            string blockStart = "BLOCK_";
            string stackStart = "STACK_";

            tracks = new List<Track>();
            List<List<string>> all = Parser.ParseCommaSeparatedResource((string)rmPanel.GetObject("tracks"));
            char[] cquote = new char[] { '"' };
            foreach (List<string> s in all)
            {
                char[] slash = new char[] { '_' };
                // Split with empty entries removed, so A__B gives A and B, and an empty field
                // gives an empty array. The result is passed to the Track constructor.
                string[] linked = s[8].Trim(cquote).Split(slash, StringSplitOptions.RemoveEmptyEntries);

                Signal left = SignalByName(s[5].Trim(cquote));
                Signal right = SignalByName(s[6].Trim(cquote));

                Track track = new Track(new Point(Convert.ToInt32(s[0]), Convert.ToInt32(s[1])),
                    (Track.Type)Convert.ToInt32(s[2]), Convert.ToInt32(s[3]), Convert.ToInt32(s[4]),
                    left, right, s[7].Trim(cquote),
                    linked, null, (Direction)Convert.ToInt32(s[10]), s[13].Trim(cquote), s[14].Trim(cquote));

                // If a signal is named on several rows, the last such row decides its StartTrack.
                if (left != null)
                {
                    left.StartTrack = track;
                }

                if (right != null)
                {
                    right.StartTrack = track;
                }

                track.NearestSignal = s[11].Trim(cquote);

                track.FriendlyName = s[12].Trim(cquote);

                // Wrong-line code: 1 marks the track itself, -1 marks it as a neighbour, and any
                // other value marks neither. The two flags are never both true.
                int wwl = Convert.ToInt32(s[MAXFAILUREOFFSET].Trim(cquote));
                if (wwl == 1)
                {
                    track.IsWrongLine = true;
                    track.IsWrongLineNeighbour = false;
                }
                else if (wwl == -1)
                {
                    track.IsWrongLine = false;
                    track.IsWrongLineNeighbour = true;
                }
                else
                {
                    track.IsWrongLine = false;
                    track.IsWrongLineNeighbour = false;
                }

                tracks.Add(track);

                // Hashtable.Add throws ArgumentException on a duplicate key, so every track
                // description in the resource must be unique.
                trackHashed.Add(track.Description, track);

                track.OnDeoccupy += new OnTrackOccupy(track_OnDeoccupy);
                track.OnOccupy += new OnTrackOccupy(track_OnOccupy);

                track.simulation = this;

                track.FoulPartnerString = s[16].Trim(cquote);
                // A block or stack name is recorded only when the column did not resolve to a
                // signal and begins with the prefix. A name matching neither prefix leaves these
                // fields unchanged.
                if (right == null && s[6].Trim(cquote).StartsWith(blockStart))
                {
                    track.blockRight = s[6].Trim(cquote);
                }
                if (left == null && s[5].Trim(cquote).StartsWith(blockStart))
                {
                    track.blockLeft = s[5].Trim(cquote);
                }
                if (right == null && s[6].Trim(cquote).StartsWith(stackStart))
                {
                    track.stackRight = s[6].Trim(cquote);
                }
                if (left == null && s[5].Trim(cquote).StartsWith(stackStart))
                {
                    track.stackLeft = s[5].Trim(cquote);
                }
            }
        }

        /// <summary>
        /// Builds automatic block sections from "sections". Tracks in columns 5 and 7 are looked up
        /// by description, so tracks must exist first. Every section has its left and right lights
        /// drawn as it is created, but only Master sections get a clickable rectangle.
        /// </summary>
        private void CreateSections()
        {
            // Set once the master button size has been measured, so the bitmap is loaded at most
            // once per call.
            bool masterButton = false;

            Size buttonSize = Size.Empty;

            if (debug && console != null)
                console.Write("Creating Automatic Block Sections...", Common.Debug.Severity.Information);

            sections = new List<Section>();

            List<List<string>> all = Parser.ParseCommaSeparatedResource((string)rmPanel.GetObject("sections"));
            char[] cquote = new char[] { '"' };
            foreach (List<string> s in all)
            {
                Section.Type type = Section.Type.Passive;
                int type_ = Convert.ToInt32(s[0]);
                Section.CallForTrains call = (Section.CallForTrains)Convert.ToInt32(s[19]);
                // Type code 4 is folded into 3: a row with 4 builds the same Section.Type as a row
                // with 3. Other codes are cast directly.
                if (type_ == 4)
                {
                    type_ = 3;
                    type = (Section.Type)type_;
                }
                else
                {
                    type = (Section.Type)type_;
                }
                int symmetry_ = Convert.ToInt32(s[4]);
                // Symmetry code 4 is treated as 0; other values are cast unchanged.
                if (symmetry_ == 4)
                {
                    symmetry_ = 0;
                }
                Section section = new Section(type, Convert.ToInt32(s[1]), Convert.ToInt32(s[2]), Convert.ToInt32(s[3]),
                    (Section.Symmetry)symmetry_,
                    TrackByDescription(s[5].Trim(cquote)), s[6].Trim(cquote), TrackByDescription(s[7].Trim(cquote)), s[8].Trim(cquote), s[9].Trim(cquote),
                        new Point(Convert.ToInt32(s[10]), Convert.ToInt32(s[11])),
                        new Point(Convert.ToInt32(s[12]), Convert.ToInt32(s[13])),
                        new Point(Convert.ToInt32(s[14]), Convert.ToInt32(s[MAXFAILUREOFFSET])), new Point(Convert.ToInt32(s[16]), Convert.ToInt32(s[17])),
                    (Direction)Convert.ToInt32(s[18]), new OnMasterButtonChange(section_onMasterButtonChange),
                    this);

                section.CallInForTrains = call;

                section.onSectionDirectionLeftChange += new OnSectionDirectionLeftChange(section_onSectionDirectionLeftChange);
                section.onSectionDirectionRightChange += new OnSectionDirectionRightChange(section_onSectionDirectionRightChange);

                section.onSectionOccupy += new OnSectionOccupy(section_onSectionOccupy);
                section.onSectionDeoccupy += new OnSectionDeoccupy(section_onSectionDeoccupy);
                section.onMasterSound += new OnMasterSound(section_onMasterSound);

                // Every section receives the same commSystem instance.
                section.commsystem = commSystem;

                sections.Add(section);

                // The size comes from the SectionLight Left Unlocked bitmap and is reused for all
                // master sections, whatever their own state.
                if (section.SectionType == Section.Type.Master)
                {
                    if (!masterButton)
                    {
                        object[] masterSectionLightButtonLoader = new object[] { "SectionLight", "Left", "Unlocked" };
                        Bitmap qq = (Bitmap)rmSystem.GetObject(sectionLightTree.GetString(masterSectionLightButtonLoader));
                        buttonSize = qq.Size;
                        qq.Dispose();
                        masterButton = true;
                    }
                    hitpoints.Add(new Rectangle(section.ButtonLocation, buttonSize), section);
                }

                DrawSectionLightLeft(section);
                DrawSectionLightRight(section);
            }
        }

        /// <summary>
        /// Loads staff names from the "staffnames" XML resource. LoadXml throws on malformed text,
        /// and a Name element without a first or last attribute makes the attribute lookup null, so
        /// reading Value throws. Keys run 0, 1, 2 in document order.
        /// </summary>
        private void LoadStaffNames()
        {
            staffNames = new Dictionary<int, StaffName>();
            XmlDocument xmlDoc = new XmlDocument();
            string xml = rmPanel.GetString("staffnames");

            xmlDoc.LoadXml(xml);
            XmlNodeList list = xmlDoc.GetElementsByTagName("Name");
            int x = 0;
            StaffName name;
            foreach (XmlNode s in list)
            {
                name = new StaffName(s.Attributes["first"].Value, s.Attributes["last"].Value);
                staffNames.Add(x, name);
                x++;
            }
        }

        /// <summary>
        /// Gets a random name from the list of staff names. Utilises a random number to get the key in the dictionnary to get the name.
        /// </summary>
        public StaffName RandomName
        {
            get
            {
                // The key is drawn from RandomProvider.Next with bounds 0 and Count - 1; keys are
                // the contiguous integers set in LoadStaffNames.
                return staffNames[RandomProvider.Next(0, staffNames.Count - 1)];
            }
        }

        /// <summary>
        /// Resets every switch that is not forcedLocked to Normal, in both commanded and real-life
        /// state. It then draws every switch, locked ones included, with a key built from type,
        /// current state and LockedString.
        /// </summary>
        private void InitSwitches()
        {
            Object[] c;

            foreach (Switch s in switches)
            {
                if (!s.forcedLocked)
                {
                    // Both state writes happen while Events is false. Events is then set to true
                    // regardless of its earlier value.
                    s.Events = false;
                    s.CommandedState = Switch.State.Normal;
                    s.SwitchStateRealLife = Switch.State.Normal;
                    s.Events = true;
                }

                c = new Object[] { "Switch", new Int((int)s.Type), s.SwitchState.ToString(), s.LockedString };
                FastDraw(c, s.Location, switchTree);
            }
        }

        /// <summary>
        /// Puts every switch key into Neutral with Events off during the write, then draws it with
        /// a Danger or NoDanger variant according to its Danger flag.
        /// </summary>
        private void InitSwitchKeys()
        {
            object[] sk;

            foreach (SwitchKey sw in switchKeys)
            {

                sw.Events = false;
                sw.State = SwitchKeyState.Neutral;
                sw.Events = true;

                sk = new Object[] { "SwitchKey", sw.State.ToString(), ((sw.Danger) ? "Danger" : "NoDanger") };
                FastDraw(sk, sw.Location, switchKeyTree);
            }
        }

        /// <summary>
        /// Creates the SoundManager bound to the panel's window handle and registers each named
        /// sound it may later play.
        /// </summary>
        private void InitSounds()
        {
            Guid sdx;

            // Any failure, such as a missing SOUNDDEVICE entry or a value that is not a Guid,
            // falls back to the constructor that takes no device id.
            try
            {
                sdx = (Guid)Settings["SOUNDDEVICE"];
                soundManager =
                    new SoundManager(panel.Handle, sdx);
            }
            catch
            {
                IntPtr whoAmI = panel.Handle;
                soundManager =
                    new SoundManager(whoAmI);
            }
            // VOLUME and SOUNDS have no fallback; SOUNDS true means not muted.
            soundManager.Volume = (int)Settings["VOLUME"];
            soundManager.Mute = !(bool)Settings["SOUNDS"];
            // Both coordinates are read as strings from the panel resource and must parse as
            // integers.
            soundManager.ObserverLocation = new Point(Convert.ToInt32(rmPanel.GetString("DispatcherLocationX")), Convert.ToInt32(rmPanel.GetString("DispatcherLocationY")));

            System.IO.Stream st;

            // Per-object sounds come from the first element of each list, so all switches share
            // one switch sound. An empty list skips its sounds. Each stream is copied to a temp
            // file, the path passes through ForDeletion before registration, and the stream is
            // then disposed.
            if (switches.Count > 0)
            {
                st = switches[0].SwitchSound;
                soundManager.AddFile("switch", ForDeletion(TempFile.WriteFile(st)));
                st.Dispose();
            }

            if (switchKeys.Count > 0)
            {
                st = switchKeys[0].SwitchKeyNeutral;
                soundManager.AddFile("SwitchKeyNeutral", ForDeletion(TempFile.WriteFile(st)));
                st.Dispose();
                st = switchKeys[0].SwitchKeyNonNeutral;
                soundManager.AddFile("SwitchKeyNonNeutral", ForDeletion(TempFile.WriteFile(st)));
                st.Dispose();
            }

            if (signals.Count > 0)
            {
                st = signals[0].PressSound;
                soundManager.AddFile("SignalPress", ForDeletion(TempFile.WriteFile(st)));
                st.Dispose();
                st = signals[0].PullSound;
                soundManager.AddFile("SignalPull", ForDeletion(TempFile.WriteFile(st)));
                st.Dispose();
                st = signals[0].TurnedDownSound;
                soundManager.AddFile("SignalTurnedDown", ForDeletion(TempFile.WriteFile(st)));
                st.Dispose();
                st = signals[0].TurnedMiddleSound;
                soundManager.AddFile("SignalTurnedMiddle", ForDeletion(TempFile.WriteFile(st)));
                st.Dispose();
                st = signals[0].TurnedUpSound;
                soundManager.AddFile("SignalTurnedUp", ForDeletion(TempFile.WriteFile(st)));
                st.Dispose();
            }

            if (endbuttons.Count > 0)
            {
                st = endbuttons[0].PressSound;
                soundManager.AddFile("EndButtonPressed", ForDeletion(TempFile.WriteFile(st)));
                st.Dispose();
            }

            // These four sounds are unguarded, so a missing entry throws out of InitSounds. Each
            // sound after them sits in its own try, so a missing file skips only that sound.
            object[] sectionSoundLoader = new object[] { "Sound", "SectionButton" };
            st = rmSystem.GetStream(soundTree.GetString(sectionSoundLoader));
            soundManager.AddFile("masterButton", ForDeletion(TempFile.WriteFile(st)));

            object[] announceSoundLoader = new object[] { "Sound", "AnnounceButton" };
            st = rmSystem.GetStream(soundTree.GetString(announceSoundLoader));
            soundManager.AddFile("AnnounceButton", ForDeletion(TempFile.WriteFile(st)));

            object[] callSoundLoader = new object[] { "Sound", "Call" };
            st = rmSystem.GetStream(soundTree.GetString(callSoundLoader));
            soundManager.AddFile("Call", ForDeletion(TempFile.WriteFile(st)));

            object[] ringSoundLoader = new object[] { "Sound", "Ring" };
            st = rmSystem.GetStream(soundTree.GetString(ringSoundLoader));
            soundManager.AddFile("Ring", ForDeletion(TempFile.WriteFile(st)));

            try
            {
                object[] catenarySwitchOpenLoader = new object[] { "Sound", "CatenarySwitch", "Off" };
                st = rmSystem.GetStream(soundTree.GetString(catenarySwitchOpenLoader));
                soundManager.AddFile("CatenarySwitchOpen", ForDeletion(TempFile.WriteFile(st)));
            }
            catch
            {
                //Missing sound file.
            }

            try
            {
                object[] catenarySwitchCloseLoader = new object[] { "Sound", "CatenarySwitch", "On" };
                st = rmSystem.GetStream(soundTree.GetString(catenarySwitchCloseLoader));
                soundManager.AddFile("CatenarySwitchClose", ForDeletion(TempFile.WriteFile(st)));
            }
            catch
            {
                //Missing sound file.
            }

            try
            {
                object[] catenarySwitchTripLoader = new object[] { "Sound", "CatenarySwitch", "Trip" };
                st = rmSystem.GetStream(soundTree.GetString(catenarySwitchTripLoader));
                soundManager.AddFile("CatenarySwitchTrip", ForDeletion(TempFile.WriteFile(st)));
            }
            catch
            {
                //Missing sound file.
            }

            try
            {
                object[] SignalDimmerLoader = new object[] { "Sound", "SignalDimmer" };
                st = rmSystem.GetStream(soundTree.GetString(SignalDimmerLoader));
                soundManager.AddFile("SignalDimmer", ForDeletion(TempFile.WriteFile(st)));
            }
            catch
            {
                //Missing sound file.
            }
            
            try
            {
                object[] steamwhistleLoader = new object[] { "Sound", "Steam", "Whistle" };
                st = rmSystem.GetStream(soundTree.GetString(steamwhistleLoader));
                soundManager.AddFile("steamwhistle", ForDeletion(TempFile.WriteFile(st)));
            }
            catch
            {
                //Missing sound file.
            }

            try
            {
                object[] genericbuttonLoader = new object[] { "Sound", "GenericButton" };
                st = rmSystem.GetStream(soundTree.GetString(genericbuttonLoader));
                soundManager.AddFile("genericbutton", ForDeletion(TempFile.WriteFile(st)));
            }
            catch
            {
                //Missing sound file.
            }

            try
            {
                object[] genericbeepLoader = new object[] { "Sound", "GenericBeep" };
                st = rmSystem.GetStream(soundTree.GetString(genericbeepLoader));
                soundManager.AddFile("genericbeep", ForDeletion(TempFile.WriteFile(st)));
            }
            catch
            {
                //Missing sound file.
            }
                        
            try
            {
                object[] altringLoader = new object[] { "Sound", "AltRing" };
                st = rmSystem.GetStream(soundTree.GetString(altringLoader));
                soundManager.AddFile("altring", ForDeletion(TempFile.WriteFile(st)));
            }
            catch
            {
                //Missing sound file.
            }
            
        }
        /// <summary>
        /// Joins each track to the switches named in its linksToSwitches both ways: the track adds
        /// the switch, and the switch's LinkedTrack points back. If several tracks name one switch,
        /// the last track processed keeps LinkedTrack.
        /// </summary>
        private void LinkSwitchesToTracks()
        {
            Switch sw;

            foreach (Track t in tracks)
            {
                if (t.linksToSwitches != null)
                {
                    foreach (string swtrack in t.linksToSwitches)
                    {
                        sw = SwitchByName(swtrack);
                        t.AddLinkedSwitch(sw);
                        sw.LinkedTrack = t;
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the block names recorded in CreateTracks into section references, so
        /// CreateSections must already have run.
        /// </summary>
        private void LinkTracksToSections()
        {
            for (int x = 0; x < tracks.Count; x++)
            {
                if (tracks[x].blockLeft.Length > 0)
                {
                    tracks[x].sectionLeft = SectionWithID(tracks[x].blockLeft);
                }
                if (tracks[x].blockRight.Length > 0)
                {
                    tracks[x].sectionRight = SectionWithID(tracks[x].blockRight);
                }
            }
        }

        /// <summary>
        /// Couples switches in pairs. When switch A has no partner, the partner named by its
        /// CoupledString is looked up and both links are set. When the loop later reaches B, its
        /// CoupledWith is already A, so no second lookup happens. A switch still without a partner
        /// is logged as a warning in debug mode.
        /// </summary>
        private void LinkSwitchesToSwitches()
        {
            if (debug)
                console.Write("Linking switches to switches...", Common.Debug.Severity.Information);
            for (int i = 0; i < switches.Count; i++)
            {
                if (switches[i].CoupledWith == null)
                {
                    switches[i].CoupledWith = Linking.SwitchWithName(switches, switches[i].CoupledString);
                    if (switches[i].CoupledWith != null)
                        (switches[i].CoupledWith).CoupledWith = switches[i];
                }
                if (switches[i].CoupledWith == null && debug)
                {
                    console.Write("Switch " + switches[i].Description + " is not coupled.", Common.Debug.Severity.Warning);
                }
            }
        }
    }
}
