/*
 * Starts full simulations through the main window and checks the loaded area, the scenario list,
 * the running clock and a route set by mouse clicks. NewSimulation fills the settings and starts a
 * timer that answers each dialog the start opens. It then calls InitNew and reads the private sim
 * field back by reflection. RunUntil drives the simulation clock by invoking its private tick
 * handler in a loop, so simulated minutes pass in far less wall time. Each test pauses the
 * simulation in a finally block, while the static dialog timer keeps running until the next
 * NewSimulation replaces it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Signals_Basic;
using Signals_Basic.Properties;
using SimpleSignals.Simulation;
using Xunit;

namespace Tests
{
    public class AreaLoadTests
    {
        /// <summary>
        /// Shared by all calls to NewSimulation; each call stops the previous timer before making a
        /// new one, so only the latest one runs.
        /// </summary>
        static Timer closer;

        /// <summary>
        /// Starts a new simulation the way Simulation > New does. The briefing is dismissed as the
        /// player would; a message box is closed and its text kept, so a failure ends the test
        /// instead of hanging it.
        /// </summary>
        static Sim NewSimulation(DateTime start, List<string> messages, List<string> scenarios = null)
        {
            var main = new Main();
            Settings.Default.ShowSettingsBeforeSim = false;
            Settings.Default.StartDateTime = start;
            Settings.Default.DelaysUsed = false;
            Settings.Default.ExtraTrains = 0;
            Settings.Default.Irregularities = 0;
            Settings.Default.EngineeringWorks = 0;
            Settings.Default.SwitchGreasing = 0;
            // The scenarios ship beside the program, and so beside the tests.
            Settings.Default.ScenarioPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scenarios");
            IntPtr handle = main.Handle;

            if (closer != null)
                closer.Stop();
            // A Windows Forms timer ticks on the UI thread whenever messages are pumped, and a
            // modal dialog's loop pumps them. So this timer fires while InitNew is blocked in
            // ShowDialog and can close that dialog.
            closer = new Timer { Interval = 200 };
            closer.Tick += (s, e) =>
            {
                // OpenForms is copied first because closing a form removes it from the collection
                // during the loop.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (form is Signals_Basic.Forms.LoadScenario && scenarios != null)
                    {
                        // The player starts the first scenario listed, or closes an empty list.
                        var list = (ListBox)form.Controls.Find("scenarioBox", true)[0];
                        scenarios.AddRange(list.Items.Cast<SimpleSignals.Simulation.Scenario>().Select(sc => sc.Description));
                        if (scenarios.Count > 0)
                            ((Button)form.Controls.Find("startButton", true)[0]).PerformClick();
                        else
                            form.Close();
                        continue;
                    }
                    // The message box's caption and all its private string fields are kept as one
                    // entry, such as "Caption: text1 text2", so the assertion below can show what
                    // went wrong.
                    if (form.GetType().Name == "MessageBoxForm")
                        messages.Add(form.Text + ": " + string.Join(" ", form.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                            .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(form))));
                    // Closing any modal form, the briefing included, returns control from its
                    // ShowDialog to the code that opened it.
                    if (form.Modal)
                        form.Close();
                }
            };
            closer.Start();
            // A false result fails the test with every captured message box text, joined by
            // semicolons.
            Assert.True(main.InitNew(scenarios != null), string.Join("; ", messages));
            return (Sim)typeof(Main).GetField("sim", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
        }

        /// <summary>
        /// Runs the simulation clock tick by tick, as its timer would, until the condition holds.
        /// </summary>
        static bool RunUntil(Sim sim, Func<bool> condition, TimeSpan limit)
        {
            // The limit is counted in simulation time: started at 06:05 with a two-minute limit,
            // the loop stops at 06:07 at the latest.
            MethodInfo tick = sim.timer.GetType().GetMethod("timer_Tick", BindingFlags.NonPublic | BindingFlags.Instance);
            DateTime end = sim.timer.Now + limit;
            while (!condition() && sim.timer.Now < end)
            {
                tick.Invoke(sim.timer, new object[] { null, EventArgs.Empty });
                Application.DoEvents();
            }
            // The condition is checked once more, so a timeout gives false to the caller's
            // assertion instead of throwing.
            return condition();
        }

        static void Click(Sim sim, int x, int y)
        {
            // Both events carry one left click at the point moved 4 pixels right and down, sent as
            // a press and then a release.
            var e = new MouseEventArgs(MouseButtons.Left, 1, x + 4, y + 4, 0);
            sim.TriggerMouseDown(null, e);
            sim.TriggerMouseUp(null, e);
        }

        [Fact]
        public void NewLoadsTheAreaAndTheClockRuns()
        {
            var messages = new List<string>();
            Sim sim = NewSimulation(new DateTime(2027, 3, 1, 6, 5, 0), messages);
            try
            {
                Assert.Empty(messages);
                Assert.Equal(7, sim.signals.Count);
                Assert.Equal(2, sim.switches.Count);
                Assert.NotNull(sim.TrackByDescription("SPAWN_WEST_1"));
                Assert.NotNull(sim.panel.MdiParent);
                Assert.False(sim.timer.Paused);
                Assert.NotNull(sim.schedule.Find("1001"));
                Assert.True(RunUntil(sim, () => sim.timer.Now >= new DateTime(2027, 3, 1, 6, 6, 0), TimeSpan.FromMinutes(2)));
            }
            finally
            {
                sim.Pause();
            }
        }

        [Fact]
        public void RunScenarioListsTheShippedScenarioAndStartsIt()
        {
            var messages = new List<string>();
            var scenarios = new List<string>();
            Sim sim = NewSimulation(DateTime.Now, messages, scenarios);
            try
            {
                Assert.Equal(new[] { "Zenlalix morning" }, scenarios);
                // DateTime.Now is passed, yet the start time is the scenario's 06:00, so a chosen
                // scenario sets its own start.
                Assert.Equal(new DateTime(2027, 3, 1, 6, 0, 0), sim.timer.StartTime);
                Assert.NotNull(sim.schedule.Find("1901"));
                Assert.NotNull(sim.schedule.Find("1001"));
                Assert.Empty(messages);
            }
            finally
            {
                sim.Pause();
            }
        }

        [Fact]
        public void ASignalButtonAndEndButtonSetTheRouteAndTheTrainStopsAtItsPlatform()
        {
            var messages = new List<string>();
            Sim sim = NewSimulation(new DateTime(2027, 3, 1, 6, 8, 0), messages);
            try
            {
                // 1001 enters on SPAWN_WEST_1 at 06:10 and runs through the west block to signal A1.
                Func<SimpleSignals.Vehicles.Consist> train = () => sim.consistList.ToArray().FirstOrDefault(c => c.ID == "1001");
                // The train is looked up afresh on each check because it only appears once it
                // enters; the limit allows four simulated minutes from 06:08.
                Assert.True(RunUntil(sim, () => train() != null, TimeSpan.FromMinutes(4)));
                Assert.Equal("SPAWN_WEST_1", train().On.Last.Description);
                // The train must come to a halt with TW as the last track of its On list before
                // any route is set.
                Assert.True(RunUntil(sim, () => train().On.Last.Description == "TW" && train().Speed == 0, TimeSpan.FromMinutes(10)));

                var a1 = sim.SignalByName("A1");
                // Clicking the signal and then the end button sets the route; A1 must show Proceed
                // within 30 simulated seconds.
                Click(sim, a1.Location.X, a1.Location.Y);
                Click(sim, 370, 60); // end button "P1 East"
                Assert.True(RunUntil(sim, () => a1.SignalAspect == SimpleSignals.Signal.VisualAspect.Proceed, TimeSpan.FromSeconds(30)));

                // The failure message gives the last track, the speed and the clock time, to show
                // where the train stopped instead.
                Assert.True(RunUntil(sim, () => train().On.Last.Description == "P1" && train().Speed == 0, TimeSpan.FromMinutes(5)), train().On.Last.Description + " " + train().Speed + " " + sim.timer.Now);
                Assert.Equal(SimpleSignals.Signal.VisualAspect.Normal, a1.SignalAspect);
                Assert.Empty(messages);
            }
            finally
            {
                sim.Pause();
            }
        }
    }
}
