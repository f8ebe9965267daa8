namespace SimpleSignals.UI
{
    partial class TransceiverCommPanel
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TransceiverCommPanel));
            this.splitContainer1 = new Common.Widgets.SuperSplitter();
            this.commMessageWindow = new System.Windows.Forms.Label();
            this.scrollableControl1 = new System.Windows.Forms.ScrollableControl();
            this.conversationWindow = new SuperListView();
            this.Channel = new System.Windows.Forms.ColumnHeader();
            this.transmitter = new System.Windows.Forms.ColumnHeader();
            this.text = new System.Windows.Forms.ColumnHeader();
            this.scrollableControl2 = new System.Windows.Forms.ScrollableControl();
            this.statementChooserPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.scrollableControl1.SuspendLayout();
            this.scrollableControl2.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.AccessibleDescription = null;
            this.splitContainer1.AccessibleName = null;
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.BackColor = System.Drawing.Color.Transparent;
            this.splitContainer1.BackgroundImage = null;
            this.splitContainer1.ControlBorders = Common.Widgets.SuperSplitter.Borders.None;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Font = null;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.AccessibleDescription = null;
            this.splitContainer1.Panel1.AccessibleName = null;
            resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
            this.splitContainer1.Panel1.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this.splitContainer1.Panel1.BackgroundImage = null;
            this.splitContainer1.Panel1.Controls.Add(this.commMessageWindow);
            this.splitContainer1.Panel1.Controls.Add(this.scrollableControl1);
            this.splitContainer1.Panel1.Font = null;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.AccessibleDescription = null;
            this.splitContainer1.Panel2.AccessibleName = null;
            resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
            this.splitContainer1.Panel2.BackColor = System.Drawing.SystemColors.Window;
            this.splitContainer1.Panel2.BackgroundImage = null;
            this.splitContainer1.Panel2.Controls.Add(this.scrollableControl2);
            this.splitContainer1.Panel2.Font = null;
            this.splitContainer1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer1_SplitterMoved);
            this.splitContainer1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.splitContainer_MouseDown);
            this.splitContainer1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.splitContainer_MouseUp);
            // 
            // commMessageWindow
            // 
            this.commMessageWindow.AccessibleDescription = null;
            this.commMessageWindow.AccessibleName = null;
            resources.ApplyResources(this.commMessageWindow, "commMessageWindow");
            this.commMessageWindow.AutoEllipsis = true;
            this.commMessageWindow.BackColor = System.Drawing.SystemColors.Window;
            this.commMessageWindow.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.commMessageWindow.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.commMessageWindow.Name = "commMessageWindow";
            // 
            // scrollableControl1
            // 
            this.scrollableControl1.AccessibleDescription = null;
            this.scrollableControl1.AccessibleName = null;
            resources.ApplyResources(this.scrollableControl1, "scrollableControl1");
            this.scrollableControl1.BackColor = System.Drawing.SystemColors.Window;
            this.scrollableControl1.BackgroundImage = null;
            this.scrollableControl1.Controls.Add(this.conversationWindow);
            this.scrollableControl1.Font = null;
            this.scrollableControl1.Name = "scrollableControl1";
            // 
            // conversationWindow
            // 
            this.conversationWindow.AccessibleDescription = null;
            this.conversationWindow.AccessibleName = null;
            resources.ApplyResources(this.conversationWindow, "conversationWindow");
            this.conversationWindow.AllowDrop = true;
            this.conversationWindow.BackgroundImage = null;
            this.conversationWindow.BorderStyle = System.Windows.Forms.BorderStyle.None;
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
            this.conversationWindow.Scrollable = false;
            this.conversationWindow.ShowGroups = false;
            this.conversationWindow.UseCompatibleStateImageBehavior = false;
            this.conversationWindow.View = System.Windows.Forms.View.Details;
            this.conversationWindow.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.conversationWindow_DrawColumnHeader);
            this.conversationWindow.MouseDown += new System.Windows.Forms.MouseEventHandler(this.conversationWindow_MouseDown);
            this.conversationWindow.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.conversationWindow_DrawSubItem);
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
            // scrollableControl2
            // 
            this.scrollableControl2.AccessibleDescription = null;
            this.scrollableControl2.AccessibleName = null;
            resources.ApplyResources(this.scrollableControl2, "scrollableControl2");
            this.scrollableControl2.BackColor = System.Drawing.SystemColors.Window;
            this.scrollableControl2.BackgroundImage = null;
            this.scrollableControl2.Controls.Add(this.statementChooserPanel);
            this.scrollableControl2.Font = null;
            this.scrollableControl2.Name = "scrollableControl2";
            // 
            // statementChooserPanel
            // 
            this.statementChooserPanel.AccessibleDescription = null;
            this.statementChooserPanel.AccessibleName = null;
            resources.ApplyResources(this.statementChooserPanel, "statementChooserPanel");
            this.statementChooserPanel.BackColor = System.Drawing.SystemColors.Window;
            this.statementChooserPanel.BackgroundImage = null;
            this.statementChooserPanel.Font = null;
            this.statementChooserPanel.MinimumSize = new System.Drawing.Size(5, 1);
            this.statementChooserPanel.Name = "statementChooserPanel";
            // 
            // TransceiverCommPanel
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.ControlBox = false;
            this.Controls.Add(this.splitContainer1);
            this.DoubleBuffered = true;
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TransceiverCommPanel";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.TransceiverCommPanel_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.scrollableControl1.ResumeLayout(false);
            this.scrollableControl2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private SuperListView conversationWindow;
        private System.Windows.Forms.ColumnHeader Channel;
        private System.Windows.Forms.ColumnHeader transmitter;
        private System.Windows.Forms.ColumnHeader text;
        private System.Windows.Forms.FlowLayoutPanel statementChooserPanel;
        private System.Windows.Forms.ScrollableControl scrollableControl1;
        private System.Windows.Forms.ScrollableControl scrollableControl2;
        private System.Windows.Forms.Label commMessageWindow;
        public Common.Widgets.SuperSplitter splitContainer1;
    }
}
