using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Common.Widgets;
using SimpleSignals.UI;
using SimpleSignals.Vehicles;

namespace Signals_Basic.Forms
{
    partial class MovementOrdersForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            this.components = new Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MovementOrdersForm));
            this.superSplitter1 = new SuperSplitter();
            this.orderList = new SuperListView();
            this.editOrdersColumn = new System.Windows.Forms.ColumnHeader();
            this.trainColumn = new System.Windows.Forms.ColumnHeader();
            this.currentOrderColumn = new System.Windows.Forms.ColumnHeader();
            this.preparedOrderColumn = new System.Windows.Forms.ColumnHeader();
            this.viewConsistContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.viewConsistToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.staffToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showhideUnstaffedTrainsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer1 = new SuperSplitter();
            this.panel2 = new System.Windows.Forms.Panel();
            this.cancelEditingButton = new System.Windows.Forms.Button();
            this.doneEditingButton = new System.Windows.Forms.Button();
            this.orderSentence = new System.Windows.Forms.FlowLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.reorder_down = new System.Windows.Forms.Button();
            this.reorder_up = new System.Windows.Forms.Button();
            this.supervisorButton = new System.Windows.Forms.Button();
            this.editOrderTabs = new System.Windows.Forms.TabControl();
            this.currentOrdersTab = new System.Windows.Forms.TabPage();
            this.currentList = new SuperListView();
            this.currentSelectedColumn = new System.Windows.Forms.ColumnHeader();
            this.phraseColumn = new System.Windows.Forms.ColumnHeader();
            this.preparedOrdersTab = new System.Windows.Forms.TabPage();
            this.preparedList = new SuperListView();
            this.preparedSelectedColumn = new System.Windows.Forms.ColumnHeader();
            this.preparedPhraseColumn = new System.Windows.Forms.ColumnHeader();
            this.preparedListContext = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deleteAllPreparedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteButton = new System.Windows.Forms.Button();
            this.addButton = new System.Windows.Forms.Button();
            this.editButton = new System.Windows.Forms.Button();
            this.chooseOrderType = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.renumberToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.turnaroundToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.coupleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uncoupleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.callDispatcherToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.cancelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.superSplitter1.Panel1.SuspendLayout();
            this.superSplitter1.Panel2.SuspendLayout();
            this.superSplitter1.SuspendLayout();
            this.viewConsistContextMenu.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.editOrderTabs.SuspendLayout();
            this.currentOrdersTab.SuspendLayout();
            this.preparedOrdersTab.SuspendLayout();
            this.preparedListContext.SuspendLayout();
            this.chooseOrderType.SuspendLayout();
            this.SuspendLayout();
            // 
            // superSplitter1
            // 
            resources.ApplyResources(this.superSplitter1, "superSplitter1");
            this.superSplitter1.BackgroundImage = null;
            this.superSplitter1.ControlBorders = SuperSplitter.Borders.None;
            this.superSplitter1.Font = null;
            this.superSplitter1.Name = "superSplitter1";
            // 
            // superSplitter1.Panel1
            // 
            resources.ApplyResources(this.superSplitter1.Panel1, "superSplitter1.Panel1");
            this.superSplitter1.Panel1.BackgroundImage = null;
            this.superSplitter1.Panel1.Controls.Add(this.orderList);
            this.superSplitter1.Panel1.Font = null;
            // 
            // superSplitter1.Panel2
            // 
            resources.ApplyResources(this.superSplitter1.Panel2, "superSplitter1.Panel2");
            this.superSplitter1.Panel2.BackgroundImage = null;
            this.superSplitter1.Panel2.Controls.Add(this.splitContainer1);
            this.superSplitter1.Panel2.Font = null;
            // 
            // orderList
            // 
            resources.ApplyResources(this.orderList, "orderList");
            this.orderList.BackgroundImage = null;
            this.orderList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.orderList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                         this.editOrdersColumn,
                                                                                         this.trainColumn,
                                                                                         this.currentOrderColumn,
                                                                                         this.preparedOrderColumn});
            this.orderList.ContextMenuStrip = this.viewConsistContextMenu;
            this.orderList.Font = null;
            this.orderList.FullRowSelect = true;
            this.orderList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.orderList.HideSelection = false;
            this.orderList.MultiSelect = false;
            this.orderList.Name = "orderList";
            this.orderList.OwnerDraw = true;
            this.orderList.ShowGroups = false;
            this.orderList.UseCompatibleStateImageBehavior = false;
            this.orderList.View = System.Windows.Forms.View.Details;
            this.orderList.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.orderList_DrawColumnHeader);
            this.orderList.Resize += new System.EventHandler(this.orderList_Resize);
            this.orderList.EnabledChanged += new System.EventHandler(this.orderList_EnabledChanged);
            this.orderList.SelectedIndexChanged += new System.EventHandler(this.orderList_SelectedIndexChanged);
            this.orderList.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.orderList_DrawSubItem);
            // 
            // editOrdersColumn
            // 
            resources.ApplyResources(this.editOrdersColumn, "editOrdersColumn");
            // 
            // trainColumn
            // 
            resources.ApplyResources(this.trainColumn, "trainColumn");
            // 
            // currentOrderColumn
            // 
            resources.ApplyResources(this.currentOrderColumn, "currentOrderColumn");
            // 
            // preparedOrderColumn
            // 
            resources.ApplyResources(this.preparedOrderColumn, "preparedOrderColumn");
            // 
            // viewConsistContextMenu
            // 
            resources.ApplyResources(this.viewConsistContextMenu, "viewConsistContextMenu");
            this.viewConsistContextMenu.BackgroundImage = null;
            this.viewConsistContextMenu.Font = null;
            this.viewConsistContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                                                                                                    this.viewConsistToolStripMenuItem,
                                                                                                    this.staffToolStripMenuItem,
                                                                                                    this.showhideUnstaffedTrainsToolStripMenuItem});
            this.viewConsistContextMenu.Name = "viewConsistContextMenu";
            this.viewConsistContextMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.viewConsistContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.viewConsistContextMenu_Opening);
            // 
            // viewConsistToolStripMenuItem
            // 
            resources.ApplyResources(this.viewConsistToolStripMenuItem, "viewConsistToolStripMenuItem");
            this.viewConsistToolStripMenuItem.BackgroundImage = null;
            this.viewConsistToolStripMenuItem.Name = "viewConsistToolStripMenuItem";
            this.viewConsistToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.viewConsistToolStripMenuItem.Click += new System.EventHandler(this.viewConsistToolStripMenuItem_Click);
            // 
            // staffToolStripMenuItem
            // 
            resources.ApplyResources(this.staffToolStripMenuItem, "staffToolStripMenuItem");
            this.staffToolStripMenuItem.BackgroundImage = null;
            this.staffToolStripMenuItem.Name = "staffToolStripMenuItem";
            this.staffToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.staffToolStripMenuItem.Click += new System.EventHandler(this.staffToolStripMenuItem_Click);
            // 
            // showhideUnstaffedTrainsToolStripMenuItem
            // 
            resources.ApplyResources(this.showhideUnstaffedTrainsToolStripMenuItem, "showhideUnstaffedTrainsToolStripMenuItem");
            this.showhideUnstaffedTrainsToolStripMenuItem.BackgroundImage = null;
            this.showhideUnstaffedTrainsToolStripMenuItem.Name = "showhideUnstaffedTrainsToolStripMenuItem";
            this.showhideUnstaffedTrainsToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.showhideUnstaffedTrainsToolStripMenuItem.Click += new System.EventHandler(this.showhideUnstaffedTrainsToolStripMenuItem_Click);
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.BackgroundImage = null;
            this.splitContainer1.ControlBorders = SuperSplitter.Borders.None;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Font = null;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
            this.splitContainer1.Panel1.BackgroundImage = null;
            this.splitContainer1.Panel1.Controls.Add(this.panel2);
            this.splitContainer1.Panel1.Font = null;
            // 
            // splitContainer1.Panel2
            // 
            resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
            this.splitContainer1.Panel2.BackColor = System.Drawing.SystemColors.ControlLight;
            this.splitContainer1.Panel2.BackgroundImage = null;
            this.splitContainer1.Panel2.Controls.Add(this.panel1);
            this.splitContainer1.Panel2.Font = null;
            this.splitContainer1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.splitContainer1_MouseDown);
            this.splitContainer1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.splitContainer1_MouseUp);
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel2.BackgroundImage = null;
            this.panel2.Controls.Add(this.cancelEditingButton);
            this.panel2.Controls.Add(this.doneEditingButton);
            this.panel2.Controls.Add(this.orderSentence);
            this.panel2.Font = null;
            this.panel2.MinimumSize = new System.Drawing.Size(373, 84);
            this.panel2.Name = "panel2";
            // 
            // cancelEditingButton
            // 
            resources.ApplyResources(this.cancelEditingButton, "cancelEditingButton");
            this.cancelEditingButton.BackgroundImage = null;
            this.cancelEditingButton.Font = null;
            this.cancelEditingButton.Image = Signals_Basic.Properties.Resources.cross;
            this.cancelEditingButton.Name = "cancelEditingButton";
            this.cancelEditingButton.UseVisualStyleBackColor = true;
            this.cancelEditingButton.Click += new System.EventHandler(this.cancelEditingButton_Click);
            // 
            // doneEditingButton
            // 
            resources.ApplyResources(this.doneEditingButton, "doneEditingButton");
            this.doneEditingButton.BackgroundImage = null;
            this.doneEditingButton.Font = null;
            this.doneEditingButton.Image = Signals_Basic.Properties.Resources.accept;
            this.doneEditingButton.Name = "doneEditingButton";
            this.doneEditingButton.UseVisualStyleBackColor = true;
            this.doneEditingButton.Click += new System.EventHandler(this.doneEditingButton_Click);
            // 
            // orderSentence
            // 
            resources.ApplyResources(this.orderSentence, "orderSentence");
            this.orderSentence.BackgroundImage = null;
            this.orderSentence.Font = null;
            this.orderSentence.Name = "orderSentence";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel1.BackgroundImage = null;
            this.panel1.Controls.Add(this.reorder_down);
            this.panel1.Controls.Add(this.reorder_up);
            this.panel1.Controls.Add(this.supervisorButton);
            this.panel1.Controls.Add(this.editOrderTabs);
            this.panel1.Controls.Add(this.deleteButton);
            this.panel1.Controls.Add(this.addButton);
            this.panel1.Controls.Add(this.editButton);
            this.panel1.Font = null;
            this.panel1.Name = "panel1";
            // 
            // reorder_down
            // 
            resources.ApplyResources(this.reorder_down, "reorder_down");
            this.reorder_down.BackgroundImage = null;
            this.reorder_down.Font = null;
            this.reorder_down.Image = Signals_Basic.Properties.Resources.down_arrow_;
            this.reorder_down.Name = "reorder_down";
            this.reorder_down.UseVisualStyleBackColor = true;
            this.reorder_down.Click += new System.EventHandler(this.reorder_down_Click);
            // 
            // reorder_up
            // 
            resources.ApplyResources(this.reorder_up, "reorder_up");
            this.reorder_up.BackgroundImage = null;
            this.reorder_up.Font = null;
            this.reorder_up.Image = Signals_Basic.Properties.Resources.up_arrow;
            this.reorder_up.Name = "reorder_up";
            this.reorder_up.UseVisualStyleBackColor = true;
            this.reorder_up.Click += new System.EventHandler(this.reorder_up_Click);
            // 
            // supervisorButton
            // 
            resources.ApplyResources(this.supervisorButton, "supervisorButton");
            this.supervisorButton.BackgroundImage = null;
            this.supervisorButton.Font = null;
            this.supervisorButton.Image = Signals_Basic.Properties.Resources.person;
            this.supervisorButton.Name = "supervisorButton";
            this.supervisorButton.UseVisualStyleBackColor = true;
            this.supervisorButton.Click += new System.EventHandler(this.supervisorButton_Click);
            // 
            // editOrderTabs
            // 
            resources.ApplyResources(this.editOrderTabs, "editOrderTabs");
            this.editOrderTabs.BackgroundImage = null;
            this.editOrderTabs.Controls.Add(this.currentOrdersTab);
            this.editOrderTabs.Controls.Add(this.preparedOrdersTab);
            this.editOrderTabs.Name = "editOrderTabs";
            this.editOrderTabs.SelectedIndex = 0;
            this.editOrderTabs.SelectedIndexChanged += new System.EventHandler(this.editOrderTabs_SelectedIndexChanged);
            // 
            // currentOrdersTab
            // 
            resources.ApplyResources(this.currentOrdersTab, "currentOrdersTab");
            this.currentOrdersTab.BackgroundImage = null;
            this.currentOrdersTab.Controls.Add(this.currentList);
            this.currentOrdersTab.Name = "currentOrdersTab";
            this.currentOrdersTab.UseVisualStyleBackColor = true;
            // 
            // currentList
            // 
            resources.ApplyResources(this.currentList, "currentList");
            this.currentList.BackColor = System.Drawing.SystemColors.Window;
            this.currentList.BackgroundImage = null;
            this.currentList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                          this.currentSelectedColumn,
                                                                                          this.phraseColumn});
            this.currentList.FullRowSelect = true;
            this.currentList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.currentList.HideSelection = false;
            this.currentList.MultiSelect = false;
            this.currentList.Name = "currentList";
            this.currentList.OwnerDraw = true;
            this.currentList.Scrollable = false;
            this.currentList.UseCompatibleStateImageBehavior = false;
            this.currentList.View = System.Windows.Forms.View.Details;
            this.currentList.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.currentList_DrawColumnHeader);
            this.currentList.Resize += new System.EventHandler(this.currentList_Resize);
            this.currentList.SelectedIndexChanged += new System.EventHandler(this.currentList_SelectedIndexChanged);
            this.currentList.DoubleClick += new System.EventHandler(this.currentList_DoubleClick);
            this.currentList.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.currentList_DrawSubItem);
            // 
            // currentSelectedColumn
            // 
            resources.ApplyResources(this.currentSelectedColumn, "currentSelectedColumn");
            // 
            // phraseColumn
            // 
            resources.ApplyResources(this.phraseColumn, "phraseColumn");
            // 
            // preparedOrdersTab
            // 
            resources.ApplyResources(this.preparedOrdersTab, "preparedOrdersTab");
            this.preparedOrdersTab.BackgroundImage = null;
            this.preparedOrdersTab.Controls.Add(this.preparedList);
            this.preparedOrdersTab.Font = null;
            this.preparedOrdersTab.Name = "preparedOrdersTab";
            this.preparedOrdersTab.UseVisualStyleBackColor = true;
            // 
            // preparedList
            // 
            resources.ApplyResources(this.preparedList, "preparedList");
            this.preparedList.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(245)), ((System.Byte)(187)));
            this.preparedList.BackgroundImage = null;
            this.preparedList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                            this.preparedSelectedColumn,
                                                                                            this.preparedPhraseColumn});
            this.preparedList.ContextMenuStrip = this.preparedListContext;
            this.preparedList.FullRowSelect = true;
            this.preparedList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.preparedList.HideSelection = false;
            this.preparedList.MultiSelect = false;
            this.preparedList.Name = "preparedList";
            this.preparedList.OwnerDraw = true;
            this.preparedList.Scrollable = false;
            this.preparedList.UseCompatibleStateImageBehavior = false;
            this.preparedList.View = System.Windows.Forms.View.Details;
            this.preparedList.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.preparedList_DrawColumnHeader);
            this.preparedList.Resize += new System.EventHandler(this.preparedList_Resize);
            this.preparedList.SelectedIndexChanged += new System.EventHandler(this.preparedList_SelectedIndexChanged);
            this.preparedList.DoubleClick += new System.EventHandler(this.preparedList_DoubleClick);
            this.preparedList.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.preparedList_DrawSubItem);
            // 
            // preparedSelectedColumn
            // 
            resources.ApplyResources(this.preparedSelectedColumn, "preparedSelectedColumn");
            // 
            // preparedPhraseColumn
            // 
            resources.ApplyResources(this.preparedPhraseColumn, "preparedPhraseColumn");
            // 
            // preparedListContext
            // 
            resources.ApplyResources(this.preparedListContext, "preparedListContext");
            this.preparedListContext.BackgroundImage = null;
            this.preparedListContext.Font = null;
            this.preparedListContext.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                                                                                                 this.deleteAllPreparedToolStripMenuItem});
            this.preparedListContext.Name = "preparedListContext";
            this.preparedListContext.Opening += new System.ComponentModel.CancelEventHandler(this.preparedListContext_Opening);
            // 
            // deleteAllPreparedToolStripMenuItem
            // 
            resources.ApplyResources(this.deleteAllPreparedToolStripMenuItem, "deleteAllPreparedToolStripMenuItem");
            this.deleteAllPreparedToolStripMenuItem.BackgroundImage = null;
            this.deleteAllPreparedToolStripMenuItem.Name = "deleteAllPreparedToolStripMenuItem";
            this.deleteAllPreparedToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.deleteAllPreparedToolStripMenuItem.Click += new System.EventHandler(this.deleteAllPreparedToolStripMenuItem_Click);
            // 
            // deleteButton
            // 
            resources.ApplyResources(this.deleteButton, "deleteButton");
            this.deleteButton.BackgroundImage = null;
            this.deleteButton.Font = null;
            this.deleteButton.Image = Signals_Basic.Properties.Resources.delete;
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.BackgroundImage = null;
            this.addButton.Font = null;
            this.addButton.Image = Signals_Basic.Properties.Resources.add;
            this.addButton.Name = "addButton";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // editButton
            // 
            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.BackgroundImage = null;
            this.editButton.Font = null;
            this.editButton.Image = Signals_Basic.Properties.Resources.pencil;
            this.editButton.Name = "editButton";
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new System.EventHandler(this.editButton_Click);
            // 
            // chooseOrderType
            // 
            resources.ApplyResources(this.chooseOrderType, "chooseOrderType");
            this.chooseOrderType.BackgroundImage = null;
            this.chooseOrderType.Font = null;
            this.chooseOrderType.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                                                                                             this.renumberToolStripMenuItem,
                                                                                             this.turnaroundToolStripMenuItem,
                                                                                             this.coupleToolStripMenuItem,
                                                                                             this.uncoupleToolStripMenuItem,
                                                                                             this.callDispatcherToolStripMenuItem,
                                                                                             this.toolStripMenuItem1,
                                                                                             this.cancelToolStripMenuItem});
            this.chooseOrderType.Name = "chooseOrderType";
            this.chooseOrderType.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.chooseOrderType.Opening += new System.ComponentModel.CancelEventHandler(this.chooseOrderType_Opening);
            // 
            // renumberToolStripMenuItem
            // 
            resources.ApplyResources(this.renumberToolStripMenuItem, "renumberToolStripMenuItem");
            this.renumberToolStripMenuItem.BackgroundImage = null;
            this.renumberToolStripMenuItem.Image = Signals_Basic.Properties.Resources.number;
            this.renumberToolStripMenuItem.Name = "renumberToolStripMenuItem";
            this.renumberToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.renumberToolStripMenuItem.Click += new System.EventHandler(this.renumberToolStripMenuItem_Click);
            // 
            // turnaroundToolStripMenuItem
            // 
            resources.ApplyResources(this.turnaroundToolStripMenuItem, "turnaroundToolStripMenuItem");
            this.turnaroundToolStripMenuItem.BackgroundImage = null;
            this.turnaroundToolStripMenuItem.Image = Signals_Basic.Properties.Resources.arrow_redo;
            this.turnaroundToolStripMenuItem.Name = "turnaroundToolStripMenuItem";
            this.turnaroundToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.turnaroundToolStripMenuItem.Click += new System.EventHandler(this.turnaroundToolStripMenuItem_Click);
            // 
            // coupleToolStripMenuItem
            // 
            resources.ApplyResources(this.coupleToolStripMenuItem, "coupleToolStripMenuItem");
            this.coupleToolStripMenuItem.BackgroundImage = null;
            this.coupleToolStripMenuItem.Image = Signals_Basic.Properties.Resources.link;
            this.coupleToolStripMenuItem.Name = "coupleToolStripMenuItem";
            this.coupleToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.coupleToolStripMenuItem.Click += new System.EventHandler(this.coupleToolStripMenuItem_Click);
            // 
            // uncoupleToolStripMenuItem
            // 
            resources.ApplyResources(this.uncoupleToolStripMenuItem, "uncoupleToolStripMenuItem");
            this.uncoupleToolStripMenuItem.BackgroundImage = null;
            this.uncoupleToolStripMenuItem.Image = Signals_Basic.Properties.Resources.link_break;
            this.uncoupleToolStripMenuItem.Name = "uncoupleToolStripMenuItem";
            this.uncoupleToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.uncoupleToolStripMenuItem.Click += new System.EventHandler(this.uncoupleToolStripMenuItem_Click);
            // 
            // callDispatcherToolStripMenuItem
            // 
            resources.ApplyResources(this.callDispatcherToolStripMenuItem, "callDispatcherToolStripMenuItem");
            this.callDispatcherToolStripMenuItem.BackgroundImage = null;
            this.callDispatcherToolStripMenuItem.Image = Signals_Basic.Properties.Resources.telephone;
            this.callDispatcherToolStripMenuItem.Name = "callDispatcherToolStripMenuItem";
            this.callDispatcherToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.callDispatcherToolStripMenuItem.Click += new System.EventHandler(this.callDispatcherToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            // 
            // cancelToolStripMenuItem
            // 
            resources.ApplyResources(this.cancelToolStripMenuItem, "cancelToolStripMenuItem");
            this.cancelToolStripMenuItem.BackgroundImage = null;
            this.cancelToolStripMenuItem.Name = "cancelToolStripMenuItem";
            this.cancelToolStripMenuItem.ShortcutKeyDisplayString = null;
            // 
            // MovementOrdersForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BackgroundImage = null;
            this.Controls.Add(this.superSplitter1);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MovementOrdersForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.MovementOrdersForm_Load);
            this.ResizeBegin += new System.EventHandler(this.MovementOrdersForm_ResizeBegin);
            this.Shown += new System.EventHandler(this.MovementOrdersForm_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MovementOrdersForm_FormClosing);
            this.Resize += new System.EventHandler(this.MovementOrdersForm_Resize);
            this.ResizeEnd += new System.EventHandler(this.MovementOrdersForm_ResizeEnd);
            this.superSplitter1.Panel1.ResumeLayout(false);
            this.superSplitter1.Panel2.ResumeLayout(false);
            this.superSplitter1.ResumeLayout(false);
            this.viewConsistContextMenu.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.editOrderTabs.ResumeLayout(false);
            this.currentOrdersTab.ResumeLayout(false);
            this.preparedOrdersTab.ResumeLayout(false);
            this.preparedListContext.ResumeLayout(false);
            this.chooseOrderType.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private SuperSplitter superSplitter1;
        private ContextMenuStrip chooseOrderType;
        private ToolStripMenuItem renumberToolStripMenuItem;
        private ToolStripMenuItem turnaroundToolStripMenuItem;
        private ToolStripMenuItem coupleToolStripMenuItem;
        private ToolStripMenuItem uncoupleToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem cancelToolStripMenuItem;
        private ToolStripMenuItem callDispatcherToolStripMenuItem;
        private Panel panel1;
        private TabControl editOrderTabs;
        private TabPage currentOrdersTab;
        private SuperListView currentList;
        private ColumnHeader currentSelectedColumn;
        private ColumnHeader phraseColumn;
        private TabPage preparedOrdersTab;
        private SuperListView preparedList;
        private ColumnHeader preparedSelectedColumn;
        private ColumnHeader preparedPhraseColumn;
        private Button deleteButton;
        private Button addButton;
        private Button editButton;
        private Panel panel2;
        private Button cancelEditingButton;
        private Button doneEditingButton;
        private FlowLayoutPanel orderSentence;
        private SuperSplitter splitContainer1;
        private SuperListView orderList;
        private ColumnHeader editOrdersColumn;
        private ColumnHeader trainColumn;
        private ColumnHeader currentOrderColumn;
        private ColumnHeader preparedOrderColumn;
        private ContextMenuStrip viewConsistContextMenu;
        private ToolStripMenuItem viewConsistToolStripMenuItem;
        private Button supervisorButton;
        private ToolStripMenuItem staffToolStripMenuItem;
        private ToolStripMenuItem showhideUnstaffedTrainsToolStripMenuItem;
        private ContextMenuStrip preparedListContext;
        private ToolStripMenuItem deleteAllPreparedToolStripMenuItem;
        private Button reorder_up;
        private Button reorder_down;
    }
}
