/*
 * Builds a window with a property grid for any object; an array instead gets a list of its
 * non-null items above the grid, and picking one shows it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Signals_Basic.Forms
{
    /// <summary>
    /// Shows the properties of a simulation object, or of the chosen item of an array of them.
    /// </summary>
    public class DebugViewer : Form
    {
        public DebugViewer(object data, string text)
        {
            Text = text;
            ClientSize = new Size(300, 450);
            PropertyGrid grid = new PropertyGrid();
            grid.Dock = DockStyle.Fill;
            grid.ToolbarVisible = false;
            Controls.Add(grid);

            Array items = data as Array;
            if (items == null)
            {
                grid.SelectedObject = data;
                return;
            }
            // Added after the grid, the top-docked list is docked first, so the grid fills the
            // space below it.
            ListBox list = new ListBox();
            list.Dock = DockStyle.Top;
            list.Height = 180;
            foreach (object item in items)
            {
                if (item != null)
                {
                    list.Items.Add(item);
                }
            }
            // The grid stays empty until an item is chosen.
            list.SelectedIndexChanged += delegate { grid.SelectedObject = list.SelectedItem; };
            Controls.Add(list);
        }
    }
}
