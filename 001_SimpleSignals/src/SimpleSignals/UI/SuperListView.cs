/*
 * A ListView that paints double-buffered and drops background-erase notifications to cut flicker,
 * plus static helpers that set any ListView's height from its item count, a row height and a
 * header height.
 */
using System;
using System.Windows.Forms;

namespace SimpleSignals.UI
{
    [System.Drawing.ToolboxBitmap(typeof(ListView))]
    public class SuperListView : ListView
    {
        public SuperListView()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.EnableNotifyMessage, true);
        }

        protected override void OnNotifyMessage(Message m)
        {
            //Filter out the WM_ERASEBKGND message
            if (m.Msg != 0x14)
            {
                base.OnNotifyMessage(m);
            }
        }

        public static void ComputeHeight(ListView list, int rowHeight, int headerHeight)
        {
            // A zero or negative row height falls back to 12, so the item term never goes negative
            // or zero.
            if (rowHeight <= 0)
                rowHeight = 12;
            int desiredheight = headerHeight + (list.Items.Count * rowHeight);
            // With items the list only grows, because Math.Max keeps a taller current height; with
            // no items it is set outright to the header plus 50, for example header 20 gives 70.
            if (list.Items.Count > 0)
            {
                list.Height = Math.Max(list.Height, desiredheight);
            }
            else
            {
                list.Height = desiredheight + 50;
            }
        }

        public static void ComputeHeightSmaller(ListView list, int rowHeight, int headerHeight)
        {
            if (rowHeight <= 0)
                rowHeight = 12;
            int desiredheight = headerHeight + (list.Items.Count * rowHeight);
            // Unlike ComputeHeight this always assigns, so it can shrink the list: header 20, 3
            // rows of 12 gives 20 + 36 + 50 = 106.
            list.Height = desiredheight + 50;
        }
    }
}
