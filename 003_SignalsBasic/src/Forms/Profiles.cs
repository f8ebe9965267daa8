/*
 * Builds a tool window where a train is chosen from the simulation's consists and its profile is
 * drawn onto a picture box at the train's current speed. The list is refilled each time it drops
 * down, and a one-second UI timer redraws the chosen train until the form closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SimpleSignals.Simulation;
using SimpleSignals.Vehicles;

namespace Signals_Basic.Forms
{
    /// <summary>
    /// Plots the track profile (the speeds ahead as its driver sees them) of the chosen train, refreshed every second.
    /// </summary>
    public class Profiles : Form
    {
        private readonly Sim sim;
        private readonly ComboBox trains = new ComboBox();
        private readonly PictureBox canvas = new PictureBox();
        private readonly Timer timer = new Timer();

        public Profiles(Sim sim)
        {
            this.sim = sim;
            Text = "Track Profiles";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ClientSize = new Size(620, 300);

            trains.DropDownStyle = ComboBoxStyle.DropDownList;
            trains.SetBounds(8, 8, 200, 21);
            trains.DropDown += delegate { FillTrains(); };
            trains.SelectedIndexChanged += delegate { Draw(); };
            canvas.SetBounds(8, 36, 604, 256);
            canvas.BackColor = Color.White;
            Controls.Add(trains);
            Controls.Add(canvas);

            FillTrains();
            timer.Interval = 1000;
            timer.Tick += delegate { Draw(); };
            timer.Start();
        }

        private void FillTrains()
        {
            // The selection survives a refill only if the same consist object is still listed;
            // otherwise nothing is selected and Draw does nothing.
            object selected = trains.SelectedItem;
            trains.Items.Clear();
            foreach (Consist consist in sim.consistList.ToArray())
            {
                trains.Items.Add(consist);
            }
            if (selected != null && trains.Items.Contains(selected))
            {
                trains.SelectedItem = selected;
            }
        }

        private void Draw()
        {
            Consist consist = trains.SelectedItem as Consist;
            if (consist == null || consist.Profile == null)
            {
                return;
            }
            // Speed is truncated to whole km/h, so 87.9 becomes 87; Invalidate then repaints the
            // canvas.
            consist.Profile.Render(canvas, (int)consist.SpeedKmh);
            canvas.Invalidate();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Without stopping, the timer would keep calling Draw after the form is gone.
            timer.Stop();
            timer.Dispose();
            base.OnFormClosed(e);
        }
    }
}
