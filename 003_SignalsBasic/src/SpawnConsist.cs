/*
 * Shows the trains that have not yet entered, each with its entry point and time, and lets the
 * player move one train's entry time up to the current simulation time. Fill rebuilds the rows
 * from sim.schedule.GetUnspawned(60) and stores each TimeTableItem in its row's Tag. The Refresh
 * button calls Fill again. spawn_Click reads the selected row's Tag, so the list only shows what
 * was pending when it was last filled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SimpleSignals.Simulation;
using SimpleSignals.TimeTable;

namespace Signals_Basic
{
    /// <summary>
    /// Lists the trains still to enter in the next hour; "Spawn now" makes the chosen one due at once, so the
    /// schedule brings it in as soon as its entry point allows.
    /// </summary>
    public class SpawnConsist : Form
    {
        private readonly Sim sim;
        private readonly ListView list = new ListView();

        public SpawnConsist(Sim sim)
        {
            this.sim = sim;
            Text = "Spawn Consist";
            ClientSize = new Size(380, 320);

            list.View = View.Details;
            list.FullRowSelect = true;
            list.MultiSelect = false;
            list.HideSelection = false;
            list.Columns.Add("Train", 90);
            list.Columns.Add("Entry point", 190);
            list.Columns.Add("Time", 70);
            list.SetBounds(8, 8, 364, 270);
            list.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(list);

            Button spawn = new Button();
            spawn.Text = "Spawn now";
            spawn.SetBounds(8, 286, 90, 26);
            spawn.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            spawn.Click += spawn_Click;
            Controls.Add(spawn);

            Button refresh = new Button();
            refresh.Text = "Refresh";
            refresh.SetBounds(104, 286, 90, 26);
            refresh.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            refresh.Click += delegate { Fill(); };
            Controls.Add(refresh);

            Fill();
        }

        private void Fill()
        {
            // Clearing first makes each refresh replace the rows rather than append duplicates.
            list.Items.Clear();
            foreach (TimeTableItem item in sim.schedule.GetUnspawned(60))
            {
                ListViewItem row = new ListViewItem(item.Train_ID);
                row.SubItems.Add(item.EntryPoint);
                row.SubItems.Add(item.EntryPoint_time.ToString("HH:mm"));
                row.Tag = item;
                list.Items.Add(row);
            }
        }

        private void spawn_Click(object sender, EventArgs e)
        {
            // MultiSelect is off, so this is false only when nothing is selected, and then the
            // click does nothing.
            if (list.SelectedItems.Count == 1)
            {
                TimeTableItem item = (TimeTableItem)list.SelectedItems[0].Tag;
                // Only a later time is moved, and a train already due keeps its earlier time. For
                // example, due 14:30 at simulation time 14:05 becomes 14:05, while due 13:50 stays
                // 13:50.
                if (item.EntryPoint_time > sim.timer.Now)
                {
                    item.EntryPoint_time = sim.timer.Now;
                }
                // Only this row's Time cell is updated and the list is not refilled, so the row
                // and its selection stay.
                list.SelectedItems[0].SubItems[2].Text = item.EntryPoint_time.ToString("HH:mm");
            }
        }
    }
}
