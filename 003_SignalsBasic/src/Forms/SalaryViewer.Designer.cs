namespace Signals_Basic.Forms
{
    partial class SalaryViewer
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SalaryViewer));
            this.listview = new SimpleSignals.UI.SuperListView();
            this.Time = new System.Windows.Forms.ColumnHeader();
            this.action = new System.Windows.Forms.ColumnHeader();
            this.amount = new System.Windows.Forms.ColumnHeader();
            this.scrollableControl1 = new System.Windows.Forms.ScrollableControl();
            this.scrollableControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listview
            // 
            this.listview.BackColor = System.Drawing.Color.White;
            this.listview.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listview.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Time,
            this.action,
            this.amount});
            resources.ApplyResources(this.listview, "listview");
            this.listview.FullRowSelect = true;
            this.listview.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listview.HideSelection = false;
            this.listview.Name = "listview";
            this.listview.OwnerDraw = true;
            this.listview.Scrollable = false;
            this.listview.UseCompatibleStateImageBehavior = false;
            this.listview.View = System.Windows.Forms.View.Details;
            this.listview.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.listview_DrawColumnHeader);
            this.listview.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.listview_DrawSubItem);
            // 
            // Time
            // 
            resources.ApplyResources(this.Time, "Time");
            // 
            // action
            // 
            resources.ApplyResources(this.action, "action");
            // 
            // amount
            // 
            resources.ApplyResources(this.amount, "amount");
            // 
            // scrollableControl1
            // 
            resources.ApplyResources(this.scrollableControl1, "scrollableControl1");
            this.scrollableControl1.Controls.Add(this.listview);
            this.scrollableControl1.Name = "scrollableControl1";
            // 
            // SalaryViewer
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.scrollableControl1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SalaryViewer";
            this.ShowIcon = false;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.SalaryViewer_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SalaryViewer_FormClosing);
            this.Resize += new System.EventHandler(this.SalaryViewer_Resize);
            this.ResizeEnd += new System.EventHandler(this.SalaryViewer_ResizeEnd);
            this.scrollableControl1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private SimpleSignals.UI.SuperListView listview;
        private System.Windows.Forms.ColumnHeader Time;
        private System.Windows.Forms.ColumnHeader action;
        private System.Windows.Forms.ColumnHeader amount;
        private System.Windows.Forms.ScrollableControl scrollableControl1;
    }
}
