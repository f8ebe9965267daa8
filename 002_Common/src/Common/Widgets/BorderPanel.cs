/*
 * A Panel that paints its own border over the base painting in a chosen colour and width, and
 * changing either property invalidates the panel so the border is redrawn.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Common.Widgets
{
    /// <summary>
    /// A Panel whose border is drawn in BorderColor, BorderWidth pixels wide, when BorderStyle is not None.
    /// </summary>
    public class BorderPanel : Panel
    {
        private Color borderColor = SystemColors.ControlDark;
        private int borderWidth = 1;

        public BorderPanel()
        {
            // ResizeRedraw repaints the whole panel on resize, so the border follows the new edges
            // instead of leaving old lines behind.
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        [Category("Appearance")]
        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; Invalidate(); }
        }

        [Category("Appearance")]
        public int BorderWidth
        {
            get { return borderWidth; }
            set { borderWidth = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (BorderStyle != BorderStyle.None && borderWidth > 0)
            {
                using (Pen pen = new Pen(borderColor, borderWidth))
                {
                    // Inset keeps a wide pen inside the client area, and the rectangle ends one
                    // pixel short of the size because DrawRectangle covers width plus one pixels.
                    pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
                    e.Graphics.DrawRectangle(pen, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
                }
            }
        }
    }
}
