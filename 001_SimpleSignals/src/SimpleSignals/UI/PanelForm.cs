/*
 * Shows the panel image in a CanvasBox inside a ScrollableControl that fills a sizable tool
 * window, placed under an MDI parent when one is given. Setting Image resizes the canvas, matches
 * the scroll area to it and caps the window's size. DoScroll moves the horizontal scroll to a
 * fraction of its range.
 */
namespace SimpleSignals.UI
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Common.Debug;

    /// <summary>
    /// Window showing the panel image.
    /// </summary>
    public class PanelForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The main picturebox
        /// </summary>
        public CanvasBox canvas;

        /// <summary>
        /// Fills the form and scrolls the canvas when the image is larger than the window.
        /// </summary>
        private ScrollableControl scrollableControl;

        private DebugConsole console;

        public PanelForm(Form parent, DebugConsole console)
        {
            //
            // Required for Windows Form Designer support
            //
            this.InitializeComponent();

            // WinForms throws if MdiParent is set to a form that is not an MDI container, so any
            // other parent leaves this form top-level.
            this.Visible = false;
            // The panel joins its parent window before the sounds take its handle.
            if (parent != null && parent.IsMdiContainer)
                this.MdiParent = parent;

            this.console = console;
        }
        #region Properties
        public Image Image
        {
            get { return this.canvas.Image; }
            set
            {
                this.canvas.Image = value;
                // A null image throws here when Size is read.
                this.canvas.Size = value.Size;
                this.scrollableControl.AutoScrollMinSize = this.canvas.Size;
                this.canvas.Invalidate();
                // The cap adds the frame to the image size, so the window cannot grow past the
                // image: two resize borders each way, plus the scroll bar and caption in height.
                this.MaximumSize = new Size(this.canvas.Width + SystemInformation.HorizontalResizeBorderThickness * 2, this.canvas.Height + SystemInformation.HorizontalResizeBorderThickness * 2 + SystemInformation.HorizontalScrollBarHeight + SystemInformation.ToolWindowCaptionHeight);
            }
        }
        #endregion
        public void ForceInvalidate()
        {
            this.canvas.Invalidate();
            this.canvas.Update();
        }
        internal void DoScroll(double percent)
        {
            // percent is a fraction of Maximum minus Minimum minus the control's width; 0.5 with a
            // range of 0 to 2000 and a width of 800 gives 600. The result is then clamped to
            // Minimum and Maximum.
            int val = (int)(percent * (this.scrollableControl.HorizontalScroll.Maximum - this.scrollableControl.HorizontalScroll.Minimum - this.scrollableControl.Width));
            val = Math.Min(Math.Max(val, this.scrollableControl.HorizontalScroll.Minimum), this.scrollableControl.HorizontalScroll.Maximum);
            scrollableControl.HorizontalScroll.Value = val;
            this.scrollableControl.HorizontalScroll.Value = val;
        }

        internal void Unload()
        {
            this.console = null;
            if (this.canvas != null)
            {
                // Errors while disposing the canvas are ignored so that Unload runs to its end.
                try
                {
                    this.canvas.Dispose();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.scrollableControl = new System.Windows.Forms.ScrollableControl();
            this.canvas = new System.Windows.Forms.CanvasBox();
            this.scrollableControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.canvas)).BeginInit();
            this.SuspendLayout();
            // 
            // scrollableControl
            // 
            this.scrollableControl.Controls.Add(this.canvas);
            this.scrollableControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scrollableControl.Location = new System.Drawing.Point(0, 0);
            this.scrollableControl.Name = "scrollableControl";
            this.scrollableControl.Size = new System.Drawing.Size(868, 540);
            this.scrollableControl.TabIndex = 101;
            this.scrollableControl.Text = "scrollableControl";
            // 
            // canvas
            // 
            this.canvas.BackColor = System.Drawing.Color.Black;
            this.canvas.Location = new System.Drawing.Point(0, 0);
            this.canvas.Name = "canvas";
            this.canvas.Size = new System.Drawing.Size(530, 362);
            this.canvas.TabIndex = 100;
            this.canvas.TabStop = false;
            // 
            // PanelForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(868, 540);
            this.ControlBox = false;
            this.Controls.Add(this.scrollableControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "PanelForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Panel";
            this.scrollableControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.canvas)).EndInit();
            this.ResumeLayout(false);

        }
    }//PanelForm
}
