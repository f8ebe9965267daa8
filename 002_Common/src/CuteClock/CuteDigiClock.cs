/*
 * User control that shows a digital clock built from embedded bitmaps. A PictureBox is sized to
 * the base image. Update redraws only when the hour or minute changes: it reloads the base image,
 * draws the hour and minute digit images at fixed pixel offsets, and then draws the top overlay.
 * The last drawn hour and minute are kept, so repeated calls within the same minute do nothing.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace CuteClock
{
    public class CuteDigiClock : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox canvas;

        /// <summary>
        /// -1 matches no real hour or minute, so the first Update after construction always draws.
        /// </summary>
        private int previousHour = -1, previousMinute = -1;

        public CuteDigiClock(Control parent, DateTime start)
        {
            InitializeComponent();
            this.Parent = parent;
            InitBase();
            // Draws the start time straight away.
            this.Update (start);
        }

        public void Dispose()
        {
            // Each dispose step has its own try block, so a failure with the image does not stop
            // the canvas from being disposed.
            try
            {
                this.canvas.Image.Dispose ();
            }
            catch
            {
            }

            try
            {
                this.canvas.Dispose ();
            }
            catch
            {
            }
        }

        public void Update(DateTime time)
        {
            if (time.Hour != previousHour || time.Minute != previousMinute)
            {
                // The base is drawn first and the top overlay last, so the digits sit between
                // them.
                this.DrawBase ();
                this.DrawHour (time.Hour);
                this.DrawMinute (time.Minute);
                this.DrawTop ();

                // Both assignments come down to storing the current hour and minute.
                previousHour = time.Hour != previousHour ? time.Hour : previousHour; ;
                previousMinute = time.Minute != previousMinute ? time.Minute : previousMinute;
            }
        }

        private void DrawBase()
        {
            this.canvas.Image = Common.CuteClock.ClockImages.clockbase;
        }

        private void InitBase()
        {
            this.canvas.Width = Common.CuteClock.ClockImages.clockbase.Width;
            this.canvas.Height = Common.CuteClock.ClockImages.clockbase.Height;

            this.Width = this.canvas.Width;
            this.Height = this.canvas.Height;

            DrawBase ();
        }

        private void DrawTop()
        {
            using (Graphics g = Graphics.FromImage(this.canvas.Image))
            {
                g.DrawImageUnscaled(Common.CuteClock.ClockImages.top, new Point(40, 22));
            }
        }

        private void DrawMinute(int p)
        {
            using (Graphics g = Graphics.FromImage(this.canvas.Image))
            {
                g.PageUnit = GraphicsUnit.Pixel;
                // Builds a two-digit resource name with a leading zero; for example, minute 7
                // loads digits_07 at (76, 30).
                g.DrawImageUnscaled((Bitmap)Common.CuteClock.ClockImages.ResourceManager.GetObject("digits_" + (p < 10 ? "0" : "") + p.ToString()), new Point(76, 30));
            }
        }

        private void DrawHour (int p)
        {
            using (Graphics g = Graphics.FromImage (this.canvas.Image))
            {
                g.PageUnit      = GraphicsUnit.Pixel;
                // Hours above 12 use the digits_ prefix and the rest use digit_; the format only
                // sets a minimum width, so 5 gives digit_5, 10 gives digit_10 and 15 gives
                // digits_15.
                string objName  = "digit" + (p > 12 ? "s_" : "_") + p.ToString (p > 9 ? "00" : "0");

                // Any exception while loading or drawing the hour image is swallowed, so the
                // minute and overlay are still drawn.
                try
                {
                    g.DrawImageUnscaled((Bitmap)Common.CuteClock.ClockImages.ResourceManager.GetObject(objName), new Point(20, 30));
                }
                catch (Exception )
                {
                }
            }
        }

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
            this.canvas = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.canvas)).BeginInit();
            this.SuspendLayout();
            // 
            // canvas
            // 
            this.canvas.Location = new System.Drawing.Point(0, 0);
            this.canvas.Name = "canvas";
            this.canvas.Size = new System.Drawing.Size(368, 240);
            this.canvas.TabIndex = 0;
            this.canvas.TabStop = false;
            // 
            // UserControl1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.canvas);
            this.Name = "UserControl1";
            this.Size = new System.Drawing.Size(403, 265);
            ((System.ComponentModel.ISupportInitialize)(this.canvas)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
