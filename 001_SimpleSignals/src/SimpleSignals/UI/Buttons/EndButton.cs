/*
 * Models one end button: it stores its number, description, location and type, and turns Press
 * into one of two events depending on canPress. It also keeps an optional danger label and danger
 * hook, each either present or null. Adding or removing one first raises onWarningChange through
 * DrawLabelAndHook, then onWarningChangeInfo with the kind of change. Save writes a record only
 * for buttons carrying a label or hook, and Load rebuilds them from that record. The press sound
 * and the label and hook positions are looked up in the XMLTree instances passed in, with the
 * sound read through the ResourceManager.
 */
using System;
using System.Drawing;
using System.IO;
using System.Resources;
using Common.Helpers;
using SimpleSignals.Serialization;

namespace SimpleSignals.UI.Buttons
{
    public class EndButton
    {
        private DangerLabel label;
        private DangerLabel hook;
        private DangerLabel.OrientationType labelOrientation;
        private Point location;
        private string description;
        /// <summary>
        /// Backs ButtonType and is read by DarkTerritoryType. Until assigned it holds the default
        /// Blue, which is in the dark-territory list, so a fresh button reports DarkTerritoryType
        /// as true.
        /// </summary>
        public EndButton.Type type;
        public EndButton.Direction direction;
        private bool canPress;
        private bool soundsOff;
        private int number;
        private ResourceManager rm;
        private XMLTree soundTree;
        public DangerLabel.OrientationType LabelOrientation
        {
            get
            {
                return labelOrientation;
            }
            set
            {
                labelOrientation = value;
            }
        }
        public string FriendlyName { get { return description; } }

        public event OnEndButtonPress onPress;
        public event OnEndButtonPressPrevent onPressPrevent;
        public event OnEndButtonWarningChange onWarningChange;
        public event OnEndButtonWarningChangeInfo onWarningChangeInfo;

        /// <summary>
        /// Set from the constructor argument and independent of DarkTerritoryType, which is derived
        /// only from the button type.
        /// </summary>
        private bool darkterr;
        public bool DarkTerritory
        {
            get { return darkterr; }
            set { darkterr = value; }
        }
        public bool DarkTerritoryType
        {
            get
            {
                // Of the fifteen Type values, the twelve Blue and Black variants give true; only
                // Red, RedUp and RedDown give false.
                return (ButtonType == EndButton.Type.Black ||
                        ButtonType == EndButton.Type.BlackDown ||
                        ButtonType == EndButton.Type.BlackUp ||
                        ButtonType == EndButton.Type.BlackVertDown ||
                        ButtonType == EndButton.Type.BlackVertUp ||
                        ButtonType == EndButton.Type.BlueDown60 ||
                        ButtonType == EndButton.Type.BlueUp60 ||
                        ButtonType == EndButton.Type.BlueVertDown ||
                        ButtonType == EndButton.Type.BlueVertUp ||
                        ButtonType == EndButton.Type.Blue ||
                        ButtonType == EndButton.Type.BlueDown ||
                        ButtonType == EndButton.Type.BlueUp);
            }

        }
        /// <summary>
        /// An orientation of Any is fixed once here at random, Up or Down with about equal odds,
        /// so the label keeps one side for the button's lifetime.
        /// </summary>
        public EndButton(int number, string description, Point location, bool darkterritory, DangerLabel.OrientationType LabelOrientation, ResourceManager rm, XMLTree soundTree)
        {
            this.description = description;
            this.location = location;
            this.number = number;
            this.rm = rm;
            this.soundTree = soundTree;
            this.LabelOrientation = LabelOrientation;
            if (this.LabelOrientation == DangerLabel.OrientationType.Any)
            {
                Random r = new Random();
                // Next(1000) yields 0 to 999, so 501 to 999 (499 values) give Up and 0 to 500 (501
                // values) give Down.
                int result = r.Next(1000);
                this.LabelOrientation = (result > 500) ? DangerLabel.OrientationType.Up : DangerLabel.OrientationType.Down;
            }
            DarkTerritory = darkterritory;
            //The end buttons can be pressed until disabled as a result of trigger events
            canPress = true;
        }
        public override string ToString()
        {
            return description;
        }
        public int Number
        {
            get
            {
                return number;
            }
        }

        public Stream PressSound
        {
            // Looks up the resource name under Sound, EndButtonPressed in soundTree and asks rm
            // for that stream on every read.
            get { return rm.GetStream(soundTree.GetString(new object[] { "Sound", "EndButtonPressed" })); }
        }

        public bool SuppressSound
        {
            // Only stored here; nothing in this class reads it before raising press events.
            get { return soundsOff; }
            set { soundsOff = value; }
        }

        public Point Location
        {
            get { return location; }
        }

        public EndButton.Type ButtonType
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        public void Press()
        {
            // Press itself changes no state; canPress only selects which event is raised.
            if (canPress)
            {
                OnPress(new EventArgs());
            }
            else
            {
                OnPressPrevented(new EventArgs());
            }
        }
        protected void OnPress(EventArgs e)
        {
            // With no subscribers the press is silently dropped.
            if (onPress != null)
                onPress(this, e);

        }
        protected void OnPressPrevented(EventArgs e)
        {
            if (onPressPrevent != null)
                onPressPrevent(this, e);

        }



