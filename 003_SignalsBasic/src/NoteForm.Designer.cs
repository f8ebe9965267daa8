namespace Signals_Basic {
	partial class NoteForm {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private Common.Widgets.SuperSplitter splitContainer;
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		#region Windows Form Designer generated code
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NoteForm));
			this.splitContainer = new Common.Widgets.SuperSplitter();
			this.scrollableControl1 = new System.Windows.Forms.ScrollableControl();
			this.currentNotes = new SimpleSignals.UI.SuperListView();
			this.text = new System.Windows.Forms.ColumnHeader();
			this.scrollableControl2 = new System.Windows.Forms.ScrollableControl();
			this.historyNotes = new SimpleSignals.UI.SuperListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.scrollableControl1.SuspendLayout();
			this.scrollableControl2.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer
			// 
			this.splitContainer.ControlBorders = Common.Widgets.SuperSplitter.Borders.Top;
			resources.ApplyResources(this.splitContainer, "splitContainer");
			this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.splitContainer.Name = "splitContainer";
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add(this.scrollableControl1);
			// 
			// splitContainer.Panel2
			// 
			this.splitContainer.Panel2.Controls.Add(this.scrollableControl2);
			this.splitContainer.Resize += new System.EventHandler(this.splitContainer1_Resize);
			this.splitContainer.MouseDown += new System.Windows.Forms.MouseEventHandler(this.splitContainer_MouseDown);
			this.splitContainer.MouseUp += new System.Windows.Forms.MouseEventHandler(this.splitContainer_MouseUp);
			// 
			// scrollableControl1
			// 
			resources.ApplyResources(this.scrollableControl1, "scrollableControl1");
			this.scrollableControl1.BackColor = System.Drawing.Color.White;
			this.scrollableControl1.Controls.Add(this.currentNotes);
			this.scrollableControl1.Name = "scrollableControl1";
			// 
			// currentNotes
			// 
			this.currentNotes.BackColor = System.Drawing.Color.White;
			this.currentNotes.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.currentNotes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.text});
			resources.ApplyResources(this.currentNotes, "currentNotes");
			this.currentNotes.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.currentNotes.HideSelection = false;
			this.currentNotes.MultiSelect = false;
			this.currentNotes.Name = "currentNotes";
			this.currentNotes.OwnerDraw = true;
			this.currentNotes.Scrollable = false;
			this.currentNotes.UseCompatibleStateImageBehavior = false;
			this.currentNotes.View = System.Windows.Forms.View.Details;
			this.currentNotes.MouseClick += new System.Windows.Forms.MouseEventHandler(this.currentNotes_MouseClick);
			this.currentNotes.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.currentNotes_DrawSubItem);
			// 
			// scrollableControl2
			// 
			resources.ApplyResources(this.scrollableControl2, "scrollableControl2");
			this.scrollableControl2.BackColor = System.Drawing.Color.White;
			this.scrollableControl2.Controls.Add(this.historyNotes);
			this.scrollableControl2.Name = "scrollableControl2";
			// 
			// historyNotes
			// 
			this.historyNotes.BackColor = System.Drawing.Color.White;
			this.historyNotes.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.historyNotes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			resources.ApplyResources(this.historyNotes, "historyNotes");
			this.historyNotes.ForeColor = System.Drawing.Color.DarkGray;
			this.historyNotes.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.historyNotes.HideSelection = false;
			this.historyNotes.MultiSelect = false;
			this.historyNotes.Name = "historyNotes";
			this.historyNotes.OwnerDraw = true;
			this.historyNotes.Scrollable = false;
			this.historyNotes.UseCompatibleStateImageBehavior = false;
			this.historyNotes.View = System.Windows.Forms.View.Details;
			this.historyNotes.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.historyNotes_DrawSubItem);
			// 
			// NoteForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NoteForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Load += new System.EventHandler(this.NoteForm_Load);
			this.Shown += new System.EventHandler(this.NoteForm_Shown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NoteForm_FormClosing);
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			this.splitContainer.ResumeLayout(false);
			this.scrollableControl1.ResumeLayout(false);
			this.scrollableControl2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		private SimpleSignals.UI.SuperListView currentNotes;
		private System.Windows.Forms.ColumnHeader text;
		private SimpleSignals.UI.SuperListView historyNotes;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ScrollableControl scrollableControl1;
		private System.Windows.Forms.ScrollableControl scrollableControl2;
	}
}
