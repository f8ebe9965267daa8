/*
 * Lets the player browse trains and give them movement orders. The upper list has one row per
 * train, filtered by staffing, and Sim's spawn, despawn and order-change events keep it current.
 * Picking a row fills the current and prepared order lists below it. Adding or editing an order
 * builds a sentence in orderSentence from a template for that order kind: tokens such as STATION,
 * TRACK or NEWID become named input controls and every other word becomes a label.
 * RunValidityCheck and SetListButtonsMode move the form through the EditMode states, and Done
 * copies the controls back by name into an order in the consist's PreparedOrders. The supervisor
 * button schedules the prepared orders for transfer, and Disconnect detaches the form from Sim.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using SimpleSignals;
using SimpleSignals.MovementOrders;
using SimpleSignals.Vehicles;
using Direction = SimpleSignals.Vehicles.Direction;
using SimpleSignals.Simulation;
using SimpleSignals.UI;
using System.Drawing;
using Compositing;

namespace Signals_Basic.Forms
{

    public partial class MovementOrdersForm : Form
    {
        /// <summary>
        /// Arrows written into order phrases: Left gives LEFTARROW and Right gives
        /// RIGHTARROW, matching the dir_left and dir_right images on the direction buttons.
        /// </summary>
        const string LEFTARROW = "<--";
        const string RIGHTARROW = "-->";
        /// <summary>
        /// When false the train list holds only consists with a driver; when true unstaffed
        /// consists are listed as well. The train list's context menu flips it and then sets
        /// RequireUpdate, which rebuilds the list unless a sentence is open.
        /// </summary>
        bool showUnstaffed = false;
        /// <summary>
        /// The control that had focus when a mouse button went down on splitContainer1. MouseUp
        /// gives focus back to it and then clears the field, so a splitter drag does not leave
        /// focus somewhere else.
        /// </summary>
        Control focused;

        Sim _sim;
        /// <summary>
        /// Wraps _sim, which the constructor sets and Disconnect clears. Handlers read _sim for
        /// localised text, order templates, station and track lookups and the clock.
        /// </summary>
        public Sim Simulation
        {
            get { return _sim; }
            set { _sim = value; }
        }


        /// <summary>
        /// Font for the fixed words and vehicle labels in the order sentence: 14 pixels, bold,
        /// generic sans serif. GetSentenceLabel and ShowUncouple share this single instance across
        /// all labels they create.
        /// </summary>
        readonly Font sentenceFont = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold,
            GraphicsUnit.Pixel);

        /// <summary>
        /// Backgrounds for the owner-drawn rows of orderList, currentList and preparedList. They
        /// are readonly but are assigned in the constructor from each list's BackColor after
        /// InitializeComponent, so they follow the designer colours.
        /// </summary>
        readonly Brush
            MAIN_BACKGROUND,
            CURRENT_BACKGROUND,
            PREPARED_BACKGROUND;


        /// <summary>
        /// The order being built by the open sentence, one field per kind. An add-menu handler
        /// creates a fresh one. When editing, the Fill*OrderProperties methods first replace it
        /// with the selected prepared order, so the edits land on that object. Cancel and a user
        /// close reset all five to null.
        /// </summary>
        RenumberOrder renumberAdded;
        TurnaroundOrder turnaroundAdded;
        CoupleOrder coupleAdded;
        UncoupleOrder uncoupleAdded;
        CallOrder callAdded;

        /// <summary>
        /// True from EnterEditMode until Done or Cancel. It makes the Fill*OrderProperties methods
        /// write into the selected prepared order and stops doneEditingButton_Click from appending
        /// a second copy. It also makes RunValidityCheck fall back to Editing rather than Adding.
        /// </summary>
        bool editing = false;

        /// <summary>
        /// yellowBox marks one sentence input that still needs a value. yellowControl colours the
        /// sentence panel while an add or edit is open and equals the prepared list's designer
        /// background. SetListButtonsMode sets the panel back to ControlLight when no sentence is
        /// open.
        /// </summary>
        readonly Color yellowBox = Color.FromArgb(255, 253, 96);
        readonly Color yellowControl = Color.FromArgb(255, 245, 187);

        /// <summary>
        /// The consist whose orders are shown. FillDetails sets it from the selected row's Tag and
        /// SetModeToOff sets it to null. The order-editing handlers dereference it without a null
        /// check, so they rely on a train being selected.
        /// </summary>
        Consist currentConsist;
        public Consist CurrentConsist
        {
            get { return currentConsist; }
            set { currentConsist = value; }
        }

        /// <summary>
        /// Off means no train is selected. The three Allow values are browsing a train, each with
        /// its own set of permitted list buttons. Adding and Editing mean a sentence is open but
        /// incomplete. AddValid and EditValid mean the sentence is complete, and they are the only
        /// modes that enable Done.
        /// </summary>
        public enum EditMode
        {
            Off,
            AllowEditAddDelete,
            AllowAddEdit,
            AllowAdd,
            Adding,
            Editing,
            AddValid,
            EditValid
        }
        /// <summary>
        /// The kind of order the open sentence belongs to, one value for each of the five
        /// MovementOrder.Kind values handled here, plus None. ShowOrder or an add-menu handler sets
        /// it. The *Valid checks, RunValidityCheck and FillOrderProperties dispatch on it.
        /// </summary>
        public enum EditType
        {
            None,
            Renumber,
            Turnaround,
            Couple,
            Uncouple,
            Call
        }
        EditType EditOrderType = EditType.None;

        /// <summary>
        /// Owning main window; viewConsistToolStripMenuItem_Click uses its ConsistViewer.
        /// </summary>
        Main parent;
        public Main Parent { get { return parent; } set { parent = value; } }

        /// <summary>
        /// Localised 'any' (string 3000), assigned in the constructor. It is item 0 of every track
        /// combo and stands for no particular track. The Fill methods store it as an empty Track,
        /// and the phrase builders print it wherever Track is empty.
        /// </summary>
        readonly string unspecified = "";
        /// <summary>
        /// Localised plural and singular of 'order'. CorrectOrderString picks one of them to label
        /// the count columns of the train list.
        /// </summary>
        readonly string ORDER_STRING,
            ORDER_STRING_SINGULAR;

        bool requireUpdate = false;
        /// <summary>
        /// Setting this to true rebuilds the train list and the detail lists immediately, but only
        /// in Off or one of the three Allow modes. While a sentence is open, nothing is rebuilt and
        /// the flag stays true. cancelEditingButton_Click then performs the deferred rebuild.
        /// </summary>
        public bool RequireUpdate
        {
            get { return requireUpdate; }
            set
            {
                requireUpdate = value;
                if (RequireUpdate)
                {
                    if (Mode == EditMode.Off || Mode == EditMode.AllowAdd ||
                        Mode == EditMode.AllowAddEdit || Mode == EditMode.AllowEditAddDelete)
                    {
                        GetCurrentTrains();
                        FillDetails();
                    }
                }
            }
        }
        /// <summary>
        /// Current EditMode. SetListButtonsMode writes it together with the matching button states,
        /// while the public Mode setter changes only the value.
        /// </summary>
        EditMode mode = EditMode.Off;

        /// <summary>
        /// The order of steps matters. InitializeComponent must create the controls before the
        /// saved size, location and splitter distance can be applied to them. _sim must be assigned
        /// before GetCurrentTrains and the tab-text helpers, which read it. Saved workspace values
        /// are used only when RememberWorkspace is on and Is.Valid accepts each value.
        /// </summary>
        public MovementOrdersForm(Sim simulation, Main parent)
        {
            InitializeComponent();
            Parent = parent;
            if (Signals_Basic.Properties.Settings.Default.RememberWorkspace)
            {
                if (Common.Helpers.Is.Valid(Signals_Basic.Properties.Settings.Default.MovementOrdersSize))
                {
                    this.Size = Signals_Basic.Properties.Settings.Default.MovementOrdersSize;
                }
                if (Common.Helpers.Is.Valid(Signals_Basic.Properties.Settings.Default.MovementOrdersLocation))
                {
                    this.Location = Signals_Basic.Properties.Settings.Default.MovementOrdersLocation;
                }
                if (Common.Helpers.Is.Valid(Signals_Basic.Properties.Settings.Default.MovementOrdersSplitter))
                {
                    superSplitter1.SplitterDistance = Signals_Basic.Properties.Settings.Default.MovementOrdersSplitter;
                }
            }
            // Each brush copies its list's designer BackColor, so changing a list colour in the
            // designer also changes how CustomDrawListView paints its rows.
            MAIN_BACKGROUND = new SolidBrush(orderList.BackColor);
            CURRENT_BACKGROUND = new SolidBrush(currentList.BackColor);
            PREPARED_BACKGROUND = new SolidBrush(preparedList.BackColor);

            _sim = simulation;
            // Loc.Get takes a string number and a fallback text. The results are kept in readonly
            // fields that the list and phrase code reads on every fill.
            this.unspecified = simulation.Loc.Get(3000u, "any");

            ORDER_STRING = simulation.Loc.Get(3003u, "orders");
            ORDER_STRING_SINGULAR = simulation.Loc.Get(3008u, "order");

            // MovementOrderListViewSorter decides the row order of the train list.
            // GetCurrentTrains calls Sort after every rebuild.
            this.orderList.ListViewItemSorter = new MovementOrderListViewSorter();
            // The list is filled before the Sim events are attached, so any train that spawns
            // afterwards arrives through schedule_OnSpawn.
            GetCurrentTrains();

            // Three Sim events keep the list current: an order change sets RequireUpdate, a spawn
            // adds a row and a despawn removes one. Disconnect detaches the same three.
            simulation.consistList.onMovementOrdersChange
                    += new OnMovementOrdersChange(consistList_onMovementOrdersChange);
            simulation.schedule.OnSpawn += new SimpleSignals.TimeTable.OnSpawn(schedule_OnSpawn);
            simulation.OnDeSpawn += new OnDespawn(simulation_OnDeSpawn);

            // The phrase column takes whatever width column 0 leaves, minus a 5-pixel margin. With
            // a client width of 300 and a 20-pixel first column it becomes 275. The Resize
            // handlers repeat this rule.
            currentList.Columns[1].Width = currentList.ClientSize.Width - currentList.Columns[0].Width - 5;
            preparedList.Columns[1].Width = preparedList.ClientSize.Width - preparedList.Columns[0].Width - 5;

            // Column 3 of the train list takes the space left by columns 0 to 2, less 5 pixels. A
            // client width of 500 with columns of 20, 100 and 120 gives 255.
            orderList.Columns[3].Width = orderList.ClientSize.Width - orderList.Columns[0].Width -
            orderList.Columns[1].Width - orderList.Columns[2].Width - 5;

            // Empty IDs give the bare tab titles. Off then disables every list, sentence and
            // reorder button until a train is picked.
            SetCurrentTabText(""); SetPreparedTabText("");
            this.SetListButtonsMode(EditMode.Off);
        }

        /// <summary>
        /// Detaches the form from the simulation. Removing a new delegate instance works because C#
        /// delegates compare equal when they wrap the same method on the same object. Row Tags are
        /// set to null before Clear so the list drops its references to consists. _sim is cleared
        /// last, after its events have been unhooked.
        /// </summary>
        public void Disconnect()
        {
            _sim.consistList.onMovementOrdersChange -= consistList_onMovementOrdersChange;
            _sim.schedule.OnSpawn -= new SimpleSignals.TimeTable.OnSpawn(schedule_OnSpawn);
            _sim.OnDeSpawn -= new OnDespawn(simulation_OnDeSpawn);


            foreach (ListViewItem item in orderList.Items)
            {
                item.Tag = null;
            }
            orderList.Clear();
            _sim = null;
        }

        public EditMode Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        /// <summary>
        /// Sets Mode, then the enabled state of every list button, the tab control and the train
        /// list, and the colour of the sentence panel. The three Allow modes keep the train list
        /// and tabs usable. They enable add, edit or delete only when a consist is chosen and its
        /// orders are not locked. The four sentence modes disable the list and tabs so the
        /// selection cannot change under an open sentence.
        /// </summary>
        private void SetListButtonsMode(EditMode editMode)
        {
            Mode = editMode;
            switch (editMode)
            {
                // No train chosen: all list, sentence and reorder buttons are off and the panel
                // returns to ControlLight, while the train list and tabs stay usable.
                case EditMode.Off:
                    {
                        this.editButton.Enabled = false;
                        this.addButton.Enabled = false;
                        this.deleteButton.Enabled = false;

                        this.editOrderTabs.Enabled = true;
                        this.doneEditingButton.Enabled = false;
                        this.cancelEditingButton.Enabled = false;

                        this.supervisorButton.Enabled = false;

                        this.orderList.Enabled = true;

                        reorder_down.Enabled = false;
                        reorder_up.Enabled = false;

                        orderSentence.BackColor = SystemColors.ControlLight;
                        panel2.BackColor = SystemColors.ControlLight;


                        break;
                    }
                // Chosen when the selected order is the first or the last, the only positions
                // DeleteOrderAndUpdate can remove.
                case EditMode.AllowEditAddDelete:
                    {
                        if (CurrentConsist != null && !CurrentConsist.OrdersLocked)
                        {
                            this.addButton.Enabled = true;
                            this.editButton.Enabled = true;
                            this.deleteButton.Enabled = true;
                        }
                        else
                        {
                            this.addButton.Enabled = false;
                            this.editButton.Enabled = false;
                            this.deleteButton.Enabled = false;
                        }
                        this.editOrderTabs.Enabled = true;
                        this.doneEditingButton.Enabled = false;
                        this.cancelEditingButton.Enabled = false;

                        if (CurrentConsist != null)
                        {
                            supervisorButton.Enabled = false;
                        }
                        else
                        {
                            this.supervisorButton.Enabled = false;
                        }
                        this.orderList.Enabled = true;
                        orderSentence.BackColor = SystemColors.ControlLight;
                        panel2.BackColor = SystemColors.ControlLight;

                        // The reorder arrows depend on the selected tab and the prepared selection
                        // rather than on the mode, so SetReorderMode decides them.
                        SetReorderMode();

                        break;
                    }
                // Selected order lies between the first and the last. Delete stays off because
                // only an end of the list can be removed.
                case EditMode.AllowAddEdit:
                    {
                        if (CurrentConsist != null && !CurrentConsist.OrdersLocked)
                        {
                            this.addButton.Enabled = true;
                            this.editButton.Enabled = true;
                        }
                        else
                        {
                            this.addButton.Enabled = false;
                            this.editButton.Enabled = false;
                        }
                        this.deleteButton.Enabled = false;

                        this.editOrderTabs.Enabled = true;
                        this.doneEditingButton.Enabled = false;
                        this.cancelEditingButton.Enabled = false;
                        if (CurrentConsist != null)
                        {
                            supervisorButton.Enabled = false;
                        }
                        else
                        {
                            this.supervisorButton.Enabled = false;
                        }
                        this.orderList.Enabled = true;
                        orderSentence.BackColor = SystemColors.ControlLight;
                        panel2.BackColor = SystemColors.ControlLight;

                        SetReorderMode();
                        break;
                    }
                // No order selected, or a train has just been picked: only Add is offered, and
                // only for a consist whose orders are not locked.
                case EditMode.AllowAdd:
                    {
                        this.editButton.Enabled = false;
                        if (CurrentConsist != null && !CurrentConsist.OrdersLocked)
                        {
                            this.addButton.Enabled = true;
                        }
                        else
                        {
                            this.addButton.Enabled = false;
                        }
                        this.deleteButton.Enabled = false;

                        this.editOrderTabs.Enabled = true;
                        this.doneEditingButton.Enabled = false;
                        this.cancelEditingButton.Enabled = false;
                        if (CurrentConsist != null)
                        {
                            supervisorButton.Enabled = false;
                        }
                        else
                        {
                            this.supervisorButton.Enabled = false;
                        }
                        this.orderList.Enabled = true;
                        orderSentence.BackColor = SystemColors.ControlLight;
                        panel2.BackColor = SystemColors.ControlLight;

                        SetReorderMode();
                        break;
                    }
                // Sentence open and incomplete. Only Cancel is active. The disabled train list
                // also makes AddTrainToOrderList and RemoveTrainFromOrderList defer their work to
                // RequireUpdate.
                case EditMode.Adding:
                    {
                        this.editButton.Enabled = false;
                        this.addButton.Enabled = false;
                        this.deleteButton.Enabled = false;

                        this.editOrderTabs.Enabled = false;
                        this.doneEditingButton.Enabled = false;
                        this.cancelEditingButton.Enabled = true;
                        this.supervisorButton.Enabled = false;

                        this.orderList.Enabled = false;
                        reorder_down.Enabled = false;
                        reorder_up.Enabled = false;

                        orderSentence.BackColor = yellowControl;
                        panel2.BackColor = yellowControl;

                        break;
                    }
                case EditMode.Editing:
                    {
                        this.editButton.Enabled = false;
                        this.addButton.Enabled = false;
                        this.deleteButton.Enabled = false;

                        this.editOrderTabs.Enabled = false;
                        this.doneEditingButton.Enabled = false;
                        this.cancelEditingButton.Enabled = true;
                        this.supervisorButton.Enabled = false;

                        this.orderList.Enabled = false;
                        reorder_down.Enabled = false;
                        reorder_up.Enabled = false;

                        orderSentence.BackColor = yellowControl;
                        panel2.BackColor = yellowControl;
                        break;
                    }
                // Same as Editing except that Done is enabled.
                case EditMode.EditValid:
                    {
                        this.editButton.Enabled = false;
                        this.addButton.Enabled = false;
                        this.deleteButton.Enabled = false;

                        this.editOrderTabs.Enabled = false;
                        this.doneEditingButton.Enabled = true;
                        this.cancelEditingButton.Enabled = true;
                        this.supervisorButton.Enabled = false;

                        this.orderList.Enabled = false;
                        reorder_down.Enabled = false;
                        reorder_up.Enabled = false;

                        orderSentence.BackColor = yellowControl;
                        panel2.BackColor = yellowControl;
                        break;
                    }
                // RunValidityCheck picks this for any complete sentence, whether adding or
                // editing. Done and Cancel are both enabled.
                case EditMode.AddValid:
                    {
                        this.editButton.Enabled = false;
                        this.addButton.Enabled = false;
                        this.deleteButton.Enabled = false;

                        this.editOrderTabs.Enabled = false;
                        this.doneEditingButton.Enabled = true;
                        this.cancelEditingButton.Enabled = true;
                        this.supervisorButton.Enabled = false;

                        this.orderList.Enabled = false;
                        reorder_down.Enabled = false;
                        reorder_up.Enabled = false;

                        orderSentence.BackColor = yellowControl;
                        panel2.BackColor = yellowControl;
                        break;
                    }
            }
        }

        /// <summary>
        /// Clears the yellow marker as soon as the text changes, then re-checks the sentence. The
        /// colour is not set back to yellow if the box is emptied again.
        /// </summary>
        private void textbox_TextChanged(object sender, EventArgs e)
        {
            (sender as TextBox).BackColor = SystemColors.Window;
            RunValidityCheck();
        }

        /// <summary>
        /// Picking a station enables the TRACK combo and refills it with that station's tracks,
        /// then re-checks the sentence. The loop stops at the first control named TRACK. If the
        /// sentence has no TRACK control, only the check runs.
        /// </summary>
        private void stationCombo_SelectedValueChanged(object sender, EventArgs e)
        {
            (sender as ComboBox).BackColor = SystemColors.Window;
            foreach (Control control in orderSentence.Controls)
            {
                if (control.Name == "TRACK")
                {
                    ComboBox trackCombo = control as ComboBox;
                    trackCombo.Enabled = true; 
                    trackCombo.BackColor = SystemColors.Window;
                    this.FillTrackListForStation(trackCombo, (sender as ComboBox).Text);
                    break;
                }
            }
            RunValidityCheck();
        }

        private void trackCombo_SelectedValueChanged(object sender, EventArgs e)
        {
            RunValidityCheck();
        }

        /// <summary>
        /// The Tag holds the Direction and the image follows it: Left shows dir_left, Right
        /// shows dir_right. Each click flips both.
        /// </summary>
        private void directionButton_Click(object sender, EventArgs e)
        {
            Button button = sender as Button;

            Direction dir = (Direction)button.Tag;
            if (dir.Equals(Direction.Left))
            {
                button.Tag = Direction.Right;
                button.Image = Signals_Basic.Properties.Resources.dir_right;
            }
            else
            {
                button.Tag = Direction.Left;
                button.Image = Signals_Basic.Properties.Resources.dir_left;
            }
            RunValidityCheck();
        }

        /// <summary>
        /// Opens UncoupleSelectionForm as a modal dialog centred on the mouse. It is seeded with
        /// the consist's direction, its vehicles and the index stored in the button's Tag.
        /// Afterwards the chosen index goes back into the Tag, where FillUncoupleOrderProperties
        /// reads it, and the button text and the VEHLEFT and VEHRIGHT labels are recomputed from
        /// it. With fewer than two vehicles there is no coupling to choose, so nothing opens.
        /// </summary>
        private void indexButton_Click(object sender, EventArgs e)
        {
            Button button = sender as Button;
            if (CurrentConsist.Vehicles.CarCount < 2) return;
            UncoupleSelectionForm frm = new UncoupleSelectionForm(_sim, CurrentConsist.CurrentDirection,
                CurrentConsist.Vehicles, (int)button.Tag, CurrentConsist.ID);
            frm.Location = new Point(MousePosition.X - frm.Width / 2, MousePosition.Y - frm.Height / 2);
            frm.ShowDialog();

            button.Tag = frm.SelectedIndex;

            string indices = ComputeUncoupleIndices(CurrentConsist, frm.SelectedIndex);

            button.Text = indices;
            orderSentence.Controls["VEHLEFT"].Text =
                    ComputeUncoupleLeftVehicle(CurrentConsist, frm.SelectedIndex);
            orderSentence.Controls["VEHRIGHT"].Text =
                    ComputeUncoupleRightVehicle(CurrentConsist, frm.SelectedIndex);

        }

        private void orderList_SelectedIndexChanged(object sender, EventArgs e)
        {
            FillDetails();
        }

        /// <summary>
        /// Row index of the last train FillDetails showed.
        /// </summary>
        int orderlistIndex = -1;

        /// <summary>
        /// Runs on every selection change in the train list. With one row selected, its Tag becomes
        /// CurrentConsist, both order lists are refilled, both tab titles get the train ID and the
        /// mode becomes AllowAdd. MultiSelect is off in the designer, so the only other count is 0,
        /// which clears everything through SetModeToOff.
        /// </summary>
        private void FillDetails()
        {
            if (orderList.SelectedItems.Count == 1)
            {
                orderlistIndex = orderList.Items.IndexOf(orderList.SelectedItems[0]);
                CurrentConsist = orderList.SelectedItems[0].Tag as Consist;
                FillDetails(CurrentConsist.CurrentOrders, currentList, CurrentConsist);
                FillDetails(CurrentConsist.PreparedOrders, preparedList, CurrentConsist);
                SetCurrentTabText(CurrentConsist.ID); SetPreparedTabText(CurrentConsist.ID);
                SetListButtonsMode(EditMode.AllowAdd);
            }
            else
            {
                SetModeToOff();

            }
        }

        /// <summary>
        /// Removes the row at once, or defers to a rebuild while an open sentence keeps the list
        /// disabled.
        /// </summary>
        private void simulation_OnDeSpawn(Consist consist)
        {
            RemoveTrainFromOrderList(consist);
        }

        /// <summary>
        /// Adds the spawned consist's row, with the same deferral as a despawn when the list is
        /// disabled.
        /// </summary>
        private void schedule_OnSpawn(Consist spawned, DateTime time)
        {
            AddTrainToOrderList(spawned);
        }

        /// <summary>
        /// A change to any consist's orders marks the list stale. The RequireUpdate setter rebuilds
        /// it at once unless a sentence is open.
        /// </summary>
        private void consistList_onMovementOrdersChange(Consist train)
        {
            RequireUpdate = true;
        }

        /// <summary>
        /// The title is the localised 'Current Orders' followed by three spaces, the ID and two
        /// spaces, so ID 1A23 gives 'Current Orders   1A23  '. A null or empty ID drops the spacing
        /// and leaves the bare title.
        /// </summary>
        private void SetCurrentTabText(string ID)
        {
            string leftSpace = "   "; string rightSpace = "  "; 
            if (String.IsNullOrEmpty(ID))
            {
                leftSpace = ""; rightSpace = "";
            }
            CurrentTab.Text = _sim.Loc.Get(3001u, "Current Orders") + leftSpace + ID + rightSpace; 
        }

        private void SetPreparedTabText(string ID)
        {
            string leftSpace = "   "; string rightSpace = "  ";
            if (String.IsNullOrEmpty(ID))
            {
                leftSpace = ""; rightSpace = "";
            }
            PreparedTab.Text = _sim.Loc.Get(3002u, "Prepared Orders") + leftSpace + ID + rightSpace; 
        }

        /// <summary>
        /// Tab pages by position: index 0 is the current tab and index 1 the prepared tab, in the
        /// order the designer adds them.
        /// </summary>
        public TabPage PreparedTab
        {
            get { return editOrderTabs.TabPages[1]; }
        }

        public TabPage CurrentTab
        {
            get { return editOrderTabs.TabPages[0]; }
        }

        /// <summary>
        /// Opens an existing order as a sentence. The template is looked up by kind and by Variant
        /// of currentConsist, the same lookup FillDetails uses for the list phrase, so the sentence
        /// matches the text in the list. EditOrderType is set before the sentence is built because
        /// validation triggered while building dispatches on it.
        /// </summary>
        private void ShowOrder(MovementOrder order)
        {
            int variant = Variant(currentConsist, order.MovementKind);
            string[] template = _sim.movementOrderTemplates[order.MovementKind][variant];

            switch (order.MovementKind)
            {
                case MovementOrder.Kind.Renumber:
                    {
                        EditOrderType = EditType.Renumber;
                        this.ShowRenumber(order as RenumberOrder, template);
                        break;
                    }
                case MovementOrder.Kind.Turnaround:
                    {
                        EditOrderType = EditType.Turnaround;
                        this.ShowTurnaround(order as TurnaroundOrder, template);
                        break;
                    }
                case MovementOrder.Kind.Couple:
                    {
                        EditOrderType = EditType.Couple;
                        this.ShowCouple(order as CoupleOrder, template);
                        break;
                    }
                case MovementOrder.Kind.Uncouple:
                    {
                        EditOrderType = EditType.Uncouple;
                        this.ShowUncouple(order as UncoupleOrder, template);
                        break;
                    }
                case MovementOrder.Kind.Call:
                    {
                        EditOrderType = EditType.Call;
                        this.ShowCall(order as CallOrder, template);
                        break;
                    }
            }
        }

        /// <summary>
        /// Builds the sentence for a call order. The two combos are made first, then the template
        /// is walked: STATION and TRACK place the combos and every other entry becomes a label, so
        /// the template decides the word order. An empty station in the order turns the combo
        /// yellow. A station missing from GetStationNames stays unselected.
        /// </summary>
        private void ShowCall(CallOrder order, string[] template)
        {
            cancelEditingButton.Focus(); // Prevent accidental changes

            ComboBox station = new ComboBox();
            station.Name = "STATION";
            // The handler is attached before SelectedIndex is set below, so selecting the stored
            // station already raises stationCombo_SelectedValueChanged and a validity check.
            station.SelectedValueChanged += new EventHandler(stationCombo_SelectedValueChanged);
            station.DropDownStyle = ComboBoxStyle.DropDownList;
            station.Items.AddRange(_sim.GetStationNames());
            if (order.Station == null || (order.Station != null && order.Station.Length == 0))
            {
                station.BackColor = yellowBox;
            }
            else
            {
                station.BackColor = SystemColors.Window;
                if (station.Items.Contains(order.Station))
                {
                    station.SelectedIndex = station.Items.IndexOf(order.Station);
                }
            }

            ComboBox track = new ComboBox();
            track.Name = "TRACK";
            track.DropDownStyle = ComboBoxStyle.DropDownList;
            track.SelectedValueChanged += new EventHandler(trackCombo_SelectedValueChanged);
            // Tracks are loaded only when the order names a station, and FillTrackListForStation
            // puts 'any' first.
            if (track.Items.Count == 0 && order.Station != null && order.Station.Length > 0)
            {
                FillTrackListForStation(track, order.Station);
            }
            // A stored track is shown by its friendly name. If that name is not offered for the
            // station, item 0 ('any') is chosen. With a station but no track, 'any' is selected
            // and the combo enabled. With no station the combo stays disabled until one is picked.
            if (order.Track != null && order.Track.Length > 0)
            {
                if (track.Items.Contains(_sim.TrackByDescription(order.Track).FriendlyName))
                {
                    track.SelectedIndex = track.Items.IndexOf(_sim.TrackByDescription(order.Track).FriendlyName);
                }
                else
                {
                    track.SelectedIndex = 0;
                }
            }
            else if (order.Station != null && order.Station.Length > 0)
            {
                track.SelectedIndex = 0; track.Enabled = true;
            }
            else
            {
                track.Enabled = false;
            }

            foreach (string item in template)
            {
                bool written = false;
                if (item == "STATION")
                {
                    orderSentence.Controls.Add(station);
                    written = true;
                }
                if (item == "TRACK")
                {
                    orderSentence.Controls.Add(track);
                    written = true;
                }
                if (!written)
                {
                    orderSentence.Controls.Add(GetSentenceLabel(item));
                }
            }
        }

        /// <summary>
        /// Builds the uncouple sentence. Besides the station and track combos, it places two train
        /// ID boxes, a button holding the coupling index in its Tag, labels for the vehicles on
        /// each side of the split and one direction button per half. Each control is named after
        /// its token so that UncoupleValid and FillUncoupleOrderProperties can find it by key. The
        /// final RunValidityCheck sets the mode for the finished sentence.
        /// </summary>
        private void ShowUncouple(UncoupleOrder order, string[] template)
        {
            cancelEditingButton.Focus(); // Prevent accidental changes

            ComboBox station = new ComboBox();
            station.Name = "STATION";
            station.SelectedValueChanged += new EventHandler(stationCombo_SelectedValueChanged);
            station.DropDownStyle = ComboBoxStyle.DropDownList;
            station.Items.AddRange(_sim.GetStationNames());
            if (String.IsNullOrEmpty(order.Station))
            {
                station.BackColor = yellowBox;
            }
            else
            {
                station.BackColor = SystemColors.Window;
                if (station.Items.Contains(order.Station))
                {
                    station.SelectedIndex = station.Items.IndexOf(order.Station);
                }
            }

            ComboBox track = new ComboBox();
            track.Name = "TRACK";
            track.DropDownStyle = ComboBoxStyle.DropDownList;
            track.SelectedValueChanged += new EventHandler(trackCombo_SelectedValueChanged);
            if (track.Items.Count == 0 && order.Station != null && order.Station.Length > 0)
            {
                FillTrackListForStation(track, order.Station);
            }
            if (order.Track != null && order.Track.Length > 0)
            {
                if (track.Items.Contains(_sim.TrackByDescription(order.Track).FriendlyName))
                {
                    track.SelectedIndex = track.Items.IndexOf(_sim.TrackByDescription(order.Track).FriendlyName);
                }
                else
                {
                    track.SelectedIndex = 0;
                }
            }
            else if (order.Station != null && order.Station.Length > 0)
            {
                track.SelectedIndex = 0; track.Enabled = true;
            }
            else
            {
                track.Enabled = false;
            }

            foreach (string item in template)
            {
                bool written = false;
                if (item == "IDLEFT")
                {
                    orderSentence.Controls.Add(
                        GetTextBox(order.LeftID, "IDLEFT", "Train ID"));
                    written = true;
                }
                if (item == "IDRIGHT")
                {
                    orderSentence.Controls.Add(
                        GetTextBox(order.RightID, "IDRIGHT", "Train ID"));
                    written = true;
                }
                if (item == "CHOOSEINDEX")
                {
                    // The button text is the vehicle-number pair from ComputeUncoupleIndices and
                    // its Tag the zero-based index. Clicking it opens the picker in
                    // indexButton_Click.
                    Button chooseIndexButton = new Button();
                    chooseIndexButton.Name = "CHOOSEINDEX";
                    chooseIndexButton.Tag = order.UncoupleIndex;
                    string indices = ComputeUncoupleIndices(CurrentConsist, order.UncoupleIndex);
                    chooseIndexButton.Text = indices;
                    chooseIndexButton.UseVisualStyleBackColor = true;
                    chooseIndexButton.Padding = Padding.Empty;
                    chooseIndexButton.Click += new EventHandler(indexButton_Click);
                    chooseIndexButton.AutoSize = true;
                    chooseIndexButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    orderSentence.Controls.Add(chooseIndexButton);
                    written = true;
                }
                if (item == "VEHLEFT")
                {
                    // The label first gets the token as its text, then the vehicle description. A
                    // consist with one vehicle shows '???' because there is nothing to split.
                    Label vehLeft = new Label();
                    vehLeft.Name = "VEHLEFT";
                    vehLeft.Font = sentenceFont;
                    vehLeft.TextAlign = ContentAlignment.BottomLeft;
                    vehLeft.Padding = new Padding(0, 5, 0, 0);
                    vehLeft.Text = item;
                    vehLeft.Margin = Padding.Empty; vehLeft.AutoSize = true;
                    if (CurrentConsist.Vehicles.CarCount > 1)
                    {
                        vehLeft.Text = ComputeUncoupleLeftVehicle(CurrentConsist, order.UncoupleIndex);
                    }
                    else
                    {
                        vehLeft.Text = "???";
                    }

                    orderSentence.Controls.Add(vehLeft);
                    written = true;
                }
                if (item == "VEHRIGHT")
                {
                    Label vehRight = new Label();
                    vehRight.Name = "VEHRIGHT";
                    vehRight.Font = sentenceFont;
                    vehRight.TextAlign = ContentAlignment.BottomLeft;
                    vehRight.Padding = new Padding(0, 5, 0, 0);
                    vehRight.Text = item;
                    vehRight.Margin = Padding.Empty; vehRight.AutoSize = true;
                    if (CurrentConsist.Vehicles.CarCount > 1)
                    {
                        vehRight.Text = ComputeUncoupleRightVehicle(CurrentConsist, order.UncoupleIndex);
                    }
                    else
                    {
                        vehRight.Text = "???";
                    }
                    orderSentence.Controls.Add(vehRight);
                    written = true;
                }
                if (item == "STATION")
                {
                    orderSentence.Controls.Add(station);
                    written = true;
                }
                if (item == "TRACK")
                {
                    orderSentence.Controls.Add(track);
                    written = true;
                }
                if (item == "DIRECTIONLEFT")
                {
                    // The Tag and image are set together from DirectionLeft: any value other than
                    // Left is both shown and stored as Right. directionButton_Click flips the Tag,
                    // and UncoupleValid and FillUncoupleOrderProperties read it.
                    Button directionButtonLeft = new Button();
                    directionButtonLeft.Name = "DIRECTIONLEFT";
                    directionButtonLeft.UseVisualStyleBackColor = true;
                    directionButtonLeft.Tag = order.DirectionLeft;
                    if (order.DirectionLeft == Direction.Left)
                    {
                        directionButtonLeft.Image = Signals_Basic.Properties.Resources.dir_left;
                        directionButtonLeft.Tag = Direction.Left;
                    }
                    else
                    {
                        directionButtonLeft.Image = Signals_Basic.Properties.Resources.dir_right;
                        directionButtonLeft.Tag = Direction.Right;
                    }
                    directionButtonLeft.Padding = Padding.Empty;
                    directionButtonLeft.Click += new EventHandler(directionButton_Click);
                    directionButtonLeft.AutoSize = true;
                    directionButtonLeft.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    orderSentence.Controls.Add(directionButtonLeft);
                    written = true;
                }
                if (item == "DIRECTIONRIGHT")
                {
                    // Same rules as the left-half button, driven by DirectionRight.
                    Button directionButtonRight = new Button();
                    directionButtonRight.Name = "DIRECTIONRIGHT";
                    directionButtonRight.UseVisualStyleBackColor = true;
                    directionButtonRight.Tag = order.DirectionRight;
                    if (order.DirectionRight == Direction.Left)
                    {
                        directionButtonRight.Image = Signals_Basic.Properties.Resources.dir_left;
                        directionButtonRight.Tag = Direction.Left;
                    }
                    else
                    {
                        directionButtonRight.Image = Signals_Basic.Properties.Resources.dir_right;
                        directionButtonRight.Tag = Direction.Right;
                    }
                    directionButtonRight.Padding = Padding.Empty;
                    directionButtonRight.Click += new EventHandler(directionButton_Click);
                    directionButtonRight.AutoSize = true;
                    directionButtonRight.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    orderSentence.Controls.Add(directionButtonRight);
                    written = true;
                }
                if (!written)
                {
                    this.orderSentence.Controls.Add(GetSentenceLabel(item));
                    written = true;
                }
            }
            RunValidityCheck();

        }

        /// <summary>
        /// Turns the zero-based coupling index into the one-based numbers of the vehicles on either
        /// side of it. Index 2 gives 3 and 4, shown as "3 - 4" when the consist runs Left and
        /// "4 - 3" otherwise. A consist with fewer than two vehicles gets " ??? - ??? ".
        /// </summary>
        private static string ComputeUncoupleIndices(Consist CurrentCons, int uncoupleIndex)
        {
            string indices = "";
            if (CurrentCons.Vehicles.CarCount > 1)
            {
                int indexRight = uncoupleIndex + 1;
                indexRight++; uncoupleIndex++;
                if (CurrentCons.CurrentDirection == Direction.Left)
                {
                    indices = "" + uncoupleIndex + " - " + indexRight;
                }
                else
                {
                    indices = "" + indexRight + " - " + uncoupleIndex;
                }
                return indices;
            }
            return " ??? - ??? ";
        }

        /// <summary>
        /// Returns the vehicle on the left of the split. Right reads Vehicles[index + 1].
        /// Left counts from the far end, Vehicles[CarCount - index - 1]. With five vehicles and
        /// index 2 that is Vehicles[3] for Right and Vehicles[2] for Left. Together with the
        /// right-hand lookup, index must lie in 0 .. CarCount - 2.
        /// </summary>
        private static string ComputeUncoupleLeftVehicle(Consist CurrentCons, int uncoupleIndex)
        {
            if (CurrentCons.CurrentDirection == Direction.Right)
            {
                return CurrentCons.Vehicles[uncoupleIndex + 1].Description;
            }
            else
            {
                return CurrentCons.Vehicles[CurrentCons.Vehicles.CarCount - uncoupleIndex - 1].Description;
            }
        }

        /// <summary>
        /// Returns the vehicle on the right of the split: Vehicles[index] for Right,
        /// Vehicles[CarCount - index - 2] for Left. With five vehicles and index 2 that is
        /// Vehicles[2] and Vehicles[1].
        /// </summary>
        private static string ComputeUncoupleRightVehicle(Consist CurrentCons, int uncoupleIndex)
        {
            if (CurrentCons.CurrentDirection == Direction.Right)
            {
                return CurrentCons.Vehicles[uncoupleIndex].Description;
            }
            else
            {
                return CurrentCons.Vehicles[CurrentCons.Vehicles.CarCount - (uncoupleIndex + 1) - 1].Description;
            }
        }

        /// <summary>
        /// Builds the couple sentence: station and track combos, a partner ID box (SECONDID), a new
        /// ID box (NEWID) and one direction button. Unlike the uncouple buttons, this Tag keeps
        /// order.Direction exactly as given, while the image shows dir_left only for Left.
        /// </summary>
        private void ShowCouple(CoupleOrder order, string[] template)
        {
            cancelEditingButton.Focus(); // Prevent accidental changes

            ComboBox station = new ComboBox();
            station.Name = "STATION";
            station.SelectedValueChanged += new EventHandler(stationCombo_SelectedValueChanged);
            station.DropDownStyle = ComboBoxStyle.DropDownList;
            station.Items.AddRange(_sim.GetStationNames());
            if (String.IsNullOrEmpty(order.Station))
            {
                station.BackColor = yellowBox;
            }
            else
            {
                station.BackColor = SystemColors.Window;
                if (station.Items.Contains(order.Station))
                {
                    station.SelectedIndex = station.Items.IndexOf(order.Station);
                }
            }

            ComboBox track = new ComboBox();
            track.Name = "TRACK";
            track.DropDownStyle = ComboBoxStyle.DropDownList;
            track.SelectedValueChanged += new EventHandler(trackCombo_SelectedValueChanged);
            if (track.Items.Count == 0 && order.Station != null && order.Station.Length > 0)
            {
                FillTrackListForStation(track, order.Station);
            }
            if (order.Track != null && order.Track.Length > 0)
            {
                if (track.Items.Contains(_sim.TrackByDescription(order.Track).FriendlyName))
                {
                    track.SelectedIndex = track.Items.IndexOf(_sim.TrackByDescription(order.Track).FriendlyName);
                }
                else
                {
                    track.SelectedIndex = 0;
                }
            }
            else if (order.Station != null && order.Station.Length > 0)
            {
                track.SelectedIndex = 0; track.Enabled = true;
            }
            else
            {
                track.Enabled = false;
            }

            foreach (string item in template)
            {
                bool written = false;
                if (item == "SECONDID")
                {
                    this.orderSentence.Controls.Add(
                        GetTextBox(order.ID_Partner, "SECONDID", "Train ID"));
                    written = true;
                }
                if (item == "NEWID")
                {
                    orderSentence.Controls.Add(
                        GetTextBox(order.NewID, "NEWID", "Train ID"));
                    written = true;
                }
                if (item == "STATION")
                {
                    orderSentence.Controls.Add(station);
                    written = true;
                }
                if (item == "TRACK")
                {
                    orderSentence.Controls.Add(track);
                    written = true;
                }
                if (item == "DIRECTION")
                {
                    Button directionButton = new Button();
                    directionButton.Name = "DIRECTION";
                    directionButton.UseVisualStyleBackColor = true;
                    directionButton.Tag = order.Direction;
                    if (order.Direction == Direction.Left)
                    {
                        directionButton.Image = Signals_Basic.Properties.Resources.dir_left;
                    }
                    else
                    {
                        directionButton.Image = Signals_Basic.Properties.Resources.dir_right;
                    }
                    directionButton.Padding = Padding.Empty;
                    directionButton.Click += new EventHandler(directionButton_Click);
                    directionButton.AutoSize = true;
                    directionButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    orderSentence.Controls.Add(directionButton);
                    written = true;
                }
                if (!written)
                {
                    this.orderSentence.Controls.Add(GetSentenceLabel(item));
                    written = true;
                }
            }
            RunValidityCheck();
        }

        /// <summary>
        /// Builds the renumber sentence from the NEWID, STATION and TRACK tokens, using the same
        /// combo rules as the other Show methods but reading RenumberStation and RenumberTrack. It
        /// does not run RunValidityCheck at the end, so the mode comes from the caller or from a
        /// later input change.
        /// </summary>
        private void ShowRenumber(RenumberOrder order, string[] template)
        {
            cancelEditingButton.Focus(); // Prevent accidental changes

            ComboBox station = new ComboBox();
            station.Name = "STATION";
            station.SelectedValueChanged += new EventHandler(stationCombo_SelectedValueChanged);
            station.DropDownStyle = ComboBoxStyle.DropDownList;
            station.Items.AddRange(_sim.GetStationNames());
            if (order.RenumberStation == null || (order.RenumberStation != null && order.RenumberStation.Length == 0))
            {
                station.BackColor = yellowBox;
            }
            else
            {
                station.BackColor = SystemColors.Window;
                if (station.Items.Contains(order.RenumberStation))
                {
                    station.SelectedIndex = station.Items.IndexOf(order.RenumberStation);
                }
            }

            ComboBox track = new ComboBox();
            track.Name = "TRACK";
            track.DropDownStyle = ComboBoxStyle.DropDownList;
            track.SelectedValueChanged += new EventHandler(trackCombo_SelectedValueChanged);
            if (track.Items.Count == 0 && order.RenumberStation != null && order.RenumberStation.Length > 0)
            {
                FillTrackListForStation(track, order.RenumberStation);
            }
            if (order.RenumberTrack != null && order.RenumberTrack.Length > 0)
            {
                if (track.Items.Contains(_sim.TrackByDescription(order.RenumberTrack).FriendlyName))
                {
                    track.SelectedIndex = track.Items.IndexOf(_sim.TrackByDescription(order.RenumberTrack).FriendlyName);
                }
                else
                {
                    track.SelectedIndex = 0;
                }
            }
            else if (order.RenumberStation != null && order.RenumberStation.Length > 0)
            {
                track.SelectedIndex = 0; track.Enabled = true;
            }
            else
            {
                track.Enabled = false;
            }

            foreach (string item in template)
            {
                bool written = false;
                if (item == "NEWID")
                {
                    this.orderSentence.Controls.Add(
                        GetTextBox(order.RenumberID, "NEWID", "Train ID"));
                    written = true;
                }
                if (item == "STATION")
                {
                    orderSentence.Controls.Add(station);
                    written = true;
                }
                if (item == "TRACK")
                {
                    orderSentence.Controls.Add(track);
                    written = true;
                }
                if (!written)
                {
                    this.orderSentence.Controls.Add(GetSentenceLabel(item));
                    written = true;
                }
            }
        }

        /// <summary>
        /// In a turnaround sentence, STATION and TRACK are the only inputs, filled from
        /// TurnAroundStation and TurnAroundTrack. The rest of the template becomes labels.
        /// </summary>
        private void ShowTurnaround(TurnaroundOrder order, string[] template)
        {
            cancelEditingButton.Focus(); // Prevent accidental changes

            ComboBox station = new ComboBox();
            station.Name = "STATION";
            station.SelectedValueChanged += new EventHandler(stationCombo_SelectedValueChanged);
            station.DropDownStyle = ComboBoxStyle.DropDownList;
            station.Items.AddRange(_sim.GetStationNames());
            if (order.TurnAroundStation == null || (order.TurnAroundStation != null && order.TurnAroundStation.Length == 0))
            {
                station.BackColor = yellowBox;
            }
            else
            {
                station.BackColor = SystemColors.Window;
                if (station.Items.Contains(order.TurnAroundStation))
                {
                    station.SelectedIndex = station.Items.IndexOf(order.TurnAroundStation);
                }
            }

            ComboBox track = new ComboBox();
            track.Name = "TRACK";
            track.DropDownStyle = ComboBoxStyle.DropDownList;
            track.SelectedValueChanged += new EventHandler(trackCombo_SelectedValueChanged);
            if (track.Items.Count == 0 && order.TurnAroundStation != null && order.TurnAroundStation.Length > 0)
            {
                FillTrackListForStation(track, order.TurnAroundStation);
            }
            if (String.IsNullOrEmpty(order.TurnAroundTrack) == false)
            {
                if (track.Items.Contains(_sim.TrackByDescription(order.TurnAroundTrack).FriendlyName))
                {
                    track.SelectedIndex = track.Items.IndexOf(_sim.TrackByDescription(order.TurnAroundTrack).FriendlyName);
                }
                else
                {
                    track.SelectedIndex = 0;
                }
            }
            else if (String.IsNullOrEmpty(order.TurnAroundStation) == false)
            {
                track.SelectedIndex = 0; track.Enabled = true;
            }
            else
            {
                track.Enabled = false;
            }

            foreach (string item in template)
            {
                bool written = false;
                if (item == "STATION")
                {
                    orderSentence.Controls.Add(station);
                    written = true;
                }
                if (item == "TRACK")
                {
                    orderSentence.Controls.Add(track);
                    written = true;
                }
                if (!written)
                {
                    this.orderSentence.Controls.Add(GetSentenceLabel(item));
                    written = true;
                }
            }
        }

        /// <summary>
        /// Creates a SuperTextBox 70 pixels wide with the hint text, named after its token. Empty
        /// starting text makes it yellow. Its handlers re-check the sentence on each change, and
        /// they turn the simulator's keyboard shortcuts off while the box has focus and back on
        /// when it loses focus.
        /// </summary>
        private Control GetTextBox(string text, string name, string hint)
        {
            Common.Widgets.SuperTextBox tb = new Common.Widgets.SuperTextBox(hint);
            tb.Name = name;
            if (!String.IsNullOrEmpty(text))
            {
                tb.BackColor = SystemColors.Window;
                tb.Text = text;
            }
            else
            {
                tb.BackColor = yellowBox;
            }
            tb.Width = 70;
            tb.TextChanged += new EventHandler(textbox_TextChanged);
            tb.Enter += new EventHandler(textbox_Enter);
            tb.Leave += new EventHandler(textbox_Leave);

            return tb;
        }

        private void textbox_Leave(object sender, EventArgs e)
        {
            _sim.EnableShortCuts();
        }

        private void textbox_Enter(object sender, EventArgs e)
        {
            _sim.DisableShortCuts();
        }

        /// <summary>
        /// Label for a fixed template word. The text sits at the bottom of the label with 5 pixels
        /// of top padding and no margin, and AutoSize fits the width to the word.
        /// </summary>
        private Control GetSentenceLabel(string item)
        {
            Label label = new Label();
            label.Font = sentenceFont;
            label.TextAlign = ContentAlignment.BottomLeft;
            label.Padding = new Padding(0, 5, 0, 0);
            label.Text = item;
            label.Margin = Padding.Empty; label.AutoSize = true;
            return label;
        }

        /// <summary>
        /// Returns false unless a renumber sentence is open. An empty NEWID or STATION makes the
        /// sentence invalid. A token absent from the sentence is skipped by ContainsKey, and TRACK
        /// is not checked because 'any' is an acceptable choice.
        /// </summary>
        private bool RenumberValid()
        {
            bool valid = true;
            if (this.EditOrderType != EditType.Renumber) valid = false;
            if (valid && orderSentence.Controls.ContainsKey("NEWID") &&
                            orderSentence.Controls["NEWID"].Text == "")

            {
                valid = false;
            }
            if (valid && orderSentence.Controls.ContainsKey("STATION") &&
                            orderSentence.Controls["STATION"].Text == "")

            {
                valid = false;
            }
            return valid;
        }

        /// <summary>
        /// For a call order only the station must be filled.
        /// </summary>
        private bool CallValid()
        {
            bool valid = true;
            if (this.EditOrderType != EditType.Call) valid = false;
            if (valid && orderSentence.Controls.ContainsKey("STATION") &&
                            orderSentence.Controls["STATION"].Text == "")

            {
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// For a turnaround only the station must be filled; the track may stay at 'any'.
        /// </summary>
        private bool TurnaroundValid()
        {
            bool valid = true;
            if (this.EditOrderType != EditType.Turnaround) valid = false;
            if (valid && orderSentence.Controls.ContainsKey("STATION") &&
                            orderSentence.Controls["STATION"].Text == "")

            {
                valid = false;
            }
            return valid;
        }

        /// <summary>
        /// Every listed key that is present must be non-empty. Keys absent from the built template
        /// are skipped by ContainsKey, so the same checks serve either couple variant.
        /// </summary>
        private bool CoupleValid()
        {
            bool valid = true;
            if (this.EditOrderType != EditType.Couple) valid = false;
            if (valid && orderSentence.Controls.ContainsKey("STATION") &&
                            orderSentence.Controls["STATION"].Text == "")

            {
                valid = false;
            }
            if (valid && orderSentence.Controls.ContainsKey("IDLEFT") &&
                            orderSentence.Controls["IDLEFT"].Text == "")

            {
                valid = false;
            }
            if (valid && orderSentence.Controls.ContainsKey("IDRIGHT") &&
                            orderSentence.Controls["IDRIGHT"].Text == "")

            {
                valid = false;
            }
            if (valid && orderSentence.Controls.ContainsKey("NEWID") &&
                            orderSentence.Controls["NEWID"].Text == "")

            {
                valid = false;
            }
            return valid;
        }

        /// <summary>
        /// Besides a station, both train IDs must be filled and must differ, so 1A23 on both sides
        /// is rejected. The final check refuses any consist with fewer than two vehicles, whatever
        /// the inputs.
        /// </summary>
        private bool UncoupleValid()
        {
            bool valid = true;
            if (this.EditOrderType != EditType.Uncouple) valid = false;
            if (valid && orderSentence.Controls.ContainsKey("STATION") &&
                            orderSentence.Controls["STATION"].Text == "")

            {
                valid = false;
            }
            if (valid && orderSentence.Controls.ContainsKey("COUPLEID") &&
                            orderSentence.Controls["COUPLEID"].Text == "")

            {
                valid = false;
            }
            if (valid && orderSentence.Controls.ContainsKey("IDLEFT") &&
                orderSentence.Controls.ContainsKey("IDRIGHT"))
            {
                string iDLeft = orderSentence.Controls["IDLEFT"].Text;
                string iDRight = orderSentence.Controls["IDRIGHT"].Text;
                if (iDLeft == iDRight) valid = false;
                if (String.IsNullOrEmpty(iDLeft)) valid = false;
                if (String.IsNullOrEmpty(iDRight)) valid = false;
            }

            // Right is shown as a right arrow and Left as a left one. This rejects the pair
            // → ←, with the left half heading right and the right half heading left. Every other
            // pair is accepted.
            if (valid && orderSentence.Controls.ContainsKey("DIRECTIONLEFT") &&
                orderSentence.Controls.ContainsKey("DIRECTIONRIGHT"))
            {
                Button directionLeft = (Button)orderSentence.Controls["DIRECTIONLEFT"];
                Button directionRight = (Button)orderSentence.Controls["DIRECTIONRIGHT"];
                Direction dirLeft = (Direction)directionLeft.Tag;
                Direction dirRight = (Direction)directionRight.Tag;
                if (dirLeft == Direction.Right && dirRight == Direction.Left)
                {
                    valid = false;
                }
            }
            if (valid && CurrentConsist.Vehicles.CarCount < 2) { valid = false; }
            return valid;
        }

        /// <summary>
        /// Each check returns false unless its EditType is the active one, so at most one branch
        /// sets AddValid and at most one fallback branch runs. An incomplete sentence falls back to
        /// Editing or Adding according to the editing flag, while a complete one gets AddValid in
        /// both cases. With EditType.None no branch changes the mode.
        /// </summary>
        private void RunValidityCheck()
        {
            if (RenumberValid())
            {
                this.SetListButtonsMode(EditMode.AddValid);
            }
            else if (this.EditOrderType == EditType.Renumber)
            {
                if (editing)
                {
                    this.SetListButtonsMode(EditMode.Editing);
                }
                else
                {
                    this.SetListButtonsMode(EditMode.Adding);
                }
            }

            if (TurnaroundValid())
            {
                this.SetListButtonsMode(EditMode.AddValid);
            }
            else if (this.EditOrderType == EditType.Turnaround)
            {
                if (editing)
                {
                    this.SetListButtonsMode(EditMode.Editing);
                }
                else
                {
                    this.SetListButtonsMode(EditMode.Adding);
                }
            }

            if (CallValid())
            {
                this.SetListButtonsMode(EditMode.AddValid);
            }
            else if (this.EditOrderType == EditType.Call)
            {
                if (editing)
                {
                    this.SetListButtonsMode(EditMode.Editing);
                }
                else
                {
                    this.SetListButtonsMode(EditMode.Adding);
                }
            }

            if (CoupleValid())
            {
                this.SetListButtonsMode(EditMode.AddValid);
            }
            else if (this.EditOrderType == EditType.Couple)
            {
                if (editing)
                {
                    this.SetListButtonsMode(EditMode.Editing);
                }
                else
                {
                    this.SetListButtonsMode(EditMode.Adding);
                }
            }

            if (UncoupleValid())
            {
                this.SetListButtonsMode(EditMode.AddValid);
            }
            else if (this.EditOrderType == EditType.Uncouple)
            {
                if (editing)
                {
                    this.SetListButtonsMode(EditMode.Editing);
                }
                else
                {
                    this.SetListButtonsMode(EditMode.Adding);
                }
            }
        }
        #region Train Object Management

        /// <summary>
        /// Adds one row: an empty column 0, then the ID, then the current and prepared counts with
        /// the right word form, for example '1 order' or '3 orders'. The Tag holds the consist, and
        /// selection, drawing and Guid matching all read it. While an open sentence keeps the list
        /// disabled, no row is added and a rebuild is requested instead.
        /// </summary>
        private void AddTrainToOrderList(Consist train)
        {
            if (orderList.Enabled) // only update orderlist if it is not being updated.
            {
                ListViewItem trainItem = new ListViewItem();
                trainItem.Tag = train;

                trainItem.SubItems.Add(train.ID);
                trainItem.SubItems.Add(train.CurrentOrders.Count + " "
                    + CorrectOrderString(train.CurrentOrders.Count));
                trainItem.SubItems.Add(train.PreparedOrders.Count + " "
                    + CorrectOrderString(train.PreparedOrders.Count));
                orderList.Items.Add(trainItem);
            }
            else
            {
                RequireUpdate = true;
            }
        }

        /// <summary>
        /// The singular form is used only for exactly 1; 0 and every other count take the plural.
        /// </summary>
        private string CorrectOrderString(int count)
        {
            if (count == 1)
            {
                return ORDER_STRING_SINGULAR;
            }
            return ORDER_STRING;
        }



        /// <summary>
        /// FindItemWithText searches item and subitem texts, so it finds the ID in column 1. The
        /// first match is removed, and no match is ignored.
        /// </summary>
        private void RemoveTrainFromOrderList(Consist consist)
        {
            if (orderList.Enabled) // only update orderlist if it is not being updated.
            {
                ListViewItem trainItem = this.orderList.FindItemWithText(consist.ID);
                if (trainItem != null)
                {
                    this.orderList.Items.Remove(trainItem);
                }
            }
            else
            {
                this.RequireUpdate = true;
            }
        }

        /// <summary>
        /// Rebuilds the train list from the simulator's consists while keeping the selection. The
        /// selected consist's Guid is saved before Items.Clear, and after sorting the row with the
        /// same Guid is selected again and scrolled into view. Consists made only of cars are left
        /// out. The staffing test reduces to HasDriver or showUnstaffed.
        /// </summary>
        private void GetCurrentTrains()
        {
            string guid = "";
            if (this.orderList.SelectedItems.Count == 1)
            {
                guid = (this.orderList.SelectedItems[0].Tag as Consist).Guid;
            }

            orderList.Items.Clear();

            foreach (Consist train in _sim.consistList.ToArray())
            {
                if (!train.Vehicles.IsCarsOnly)
                {
                    if ((showUnstaffed && !train.HasDriver) || train.HasDriver)
                    {
                        AddTrainToOrderList(train);
                    }
                }
            }

            orderList.Sort();
            if (!String.IsNullOrEmpty(guid))
            {
                foreach (ListViewItem item in orderList.Items)
                {
                    if ((item.Tag as Consist).Guid == guid)
                    {
                        item.Selected = true; item.EnsureVisible();
                        break;
                    }
                }
            }
        }

        #endregion


        #region List controls and display

        /// <summary>
        /// Replaces every row of the given list with one row per order. Column 0 is blank, column 1
        /// holds the phrase built from the template for the order's kind and the consist's Variant,
        /// and the Tag holds the order itself. The consist goes into the list's Tag, where the add,
        /// delete, reorder and Done handlers fetch it.
        /// </summary>
        void FillDetails(IEnumerable<MovementOrder> movementorderList, ListView list, Consist consist)
        {
            list.Items.Clear();

            foreach (MovementOrder movementorder in movementorderList)
            {
                ListViewItem newItem = new ListViewItem();
                newItem.SubItems.Add(
                    ConvertOrderToPhrase(movementorder, _sim.movementOrderTemplates[movementorder.MovementKind][Variant(consist, movementorder.MovementKind)]));
                newItem.Tag = movementorder;

                list.Items.Add(newItem);
            }
            list.Tag = consist;
            SetReorderMode();
        }

        /// <summary>
        /// Picks template 0 or 1 for each order kind from the consist's make-up, and Renumber
        /// always uses 0. Turnaround uses 1 for a train set or a lone locomotive: &amp;&amp; binds
        /// tighter than ||, so the test reads IsTrainSet || (IsOnlyLocos &amp;&amp; CarCount == 1).
        /// Couple and Uncouple use 1 for train sets, and Call uses 1 for anything not loco-hauled.
        /// </summary>
        private int Variant(Consist consist, MovementOrder.Kind kind)
        {
            int result = 0;
            if (kind == MovementOrder.Kind.Turnaround)
            {
                if (consist.Vehicles.IsTrainSet || consist.Vehicles.IsOnlyLocos && consist.Vehicles.CarCount == 1)
                {
                    result = 1;
                }
            }
            if (kind == MovementOrder.Kind.Couple)
            {
                if (consist.Vehicles.IsTrainSet)
                {
                    result = 1;
                }
            }
            if (kind == MovementOrder.Kind.Call)
            {
                if (!consist.Vehicles.IsLocoHauled)
                {
                    result = 1;
                }
            }
            if (kind == MovementOrder.Kind.Uncouple)
            {
                if (consist.Vehicles.IsTrainSet)
                {
                    result = 1;
                }
            }

            return result;
        }


        /// <summary>
        /// Empties the sentence panel; the next Show call builds a fresh set of controls.
        /// </summary>
        private void ClearSentence()
        {
            orderSentence.Controls.Clear();
        }

        /// <summary>
        /// Item 0 is always the 'any' text. It is followed by the friendly names of the station's
        /// non-stack tracks, in the order GetTrackForStation returns them. If the combo shows no
        /// text after refilling, 'any' is selected.
        /// </summary>
        private void FillTrackListForStation(ComboBox trackCombo, string station)
        {
            trackCombo.Items.Clear();
            trackCombo.Items.Add(unspecified);
            foreach (Track track in _sim.GetTrackForStation(station))
            {
                if (track.IsStack == false)
                    trackCombo.Items.Add(track.FriendlyName);
            }
            if (trackCombo.Text == "")
            {
                trackCombo.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Dispatches to the builder for the order's kind; a kind not listed yields an empty
        /// phrase.
        /// </summary>
        private string ConvertOrderToPhrase(MovementOrder order, string[] template)
        {
            string phrase = "";
            switch (order.MovementKind)
            {
                case MovementOrder.Kind.Renumber:
                    {
                        phrase = ConvertRenumberOrderToPhrase(order as RenumberOrder, template);
                        break;
                    }
                case MovementOrder.Kind.Turnaround:
                    {
                        phrase = ConvertTurnAroundOrderToPhrase(order as TurnaroundOrder, template);
                        break;
                    }
                case MovementOrder.Kind.Couple:
                    {
                        phrase = ConvertCoupleOrderToPhrase(order as CoupleOrder, template);
                        break;
                    }
                case MovementOrder.Kind.Uncouple:
                    {
                        phrase = ConvertUncoupleOrderToPhrase(order as UncoupleOrder, template);
                        break;
                    }
                case MovementOrder.Kind.Call:
                    {
                        phrase = ConvertCallOrderToPhrase(order as CallOrder, template);
                        break;
                    }
            }
            return phrase;
        }

        /// <summary>
        /// Walks the template like ShowRenumber but builds text. Tokens give the order's values, an
        /// empty track gives 'any', and fixed words get a space on each side. Template ['Renumber
        /// to', 'NEWID', 'at', 'STATION'] with ID 1A23 and station X gives ' Renumber to 1A23 at
        /// X', which PhraseFormat trims to 'Renumber to 1A23 at X'.
        /// </summary>
        private string ConvertRenumberOrderToPhrase(RenumberOrder renumberOrder, string[] template)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string item in template)
            {
                bool written = false;
                if (item == "NEWID")
                {
                    sb.Append(renumberOrder.RenumberID); written = true;
                }
                if (item == "STATION")
                {
                    sb.Append(renumberOrder.RenumberStation); written = true;
                }
                if (item == "TRACK")
                {
                    if (String.IsNullOrEmpty(renumberOrder.RenumberTrack))
                    {
                        sb.Append(unspecified);
                    }
                    else
                    {
                        sb.Append(_sim.TrackByDescription(renumberOrder.RenumberTrack).FriendlyName);
                    }
                    written = true;
                }
                if (!written)
                {
                    sb.Append(" " + item + " ");
                }
            }
            return PhraseFormat(sb);
        }

        /// <summary>
        /// Same walk for a turnaround: only the station and the track, or 'any' in place of the
        /// track, are substituted.
        /// </summary>
        private string ConvertTurnAroundOrderToPhrase(TurnaroundOrder turnaroundOrder, string[] template)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string item in template)
            {
                bool written = false;
                if (item == "STATION")
                {
                    sb.Append(turnaroundOrder.TurnAroundStation); written = true;
                }
                if (item == "TRACK")
                {
                    if (String.IsNullOrEmpty(turnaroundOrder.TurnAroundTrack))
                    {
                        sb.Append(unspecified);
                    }
                    else
                    {
                        sb.Append(_sim.TrackByDescription(turnaroundOrder.TurnAroundTrack).FriendlyName);
                    }
                    written = true;
                }
                if (!written)
                {
                    sb.Append(" " + item + " ");
                }
            }
            return PhraseFormat(sb);
        }

        /// <summary>
        /// DIRECTION becomes an arrow padded with spaces; any Direction other than Left prints the
        /// right arrow.
        /// </summary>
        private string ConvertCoupleOrderToPhrase(CoupleOrder coupleOrder, string[] template)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string item in template)
            {
                bool written = false;
                if (item == "STATION")
                {
                    sb.Append(coupleOrder.Station); written = true;
                }
                if (item == "SECONDID")
                {
                    sb.Append(coupleOrder.ID_Partner); written = true;
                }
                if (item == "NEWID")
                {
                    sb.Append(coupleOrder.NewID); written = true;
                }
                if (item == "DIRECTION")
                {
                    if (coupleOrder.Direction == Direction.Left)
                    {
                        sb.Append(" " + LEFTARROW + " ");
                    }
                    else
                    {
                        sb.Append(" " + RIGHTARROW + " ");
                    }
                    written = true;
                }
                if (item == "TRACK")
                {
                    if (String.IsNullOrEmpty(coupleOrder.Track))
                    {
                        sb.Append(unspecified);
                    }
                    else
                    {
                        sb.Append(_sim.TrackByDescription(coupleOrder.Track).FriendlyName);
                    }
                    written = true;
                }
                if (!written)
                {
                    sb.Append(" " + item + " ");
                }
            }
            return PhraseFormat(sb);
        }

        /// <summary>
        /// The vehicle names and index numbers come from CurrentConsist rather than the order, so
        /// the phrase reflects the consist as it is at this moment. Each vehicle lookup sits in a
        /// try with an empty catch, so an index outside the current vehicles leaves '???' in the
        /// phrase.
        /// </summary>
        private string ConvertUncoupleOrderToPhrase(UncoupleOrder uncoupleOrder, string[] template)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string item in template)
            {
                bool written = false;
                if (item == "STATION")
                {
                    sb.Append(uncoupleOrder.Station); written = true;
                }
                if (item == "DIRECTIONLEFT")
                {
                    if (uncoupleOrder.DirectionLeft == Direction.Left)
                    {
                        sb.Append(" " + LEFTARROW + " ");
                    }
                    else
                    {
                        sb.Append(" " + RIGHTARROW + " ");
                    }
                    written = true;
                }
                if (item == "DIRECTIONRIGHT")
                {
                    if (uncoupleOrder.DirectionRight == Direction.Left)
                    {
                        sb.Append(" " + LEFTARROW + " ");
                    }
                    else
                    {
                        sb.Append(" " + RIGHTARROW + " ");
                    }
                    written = true;
                }

                if (item == "IDLEFT")
                {
                    sb.Append(uncoupleOrder.LeftID); written = true;
                }
                if (item == "IDRIGHT")
                {
                    sb.Append(uncoupleOrder.RightID); written = true;
                }
                if (item == "TRACK")
                {
                    if (String.IsNullOrEmpty(uncoupleOrder.Track))
                    {
                        sb.Append(unspecified);
                    }
                    else
                    {
                        sb.Append(_sim.TrackByDescription(uncoupleOrder.Track).FriendlyName);
                    }
                    written = true;
                }
                if (item == "VEHLEFT")
                {
                    string left = "???";
                    try
                    {
                        if (CurrentConsist.Vehicles.CarCount > 1)
                            left = ComputeUncoupleLeftVehicle(CurrentConsist, uncoupleOrder.UncoupleIndex);
                    }
                    catch { }
                    sb.Append(" " + left + " ");
                    written = true;
                }
                if (item == "VEHRIGHT")
                {
                    string right = "???";
                    try
                    {
                        if (CurrentConsist.Vehicles.CarCount > 1)
                            right = ComputeUncoupleRightVehicle(CurrentConsist, uncoupleOrder.UncoupleIndex);
                    }
                    catch { }
                    sb.Append(" " + right + " ");
                    written = true;
                }
                if (item == "CHOOSEINDEX")
                {
                    sb.Append(" " + ComputeUncoupleIndices(CurrentConsist, uncoupleOrder.UncoupleIndex) + " ");
                    written = true;
                }
                if (!written)
                {
                    sb.Append(" " + item + " ");
                }
            }
            return PhraseFormat(sb);
        }

        /// <summary>
        /// Call phrase: only the station and the track, or 'any' in place of the track, are
        /// substituted.
        /// </summary>
        private string ConvertCallOrderToPhrase(CallOrder callOrder, string[] template)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string item in template)
            {
                bool written = false;
                if (item == "STATION")
                {
                    sb.Append(callOrder.Station); written = true;
                }
                if (item == "TRACK")
                {
                    if (String.IsNullOrEmpty(callOrder.Track))
                    {
                        sb.Append(unspecified);
                    }
                    else
                    {
                        sb.Append(_sim.TrackByDescription(callOrder.Track).FriendlyName);
                    }
                    written = true;
                }
                if (!written)
                {
                    sb.Append(" " + item + " ");
                }
            }
            return PhraseFormat(sb);
        }

        /// <summary>
        /// Trims both ends and then turns each double space into one space in a single pass. Two
        /// adjacent fixed words ' a ' and ' b ' give ' a  b ', which becomes 'a b'.
        /// </summary>
        static string PhraseFormat(StringBuilder phrase)
        {
            return phrase.ToString().Trim().Replace("  ", " ");
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            EnterEditMode();
        }

        /// <summary>
        /// Opens the selected order for editing, and edits always happen on the prepared list. From
        /// the current tab, an empty prepared list is first seeded with a copy of the current
        /// orders. Then the prepared tab is selected and the item at the same index is selected.
        /// The tab change runs editOrderTabs_SelectedIndexChanged, so Editing is set afterwards to
        /// override the mode that handler chose. SelectedItems[0] is read, so an order must be
        /// selected.
        /// </summary>
        private void EnterEditMode()
        {
            this.SuspendLayout();
            editing = true;

            if (editOrderTabs.SelectedTab == CurrentTab)
            {
                int currentIndex = currentList.Items.IndexOf(currentList.SelectedItems[0]);
                if (CurrentConsist.PreparedOrders.Count == 0)
                {
                    CurrentConsist.PreparedOrders = new MovementOrderList(CurrentConsist.CurrentOrders);
                    FillDetails(CurrentConsist.PreparedOrders, preparedList, CurrentConsist);
                    GetCurrentTrains();
                }
                editOrderTabs.SelectedTab = PreparedTab;
                preparedList.Items[currentIndex].Selected = true;
                this.SetListButtonsMode(EditMode.Editing);
                this.ShowOrder(preparedList.SelectedItems[0].Tag as MovementOrder);
            }
            else
            {
                this.SetListButtonsMode(EditMode.Editing);
                this.ShowOrder(preparedList.SelectedItems[0].Tag as MovementOrder);
            }
            this.ResumeLayout();
        }

        /// <summary>
        /// Drops the open sentence and any half-built order and returns to AllowAdd. A rebuild that
        /// was deferred while the train list was disabled happens here.
        /// </summary>
        private void cancelEditingButton_Click(object sender, EventArgs e)
        {
            ClearSentence();
            this.SetListButtonsMode(EditMode.AllowAdd);

            renumberAdded = null;
            turnaroundAdded = null;
            coupleAdded = null;
            uncoupleAdded = null;
            callAdded = null;
            editing = false;
            if (RequireUpdate) { GetCurrentTrains(); }
        }

        /// <summary>
        /// Adding always targets the prepared orders. From the current tab, an empty prepared list
        /// is first seeded from the current orders and the tab switches. The order-type menu then
        /// opens at the add button's top-left corner, and the chosen item builds the sentence.
        /// </summary>
        private void addButton_Click(object sender, EventArgs e)
        {
            if (editOrderTabs.SelectedTab == CurrentTab)
            {
                if (CurrentConsist.PreparedOrders.Count == 0)
                {
                    CurrentConsist.PreparedOrders = new MovementOrderList(CurrentConsist.CurrentOrders);
                    FillDetails(CurrentConsist.PreparedOrders, preparedList, ((Consist)currentList.Tag));
                }
                editOrderTabs.SelectedTab = PreparedTab;
            }
            chooseOrderType.Show(addButton, new Point(0, 0));

        }

        /// <summary>
        /// Starts a new renumber order with an empty ID, station and track and builds its sentence.
        /// SetListButtonsMode(Adding) runs after the sentence is built and replaces any mode that
        /// validation chose while building, so Done stays off until the user changes an input.
        /// </summary>
        private void renumberToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EditOrderType = EditType.Renumber;
            this.renumberAdded = new RenumberOrder(Int32.MinValue, null, Int32.MinValue, "", "", "", -1);
            renumberAdded.UserCreated = true;
            this.ShowRenumber(renumberAdded,
                _sim.movementOrderTemplates[MovementOrder.Kind.Renumber][Variant(CurrentConsist, MovementOrder.Kind.Renumber)]);
            this.SetListButtonsMode(EditMode.Adding);
        }

        /// <summary>
        /// Starts a new turnaround order with an empty station and track and opens it in Adding
        /// mode.
        /// </summary>
        private void turnaroundToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EditOrderType = EditType.Turnaround;
            turnaroundAdded = new TurnaroundOrder(Int32.MinValue,  Int32.MinValue,  "",  "", "", -1);
            turnaroundAdded.UserCreated = true;
            this.ShowTurnaround(turnaroundAdded,
                _sim.movementOrderTemplates[MovementOrder.Kind.Turnaround][Variant(CurrentConsist,
                MovementOrder.Kind.Turnaround)]);
            this.SetListButtonsMode(EditMode.Adding);
        }

        /// <summary>
        /// The variant comes from the consist in preparedList.Tag, or from currentList.Tag when the
        /// prepared list has not been filled yet.
        /// </summary>
        private void coupleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EditOrderType = EditType.Couple;
            coupleAdded = new CoupleOrder(Int32.MinValue, "", Int32.MinValue, "", "", "", "", Direction.Left, false, false, -1);
            coupleAdded.UserCreated = true;
            Consist variantConsist = (Consist)preparedList.Tag;
            if (variantConsist == null)
            { variantConsist = (Consist)currentList.Tag; }
            this.ShowCouple(coupleAdded,
                _sim.movementOrderTemplates[MovementOrder.Kind.Couple][Variant(variantConsist,
                MovementOrder.Kind.Couple)]);
            this.SetListButtonsMode(EditMode.Adding);

        }

        /// <summary>
        /// The new uncouple order starts at coupling index 0 with both halves set to Left.
        /// </summary>
        private void uncoupleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EditOrderType = EditType.Uncouple;
            uncoupleAdded = new UncoupleOrder(Int32.MinValue, "", Int32.MinValue, "", "", "", "",
                0, Direction.Left, Direction.Left, -1, -1, false, false, -1);
            uncoupleAdded.UserCreated = true;
            this.ShowUncouple(uncoupleAdded,
                _sim.movementOrderTemplates[MovementOrder.Kind.Uncouple][Variant(CurrentConsist,
                MovementOrder.Kind.Uncouple)]);
            this.SetListButtonsMode(EditMode.Adding);
        }

        /// <summary>
        /// Starts a new call order with no station and an empty track and opens it in Adding mode.
        /// </summary>
        private void callDispatcherToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EditOrderType = EditType.Call;
            callAdded = new CallOrder(Int32.MinValue, null, Int32.MinValue, "", "", -1);
            callAdded.UserCreated = true;
            this.ShowCall(callAdded,
                _sim.movementOrderTemplates[MovementOrder.Kind.Call][Variant(CurrentConsist,
                MovementOrder.Kind.Call)]);
            this.SetListButtonsMode(EditMode.Adding);
        }


        /// <summary>
        /// Copies the sentence back into the order of the given type while layout is suspended;
        /// None does nothing.
        /// </summary>
        private void FillOrderProperties(EditType EditOrder)
        {
            this.SuspendLayout();
            switch (EditOrder)
            {
                case EditType.Renumber:
                    {
                        this.FillRenumberOrderProperties();
                        break;
                    }
                case EditType.Turnaround:
                    {
                        this.FillTurnaroundOrderProperties();
                        break;
                    }
                case EditType.Couple:
                    {
                        this.FillCoupleOrderProperties();
                        break;
                    }
                case EditType.Uncouple:
                    {
                        this.FillUncoupleOrderProperties();
                        break;
                    }
                case EditType.Call:
                    {
                        this.FillCallOrderProperties();
                        break;
                    }
                case EditType.None:
                    {
                        break;
                    }
            }
            this.ResumeLayout();
        }
        /// <summary>
        /// When editing, the target is the selected prepared order itself, so the changes apply to
        /// the object already in PreparedOrders. When adding, it is uncoupleAdded from the menu. A
        /// track of 'any' is stored as an empty string, and any other friendly name as that track's
        /// Description. Every control is fetched by token name, so all six tokens must be present
        /// in the sentence.
        /// </summary>
        private void FillUncoupleOrderProperties()
        {
            if (editing)
            {
                uncoupleAdded = preparedList.SelectedItems[0].Tag as UncoupleOrder;
            }

            if (orderSentence.Controls["TRACK"].Text == unspecified)
            {
                uncoupleAdded.Track = "";
            }
            else
            {
                uncoupleAdded.Track =
                    _sim.TrackByFriendly(orderSentence.Controls["TRACK"].Text).Description;
            }
            uncoupleAdded.Station = orderSentence.Controls["STATION"].Text;
            uncoupleAdded.LeftID = orderSentence.Controls["IDLEFT"].Text;
            uncoupleAdded.RightID = orderSentence.Controls["IDRIGHT"].Text;
            uncoupleAdded.UncoupleIndex = (int)orderSentence.Controls["CHOOSEINDEX"].Tag;

            uncoupleAdded.DirectionLeft =
                (Direction)orderSentence.Controls["DIRECTIONLEFT"].Tag;
            uncoupleAdded.DirectionRight =
                (Direction)orderSentence.Controls["DIRECTIONRIGHT"].Tag;
        }
        /// <summary>
        /// Same pattern as the uncouple fill, for the STATION, TRACK, SECONDID, NEWID and DIRECTION
        /// controls.
        /// </summary>
        private void FillCoupleOrderProperties()
        {
            if (editing)
            {
                coupleAdded = preparedList.SelectedItems[0].Tag as CoupleOrder;
            }
            if (orderSentence.Controls["TRACK"].Text == unspecified)
            {
                coupleAdded.Track = "";
            }
            else
            {
                coupleAdded.Track =
                    _sim.TrackByFriendly(orderSentence.Controls["TRACK"].Text).Description;
            }
            coupleAdded.Station = orderSentence.Controls["STATION"].Text;
            coupleAdded.ID_Partner = orderSentence.Controls["SECONDID"].Text;
            coupleAdded.NewID = orderSentence.Controls["NEWID"].Text;
            coupleAdded.Direction =
                (Direction)orderSentence.Controls["DIRECTION"].Tag;
        }

        /// <summary>
        /// Same pattern: the station as shown, and the track as its Description or an empty string
        /// for 'any'.
        /// </summary>
        private void FillTurnaroundOrderProperties()
        {
            if (editing)
            {
                turnaroundAdded = preparedList.SelectedItems[0].Tag as TurnaroundOrder;
            }
            turnaroundAdded.TurnAroundStation = orderSentence.Controls["STATION"].Text;
            if (orderSentence.Controls["TRACK"].Text == unspecified)
            {
                turnaroundAdded.TurnAroundTrack = "";
            }
            else
            {
                turnaroundAdded.TurnAroundTrack =
                    _sim.TrackByFriendly(orderSentence.Controls["TRACK"].Text).Description;
            }
        }

        /// <summary>
        /// Same pattern as the turnaround fill, writing Station and Track of the call order.
        /// </summary>
        private void FillCallOrderProperties()
        {
            if (editing)
            {
                callAdded = preparedList.SelectedItems[0].Tag as CallOrder;
            }
            callAdded.Station = orderSentence.Controls["STATION"].Text;
            if (orderSentence.Controls["TRACK"].Text == unspecified)
            {
                callAdded.Track = "";
            }
            else
            {
                callAdded.Track =
                    _sim.TrackByFriendly(orderSentence.Controls["TRACK"].Text).Description;
            }
        }

        /// <summary>
        /// Same pattern, writing RenumberID, RenumberStation and RenumberTrack.
        /// </summary>
        private void FillRenumberOrderProperties()
        {
            if (editing)
            {
                renumberAdded = preparedList.SelectedItems[0].Tag as RenumberOrder;
            }
            renumberAdded.RenumberID = orderSentence.Controls["NEWID"].Text;
            renumberAdded.RenumberStation = orderSentence.Controls["STATION"].Text;
            if (orderSentence.Controls["TRACK"].Text == unspecified)
            {
                renumberAdded.RenumberTrack = "";
            }
            else
            {
                renumberAdded.RenumberTrack =
                    _sim.TrackByFriendly(orderSentence.Controls["TRACK"].Text).Description;
            }
        }

        /// <summary>
        /// Asks for confirmation unless DeletePrepOrdersExpert is set, with No as the default
        /// button.
        /// </summary>
        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (Signals_Basic.Properties.Settings.Default.DeletePrepOrdersExpert)
            {
                DeleteOrderAndUpdate(); return;
            }
            string question = _sim.Loc.Get(3006u, "Are you sure you want to delete this movement order?");

            if (MessageBox.Show(question, "", MessageBoxButtons.YesNo, 
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                DeleteOrderAndUpdate();
            }
        }

        /// <summary>
        /// Changes orders only on the prepared tab. Delete is enabled only for the first or last
        /// order, so index 0 removes the first and any other index the last: with four orders,
        /// selecting index 3 removes the last. On either tab the train list is then rebuilt so its
        /// counts change.
        /// </summary>
        private void DeleteOrderAndUpdate()
        {
            if (editOrderTabs.SelectedTab == PreparedTab)
            {
                if (preparedList.SelectedItems[0].Index == 0)
                {
                    (((Consist)(preparedList.Tag)).PreparedOrders).RemoveFirst();
                }
                else
                {
                    (((Consist)(preparedList.Tag)).PreparedOrders).RemoveLast();
                }
                FillDetails(((Consist)(preparedList.Tag)).PreparedOrders, preparedList,
                    (((Consist)(preparedList.Tag))));
                this.SetListButtonsMode(EditMode.AllowAdd);
            }
            GetCurrentTrains();
        }

        /// <summary>
        /// Commits the sentence. A consist marked ReadyToDie gets only a message and its orders are
        /// unchanged. Otherwise the order is filled from the controls, appended with AddLast if it
        /// is new (an edited order is already in the list), and the prepared list is redrawn. In
        /// every case the sentence is cleared, editing ends and the train list is rebuilt.
        /// </summary>
        private void doneEditingButton_Click(object sender, EventArgs e)
        {
            Consist consist = preparedList.Tag as Consist;
            if (consist.ReadyToDie)
            {
                if (MessageBox.Show("Train " + consist.ID + " has left the area of responsibility.  Orders cannot be issued to this train.",
                    "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk) == DialogResult.OK)
                {

                }
            }
            else
            {
                switch (EditOrderType)
                {
                    case EditType.Renumber:
                        {
                            FillOrderProperties(EditOrderType);
                            if (!editing) { consist.PreparedOrders.AddLast(this.renumberAdded); }
                            FillDetails(consist.PreparedOrders, preparedList, consist);
                            SetListButtonsMode(EditMode.AllowAdd);
                        }
                        break;
                    case EditType.Turnaround:
                        {
                            FillOrderProperties(EditOrderType);
                            if (!editing) { consist.PreparedOrders.AddLast(this.turnaroundAdded); }
                            FillDetails(consist.PreparedOrders, preparedList, consist);
                            SetListButtonsMode(EditMode.AllowAdd);
                        }
                        break;
                    case EditType.Couple:
                        {
                            FillOrderProperties(EditOrderType);
                            if (!editing) { consist.PreparedOrders.AddLast(this.coupleAdded); }
                            FillDetails(consist.PreparedOrders, preparedList, consist);
                            SetListButtonsMode(EditMode.AllowAdd);
                        }
                        break;
                    case EditType.Uncouple:
                        {
                            FillOrderProperties(EditOrderType);
                            if (!editing) { consist.PreparedOrders.AddLast(this.uncoupleAdded); }
                            FillDetails(consist.PreparedOrders, preparedList, consist);
                            SetListButtonsMode(EditMode.AllowAdd);
                        }
                        break;
                    case EditType.Call:
                        {
                            FillOrderProperties(EditOrderType);
                            if (!editing) { consist.PreparedOrders.AddLast(this.callAdded); }
                            FillDetails(consist.PreparedOrders, preparedList, consist);
                            SetListButtonsMode(EditMode.AllowAdd);
                        }
                        break;
                }
            }
            this.ClearSentence();
            editing = false;
            GetCurrentTrains();
        }



        /// <summary>
        /// Saves size, location and splitter distance when RememberWorkspace is on. A close by the
        /// user is cancelled and the form is hidden instead, discarding any open sentence. Other
        /// close reasons proceed normally.
        /// </summary>
        private void MovementOrdersForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (Signals_Basic.Properties.Settings.Default.RememberWorkspace)
            {
                Signals_Basic.Properties.Settings.Default.MovementOrdersSize = this.Size;
                Signals_Basic.Properties.Settings.Default.MovementOrdersLocation = this.Location;
                Signals_Basic.Properties.Settings.Default.MovementOrdersSplitter = superSplitter1.SplitterDistance;
            }
            if (e.CloseReason == CloseReason.UserClosing)
            {
                this.ClearSentence();
                this.SetListButtonsMode(EditMode.AllowAdd);

                renumberAdded = null;
                turnaroundAdded = null;
                coupleAdded = null;
                uncoupleAdded = null;
                callAdded = null;
                editing = false;
                e.Cancel = true;
                this.Hide();
            }
        }

        /// <summary>
        /// Keeps the phrase column filling the list, using the same rule as in the constructor.
        /// </summary>
        private void currentList_Resize(object sender, EventArgs e)
        {
            currentList.Columns[1].Width = currentList.ClientSize.Width - currentList.Columns[0].Width - 5;
        }

        private void preparedList_Resize(object sender, EventArgs e)
        {
            preparedList.Columns[1].Width = preparedList.ClientSize.Width - preparedList.Columns[0].Width - 5;
        }


        /// <summary>
        /// Remembers the focused control before a splitter drag; MouseUp restores it.
        /// </summary>
        private void splitContainer1_MouseDown(object sender, MouseEventArgs e)
        {
            focused = getFocused(this.Controls);
        }

        /// <summary>
        /// Depth-first search. It returns a control that has focus itself, otherwise it descends
        /// into the first child collection that contains focus. It returns null when nothing in the
        /// collection has focus.
        /// </summary>
        private static Control getFocused(Control.ControlCollection controlCollection)
        {
            foreach (Control item in controlCollection)
            {
                if (item.Focused)
                {
                    return item;
                }
                if (item.ContainsFocus)
                {
                    return getFocused(item.Controls);
                }
            }
            return null;
        }

        private void splitContainer1_MouseUp(object sender, MouseEventArgs e)
        {
            if (focused != null)
            {
                focused.Focus();
                focused = null;
            }
        }

        private void currentList_SelectedIndexChanged(object sender, EventArgs e)
        {
            CurrentListSetMode();
        }

        /// <summary>
        /// One selected order at either end allows delete, and one in the middle allows only add
        /// and edit. With four orders, index 0 or 3 gives AllowEditAddDelete and index 1 or 2 gives
        /// AllowAddEdit. No selection gives AllowAdd.
        /// </summary>
        private void CurrentListSetMode()
        {
            if (currentList.SelectedItems.Count == 1)
            {
                if (currentList.SelectedIndices[0] == 0 || currentList.SelectedIndices[0] == currentList.Items.Count - 1) // Selected current order is last or first
                {
                    SetListButtonsMode(EditMode.AllowEditAddDelete);
                }
                else
                {
                    SetListButtonsMode(EditMode.AllowAddEdit);
                }
            }
            else
            {
                SetListButtonsMode(EditMode.AllowAdd);
            }
        }



        private void preparedList_SelectedIndexChanged(object sender, EventArgs e)
        {
            PreparedListSetMode(); SetReorderMode();
        }

        /// <summary>
        /// If the consist has current orders but the prepared list is empty, the prepared list is
        /// first seeded with a copy of the current orders and the train counts rebuilt. The mode
        /// then follows the same first, last or middle rule as CurrentListSetMode.
        /// </summary>
        private void PreparedListSetMode()
        {
            if (currentList.Items.Count > 0 && preparedList.Items.Count == 0)
            {
                CurrentConsist.PreparedOrders = new MovementOrderList(CurrentConsist.CurrentOrders);
                FillDetails(CurrentConsist.PreparedOrders, preparedList, currentList.Tag as Consist);
                GetCurrentTrains();
            }
            if (preparedList.SelectedItems.Count == 1)
            {
                if (preparedList.SelectedIndices[0] == 0 || preparedList.SelectedIndices[0] == preparedList.Items.Count - 1) // Selected current order is last or first
                {
                    SetListButtonsMode(EditMode.AllowEditAddDelete);
                }
                else
                {
                    SetListButtonsMode(EditMode.AllowAddEdit);
                }
            }
            else
            {
                SetListButtonsMode(EditMode.AllowAdd);
            }
        }


        /// <summary>
        /// Headers are drawn by the system; only the sub-items are painted by CustomDrawListView.
        /// </summary>
        private void orderList_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        void orderList_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            CustomDrawListView(sender as ListView, MAIN_BACKGROUND, e);
        }

        private void MovementOrdersForm_ResizeBegin(object sender, EventArgs e)
        {
        }

        private void MovementOrdersForm_ResizeEnd(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// When the list is enabled again after a sentence closes, the row holding CurrentConsist
        /// is reselected by reference. The resulting selection change refills the order lists
        /// through FillDetails.
        /// </summary>
        private void orderList_EnabledChanged(object sender, EventArgs e)
        {
            if (orderList.Enabled) // only update orderlist if it is not being updated.
            {
                foreach (ListViewItem trainItem in orderList.Items)
                {
                    if (trainItem.Tag == CurrentConsist)
                    {
                        trainItem.Selected = true;
                    }
                }
            }
        }


        private void preparedList_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        private void preparedList_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            CustomDrawListView(sender as ListView, PREPARED_BACKGROUND, e);


        }

        private void currentList_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        private void currentList_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            CustomDrawListView(sender as ListView, CURRENT_BACKGROUND, e);
        }

        /// <summary>
        /// Same width rule as in the constructor; the empty catch ignores any failure during the
        /// resize.
        /// </summary>
        private void orderList_Resize(object sender, EventArgs e)
        {
            try
            {
                orderList.Columns[3].Width =
                    orderList.ClientSize.Width - orderList.Columns[0].Width -
                    orderList.Columns[1].Width - orderList.Columns[2].Width - 5;
            }
            catch
            { }
        }

        /// <summary>
        /// Double-clicking an order opens it for editing, the same as the edit button.
        /// </summary>
        private void preparedList_DoubleClick(object sender, EventArgs e)
        {
            EnterEditMode();
        }

        private void currentList_DoubleClick(object sender, EventArgs e)
        {
            EnterEditMode();
        }

        private void MovementOrdersForm_Shown(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Invalidates both splitters so they repaint at the new size.
        /// </summary>
        private void MovementOrdersForm_Resize(object sender, EventArgs e)
        {

            superSplitter1.Invalidate(); splitContainer1.Invalidate();
        }

        private void MovementOrdersForm_Load(object sender, EventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Shows the selected consist in the main window's viewer. The direction text is '(StartNX
        /// - EndNX)' when both ends are non-empty, and empty otherwise.
        /// </summary>
        private void viewConsistToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (orderList.SelectedItems.Count > 0)
            {
                Consist consist = orderList.SelectedItems[0].Tag as Consist; string direction = "";
                if (consist.EndNX != "" && consist.StartNX != "")
                {
                    direction = "(" + consist.StartNX + " - " + consist.EndNX + ")";
                }
                parent.ConsistViewer = null;
                parent.ConsistViewer.ShowConsist(consist.ID, direction, consist.CurrentDirection,
                    consist.Physics, consist.Vehicles, consist.PlatformStops);
            }
        }

        /// <summary>
        /// The Staff or Unstaff item appears only for one selected train at speed 0, and its text
        /// follows HasDriver. The show/hide item's text names the action the next click will take.
        /// </summary>
        private void viewConsistContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (orderList.SelectedItems.Count == 1)
            {
                Consist consist = orderList.SelectedItems[0].Tag as Consist;
                if (consist.HasDriver)
                {
                    staffToolStripMenuItem.Text = _sim.Loc.Get(3010u, "Unstaff");
                }
                else
                {
                    staffToolStripMenuItem.Text = _sim.Loc.Get(3009u, "Staff");
                }
                if (consist.Speed == 0)
                {
                    staffToolStripMenuItem.Visible = true; 
                }
                else
                {
                    staffToolStripMenuItem.Visible = false;
                }
                viewConsistToolStripMenuItem.Visible = true;
            }
            else
            {
                staffToolStripMenuItem.Visible = false;
                viewConsistToolStripMenuItem.Visible = false;
            }

            if (showUnstaffed)
            {
                showhideUnstaffedTrainsToolStripMenuItem.Text = _sim.Loc.Get(100084u, "Hide Unstaffed Trains");
            }
            else
            {
                showhideUnstaffedTrainsToolStripMenuItem.Text = _sim.Loc.Get(100085u, "Show Unstaffed Trains");
            }
        }

        /// <summary>
        /// Limits the order types by what is already prepared. Once a couple order exists, neither
        /// couple nor uncouple can be added. Once an uncouple exists, a second uncouple cannot be
        /// added. A consist with a single vehicle never gets uncouple.
        /// </summary>
        private void chooseOrderType_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (CurrentConsist.PreparedOrders.Has(MovementOrder.Kind.Couple))
            {
                chooseOrderType.Items["callDispatcherToolStripMenuItem"].Enabled = true;
                chooseOrderType.Items["turnAroundToolStripMenuItem"].Enabled = true;
                chooseOrderType.Items["renumberToolStripMenuItem"].Enabled = true;
                chooseOrderType.Items["coupleToolStripMenuItem"].Enabled = false;
                chooseOrderType.Items["uncoupleToolStripMenuItem"].Enabled = false;
            }
            else if (CurrentConsist.PreparedOrders.Has(MovementOrder.Kind.Uncouple))
            {
                chooseOrderType.Items["callDispatcherToolStripMenuItem"].Enabled = true;
                chooseOrderType.Items["turnAroundToolStripMenuItem"].Enabled = true;
                chooseOrderType.Items["renumberToolStripMenuItem"].Enabled = true;
                chooseOrderType.Items["coupleToolStripMenuItem"].Enabled = true;
                chooseOrderType.Items["uncoupleToolStripMenuItem"].Enabled = false;
            }
            else
            {
                chooseOrderType.Items["callDispatcherToolStripMenuItem"].Enabled = true;
                chooseOrderType.Items["turnAroundToolStripMenuItem"].Enabled = true;
                chooseOrderType.Items["renumberToolStripMenuItem"].Enabled = true;
                chooseOrderType.Items["coupleToolStripMenuItem"].Enabled = true;
                chooseOrderType.Items["uncoupleToolStripMenuItem"].Enabled = true;
            }

            if (CurrentConsist.Vehicles.CarCount == 1)
            {
                chooseOrderType.Items["uncoupleToolStripMenuItem"].Enabled = false;
            }
        }

        /// <summary>
        /// Confirms with a message that depends on whether any prepared orders exist, then
        /// schedules the transfer of the prepared orders and clears the selection.
        /// </summary>
        private void supervisorButton_Click(object sender, EventArgs e)
        {
            string message = "";
            if (CurrentConsist.PreparedOrders.Count > 0)
            {
                message = _sim.Loc.Get(3004u, "YardMasterWillDeliverMessages");
            }
            else
            {
                message = _sim.Loc.Get(3007u, "YardMasterWillInstructNoOrders");
            }
            string question = _sim.Loc.Get(3005u, "AreYouSure?");
            string combined = message + "\r\n\r\n" + question;

            if (MessageBox.Show(combined, "", MessageBoxButtons.YesNo, 
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // Delivery time is the simulator clock plus RandomProvider.Next(30, 60) seconds,
                // or RandomProvider.Next(240, 480) seconds when MovementOrdersExpert is set.
                DateTime delivery = _sim.timer.Now.AddSeconds(_sim.RandomProvider.Next(30, 60));
                if (Signals_Basic.Properties.Settings.Default.MovementOrdersExpert)
                {
                    delivery = _sim.timer.Now.AddSeconds(_sim.RandomProvider.Next(240, 480));
                }

                CurrentConsist.TimeToTransferPreparedOrders = delivery; SetModeToOff();
            }
        }

        /// <summary>
        /// Forgets the chosen train, empties both order lists, resets the tab titles and disables
        /// the list buttons and reorder arrows.
        /// </summary>
        private void SetModeToOff()
        {
            CurrentConsist = null;

            currentList.Items.Clear(); preparedList.Items.Clear();
            SetCurrentTabText(""); SetPreparedTabText("");
            this.SetListButtonsMode(EditMode.Off);
            SetReorderMode();
        }

        /// <summary>
        /// Toggles the driver of the selected train, confirming first unless the STAFFCONFIRMEXPERT
        /// setting is true. The question text comes from Loc with the train ID as the TRAIN macro:
        /// string 3012 when unstaffing and 3011 when staffing. UpdateTrainUI runs only when the
        /// change is applied.
        /// </summary>
        private void staffToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (orderList.SelectedItems.Count > 0)
            {
                Consist consist = orderList.SelectedItems[0].Tag as Consist; bool confirmed = false;
                if ((bool)_sim.Settings["STAFFCONFIRMEXPERT"] == true)
                {
                    confirmed = true;
                }
                else
                {
                    Dictionary<string, string> macroList = new Dictionary<string, string>();
                    macroList.Add("TRAIN", consist.ID);
                    string question = "";
                    if (consist.HasDriver)
                    {
                        question = _sim.Loc.Get(3012u, macroList);
                    }
                    else
                    {
                        question = _sim.Loc.Get(3011u, macroList);
                    }
                    if (MessageBox.Show(question, "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) ==
                        DialogResult.Yes)
                    {
                        confirmed = true;
                    }
                }
                if (confirmed)
                {
                    if (!consist.HasDriver)
                    {
                        // A newly staffed train gets TimeOut = now + 60 + RandomProvider.Next(120)
                        // seconds.
                        consist.TimeOut = _sim.timer.Now.AddSeconds(60 + _sim.RandomProvider.Next(120));
                        consist.HasDriver = true;
                    }
                    else
                    {
                        consist.HasDriver = false;
                    }
                    _sim.consistList.UpdateTrainUI();
                }
            }
        }

        /// <summary>
        /// Flips the unstaffed filter and requests a rebuild, which happens at once unless a
        /// sentence is open.
        /// </summary>
        private void showhideUnstaffedTrainsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            showUnstaffed = !showUnstaffed;
            RequireUpdate = true;
        }

        /// <summary>
        /// Light red background for rows whose consist has OrdersLocked; it is a static brush
        /// shared by all three lists.
        /// </summary>
        static readonly Brush WAITING_TO_GET_ORDER = new SolidBrush(Color.FromArgb(255, 157, 157));

        /// <summary>
        /// Paints one cell. In an enabled list, a row whose Tag is a consist with locked orders
        /// gets the red background, and selected cells outside column 0 are darkened to 0.75 of
        /// their colour. In a disabled list, selected cells are darkened the same way and all other
        /// cells get the Control colour. A selected row shows bullet_go at the right edge of column
        /// 0, and the text is drawn last so it sits on top.
        /// </summary>
        static void CustomDrawListView(ListView listview,
            Brush backColor, DrawListViewSubItemEventArgs e)
        {
            SolidBrush back = (SolidBrush)backColor;
            if (listview.Enabled)
            {

                if (e.Item.Tag is Consist && (e.Item.Tag as Consist).OrdersLocked)
                {
                    back = (SolidBrush)WAITING_TO_GET_ORDER;
                }
                if (e.Item.Selected && e.ColumnIndex != 0)
                {
                    back = new SolidBrush(Operations.Darken(back.Color, 0.75));
                }
            }

            else if (e.Item.Selected && e.ColumnIndex != 0)
            {
                back = new SolidBrush(Operations.Darken(back.Color, 0.75));
            }
            else
            {
                back = (SolidBrush)(SystemBrushes.Control);
            }

            e.Graphics.FillRectangle(back, e.Bounds);
            if (e.ColumnIndex == 0 && e.Item.Selected)
            {
                Point p;
                p = e.Bounds.Location;
                p.Offset(e.Bounds.Width - Signals_Basic.Properties.Resources.bullet_go.Width, 0);
                e.Graphics.DrawImageUnscaled(Signals_Basic.Properties.Resources.bullet_go, p);
            }

            e.DrawText();
        }

        /// <summary>
        /// Sets the list buttons for whichever tab is now shown, then the reorder arrows. Selecting
        /// the prepared tab can seed it from the current orders through PreparedListSetMode.
        /// </summary>
        private void editOrderTabs_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (editOrderTabs.SelectedTab == CurrentTab)
            {
                CurrentListSetMode();
            }
            if (editOrderTabs.SelectedTab == PreparedTab)
            {
                PreparedListSetMode();
            }
            SetReorderMode();
        }

        /// <summary>
        /// The arrows only work on the prepared tab, with one selected order and at least two
        /// orders. With three orders, index 0 enables only down, index 2 only up and index 1 both.
        /// A single order or no selection disables both.
        /// </summary>
        private void SetReorderMode()
        {
            if (editOrderTabs.SelectedTab == CurrentTab)
            {
                reorder_down.Enabled = false;
                reorder_up.Enabled = false;
            }
            if (editOrderTabs.SelectedTab == PreparedTab)
            {
                if ((preparedList.SelectedItems.Count == 1) && (preparedList.Items.Count > 1))
                {
                    int index = preparedList.Items.IndexOf(preparedList.SelectedItems[0]);
                    if (index == preparedList.Items.Count - 1)
                    {
                        reorder_down.Enabled = false;
                        reorder_up.Enabled = true;
                    }
                    else if (index == 0)
                    {
                        reorder_down.Enabled = true;
                        reorder_up.Enabled = false;
                    }
                    else
                    {
                        reorder_down.Enabled = true;
                        reorder_up.Enabled = true;
                    }
                }
                else
                {
                    reorder_down.Enabled = false;
                    reorder_up.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Moves the selected prepared order one place earlier. It finds the order's node, unlinks
        /// it and relinks it before its old predecessor, then refills the list and reselects the
        /// row at index - 1. The up arrow is enabled only when the selection is not first, so
        /// Previous exists.
        /// </summary>
        private void reorder_up_Click(object sender, EventArgs e)
        {
            Consist consist = preparedList.Tag as Consist;
            ListViewItem order = preparedList.SelectedItems[0];

            var orderNode = consist.PreparedOrders.Find((MovementOrder)order.Tag);
            var targetNode = orderNode.Previous;

            consist.PreparedOrders.Remove(orderNode);
            consist.PreparedOrders.AddBefore(targetNode, orderNode);

            int index = preparedList.Items.IndexOf(order);

            FillDetails(consist.PreparedOrders, preparedList, consist);

            preparedList.Items[index - 1].Selected = true;
        }

        /// <summary>
        /// The mirror of reorder_up: the node is relinked after its old successor and the row at
        /// index + 1 is reselected. The down arrow is enabled only when the selection is not last.
        /// </summary>
        private void reorder_down_Click(object sender, EventArgs e)
        {
            Consist consist = preparedList.Tag as Consist;
            ListViewItem order = preparedList.SelectedItems[0];

            var list = consist.PreparedOrders;
            var orderNode = list.Find((MovementOrder)order.Tag);
            var targetNode = orderNode.Next;

            list.Remove(orderNode);
            list.AddAfter(targetNode, orderNode);

            int index = preparedList.Items.IndexOf(order);

            FillDetails(list, preparedList, consist);

            preparedList.Items[index + 1].Selected = true;
        }

        /// <summary>
        /// No menu opens for an empty prepared list. Otherwise the item text is localised string
        /// 3013 with the train ID as the TRAIN macro.
        /// </summary>
        private void preparedListContext_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (preparedList.Items.Count == 0)
            {
                e.Cancel = true; return;
            }
            deleteAllPreparedToolStripMenuItem.Text =
                _sim.Loc.Get(3013u, Common.Helpers.StringHelper.Macro("TRAIN", currentConsist.ID));
        }

        /// <summary>
        /// Confirms first unless DeletePrepOrdersExpert is set, with No as the default button.
        /// </summary>
        private void deleteAllPreparedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Signals_Basic.Properties.Settings.Default.DeletePrepOrdersExpert)
            {
                DeleteAllPreppedOrdersAndUpdate(); return;
            }
            string question = _sim.Loc.Get(3014u, Common.Helpers.StringHelper.Macro("TRAIN", currentConsist.ID));

            if (MessageBox.Show(question, "", MessageBoxButtons.YesNo,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                DeleteAllPreppedOrdersAndUpdate();
            }
        }

        /// <summary>
        /// Empties the consist's prepared orders and the list showing them, returns to AllowAdd and
        /// rebuilds the train list so its prepared count drops to 0.
        /// </summary>
        private void DeleteAllPreppedOrdersAndUpdate()
        {
            ((Consist)preparedList.Tag).PreparedOrders.Clear();
            preparedList.Items.Clear();
            this.SetListButtonsMode(EditMode.AllowAdd);
            GetCurrentTrains();
        }
    }
}
