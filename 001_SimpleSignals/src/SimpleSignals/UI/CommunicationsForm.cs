/*
 * Builds the dispatcher's communications window: a scrollable strip of two-way switch keys with
 * lamps for neighbours, signals, tracks and blocks, plus a separate call key, digital and analog
 * clocks, and left/right indicators. The constructor loads bitmaps and XML strings, creates the
 * CommPanel and subscribes to timer and comm system events. The owner must then call
 * LoadNeighbours, LoadSignals, LoadTracks and LoadBlocks in that order, because each one stores
 * the x offset (neighbourLeft, signalLeft, trackLeft) where the next group starts. Moving a key up
 * or down either answers a conversation waiting on that key's lamp or starts a new outgoing
 * CommConversation, which is then locked in the simulation's comm system. Returning the key to
 * neutral drops any unanswered outgoing call, triggers the lamp's next item and advances the
 * colour used for conversation lines. Conversation text and reply buttons are forwarded to
 * simulation.transForm, and Unload detaches the handlers.
 */
using System;
using System.Xml;
using CuteClock;
using System.Drawing;
using System.Resources;
using Common.Helpers;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SimpleSignals.Comm;
using System.Windows.Forms;
using SimpleSignals.Vehicles;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Collections.Generic;
using SimpleSignals.Simulation;
using SimpleSignals.Infrastructure;

namespace SimpleSignals.UI
{
    public class CommunicationsForm : Form
    {
        public const int BUTTON_WRAP_LENGTH = 45;
        /// <summary>
        /// Size of the Colors palette; CurrentColor wraps back to 0 whenever it is set to this
        /// value or higher.
        /// </summary>
        const int NumColors = 5;
        #region layout stuff
        /// <summary>
        /// Pixel margin to the left of the first neighbour column; together with topBuffer it fixes
        /// where the top row of lamps starts.
        /// </summary>
        const int leftBuffer = 20;
        const int topBuffer = 20;
        const int spacing = 6;
        /// <summary>
        /// Horizontal gap between neighbour columns; it is also the call element's x position and
        /// the top edge used by Bevel.
        /// </summary>
        const int neighboourSpacing = 10;
        /// <summary>
        /// Horizontal gap between track columns.
        /// </summary>
        const int trackspacing = 15;

        /// <summary>
        /// Gaps inserted between the neighbour and signal groups and between the signal and track
        /// groups.
        /// </summary>
        const int neighbour_Signal_Buffer = 15;
        const int signal_Track_Buffer = 20;
        /// <summary>
        /// Vertical gap between a top lamp and the switch below it.
        /// </summary>
        const int below_top_light = 12;
        /// <summary>
        /// Vertical gap between the bottom of a switch bitmap and the bottom lamp.
        /// </summary>
        const int light_below_switch = 15;
        /// <summary>
        /// Added twice to the right edge computed in LoadBlocks; DrawBevel takes its own parameter
        /// of the same name.
        /// </summary>
        int bevelBuffer = 10;

        /// <summary>
        /// Gap between the track group and the block group.
        /// </summary>
        const int track_Block_Buffer = 35;

        const int blockSpacing = 20;

        /// <summary>
        /// Semi-transparent (alpha 150) grey and white used by DrawBevel for the dark and light
        /// edges of an etched frame.
        /// </summary>
        Color BevelDark = Color.FromArgb(150, Color.FromArgb(83, 83, 83));
        Color BevelLight = Color.FromArgb(150, Color.FromArgb(255, 255, 255));

        /// <summary>
        /// Set by LoadCall; the callBox mouse handlers press and release it.
        /// </summary>
        Element CallElement;
        /// <summary>
        /// Control that had focus when the splitter was pressed, so the mouse-up handler can give
        /// focus back.
        /// </summary>
        Control focused;
        #endregion
        #region local variables

        public CommPanel panel;
        public CuteClock.CuteClock clock;
        public CuteDigiClock digiClock;

        /// <summary>
        /// X coordinates where the next group of keys begins; each Load method writes one of them
        /// and the next Load method reads it.
        /// </summary>
        int neighbourLeft = 0;
        int signalLeft = 0;
        int trackLeft = 0;
        int rightMost = 0;

        /// <summary>
        /// Bitmaps in the fixed order switch down, neutral, up, lamp dark, lamp bright; the layout
        /// code uses the width of entry 0 for switches and entry 3 for lamps.
        /// </summary>
        List<Bitmap> bitmaps;
        /// <summary>
        /// Maps state names to positions in bitmaps; both collections are handed to CommPanel
        /// together.
        /// </summary>
        Dictionary<string, int> indices;
        PrivateFontCollection fonts;

        public LocalizationAgent Loc { get { return simulation.Loc; } }

        /// <summary>
        /// XML of conversation strings loaded from the "communication" resource and passed to the
        /// comm system with the current language.
        /// </summary>
        XmlDataDocument communicationStrings;
        string langID;
        /// <summary>
        /// Five background colours; CurrentColor and the list item Tag read in DrawSubItem both
        /// index this array.
        /// </summary>
        public Color[] Colors;

        /// <summary>
        /// Last conversation list item the mouse hovered over.
        /// </summary>
        ListViewItem currentItem;
        Sim simulation;

        /// <summary>
        /// Backing delegate for OnSendToNotebook; ToNoteBook invokes it.
        /// </summary>
        OnSendItemToNotebook eo;

        Form parent_Form = null;

        /// <summary>
        /// Timer ticks since the analog clock was last updated.
        /// </summary>
        int updateCount;

