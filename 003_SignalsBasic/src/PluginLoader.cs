namespace Signals_Basic
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using SimpleSignals.Plugins;
    using SimpleSignals.Simulation;

    /// <summary>
    /// The program's plug-in host. It loads the assemblies in a folder beside the program, creates
    /// each class there that implements IPlugin and has the given type name, registers it, and
    /// passes Connect and Disconnect on to every registered plug-in. A missing folder gives a host
    /// without plug-ins.
    /// </summary>
    public class PluginLoader : IPluginHost
    {
        private readonly List<IPlugin> plugins = new List<IPlugin>();

        public PluginLoader(string folder, string typeName)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder);
            if (!Directory.Exists(dir))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(dir, "*.dll"))
            {
                foreach (Type type in Assembly.LoadFrom(file).GetTypes())
                {
                    if (type.Name == typeName && type.IsClass && !type.IsAbstract && typeof(IPlugin).IsAssignableFrom(type))
                    {
                        IPlugin plugin = (IPlugin)Activator.CreateInstance(type);
                        plugin.Host = this;
                        this.Register(plugin);
                    }
                }
            }
        }

        public bool Register(IPlugin ipi)
        {
            if (ipi == null || this.plugins.Contains(ipi))
            {
                return false;
            }
            this.plugins.Add(ipi);
            return true;
        }

        public void Connect(Sim simulation, string path)
        {
            foreach (IPlugin plugin in this.plugins)
            {
                plugin.Connect(simulation, path);
            }
        }

        public void Disconnect()
        {
            foreach (IPlugin plugin in this.plugins)
            {
                plugin.Disconnect();
            }
        }
    }
}
