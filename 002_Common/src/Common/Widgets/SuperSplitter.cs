/*
 * Draws a SplitContainer whose splitter bar is painted as a bevelled strip, with optional
 * one-pixel lines along the control's outer edges. The strip and borders are drawn in both the
 * background pass and the foreground paint pass. The ControlBorders flags choose which edges get a
 * line, and changing them invalidates the control so both passes redraw. The constructor turns on
 * double buffering and message notification so that OnNotifyMessage can filter one message.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Common.Widgets
{
	/// <summary>
	/// An implementation of a SplitContainer
	/// </summary>
	public class SuperSplitter : System.Windows.Forms.SplitContainer
	{
		/// <summary>
		/// InitializeComponent runs first so that the components container exists. The second
		/// SetStyle call makes the framework pass messages to OnNotifyMessage; the override below
		/// depends on it.
		/// </summary>
		public SuperSplitter()
		{
			this.InitializeComponent();
			// Double buffered painting and message notifications.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.EnableNotifyMessage, true);
		}

		// Skip notification of WM_ERASEBKGND.
		protected override void OnNotifyMessage(Message m)
		{
			// Only this one message is held back from the base handler. Every other message passes
			// through unchanged.
			if (m.Msg != 0x14)
			{
				base.OnNotifyMessage(m);
			}
		}

		/// <summary>
		/// Draws the splitter strip and the chosen border lines over the standard background, using
		/// the same geometry as OnPaint.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			//Let the standard background stuff paint
			base.OnPaintBackground(e);

			//Do our stuff
			if (Orientation == Orientation.Vertical)
			{
				//Draw a pretty line... thingie
				e.Graphics.FillRectangle(SystemBrushes.ControlDark, new Rectangle(SplitterRectangle.Left, SplitterRectangle.Top, 1, SplitterRectangle.Height));
				// For a splitter 4 pixels wide at x=100, this gives a dark column at 100, a light
				// column at 101, a control-coloured fill of width 1 at 102, and a dark column at
				// 103.
				e.Graphics.FillRectangle(SystemBrushes.ControlLightLight, new Rectangle(SplitterRectangle.Left+1, SplitterRectangle.Top, 1, SplitterRectangle.Height));
				e.Graphics.FillRectangle(SystemBrushes.Control, new Rectangle(SplitterRectangle.Left+2, SplitterRectangle.Top, SplitterRectangle.Width-3, SplitterRectangle.Height));
				e.Graphics.FillRectangle(SystemBrushes.ControlDark, new Rectangle(SplitterRectangle.Right-1, SplitterRectangle.Top, 1, SplitterRectangle.Height));
			}
			else
			{
				//Draw a line horizontally..
				e.Graphics.FillRectangle(SystemBrushes.ControlDark, new Rectangle(SplitterRectangle.Left, SplitterRectangle.Top, SplitterRectangle.Width, 1));
				// This is the same layering turned sideways. For a bar 4 pixels tall at y=50, the
				// rows are dark at 50, light at 51, fill at 52 and dark at 53.
				e.Graphics.FillRectangle(SystemBrushes.ControlLightLight, new Rectangle(SplitterRectangle.Left, SplitterRectangle.Top+1, SplitterRectangle.Width, 1));
				e.Graphics.FillRectangle(SystemBrushes.Control, new Rectangle(SplitterRectangle.Left, SplitterRectangle.Top+2, SplitterRectangle.Width, SplitterRectangle.Height-3));
				e.Graphics.FillRectangle(SystemBrushes.ControlDark, new Rectangle(SplitterRectangle.Left, SplitterRectangle.Bottom-1, SplitterRectangle.Width, 1));
			}
            // Draw borders
			if ((ControlBorders & Borders.Top) == Borders.Top)
			{
				// Each flag is tested on its own, so Top|Left (0x03) draws only the top and left
				// edges. Coordinates stop at Width-1 and Height-1 because those are the last pixel
				// column and row inside the control.
				e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, Width-1, 0);
			}
			if ((ControlBorders & Borders.Bottom) == Borders.Bottom)
			{
				e.Graphics.DrawLine(SystemPens.ControlDark, 0, Height-1, Width-1, Height-1);
			}

			if ((ControlBorders & Borders.Left) == Borders.Left)
			{
				e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, 0, Height-1);
			}
			if ((ControlBorders & Borders.Right) == Borders.Right)
			{
				e.Graphics.DrawLine(SystemPens.ControlDark, Width-1, 0, Width-1, Height-1);
			}
		}

		/// <summary>
		/// Repeats the background drawing after the base paint, so the strip and borders end up on
		/// top of whatever the base class painted.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			// Do the standard stuff
			base.OnPaint(e);

			//Do our stuff
            if (Orientation == Orientation.Vertical)
            {
                //Draw a pretty line... thingie
                e.Graphics.FillRectangle(SystemBrushes.ControlDark, new Rectangle(SplitterRectangle.Left, SplitterRectangle.Top, 1, SplitterRectangle.Height));
                e.Graphics.FillRectangle(SystemBrushes.ControlLightLight, new Rectangle(SplitterRectangle.Left + 1, SplitterRectangle.Top, 1, SplitterRectangle.Height));
                e.Graphics.FillRectangle(SystemBrushes.Control, new Rectangle(SplitterRectangle.Left + 2, SplitterRectangle.Top, SplitterRectangle.Width - 3, SplitterRectangle.Height));
                e.Graphics.FillRectangle(SystemBrushes.ControlDark, new Rectangle(SplitterRectangle.Right - 1, SplitterRectangle.Top, 1, SplitterRectangle.Height));
            }
            else
            {
                //Draw a line horizontally..
                e.Graphics.FillRectangle(SystemBrushes.ControlDark, new Rectangle(SplitterRectangle.Left, SplitterRectangle.Top, SplitterRectangle.Width, 1));
                e.Graphics.FillRectangle(SystemBrushes.ControlLightLight, new Rectangle(SplitterRectangle.Left, SplitterRectangle.Top + 1, SplitterRectangle.Width, 1));
                e.Graphics.FillRectangle(SystemBrushes.Control, new Rectangle(SplitterRectangle.Left, SplitterRectangle.Top + 2, SplitterRectangle.Width, SplitterRectangle.Height - 3));
                e.Graphics.FillRectangle(SystemBrushes.ControlDark, new Rectangle(SplitterRectangle.Left, SplitterRectangle.Bottom - 1, SplitterRectangle.Width, 1));
            }
			// Draw borders
			if ((ControlBorders & Borders.Top) == Borders.Top)
			{
				e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, Width-1, 0);
			}
			if ((ControlBorders & Borders.Bottom) == Borders.Bottom)
			{
				e.Graphics.DrawLine(SystemPens.ControlDark, 0, Height-1, Width-1, Height-1);
			}

			if ((ControlBorders & Borders.Left) == Borders.Left)
			{
				e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, 0, Height-1);
			}
			if ((ControlBorders & Borders.Right) == Borders.Right)
			{
				e.Graphics.DrawLine(SystemPens.ControlDark, Width-1, 0, Width-1, Height-1);
			}
		}

		/// <summary>
		/// Flags let sides combine. All is the four side bits together: 1|2|4|8 = 0x0F.
		/// </summary>
		[Flags()]
		public enum Borders
		{
			None	= 0x00,
			Top		= 0x01,
			Left	= 0x02,
			Bottom	= 0x04,
			Right	= 0x08,
			All		= 0x0F
		}

		/// <summary>
		/// Borders for this control.
		/// </summary>
		[
		System.ComponentModel.Description("Borders for this control."),
		System.ComponentModel.Category("Appearance")
		]
		public Borders ControlBorders
		{
			get
			{
				return borders;
			}
			set
			{
				// Assigning the value already held returns early and skips the repaint. A new
				// value calls Invalidate so the new sides appear. The field starts as None, so no
				// border is drawn until one is set.
				if( borders == value ) {
					return;
				}
				borders = value;
				Invalidate();
			}
		}
		private Borders borders;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer container is released only on an explicit dispose. The base Dispose
			// runs in either case.
			if( disposing )
				if (components != null)
				{
					components.Dispose();
				}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Creates the container that Dispose later releases, and sets font-based scaling.
		/// </summary>
		private void InitializeComponent()
		{
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
		#endregion
	}
}