        #endregion
        #region delegates and overloads
        #region ToNotebook
        /// <summary>
        /// Explicit add and remove accessors lock on this instance
        /// (MethodImplOptions.Synchronized), so concurrent subscriptions cannot overwrite each
        /// other's change to eo.
        /// </summary>
        public event OnSendItemToNotebook OnSendToNotebook
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                eo += value;

            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                eo -= value;
            }
        }
        #endregion
        #endregion

        #region constructor

        public CommunicationsForm(ResourceManager resouces, Sim simulation, Form Parent)
        {
            // Must run first: every later statement uses controls the designer code creates.
            this.InitializeComponent();

            // LoadBlocks later reads Parent_Form.ClientSize to size the form, so the parent must
            // be known before the keys are loaded.
            Parent_Form = Parent;
            // The form is kept hidden during setup; showing it is left to the caller.
            this.Visible = false ;


            this.simulation = simulation;
            // Fills Colors and sets currentColor straight to 0, so transForm is not touched during
            // construction.
            this.InitColours();
            // Each simulation tick refreshes the clocks through timer_onTimeChange.
            this.simulation.timer.onTimeChange+=new TimeChange(timer_onTimeChange);

            #region Clock
            // Both clocks are drawn inside clockPanel and start from the simulation's current
            // time, not the wall clock.
            this.digiClock = new CuteDigiClock(this.clockPanel, simulation.timer.Now);
            this.digiClock.Left = 8;
            this.digiClock.Top = 16;

            this.clock = new CuteClock.CuteClock(this.clockPanel, simulation.timer.Now, Color.FromArgb(232, 231, 200));
            this.clock.Left = 160;
            this.clock.Top =16;
            #endregion

            this.BackColor = Color.FromArgb(232, 231, 200);
            this.scrollBox.BackColor = Color.FromArgb(232, 231, 200);
            this.clockPanel.BackColor = Color.FromArgb(232, 231, 200);



            // Must be set before LoadBits below, which reads Language to pick the string set.
            Language = (string)simulation.Settings["LANGUAGE"];

            this.fonts = new PrivateFontCollection();

            this.communicationStrings = new XmlDataDocument();
            // The resource is a string holding the XML text, so it is parsed with LoadXml rather
            // than loaded from a file.
            this.communicationStrings.LoadXml((string)resouces.GetObject("communication"));


            #region Initialize the elements
            // The order of these Add calls must match the positions listed in indices.
            this.bitmaps = new List<Bitmap>();
            this.bitmaps.Add((Bitmap)resouces.GetObject("switch_down"));
            this.bitmaps.Add((Bitmap)resouces.GetObject("switch_neutral"));
            this.bitmaps.Add((Bitmap)resouces.GetObject("switch_up"));
            this.bitmaps.Add((Bitmap)resouces.GetObject("light_dark"));
            this.bitmaps.Add((Bitmap)resouces.GetObject("light_bright"));

            this.indices = new Dictionary<string, int>();
            this.indices.Add("Down", 0);
            this.indices.Add("Neutral", 1);
            this.indices.Add("Up", 2);
            this.indices.Add("Off", 3);
            this.indices.Add("On", 4);

            // The canvas starts 3000 pixels wide; LoadBlocks shrinks panel.Width to the real right
            // edge once every key is placed.
            this.panel = new CommPanel(this.scrollBox, new Size(3000, 150), Color.FromArgb(232, 231, 200), this.bitmaps, this.indices, this.simulation);
            this.Width = 3000;
            this.Height = 196;
            #endregion

            #region comm system stuff
            // Loads the conversation texts for the chosen language into the panel's comm system.
            this.panel.commSystem.LoadBits(this.Language, this.communicationStrings);

            // These subscriptions are removed one by one in Unload; any new subscription here
            // needs a matching removal there.
            this.panel.onUserMessage +=
                new CommPanel.OnUserMessage(panel_onUserMessage);
            this.panel.commSystem.buttonRequested +=
                new ButtonRequested(commSystem_buttonRequested);
            this.panel.commSystem.buttonRequestedWithTag +=
                new ButtonRequestedWithTag(commSystem_buttonRequestedWithTag);
            this.panel.commSystem.conversationBitFloated +=
                new ConversationBitFloated(commSystem_conversationBitFloated);
            this.panel.commSystem.conversationTerminated +=
                new TerminateConversation(commSystem_conversationTerminated);
            this.statementChooserPanel.FlowDirection = FlowDirection.TopDown;

            this.conversationWindow.ItemMouseHover += new ListViewItemMouseHoverEventHandler(conversationWindow_ItemMouseHover);


            // The splitter handlers save and restore keyboard focus around a click on the
            // splitter.
            this.splitContainer1.MouseDown += new MouseEventHandler(splitContainer_MouseDown);
            this.splitContainer1.MouseUp += new MouseEventHandler(splitContainer_MouseUp);
            #endregion                      

            this.scrollBox.AutoScroll = true;


            Bitmap indLeft = (Bitmap)simulation.rmSystem.GetObject("indicatorLeft");
            Bitmap indRight = (Bitmap)simulation.rmSystem.GetObject("indicatorRight");

            // Gives the call box its own blank bitmap of the box's size to draw on; LoadCall
            // points the call element's canvas at this box.
            callBox.Image = new Bitmap(callBox.Width, callBox.Height);

            // The designer places rightIndicator inside clockPanel; moving both indicators onto
            // the form lets them sit beside scrollBox.
            this.leftIndicator.Parent = this;
            this.rightIndicator.Parent = this;

            this.leftIndicator.BackgroundImage = indLeft;
            this.rightIndicator.BackgroundImage = indRight;

            // Each indicator is sized to exactly fit its image.
            this.leftIndicator.Width = this.leftIndicator.BackgroundImage.Width;
            this.leftIndicator.Height = this.leftIndicator.BackgroundImage.Height;
            this.rightIndicator.Width = this.rightIndicator.BackgroundImage.Width;
            this.rightIndicator.Height = this.rightIndicator.BackgroundImage.Height;

            // The indicators sit against the right and left edges of scrollBox at the top of the
            // form, and their anchors keep them there when the form is resized.
            this.rightIndicator.Left = this.scrollBox.Left + this.scrollBox.Width;
            this.leftIndicator.Left = this.scrollBox.Left - indRight.Width;
            this.rightIndicator.Top=0;
            this.leftIndicator.Top=0;
            this.rightIndicator.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.leftIndicator.Anchor = AnchorStyles.Top | AnchorStyles.Left;

            this.commMessageWindow.BackColor = SystemColors.Window;

            // Pausing shows a "Paused" label on the analog clock, and resuming clears it.
            this.simulation.timer.onPause += new OnPause(timer_onPause);
            this.simulation.timer.onResume += new OnResume(timer_onResume);
        }

        void timer_onResume(object sender)
        {
            // An empty string removes the pause label.
            this.clock.Text = "";
        }

        void timer_onPause(object sender)
        {

            // Loc may be null early in a run; the label is then skipped.
            if (this.simulation.Loc != null)
            {
                this.clock.Text = this.simulation.Loc.Get(43, "Paused");
            }
        }

        public void Unload()
        {

            // Delegates compare equal when their target and method match, so removing a new
            // delegate built from the same handler detaches the one added earlier.
            this.simulation.timer.onPause -= new OnPause(timer_onPause);
            this.simulation.timer.onResume -= new OnResume(timer_onResume);
         
            this.conversationWindow.ItemMouseHover -= new ListViewItemMouseHoverEventHandler(conversationWindow_ItemMouseHover);
            this.splitContainer1.MouseDown -= new MouseEventHandler(splitContainer_MouseDown);
            this.splitContainer1.MouseUp -= new MouseEventHandler(splitContainer_MouseUp);

            #region comm system stuff
            this.panel.onUserMessage -=
                    new CommPanel.OnUserMessage(panel_onUserMessage);

            this.panel.commSystem.buttonRequested -=
                new ButtonRequested(commSystem_buttonRequested);
            this.panel.commSystem.buttonRequestedWithTag -=
                new ButtonRequestedWithTag(commSystem_buttonRequestedWithTag);
            this.panel.commSystem.conversationBitFloated -=
                new ConversationBitFloated(commSystem_conversationBitFloated);
            this.panel.commSystem.conversationTerminated -=
                new TerminateConversation(commSystem_conversationTerminated);
            #endregion

            #region Unhook element events


            // Iterates over a copy, so the loop never enumerates the panel's live element list.
            // Every element gets all five handler kinds removed; removing a handler that was never
            // attached does nothing.
            foreach (Element el in new List<Element>(this.panel.elements))
            {
                el.onElementStateChange -=
                    new Element.OnElementStateChange(this.elementNeighbour_onElementStateChange);
                el.onElementStateChange -=
                       new Element.OnElementStateChange(this.elementSignal_onElementStateChange);
                el.onElementStateChange -=
                     new Element.OnElementStateChange(this.elementTrack_onElementStateChange);
                el.onElementStateChange -=
                     new Element.OnElementStateChange(this.elementBlock_onElementStateChange);
                el.onElementStateChange -=
                     new Element.OnElementStateChange(this.call_onElementStateChange);
            }
            #endregion
        }

        #region indicator stuff
        /// <summary>
        /// work out whether to display an indicator on the left
        /// </summary>
        /// <returns></returns>
        bool ComputeLeftIndicator()
        {
            // Shows the left indicator when at least one lamp with waiting items (NumWaiting > 0)
            // is scrolled out of view to the left; the loop stops at the first match.
            bool indicate = false;

            foreach (Element el in this.panel.elements)
            {
                if (el.Type == Element.ElementType.Lamp)
                {
                    if (el.NumWaiting > 0 && OccludedLeft(el.Width, el.Location))
                    {
                        indicate = true;
                        break;
                    }
                }
            }

            return indicate;
        }

        /// <summary>
        /// work out whether to display an indicator on the right
        /// </summary>
        /// <returns></returns>
        bool ComputeRightIndicator()
        {
            // Mirror of ComputeLeftIndicator for lamps hidden past the right edge of scrollBox.
            bool indicate = false;

            foreach (Element el in this.panel.elements)
            {
                if (el.Type == Element.ElementType.Lamp)
                {
                    if (el.NumWaiting > 0 && OccludedRight(el.Width, el.Location))
                    {
                        indicate = true;
                        break;
                    }
                }
            }

            return indicate;
        }

        /// <summary>
        /// indicates whether the inputted rectangle is 
        /// in the hidden region to the left of the display
        /// </summary>
        /// <param name="width"></param>
        /// <param name="location"></param>
        /// <returns></returns>
        bool OccludedLeft(int width, Point location)
        {
            // Only the left edge is tested, so a lamp that is only partly scrolled off still
            // counts; width is not used. Example: scroll value 200 and lamp X 190 gives true.
            return (location.X < scrollBox.HorizontalScroll.Value);
        }

        /// <summary>
        /// indicates whether the inputted rectangle is 
        /// in the hidden region to the right of the display
        /// </summary>
        /// <param name="width"></param>
        /// <param name="location"></param>
        /// <returns></returns>
        bool OccludedRight(int width, Point location)
        {
            // Tests the lamp's right edge against the right edge of the visible area. Example:
            // scroll value 200, scrollBox width 800, lamp at X 990 with width 20 gives 1010 >
            // 1000, so true.
            return (location.X + width) > (scrollBox.HorizontalScroll.Value + scrollBox.Width);
        }
        #endregion

        #endregion
        #region event handlers


        void conversationWindow_ItemMouseHover(object sender, ListViewItemMouseHoverEventArgs e)
        {
            // Only records the item; nothing in this class reads currentItem.
            currentItem = e.Item;
        }

        private void InitColours()
        {
            Colors = new Color[NumColors];

            Colors[0] = Color.FromArgb(204,205,244);
            Colors[1] = Color.FromArgb(186, 240, 174);
            Colors[2] = Color.FromArgb(241,242,182);
            Colors[3] = Color.FromArgb(175,239,238);
            Colors[4] = Color.FromArgb(255,218,193);

            currentColor = 0;
        }

        /// <summary>
        /// An empty message hides the gold label, and any non-empty text shows it.
        /// </summary>
        private void panel_onUserMessage(string message)
        {
            this.message.Text = message;
            this.message.Visible = message.Length > 0;
        }
        #endregion
        #region getters and setters
        public string Language
        {
            get
            {
                return langID;
            }
            set
            {
                langID = value;
            }

        }
        private int currentColor;
        public int CurrentColor
        {
            get
            {
                return currentColor;
            }
            set
            {
                // Any value of NumColors or above wraps to 0, and the value is copied into
                // transForm so both stay in step. Example: 4 incremented to 5 is stored as 0.
                // Values below NumColors, including negative ones, are stored as given.
                if (value < NumColors)
                {
                    this.currentColor = value;
                    simulation.transForm.CurrentColor = value;
                }
                else
                {
                    this.currentColor = 0;
                    simulation.transForm.CurrentColor = 0;
                }
            }
        }

        public Form Parent_Form
        {
            get
            {
                return this.parent_Form;
            }
            set
            {
                this.parent_Form = value;
            }
        }
        #endregion

        #region communication stuff

        public void AddConversationBit(string channel, string transmitter, string text, Color bgColor)
        {
            // Tags each line with the current colour so all lines of one exchange share a
            // background; the key handlers advance the colour when a key returns to neutral.
            simulation.transForm.AddConversationBit(channel, transmitter, text, bgColor, this.CurrentColor);
        }

        /// <summary>
        /// Forwarded unchanged to the transcript window, which owns the display of the
        /// end-of-conversation line.
        /// </summary>
        public void CommEndConfirmation(string textStr, Color bgColor, int CurrentCol)
        {
            simulation.transForm.CommEndConfirmation(textStr, bgColor, CurrentCol);
        }

        /// <summary>
        /// Reply buttons are created and shown by simulation.transForm, not by this form.
        /// </summary>
        public void AddButton(string name, int nextState, CommConversation conversation)
        {
            simulation.transForm.AddButton(name, nextState,  conversation);
        }

        public void AddButtonWithTag(string buttonID, int nextState, CommConversation conversation, object tag)
        {
            simulation.transForm.AddButtonWithTag(
                buttonID, nextState, conversation, tag);
        }

        /// <summary>
        /// Removes every reply button currently shown in the transcript window.
        /// </summary>
        private void ClearButtons()
        {
            simulation.transForm.ClearButtons();
        }
        #endregion

        /// <summary>
        /// draws the search bars and sets up the canvas
        /// </summary>
        /// <param name="list"></param>
        internal void LoadNeighbours(List<string> list)
        {
            // For each neighbour name, a lamp "<name>_BULB" is added in the top row with a switch
            // below it; column i starts at leftBuffer + (width + neighboourSpacing) * i. Example:
            // with 30-pixel bitmaps, column 2 starts at 20 + 40 * 2 = 100.
            int i=0;

            foreach (string s in list)
            {
                Element light = new Element(s + "_BULB", Element.ElementType.Lamp, 
                    Element.ElementState.Off, new Point(leftBuffer + (bitmaps[3].Width + neighboourSpacing) * i, topBuffer));
                

                Element element = new Element(s, Element.ElementType.Neighbour, Element.ElementState.Neutral,
                    new Point(leftBuffer + (bitmaps[0].Width + neighboourSpacing) * i, topBuffer + this.bitmaps[3].Height +  below_top_light));


                // The lamp and the switch share one handler: the lamp's On/Off changes reach the
                // switch-case branches, while the switch's Up/Neutral changes start or end calls.
                light.onElementStateChange += new Element.OnElementStateChange(elementNeighbour_onElementStateChange);
                element.onElementStateChange += new Element.OnElementStateChange(elementNeighbour_onElementStateChange);

                // Links the switch to its lamp, so the handler can reach the lamp's conversations
                // when the key is thrown.
                element.Top = light;

                light.Width = bitmaps[3].Width;
                this.panel.AddElement(light);
                this.panel.AddElement(element);
                element.Simulation = simulation;
                // Registers the lamp under the neighbour's plain name, so the comm system can
                // light it for calls from that neighbour.
                this.panel.commSystem.AddEndPoint(s, light);
                i++;
            }

            // Start of the next group: just past the last neighbour column; an empty list leaves
            // it at leftBuffer.
            neighbourLeft = leftBuffer + (bitmaps[0].Width + neighboourSpacing) * i;
        }

        private void DrawBevel(int left, int top, int width, int height, int bevelBuffer)
        {
            // Draws straight onto the panel canvas image, so the frame stays until that image is
            // redrawn.
            Graphics cG = Graphics.FromImage(this.panel.canvas.Image);
            Pen dark = new Pen(BevelDark);
            Pen light = new Pen(this.BevelLight);
            // The four dark lines trace the outer rectangle; with bevelBuffer 0, as Bevel passes,
            // it runs from (left, top) to (left + width, top + height).
            cG.DrawLine(dark,new Point(left-bevelBuffer, top-bevelBuffer) 
                            ,new Point(left + 2 * bevelBuffer + width, top - bevelBuffer));
            cG.DrawLine(dark, new Point(left - bevelBuffer, top - bevelBuffer) 
                            ,new Point(left - bevelBuffer, top + 2 * bevelBuffer + height));
            cG.DrawLine(dark, new Point(left + 2 * bevelBuffer + width, top - bevelBuffer) 
                            , new Point(left + 2 * bevelBuffer + width, top + height + 2 * bevelBuffer));
            cG.DrawLine(dark, new Point(left - bevelBuffer, top + 2 * bevelBuffer + height) 
                            , new Point(left + 2 * bevelBuffer + width - 1, top + 2 * bevelBuffer + height));
            
            // The light lines are offset by one pixel from the dark ones, which gives the frame
            // its etched look.
            cG.DrawLine(light, new Point(left - bevelBuffer + 1, top - bevelBuffer + 1) 
                                , new Point(left + 2 * bevelBuffer + width - 1, top - bevelBuffer + 1));
            cG.DrawLine(light, new Point(left - bevelBuffer + 1, top - bevelBuffer + 1) 
                            , new Point(left - bevelBuffer + 1, top + 2 * bevelBuffer + height - 1));
            cG.DrawLine(light, new Point(left + 2 * bevelBuffer + width + 1, top - bevelBuffer) 
                            , new Point(left + 2 * bevelBuffer + width + 1, top + height + 2 * bevelBuffer));
            cG.DrawLine(light, new Point(left - bevelBuffer, top + 2 * bevelBuffer + height + 1) 
                            , new Point(left + 2 * bevelBuffer + width + 1, top + 2 * bevelBuffer + height + 1));

            // Forces a repaint so the new lines appear at once.
            this.panel.Invalidate();
            cG.Dispose();
        }


        /// <summary>
        /// sets up the signals and their at next to them
        /// </summary>
        /// <param name="list"></param>
        internal void LoadSignals(List<string> list)
        {
            // Names are taken in pairs: list[i] goes on the top lamp and list[i + 1] on the bottom
            // lamp of one two-way switch, and the extra i++ in the paired branches skips the
            // bottom name. Because i is even at each column start, i / 2 is the column index.
            // Example: five names give columns for (0,1), (2,3) and a single-sided key for name 4.
            for (int i = 0; i < list.Count; i++)
            {
                string name = list[i]; // the base signal name
                // The parity test depends only on the list length, so with an odd count every
                // column except the last uses the paired branch.
                if (list.Count % 2 != 0)
                {
                    // The last name of an odd-length list gets a signal wired only to its top
                    // lamp. Its bottom lamp, named "unused", is placed for symmetry but never
                    // registered as an endpoint.
                    if (i == list.Count - 1)
                    {
                        Element topLight = new Element(name + "_BULB", Element.ElementType.Lamp,
                            Element.ElementState.Off, new Point(neighbourLeft + neighbour_Signal_Buffer + (bitmaps[3].Width + spacing) * i / 2, topBuffer));

                        topLight.onElementStateChange += new Element.OnElementStateChange(elementSignal_onElementStateChange);

                        this.panel.AddElement(topLight);

                        Element topSignal = new Element(name, Element.ElementType.Signal, Element.ElementState.Neutral, new Point(
                            neighbourLeft + neighbour_Signal_Buffer + (bitmaps[0].Width + spacing) * i / 2,
                            topBuffer + this.bitmaps[3].Height + below_top_light));
                        this.panel.AddElement(topSignal);
                        topSignal.onElementStateChange += new Element.OnElementStateChange(elementSignal_onElementStateChange);

                        Element bottomLight = new Element("unused", Element.ElementType.Lamp,
                           Element.ElementState.Off, new Point(neighbourLeft + neighbour_Signal_Buffer + (bitmaps[3].Width + spacing) * i / 2,
                              topBuffer + this.bitmaps[3].Height + this.bitmaps[0].Height+light_below_switch));
                        this.panel.AddElement(bottomLight);
                        bottomLight.onElementStateChange += new Element.OnElementStateChange(elementSignal_onElementStateChange);

                        // Without Top the Up branch of the signal handler has no lamp to answer or
                        // call from.
                        topSignal.Top = topLight;

                        this.panel.commSystem.AddEndPoint(name, topLight);
                    }
                    else
                    {
                        string bottomName = list[i + 1]; // the bottom signal;
                        Element topLight = new Element(name + "_BULB", Element.ElementType.Lamp,
                            Element.ElementState.Off, new Point(neighbourLeft + 15 + (bitmaps[3].Width + spacing) * i / 2, topBuffer));
                        Element bottomLight = new Element(bottomName + "_BULB", Element.ElementType.Lamp,
                             Element.ElementState.Off, new Point(neighbourLeft + neighbour_Signal_Buffer + (bitmaps[3].Width + spacing) * i / 2,
                                topBuffer + this.bitmaps[3].Height + this.bitmaps[0].Height + light_below_switch));
                        topLight.onElementStateChange += new Element.OnElementStateChange(elementSignal_onElementStateChange);
                        bottomLight.onElementStateChange += new Element.OnElementStateChange(elementSignal_onElementStateChange);
                        this.panel.AddElement(topLight);
                        this.panel.AddElement(bottomLight);

                        // This constructor overload gives one switch both the top and bottom
                        // names, so Up and Down address two different signals.
                        Element toptp = new Element(name, bottomName, Element.ElementType.Signal, Element.ElementState.Neutral, new Point(
                            neighbourLeft + neighbour_Signal_Buffer + (bitmaps[0].Width + spacing) * i / 2,
                            topBuffer + this.bitmaps[3].Height + below_top_light));                        
                        toptp.onElementStateChange += new Element.OnElementStateChange(elementSignal_onElementStateChange);                       

                        toptp.Top=topLight;

                        toptp.Bottom=bottomLight;

                        this.panel.AddElement(toptp);      
                        topLight.Width=bitmaps[3].Width;
                        bottomLight.Width = bitmaps[3].Width;
                       
                        // Both names are registered, so either signal can light its own lamp.
                        this.panel.commSystem.AddEndPoint(name, topLight);
                        this.panel.commSystem.AddEndPoint(bottomName, bottomLight);
                        i++;
                    }
                }
                else
                {
                    // With an even count every column has a pair, so list[i + 1] always exists
                    // here.
                    string bottomName = list[i + 1]; // the bottom signal;
                    Element topLight = new Element(name + "_BULB", Element.ElementType.Lamp,
                        Element.ElementState.Off, new Point(neighbourLeft + 15 + (bitmaps[3].Width + spacing) * i / 2, topBuffer));
                    Element bottomLight = new Element(bottomName + "_BULB", Element.ElementType.Lamp,
                         Element.ElementState.Off, new Point(neighbourLeft + 15 + (bitmaps[3].Width + spacing) * i / 2,
                            topBuffer + this.bitmaps[3].Height + this.bitmaps[0].Height + light_below_switch));

                    topLight.onElementStateChange += new Element.OnElementStateChange(elementSignal_onElementStateChange);
                    bottomLight.onElementStateChange += new Element.OnElementStateChange(elementSignal_onElementStateChange);
                    this.panel.AddElement(topLight);
                    this.panel.AddElement(bottomLight);

                    Element topSignal = new Element(name, bottomName, Element.ElementType.Signal, Element.ElementState.Neutral, new Point(
                            neighbourLeft + 15 + (bitmaps[0].Width + 6) * i / 2,
                            topBuffer + this.bitmaps[3].Height + below_top_light));
                    topSignal.onElementStateChange += new Element.OnElementStateChange(elementSignal_onElementStateChange);
                    topSignal.Top=topLight;                        
                    topSignal.Bottom=bottomLight;
                    this.panel.AddElement(topSignal);
                    topLight.Width = bitmaps[3].Width;
                    bottomLight.Width = bitmaps[3].Width;                    
                  
                    this.panel.commSystem.AddEndPoint(name, topLight);
                    this.panel.commSystem.AddEndPoint(bottomName, bottomLight);
                    i++;
                }
            }
           

            // Trace for neighbourLeft 100, switch width 30 and 4 signals: 100 + 15 + (36 * 3) / 2
            // + 30 = 199.
            signalLeft = neighbourLeft + neighbour_Signal_Buffer + (bitmaps[0].Width + spacing) * (list.Count - 1) / 2 + bitmaps[0].Width;
        }


        /// <summary>
        /// sets up the tracks
        /// </summary>
        /// <param name="list"></param>
        internal void LoadTracks(List<string> list)
        {
            // Same pairing scheme as LoadSignals, starting at signalLeft with trackspacing between
            // columns; a top name with "_BULB" is looked up again by CallTrack after the suffix is
            // stripped.
            for (int i = 0; i < list.Count; i++)
            {
                string name = list[i]; // the base signal name
                if (list.Count % 2 != 0)
                {
                    if (i == list.Count - 1)
                    {
                        // A single track on the last column of an odd-length list, with only a top
                        // lamp registered.
                        Element topLight = new Element(name + "_BULB", Element.ElementType.Lamp,
                            Element.ElementState.Off, new Point(signalLeft + signal_Track_Buffer + (bitmaps[3].Width + trackspacing) * i / 2, topBuffer));
                        
                        topLight.onElementStateChange += new Element.OnElementStateChange(elementTrack_onElementStateChange);
                        this.panel.AddElement(topLight);
                        Element topTrack = new Element(name, Element.ElementType.Track, Element.ElementState.Neutral, new Point(
                            signalLeft + signal_Track_Buffer + (bitmaps[0].Width + trackspacing) * i / 2,
                            topBuffer + this.bitmaps[3].Height + below_top_light));
                        topTrack.onElementStateChange += new Element.OnElementStateChange(elementTrack_onElementStateChange);
                        this.panel.AddElement(topTrack);
                        Element bottomLight = new Element("unused", Element.ElementType.Lamp,
                           Element.ElementState.Off, new Point(signalLeft  + signal_Track_Buffer + (bitmaps[3].Width + trackspacing) * i / 2,
                              topBuffer + this.bitmaps[3].Height + this.bitmaps[0].Height + light_below_switch));
                        bottomLight.onElementStateChange += new Element.OnElementStateChange(elementTrack_onElementStateChange);
                        this.panel.AddElement(bottomLight);
                        
                        topTrack.Top=topLight;
                        this.panel.commSystem.AddEndPoint(name, topLight);
                    }
                    else
                    {
                        string bottomName = list[i + 1]; // the bottom signal;
                        Element topLight = new Element(name + "_BULB", Element.ElementType.Lamp,
                            Element.ElementState.Off, new Point(signalLeft + signal_Track_Buffer + (bitmaps[3].Width + trackspacing) * i / 2, topBuffer));

                        topLight.onElementStateChange += new Element.OnElementStateChange(elementTrack_onElementStateChange);
                        this.panel.AddElement(topLight);
                        Element tbTrack = new Element(name, bottomName, Element.ElementType.Track, Element.ElementState.Neutral, new Point(
                            signalLeft + signal_Track_Buffer + (bitmaps[0].Width + trackspacing) * i / 2,
                            topBuffer + bitmaps[3].Height + below_top_light));

                        tbTrack.onElementStateChange += new Element.OnElementStateChange(elementTrack_onElementStateChange);
                        this.panel.AddElement(tbTrack);

                        Element bottomLight = new Element(bottomName + "_BULB", Element.ElementType.Lamp,
                             Element.ElementState.Off, new Point(signalLeft + signal_Track_Buffer + (bitmaps[3].Width + trackspacing) * i / 2,
                                topBuffer + this.bitmaps[3].Height + this.bitmaps[0].Height + light_below_switch));
                        bottomLight.onElementStateChange += new Element.OnElementStateChange(elementTrack_onElementStateChange);
                        this.panel.AddElement(bottomLight);

                        tbTrack.Top=topLight;
                        tbTrack.Bottom = bottomLight;
                        topLight.Width = bitmaps[3].Width;
                        bottomLight.Width = bitmaps[3].Width;
                        
                        this.panel.commSystem.AddEndPoint(name, topLight);
                        this.panel.commSystem.AddEndPoint(bottomName, bottomLight);
                        i++;
                    }
                }
                else
                {
                    string bottomName = list[i + 1]; // the bottom signal;
                    Element topLight = new Element(name + "_BULB", Element.ElementType.Lamp,
                        Element.ElementState.Off, new Point(signalLeft + signal_Track_Buffer + (bitmaps[3].Width + trackspacing) * i / 2, topBuffer));
                    topLight.onElementStateChange += new Element.OnElementStateChange(elementTrack_onElementStateChange);
                    this.panel.AddElement(topLight);

                    Element tbTrack = new Element(name, bottomName, Element.ElementType.Track, Element.ElementState.Neutral, new Point(
                            signalLeft + signal_Track_Buffer + (bitmaps[0].Width + trackspacing) * i / 2,
                            topBuffer + this.bitmaps[3].Height + below_top_light));
                    tbTrack.onElementStateChange += new Element.OnElementStateChange(elementTrack_onElementStateChange);

                    this.panel.AddElement(tbTrack);
                    Element bottomLight = new Element(bottomName + "_BULB", Element.ElementType.Lamp,
                         Element.ElementState.Off, new Point(signalLeft + signal_Track_Buffer + (bitmaps[3].Width + trackspacing) * i / 2, 
                         topBuffer + this.bitmaps[3].Height + bitmaps[0].Height + light_below_switch));
                    bottomLight.onElementStateChange += new Element.OnElementStateChange(elementTrack_onElementStateChange);
                    this.panel.AddElement(bottomLight);

                    tbTrack.Top=topLight;
                    tbTrack.Bottom=bottomLight;
                   
                    topLight.Width = bitmaps[3].Width;
                    bottomLight.Width = bitmaps[3].Width;
                    
                    this.panel.commSystem.AddEndPoint(name, topLight);
                    this.panel.commSystem.AddEndPoint(bottomName, bottomLight);
                    i++;
                }
            }
           

            // Right edge of the track group, computed as in LoadSignals; LoadBlocks starts from
            // it.
            trackLeft = signalLeft + signal_Track_Buffer + (bitmaps[0].Width + trackspacing) * (list.Count - 1) / 2 + bitmaps[0].Width;
        }


        /// <summary>
        /// Same pairing scheme for blocks, starting at trackLeft with blockSpacing between columns;
        /// block keys only answer incoming conversations, as elementBlock_onElementStateChange
        /// shows.
        /// </summary>
        internal void LoadBlocks(List<string> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                string name = list[i]; // the base signal name
                if (list.Count % 2 != 0)
                {
                    if (i == list.Count - 1)
                    {
                        Element topLight = new Element(name + "_BULB", Element.ElementType.Lamp,
                            Element.ElementState.Off, new Point(trackLeft + track_Block_Buffer + (bitmaps[3].Width + blockSpacing) * i / 2, topBuffer));
                        this.panel.AddElement(topLight);
                        Element tbe = new Element(name, Element.ElementType.Block, Element.ElementState.Neutral, new Point(
                            trackLeft + track_Block_Buffer + (bitmaps[0].Width + blockSpacing) * i / 2,
                            topBuffer + this.bitmaps[3].Height + below_top_light));
                        this.panel.AddElement(tbe);
                        Element bottomLight = new Element("unused", Element.ElementType.Lamp,
                           Element.ElementState.Off, new Point(trackLeft + track_Block_Buffer + (bitmaps[3].Width + blockSpacing) * i / 2,
                              topBuffer + this.bitmaps[3].Height + this.bitmaps[0].Height + light_below_switch));
                        this.panel.AddElement(bottomLight);
                        tbe.onElementStateChange += new Element.OnElementStateChange(elementBlock_onElementStateChange);
                        bottomLight.onElementStateChange += new Element.OnElementStateChange(elementBlock_onElementStateChange);

                        tbe.Top=topLight;
                        topLight.Width = bitmaps[3].Width;
                        bottomLight.Width = bitmaps[3].Width;
                        this.panel.commSystem.AddEndPoint(name, topLight);
                    }
                    else
                    {
                        string bottomName = list[i + 1]; // the bottom signal;
                        Element topLight = new Element(name + "_BULB", Element.ElementType.Lamp,
                            Element.ElementState.Off, new Point(trackLeft + track_Block_Buffer + (bitmaps[3].Width + blockSpacing) * i / 2, topBuffer));
                        this.panel.AddElement(topLight);
                        Element tbe = new Element(name, bottomName, Element.ElementType.Block, Element.ElementState.Neutral, new Point(
                            trackLeft + track_Block_Buffer + (bitmaps[0].Width + blockSpacing) * i / 2,
                            topBuffer + this.bitmaps[3].Height + below_top_light));
                        this.panel.AddElement(tbe);

                        Element bottomLight = new Element(bottomName + "_BULB", Element.ElementType.Lamp,
                             Element.ElementState.Off, new Point(trackLeft + track_Block_Buffer + (bitmaps[3].Width + blockSpacing) * i / 2,
                                topBuffer + this.bitmaps[3].Height + this.bitmaps[0].Height + light_below_switch));
                        this.panel.AddElement(bottomLight);

                        topLight.onElementStateChange += new Element.OnElementStateChange(elementBlock_onElementStateChange);
                        tbe.onElementStateChange += new Element.OnElementStateChange(elementBlock_onElementStateChange);
                        bottomLight.onElementStateChange += new Element.OnElementStateChange(elementBlock_onElementStateChange);

                        tbe.Top = topLight;
                        tbe.Bottom=bottomLight;
                        this.panel.commSystem.AddEndPoint(name, topLight);
                        this.panel.commSystem.AddEndPoint(bottomName, bottomLight);
                        i++;
                    }
                }
                else
                {
                    string bottomName = list[i + 1]; // the bottom signal;
                    Element topLight = new Element(name + "_BULB", Element.ElementType.Lamp,
                        Element.ElementState.Off, new Point(trackLeft  + track_Block_Buffer + (bitmaps[3].Width + blockSpacing) * i / 2, topBuffer));
                    this.panel.AddElement(topLight);
                    Element tbe = new Element(name, bottomName, Element.ElementType.Block, Element.ElementState.Neutral, new Point(
                           trackLeft + track_Block_Buffer + (bitmaps[0].Width + blockSpacing) * i / 2,
                            topBuffer + this.bitmaps[3].Height + below_top_light));
                    this.panel.AddElement(tbe);

                    Element bottomLight = new Element(bottomName + "_BULB", Element.ElementType.Lamp,
                         Element.ElementState.Off, new Point(trackLeft + track_Block_Buffer + (bitmaps[3].Width + blockSpacing) * i / 2,
                            topBuffer + this.bitmaps[3].Height + this.bitmaps[0].Height + light_below_switch));
                    this.panel.AddElement(bottomLight);
                    topLight.onElementStateChange += new Element.OnElementStateChange(elementBlock_onElementStateChange);
                    tbe.onElementStateChange += new Element.OnElementStateChange(elementBlock_onElementStateChange);
                    bottomLight.onElementStateChange += new Element.OnElementStateChange(elementBlock_onElementStateChange);

                    tbe.Top=topLight;
                    tbe.Bottom = bottomLight;

                    this.panel.commSystem.AddEndPoint(name, topLight);
                    this.panel.commSystem.AddEndPoint(bottomName, bottomLight);
                    i++;
                }
            }

            // The literal 20 equals blockSpacing, and 2 * bevelBuffer adds 20 more pixels on the
            // right; the result becomes the panel width.
            this.rightMost = trackLeft + track_Block_Buffer + 5 + (bitmaps[0].Width + 20) * (list.Count - 1) / 2 + bitmaps[0].Width + 2 * bevelBuffer;
            this.panel.Width = this.rightMost;
            // Setting AutoScrollMinSize to the panel size makes scrollBox show a horizontal
            // scrollbar whenever the panel is wider than the visible area.
            this.scrollBox.AutoScrollMinSize = this.panel.Size; ;

            // The form grows to fit the panel plus 90 pixels but never wider than the parent's
            // client area, minus both resize borders. Example: parent 1280, scrollBox left 40,
            // panel 2600 gives min(1280, 2730) = 1280 minus the borders.
            this.Width = Math.Min(this.Parent_Form.ClientSize.Width, this.scrollBox.Left + this.panel.Width+90) - SystemInformation.HorizontalResizeBorderThickness * 2;
        }

        internal void LoadCall()
        {
            // The call key sits in callBox, not on the scrolling canvas, so its x is a small fixed
            // offset and its y matches the switch row.
            CallElement = new Element("CALL", Element.ElementType.Call, Element.ElementState.Neutral,
                new Point(neighboourSpacing, topBuffer + this.bitmaps[3].Height + below_top_light));

            CallElement.onElementStateChange +=
                    new Element.OnElementStateChange(this.call_onElementStateChange);


            // Drawing goes to callBox, while adding the element to the panel keeps it in the
            // panel's element list.
            CallElement.canvas = this.callBox;
            panel.AddElement(CallElement);
        }

        #region onElementStateChange
        private void elementNeighbour_onElementStateChange(object sender, EventArgs e, Element.ElementState PreviousState)
        {
            // Shared by each neighbour lamp and switch, so a single call can see either state set.
            Element element = sender as Element;

            if (element.State == Element.ElementState.Up)
            {
                this.simulation.soundManager.Play("SwitchKeyNonNeutral");
                // An incoming conversation on the lamp takes priority: picking it up answers it
                // and lowers the comm system's count of lit lamps.
                if (element.Top != null)
                {
                    if (element.Top.Conversation != null)
                    {
                        element.Top.Conversation.Pickup();
                        this.panel.commSystem.Lit--;
                    }
                    else
                    {
                        // No incoming call, so the dispatcher calls out; the lamp is lit and the
                        // neighbour's spawn track "SPAWN_<NAME>_0" decides whether the call goes
                        // to a stack or to the neighbouring dispatcher.
                        element.Top.State = Element.ElementState.On;
                        Track track = simulation.TrackByDescription("SPAWN_" + element.Name.ToUpper() + "_0");
                        if (track.HasStack)
                        {
                            SpawnStack stack = track.Stack(track.SpawnDirection);
                            string stackName = stack.ManagerTitle +" "+ element.Name;
                            element.Top.OutGoing = new CommConversation(this, CommConversation.ConversationType.DispatcherCallsStack, stackName, stackName, simulation);
                            element.Top.OutGoing.Stack = stack;
                            // Trains offered from the stack travel opposite to the spawn
                            // direction. Example: spawn direction Right gives Left, and anything
                            // else gives Right.
                            Vehicles.Direction dir = Vehicles.Direction.Right;
                            if (track.SpawnDirection == Direction.Right)
                            {
                                dir = Vehicles.Direction.Left;
                            }
                            element.Top.OutGoing.OfferableTrainDirection = dir;
                            element.Top.OutGoing.OfferableTrainHeadedTowards = element.Name.ToUpper();
                            // Macro values substituted into the conversation texts, keyed by the
                            // names the texts use.
                            element.Top.OutGoing.macros = new Dictionary<string, string>();
                            element.Top.OutGoing.macros.Add("THISBOX", this.simulation.ThisBox);
                            element.Top.OutGoing.macros.Add("STACKDISPATCHER", stackName);
                            element.Top.OutGoing.macros.Add("NEIGHBOUR", track.FriendlyName);
                            object tag = element.Name;
                            element.Top.OutGoing.Tag = tag;
                            element.Top.OutGoing.OnResultSenderTag +=
                                new CommConversation.CommConversationResultWithSenderAndTag(OutGoing_OnResultSenderTag_Stack);
                            element.Top.OutGoing.StartPointName = element.Name;
                            element.Top.OutGoing.CallingOut = true;
                            element.Top.OutGoing.CallOut(element.Name,
                                CommSystem.Transceivers.Dispatcher, CommSystem.Transceivers.Dispatcher);
                        }
                        else
                        {
                            element.Top.OutGoing = new CommConversation(this,
                                CommConversation.ConversationType.DispatcherCallsNeighbour,
                                this.Loc.Get(0, "Dispatcher") + " " + element.Name, this.Loc.Get(0, "Dispatcher") + " " + element.Name, this.simulation);       
                            element.Top.OutGoing.macros = new Dictionary<string, string>();
                            element.Top.OutGoing.macros.Add("THISBOX", this.simulation.ThisBox);
                            element.Top.OutGoing.macros.Add("NEIGHBOUR", element.Name);
                            element.Top.OutGoing.macros.Add("ALTERNATIVE", "SPAWN_" + element.Name.ToUpper() + "_0");
                            // Option is true while spawning on that track is enabled.
                            element.Top.OutGoing.Option = !track.SpawningDisabled;
                            object tag = element.Name;
                            element.Top.OutGoing.Tag = tag;
                            element.Top.OutGoing.OnResultSenderTag +=
                                new CommConversation.CommConversationResultWithSenderAndTag(OutGoing_OnResultSenderTag);
                            element.Top.OutGoing.StartPointName = element.Name;
                            element.Top.OutGoing.CallingOut = true;
                            element.Top.OutGoing.CallOut(element.Name,
                                CommSystem.Transceivers.Dispatcher, CommSystem.Transceivers.Dispatcher);
                        }

                        // Locks the new outgoing conversation in the simulation's comm system.
                        this.simulation.commSystem.Lock(element.Top.OutGoing);
                    }
                }

            }

            switch (element.State)
            {
                case Element.ElementState.Neutral:
                    // Returning from Down only stops the looping call sound.
                    if (PreviousState == Element.ElementState.Down)
                    {
                        this.simulation.soundManager.Kill("Call");
                    }
                    else if (PreviousState == Element.ElementState.Up)
                    {
                        this.simulation.soundManager.Play("SwitchKeyNeutral");
                        // Returning from Up ends any outgoing call, triggers the lamp's next item
                        // and moves on to a new colour for the next exchange.
                        if (element.Top.OutGoing != null)
                        {
                            element.Top.OutGoing.Terminate();
                            element.Top.OutGoing = null;
                        }

                        element.Top.TriggerNext();
                        this.CurrentColor++;
                    }
                    
                    break;
                // Lamp going dark: reply buttons are cleared and the scroll indicators recomputed,
                // because a hidden lamp may no longer have waiting items.
                case Element.ElementState.Off:
                    this.ClearButtons();
                    this.LightChange();
                    break;
                case Element.ElementState.On:
                    this.LightChange();
                    break;
                default:
                    break;
            }
        }

        void OutGoing_OnResultSenderTag_Stack(CommConversation conversation, CommConversation.CommResult result, object tag)
        {
            // The results are checked one after another, and each sets a different part of the
            // stack's state. Proceed and Wait switch spawning on the stack's spawn track on and
            // off.
            if (result == CommConversation.CommResult.Proceed)
            {
                conversation.Stack.Spawn.SpawningDisabled = false;
            }

            if (result == CommConversation.CommResult.Ack)
            {
                // Ack removes the selected train from the stack.
                conversation.Stack.CancelTrain(conversation.SelectedTrain);
            }

            if (result == CommConversation.CommResult.Wait)
            {//command track active permission to allow train to move back onto spawn track
                conversation.Stack.Spawn.SpawningDisabled = true;
            }

            if (result == CommConversation.CommResult.Allow)
            {//permission given for train to come onto spawn track
                // Links the stack's access track and the selected train's allocated track toward
                // the spawn track on the side opposite the spawn direction. Example: spawn
                // direction Left links through the Right neighbours.
                if (conversation.Stack.Spawn.SpawnDirection == Direction.Left)
                {
                    conversation.Stack.Access.Right = conversation.Stack.AllocatedTrack(conversation.SelectedTrain);
                    conversation.Stack.AllocatedTrack(conversation.SelectedTrain).Right = conversation.Stack.Spawn;
                }
                else
                {
                    conversation.Stack.Access.Left = conversation.Stack.AllocatedTrack(conversation.SelectedTrain);
                    conversation.Stack.AllocatedTrack(conversation.SelectedTrain).Left = conversation.Stack.Spawn;
                }
                conversation.Stack.ExpectingTrain = true;
            }

            if (result == CommConversation.CommResult.Offer)
            {
                // Offer completes the offering of the selected train and clears its
                // waiting-on-stack flag.
                conversation.SelectedTrain.WaitingOnStack = false;
                conversation.Stack.CompleteOffering(conversation.SelectedTrain);
            }
        }

        void OutGoing_OnResultSenderTag(CommConversation conversation, CommConversation.CommResult result, object tag)
        {
            if (result == CommConversation.CommResult.Proceed)
            {
                // ALTERNATIVE holds the spawn track name set when the neighbour call was made.
                // Proceed takes the section on the spawn direction side and flags it the opposite
                // way. Example: spawn direction Left gives section(Left) flagged Right.
                Track onWrongLine = simulation.TrackByDescription(conversation.macros["ALTERNATIVE"]);
                Vehicles.Direction dir = Vehicles.Direction.Left;
                if (onWrongLine.SpawnDirection == Direction.Right)
                {
                    dir = Vehicles.Direction.Right;
                }
                Section section = onWrongLine.Section(dir);
                Direction direction = Direction.Left;
                if (onWrongLine.SpawnDirection == Direction.Left)
                {
                    direction = Direction.Right;
                }
                section.DirectionFlag = direction;

                // Reserves wrong-line working on that track for the selected train's ID.
                onWrongLine.WrongLineWorkingIsActive = true;
                onWrongLine.WrongLineReserved = conversation.SelectedTrain.ID;
            }

            if (result == CommConversation.CommResult.Cancel)
            {
                // Cancel undoes Proceed: wrong-line working is cleared and the next section in the
                // spawn direction goes back to Neutral.
                Track onWrongLine = simulation.TrackByDescription(conversation.macros["ALTERNATIVE"]);
                onWrongLine.WrongLineWorkingIsActive = false;
                onWrongLine.WrongLineReserved = null;
                Section section = onWrongLine.NextSection(onWrongLine.SpawnDirection);
                section.DirectionFlag = Direction.Neutral;
            }

            if (result == CommConversation.CommResult.Allow)
            {
                // Allow and AllowAlternative switch spawning off and on for the track chosen in
                // the conversation.
                conversation.SelectedTrack.SpawningDisabled = true;
            }

            if (result == CommConversation.CommResult.AllowAlternative)
            {
                conversation.SelectedTrack.SpawningDisabled = false;
            }
        }
   
        private void call_onElementStateChange(object sender, EventArgs e, Element.ElementState PreviousState)
        {
            Element element = sender as Element;

            if (element.State == Element.ElementState.Down ||
                element.State == Element.ElementState.Up)
            {
                // Either throw of the call key starts the looping ring sound.
                this.simulation.soundManager.PlayLoop("Call");

                // Only the head of the outgoing queue is considered: it is answered if nobody has
                // handled it yet and its receiver agrees to pick up.
                if (panel.commSystem.Outgoing.Count > 0)
                {
                
                    CommConversation conv = panel.commSystem.Outgoing.Peek();
                    if (!conv.Handled && conv.ReceiverWillPickup())
                    {
                        // Marks the call as handled before Pickup, so a repeated throw of the key
                        // cannot answer the same call twice.
                        conv.Handled = true;
                        conv.Pickup();
                    }
                }
            }

            if (element.State == Element.ElementState.Neutral)
            {                
                // Returning from a thrown position stops the ring; any other move to neutral just
                // plays the key click.
                if (PreviousState == Element.ElementState.Down ||
                    PreviousState == Element.ElementState.Up)
                {
                    this.simulation.soundManager.Kill("Call");
                }
                else
                {
                    this.simulation.soundManager.Play("SwitchKeyNeutral");
                }
            }
        }

        private void elementSignal_onElementStateChange(object sender, EventArgs e, Element.ElementState PreviousState)
        {
            Element element = sender as Element;

            // Up works on the top signal's lamp and Down on the bottom one: a waiting conversation
            // is picked up, and otherwise the dispatcher calls that signal.
            if (element.State == Element.ElementState.Up)
            {
                this.simulation.soundManager.Play("SwitchKeyNonNeutral");
                if (element.Top != null)
                {
                    if (element.Top.Conversation != null)
                    {
                        element.Top.Conversation.Pickup();
                        this.panel.commSystem.Lit--;
                    }
                    else
                    {
                        this.CallSignal(element.Top);
                        // CallSignal stores the new conversation in OutGoing, which is then locked
                        // in the comm system.
                        this.simulation.commSystem.Lock(element.Top.OutGoing);
                    }
                }
            }

            if (element.State == Element.ElementState.Down)
            {
                this.simulation.soundManager.Play("SwitchKeyNonNeutral");
                if (element.Bottom != null)
                {
                    if (element.Bottom.Conversation != null)
                    {
                        element.Bottom.Conversation.Pickup();
                        this.panel.commSystem.Lit--;
                    }
                    else
                    {
                        this.CallSignal(element.Bottom);
                        this.simulation.commSystem.Lock(element.Bottom.OutGoing);                        
                    }
                }
            }

            if (element.State == Element.ElementState.Neutral)
            {
                this.simulation.soundManager.Play("SwitchKeyNeutral");
                // On return to neutral, the side that was thrown drops its unanswered call and
                // triggers its next item; the colour advances on every move to neutral.
                if (PreviousState == Element.ElementState.Down && element.Bottom != null)
                {
                    this.EndUnAnsweredCall(element.Bottom.OutGoing);
                    element.Bottom.TriggerNext();
                }
               
                if (PreviousState == Element.ElementState.Up)
                {
                    this.EndUnAnsweredCall(element.Top.OutGoing);
                    element.Top.TriggerNext();
                }
                this.CurrentColor++;
            }

            // Lamp changes update buttons and indicators as in the neighbour handler.
            switch (element.State)
            {
                case Element.ElementState.Off:
                    this.ClearButtons();
                    this.LightChange();
                    break;
                case Element.ElementState.On:
                    this.LightChange();
                    break;
                default:
                    break;
            }
        }

        private void EndUnAnsweredCall(CommConversation possibleUnhandled)
        {
            // Removes the call only if it is unhandled and at the head of the outgoing queue; a
            // call deeper in the queue, or already handled, stays.
            if (possibleUnhandled != null && !possibleUnhandled.Handled)
            {
                if (this.panel.commSystem.Outgoing.Count > 0)
                {
                    if (this.panel.commSystem.Outgoing.Peek() == possibleUnhandled)
                    {
                        possibleUnhandled = null;
                        this.panel.commSystem.Outgoing.Dequeue();
                    }
                }
            }
        }

        private void CallTrack(Element element)
        {
            // Lights the lamp before looking for a train, so the lamp stays on even if nobody is
            // called.
            element.State = Element.ElementState.On;

            string s2 = "_BULB";

            // Strips the five-character "_BULB" suffix from the lamp name; for example "T12_BULB"
            // becomes "T12".
            string trackName = element.Name.Remove(element.Name.Length - s2.Length, s2.Length);

            Track track = simulation.TrackByFriendly(trackName);

            CommConversation conversation = new CommConversation(
                this,
                CommConversation.ConversationType.DispatcherCallsTrack,
                "Track "+trackName, "Track "+trackName, this.simulation);
            element.OutGoing = conversation;

            conversation.HasPickupConditions = true;

            conversation.StartPointName = trackName;
            conversation.CallingOut = true;
            // Trains whose last occupied track (On.Last) is this track and which have a driver.
            List<Consist> requirers = new List<Consist>();
            foreach (Consist consist in simulation.consistList)
            {
               
                if (consist.On.Last == track && consist.HasDriver)
                {
                    requirers.Add(consist);
                }
            }

            // Round-robin: CommCycle marks trains already called. When every candidate is marked,
            // all marks are cleared and calling starts again. Example: with A marked and B
            // unmarked, B is called; the next time both are marked, so the marks are reset and A
            // is called.
            bool reset = true;
            foreach (Consist consist in requirers)
            {
                if (!consist.CommCycle)
                {
                    reset = false;
                    break;
                }
            }

            if (reset)
            {
                foreach (Consist consist in requirers)
                {
                    consist.CommCycle = false;
                }
            }

            foreach (Consist consist in requirers)
            {
                if (!consist.CommCycle)
                {
                    conversation.CalledTrain = consist;
                    consist.CommCycle = true;
                    break;
                }
            }
            
            // With no candidate train the conversation is still stored on the lamp, but CallOut is
            // not made.
            if (conversation.CalledTrain != null)
            {
                conversation.macros = new Dictionary<string, string>();
                conversation.macros.Add("THISBOX", simulation.ThisBox);

                conversation.macros.Add("TRAIN", conversation.CalledTrain.ID);
                conversation.macros.Add("TRACK", conversation.CalledTrain.On.Last.FriendlyName);


                conversation.CallOut(
                trackName,
                    CommSystem.Transceivers.Dispatcher, CommSystem.Transceivers.Track);
            }

        }

        private void CallSignal(Element element)
        {
            element.State = Element.ElementState.On;

            string s2 = "_BULB";

            string signalName = element.Name.Remove(element.Name.Length - s2.Length, s2.Length);

            Signal signal = simulation.SignalByName(signalName);

            CommConversation conversation = new CommConversation(
                this,
                CommConversation.ConversationType.DispatcherCallsSignal,
                "Signal " + signalName, "Signal " + signalName, this.simulation);
            element.OutGoing = conversation;

            conversation.HasPickupConditions = true;

            // Picks the train nearest to the signal: among trains whose last track's signal in
            // their current direction is this one, the smallest (track length - distance) - train
            // length wins. Example: 500 - 300 - 100 = 100. On a tie the first train found is kept,
            // because the test is strict.
            double shortest = double.MaxValue;
            conversation.StartPointName = signalName;
            conversation.CallingOut = true;
            foreach (Consist consist in simulation.consistList)
            {
                if (consist.On.Last.Signal(consist.CurrentDirection) == signal)
                {
                    double current = (consist.On.Length - consist.Distance) - consist.Length;
                    if (current < shortest)
                    {
                        conversation.CalledTrain = consist;
                        shortest = current;
                    }
                }                
            }
            if (conversation.CalledTrain != null)
            {
                // Macros are set only when a train was found, and CallOut is likewise made only
                // then.
                conversation.macros = new Dictionary<string, string>();
                conversation.macros.Add("THISBOX", simulation.ThisBox);
                conversation.macros.Add("TRAIN", conversation.CalledTrain.ID);
                conversation.macros.Add("SIGNAL", signal.Description);
                conversation.CallOut(
                signalName,
                    CommSystem.Transceivers.Dispatcher, CommSystem.Transceivers.Signal);
            }
        }


        private void elementTrack_onElementStateChange(object sender, EventArgs e, Element.ElementState PreviousState)
        {
            Element element = sender as Element;

            // Same pattern as the signal handler, but for tracks: Up answers or calls on the top
            // lamp.
            if (element.State == Element.ElementState.Up)
            {
                this.simulation.soundManager.Play("SwitchKeyNonNeutral");
                if (element.Top != null)
                {
                    if (element.Top.Conversation != null)
                    {
                        element.Top.Conversation.Pickup();
                        this.panel.commSystem.Lit--;
                    }
                    else
                    {
                         CallTrack(element.Top);
                         this.simulation.commSystem.Lock(element.Top.OutGoing);
                    }
                }
            }

            // Unlike Up, Down picks up any waiting conversation and then also calls the track.
            if (element.State == Element.ElementState.Down)
            {
                this.simulation.soundManager.Play("SwitchKeyNonNeutral");
                if (element.Bottom != null)
                {
                    if (element.Bottom.Conversation != null)
                    {
                        element.Bottom.Conversation.Pickup();
                        this.panel.commSystem.Lit--;
                    }   
                    // Call the track even if someone is already trying to call the dispatcher
                    CallTrack(element.Bottom);
                    this.simulation.commSystem.Lock(element.Bottom.OutGoing);
                }
            }

            if (element.State == Element.ElementState.Neutral)
            {
                this.simulation.soundManager.Play("SwitchKeyNeutral");
                // On return to neutral the thrown side's unanswered call is removed from the queue
                // and its lamp's next item is triggered.
                if (PreviousState == Element.ElementState.Down && element.Bottom != null)
                {
                    this.EndUnAnsweredCall(element.Bottom.OutGoing);
                    element.Bottom.TriggerNext();
                }

                if (PreviousState == Element.ElementState.Up)
                {
                    this.EndUnAnsweredCall(element.Top.OutGoing);
                    element.Top.TriggerNext();
                }

                this.CurrentColor++;
            }

            switch (element.State)
            {
                case Element.ElementState.Off:
                    this.ClearButtons();
                    this.LightChange();
                    break;
                case Element.ElementState.On:
                    this.LightChange();
                    break;
                default:
                    break;

            }
        }

        private void elementBlock_onElementStateChange(object sender, EventArgs e, Element.ElementState PreviousState)
        {
            Element element = sender as Element;

            // Block keys only answer waiting conversations and never start a call of their own.
            if (element.State == Element.ElementState.Up)
            {
                this.simulation.soundManager.Play("SwitchKeyNonNeutral");
                if (element.Top != null)
                {
                    if (element.Top.Conversation != null)
                    {
                        element.Top.Conversation.Pickup();
                        this.panel.commSystem.Lit--;
                    }
                }
            }

            if (element.State == Element.ElementState.Down)
            {
                this.simulation.soundManager.Play("SwitchKeyNonNeutral");
                if (element.Bottom != null)
                {
                    if (element.Bottom.Conversation != null)
                    {
                        element.Bottom.Conversation.Pickup();
                        this.panel.commSystem.Lit--;
                    }
                }
            }

            if (element.State == Element.ElementState.Neutral)
            {
                this.simulation.soundManager.Play("SwitchKeyNeutral");
                if (PreviousState == Element.ElementState.Down && element.Bottom != null)
                {
                    // EndUnAnsweredCall ignores a null OutGoing, so this works whether or not an
                    // outgoing call exists.
                    this.EndUnAnsweredCall(element.Bottom.OutGoing);
                    element.Bottom.TriggerNext();
                }

                if (PreviousState == Element.ElementState.Up)
                {
                    this.EndUnAnsweredCall(element.Top.OutGoing);
                    element.Top.TriggerNext();
                }

                this.CurrentColor++;
            }

            switch (element.State)
            {
                case Element.ElementState.Off:
                    this.ClearButtons();
                    this.LightChange();
                    break;
                case Element.ElementState.On:
                    this.LightChange();
                    break;

            }
        }
        #endregion
        #region Miscellaneous
        private void LightChange()
        {
            // Shared by every lamp change and by scrolling and resizing, so the indicators always
            // match the current scroll position.
            this.leftIndicator.Visible = this.ComputeLeftIndicator();
            this.rightIndicator.Visible = this.ComputeRightIndicator();
        }

        private void timer_onTimeChange(object sender, TimeChangeEventArgs e)
        {
            // The digital clock updates on every tick.
            this.digiClock.Update(this.simulation.timer.Now);

            // Added this so that the analog clock stops
            // jumping very minute, causing display lag.
            if (this.simulation.timer.SpeedMultiplier == 1
                || this.updateCount >= this.simulation.timer.SpeedMultiplier - 1)
            {
                // With SpeedMultiplier 4 the counter goes 0, 1, 2; the tick that finds 3 updates
                // the analog clock and resets the counter, so the hands move every fourth tick. At
                // multiplier 1 they move every tick.
                this.clock.Time = this.simulation.timer.Now;
                this.updateCount = 0;
            }
            else
            {
                ++this.updateCount;
            }
        }
        #endregion
        #region Comm System

        void commSystem_conversationTerminated(CommConversation conversation)
        {
            // Clears any controls hosted inside the list view when a conversation ends.
            conversationWindow.Controls.Clear();

            if (conversation.Success)
            {
                // A successful conversation is closed with a localized line framed by "=====" on a
                // green background.
                CommEndConfirmation("===== " + this.simulation.Loc.Get(84) + " =====", Color.FromArgb(186, 240, 174), this.CurrentColor);
            }
        }

        void commSystem_conversationBitFloated(string channel, string sender, string text)
        {
            // Floated lines from other parties get a yellow background.
            AddConversationBit(channel, sender, text, Color.FromArgb(255, 248, 142));
        }

        void commSystem_buttonRequested(object sender, string buttonID, int nextState, CommConversation conversation)
        {
            this.AddButton(buttonID, nextState, conversation);

        }

        void commSystem_buttonRequestedWithTag(object sender, string buttonID, int nextState, CommConversation conversation, object tag)
        {
            this.AddButtonWithTag(buttonID, nextState, conversation, tag);

        }

        private void button_Click(object sender, EventArgs e)
        {
            CommButton button = sender as CommButton;

            // A tagged button carries the train the dispatcher chose, which is stored on the
            // conversation before it advances.
            if (button.Tag != null)
            {
                button.Conversation.SelectedTrain = (Consist)button.Tag;
            }

            // Echoes the chosen reply as a line from "You". Buttons are cleared before
            // ProceedToNext, so any buttons added while the conversation advances stay visible.
            this.AddConversationBit(
                button.Conversation.Channel, this.Loc.Get(1, "You"), button.UnWrappedText, SystemColors.Window);
            this.ClearButtons();
            button.ProceedToNext();
        }

        #region UNUSED EVENTS
        
        private void CommunicationsForm_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void CommunicationsForm_KeyUp(object sender, KeyEventArgs e)
        {
        }


        private void conversationWindow_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
        }

        private void conversationWindow_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {           
            // The first two columns are filled with the palette colour whose index is stored in
            // the item's Tag, then given a black right border; the text column is drawn with the
            // default background.
            if (e.ColumnIndex < 2)
            {
                e.Graphics.FillRectangle(new SolidBrush(Colors[(int)e.Item.Tag]), e.Bounds);
                e.Graphics.DrawLine(Pens.Black, new Point(e.Bounds.Width - 1 + e.Bounds.X, e.Bounds.Y), new Point(e.Bounds.Width - 1 + e.Bounds.X, e.Bounds.Y + e.Bounds.Height - 1));
                e.DrawText();
            }
            else
            {
                e.DrawText();
            }
        }

        private void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {     
            this.conversationWindow.SuspendLayout();
            // The list view follows the left splitter panel, and the third column takes whatever
            // width the first two leave. Example: width 600 with columns of 80 and 120 leaves 400.
            this.conversationWindow.Width = this.splitContainer1.Panel1.Width;
            this.conversationWindow.Columns[2].Width = this.conversationWindow.Width - this.conversationWindow.Columns[0].Width - this.conversationWindow.Columns[1].Width;
            this.conversationWindow.ResumeLayout();
        }

        private void conversationWindow_Click(object sender, EventArgs e)
        {

        }
        private void copyToNotebookToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        #endregion

        internal void ToNoteBook(string text)
        {
            // Does nothing when no subscriber is attached.
            if (eo != null)
            {
                eo(text);
            }
        }


        private void conversationWindow_MouseDown(object sender, MouseEventArgs e)
        {
            ListViewHitTestInfo info = this.conversationWindow.HitTest(e.X, e.Y);

            // Right-clicking a line sends "transmitter: text" from sub-items 1 and 2 to the
            // notebook.
            if (e.Button == MouseButtons.Right)
            {
                if ((info.Item != null))
                    ToNoteBook(info.Item.SubItems[1].Text + ": " + info.Item.SubItems[2].Text);
            }
        }


        #endregion

        private void conversationWindow_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            // Headers are left to the default renderer, while rows are owner-drawn.
            e.DrawDefault = true;
        }

        #region clicking on the control breaks the form

        private void splitContainer_MouseDown(object sender, MouseEventArgs e)
        {
            // Records the control holding focus before the splitter takes the click.
            focused = this.getFocused(this.Controls);   
         }

        /// <summary>
        /// Walks down through containers whose ContainsFocus is true until it reaches the control
        /// that actually has focus; it returns null when nothing in the collection has focus.
        /// </summary>
        private Control getFocused(Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                if (control.Focused)
                {
                    return control;
                }
                else if (control.ContainsFocus)
                {
                    return getFocused(control.Controls);
                }
            }
            
            return null;
        }

        private void splitContainer_MouseUp(object sender, MouseEventArgs e)
        {
            
            if (focused != null)
            {
                // Gives focus back and clears the saved control, so a later click cannot restore a
                // stale one.
                focused.Focus();
                focused = null;
            }
           
        }

        private void hScrollbar_Scroll(object sender, ScrollEventArgs e)
        {
           
        }

        
        #endregion

        private void CommunicationsForm_ResizeEnd(object sender, EventArgs e)
        {
            
                
        }

        private void CommunicationsForm_Resize(object sender, EventArgs e)
        {
        }

        private void scrollBox_Resize(object sender, EventArgs e)
        {
            // The strip scrolls only horizontally, and a resize changes which lamps are hidden, so
            // the indicators are recomputed.
            this.scrollBox.VerticalScroll.Visible = false;
            this.leftIndicator.Visible = this.ComputeLeftIndicator();
            this.rightIndicator.Visible = this.ComputeRightIndicator();
        }

        private void callBox_MouseDown(object sender, MouseEventArgs e)
        {
            // The call key ignores the mouse while the simulation is paused and responds only
            // inside the call element's area.
            if (!this.simulation.timer.Paused)
            {
                if (this.panel.Within(e.Location, this.CallElement))
                {
                    this.CallElement.Press(e.Button);
                }
            }
        }

        private void callBox_MouseUp(object sender, MouseEventArgs e)
        {
            if (!this.simulation.timer.Paused)
            {
                if (this.panel.Within(e.Location, this.CallElement))
                {
                    this.CallElement.Release(e.Button);
                }
            }
        }

        private void scrollBox_Scroll(object sender, ScrollEventArgs e)
        {
            // Scrolling can hide or reveal waiting lamps, so both indicators are recomputed.
            this.leftIndicator.Visible = this.ComputeLeftIndicator();
            this.rightIndicator.Visible = this.ComputeRightIndicator();
        }

        internal void Bevel()
        {
            // Four frames at fixed coordinates around the key groups, all 134 pixels high at the
            // top margin; the values are literals rather than the computed group offsets.
            DrawBevel(11, neighboourSpacing, 277, 134, 0);

            DrawBevel(296, neighboourSpacing, 1185, 134, 0);

            DrawBevel(1490, neighboourSpacing, 918, 134, 0);

            DrawBevel(2418, neighboourSpacing, 166, 134, 0);
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the designer's component container when the form is disposed.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommunicationsForm));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.conversationWindow = new SimpleSignals.UI.SuperListView();
            this.Channel = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.transmitter = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.text = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.commMessageWindow = new System.Windows.Forms.TextBox();
            this.statementChooserPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.message = new System.Windows.Forms.Label();
            this.clockPanel = new System.Windows.Forms.Panel();
            this.rightIndicator = new Common.Helpers.SuperPanel();
            this.callBox = new System.Windows.Forms.PictureBox();
            this.scrollBox = new System.Windows.Forms.ScrollableControl();
            this.leftIndicator = new Common.Helpers.SuperPanel();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.clockPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.callBox)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.BackColor = System.Drawing.Color.Transparent;
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.conversationWindow);
            this.splitContainer1.Panel1.Controls.Add(this.commMessageWindow);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.statementChooserPanel);
            this.splitContainer1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer1_SplitterMoved);
            // 
            // conversationWindow
            // 
            this.conversationWindow.AllowDrop = true;
            resources.ApplyResources(this.conversationWindow, "conversationWindow");
            this.conversationWindow.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.conversationWindow.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Channel,
            this.transmitter,
            this.text});
            this.conversationWindow.FullRowSelect = true;
            this.conversationWindow.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.conversationWindow.HideSelection = false;
            this.conversationWindow.MultiSelect = false;
            this.conversationWindow.Name = "conversationWindow";
            this.conversationWindow.OwnerDraw = true;
            this.conversationWindow.ShowGroups = false;
            this.conversationWindow.UseCompatibleStateImageBehavior = false;
            this.conversationWindow.View = System.Windows.Forms.View.Details;
            this.conversationWindow.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.conversationWindow_DrawColumnHeader);
            this.conversationWindow.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.conversationWindow_DrawItem);
            this.conversationWindow.MouseDown += new System.Windows.Forms.MouseEventHandler(this.conversationWindow_MouseDown);
            this.conversationWindow.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.conversationWindow_DrawSubItem);
            this.conversationWindow.Click += new System.EventHandler(this.conversationWindow_Click);
            // 
            // Channel
            // 
            resources.ApplyResources(this.Channel, "Channel");
            // 
            // transmitter
            // 
            resources.ApplyResources(this.transmitter, "transmitter");
            // 
            // text
            // 
            resources.ApplyResources(this.text, "text");
            // 
            // commMessageWindow
            // 
            resources.ApplyResources(this.commMessageWindow, "commMessageWindow");
            this.commMessageWindow.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.commMessageWindow.Name = "commMessageWindow";
            this.commMessageWindow.ReadOnly = true;
            // 
            // statementChooserPanel
            // 
            resources.ApplyResources(this.statementChooserPanel, "statementChooserPanel");
            this.statementChooserPanel.BackColor = System.Drawing.SystemColors.Window;
            this.statementChooserPanel.Name = "statementChooserPanel";
            // 
            // message
            // 
            resources.ApplyResources(this.message, "message");
            this.message.BackColor = System.Drawing.Color.Gold;
            this.message.Name = "message";
            // 
            // clockPanel
            // 
            this.clockPanel.BackColor = System.Drawing.Color.Transparent;
            this.clockPanel.Controls.Add(this.message);
            this.clockPanel.Controls.Add(this.rightIndicator);
            this.clockPanel.Controls.Add(this.callBox);
            resources.ApplyResources(this.clockPanel, "clockPanel");
            this.clockPanel.Name = "clockPanel";
            // 
            // rightIndicator
            // 
            resources.ApplyResources(this.rightIndicator, "rightIndicator");
            this.rightIndicator.BackColor = System.Drawing.Color.Transparent;
            this.rightIndicator.Name = "rightIndicator";
            // 
            // callBox
            // 
            resources.ApplyResources(this.callBox, "callBox");
            this.callBox.Name = "callBox";
            this.callBox.TabStop = false;
            this.callBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.callBox_MouseDown);
            this.callBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.callBox_MouseUp);
            // 
            // scrollBox
            // 
            resources.ApplyResources(this.scrollBox, "scrollBox");
            this.scrollBox.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.scrollBox.Name = "scrollBox";
            this.scrollBox.Scroll += new System.Windows.Forms.ScrollEventHandler(this.scrollBox_Scroll);
            this.scrollBox.Resize += new System.EventHandler(this.scrollBox_Resize);
            // 
            // leftIndicator
            // 
            resources.ApplyResources(this.leftIndicator, "leftIndicator");
            this.leftIndicator.BackColor = System.Drawing.Color.Transparent;
            this.leftIndicator.Name = "leftIndicator";
            // 
            // CommunicationsForm
            // 
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.leftIndicator);
            this.Controls.Add(this.scrollBox);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.clockPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CommunicationsForm";
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.CommunicationsForm_KeyUp);
            this.Resize += new System.EventHandler(this.CommunicationsForm_Resize);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CommunicationsForm_KeyDown);
            this.ResizeEnd += new System.EventHandler(this.CommunicationsForm_ResizeEnd);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.clockPanel.ResumeLayout(false);
            this.clockPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.callBox)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private IContainer components;
        private Label message;
        private SplitContainer splitContainer1;
        private FlowLayoutPanel statementChooserPanel;
        /// <summary>
        /// Owner-drawn details view with channel, transmitter and text columns.
        /// </summary>
        private SuperListView conversationWindow;
        private ColumnHeader transmitter;
        private ColumnHeader text;
        private ColumnHeader Channel;
        /// <summary>
        /// Arrow panels that show when waiting lamps are scrolled out of view on that side.
        /// </summary>
        private SuperPanel leftIndicator;
        private SuperPanel rightIndicator;
        private Panel clockPanel;
        /// <summary>
        /// Hosts the call key, drawn on its own bitmap.
        /// </summary>
        private PictureBox callBox;
        /// <summary>
        /// Scrolls the wide CommPanel canvas horizontally.
        /// </summary>
        private ScrollableControl scrollBox;
        private TextBox commMessageWindow;


    }// CommunicationsForm
}// SimpleSignals.UI