        /// <summary>
        /// Called after DrawLabelAndHook, so onWarningChange listeners run before
        /// onWarningChangeInfo listeners see the change kind.
        /// </summary>
        private void LabelChange(LabelChangeType change)
        {
            if (onWarningChangeInfo != null)
                onWarningChangeInfo(this, change);
        }

        public void AddDangerLabel()
        {
            // The null guard makes a second add a no-op that raises no events.
            if (label == null)
            {
                // Takes the orientation current at this moment, so a later change to
                // LabelOrientation does not affect an existing label.
                label = new DangerLabel(DangerLabel.ItemType.EndButton, LabelOrientation);
                DrawLabelAndHook(new EventArgs());
                LabelChange(LabelChangeType.LabelAdded);
            }
        }
        public void RemoveDangerLabel()
        {
            if (label != null)
            {
                // Clearing the reference is all that removal does; listeners learn of it only
                // through the two events that follow.
                label = null;
                DrawLabelAndHook(new EventArgs());
                LabelChange(LabelChangeType.LabelRemoved);
            }
        }
        public void AddDangerHook()
        {
            if (hook == null)
            {
                // The hook is always created facing Down, matching the fixed Down keys used by
                // HookLocation.
                hook = new DangerLabel(DangerLabel.ItemType.EndButton, DangerLabel.OrientationType.Down);
                DrawLabelAndHook(new EventArgs());
                LabelChange(LabelChangeType.HookAdded);
            }
        }
        public void RemoveDangerHook()
        {
            if (hook != null)
            {
                hook = null;
                DrawLabelAndHook(new EventArgs());
                LabelChange(LabelChangeType.HookRemoved);
            }
        }

        public bool HasDangerLabel()
        {
            return !(label == null);
        }

        public bool HasDangerHook()
        {
            return !(hook == null);
        }

        protected virtual void DrawLabelAndHook(EventArgs eventArgs)
        {
            if (onWarningChange != null)
            {
                onWarningChange(this, eventArgs);
            }
        }
        /// <summary>
        /// Returns the danger label location for rendering.
        /// </summary>
        internal Point LabelLocation(XMLTree dangerLabelTree)
        {
            // The offsets come from the danger label tree under keys named after the orientation,
            // for example Up_X, and are added to the button location. Convert.ToInt32 throws if a
            // value is not numeric.
            return new Point(Convert.ToInt32(dangerLabelTree.GetString(new object[] { "EndButton", LabelOrientation + "_X" })) + Location.X,
                Convert.ToInt32(dangerLabelTree.GetString(new object[] { "EndButton", LabelOrientation + "_Y" })) + Location.Y);
        }
        /// <summary>
        /// Returns the danger hook location for rendering.
        /// </summary>
        internal Point HookLocation(XMLTree dangerLabelTree)
        {
            // Uses the EndButtonHook Down_X and Down_Y offsets whatever LabelOrientation is, added
            // to the button location. Convert.ToInt32 throws if a value is not numeric.
            return new Point(Convert.ToInt32(dangerLabelTree.GetString(new object[] { "EndButtonHook", "Down_X" })) + Location.X,
              Convert.ToInt32(dangerLabelTree.GetString(new object[] { "EndButtonHook", "Down_Y" })) + Location.Y);
        }
        internal void Save(SimLoadSave saveObj)
        {
            // A button with neither label nor hook adds no record, so only buttons with a stored
            // record are later passed to Load.
            if (HasDangerLabel() || HasDangerHook())
            {
                SimLoadSave.EndButtonData bd = new SimLoadSave.EndButtonData();
                bd.number = number;
                bd.label = HasDangerLabel();
                bd.hook = HasDangerHook();
                saveObj.endbuttonData.Add(bd);
            }
        }
        /// <summary>
        /// A false flag leaves any existing label or hook in place. Load raises onWarningChange
        /// once, but not onWarningChangeInfo.
        /// </summary>
        internal void Load(SimLoadSave.EndButtonData data)
        {
            if (data.label)
            {
                label = new DangerLabel(DangerLabel.ItemType.EndButton, LabelOrientation);
            }
            if (data.hook)
            {
                hook = new DangerLabel(DangerLabel.ItemType.EndButton, DangerLabel.OrientationType.Down);
            }
            DrawLabelAndHook(new EventArgs());
        }

        public enum Direction
        {
            /// <summary>
            /// The explicit values make Right 0 and Left 1 when the direction is stored or compared
            /// as a number.
            /// </summary>
            Left = 1,
            Right = 0
        }

        public enum LabelChangeType
        {
            HookAdded, HookRemoved, LabelAdded, LabelRemoved
        }

        public enum Type
        {
            Blue,
            BlueUp,
            BlueDown,
            Black,
            BlackDown,
            BlackUp,
            Red,
            RedUp,
            RedDown,
            BlueUp60,
            BlueDown60,
            BlackVertUp,
            BlackVertDown,
            BlueVertUp,
            BlueVertDown
        }
    }
}
