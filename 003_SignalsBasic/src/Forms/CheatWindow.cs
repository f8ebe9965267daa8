/*
 * Shows a tool window with two owner-drawn lists: timetable entries not yet spawned, and the
 * consists now in the simulation, with a status label that shows the selected train's
 * instructions. The constructor subscribes to simulation, schedule, consist-list and timer events.
 * A spawn refills both lists at once, while the other events only set UpdateRequired, which the
 * timer's time-change event turns into a rebuild of the current list; each tick refills the
 * upcoming list at most once per 30 simulated seconds. Each fill detaches its list's selection
 * handler, rebuilds the rows, restores the previous selection and reattaches the handler.
 * Disconnect undoes each subscription the constructor made, a user close only hides the window,
 * and resize layout is throttled to one pass per 0.2 seconds plus a final pass when the drag ends.
 */
namespace Signals_Basic.Forms
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Text;
  using System.Windows.Forms;
  using Common.Helpers;
  using Common.Widgets;
  using SimpleSignals;
  using SimpleSignals.Simulation;
  using SimpleSignals.TimeTable;
  using SimpleSignals.UI;
  using SimpleSignals.Vehicles;

  using DateHelper = Common.Helpers.DateHelper;
  using Direction = SimpleSignals.Vehicles.Direction;

  /// <summary>
  /// A window containing upcoming and current train schedules.
  /// </summary>
  public class CheatWindow : Form
  {
    /// <summary>
    /// The minimum amount of time between ListView draws.
    /// </summary>
    private const double MIN_TIME_BETWEEN_DRAWS = 0.2;

    /// <summary>
    /// Main parent window.
    /// </summary>
    private readonly Main parent;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Designer-created controls: listView1 holds upcoming timetable entries and listView2 the
    /// current consists. Both share trainsContextMenu, so its Opening handler checks SourceControl
    /// to tell them apart.
    /// </summary>
    private Common.Widgets.SuperSplitter splitContainer2;
    private SimpleSignals.UI.SuperListView listView1;
    private System.Windows.Forms.ColumnHeader upcomingTime;
    private SimpleSignals.UI.SuperListView listView2;
    private System.Windows.Forms.ColumnHeader currentTrainID;
    private System.Windows.Forms.ColumnHeader upcomingTrainID;
    private System.Windows.Forms.ColumnHeader upcomingFrom;
    private System.Windows.Forms.ColumnHeader upcomingETA;
    private System.Windows.Forms.ColumnHeader currentLocation;
    private System.Windows.Forms.ColumnHeader currentDirection;
    private System.Windows.Forms.ColumnHeader upcomingType;
    private System.Windows.Forms.ColumnHeader currentType;
    private System.Windows.Forms.ColumnHeader upcomingETA2;
    private System.Windows.Forms.ColumnHeader currentDestination;
    private System.Windows.Forms.ContextMenuStrip trainsContextMenu;
    private System.Windows.Forms.ToolStripMenuItem viewConsistToolStripMenuItem;
    private StatusStrip statusStrip1;
    private ToolStripStatusLabel trainInfoLabel;
    private ToolStripMenuItem spawnNowToolStripMenuItem;
    private ToolStripMenuItem showTrainsToolStripMenuItem;
    /// <summary>
    /// Control that had focus when a splitter drag began; it is restored and cleared on mouse up.
    /// </summary>
    private Control focused;

    /// <summary>
    /// Current schedule of trains.
    /// </summary>
    private Schedule schedule;

    /// <summary>
    /// Simulator.
    /// </summary>
    private Sim simulation;

    /// <summary>
    /// Simulation tick timer.
    /// </summary>
    private Common.Helpers.SimTimer timer;

    /// <summary>
    /// The next time that an update should occur.
    /// </summary>
    private DateTime updateTarget;

    /// <summary>
    /// Whether the visible elements need updating.
    /// </summary>
    private bool updateRequired;

    /// <summary>
    /// An icon of a catenary to place next to indicate electric trains.
    /// </summary>
    private readonly Image CAT_IMAGE;

    /// <summary>
    /// The column sorter for listView2.
    /// </summary>
    private Common.Helpers.SmartListViewSorter columnSorter;

    /// <summary>
    /// Describes if AI controlled trains should be shown.
    /// </summary>
    private bool showUnstaffedTrains;

    /// <summary>
    /// The last time the list items were drawn.
    /// </summary>
    private DateTime lastDrawTime = DateTime.MinValue;

    /// <summary>
    /// Number of bypassed draws.
    /// </summary>
    private int bypassedDraws;

    /// <summary>
    /// A list storing the index of the items within the upcoming listview.
    /// </summary>
    private Dictionary<ListViewItem, int> listView1Indices;

    /// <summary>
    /// Initializes a new instance of the <see cref="CheatWindow"/> class.
    /// </summary>
    /// <param name="simulation">The simulator.</param>
    /// <param name="parent">The parent window.</param>
    public CheatWindow(Sim simulation, Main parent)
    {
      // Must run first, because the settings block below writes to splitContainer2 and the form's
      // bounds, which exist only after the designer code builds them.
      this.InitializeComponent();

      this.parent = parent;

      // Saved bounds and splitter distance are restored only when workspace remembering is on, and
      // each value only if Is.Valid accepts it, so a rejected stored value leaves the designer
      // default.
      if (Properties.Settings.Default.RememberWorkspace)
      {
        if (Is.Valid(Properties.Settings.Default.UpcomingTrainsLocation))
        {
          this.Location = Properties.Settings.Default.UpcomingTrainsLocation;
        }

        if (Is.Valid(Properties.Settings.Default.UpcomingTrainsSize))
        {
          this.Size = Properties.Settings.Default.UpcomingTrainsSize;
        }

        if (Is.Valid(Properties.Settings.Default.UpcomingTrainsSplitter))
        {
          this.splitContainer2.SplitterDistance = Properties.Settings.Default.UpcomingTrainsSplitter;
        }
      }

      // Created before FillTrains runs below, which clears it and whose row painting fills it
      // through CachedIndexList1.
      this.listView1Indices = new Dictionary<ListViewItem, int>();

      this.spawnNowToolStripMenuItem.Visible = false;

      this.simulation = simulation;
      // The catenary icon comes from the simulation's resource manager and is drawn beside the
      // type text of electric trains in both lists.
      this.CAT_IMAGE = (Image)simulation.rmSystem.GetObject("catenary");
      this.schedule = simulation.schedule;

      // Starting the target at the current simulated time means the first tick after now refills
      // the upcoming list and pushes the next refill 30 seconds ahead.
      this.updateTarget = simulation.timer.Now;

      // Without a schedule there is no spawn subscription, and FillTrains leaves the upcoming list
      // untouched.
      if (this.schedule != null)
      {
        this.schedule.OnSpawn += this.schedule_OnSpawn;
      }

      // These events only set UpdateRequired, and the rebuild happens later in timer_onTimeChange,
      // so several changes between time changes lead to one rebuild.
      this.simulation.consistList.onCoupleUncouple += this.consistList_onCoupleUncouple;

      this.simulation.OnDeSpawn += this.simulation_OnDeSpawn;
      this.simulation.onConsistSpeedChange += this.simulation_onConsistSpeedChange;

      this.timer = simulation.timer;
      this.timer.OnTick += this.timer_OnTick;
      this.timer.onTimeChange += this.timer_onTimeChange;

      this.splitContainer2.ControlBorders = Common.Widgets.SuperSplitter.Borders.Top;

      // The splitter's mouse handlers save keyboard focus when a drag starts and give it back when
      // the drag ends.
      this.splitContainer2.MouseDown += this.splitContainer_MouseDown;
      this.splitContainer2.MouseUp += this.splitContainer_MouseUp;

      this.simulation.trackOccupationChanged += this.simulation_trackOccupationChanged;

      // Only the current-trains list is sortable. FillCurrentTrains calls Sort after every
      // rebuild, so the chosen column and order persist across refills.
      this.columnSorter = new Common.Helpers.SmartListViewSorter();
      this.listView2.ListViewItemSorter = this.columnSorter;

      // Both lists are filled once here, after all subscriptions, so the window has content before
      // any event arrives.
      this.FillTrains();
      this.FillCurrentTrains();

      this.trainInfoLabel.Enabled = true;
      this.trainInfoLabel.Visible = true;
      this.trainInfoLabel.Text = string.Empty;
    }

    /// <summary>
    /// Gets the localization agent.
    /// </summary>
    public Common.Helpers.LocalizationAgent Loc
    {
      get
      {
        return this.simulation.Loc;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether an update is required.
    /// </summary>
    public bool UpdateRequired
    {
      get
      {
        return this.updateRequired;
      }

      set
      {
        // Set true by the speed, track-occupation, couple/uncouple and despawn handlers; cleared
        // only at the end of FillCurrentTrains.
        this.updateRequired = value;
      }
    }

    /// <summary>
    /// Disconnects this window, cleaning up for closing.
    /// </summary>
    public void Disconnect()
    {
      // Reverses each subscription the constructor made. An event source holds its handler
      // delegates, so a window left subscribed would keep receiving simulation events after it is
      // discarded.
      if (this.schedule != null)
      {
        this.schedule.OnSpawn -= this.schedule_OnSpawn;
      }

      // Tags hold timetable items, physics objects and consists; clearing them before removing the
      // rows drops the window's references to simulation objects.
      foreach (ListViewItem lvi in this.listView1.Items)
      {
        lvi.Tag = null;
      }

      foreach (ListViewItem lvi in this.listView2.Items)
      {
        lvi.Tag = null;
      }

      this.listView1.Items.Clear();
      this.listView2.Items.Clear();

      this.simulation.consistList.onCoupleUncouple -= this.consistList_onCoupleUncouple;

      this.simulation.OnDeSpawn -= this.simulation_OnDeSpawn;
      this.simulation.onConsistSpeedChange -= this.simulation_onConsistSpeedChange;

      this.timer.OnTick -= this.timer_OnTick;
      this.timer.onTimeChange -= this.timer_onTimeChange;

      this.splitContainer2.MouseDown -= this.splitContainer_MouseDown;
      this.splitContainer2.MouseUp -= this.splitContainer_MouseUp;

      this.simulation.trackOccupationChanged -= this.simulation_trackOccupationChanged;

      // After this both fields are null, so no fill method or row-painting handler, all of which
      // read simulation, may run on this instance again.
      this.schedule = null;
      this.simulation = null;
    }

    /// <summary>
    /// When the time changes, update the columns showing time until train depart.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Event arguments.</param>
    private void timer_onTimeChange(object sender, TimeChangeEventArgs e)
    {
      // Consumes the flag set by the simulation events: the current list is rebuilt at most once
      // per time change, and only when something was flagged.
      if (this.UpdateRequired)
      {
        this.FillCurrentTrains();
      }
    }

    /// <summary>
    /// A cleanup function incase exceptions, or unexpected closure.
    /// </summary>
    ~CheatWindow()
    {
      try
      {
        // Any exception from disposing the icon, including on a null image, is swallowed during
        // finalization.
        this.CAT_IMAGE.Dispose();
      }
      catch
      {
      }
    }

    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CheatWindow));
      this.splitContainer2 = new Common.Widgets.SuperSplitter();
      this.listView1 = new SimpleSignals.UI.SuperListView();
      this.upcomingTime = new System.Windows.Forms.ColumnHeader();
      this.upcomingTrainID = new System.Windows.Forms.ColumnHeader();
      this.upcomingType = new System.Windows.Forms.ColumnHeader();
      this.upcomingFrom = new System.Windows.Forms.ColumnHeader();
      this.upcomingETA = new System.Windows.Forms.ColumnHeader();
      this.upcomingETA2 = new System.Windows.Forms.ColumnHeader();
      this.trainsContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.viewConsistToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.spawnNowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.showTrainsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.listView2 = new SimpleSignals.UI.SuperListView();
      this.currentTrainID = new System.Windows.Forms.ColumnHeader();
      this.currentType = new System.Windows.Forms.ColumnHeader();
      this.currentLocation = new System.Windows.Forms.ColumnHeader();
      this.currentDirection = new System.Windows.Forms.ColumnHeader();
      this.currentDestination = new System.Windows.Forms.ColumnHeader();
      this.statusStrip1 = new System.Windows.Forms.StatusStrip();
      this.trainInfoLabel = new System.Windows.Forms.ToolStripStatusLabel();
      this.splitContainer2.Panel1.SuspendLayout();
      this.splitContainer2.Panel2.SuspendLayout();
      this.splitContainer2.SuspendLayout();
      this.trainsContextMenu.SuspendLayout();
      this.statusStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // splitContainer2
      // 
      resources.ApplyResources(this.splitContainer2, "splitContainer2");
      this.splitContainer2.BackColor = System.Drawing.Color.Transparent;
      this.splitContainer2.ControlBorders = Common.Widgets.SuperSplitter.Borders.None;
      this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
      this.splitContainer2.Name = "splitContainer2";
      // 
      // splitContainer2.Panel1
      // 
      resources.ApplyResources(this.splitContainer2.Panel1, "splitContainer2.Panel1");
      this.splitContainer2.Panel1.Controls.Add(this.listView1);
      // 
      // splitContainer2.Panel2
      // 
      resources.ApplyResources(this.splitContainer2.Panel2, "splitContainer2.Panel2");
      this.splitContainer2.Panel2.Controls.Add(this.listView2);
      // 
      // listView1
      // 
      resources.ApplyResources(this.listView1, "listView1");
      this.listView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.upcomingTime,
            this.upcomingTrainID,
            this.upcomingType,
            this.upcomingFrom,
            this.upcomingETA,
            this.upcomingETA2});
      this.listView1.ContextMenuStrip = this.trainsContextMenu;
      this.listView1.FullRowSelect = true;
      this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      this.listView1.HideSelection = false;
      this.listView1.MultiSelect = false;
      this.listView1.Name = "listView1";
      this.listView1.OwnerDraw = true;
      this.listView1.UseCompatibleStateImageBehavior = false;
      this.listView1.View = System.Windows.Forms.View.Details;
      this.listView1.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.listView1_DrawColumnHeader);
      this.listView1.Resize += new System.EventHandler(this.listView1_Resize);
      this.listView1.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.listView1_DrawItem);
      this.listView1.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.listView1_DrawSubItem);
      this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
      this.listView1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listView1_MouseDown);
      // 
      // upcomingTime
      // 
      resources.ApplyResources(this.upcomingTime, "upcomingTime");
      // 
      // upcomingTrainID
      // 
      resources.ApplyResources(this.upcomingTrainID, "upcomingTrainID");
      // 
      // upcomingType
      // 
      resources.ApplyResources(this.upcomingType, "upcomingType");
      // 
      // upcomingFrom
      // 
      resources.ApplyResources(this.upcomingFrom, "upcomingFrom");
      // 
      // upcomingETA
      // 
      resources.ApplyResources(this.upcomingETA, "upcomingETA");
      // 
      // upcomingETA2
      // 
      resources.ApplyResources(this.upcomingETA2, "upcomingETA2");
      // 
      // trainsContextMenu
      // 
      resources.ApplyResources(this.trainsContextMenu, "trainsContextMenu");
      this.trainsContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewConsistToolStripMenuItem,
            this.spawnNowToolStripMenuItem,
            this.showTrainsToolStripMenuItem});
      this.trainsContextMenu.Name = "trainsContextMenu";
      this.trainsContextMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
      this.trainsContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.trainsContextMenu_Opening);
      // 
      // viewConsistToolStripMenuItem
      // 
      resources.ApplyResources(this.viewConsistToolStripMenuItem, "viewConsistToolStripMenuItem");
      this.viewConsistToolStripMenuItem.Name = "viewConsistToolStripMenuItem";
      this.viewConsistToolStripMenuItem.Click += new System.EventHandler(this.viewConsistToolStripMenuItem_Click);
      // 
      // spawnNowToolStripMenuItem
      // 
      resources.ApplyResources(this.spawnNowToolStripMenuItem, "spawnNowToolStripMenuItem");
      this.spawnNowToolStripMenuItem.Name = "spawnNowToolStripMenuItem";
      this.spawnNowToolStripMenuItem.Click += new System.EventHandler(this.spawnNowToolStripMenuItem_Click);
      // 
      // showTrainsToolStripMenuItem
      // 
      resources.ApplyResources(this.showTrainsToolStripMenuItem, "showTrainsToolStripMenuItem");
      this.showTrainsToolStripMenuItem.Name = "showTrainsToolStripMenuItem";
      this.showTrainsToolStripMenuItem.Click += new System.EventHandler(this.showTrainsToolStripMenuItem_Click);
      // 
      // listView2
      // 
      resources.ApplyResources(this.listView2, "listView2");
      this.listView2.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.listView2.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.currentTrainID,
            this.currentType,
            this.currentLocation,
            this.currentDirection,
            this.currentDestination});
      this.listView2.ContextMenuStrip = this.trainsContextMenu;
      this.listView2.FullRowSelect = true;
      this.listView2.HideSelection = false;
      this.listView2.MultiSelect = false;
      this.listView2.Name = "listView2";
      this.listView2.OwnerDraw = true;
      this.listView2.UseCompatibleStateImageBehavior = false;
      this.listView2.View = System.Windows.Forms.View.Details;
      this.listView2.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.listView2_DrawColumnHeader);
      this.listView2.Resize += new System.EventHandler(this.listView2_Resize);
      this.listView2.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.listView2_DrawItem);
      this.listView2.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.listView2_DrawSubItem);
      this.listView2.SelectedIndexChanged += new System.EventHandler(this.listView2_SelectedIndexChanged);
      this.listView2.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView2_ColumnClick);
      this.listView2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listView2_MouseDown);
      // 
      // currentTrainID
      // 
      resources.ApplyResources(this.currentTrainID, "currentTrainID");
      // 
      // currentType
      // 
      resources.ApplyResources(this.currentType, "currentType");
      // 
      // currentLocation
      // 
      resources.ApplyResources(this.currentLocation, "currentLocation");
      // 
      // currentDirection
      // 
      resources.ApplyResources(this.currentDirection, "currentDirection");
      // 
      // currentDestination
      // 
      resources.ApplyResources(this.currentDestination, "currentDestination");
      // 
      // statusStrip1
      // 
      resources.ApplyResources(this.statusStrip1, "statusStrip1");
      this.statusStrip1.BackColor = System.Drawing.SystemColors.ButtonFace;
      this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.trainInfoLabel});
      this.statusStrip1.Name = "statusStrip1";
      this.statusStrip1.SizingGrip = false;
      // 
      // trainInfoLabel
      // 
      resources.ApplyResources(this.trainInfoLabel, "trainInfoLabel");
      this.trainInfoLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.trainInfoLabel.Margin = new System.Windows.Forms.Padding(4, 3, 0, 2);
      this.trainInfoLabel.Name = "trainInfoLabel";
      // 
      // CheatWindow
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Window;
      this.Controls.Add(this.statusStrip1);
      this.Controls.Add(this.splitContainer2);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "CheatWindow";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.TopMost = true;
      this.ResizeBegin += new System.EventHandler(this.CheatWindow_ResizeBegin);
      this.SizeChanged += new System.EventHandler(this.CheatWindow_SizeChanged);
      this.Shown += new System.EventHandler(this.CheatWindow_Shown);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CheatWindow_FormClosing);
      this.ResizeEnd += new System.EventHandler(this.CheatWindow_ResizeEnd);
      this.splitContainer2.Panel1.ResumeLayout(false);
      this.splitContainer2.Panel2.ResumeLayout(false);
      this.splitContainer2.ResumeLayout(false);
      this.trainsContextMenu.ResumeLayout(false);
      this.statusStrip1.ResumeLayout(false);
      this.statusStrip1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">If the call is disposing.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        this.components.Dispose();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// The simulated speed of a consist has changed.
    /// </summary>
    /// <param name="train">The train that has had its speed changed.</param>
    private void simulation_onConsistSpeedChange(Consist train)
    {
      this.UpdateRequired = true;
    }

    /// <summary>
    /// A track the occupation of has been changed.
    /// </summary>
    /// <param name="track">The track that has changed.</param>
    private void simulation_trackOccupationChanged(Track track)
    {
      this.UpdateRequired = true;
    }

    /// <summary>
    /// Couple/Uncouple procedure has ocurred.
    /// </summary>
    private void consistList_onCoupleUncouple()
    {
      this.UpdateRequired = true;
    }

    /// <summary>
    /// Timer's OnTick has fired.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Event arguments.</param>
    private void timer_OnTick(object sender, EventArgs e)
    {
      // Refills only once simulated time has passed the target, then moves the target 30 seconds
      // ahead. E.g. with the target at 10:00:00, a tick at 10:00:01 refills and sets 10:00:31, and
      // ticks up to 10:00:31 do nothing.
      if (this.updateTarget < this.timer.Now)
      {
        this.updateTarget = this.timer.Now.AddSeconds(30);
        this.FillTrains();
      }
    }

    /// <summary>
    /// When a train has been spawned.
    /// </summary>
    /// <param name="spawned">The consist.</param>
    /// <param name="time">The time.</param>
    private void schedule_OnSpawn(Consist spawned, DateTime time)
    {
      // Both lists are rebuilt immediately here, unlike the other simulation events, which only
      // set UpdateRequired.
      this.FillTrains();
      this.FillCurrentTrains();
    }

    /// <summary>
    /// When a train has been removed.
    /// </summary>
    /// <param name="consist">The consist.</param>
    private void simulation_OnDeSpawn(Consist consist)
    {
      this.UpdateRequired = true;
    }

    /// <summary>
    /// Fills the list of upcoming trains.
    /// </summary>
    private void FillTrains()
    {
      // Cached row indices belong to the items about to be removed; painting fills the cache again
      // for the new rows.
      this.listView1Indices.Clear();

      // Detached while rows are cleared and reselected, since the handler would otherwise clear
      // the other list's selection and rewrite the label on each change. It is reattached at the
      // end even when there is no schedule.
      this.listView1.SelectedIndexChanged -= this.listView1_SelectedIndexChanged;
      if (this.schedule != null)
      {
        // Store any original selection
        object[] originalSelected = null;
        // The selected row is remembered by its entry time, tag slot 0, and matched against each
        // rebuilt entry.
        if (this.listView1.SelectedItems.Count > 0)
        {
          originalSelected = (object[])this.listView1.SelectedItems[0].Tag;
        }

        // Entries are listed in the order returned, one row each.
        List<TimeTableItem> unspawnedForClient = this.schedule.GetUnspawned(30, 10);
        this.listView1.BeginUpdate();
        this.listView1.Items.Clear();

        foreach (TimeTableItem tti in unspawnedForClient)
        {
          DateTime time1 = tti.ExpectedTime;
          // Column 0 shows ExpectedTime as 24-hour HH:mm; the entry time stored in the tag and
          // shown in the last column is a separate value.
          ListViewItem itm = new ListViewItem(time1.ToString("HH:mm"));

          VehiclePhysics physics = this.simulation.consistList.ConsistPhysics(tti.TrainModel);

          // Tag layout read by listView1_DrawSubItem, the selection handler and the menu handlers:
          // slot 0 the entry time, slot 1 the physics for the train model, slot 2 the timetable
          // item itself.
          object[] tag = new object[3]
          {
            tti.EntryPoint_time,
            physics,
            tti
          };
          itm.Tag = tag;

          // Restores the selection on the entry whose entry time equals the one remembered above.
          if (originalSelected != null && (DateTime)originalSelected[0] == tti.EntryPoint_time)
          {
            itm.Selected = true;
          }

          // FAC entries get the suffix appended to their ID.
          if (tti.FAC)
          {
            itm.SubItems.Add(tti.Train_ID + " FAC");
          }
          else
          {
            itm.SubItems.Add(tti.Train_ID);
          }

          itm.SubItems.Add(tti.Train_Type);
          itm.SubItems.Add(StringHelper.TitleCase(this.simulation.NeighbourName(tti.EntryPoint)));
          // A delay of at least one minute shows as a rounded +minutes, with the entry time in
          // brackets. E.g. 2.6 gives "+3", while 0.9 shows the localized on-time text. Math.Round
          // rounds halves to even, so 2.5 gives "+2".
          if (tti.MinutesDelayed >= 1)
          {
            itm.SubItems.Add("+" + ((int)Math.Round(tti.MinutesDelayed, 0)));

            itm.SubItems.Add("(" + Common.Helpers.DateHelper.FormatTime(tti.EntryPoint_time) + ")");
          }
          else
          {
            itm.SubItems.Add(this.Loc.Get(2, "on time"));
            itm.SubItems.Add(Common.Helpers.DateHelper.FormatTime(tti.EntryPoint_time));
          }

          this.listView1.Items.Add(itm);
        }

        this.listView1.EndUpdate();

        // Update the train info label
        if (this.listView1.SelectedItems.Count > 0)
        {
          // The label follows this list's selection. With nothing selected it is cleared only if
          // the other list also has no selection, so text from a selection there is kept.
          object[] tag = (object[])this.listView1.SelectedItems[0].Tag;
          this.trainInfoLabel.Text = ((TimeTableItem)tag[2]).TrainInstructions;
        }
        else if (this.listView2.SelectedItems.Count == 0)
        {
          this.trainInfoLabel.Text = string.Empty;
        }
      }

      this.listView1.SelectedIndexChanged += this.listView1_SelectedIndexChanged;
    }

    /// <summary>
    /// Fills currently spawned trains.
    /// </summary>
    private void FillCurrentTrains()
    {
      // Detached during the rebuild for the same reason as in FillTrains.
      this.listView2.SelectedIndexChanged -= this.listView2_SelectedIndexChanged;

      // Store any original selection
      Consist originalSelected = null;
      if (this.listView2.SelectedItems.Count > 0)
      {
        // Selection is remembered by consist reference and restored below by reference equality.
        originalSelected = (Consist)this.listView2.SelectedItems[0].Tag;
      }

      this.listView2.BeginUpdate();
      this.listView2.Items.Clear();

      // The loop runs over an array taken from the consist list at this point.
      Consist[] consists = this.simulation.consistList.ToArray();
      StringBuilder builder = new StringBuilder();
      foreach (Consist c in consists)
      {
        string status = string.Empty;
        builder.Length = 0;
        // The location column reads the last track the consist occupies: a block-section
        // description in brackets, else a spawn point or stack name, else the track name when
        // expert location is set or UILocation is empty, else UILocation.
        if (c.On.Last.IsBlockSection)
        {
          builder.Append("(");
          builder.Append(c.On.Last.BlockSection.Description);
          builder.Append(")");
        }
        else if (c.On.Last.TrackType == Track.Type.SpawnPoint)
        {
          builder.Append(c.On.Last.FriendlyName);
        }
        else if (c.On.Last.IsStack)
        {
          builder.Append(c.On.Last.FriendlyName);
        }
        else if (Properties.Settings.Default.TrainLocationExpert || c.UILocation == string.Empty)
        {
          builder.Append(c.On.Last.FriendlyName);
        }
        else
        {
          builder.Append(c.UILocation);
        }

        ListViewItem itm;
        if (c.FAC)
        {
          itm = new ListViewItem(c.ID);
        }
        else
        {
          itm = new ListViewItem(c.ID);
        }

        itm.SubItems.Add(c.Train_Type);
        itm.SubItems.Add(builder.ToString());

        // Status is built by a chain of independent checks, each overwriting the previous text, so
        // the last matching check wins. E.g. a propelled consist at full speed shows Propelled,
        // and a stopped consist replaces any speed text.
        builder.Length = 0;
        // The threshold is 95% of the track's MaxSpeed divided by 3.6. MaxSpeed 100 gives about
        // 26.39, so a Speed of 27 reads Max Speed.
        if (c.Speed > (c.On.Last.MaxSpeed / 3.6) * 0.95)
        {
          builder.Length = 0;
          builder.Append(this.Loc.Get(10003, "Max Speed"));
          status = builder.ToString();
        }

        // Same test against MaxTechAllowed. It runs after the track test, so it wins when both
        // hold.
        if (c.Speed > (c.MaxTechAllowed / 3.6) * 0.95)
        {
          builder.Length = 0;
          builder.Append(this.Loc.Get(3, "Full Speed"));
          status = builder.ToString();
        }

        // Only the open band between 10.5545 and 12 reads Slow, whatever the mode.
        if (c.Speed > 10.5545 && c.Speed < 12)
        {
          builder.Length = 0;
          builder.Append(this.Loc.Get(4, "Slow"));
          status = builder.ToString();
        }

        // Very Slow needs Manual mode and a speed under 10, so speeds from 10 to 10.5545 match
        // neither slow text.
        if (c.Speed < 10 && c.ConsistMode == Mode.Manual)
        {
          builder.Length = 0;
          builder.Append(this.Loc.Get(5, "Very Slow"));
          status = builder.ToString();
        }

        if (c.Vehicles.IsPropelled)
        {
          builder.Length = 0;
          builder.Append(this.Loc.Get(100078, "Propelled"));
          status = builder.ToString();
        }

        // && binds tighter than ||, so PowerlessCoasting alone shows Coasting whatever the traction, while
        // Coasting mode needs an electric train.
        if (c.ConsistMode == Mode.Coasting && c.Vehicles.IsElectricTrain || c.ConsistMode == Mode.PowerlessCoasting)
        {
          builder.Length = 0;
          builder.Append(this.Loc.Get(6, "Coasting"));
          status = builder.ToString();
        }

        if (c.RunningOnSight)
        {
          builder.Length = 0;
          builder.Append(this.Loc.Get(7, "Restricted Speed"));
          status = builder.ToString();
        }

        // Standstill branch. Its checks also run in order, and the final cars-only or no-driver
        // test overrides everything before it when it matches.
        if (c.Speed == 0)
        {
          // An emergency-braked stop reads Standing. Otherwise it reads Stopped, with a signal
          // glyph when one is near.
          if (c.EmergencyBrakeTriggered)
          {
            builder.Length = 0;
            builder.Append(this.Loc.Get(8, "Standing"));
            status = builder.ToString();
          }
          else
          {
            builder.Length = 0;
            // The opening glyph goes before the text only when facing Left, and the closing
            // glyph goes after it only when facing Right. The distance must be above 0 and at
            // most 20.
            if (c.CurrentDirection == Direction.Left && c.DistanceToNextSignal <= 20 && c.DistanceToNextSignal > 0)
            {
              builder.Append(" o-[ ");
            }

            builder.Append(this.Loc.Get(9, "Stopped"));

            if (c.CurrentDirection == Direction.Right && c.DistanceToNextSignal <= 20 && c.DistanceToNextSignal > 0)
            {
              builder.Append(" ]-o");
            }

            status = builder.ToString();
          }

          // If the power has been removed from a train
          if (c.ConsistMode == Mode.NoPower && c.Vehicles.IsElectricTrain)
          {
            builder.Length = 0;
            builder.Append(this.Loc.Get(11110, "no power"));
            status = builder.ToString();
          }

          // In Departing mode only a passenger train with a real platform under either end reads
          // Departing; every other train reads starting.
          if (c.ConsistMode == Mode.Departing)
          {
            builder.Length = 0;
            if (c.Vehicles.IsPassengerTrain())
            {
              if (c.On.First.IsRealPlatform || c.On.Last.IsRealPlatform)
              {
                builder.Append(this.Loc.Get(100087, "Departing"));
              }
              else
              {
                builder.Append(this.Loc.Get(100088, "starting"));
              }
            }
            else
            {
              builder.Append(this.Loc.Get(100088, "starting"));
            }

            status = builder.ToString();
          }
          else
          {
            // Outside Departing, platform text needs a platform under the first track and a
            // driver. Passenger trains also need a real platform at either end, and show the
            // departure time while it is not yet past. Other trains show the text only while the
            // departure time is strictly ahead.
            if (c.On.First.HasPlatform && c.HasDriver)
            {
              if (c.Vehicles.IsPassengerTrain())
              {
                if (c.On.First.IsRealPlatform || c.On.Last.IsRealPlatform)
                {
                  builder.Length = 0;
                  builder.Append(this.Loc.Get(74, "at platform"));
                  if (c.StationDepartTime >= this.simulation.timer.Now)
                  {
                    builder.Append(" (");
                    builder.Append(c.StationDepartTime.ToString("HH:mm"));
                    builder.Append(")");
                  }

                  status = builder.ToString();
                }
              }
              else
              {
                if (c.StationDepartTime > this.simulation.timer.Now)
                {
                  builder.Length = 0;
                  builder.Append(this.Loc.Get(100086, "at platform"));
                  builder.Append(" (");
                  builder.Append(c.StationDepartTime.ToString("HH:mm"));
                  builder.Append(")");
                  status = builder.ToString();
                }
              }
            }
          }

          // Releasing Brakes at standstill overrides the platform texts above.
          if (c.ConsistMode == Mode.ReleasingBrakes)
          {
            builder.Length = 0;
            builder.Append(this.Loc.Get(22, "Releasing Brakes"));
            status = builder.ToString();
          }

          // In-game actions
          if (c.TimeOut > this.simulation.timer.Now)
          {
            // These four action texts apply only while TimeOut lies in the simulated future; once
            // it passes, the earlier status remains.
            if (c.ConsistMode == Mode.BrakeTesting)
            {
              builder.Length = 0;
              builder.Append(this.Loc.Get(100080, "Brake Test"));
              status = builder.ToString();
            }

            if (c.ConsistMode == Mode.ChangingDirection)
            {
              builder.Length = 0;
              builder.Append(this.Loc.Get(100081, "Changing Direction"));
              status = builder.ToString();
            }

            if (c.ConsistMode == Mode.SwitchingCab)
            {
              builder.Length = 0;
              builder.Append(this.Loc.Get(100082, "Switching Cab"));
              status = builder.ToString();
            }

            if (c.ConsistMode == Mode.Uncoupling)
            {
              builder.Length = 0;
              builder.Append(this.Loc.Get(100083, "Uncoupling"));
              status = builder.ToString();
            }
          }

          // A driver at the telephone overrides every earlier standstill text.
          if (c.DriverCommunication)
          {
            builder.Length = 0;
            builder.Append(this.Loc.Get(76, "at telephone"));
            status = builder.ToString();
          }

          // Checked last, so a stopped consist of cars only, or any other stopped consist without
          // a driver, always shows that text.
          if (c.Vehicles.IsCarsOnly)
          {
            builder.Length = 0;
            builder.Append(this.Loc.Get(100079, "Cars only"));
            status = builder.ToString();
          }
          else
          {
            if (!c.HasDriver)
            {
              builder.Length = 0;
              builder.Append(this.Loc.Get(11111, "No Driver"));
              status = builder.ToString();
            }
          }
        }
        else
        {
          // Moving branch: Incident when the emergency brake is set, otherwise Releasing Brakes in
          // that mode; in every other case the speed-based text stays.
          if (c.EmergencyBrakeTriggered)
          {
            builder.Length = 0;
            builder.Append(this.Loc.Get(10, "Incident"));
            status = builder.ToString();
          }
          else
          {
            if (c.ConsistMode == Mode.ReleasingBrakes)
            {
              builder.Length = 0;
              builder.Append(this.Loc.Get(22, "Releasing Brakes"));
              status = builder.ToString();
            }
          }
        }

        // The arrow shows travel direction, Right as "->>" and Left as "<<-". A train on a
        // spawn point track with a spawn stack on that side reads shunting instead of its status.
        if (c.CurrentDirection == Direction.Right)
        {
          if (c.On.First.TrackType == Track.Type.SpawnPoint && c.On.First.SpawnStackRight != null)
          {
            itm.SubItems.Add(this.Loc.Get(100077, "shunting"));
          }
          else
          {
            itm.SubItems.Add("->> " + status);
          }
        }
        else
        {
          if (c.On.First.TrackType == Track.Type.SpawnPoint && c.On.First.SpawnStackLeft != null)
          {
            itm.SubItems.Add(this.Loc.Get(100077, "shunting"));
          }
          else
          {
            itm.SubItems.Add("<<- " + status);
          }
        }

        // Subitems are added in column order: ID, type, location, direction with status, and
        // HeadedTowards as the destination.
        itm.SubItems.Add(c.HeadedTowards);

        // Equivalent to HasDriver or showUnstaffedTrains. Rows for unstaffed consists are built
        // but dropped unless the toggle is on, and a selection on a dropped consist is lost.
        if (c.HasDriver || (!c.HasDriver && this.showUnstaffedTrains))
        {
          // Preserve original selection
          if (originalSelected == c)
          {
            itm.Selected = true;
          }

          itm.Tag = c;
          this.listView2.Items.Add(itm);
        }
      }

      this.listView2.EndUpdate();
      // Label handling mirrors FillTrains: a selection in the other list keeps its text.
      if (this.listView2.SelectedItems.Count > 0)
      {
        this.trainInfoLabel.Text = (this.listView2.SelectedItems[0].Tag as Consist).TrainInstructions;
      }
      else if (this.listView1.SelectedItems.Count == 0)
      {
        this.trainInfoLabel.Text = string.Empty;
      }

      // Ensure the selected item is visible
      foreach (ListViewItem itm in this.listView2.Items)
      {
        // Scrolls to the first selected row so that the restored selection stays in view after the
        // rebuild.
        if (itm.Selected)
        {
          itm.EnsureVisible();
          break;
        }
      }

      this.listView2.SelectedIndexChanged += this.listView2_SelectedIndexChanged;

      // Reset Sort
      this.listView2.Sort();

      // Clearing the flag last marks the list as current; the next simulation event sets it again.
      this.UpdateRequired = false;
    }

    /// <summary>
    /// Upcoming trains list, DrawColumnHeader.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Event arguments.</param>
    private void listView1_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
    {
      // Headers keep the default look; only the cells are custom-painted.
      e.DrawDefault = true;
    }

    /// <summary>
    /// Current trains list, DrawColumnHeader.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Event arguments.</param>
    private void listView2_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
    {
      e.DrawDefault = true;
    }

    /// <summary>
    /// Upcoming trains list, DrawItem.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Event arguments.</param>
    private void listView1_DrawItem(object sender, DrawListViewItemEventArgs e)
    {
    }

    /// <summary>
    /// Returns listView1's row index for an item. IndexOf runs once per item after FillTrains
    /// clears the cache, and painting uses the index for odd-row striping.
    /// </summary>
    private int CachedIndexList1(ListViewItem listViewItem)
    {
      if (!this.listView1Indices.ContainsKey(listViewItem))
      {
        this.listView1Indices.Add(listViewItem, this.listView1.Items.IndexOf(listViewItem));
      }

      return this.listView1Indices[listViewItem];
    }

    /// <summary>
    /// Runs when a resize ends. If ExceededDraws skipped any layout during the drag, it resets the
    /// counter, sets lastDrawTime back to MinValue so the next throttle check passes at once, and
    /// applies the final column layout.
    /// </summary>
    private void DoLastDraw()
    {
      if (this.bypassedDraws > 0)
      {
        this.bypassedDraws = 0;
        this.lastDrawTime = DateTime.MinValue;
        this.ConfigureListViews();
      }
    }

    /// <summary>
    /// Throttle for resize layout. It uses wall-clock time: it returns false and records the time
    /// when more than 0.2 seconds have passed since the last layout, otherwise it counts a skip and
    /// returns true. E.g. events at 0.00, 0.10 and 0.25 s lay out at 0.00 and 0.25 and skip 0.10.
    /// </summary>
    private bool ExceededDraws()
    {
      // Is it time to draw?
      if ((DateTime.Now - this.lastDrawTime).TotalSeconds > CheatWindow.MIN_TIME_BETWEEN_DRAWS)
      {
        this.lastDrawTime = DateTime.Now;
        return false;
      }
      else
      {
        this.bypassedDraws++;
        return true;
      }
    }

    /// <summary>
    /// Upcoming trains list, DrawSubItem.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Event arguments.</param>
    private void listView1_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
    {
      // The cached index drives the alternating stripe for rows more than five minutes away.
      int idx = this.CachedIndexList1(e.Item);

      // Check if this is the next train to spawn
      object[] tag = (object[])e.Item.Tag;
      // Slot 0 holds the entry time stored by FillTrains, not the ExpectedTime shown in column 0,
      // and the highlight is based on it.
      DateTime expectedTime = (DateTime)tag[0];
      VehiclePhysics physics = (VehiclePhysics)tag[1];
      TimeTableItem time = (TimeTableItem)tag[2];

      // Negative when the entry time has already passed, which also counts as under five minutes.
      TimeSpan x = expectedTime - this.simulation.timer.Now;

      SolidBrush bgBrush;
      if (x.TotalMinutes < 5)
      {
        // Entries due within five minutes get a warm highlight, a redder one when CouldNotSpawn is
        // set.
        if (time.CouldNotSpawn)
        {
          bgBrush = new SolidBrush(Color.FromArgb(253, 157, 127));
        }
        else
        {
          bgBrush = new SolidBrush(Color.FromArgb(253, 237, 127));
        }
      }
      else
      {
        // Otherwise odd rows get light grey and even rows white.
        if (idx % 2 != 0)
        {
          bgBrush = new SolidBrush(Color.FromArgb(246, 246, 246));
        }
        else
        {
          bgBrush = new SolidBrush(Color.FromArgb(255, 255, 255));
        }
      }

      // Selected rows use the chosen background darkened through Compositing.Operations.Darken
      // with a factor of 0.65.
      if (this.listView1.SelectedItems.Contains(e.Item))
      {
        bgBrush = new SolidBrush(Compositing.Operations.Darken(bgBrush.Color, 0.65));
      }

      e.Graphics.FillRectangle(bgBrush, e.Bounds);
      bgBrush.Dispose();

      // Column 2 is the type column. Electric trains get the catenary icon at its left edge, and
      // the text below starts 15 pixels in instead of 5 to clear it.
      if (e.ColumnIndex == 2 && this.simulation.schedule.GetVehicles(time, Direction.Left).IsElectricTrain)
      {
        e.Graphics.DrawImage(this.CAT_IMAGE, new Point(e.Bounds.X + 3, e.Bounds.Y));
      }

      using (SolidBrush foreBrush = new SolidBrush(this.listView1.ForeColor))
      {
        int adjustment = 5;
        if (e.ColumnIndex == 2)
        {
          adjustment = 15;
        }

        e.Graphics.DrawString(e.SubItem.Text, this.listView1.Font, foreBrush, e.Bounds.X + adjustment, e.Bounds.Y);
      }
    }

    /// <summary>
    /// Current trains list, DrawSubItem.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Event arguments.</param>
    private void listView2_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
    {
      // Subitems reported with no item state are not painted at all.
      if (e.ItemState != (ListViewItemStates)0)
      {
        // The index is found with IndexOf on every paint, for striping.
        int idx = this.listView2.Items.IndexOf(e.Item);

        SolidBrush bgBrush;
        if (idx % 2 != 0)
        {
          bgBrush = new SolidBrush(Color.FromArgb(246, 246, 246));
        }
        else
        {
          bgBrush = new SolidBrush(Color.FromArgb(255, 255, 255));
        }

        if (this.listView2.SelectedItems.Contains(e.Item))
        {
          bgBrush = new SolidBrush(Compositing.Operations.Darken(bgBrush.Color, 0.65));
        }

        e.Graphics.FillRectangle(bgBrush, e.Bounds);
        bgBrush.Dispose();

        // Column 1 is the type column in this list, so the icon and the 15-pixel text offset apply
        // to it.
        if (e.ColumnIndex == 1 && ((Consist)e.Item.Tag).Vehicles.IsElectricTrain)
        {
          e.Graphics.DrawImage(this.CAT_IMAGE, new Point(e.Bounds.X + 3, e.Bounds.Y));
        }

        using (SolidBrush foreBrush = new SolidBrush(this.listView2.ForeColor))
        {
          int adjustment = 5;
          if (e.ColumnIndex == 1)
          {
            adjustment = 15;
          }

          e.Graphics.DrawString(e.SubItem.Text, this.listView2.Font, foreBrush, e.Bounds.X + adjustment, e.Bounds.Y);
        }
      }
    }

    /// <summary>
    /// When the splitter is being moved.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Mouse event arguments.</param>
    private void splitContainer_MouseDown(object sender, MouseEventArgs e)
    {
      // Remembers which control had focus as the splitter drag starts.
      this.focused = CheatWindow.getFocused(this.Controls);
    }

    /// <summary>
    /// Gets the currently focused control.
    /// </summary>
    /// <param name="controls">The controls.</param>
    /// <returns>The currently focused control.</returns>
    private static Control getFocused(Control.ControlCollection controls)
    {
      // Depth-first search. It returns a control that itself has focus, or it descends into the
      // first child whose subtree contains focus; it returns null when no control has focus.
      foreach (Control c in controls)
      {
        if (c.Focused)
        {
          return c;
        }
        else if (c.ContainsFocus)
        {
          return getFocused(c.Controls);
        }
      }

      return null;
    }

    /// <summary>
    /// When the splitter has finished being moved.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Mouse event arguments.</param>
    private void splitContainer_MouseUp(object sender, MouseEventArgs e)
    {
      // Gives focus back to the remembered control and forgets it; with nothing remembered, focus
      // is left as it is.
      if (this.focused != null)
      {
        this.focused.Focus();
        this.focused = null;
      }
    }

    /// <summary>
    /// When the window is closing.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Form closing event arguments.</param>
    private void CheatWindow_FormClosing(object sender, FormClosingEventArgs e)
    {
      // When remembering is on, bounds and splitter distance are written to the settings object
      // for every close reason. Only the in-memory settings are updated here.
      if (Properties.Settings.Default.RememberWorkspace)
      {
        Properties.Settings.Default.UpcomingTrainsLocation = this.Location;
        Properties.Settings.Default.UpcomingTrainsSize = this.Size;
        Properties.Settings.Default.UpcomingTrainsSplitter = this.splitContainer2.SplitterDistance;
      }

      // A user close is cancelled and the window hidden so it can be shown again; other close
      // reasons let the form close.
      if (e.CloseReason == CloseReason.UserClosing)
      {
        e.Cancel = true;
        this.Hide();
      }
    }

    /// <summary>
    /// When the window has been shown.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Event arguments.</param>
    private void CheatWindow_Shown(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Shows the view consist window.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Event arguments.</param>
    private void viewConsistToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // The focused list decides which train is shown; with neither list focused nothing happens.
      if (this.listView1.Focused)
      {
        if (this.listView1.SelectedItems.Count > 0)
        {
          ListViewItem itm = this.listView1.SelectedItems[0];
          object[] tag = (object[])itm.Tag;

          TimeTableItem tti = (TimeTableItem)tag[2];
          Track track = this.simulation.TrackByDescription(tti.EntryPoint);
          // The view direction follows the entry track's spawn direction: Right unless that is
          // Left.
          Direction direction = Direction.Right;
          if (track.SpawnDirection == SimpleSignals.Direction.Left)
          {
            direction = Direction.Left;
          }

          RollingStockList rsl = this.simulation.schedule.GetVehicles(tti, direction);

          // ModifyPhysics works on a new VehiclePhysics built from the model's physics, together
          // with the rolling stock listed for that direction.
          VehiclePhysics physics = new VehiclePhysics(this.simulation.consistList.ConsistPhysics(tti.TrainModel));

          SimpleSignals.Vehicles.Consist.ModifyPhysics(physics, rsl);
          string loc = "(" + tti.Start_NX + " - " + tti.End_NX + ")";

          this.parent.ConsistViewer.ShowConsist(tti.Train_ID, loc, direction, physics, rsl, tti.PlatformStops);
          this.parent.ConsistViewer.Show();
          this.parent.ConsistViewer.BringToFront();
        }
      }
      else
      {
        if (this.listView2.Focused)
        {
          if (this.listView2.SelectedItems.Count > 0)
          {
            ListViewItem itm = this.listView2.SelectedItems[0];
            Consist consist = (Consist)itm.Tag;

            string loc = string.Empty;
            // For a current consist the route text is filled only when both ends are non-empty,
            // otherwise it stays empty.
            if (consist.EndNX != string.Empty && consist.StartNX != string.Empty)
            {
              loc = "(" + consist.StartNX + " - " + consist.EndNX + ")";
            }

            this.parent.ConsistViewer.ShowConsist(consist.ID, loc, consist.CurrentDirection, consist.Physics, consist.Vehicles, consist.PlatformStops);
            this.parent.ConsistViewer.Show();
            this.parent.ConsistViewer.BringToFront();
          }
        }
      }
    }

    /// <summary>
    /// When a selection is made in the upcoming trains list.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Event arguments.</param>
    private void listView1_SelectedIndexChanged(object sender, EventArgs e)
    {
      // The label shows the selected entry's instructions. With nothing selected here it is
      // cleared only when the other list has no selection either, and Invalidate repaints the rows
      // so the darkened selection follows.
      if (this.listView1.SelectedItems.Count > 0)
      {
        object[] tag = (object[])this.listView1.SelectedItems[0].Tag;
        this.trainInfoLabel.Text = ((TimeTableItem)tag[2]).TrainInstructions;
      }
      else if (this.listView2.SelectedItems.Count == 0)
      {
        this.trainInfoLabel.Text = string.Empty;
      }

      this.listView1.Invalidate();

      this.listView2.SelectedItems.Clear();
    }

    /// <summary>
    /// When a selection is made in the current trains list.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Event arguments.</param>
    private void listView2_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (this.listView2.SelectedItems.Count > 0)
      {
        this.trainInfoLabel.Text = (this.listView2.SelectedItems[0].Tag as Consist).TrainInstructions;
      }
      else if (this.listView1.SelectedItems.Count == 0)
      {
        this.trainInfoLabel.Text = string.Empty;
      }

      this.listView2.Invalidate();

      this.listView1.SelectedItems.Clear();
    }

    /// <summary>
    /// When the upcoming list is clicked.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Event arguments.</param>
    private void listView1_MouseDown(object sender, MouseEventArgs e)
    {
      // Focus is taken first because the menu handlers pick the list by Focused. When nothing is
      // selected, the row under the pointer becomes selected.
      this.listView1.Focus();
      if (this.listView1.SelectedItems.Count == 0)
      {
        ListViewItem itm = this.listView1.GetItemAt(e.Location.X, e.Location.Y);
        if (itm != null)
        {
          itm.Selected = true;
        }
      }
    }

    /// <summary>
    /// When the current list is clicked.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Event arguments.</param>
    private void listView2_MouseDown(object sender, MouseEventArgs e)
    {
      // Same handling as the upcoming list.
      this.listView2.Focus();
      if (this.listView2.SelectedItems.Count == 0)
      {
        ListViewItem itm = this.listView2.GetItemAt(e.Location.X, e.Location.Y);
        if (itm != null)
        {
          itm.Selected = true;
        }
      }
    }

    /// <summary>
    /// When the window starts being resized.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Event Arguments.</param>
    private void CheatWindow_ResizeBegin(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// When the window's size is changed.
    /// </summary>
    /// <remarks>
    /// Used to exactly determine the size of the last column for each listview.
    /// </remarks>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Event Arguments.</param>
    private void CheatWindow_SizeChanged(object sender, EventArgs e)
    {
      // Throttled: columns are laid out only when ExceededDraws allows, and skipped layouts are
      // made up by DoLastDraw when the resize ends.
      if (!this.ExceededDraws())
      {
        this.ConfigureListViews();
      }
    }

    /// <summary>
    /// When the window has finished being resized.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Event Arguments.</param>
    private void CheatWindow_ResizeEnd(object sender, EventArgs e)
    {
      this.DoLastDraw();
    }

    /// <summary>
    /// Configures the sizing for each list view.
    /// </summary>
    private void ConfigureListViews()
    {
      // The last column takes the width left after the others, minus 2 pixels. E.g. a 400-wide
      // list whose other columns are 80, 60, 100 and 90 gets 400 - 330 - 2 = 68.
      this.listView1.Columns[this.listView1.Columns.Count - 1].Width = this.listView1.Width - this.SumOfColumnsNMinusOne(this.listView1) - 2;
      this.listView2.Columns[this.listView2.Columns.Count - 1].Width = this.listView2.Width - this.SumOfColumnsNMinusOne(this.listView2) - 2;
    }

    /// <summary>
    /// Spawns the selected item shortly.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Event arguments.</param>
    private void spawnNowToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (this.listView1.Focused)
      {
        if (this.listView1.SelectedItems.Count > 0)
        {
          ListViewItem itm = this.listView1.SelectedItems[0];
          object[] tag = (object[])itm.Tag;

          TimeTableItem tti = (TimeTableItem)tag[2];

          // Moves the entry time to 5 simulated seconds from now and rebuilds the list so that the
          // row shows it.
          tti.EntryPoint_time = this.simulation.timer.Now.AddSeconds(5);

          this.FillTrains();
        }
      }
    }

    /// <summary>
    /// opening of train context menu.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Cancel event arguments.</param>
    private void trainsContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
    {
      ContextMenuStrip strip = sender as ContextMenuStrip;
      // The menu is shared, so SourceControl tells which list opened it. On the upcoming list the
      // toggle is hidden and the menu is cancelled unless exactly one row is selected.
      if (strip.SourceControl == this.listView1)
      {
        this.showTrainsToolStripMenuItem.Visible = false;

        if (this.listView1.SelectedItems.Count == 1)
        {
          this.viewConsistToolStripMenuItem.Visible = true;
        }
        else
        {
          e.Cancel = true;
        }
      }
      else
      {
        // On the current list the toggle is always offered, its text naming what the next click
        // will do, and View Consist appears only with exactly one selection.
        this.showTrainsToolStripMenuItem.Visible = true;

        if (this.showUnstaffedTrains)
        {
          this.showTrainsToolStripMenuItem.Text = this.simulation.Loc.Get(100084, "Hide Unstaffed Trains");
        }
        else
        {
          this.showTrainsToolStripMenuItem.Text = this.simulation.Loc.Get(100085, "Show Unstaffed Trains");
        }

        if (this.listView2.SelectedItems.Count == 1)
        {
          this.viewConsistToolStripMenuItem.Visible = true;
        }
        else
        {
          this.viewConsistToolStripMenuItem.Visible = false;
        }
      }
    }

    /// <summary>
    /// When the show train toggle is clicked.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event Arguments.</param>
    private void showTrainsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Flips the filter and rebuilds at once; FillCurrentTrains reads the flag to decide which
      // consists get rows.
      this.showUnstaffedTrains = !this.showUnstaffedTrains;
      this.FillCurrentTrains();
    }

    /// <summary>
    /// Sort the current train listview.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Event args.</param>
    private void listView2_ColumnClick(object sender, ColumnClickEventArgs e)
    {
      // Clicking the sorted column flips its order; any other column becomes the sort key,
      // ascending.
      if (e.Column == this.columnSorter.SortColumn)
      {
        // Reverse the current sort direction for this column.
        if (this.columnSorter.Order == SortOrder.Ascending)
        {
          this.columnSorter.Order = SortOrder.Descending;
        }
        else
        {
          this.columnSorter.Order = SortOrder.Ascending;
        }
      }
      else
      {
        // Set the column number that is to be sorted; default to ascending.
        this.columnSorter.SortColumn = e.Column;
        this.columnSorter.Order = SortOrder.Ascending;
      }

      // Perform the sort with these new sort options.
      this.listView2.Sort();
    }

    /// <summary>
    /// When the upcoming listview is resized.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event arguments.</param>
    private void listView1_Resize(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Find the sum of all columns, except the last one.
    /// </summary>
    /// <param name="listView">The list view.</param>
    /// <returns>Sum of all columns except the last one.</returns>
    private int SumOfColumnsNMinusOne(SuperListView listView)
    {
      // Adds the widths of every column but the last; the sum is zero for a list with one column.
      int sum = 0;
      for (int i = 0; i < listView.Columns.Count - 1; i++)
      {
        sum += listView.Columns[i].Width;
      }

      return sum;
    }

    /// <summary>
    /// When the consist listview is resized.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event arguments.</param>
    private void listView2_Resize(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// When an item is drawn on the consist list view.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event arguments.</param>
    private void listView2_DrawItem(object sender, DrawListViewItemEventArgs e)
    {
    }
  }
}
