using System;
using Common.Helpers;
using SimpleSignals.GamePlay;
using SimpleSignals.Simulation;
using SimpleSignals.UI;

namespace Signals_Basic.Forms
{
    public class PredictTheFuture : System.Windows.Forms.Form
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PredictTheFuture));
            this.dataListView = new SimpleSignals.UI.SuperListView();
            this.workType = new System.Windows.Forms.ColumnHeader();
            this.Date = new System.Windows.Forms.ColumnHeader();
            this.startTime = new System.Windows.Forms.ColumnHeader();
            this.endTime = new System.Windows.Forms.ColumnHeader();
            this.location = new System.Windows.Forms.ColumnHeader();
            this.scrollableControl1 = new System.Windows.Forms.ScrollableControl();
            this.scrollableControl1.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this.dataListView, "dataListView");
            this.dataListView.BackColor = System.Drawing.Color.White;
            this.dataListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataListView.CausesValidation = false;
            this.dataListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.workType,
            this.Date,
            this.startTime,
            this.endTime,
            this.location});
            this.dataListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.dataListView.MultiSelect = false;
            this.dataListView.Name = "dataListView";
            this.dataListView.OwnerDraw = true;
            this.dataListView.Scrollable = false;
            this.dataListView.UseCompatibleStateImageBehavior = false;
            this.dataListView.View = System.Windows.Forms.View.Details;
            this.dataListView.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.dataListView_DrawColumnHeader);
            this.dataListView.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.dataListView_DrawItem);
            this.dataListView.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.dataListView_DrawSubItem);
            // 
            // workType
            // 
            resources.ApplyResources(this.workType, "workType");
            // 
            // Date
            // 
            resources.ApplyResources(this.Date, "Date");
            // 
            // startTime
            // 
            resources.ApplyResources(this.startTime, "startTime");
            // 
            // endTime
            // 
            resources.ApplyResources(this.endTime, "endTime");
            // 
            // location
            // 
            resources.ApplyResources(this.location, "location");
            // 
            // scrollableControl1
            // 
            resources.ApplyResources(this.scrollableControl1, "scrollableControl1");
            this.scrollableControl1.Controls.Add(this.dataListView);
            this.scrollableControl1.Name = "scrollableControl1";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.scrollableControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PredictTheFuture";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.TopMost = true;
            this.Shown += new System.EventHandler(this.PredictTheFuture_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PredictTheFuture_FormClosing);
            this.Resize += new System.EventHandler(this.PredictTheFuture_Resize);
            this.ResizeEnd += new System.EventHandler(this.PredictTheFuture_ResizeEnd);
            this.scrollableControl1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private SimpleSignals.Simulation.Sim simulation;
        private int headerHeight = 0;
        private int rowHeight = 0;

        public Sim Simulation
        {
            get { return simulation; }
            set { simulation = value; }
        }

        private SimpleSignals.UI.SuperListView dataListView;
        private System.Windows.Forms.ColumnHeader workType;
        private System.Windows.Forms.ColumnHeader Date;
        private System.Windows.Forms.ColumnHeader startTime;
        private System.Windows.Forms.ColumnHeader endTime;
        private System.Windows.Forms.ColumnHeader location;
        private System.Windows.Forms.ScrollableControl scrollableControl1;


        public PredictTheFuture(string title, Sim simulation)
        {
            InitializeComponent();
            if (Properties.Settings.Default.RememberWorkspace)
            {
                if (Is.Valid(Properties.Settings.Default.EngineeringWorksLocation))
                {
                    this.Location = Properties.Settings.Default.EngineeringWorksLocation;
                }
                if (Is.Valid(Properties.Settings.Default.EngineeringWorksSize))
                {
                    this.Size = Properties.Settings.Default.EngineeringWorksSize;
                }
            }
            this.Simulation = simulation;
            
            // Register for engineering works events so that we can tell if something hilights or
            // is complete.

            simulation.works.engineeringWorksComplete += new EngineeringWorksCompleted(works_engineeringWorksComplete);
            simulation.works.engineeringWorksStarted += new EngineeringWorksStarted(works_engineeringWorksStarted);

            dataListView.Columns[4].Width = this.ClientRectangle.Width -
                                            (
                                                this.dataListView.Columns[0].Width +
                                                this.dataListView.Columns[1].Width +
                                                this.dataListView.Columns[2].Width +
                                                this.dataListView.Columns[3].Width
                                            );
        }

        /// <summary>
        /// Stop receiving events and tidy up after ourselves.
        /// </summary>

        public void Disconnect()
        {
            simulation.works.engineeringWorksComplete -= new EngineeringWorksCompleted(works_engineeringWorksComplete);
            simulation.works.engineeringWorksStarted -= new EngineeringWorksStarted(works_engineeringWorksStarted);
            simulation = null;
        }

        /// <summary>
        /// Hilight engineering works that have started.
        /// </summary>

        private void works_engineeringWorksStarted(EngineeringWorkItem item)
        {
            foreach (System.Windows.Forms.ListViewItem lvi in dataListView.Items)
            {
                if (item.EndTime == ((CustomListItem)lvi.Tag).EndTime && item.StartTime == ((CustomListItem)lvi.Tag).StartTime)
                {
                    ((CustomListItem)lvi.Tag).Hilight = true;
                    this.dataListView.Invalidate();
                    this.dataListView.Update();
                }
            }
        }

        /// <summary>
        /// Remove engineering works we now know are complete.
        /// Update the list view.
        /// </summary>

        private void works_engineeringWorksComplete(EngineeringWorkItem item)
        {
            int count = 0;
            System.Windows.Forms.ListViewItem lvi = null;
            for (; count < this.dataListView.Items.Count; count++)
            {
                lvi = dataListView.Items[count];
                CustomListItem l = (CustomListItem)lvi.Tag;
                if (item.ID == l.ID)
                {
                    this.dataListView.Items.RemoveAt(count);
                    dataListView.Invalidate();
                    break;
                }
            }
            SuperListView.ComputeHeight(dataListView, rowHeight, headerHeight);       
        }

        internal void Add(string type, int colourType, DateTime start, DateTime end, string location, Guid id)
        {
            System.Windows.Forms.ListViewItem lvi = new System.Windows.Forms.ListViewItem(type);
            lvi.SubItems.Add(DateHelper.FormatDate(start));
            lvi.SubItems.Add(DateHelper.FormatTime(start));
            lvi.Tag = new CustomListItem(start, end, colourType, id);
            if (end != DateTime.MaxValue)
            {
                lvi.SubItems.Add(DateHelper.FormatTime(end));
            }
            else
            {
                lvi.SubItems.Add(" -- ");
            }
            lvi.SubItems.Add(location);
            dataListView.Items.Add(lvi);
            SuperListView.ComputeHeight(dataListView, rowHeight, headerHeight);
        }

        /// <summary>
        /// Store the window location and size in the application settings when closing,
        /// and hide the window instead of closing it when the user closes it.
        /// </summary>

        private void PredictTheFuture_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (Properties.Settings.Default.RememberWorkspace)
            {
                Properties.Settings.Default.EngineeringWorksLocation = this.Location;
                Properties.Settings.Default.EngineeringWorksSize = this.Size;
            }
            if (e.CloseReason == System.Windows.Forms.CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }

        }

        private void PredictTheFuture_Resize(object sender, EventArgs e)
        {
            this.dataListView.Columns[4].Width = this.ClientRectangle.Width -
                                            (
                                                this.dataListView.Columns[0].Width +
                                                this.dataListView.Columns[1].Width +
                                                this.dataListView.Columns[2].Width +
                                                this.dataListView.Columns[3].Width
                                            );
            SuperListView.ComputeHeight(this.dataListView, rowHeight, headerHeight);
 
        }

        private void dataListView_DrawItem(object sender, System.Windows.Forms.DrawListViewItemEventArgs e)
        {
            // Does nothing because everything is done in DrawSubItem.
        }

        private void dataListView_DrawColumnHeader(object sender, System.Windows.Forms.DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            headerHeight = e.Bounds.Height;
        }

        private void dataListView_DrawSubItem(object sender, System.Windows.Forms.DrawListViewSubItemEventArgs e)
        {
            rowHeight = e.Bounds.Height;
            System.Drawing.SolidBrush drawBrush;

            if ((e.ItemIndex % 2) != 0)
            {
                drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(246, 246, 246));
            }
            else
            {
                drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(255, 255, 255));
            }
            CustomListItem clsi = (CustomListItem) e.Item.Tag;
            if (clsi.Type == 0 && clsi.Hilight == true)
            {
                drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(135, 166, 255));
            }
            if (clsi.Type == 1 && clsi.Hilight == true)
            {
                drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(255, 108, 108));
            }
            if (clsi.Type != 0 && clsi.Type != 1 && clsi.Hilight == true)
            {
                drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(254, 237, 144));
            }
            e.Graphics.FillRectangle(drawBrush, e.Bounds);
            drawBrush.Dispose();
            e.DrawText();
        }

        private void PredictTheFuture_ResizeEnd(object sender, EventArgs e)
        {
        }

        private void PredictTheFuture_Shown(object sender, EventArgs e)
        {
            SimpleSignals.UI.SuperListView.ComputeHeight(dataListView, rowHeight, headerHeight);
        }

    }
}
