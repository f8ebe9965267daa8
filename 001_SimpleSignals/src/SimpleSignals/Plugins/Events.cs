using System;
using System.Linq;

using SimpleSignals.Simulation;

namespace SimpleSignals.Plugins
{
    public delegate void LogEvent(DateTime time, string logText);

    /// <summary>
    /// A plugin sets Name and Host, then is connected to a running Sim and a path, and is
    /// disconnected when done.
    /// </summary>
    public interface IPlugin
    {

        string Name { get; set;}

        IPluginHost Host { get; set;}


        //@R ip_send: Connects the device to the simulator
        void Connect(Sim simulation, string path);

        //@R ip_send: Disconnects the device from the simulator
        void Disconnect();

    }

    #region Plugin interfaces
    /// <summary>
    /// The host registers plugins and passes Connect and Disconnect to them; Register returns
    /// whether registration succeeded.
    /// </summary>
    public interface IPluginHost
    {
        //@R ip_send: Registers an IPlugin to the host 
        bool Register(IPlugin ipi);

        //@R ip_send: Connects the IPlugin to the simulator
        void Connect(Sim simulation, string path);

        //@R ip_send: Disconnects the IPlugin from the simulator
        void Disconnect();
    }
    #endregion

}
