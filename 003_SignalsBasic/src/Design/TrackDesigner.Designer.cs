namespace Signals_Basic.Design
{
    partial class TrackDesigner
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
            this.SuspendLayout();
            // 
            // TrackDesigner
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(586, 296);
            this.Name = "TrackDesigner";
            this.Text = "TrackDesigner";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.TrackDesigner_FormClosed);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
