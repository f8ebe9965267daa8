namespace RssFeedList
{
    partial class RssFeedList
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListBox ListBox;
        private System.Windows.Forms.PictureBox iconbox;
        private System.Windows.Forms.ImageList waiting;
        private System.Windows.Forms.Timer animationTimer;
        private System.Windows.Forms.ToolTip errorMessage;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RssFeedList));
            this.ListBox = new System.Windows.Forms.ListBox();
            this.iconbox = new System.Windows.Forms.PictureBox();
            this.waiting = new System.Windows.Forms.ImageList(this.components);
            this.animationTimer = new System.Windows.Forms.Timer(this.components);
            this.errorMessage = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.iconbox)).BeginInit();
            this.SuspendLayout();
            // 
            // ListBox
            // 
            this.ListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ListBox.FormattingEnabled = true;
            this.ListBox.Location = new System.Drawing.Point(3, 3);
            this.ListBox.Name = "ListBox";
            this.ListBox.Size = new System.Drawing.Size(400, 355);
            this.ListBox.TabIndex = 0;
            this.ListBox.MouseHover += new System.EventHandler(this.ListBox_MouseHover);
            this.ListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ListBox_DrawItem);
            this.ListBox.SelectedIndexChanged += new System.EventHandler(this.ListBox_SelectedIndexChanged);
            this.ListBox.SizeChanged += new System.EventHandler(this.ListBox_SizeChanged);
            this.ListBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ListBox_MouseMove);
            // 
            // iconbox
            // 
            this.iconbox.BackColor = System.Drawing.Color.White;
            this.iconbox.Location = new System.Drawing.Point(77, 90);
            this.iconbox.Name = "iconbox";
            this.iconbox.Size = new System.Drawing.Size(61, 56);
            this.iconbox.TabIndex = 1;
            this.iconbox.TabStop = false;
            this.errorMessage.SetToolTip(this.iconbox, "Error");
            // 
            // waiting
            // 
            this.waiting.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("waiting.ImageStream")));
            this.waiting.TransparentColor = System.Drawing.Color.Transparent;
            this.waiting.Images.SetKeyName(0, "1.png");
            this.waiting.Images.SetKeyName(1, "2.png");
            this.waiting.Images.SetKeyName(2, "3.png");
            this.waiting.Images.SetKeyName(3, "4.png");
            this.waiting.Images.SetKeyName(4, "5.png");
            this.waiting.Images.SetKeyName(5, "6.png");
            this.waiting.Images.SetKeyName(6, "7.png");
            this.waiting.Images.SetKeyName(7, "8.png");
            // 
            // animationTimer
            // 
            this.animationTimer.Interval = 200;
            this.animationTimer.Tick += new System.EventHandler(this.animationTimer_Tick);
            // 
            // errorMessage
            // 
            this.errorMessage.IsBalloon = true;
            this.errorMessage.Popup += new System.Windows.Forms.PopupEventHandler(this.toolTip1_Popup);
            // 
            // RssFeedList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.iconbox);
            this.Controls.Add(this.ListBox);
            this.Name = "RssFeedList";
            this.Size = new System.Drawing.Size(406, 365);
            ((System.ComponentModel.ISupportInitialize)(this.iconbox)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
