namespace Signals_Basic
{
    using System;
    using System.ComponentModel;
    using System.Configuration;
    using System.IO;
    using System.Xml.Linq;
    using Signals_Basic.Properties;

    /// <summary>
    /// Keeps the settings between runs in settings.xml beside the program, because Main resets
    /// Settings.Default at every start. Creating one restores the values last saved; Save writes
    /// the current values of every setting.
    /// </summary>
    public class SettingsSaver
    {
        private readonly string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.xml");

        public SettingsSaver()
        {
            if (!File.Exists(path))
            {
                return;
            }
            foreach (XElement setting in XDocument.Load(path).Root.Elements("Setting"))
            {
                SettingsProperty property = Settings.Default.Properties[(string)setting.Attribute("name")];
                if (property != null)
                {
                    Settings.Default[property.Name] = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(setting.Value);
                }
            }
        }

        public void Save()
        {
            XElement root = new XElement("Settings");
            foreach (SettingsProperty property in Settings.Default.Properties)
            {
                string value = TypeDescriptor.GetConverter(property.PropertyType).ConvertToInvariantString(Settings.Default[property.Name]);
                root.Add(new XElement("Setting", new XAttribute("name", property.Name), value));
            }
            root.Save(path);
            Settings.Default.Save();
        }
    }
}
