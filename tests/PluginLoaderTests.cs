/*
 * Builds a Sim by hand with empty layout lists and a Log, then loads the logging plugin by name.
 * It checks that the plugin writes one line for a salary update while connected and none after
 * Disconnect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Signals_Basic;
using Signals_Basic.Properties;
using Signals_Basic.SettingsAlt;
using SimpleSignals;
using SimpleSignals.Comm;
using SimpleSignals.GamePlay;
using SimpleSignals.Infrastructure;
using SimpleSignals.Interlocking;
using SimpleSignals.Plugins;
using SimpleSignals.Simulation;
using SimpleSignals.UI.Buttons;
using SimpleSignals.Vehicles;
using Xunit;

namespace Tests
{
    public class PluginLoaderTests
    {
        [Fact]
        public void LoggingPluginWritesTheSimulationLogWithItsTime()
        {
            // A simulation with an empty layout: enough for its Log to hook up to every part.
            DateTime start = new DateTime(1965, 7, 14, 7, 0, 0);
            Sim sim = new Sim(new Form(), Zenlalix.ResourceManager, NX_Zenlalix.ResourceManager, start, null);
            sim.Settings = new SettingsOverride(Settings.Default);
            sim.signals = new List<Signal>();
            sim.switches = new List<Switch>();
            sim.tracks = new List<Track>();
            sim.endbuttons = new List<EndButton>();
            sim.switchKeys = new List<SwitchKey>();
            sim.announcebuttons = new List<AnnounceButton>();
            sim.spawnStacks = new List<SpawnStack>();
            sim.routeList = new RouteList(sim);
            sim.consistList = new ConsistList(sim);
            // The CommSystem is not kept here, yet the finally block reaches it through
            // sim.commSystem, so its constructor attaches it to the simulation.
            new CommSystem(sim);
            sim.Log = new Log(sim);
            string path = Path.GetTempFileName();
            try
            {
                // As Main does after a load, and at the end of the simulation.
                PluginLoader logging = new PluginLoader("simlogging", "LoggingPlugin");
                // Connect attaches the plugin to this simulation, and its output goes to the
                // temporary file.
                logging.Connect(sim, path);
                sim.salary.Update(Salary.SalaryValues.RouteSet);
                logging.Disconnect();
                // This update comes after Disconnect, so Assert.Single below proves it was not
                // written.
                sim.salary.Update(Salary.SalaryValues.RouteSet);

                string[] lines = File.ReadAllLines(path);
                Assert.Single(lines);
                // The line starts with the simulation time in yyyy-MM-dd HH:mm:ss form and ends
                // with the salary value's name.
                Assert.StartsWith("1965-07-14 07:00:00 FI +", lines[0]);
                Assert.EndsWith(" RouteSet", lines[0]);
            }
            finally
            {
                // Unload runs in finally so the comm system is unloaded even when an assertion
                // fails.
                sim.commSystem.Unload();
                File.Delete(path);
            }
        }
    }
}
