/*
 * Saves four settings of different types through SettingsSaver, resets them to their defaults, and
 * checks that a new SettingsSaver reads them back.
 */
using System;
using System.Drawing;
using System.IO;
using Signals_Basic;
using Signals_Basic.Properties;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SavedSettingsSurviveTheResetAtStart()
        {
            try
            {
                Settings.Default.Volume = 33;
                Settings.Default.MainFormLocation = new Point(5, 6);
                Settings.Default.StartDateTime = new DateTime(1966, 1, 2, 3, 4, 0);
                Settings.Default.MagnifierMagnification = 1.5;
                new SettingsSaver().Save();

                // Main resets the settings at every start, then restores them through a new SettingsSaver.
                Settings.Default.Reset();
                // Reset brings back the default of 75, so the values below must come from the
                // saved file.
                Assert.Equal(75, Settings.Default.Volume);
                // Constructing the saver alone restores the values; no method is called on it.
                new SettingsSaver();

                Assert.Equal(33, Settings.Default.Volume);
                Assert.Equal(new Point(5, 6), Settings.Default.MainFormLocation);
                Assert.Equal(new DateTime(1966, 1, 2, 3, 4, 0), Settings.Default.StartDateTime);
                Assert.Equal(1.5, Settings.Default.MagnifierMagnification);
            }
            finally
            {
                // Deleting settings.xml and resetting keeps later tests on the defaults.
                File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.xml"));
                Settings.Default.Reset();
            }
        }
    }
}
