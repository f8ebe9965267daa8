namespace Signals_Basic.Plugins
{
    using System;
    using System.Globalization;
    using System.IO;
    using SimpleSignals.Plugins;
    using SimpleSignals.Simulation;

    /// <summary>
    /// Writes the session log: once connected, every line that the simulation's Log raises goes to
    /// the file at the given path, one line each, led by the simulation time
    /// ("yyyy-MM-dd HH:mm:ss SP [desc]"). Disconnect closes the file.
    /// </summary>
    public class LoggingPlugin : IPlugin
    {
        private Log log;
        private StreamWriter writer;

        public LoggingPlugin()
        {
            this.Name = "LoggingPlugin";
        }

        public string Name { get; set; }

        public IPluginHost Host { get; set; }

        public void Connect(Sim simulation, string path)
        {
            this.Disconnect();
            this.writer = new StreamWriter(path, true);
            this.log = simulation.Log;
            this.log.onLogEvent += this.log_onLogEvent;
        }

        public void Disconnect()
        {
            if (this.log != null)
            {
                this.log.onLogEvent -= this.log_onLogEvent;
                this.log = null;
            }
            if (this.writer != null)
            {
                this.writer.Close();
                this.writer = null;
            }
        }

        private void log_onLogEvent(DateTime time, string logText)
        {
            this.writer.WriteLine(time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " " + logText);
            this.writer.Flush();
        }
    }
}
