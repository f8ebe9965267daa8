/*
 * Shows a conversation log and a panel of reply buttons for the simulation's communication system.
 * Reply buttons are built into the chooser panel. Clicking one copies its tag into the
 * conversation's selection, logs the line as the player's, forwards it to commSystem, clears every
 * choice and then advances the conversation. Incoming and closing lines go through
 * AddConversationBit and CommEndConfirmation, which insert rows newest first, trim the log and
 * grow the list from header and row heights recorded while painting. The splitter's mouse handlers
 * put focus back where it was before a drag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SimpleSignals.UI
{
    public partial class TransceiverCommPanel : Form
    {
        /// <summary>
        /// Upper bound on log rows, held only because CullOldItems removes one row per call and
        /// runs after each single insert.
        /// </summary>
        const int MAX_ITEM_COUNT = 100;
        /// <summary>
        /// Zero until the first header and row paint events record real sizes, so early
        /// ComputeHeight calls use zeros.
        /// </summary>
        int headerHeight;
        int rowHeight;
        /// <summary>
        /// Control that had focus at splitter mouse down, restored and cleared on mouse up.
        /// </summary>
        Control focused = null;

        private Simulation.Sim simulation;

        public Simulation.Sim Simulation
        {
            get { return simulation; }
            set { simulation = value; }
        }

        public TransceiverCommPanel(Simulation.Sim simulation)
        {
            InitializeComponent();
            this.Simulation = simulation;
        }

        internal void AddButton(string name, int nextState, Comm.CommConversation conversation)
        {
            GetButton(name, nextState, conversation, null);
        }

        internal void AddButtonWithTag(string buttonID, int nextState, Comm.CommConversation conversation, object tag)
        {
            GetButton(buttonID, nextState, conversation, tag);
        }

        /// <summary>
        /// Returns nothing despite its name. The display text is wrapped at 45, while UnWrappedText
        /// keeps the original for logging and forwarding.
        /// </summary>
        private void GetButton(string buttonID, int nextState, Comm.CommConversation conversation, object tag)
        {
            CommButton button = new CommButton();
            button.Tag = tag;
            button.TabStop = false;
            button.NextState = nextState; 
            button.Conversation = conversation;
            button.Padding = new System.Windows.Forms.Padding(3);
            button.Margin = new Padding(0, 5, 0, 0);
            button.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
            button.BackColor = System.Drawing.SystemColors.ButtonFace;
            button.AutoEllipsis = false;
            button.AutoSize = true;
            button.TextAlign = ContentAlignment.MiddleLeft;
            button.Text = Common.Helpers.StringHelper.Wrap(buttonID, 45);
            button.UnWrappedText = buttonID;
            button.Click += new System.EventHandler(this.button_Click);
            button.MouseLeave += new System.EventHandler(this.button_MouseLeave);
            statementChooserPanel.Controls.Add(button);
            ComputeStatementChooserSize();
        }

        void button_MouseLeave(object sender, EventArgs e)
        {
            statementChooserPanel.Focus();
           
        }

        /// <summary>
        /// Width is the widest button plus its side margins; height starts at 20 and adds each
        /// button's height and top margin. Example: two 200x30 buttons with top margin 5 give 200
        /// by 20+35+35 = 90.
        /// </summary>
        private void ComputeStatementChooserSize()
        {
            Size size = new Size(5, 20);
            foreach (Control button in statementChooserPanel.Controls)
            {
                if (button.Width + button.Margin.Left + button.Margin.Right > size.Width)
                {
                    size.Width = button.Width + button.Margin.Left + button.Margin.Right;
                }
                size.Height += (button.Height + button.Margin.Top);
            }
            statementChooserPanel.MinimumSize = size;
        }

        /// <summary>
        /// The tag checks are independent, so a tag of none of these types leaves every selection
        /// unchanged.
        /// </summary>
        void button_Click(object sender, EventArgs e)
        {
            CommButton button = (CommButton)sender;
            if (button.Tag != null)
            {
                if (button.Tag is Vehicles.Consist) {
                    button.Conversation.SelectedTrain = (Vehicles.Consist)button.Tag;
                }
                if (button.Tag is Track) {
                    button.Conversation.SelectedTrack = (Track)button.Tag;
                }
                if (button.Tag is Vehicles.StackHelper)
                {
                    button.Conversation.SelectedHelper = (Vehicles.StackHelper)button.Tag;
                }
                if (button.Tag is TimeTable.TimeTableItem)
                {
                    button.Conversation.SelectedTimeTableItem = (TimeTable.TimeTableItem)button.Tag;
                }
            }
            string fromString = simulation.Loc.Get(1, "You");

            // The player's own lines always give the message label the Window background and reuse
            // the current row colour.
            AddConversationBit(button.Conversation.Channel, fromString, button.UnWrappedText, SystemColors.Window, CurrentColor);
            this.simulation.commSystem.OnCommunicationOutgoingMessage(button.Conversation, button.Conversation.Channel, fromString, button.UnWrappedText);
            // Clearing comes before ProceedToNext, so the panel is empty when the next step runs.
            ClearButtons();
            button.ProceedToNext();
        }

        internal void ClearButtons()
        {
            statementChooserPanel.Controls.Clear();
            // Resets to 5x5, not the 5x20 starting size ComputeStatementChooserSize uses.
            statementChooserPanel.MinimumSize = new Size(5,5);
        }

        int currentColor = 0;

        public int CurrentColor
        {
            get { return currentColor; }
            set { currentColor = value; }
        }

        /// <summary>
        /// Inserts at index 0, so the newest row is on top. The row Tag holds the colour index that
        /// DrawSubItem uses to index commForm.Colors, and the label shows only the latest text.
        /// </summary>
        internal void AddConversationBit(string channel, string transmit, string textStr, Color bgColor, int CurrentCol)
        {
            CurrentColor = CurrentCol;
            conversationWindow.SuspendLayout();

            ListViewItem item = new ListViewItem(channel);
            item.Tag = CurrentColor;
            item.SubItems.Add(new ListViewItem.ListViewSubItem(item, transmit));
            item.SubItems.Add(new ListViewItem.ListViewSubItem(item, textStr));
            conversationWindow.Items.Insert(0, item);
            conversationWindow.ResumeLayout();
            conversationWindow.PerformLayout();

            commMessageWindow.BackColor = bgColor;
            commMessageWindow.Text = textStr;

            CullOldItems();
            ComputeHeight();
        }

        private void CullOldItems()
        {
            if (conversationWindow.Items.Count > MAX_ITEM_COUNT)
            {
                // Drops the last row, which is the oldest.
                conversationWindow.Items.RemoveAt(conversationWindow.Items.Count-1);
            }
        }

        /// <summary>
        /// While rows exist, Math.Max stops the list from shrinking. Example: header 24 and row 17
        /// with 3 items give 75, but a list already 200 high stays 200. With no rows the height
        /// becomes the header plus 20.
        /// </summary>
        private void ComputeHeight()
        {
            int height = headerHeight + conversationWindow.Items.Count * rowHeight;
            if (conversationWindow.Items.Count > 0)
            {
                conversationWindow.Height = Math.Max(conversationWindow.Height, height);
            }
            else
            {
                conversationWindow.Height = height + 20;
            }
        }

        private void conversationWindow_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            // Recorded for ComputeHeight.
            headerHeight = e.Bounds.Height;
        }

        /// <summary>
        /// The channel and transmitter columns are filled with the row's colour and get a black
        /// line on their right edge; the text column gets only default text. Item.Tag must be an
        /// int, or the cast throws.
        /// </summary>
        private void conversationWindow_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            rowHeight = e.Bounds.Height;
            
            if (e.ColumnIndex < 2)
            {
                

                e.Graphics.FillRectangle(new SolidBrush(simulation.commForm.Colors[(int)e.Item.Tag]), e.Bounds);
                e.Graphics.DrawLine(Pens.Black,
                    new Point(e.Bounds.Width - 1 + e.Bounds.X, e.Bounds.Y),
                    new Point(e.Bounds.Width - 1 + e.Bounds.X, e.Bounds.Y + e.Bounds.Height - 1));
                e.DrawText();
            }
            else
            {
                e.DrawText();
            }
        }

        /// <summary>
        /// Remembers focus before a splitter drag takes it.
        /// </summary>
        private void splitContainer_MouseDown(object sender, MouseEventArgs e)
        {
            focused = getFocused(this.Controls);
        }

       

        /// <summary>
        /// Keeps the list one pixel wider than the left panel and gives the text column what is
        /// left. Example: panel 400 with columns 60 and 80 gives a width of 401 and a text column
        /// of 261.
        /// </summary>
        private void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            conversationWindow.SuspendLayout();
            conversationWindow.Width = splitContainer1.Panel1.Width + 1;
            conversationWindow.Columns[2].Width = conversationWindow.Width - conversationWindow.Columns[0].Width - conversationWindow.Columns[1].Width;
            conversationWindow.ResumeLayout();
        }

        /// <summary>
        /// Depth first: returns the focused control itself, or descends into the first child that
        /// contains focus; null if none do.
        /// </summary>
        private static Control getFocused(Control.ControlCollection controls)
        {
            foreach (Control c in controls)
            {
                if (c.Focused)
                    return c;
                else if (c.ContainsFocus)
                    return getFocused(c.Controls);
            }
            return null;
        }

        private void splitContainer_MouseUp(object sender, MouseEventArgs e)
        {
            if (focused == null)
                return;
            focused.Focus();
            focused = null;
        }

        private void conversationWindow_MouseDown(object sender, MouseEventArgs e)
        {
            ListViewHitTestInfo test = conversationWindow.HitTest(e.X, e.Y);
            // A right click on a row sends "transmitter: text" to the notebook.
            if (e.Button == MouseButtons.Right && test.Item != null)
            {
                this.simulation.commForm.ToNoteBook(test.Item.SubItems[1].Text + ": " + test.Item.SubItems[2].Text);
            }
        }

        private void TransceiverCommPanel_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// With COMMUNICATIONCOMPLETEEXPERT false, a row with an empty channel and transmitter is
        /// added; otherwise no row is added. In both cases the label background changes but its
        /// text does not. The setting must hold a bool, or the cast throws.
        /// </summary>
        internal void CommEndConfirmation(string textStr, Color bgColor, int CurrentCol)
        {
            CurrentColor = CurrentCol;
            if (!(bool)simulation.Settings["COMMUNICATIONCOMPLETEEXPERT"])
            {
                conversationWindow.SuspendLayout();
                
                ListViewItem item = new ListViewItem("");
                item.Tag = CurrentColor;
                item.SubItems.Add(new ListViewItem.ListViewSubItem(item, ""));
                item.SubItems.Add(new ListViewItem.ListViewSubItem(item, textStr));
                conversationWindow.Items.Insert(0, item);
                conversationWindow.ResumeLayout();
                conversationWindow.PerformLayout();

            }
            commMessageWindow.BackColor = bgColor;
            CullOldItems();
            ComputeHeight();
        }


    }
}
