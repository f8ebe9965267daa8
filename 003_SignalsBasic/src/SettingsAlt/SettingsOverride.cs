/*
 * Holds settings as a dictionary keyed by upper-cased names. The constructor fills it from a
 * Settings object's public property values. Merge and Load then overwrite or add entries from a
 * hashtable or from the public fields of a loaded settingsData object. The static Save copies
 * dictionary values back onto matching Settings properties and persists them. Because keys are
 * upper-cased, "volume" and "Volume" share the key "VOLUME".
 */
namespace Signals_Basic.SettingsAlt
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using Signals_Basic.Properties;
	using SimpleSignals.Serialization;

	class SettingsOverride : System.Collections.Generic.Dictionary<string, object>
	{
		#region public constructors and methods

		/// <summary>
		/// Creates a new override with all the values from the 
		/// given settings. Needed for property tracking.
		/// </summary>
		public SettingsOverride(Settings settings)
		{
			Type type = settings.GetType();
			PropertyInfo[] properties = type.GetProperties();
			foreach (PropertyInfo p in properties)
			{
				string id = p.Name;
				try
				{
					object value = p.GetValue(settings, null);
					// If a property getter throws, the key is still recorded with a null value.
					this.Add(id.ToUpperInvariant(), value);
				}
				catch
				{
					this.Add(id.ToUpperInvariant(), null);
				}
			}
		}

		/// <summary>
		/// This indexer hides the base indexer and has only a getter. Callers using this type can
		/// read values case-insensitively but cannot assign through it, and a missing key throws.
		/// </summary>
		public new object this[string id]
		{
			get
			{
				return base[id.ToUpperInvariant()];
			}
		}

		internal void Merge(System.Collections.Hashtable hashtable)
		{
			foreach (object key in hashtable.Keys)
			{
				// Each key must be a string, otherwise the cast throws and the merge stops partway
				// through.
				string id = (string)key;
				id = id.ToUpperInvariant();
				if (this.ContainsKey(id))
				{
					base[id] = hashtable[key];
				}
				else
				{
					this.Add(id, hashtable[key]);
				}
			}
		}

		internal void Load(SimLoadSave currentLoadSave)
		{
			Type type = currentLoadSave.settingsData.GetType();
			FieldInfo[] fields = type.GetFields();
			// Load reads public fields, not properties, and always overwrites existing entries.
			foreach (FieldInfo p in fields)
			{
				string id = p.Name;
				try
				{
					object value = p.GetValue(currentLoadSave.settingsData);
					if (!this.ContainsKey(id.ToUpperInvariant()))
					{
						this.Add(id.ToUpperInvariant(), value);
					}
					else
					{
						base[id.ToUpperInvariant()] = value;
					}
				}
				catch
				{
					if (!this.ContainsKey(id.ToUpperInvariant()))
					{
						this.Add(id.ToUpperInvariant(), null);
					}
					else
					{
						base[id.ToUpperInvariant()] = null;
					}
				}
			}
		}

		internal static void Save(Dictionary<string, object> dictionary, Settings settings)
		{
			Type type = settings.GetType();
			PropertyInfo[] properties = type.GetProperties();
			foreach (PropertyInfo p in properties)
			{
				string id = p.Name.ToUpper();
				try
				{
					// Reading the property first acts as a probe. If the getter throws, the catch
					// path assigns the value even when it is null, and any failure there is
					// ignored.
					p.GetValue(settings, null);
					if ((dictionary.ContainsKey(id)) && (dictionary[id] != null))
					{
						p.SetValue(settings, dictionary[id], null);
					}
				}
				catch
				{
					try
					{
						if (dictionary.ContainsKey(id))
						{
							p.SetValue(settings, dictionary[id], null);
						}
					}
					catch { }

				}
			}
			// Persists all assigned properties in one call at the end.
			settings.Save();
		}

		#endregion
	}
}
