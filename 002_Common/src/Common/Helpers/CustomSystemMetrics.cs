/*
 * Returns the name of the default browser stored in the local-machine registry, or "???" when the
 * StartMenuInternet key, its default value or the named client key gives nothing.
 */
namespace Common.Helpers {
    using Microsoft.Win32;

    public class CustomSystemMetrics {
        private const string REGISTRY_BROWSER_PATH = "Software\\Clients\\StartMenuInternet\\";
        private const string HKEY_LOCAL_MACHINE = "HKEY_LOCAL_MACHINE\\";
        public const string UNKNOWN = "???";
        
		public static string GetDefaultBrowser() {
			bool ok = true;
			using (RegistryKey baseKey = Registry.LocalMachine.OpenSubKey(REGISTRY_BROWSER_PATH)) {
				if (baseKey == null) {
					ok = false;
				}
			}
			if (ok) {
				// The default ("") value of StartMenuInternet names a client subkey; the next read
				// takes that subkey's own default value as the browser name.
				string key = Registry.GetValue(HKEY_LOCAL_MACHINE + REGISTRY_BROWSER_PATH, "", "").ToString();
				if (!string.IsNullOrEmpty(key)) {
					return Registry.GetValue(HKEY_LOCAL_MACHINE + REGISTRY_BROWSER_PATH + key, "", UNKNOWN).ToString();
				}
				else {
					return UNKNOWN;
				}
			} else {
				return UNKNOWN;
			}
		}
    }
}
