namespace Signals_Basic.Forms
{
	partial class CatenaryOverview
	{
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Signals_Basic.Forms.CatenaryOverview));
        this.toolStrip1 = new System.Windows.Forms.ToolStrip();
        this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
        this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
        this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
        this.panel = new System.Windows.Forms.Panel();
        this.label1 = new System.Windows.Forms.Label();
        toolStrip1.SuspendLayout();
        this.panel.SuspendLayout();
        this.SuspendLayout();
        // 
        // toolStrip1
        // 
        this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.toolStripButton1,
        this.toolStripButton2,
        this.toolStripButton3});
        resources.ApplyResources(this.toolStrip1, "toolStrip1");
        this.toolStrip1.Name = "toolStrip1";
        this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
        this.toolStrip1.MouseEnter += new System.EventHandler(this.toolStrip1_MouseEnter);
        // 
        // toolStripButton1
        // 
        this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.toolStripButton1.Image = global::Signals_Basic.Properties.Resources.zoom_in;
        resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
        this.toolStripButton1.Name = "toolStripButton1";
        this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
        // 
        // toolStripButton2
        // 
        this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.toolStripButton2.Image = global::Signals_Basic.Properties.Resources.zoom_out;
        resources.ApplyResources(this.toolStripButton2, "toolStripButton2");
        this.toolStripButton2.Name = "toolStripButton2";
        this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
        // 
        // toolStripButton3
        // 
        this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.toolStripButton3.Image = global::Signals_Basic.Properties.Resources.arrow_out;
        resources.ApplyResources(this.toolStripButton3, "toolStripButton3");
        this.toolStripButton3.Name = "toolStripButton3";
        this.toolStripButton3.Click += new System.EventHandler(this.toolStripButton3_Click);
        // 
        // panel
        // 
        resources.ApplyResources(this.panel, "panel");
        this.panel.BackColor = System.Drawing.Color.Black;
        this.panel.Controls.Add(this.label1);
        this.panel.Name = "panel";
        this.panel.SizeChanged += new System.EventHandler(this.panel_SizeChanged);
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.ForeColor = System.Drawing.Color.Gray;
        this.label1.Name = "label1";
        // 
        // CatenaryOverview
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.White;
        this.Controls.Add(this.panel);
        this.Controls.Add(this.toolStrip1);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "CatenaryOverview";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CatenaryOverview_FormClosing);
        toolStrip1.ResumeLayout(false);
        toolStrip1.PerformLayout();
        this.panel.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();

    }
    #endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton toolStripButton1;
		private System.Windows.Forms.ToolStripButton toolStripButton2;
		private System.Windows.Forms.Panel panel;
		private System.Windows.Forms.ToolStripButton toolStripButton3;
		private System.Windows.Forms.Label label1;
	}
}
