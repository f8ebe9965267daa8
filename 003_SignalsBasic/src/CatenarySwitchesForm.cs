/*
 * Lists the simulation's catenary connectors with their state and danger label, and lets a click
 * act on them. The constructor builds one row per connector, keeps the connector in the row's Tag
 * and subscribes to its status changes; the handler repaints the matching row, moving to the UI
 * thread when needed. A click either sets or clears a danger label, when the simulation is in one
 * of those modes, or moves the switch. Closing by the user only hides the form, so Disconnect must
 * be called to detach the handlers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SimpleSignals.Infrastructure;
using SimpleSignals.Simulation;

namespace Signals_Basic
{
    /// <summary>
    /// The catenary switches of the panel with their state. Clicking a switch moves it (open, closed, a
    /// tripped one back to open); while the simulation is placing or removing a danger label, the click puts
    /// the label on the switch or takes it off instead.
    /// </summary>
    public class CatenarySwitchesForm : Form
    {
        private readonly Sim sim;
        private readonly ListView list = new ListView();

        public CatenarySwitchesForm(Sim sim, Main parent)
        {
            this.sim = sim;
            Text = "Catenary Switches";
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ClientSize = new Size(360, 300);

            list.View = View.Details;
            list.FullRowSelect = true;
            list.MultiSelect = false;
            list.Dock = DockStyle.Fill;
            list.Columns.Add("Switch", 200);
            list.Columns.Add("State", 80);
            list.Columns.Add("Danger", 60);
            list.MouseClick += list_MouseClick;
            Controls.Add(list);

            // Rows follow the order of sim.catenarySystem; UpdateRow fills each row's two empty
            // subitems straight away.
            for (int i = 0; i < sim.catenarySystem.Count; i++)
            {
                CatenaryConnector connector = sim.catenarySystem[i];
                ListViewItem row = new ListViewItem(connector.Description);
                row.SubItems.Add("");
                row.SubItems.Add("");
                row.Tag = connector;
                list.Items.Add(row);
                UpdateRow(row);
                // Only serial and parallel connectors are subscribed; any other kind gets a row
                // but no updates.
                if (connector is CatenarySerial)
                {
                    ((CatenarySerial)connector).onStatusChange += connector_onStatusChange;
                }
                else if (connector is CatenaryParallel)
                {
                    ((CatenaryParallel)connector).onStatusChange += connector_onStatusChange;
                }
            }
        }

        /// <summary>
        /// Any connector that is not a CatenarySerial is cast to CatenaryParallel, so the row
        /// helpers expect only these two kinds.
        /// </summary>
        private static CatenaryConnector.Status State(CatenaryConnector connector)
        {
            return connector is CatenarySerial ? ((CatenarySerial)connector).State : ((CatenaryParallel)connector).State;
        }

        private void UpdateRow(ListViewItem row)
        {
            CatenaryConnector connector = (CatenaryConnector)row.Tag;
            row.SubItems[1].Text = State(connector).ToString();
            row.SubItems[2].Text = connector.Danger ? "Danger" : "";
        }

        private void connector_onStatusChange(CatenaryConnector connector, CatenaryConnector.Status status)
        {
            // Status events can arrive off the UI thread; BeginInvoke re-posts the same call to it
            // without waiting, and on re-entry the call takes the other branch.
            if (InvokeRequired)
            {
                BeginInvoke(new OnStateChange(connector_onStatusChange), connector, status);
                return;
            }
            // The row is found by reference on Tag; the passed status is not used, because
            // UpdateRow reads the state again.
            foreach (ListViewItem row in list.Items)
            {
                if (row.Tag == connector)
                {
                    UpdateRow(row);
                }
            }
        }

        private void list_MouseClick(object sender, MouseEventArgs e)
        {
            ListViewItem row = list.GetItemAt(e.X, e.Y);
            // Clicks on empty space, or while the simulation timer is paused, do nothing.
            if (row == null || sim.timer.Paused)
            {
                return;
            }
            CatenaryConnector connector = (CatenaryConnector)row.Tag;
            // Danger modes win over moving the switch, and each lasts for one click: the flag is
            // cleared once a switch is labelled.
            if (sim.PlacingDangerLabel)
            {
                connector.Danger = true;
                sim.PlacingDangerLabel = false;
            }
            else if (sim.RemovingDangerLabel)
            {
                connector.Danger = false;
                sim.RemovingDangerLabel = false;
            }
            else if (connector is CatenarySerial)
            {
                ((CatenarySerial)connector).Move();
            }
            else if (connector is CatenaryParallel)
            {
                ((CatenaryParallel)connector).Move();
            }
            UpdateRow(row);
        }

        /// <summary>
        /// Stops listening to the switches; called before the simulation is closed.
        /// </summary>
        public void Disconnect()
        {
            // Must mirror the subscriptions made in the constructor, type by type.
            foreach (ListViewItem row in list.Items)
            {
                if (row.Tag is CatenarySerial)
                {
                    ((CatenarySerial)row.Tag).onStatusChange -= connector_onStatusChange;
                }
                else if (row.Tag is CatenaryParallel)
                {
                    ((CatenaryParallel)row.Tag).onStatusChange -= connector_onStatusChange;
                }
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The user's close only hides the window, so Main can show it again.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }
}
