namespace Signals_Basic.Forms
{
    partial class ConsistViewerForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConsistViewerForm));
            this.leftScrollWindow = new System.Windows.Forms.ScrollableControl();
            this.leftConsistPictureBox = new System.Windows.Forms.PictureBox();
            this.leftArrow = new System.Windows.Forms.PictureBox();
            this.rightArrow = new System.Windows.Forms.PictureBox();
            this.infoBox = new System.Windows.Forms.PictureBox();
            this.rightScrollWindow = new System.Windows.Forms.ScrollableControl();
            this.rightConsistPictureBox = new System.Windows.Forms.PictureBox();
            this.timetableInfo = new System.Windows.Forms.PictureBox();
            this.leftScrollWindow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.leftConsistPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.leftArrow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rightArrow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.infoBox)).BeginInit();
            this.rightScrollWindow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rightConsistPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.timetableInfo)).BeginInit();
            this.SuspendLayout();
            // 
            // leftScrollWindow
            // 
            resources.ApplyResources(this.leftScrollWindow, "leftScrollWindow");
            this.leftScrollWindow.BackColor = System.Drawing.Color.White;
            this.leftScrollWindow.Controls.Add(this.leftConsistPictureBox);
            this.leftScrollWindow.Name = "leftScrollWindow";
            this.leftScrollWindow.LocationChanged += new System.EventHandler(this.scrollWindow_LocationChanged);
            // 
            // leftConsistPictureBox
            // 
            this.leftConsistPictureBox.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.leftConsistPictureBox, "leftConsistPictureBox");
            this.leftConsistPictureBox.Name = "leftConsistPictureBox";
            this.leftConsistPictureBox.TabStop = false;
            // 
            // leftArrow
            // 
            this.leftArrow.Image = global::Signals_Basic.Properties.Resources.left_arrow_large;
            resources.ApplyResources(this.leftArrow, "leftArrow");
            this.leftArrow.Name = "leftArrow";
            this.leftArrow.TabStop = false;
            // 
            // rightArrow
            // 
            resources.ApplyResources(this.rightArrow, "rightArrow");
            this.rightArrow.Image = global::Signals_Basic.Properties.Resources.right_arrow_large;
            this.rightArrow.Name = "rightArrow";
            this.rightArrow.TabStop = false;
            // 
            // infoBox
            // 
            resources.ApplyResources(this.infoBox, "infoBox");
            this.infoBox.Name = "infoBox";
            this.infoBox.TabStop = false;
            // 
            // rightScrollWindow
            // 
            resources.ApplyResources(this.rightScrollWindow, "rightScrollWindow");
            this.rightScrollWindow.BackColor = System.Drawing.Color.White;
            this.rightScrollWindow.Controls.Add(this.rightConsistPictureBox);
            this.rightScrollWindow.Name = "rightScrollWindow";
            // 
            // rightConsistPictureBox
            // 
            resources.ApplyResources(this.rightConsistPictureBox, "rightConsistPictureBox");
            this.rightConsistPictureBox.BackColor = System.Drawing.Color.Transparent;
            this.rightConsistPictureBox.Name = "rightConsistPictureBox";
            this.rightConsistPictureBox.TabStop = false;
            // 
            // timetableInfo
            // 
            resources.ApplyResources(this.timetableInfo, "timetableInfo");
            this.timetableInfo.Name = "timetableInfo";
            this.timetableInfo.TabStop = false;
            // 
            // ConsistViewerForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.timetableInfo);
            this.Controls.Add(this.infoBox);
            this.Controls.Add(this.rightArrow);
            this.Controls.Add(this.leftArrow);
            this.Controls.Add(this.rightScrollWindow);
            this.Controls.Add(this.leftScrollWindow);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConsistViewerForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Shown += new System.EventHandler(this.ConsistViewerForm_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ConsistViewerForm_FormClosing);
            this.Resize += new System.EventHandler(this.ConsistViewerForm_Resize);
            this.leftScrollWindow.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.leftConsistPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.leftArrow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rightArrow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.infoBox)).EndInit();
            this.rightScrollWindow.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.rightConsistPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.timetableInfo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
