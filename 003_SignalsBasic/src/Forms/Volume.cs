/*
 * Shows a borderless popup with a 0–100 volume slider, a percentage label and a speaker icon that
 * depends on the level. A 200 ms timer checks three ways to close the popup. It closes 4 seconds
 * after the last slider change, but only once the user has moved the slider. It closes 0.4 seconds
 * after the mouse has left a tracked control, if it is over none of them. It closes 4 seconds
 * after opening if the mouse never entered any of them. Mouse enter and leave events from four
 * controls set flags that feed DoMouseCheck, which records the first entry and the time of each
 * leave. Callers read the chosen level from Vol.
 */
using System.Windows.Forms;
using System.Drawing;
using System;

namespace Signals_Basic.Forms
{
    public class Volume : Form
    {
        private System.ComponentModel.IContainer components;
        private Common.Widgets.SuperTrackBar volumeBar;
        private Button dummy;
        private PictureBox soundBox;
        private Label volumeLabel;
        private Panel mainPanel;
        private Timer timer;
        private DateTime lastChange;

        /// <summary>
        /// Measured in seconds. It is used both for the delay after the last change and for the
        /// delay after opening when the mouse never arrives.
        /// </summary>
        private int AUTOCLOSE_TIME = 4;
        /// <summary>
        /// Seconds of grace after the mouse leaves a tracked control before the popup may close.
        /// </summary>
        private double AUTOCLOSE_LEAVE_TIME = 0.4;
        /// <summary>
        /// MinValue means the mouse has never left a tracked control, which turns off the leave
        /// check in timer_Tick.
        /// </summary>
        private DateTime lastInside = DateTime.MinValue;
        private DateTime created = DateTime.Now;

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
            this.volumeBar = new Common.Widgets.SuperTrackBar();
            this.dummy = new System.Windows.Forms.Button();
            this.soundBox = new System.Windows.Forms.PictureBox();
            this.volumeLabel = new System.Windows.Forms.Label();
            this.mainPanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.volumeBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.soundBox)).BeginInit();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // volumeBar
            // 
            this.volumeBar.BackColor = System.Drawing.Color.Transparent;
            this.volumeBar.Location = new System.Drawing.Point(8, 69);
            this.volumeBar.Maximum = 100;
            this.volumeBar.Name = "volumeBar";
            this.volumeBar.Size = new System.Drawing.Size(233, 42);
            this.volumeBar.TabIndex = 0;
            this.volumeBar.TickFrequency = 10;
            this.volumeBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.volumeBar.MouseLeave += new System.EventHandler(this.volumeBar_MouseLeave);
            this.volumeBar.ValueChanged += new System.EventHandler(this.volumeBar_ValueChanged);
            this.volumeBar.MouseEnter += new System.EventHandler(this.volumeBar_MouseEnter);
            // 
            // dummy
            // 
            this.dummy.Location = new System.Drawing.Point(299, 33);
            this.dummy.Name = "dummy";
            this.dummy.Size = new System.Drawing.Size(17, 19);
            this.dummy.TabIndex = 1;
            this.dummy.Text = "dummy";
            this.dummy.UseVisualStyleBackColor = true;
            // 
            // soundBox
            // 
            this.soundBox.Image = Properties.Resources.sound_3;
            this.soundBox.Location = new System.Drawing.Point(8, 8);
            this.soundBox.Name = "soundBox";
            this.soundBox.Size = new System.Drawing.Size(55, 52);
            this.soundBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.soundBox.TabIndex = 3;
            this.soundBox.TabStop = false;
            this.soundBox.MouseLeave += new System.EventHandler(this.soundBox_MouseLeave);
            this.soundBox.MouseEnter += new System.EventHandler(this.soundBox_MouseEnter);
            // 
            // volumeLabel
            // 
            this.volumeLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.volumeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.volumeLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.volumeLabel.Location = new System.Drawing.Point(141, 8);
            this.volumeLabel.Margin = new System.Windows.Forms.Padding(0);
            this.volumeLabel.Name = "volumeLabel";
            this.volumeLabel.Size = new System.Drawing.Size(103, 52);
            this.volumeLabel.TabIndex = 4;
            this.volumeLabel.Text = "XYZ%";
            this.volumeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.volumeLabel.MouseLeave += new System.EventHandler(this.volumeLabel_MouseLeave);
            this.volumeLabel.MouseEnter += new System.EventHandler(this.volumeLabel_MouseEnter);
            // 
            // mainPanel
            // 
            this.mainPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.mainPanel.Controls.Add(this.soundBox);
            this.mainPanel.Controls.Add(this.volumeLabel);
            this.mainPanel.Controls.Add(this.volumeBar);
            this.mainPanel.Location = new System.Drawing.Point(4, 4);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(248, 115);
            this.mainPanel.TabIndex = 5;
            this.mainPanel.MouseLeave += new System.EventHandler(this.mainPanel_MouseLeave);
            this.mainPanel.MouseEnter += new System.EventHandler(this.mainPanel_MouseEnter);
            // 
            // Volume
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(257, 127);
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.dummy);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Volume";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Volume";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.Volume_Paint);
            ((System.ComponentModel.ISupportInitialize)(this.volumeBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.soundBox)).EndInit();
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        public Volume(int volume)
        {
            InitializeComponent();
            // Places the dummy button outside the visible area of the form.
            this.dummy.Location = new Point( -100, -100);
            this.volumeBar.Minimum = 0;
            this.volumeBar.Maximum = 100;
            this.Vol = volume;
            this.timer = new Timer();
            this.timer.Interval = 200;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            this.timer.Start();
            lastChange = DateTime.Now;
            volumeLabel.Image = new Bitmap(volumeLabel.Width, volumeLabel.Height);
            SetText();
            SetImage();
            // If assigning Value raises ValueChanged, the handler marks the popup as changed. The
            // line after this resets that flag, so the starting value does not start the 4-second
            // close.
            volumeBar.Value = Vol;
            this.changed = false;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            TimeSpan closeTimer = DateTime.Now - lastChange;
            TimeSpan outsideTimer = DateTime.Now - lastInside;
            TimeSpan createdTimer = DateTime.Now - created;

            // Example: the slider was last moved 10 s after opening, so the first tick after 14 s
            // closes the popup.
            if (closeTimer.TotalSeconds > this.AUTOCLOSE_TIME && changed)
            {
                    Close();
            }

            // Needs at least one recorded leave. Moving from one tracked control onto another
            // keeps InForm true, so the popup stays open.
            if (outsideTimer.TotalSeconds > AUTOCLOSE_LEAVE_TIME && lastInside !=DateTime.MinValue)
                if (this.InForm==false)
                {
                        Close();
                }

            // Entered is never cleared, so once the mouse has been over the popup this rule no
            // longer applies.
            if (createdTimer.TotalSeconds > AUTOCLOSE_TIME && !Entered)
            {
                    Close();
            }
        }

        private void volumeBar_ValueChanged(object sender, EventArgs e)
        {
            Vol = this.volumeBar.Value;
            SetText();
            SetImage();
            lastChange = DateTime.Now;
            this.changed = true;
        }

        /// <summary>
        /// Entry sets Entered permanently, while each leave records the current time for the
        /// 0.4-second check.
        /// </summary>
        private void DoMouseCheck(bool InControl)
        {
            if (InControl)
            {
                Entered = true;
            }
            else
            {
                lastInside = DateTime.Now;
            }
        }

        private int volume;
        public int Vol
        {
            get { return volume; }
            set { volume = value; }
        }
        private bool Entered;
        private bool inSoundBox;
        private bool inVolumeBar;
        private bool inVolumeLabel;
        private bool inMainPanel;
        private bool changed;

        private bool InForm
        {
            get
            {
                // True while any of the four tracked controls reports that the mouse is over it.
                return this.InSoundBox || InVolumeBar || InVolumeLabel || InMainPanel;
            }
        }
        private bool InSoundBox
        {
            get { return inSoundBox; }
            set { inSoundBox = value; DoMouseCheck(value); }
        }
        private bool InVolumeBar
        {
            get { return inVolumeBar; }
            set { inVolumeBar = value; DoMouseCheck(value); }
        }
        private bool InVolumeLabel
        {
            get { return inVolumeLabel; }
            set { inVolumeLabel = value; DoMouseCheck(value); }
        }
        private bool InMainPanel
        {
            get { return inMainPanel; }
            set { inMainPanel = value; DoMouseCheck(value); }
        }


        private void SetText()
        {
            this.volumeLabel.Text = Vol.ToString() + "%";
        }
        private void SetImage()
        {
            // Bands: 0–4, 5–49, 50–94; everything else, including 95–100 and any negative value,
            // uses sound_3. Example: Vol 50 shows sound_2.
            if (Vol >= 0 && Vol < 5)
                soundBox.Image = Properties.Resources.sound_0;
            else if (Vol >= 5 && Vol < 50)
                soundBox.Image = Properties.Resources.sound_1;
            else if (Vol >= 50 && Vol < 95)
                soundBox.Image = Properties.Resources.sound_2;
            else
                soundBox.Image = Properties.Resources.sound_3;
        }
        private void Volume_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // The form has no border style, so a one-pixel dark outline is drawn around its edge.
            Rectangle rect = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
            e.Graphics.DrawRectangle(System.Drawing.SystemPens.ControlDarkDark, rect);
        }
        private void volumeBar_MouseLeave(object sender, EventArgs e)
        {
            InVolumeBar = false;
        }
        private void volumeBar_MouseEnter(object sender, EventArgs e)
        {
            InVolumeBar = true;
        }
        private void soundBox_MouseLeave(object sender, EventArgs e)
        {
            InSoundBox = false;
        }
        private void soundBox_MouseEnter(object sender, EventArgs e)
        {
            InSoundBox = true;
        }
        private void volumeLabel_MouseLeave(object sender, EventArgs e)
        {
            InVolumeLabel = false;
        }
        private void volumeLabel_MouseEnter(object sender, EventArgs e)
        {
            InVolumeLabel = true;
        }
        private void mainPanel_MouseLeave(object sender, EventArgs e)
        {
            InMainPanel = false;
        }
        private void mainPanel_MouseEnter(object sender, EventArgs e)
        {
            InMainPanel = true;
        }
    }
}
