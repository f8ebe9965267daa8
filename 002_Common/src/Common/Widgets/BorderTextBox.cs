/*
 * Text box that draws single-pixel lines in the system ControlDark color along any combination of
 * its four edges, chosen by the Borders flags. Setting ControlBorders stores the flags and
 * invalidates the control. OnPaint and OnPaintBackground each run the base painting first and then
 * draw every selected edge on top of it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Common.Widgets
{
    public class BorderTextBox : TextBox
    {
            /// <summary>
            /// Starts at None (0), so no edges are drawn until the property is set.
            /// </summary>
            private Borders borders;

	    public BorderTextBox()
	    {
            }

            [System.ComponentModel.Category("Appearance")]
            [System.ComponentModel.Description("Borders for this control.")]
            public Borders ControlBorders
            {
                get
                {
                    return this.borders;
                }

                // Invalidate triggers a repaint, so the new edges appear without any other call.
                set
                {
                    // If the value hasn't changed, don't do anything.
                    if (this.borders == value)
                        return;

                    // Save the new value in the backing field.
                    this.borders = value;

                    // This is equivalent to calling invalidate.
                    this.Invalidate();
                }
            }

            protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
            {
                // Call base class first.
                base.OnPaint(e);

                // Each edge is tested on its own with a bitwise AND; for example, Top | Left (3)
                // draws only the top and left lines.
                if ((this.ControlBorders & Borders.Top) == Borders.Top)
                    e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, Width - 1, 0);

                // Width - 1 and Height - 1 are the last pixel column and row, so the lines stay
                // inside the control.
                if ((this.ControlBorders & Borders.Bottom) == Borders.Bottom)
                    e.Graphics.DrawLine(SystemPens.ControlDark, 0, Height - 1, Width - 1, Height - 1);

                if ((this.ControlBorders & Borders.Left) == Borders.Left)
                    e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, 0, Height - 1);

                if ((this.ControlBorders & Borders.Right) == Borders.Right)
                    e.Graphics.DrawLine(SystemPens.ControlDark, Width - 1, 0, Width - 1, Height - 1);
            }

            protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs pevent)
            {
                // Call base class first.
                base.OnPaintBackground(pevent);

                if ((this.ControlBorders & Borders.Top) == Borders.Top)
                    pevent.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, Width - 1, 0);

                if ((this.ControlBorders & Borders.Bottom) == Borders.Bottom)
                    pevent.Graphics.DrawLine(SystemPens.ControlDark, 0, Height - 1, Width - 1, Height - 1);

                if ((this.ControlBorders & Borders.Left) == Borders.Left)
                    pevent.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, 0, Height - 1);

                if ((this.ControlBorders & Borders.Right) == Borders.Right)
                    pevent.Graphics.DrawLine(SystemPens.ControlDark, Width - 1, 0, Width - 1, Height - 1);
            }

            /// <summary>
            /// Each value is a separate bit so the flags combine; All is 15, the OR of the four
            /// edges.
            /// </summary>
            [Flags]
            public enum Borders
            {
                None    = 0,

                Top     = 1,
                Left    = 2,
                Bottom  = 4,
                Right   = 8,
                All     = 15
            }
        }
}
