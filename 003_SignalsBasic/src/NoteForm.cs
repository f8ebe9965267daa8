/*
 * Keeps the notebook of timed train and stabling notes for a running simulation. Schedule and
 * consist events are formatted into "[HH:mm] " lines, each tagged with its DateTime, inserted into
 * the current list and sorted by ListViewColumnSorter. A right-click moves a note to a history
 * list of at most five. Row heights measured while drawing feed the list height calculations.
 * Window position, size and splitter distance are restored from settings and written back on
 * closing, and a user close only hides the form.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using SimpleSignals.TimeTable;
using Common.Widgets;
using SimpleSignals.Vehicles;
using SimpleSignals.UI;
using SimpleSignals.Simulation;

namespace Signals_Basic {
	public partial class NoteForm : Form {
		/// <summary>
		/// Control that held focus when a splitter drag began; restored and cleared on mouse up.
		/// </summary>
		private Control focused;
		private Sim simulation;
		/// <summary>
		/// Set by the first schedule or consist push after the briefing is shown, so the form is
		/// raised only once.
		/// </summary>
		private bool BringToFrontOnStart;
		/// <summary>
		/// Defaults used until the DrawSubItem handlers record the real row height.
		/// </summary>
		private int rowHeightBottom = 30;
		private int rowHeightTop = 30;
        private Main parent;

		public NoteForm(Sim simulation, Main parent) {
			InitializeComponent();

            // These three subscriptions must match the ones removed in Disconnect.
            simulation.schedule.PushToNoteForm += new SimpleSignals.TimeTable.OnPushToNoteForm(schedule_PushToNoteForm);
            simulation.consistList.onPushToNoteForm += new SimpleSignals.Vehicles.OnPushToNoteForm(consistList_onPushToNoteForm);
            simulation.schedule.PushToNoteFormPrespawned += new SimpleSignals.TimeTable.OnPushToNoteFormPrespawned(schedule_PushToNoteFormPrespawned);

            this.parent = parent;
            this.MdiParent = parent;
            this.simulation = simulation;

			// Each saved value is applied only if present and accepted by Is.Valid; otherwise the
			// designer layout stays.
			if (Properties.Settings.Default.RememberWorkspace) {
				if ((Properties.Settings.Default.NotebookLocation != null) && Common.Helpers.Is.Valid(Properties.Settings.Default.NotebookLocation)) {
					Location = new Point(Properties.Settings.Default.NotebookLocation.X,
											Properties.Settings.Default.NotebookLocation.Y);
				}
				if ((Properties.Settings.Default.NotebookSize != null) && Common.Helpers.Is.Valid(Properties.Settings.Default.NotebookSize)) {
					Size = new Size(Properties.Settings.Default.NotebookSize.Width,
										Properties.Settings.Default.NotebookSize.Height);
				}
				if ((Properties.Settings.Default.NotebookSplitter != null) && Common.Helpers.Is.Valid(Properties.Settings.Default.NotebookSplitter)) {
					splitContainer.SplitterDistance = Properties.Settings.Default.NotebookSplitter;
				}
			}
			// Leaves two pixels so the single column fits the split width, e.g. a 300-pixel
			// splitter gives 298-pixel columns.
			this.currentNotes.Columns[0].Width = this.splitContainer.Width - 2;
			this.historyNotes.Columns[0].Width = this.splitContainer.Width - 2;
			this.currentNotes.ListViewItemSorter = new ListViewColumnSorter();
		}

		/// <summary>
		/// Removing with new delegates works because delegate equality compares target and method.
		/// After this the simulation field is null, so no further handler, Receive or
		/// ReceiveAtStart call should come in.
		/// </summary>
		public void Disconnect() {
			simulation.schedule.PushToNoteForm -= new SimpleSignals.TimeTable.OnPushToNoteForm(schedule_PushToNoteForm);
			simulation.consistList.onPushToNoteForm -= new SimpleSignals.Vehicles.OnPushToNoteForm(consistList_onPushToNoteForm);
			simulation.schedule.PushToNoteFormPrespawned -= new SimpleSignals.TimeTable.OnPushToNoteFormPrespawned(schedule_PushToNoteFormPrespawned);
			simulation = null;
		}

        private void schedule_PushToNoteFormPrespawned(string text) {
            // Prespawned notes are stamped with the current simulation time.
            ReceiveAtStart(text, simulation.timer.Now);
        }

        /// <summary>
        /// Builds one line per track, e.g. "Name:     ID   120m     ID2   45m     ", listing each
        /// stabled train with its distance in metres.
        /// </summary>
        private void consistList_onPushToNoteForm(SimpleSignals.Track track, List<SimpleSignals.Vehicles.ConsistList.StabledInfo> infoList) {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append(track.FriendlyName);
            stringBuilder.Append(":     ");
            foreach (SimpleSignals.Vehicles.ConsistList.StabledInfo info in infoList) {
                stringBuilder.Append(info.trainID);
                stringBuilder.Append("   ");
                stringBuilder.Append(info.distance.ToString() + "m");
                stringBuilder.Append("     ");
            }
            ReceiveAtStart(stringBuilder.ToString(), simulation.timer.Now);

            // The notebook is raised only after the parent's briefing is shown, and only for the
            // first such push.
            if (!this.BringToFrontOnStart && this.parent.BriefingShown) {
                this.BringToFrontOnStart = true;
                Show();
                this.BringToFront();
            }
        }

        private void schedule_PushToNoteForm(TimeTableItem item, TimeTableItem followingOnitem)
        {
            // Produces e.g. "Type ID E + 3 after Type2 ID2": type and ID, propulsion code,
            // optional FAC, whole minutes delayed, then the train it follows if any.
            string itemDetails = item.Train_Type + " " + item.Train_ID + " ";

            string propulsion;
            // The spawn direction of the entry track decides which way the vehicles face; Right
            // unless the track says Left.
            SimpleSignals.Vehicles.Direction direction = SimpleSignals.Vehicles.Direction.Right;
            // EntryPoint must resolve to a track. A Left spawn direction requests the
            // vehicles facing Left.
            SimpleSignals.Track entryPoint = simulation.TrackByDescription(item.EntryPoint);
            if (entryPoint.SpawnDirection == SimpleSignals.Direction.Left) direction = SimpleSignals.Vehicles.Direction.Left;
            SimpleSignals.Vehicles.RollingStockList rollingStock = simulation.schedule.GetVehicles(item, direction);
            // Electric with only a front pantograph gives "E", other electric trains "ET", all
            // others "D".
            if (rollingStock.IsElectricTrain)
            {
                if (rollingStock.HasFrontPantographOnly) propulsion = "E";
                else propulsion = "ET";
            }
            else propulsion = "D";
            itemDetails += propulsion;
            if (item.FAC) itemDetails += " FAC";
            itemDetails += " + ";
            // Truncates toward zero, so 3.7 minutes shows as 3.
            itemDetails += (int)Math.Truncate(item.MinutesDelayed);
            if (followingOnitem != null)
            {
                itemDetails += " " + simulation.Loc.Get(72, " after") + " " + followingOnitem.Train_Type + " " + followingOnitem.Train_ID;
            }
            // Stamped with the expected time, not the current time, so the sorter orders it by
            // when the train is due.
            ReceiveAtStart(itemDetails, item.ExpectedTime);

            if (!this.BringToFrontOnStart && this.parent.BriefingShown) {
                this.BringToFrontOnStart = true;
                Show();
                this.BringToFront();
            }
        }

		/// <summary>
		/// The Tag must be a DateTime because ListViewColumnSorter casts it; the new item is
		/// inserted first, then Sort reorders by the sorter and the list height is recomputed from
		/// the last measured row height.
		/// </summary>
		public void ReceiveAtStart(string text, DateTime time) {
			ListViewItem item = new ListViewItem(time.ToString("[HH:mm] ") + text);
			item.Tag = time;
			this.currentNotes.Items.Insert(0, item);
			this.currentNotes.Sort();
			SuperListView.ComputeHeight(currentNotes, rowHeightTop, 0);
		}

		/// <summary>
		/// Same as ReceiveAtStart but stamped with the current simulation time.
		/// </summary>
		public void Receive(string text) {
			ListViewItem item = new ListViewItem(simulation.timer.Now.ToString("[HH:mm] ") + text);
			item.Tag = simulation.timer.Now;
			this.currentNotes.Items.Insert(0, item);
			this.currentNotes.Sort();
			SuperListView.ComputeHeight(currentNotes, rowHeightTop, 0);
		}

		/// <summary>
		/// Newest history entries sit at the top; once more than five are held, the oldest at the
		/// bottom is dropped.
		/// </summary>
		private void MoveToHistory(int index) {
			ListViewItem existingItem = this.currentNotes.Items[index];
			this.currentNotes.Items.Remove(existingItem);
			this.historyNotes.Items.Insert(0, existingItem);
			if (this.historyNotes.Items.Count > 5) {
				this.historyNotes.Items.RemoveAt(this.historyNotes.Items.Count - 1);
			}
			// With more than one note left the shrinking height calculation is used, otherwise the
			// plain one.
			if (this.currentNotes.Items.Count > 1) {
				SuperListView.ComputeHeightSmaller(currentNotes, rowHeightTop, 0);
			} else {
				SuperListView.ComputeHeight(currentNotes, rowHeightTop, 0);
			}
			SuperListView.ComputeHeight(historyNotes, rowHeightBottom, 0);
		}

		private void splitContainer1_Resize(object sender, EventArgs e) {
			this.currentNotes.Columns[0].Width = this.splitContainer.Width - 2;
			this.historyNotes.Columns[0].Width = this.splitContainer.Width - 2;
		}

		/// <summary>
		/// MultiSelect is off, so this acts only when exactly one note is selected under a right
		/// click.
		/// </summary>
		private void currentNotes_MouseClick(object sender, MouseEventArgs e) {
			if ((e.Button == MouseButtons.Right) && (this.currentNotes.SelectedIndices.Count == 1)) {
				MoveToHistory(this.currentNotes.SelectedIndices[0]);
			}
		}

		private void NoteForm_Load(object sender, EventArgs e) {
		}

		/// <summary>
		/// A user close is cancelled and the form hidden, keeping the instance and its event
		/// subscriptions alive; other close reasons let it close.
		/// </summary>
		private void NoteForm_FormClosing(object sender, FormClosingEventArgs e) {
			if (Properties.Settings.Default.RememberWorkspace) {
				Properties.Settings.Default.NotebookLocation = this.Location;
				Properties.Settings.Default.NotebookSize = this.Size;
				Properties.Settings.Default.NotebookSplitter = splitContainer.SplitterDistance;
			}
			if (e.CloseReason == CloseReason.UserClosing) {
				e.Cancel = true;
				this.Hide();
			}
		}
		private void splitContainer_MouseDown(object sender, MouseEventArgs e) {
			// Remembers the focused control before the splitter drag so MouseUp can give focus
			// back.
			focused = getFocused(Controls);
		}

		/// <summary>
		/// Descends through containers whose ContainsFocus is set and returns the control that
		/// itself has focus, or null when none does.
		/// </summary>
		private Control getFocused(Control.ControlCollection controls) {
			foreach (Control control in controls) {
				if (control.Focused) {
					return control;
				} else if (control.ContainsFocus) {
					return getFocused(control.Controls);
				}
			}
			return null;
		}

		private void splitContainer_MouseUp(object sender, MouseEventArgs e) {
			if (focused != null) {
				focused.Focus();
				focused = null;
			}
		}

		/// <summary>
		/// Heights are recomputed once the form is visible, using row heights measured by the draw
		/// handlers.
		/// </summary>
		private void NoteForm_Shown(object sender, EventArgs e) {
			SuperListView.ComputeHeight(currentNotes, rowHeightTop, 0);
			SuperListView.ComputeHeight(historyNotes, rowHeightBottom, 0);
		}

		private void currentNotes_DrawSubItem(object sender, DrawListViewSubItemEventArgs e) {
			// Records the real row height for later height calculations, then paints a white
			// background and the default text.
			rowHeightTop = e.Bounds.Height;
			e.Graphics.FillRectangle(Brushes.White, e.Bounds);
			e.DrawText();
		}

		private void historyNotes_DrawSubItem(object sender, DrawListViewSubItemEventArgs e) {
			// Same as the current list's handler, for the history list's row height.
			rowHeightBottom = e.Bounds.Height;
			e.Graphics.FillRectangle(Brushes.White, e.Bounds);
			e.DrawText();
		}

		/// <summary>
		/// Returns the displayed texts, "[HH:mm] " prefix included, in current list order; history
		/// notes are not included.
		/// </summary>
		internal string[] GetNotes() {
			string[] noteArray = new string[currentNotes.Items.Count];
			for (int i = 0; i < currentNotes.Items.Count; i++) {
				ListViewItem item = currentNotes.Items[i];
				noteArray[i] = item.Text;
			}
			return noteArray;
		}
	}
	/// <summary>
	/// This class is an implementation of the 'IComparer' interface.
	/// </summary>
	public class ListViewColumnSorter : IComparer {
		/// <summary>
		/// Specifies the column to be sorted
		/// </summary>
		private int ColumnToSort;
		/// <summary>
		/// Specifies the order in which to sort (i.e. 'Ascending').
		/// </summary>
		private SortOrder OrderOfSort;
		/// <summary>
		/// Case insensitive comparer object
		/// </summary>
		private CaseInsensitiveComparer ObjectCompare;

		/// <summary>
		/// Class constructor.  Initializes various elements
		/// </summary>
		public ListViewColumnSorter() {
			// Initialize the column to '0'
			ColumnToSort = 0;

			// Initialize the sort order to 'none'
			OrderOfSort = SortOrder.None;

			// Initialize the CaseInsensitiveComparer object
			ObjectCompare = new CaseInsensitiveComparer();
		}

		/// <summary>
		/// This method is inherited from the IComparer interface.  It compares the two objects by the time stored in their tags.
		/// </summary>
		/// <param name="x">First object to be compared</param>
		/// <param name="y">Second object to be compared</param>
		/// <returns>The result of the comparison. "0" if equal, negative if 'x' is less than 'y' and positive if 'x' is greater than 'y'</returns>
		public int Compare(object x, object y) {
			int compareResult;
			ListViewItem listviewX, listviewY;

			// Cast the objects to be compared to ListViewItem objects
			listviewX = (ListViewItem)x;
			listviewY = (ListViewItem)y;
            // Throws if either Tag is not a DateTime.
            compareResult = ((DateTime)listviewX.Tag).CompareTo((DateTime)listviewY.Tag);

            if (OrderOfSort == SortOrder.Ascending)     {
				// Return the result of the comparison
                return compareResult;
            } else if (OrderOfSort == SortOrder.Descending) {
				// Return the negative of the result of the comparison if 
				// we are doing a descending sort.
                return (-compareResult);
            } else
				// Return '0' to indicate they are equal
                return 0;
		}

		public int SortColumn {
			set {
				ColumnToSort = value;
			}
			get {
				return ColumnToSort;
			}
		}

		/// <summary>
		/// Compare's sign follows this value; with the constructor's None it returns 0 for every
		/// pair.
		/// </summary>
		public SortOrder Order {
			set {
				OrderOfSort = value;
			}
			get {
				return OrderOfSort;
			}
		}
	}
}
