/*
 * Builds the simulation's vehicles, consists, platforms, panel, XML lookup trees, switch keys and
 * switches from a database reader and two resource managers, then links signals to other signals
 * and tracks. Order matters: LoadVehicleTemplates must fill vehicleTemplates before LoadVehicles
 * or LoadTemplateVehicles look vehicles up by VehicleID, and tracks must already exist for
 * LoadPlatforms and LoadPermissiveTracksToSignals to find them by description. CreateTrees must
 * run before CreateSwitchKeys and CreateSwitches, which read soundTree, switchKeyTree and
 * switchTree, and CreatePanel must run before CreateSwitchKeys so each key gets a panel. Both key
 * and switch creation add clickable rectangles to the shared hitpoints map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Data.OleDb;
using System.Resources;
using Common;
using Common.Helpers;
using Common.Parsing;
using Common.Debug;
using SimpleSignals;
using SimpleSignals.TimeTable;
using SimpleSignals.UI;
using SimpleSignals.UI.Buttons;
using SimpleSignals.Vehicles;
using System.Drawing;
using System.Linq;
using System.Diagnostics;

namespace SimpleSignals.Simulation {
	public partial class Sim {
		/// <summary>
		/// Reads every Consists row into a flat list, then groups the rows by TimeTableID into one
		/// RollingStockList per ID in rollingStockLists. Each vehicle is a new RollingStock made
		/// from the vehicleTemplates entry for its VehicleID, so an unknown VehicleID makes the
		/// dictionary indexer throw KeyNotFoundException.
		/// </summary>
		private void LoadVehicles(DBXFer transfer) {
			// First, build the Rolling stock dictionary.
			this.rollingStockLists = new Dictionary<int, RollingStockList>();
			// Do the command and grab all the result rows.
			OleDbDataReader reader = transfer.Command("SELECT * FROM Consists");
			// Rows are only collected here, in read order; grouping waits until the reader has
			// been read to its end.
			List<RollingStockListStruct> unordered = new List<RollingStockListStruct>();
			while (reader.Read()) {
				RollingStockListStruct entry = default(RollingStockListStruct);
				// Error check
				try {
					// Columns are found by name with GetOrdinal, so their order in the table does
					// not matter; a missing column makes GetOrdinal throw, and the catch turns
					// that into a TimeTableException.
					if (!reader.IsDBNull(reader.GetOrdinal("TimeTableID"))) {
						entry.ID = reader.GetInt32(reader.GetOrdinal("TimeTableID"));
					}
					else { throw new TimeTableException("Field 'TimeTableID' cannot have a null value.", TimeTableException.Type.MissingData); }
				}
				catch {
					throw new TimeTableException("Field 'TimeTableID' not found in table 'Consists'", TimeTableException.Type.MissingField);
				}
				try {
					if (!reader.IsDBNull(reader.GetOrdinal("VehicleID"))) {
						entry.VehicleID = reader.GetInt32(reader.GetOrdinal("VehicleID"));
					}
					else { throw new TimeTableException("Field 'VehicleID' cannot have a null value.", TimeTableException.Type.MissingData); }
				}
				catch {
					throw new TimeTableException("Field 'VehicleID' not found in table 'Consists'", TimeTableException.Type.MissingField);
				}
				try {
					if (!reader.IsDBNull(reader.GetOrdinal("Loaded"))) {
						entry.Loaded = reader.GetBoolean(reader.GetOrdinal("Loaded"));
					}
					else { throw new TimeTableException("Field 'Loaded' cannot have a null value.", TimeTableException.Type.MissingData); }
				}
				catch {
					throw new TimeTableException("Field 'Loaded' not found in table 'Consists'", TimeTableException.Type.MissingField);
				}
				// Each row is added only after all three fields have been read without an
				// exception.
				unordered.Add(entry);
			}
			// Go on linking rows to new rolling stock lists.
			for (int i = 0; i < unordered.Count; i++) {
				RollingStockListStruct RLSS = unordered[i];
				if (!rollingStockLists.ContainsKey(RLSS.ID)) {
					RollingStockList RSL = new RollingStockList();
					for (int n = 0; n < unordered.Count; n++) {
						if (unordered[n].ID == RLSS.ID) {
							// The vehicle is built from the template and then its Loaded flag is
							// set from this row, so the same template can appear loaded in one
							// consist and empty in another.
							RollingStock vehicle = new RollingStock(vehicleTemplates[unordered[n].VehicleID]);
							vehicle.Loaded = unordered[n].Loaded;
							RSL.Add(vehicle);
						}
					}
					rollingStockLists.Add(RLSS.ID, RSL);
				}
			}
		}

		/// <summary>
		/// Works like LoadVehicles, but reads ConsistTemplates, groups rows by TemplateID and fills
		/// consistTemplates; it also depends on vehicleTemplates already being loaded.
		/// </summary>
		private void LoadTemplateVehicles(DBXFer transfer) {
			// First, build the Rolling stock dictionary.
			this.consistTemplates = new Dictionary<int, RollingStockList>();
			// Do the command and grab all the result rows.
			OleDbDataReader reader = transfer.Command("SELECT * FROM ConsistTemplates");
			List<RollingStockListStruct> unordered = new List<RollingStockListStruct>();
			while (reader.Read()) {
				RollingStockListStruct entry = default(RollingStockListStruct);
				// Error check
				try {
					// TemplateID takes the place that TimeTableID has in the Consists table.
					if (!reader.IsDBNull(reader.GetOrdinal("TemplateID"))) {
						entry.ID = reader.GetInt32(reader.GetOrdinal("TemplateID"));
					}
					else { throw new TimeTableException("Field 'TemplateID' cannot have a null value.", TimeTableException.Type.MissingData); }
				}
				catch {
					throw new TimeTableException("Field 'TimeTableID' not found in table 'Consists'", TimeTableException.Type.MissingField);
				}
				try {
					if (!reader.IsDBNull(reader.GetOrdinal("VehicleID"))) {
						entry.VehicleID = reader.GetInt32(reader.GetOrdinal("VehicleID"));
					}
					else { throw new TimeTableException("Field 'VehicleID' cannot have a null value.", TimeTableException.Type.MissingData); }
				}
				catch {
					throw new TimeTableException("Field 'VehicleID' not found in table 'Consists'", TimeTableException.Type.MissingField);
				}
				try {
					if (!reader.IsDBNull(reader.GetOrdinal("Loaded"))) {
						entry.Loaded = reader.GetBoolean(reader.GetOrdinal("Loaded"));
					}
					else { throw new TimeTableException("Field 'Loaded' cannot have a null value.", TimeTableException.Type.MissingData); }
				}
				catch {
					throw new TimeTableException("Field 'Loaded' not found in table 'Consists'", TimeTableException.Type.MissingField);
				}
				unordered.Add(entry);
			}
			// Go on linking rows to new rolling stock lists.
			for (int i = 0; i < unordered.Count; i++) {
				RollingStockListStruct RLSS = unordered[i];
				if (!consistTemplates.ContainsKey(RLSS.ID)) {
					RollingStockList RSL = new RollingStockList();
					for (int n = 0; n < unordered.Count; n++) {
						if (unordered[n].ID == RLSS.ID) {
							RollingStock vehicle = new RollingStock(vehicleTemplates[unordered[n].VehicleID]);
							vehicle.Loaded = unordered[n].Loaded;
							RSL.Add(vehicle);
						}
					}
					consistTemplates.Add(RLSS.ID, RSL);
				}
			}
		}

		/// <summary>
		/// Turns each Vehicles row into one RollingStock template keyed by VehicleID in
		/// vehicleTemplates. Every column is required and must be non-null, except VehiclePower,
		/// which is read only for vehicles with traction.
		/// </summary>
		private void LoadVehicleTemplates(DBXFer transfer) {
			// First, create the template RollingStock dictionary.
			this.vehicleTemplates = new Dictionary<int, RollingStock>();
			// Do the command and grab all the result rows.
			OleDbDataReader reader = transfer.Command("SELECT * FROM Vehicles");
			while (reader.Read()) {
				RollingStock entry = new RollingStock();
				// Declare id. We need this to bind the template to the key.
				int id = -1;
				// The fields are found by name, so they may appear in any order in the database.
				#region Field parsers
				try {
					if (!reader.IsDBNull(reader.GetOrdinal("VehicleID"))) {
						id = reader.GetInt32(reader.GetOrdinal("VehicleID"));
					}
					else {
						throw new TimeTableException("Field 'VehicleID' cannot have a null value.", TimeTableException.Type.MissingData);
					}
				}
				catch {
					throw new TimeTableException("Field 'VehicleID' not found in table 'Vehicles'", TimeTableException.Type.MissingField);
				}
				try {
					if (!reader.IsDBNull(reader.GetOrdinal("VehicleDescription"))) {
						entry.Description = reader.GetString(reader.GetOrdinal("VehicleDescription"));
					}
					else {
						throw new TimeTableException("Field 'VehicleDescription' cannot have a null value.", TimeTableException.Type.MissingData);
					}
				}
				catch {
					throw new TimeTableException("Field 'VehicleDescription' not found in table 'Vehicles'", TimeTableException.Type.MissingField);
				}
				try {
					if (!reader.IsDBNull(reader.GetOrdinal("VehicleLength"))) {
						entry.Length = reader.GetInt32(reader.GetOrdinal("VehicleLength"));
					}
					else {
						throw new TimeTableException("Field 'VehicleLength' cannot have a null value.", TimeTableException.Type.MissingData);
					}
				}
				catch {
					throw new TimeTableException("Field 'VehicleLength' not found in table 'Vehicles'", TimeTableException.Type.MissingField);
				}
				try {
					if (!reader.IsDBNull(reader.GetOrdinal("VehicleMaxSpeed"))) {
						entry.MaximumSpeed = reader.GetInt32(reader.GetOrdinal("VehicleMaxSpeed"));
					}
					else {
						throw new TimeTableException("Field 'VehicleMaxSpeed' cannot have a null value.", TimeTableException.Type.MissingData);
					}
				}
				catch {
					throw new TimeTableException("Field 'VehicleMaxSpeed' not found in table 'Vehicles'", TimeTableException.Type.MissingField);
				}
				try {
					if (!reader.IsDBNull(reader.GetOrdinal("VehicleCanCarryPassenger"))) {
						entry.PassengerCar = reader.GetBoolean(reader.GetOrdinal("VehicleCanCarryPassenger"));
					}
					else {
						throw new TimeTableException("Field 'VehicleCanCarryPassenger' cannot have a null value.", TimeTableException.Type.MissingData);
					}
				}
				catch {
					throw new TimeTableException("Field 'VehicleCanCarryPassenger' not found in table 'Vehicles'", TimeTableException.Type.MissingField);
				}
				try {
					if (!reader.IsDBNull(reader.GetOrdinal("VehicleWeightUnloaded"))) {
						entry.WeightUnloaded = reader.GetInt32(reader.GetOrdinal("VehicleWeightUnloaded"));
					}
					else {
						throw new TimeTableException("Field 'VehicleWeightUnloaded' cannot have a null value.", TimeTableException.Type.MissingData);
					}
				}
				catch {
					throw new TimeTableException("Field 'VehicleWeightUnloaded' not found in table 'Vehicles'", TimeTableException.Type.MissingField);
				}
				try {
					if (!reader.IsDBNull(reader.GetOrdinal("VehicleWeightLoaded"))) {
						entry.WeightLoaded = reader.GetInt32(reader.GetOrdinal("VehicleWeightLoaded"));
					}
					else {
						throw new TimeTableException("Field 'VehicleWeightLoaded' cannot have a null value.", TimeTableException.Type.MissingData);
					}
				}
				catch {
					throw new TimeTableException("Field 'VehicleWeightLoaded' not found in table 'Vehicles'", TimeTableException.Type.MissingField);
				}
				try {
					if (!reader.IsDBNull(reader.GetOrdinal("VehicleHasTraction"))) {
						entry.HasTraction = reader.GetBoolean(reader.GetOrdinal("VehicleHasTraction"));
					}
					else {
						throw new TimeTableException("Field 'VehicleHasTraction' cannot have a null value.", TimeTableException.Type.MissingData);
					}
				}
				catch {
					throw new TimeTableException("Field 'VehicleHasTraction' not found in table 'Vehicles'", TimeTableException.Type.MissingField);
				}
				// VehicleHasTraction has to be parsed before this point, since it decides whether
				// VehiclePower is read at all; for vehicles without traction Power keeps the value
				// the RollingStock constructor gave it.
				if (entry.HasTraction) {   // Check, so we can throw an exception.
					try {
						if (!reader.IsDBNull(reader.GetOrdinal("VehiclePower"))) {
							entry.Power = reader.GetInt32(reader.GetOrdinal("VehiclePower"));
						}
						else {
							throw new TimeTableException("Field 'VehiclePower' cannot have a null value if vehicle has traction.", TimeTableException.Type.MissingData);
						}
					}
					catch {
						throw new TimeTableException("Field 'VehiclePower' not found in table 'Vehicles'", TimeTableException.Type.MissingField);
					}
				}
				try {
					if (!reader.IsDBNull(reader.GetOrdinal("VehicleCoupleType"))) {
						// Integers 0 to 4 map to the five named coupler types; any other value,
						// for example 7 or -1, gives NoCoupler instead of an error.
						int t = reader.GetInt32(reader.GetOrdinal("VehicleCoupleType"));
						switch (t) {
							case 0:
								entry.Coupler = RollingStock.CouplerType.General;
								break;
							case 1:
								entry.Coupler = RollingStock.CouplerType.UIC;
								break;
							case 2:
								entry.Coupler = RollingStock.CouplerType.AutomaticHigh;
								break;
							case 3:
								entry.Coupler = RollingStock.CouplerType.AutomaticLow;
								break;
							case 4:
								entry.Coupler = RollingStock.CouplerType.AutomaticDB;
								break;
							default:
								entry.Coupler = RollingStock.CouplerType.NoCoupler;
								break;
						}
					}
					else {
						throw new TimeTableException("Field 'VehicleCoupleType' cannot have a null value.", TimeTableException.Type.MissingData);
					}
				}
				catch {
					throw new TimeTableException("Field 'VehicleCoupleType' not found in table 'Vehicles'", TimeTableException.Type.MissingField);
				}
				try {
					if (!reader.IsDBNull(reader.GetOrdinal("VehicleHasPantoGraph"))) {
						entry.HasPantograph = reader.GetBoolean(reader.GetOrdinal("VehicleHasPantoGraph"));
					}
					else {
						throw new TimeTableException("Field 'VehicleHasPantoGraph' cannot have a null value.", TimeTableException.Type.MissingData);
					}
				}
				catch {
					throw new TimeTableException("Field 'VehicleHasPantoGraph' not found in table 'Vehicles'", TimeTableException.Type.MissingField);
				}
				try {
					if (!reader.IsDBNull(reader.GetOrdinal("VehicleIsSteamLoco"))) {
						entry.IsSteamLoco = reader.GetBoolean(reader.GetOrdinal("VehicleIsSteamLoco"));
					}
					else {
						throw new TimeTableException("Field 'VehicleIsSteamLoco' cannot have a null value.", TimeTableException.Type.MissingData);
					}
				}
				catch {
					throw new TimeTableException("Field 'VehicleIsSteamLoco' not found in table 'Vehicles'", TimeTableException.Type.MissingField);
				}
				#endregion
				// Add template to the dictionary.
				vehicleTemplates.Add(id, entry);
			}
		}
		/// <summary>
		/// Loads the timetable bundled in rmPanel by writing its bytes to a temporary file and
		/// handing that path to LoadTimeTableFromDisk. timeTableFileName is set to the internal
		/// name rather than the temporary path.
		/// </summary>
		private void LoadTimeTableFromResource(Scenario scenario) {
			byte[] timeTableScenarioBytes =
				(byte[])this.rmPanel.GetObject(RESOURCETIMETABLE);
			this.timeTableFileName = Sim.INTERNAL_TIMETABLE_FILENAME;

			MemoryStream mS = new MemoryStream(timeTableScenarioBytes);
			// The temporary path is passed through ForDeletion before use.
			string fileOnDisk = ForDeletion(TempFile.WriteFile(mS));

			this.LoadTimeTableFromDisk(fileOnDisk, scenario);
			mS.Dispose();
		}
		/// <summary>
		/// Parses the "platforms" XML string from rmPanel. Each Location name is added to
		/// StationLocations, and within each track block, adjacent tracks with the same "public"
		/// number share one Platform. Station elements then fill StationTracks with the tracks each
		/// station lists.
		/// </summary>
		private void LoadPlatforms() {
			this.platforms = new List<Platform>();
			XmlDataDocument platformData = new XmlDataDocument();
			string s = this.rmPanel.GetString("platforms");
			platformData.LoadXml(s);

			foreach (XmlNode location in platformData.GetElementsByTagName("Location")) {
				this.StationLocations.Add(location.Attributes["name"].Value);
				// Check for track options.. left right..
				foreach (XmlNode trackblock in location.ChildNodes) {
					XmlNodeList trackblocktracks = trackblock.ChildNodes;
					// Reset for every track block, so the first track of a block always starts a
					// new platform as long as its public number is not -1. Example: public values
					// 1, 1, 2 give two platforms, the first with two tracks; values 1, 2, 1 give
					// three platforms, because only adjacent repeats are joined.
					int publictracknr = -1;
					Platform currentplatform = null;
					foreach (XmlNode track in trackblocktracks) {
						int p = System.Convert.ToInt32(track.Attributes["public"].Value);
						// Tracks must already be loaded, since they are looked up by their
						// description.
						Track current = this.TrackByDescription(track.Attributes["name"].Value);
						if (p != publictracknr) {
							// This is a different publictracknr, so start a new platform.
							publictracknr = p;
							PreferredPlatformStop prefstop = PreferredPlatformStop.Right;
							// "R" gives Right, "L" gives Left and any other value gives Middle;
							// the attribute itself must be present, because a missing attribute
							// makes the indexer return null and .Value throws.
							if (track.Attributes["preferredStop"].Value == "R") { prefstop = PreferredPlatformStop.Right; }
							else if (track.Attributes["preferredStop"].Value == "L") { prefstop = PreferredPlatformStop.Left; }
							else { prefstop = PreferredPlatformStop.Middle; }

							bool addTimeTableStop = false;
							XmlElement xmlelt = (XmlElement)track;
							// isTimeTableStop is optional: when absent the platform is not a
							// timetable stop, and when present it is trimmed and compared without
							// regard to case, so " TRUE " counts as true.
							if (xmlelt.HasAttribute("isTimeTableStop")) {
								addTimeTableStop = xmlelt.Attributes["isTimeTableStop"].Value.Trim().ToLower() == "true";
							}

							currentplatform = new Platform(
								location.Attributes["name"].Value,
								trackblock.Attributes["name"].Value,
								publictracknr,
								prefstop,
								System.Convert.ToInt32(track.Attributes["distanceFromSignalLeft"].Value),
								System.Convert.ToInt32(track.Attributes["distanceFromSignalRight"].Value),
								addTimeTableStop);

							this.platforms.Add(currentplatform);
						}
						// This one is the same as before, just add it to the list..

						current.Platform = currentplatform;
						currentplatform.ConstituentTracks.Add(current);
						// Writes this message only when a console exists and is in verbose mode.
						if (this.Console != null && this.console.Verbose) { Console.Write("Platform " + currentplatform.ToString() + " attached to track " + current.ToString() + ".", Common.Debug.Severity.Verbose); }
					}
				}
			}

			#region Station tracks
			// Station tracks are stored by station name; tracks that TrackByDescription cannot
			// find are left out, and a repeated station name makes Dictionary.Add throw.
			this.StationTracks = new Dictionary<string, List<Track>>();
			XmlNodeList stations = platformData.GetElementsByTagName("Station");
			foreach (XmlNode station in stations) {
				List<Track> tracks = new List<Track>();
				foreach (XmlNode xmlTrack in station.ChildNodes) {
					Track track = this.TrackByDescription(xmlTrack.Attributes["name"].Value);
					if (track != null) {
						tracks.Add(track);
					}
				}
				this.StationTracks.Add(station.Attributes["name"].Value, tracks);
			}
			#endregion
		}
		/// <summary>
		/// Creates the panel window hidden and gives it the "background" resource twice, once as
		/// the form's Image and once as panelBackground, each from its own GetObject call. The
		/// window is the primary screen's width minus 10 pixels wide and 600 pixels high.
		/// </summary>
		private void CreatePanel(Form Parent) {
			this.panel = new PanelForm(Parent, this.console);
			this.panel.Hide();
			this.panel.Image = (Image)this.rmPanel.GetObject("background");
			this.panelBackground = (Bitmap)this.rmPanel.GetObject("background");
			this.panel.Size = new Size(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - 10, 600);
			// The magnifier starts at the centre of the image, for example (1000, 400) for a 2000
			// by 800 image, and that point is also kept in defaultMagnifyCenter.
			this.MagnifyCenter = new Point(this.panel.Image.Width / 2, this.panel.Image.Height / 2);
			this.defaultMagnifyCenter = this.MagnifyCenter;

			// All mouse input on the panel canvas is sent to the Sim's handlers.
			this.panel.canvas.MouseDown += new System.Windows.Forms.MouseEventHandler(this.canvas_MouseDown);
			this.panel.canvas.MouseMove += new System.Windows.Forms.MouseEventHandler(this.canvas_MouseMove);
			this.panel.canvas.MouseUp += new System.Windows.Forms.MouseEventHandler(this.canvas_MouseUp);
			this.panel.canvas.MouseLeave += new System.EventHandler(this.canvas_MouseLeave);

			this.panel.Text = this.Loc.Get(44, "Panel");
		}
		/// <summary>
		/// Loads each named XML resource from rmSystem into its XMLTree field. The switch, switch
		/// key and sound trees filled here are read later by CreateSwitchKeys and CreateSwitches.
		/// </summary>
		private void CreateTrees() {
			if (this.debug && this.console != null) { this.console.Write("Building data trees...", Severity.Verbose); }
			LoadSpecificTree("switches", ref this.switchTree);
			LoadSpecificTree("startbuttons", ref this.startButtonTree);
			LoadSpecificTree("endbuttons", ref this.endButtonTree);
			LoadSpecificTree("switchkeys", ref this.switchKeyTree);
			LoadSpecificTree("tracks", ref this.trackTree);
			LoadSpecificTree("announcebuttons", ref this.announceTree);
			LoadSpecificTree("sendbuttons", ref this.sendButtonTree);
			LoadSpecificTree("sounds", ref this.soundTree);
			LoadSpecificTree("switchkeylights", ref this.switchKeyLightTree);
			LoadSpecificTree("sectionlights", ref this.sectionLightTree);
			LoadSpecificTree("dangerlabels", ref this.dangerLabelTree);
			LoadSpecificTree("misc", ref this.miscTree);
			LoadSpecificTree("coopbuttons", ref this.coopButtonTree);
		}
		/// <summary>
		/// The ref parameter lets this one helper assign a different field on each call; the
		/// resource must be an XML string, or the cast throws.
		/// </summary>
		private void LoadSpecificTree(string treeName, ref XMLTree tree) {
			XmlDocument doc = new XmlDocument();
			doc.LoadXml((string)this.rmSystem.GetObject(treeName));
			tree = new XMLTree(doc);
		}
		/// <summary>
		/// Sets the static members shared by every SwitchKey (sound tree, resource manager and
		/// state bitmaps), then builds one key for each row of the "switchkeys" comma-separated
		/// resource in rmPanel. Any exception in the whole method is shown in a message box and not
		/// rethrown, so the key list can be left partly filled.
		/// </summary>
		private void CreateSwitchKeys() {
			try {
				SwitchKey.soundTree = this.soundTree;
				SwitchKey.rm = this.rmSystem;

				object[] parms1 = { "SwitchKey", SwitchKeyState.Neutral.ToString() };
				object[] parms2 = { "SwitchKey", SwitchKeyState.Reverse.ToString() };
				object[] parms3 = { "SwitchKey", SwitchKeyState.Normal.ToString() };

				Bitmap b1 = (Bitmap)this.rmSystem.GetObject(this.switchKeyTree.GetString(parms1));
				Bitmap b2 = (Bitmap)this.rmSystem.GetObject(this.switchKeyTree.GetString(parms2));
				Bitmap b3 = (Bitmap)this.rmSystem.GetObject(this.switchKeyTree.GetString(parms3));
				// Bitmaps from an earlier call are disposed before being replaced, each in its own
				// try so one failure does not stop the other two.
				try {
					if (SwitchKey.bmps[1] != null) { SwitchKey.bmps[1].Dispose(); }
				}
				catch { }
				try {
					if (SwitchKey.bmps[0] != null) { SwitchKey.bmps[0].Dispose(); }
				}
				catch { }
				try {
					if (SwitchKey.bmps[2] != null) {
						SwitchKey.bmps[2].Dispose();
					}
				}
				catch { }
				// The array is indexed by each state's integer value, so a key can find its bitmap
				// directly from its State.
				SwitchKey.bmps[(int)SwitchKeyState.Neutral] = b1;          // Neutral
				SwitchKey.bmps[(int)SwitchKeyState.Reverse] = b2;     // Reverse
				SwitchKey.bmps[(int)SwitchKeyState.Normal] = b3;       // Normal

				this.switchKeys = new List<SwitchKey>();

				List<List<string>> keys = Parser.ParseCommaSeparatedResource((string)this.rmPanel.GetObject("switchkeys"));
				char[] trimchars = { '"' };
				Size keySize = Size.Empty;
				foreach (List<string> k in keys) {
					// Columns 1 and 2 are integers, 4 and 5 are strings with their double quotes
					// stripped, and 6 and 7 are the x and y of the key's location; columns 0 and 3
					// are not read.
					SwitchKey key = new SwitchKey(Convert.ToInt32(k[1]), Convert.ToInt32(k[2]), k[4].Trim(trimchars), k[5].Trim(trimchars), new Point(Convert.ToInt32(k[6]), Convert.ToInt32(k[7])));
					key.onChange += new OnChange(sk_onChange);
					key.panel = this.panel;
					this.switchKeys.Add(key);
					// The hit size is measured once, from the first key's bitmap for its state
					// with "NoDanger", and reused for every key; the bitmap is disposed as soon as
					// its size is read.
					if (keySize.IsEmpty) {
						object[] parms = { "SwitchKey", key.State.ToString(), "NoDanger" };
						Bitmap b = (Bitmap)this.rmSystem.GetObject(this.switchKeyTree.GetString(parms));
						keySize = b.Size;
						b.Dispose();
					}
					// Add the hitpoints
					Rectangle rect = new Rectangle(key.Location, keySize);
					// Maps the key's screen rectangle to the key, so a click inside it can be
					// resolved to this key.
					this.hitpoints.Add(rect, key);
					// A key is marked as in danger when the current scenario's danger labels name
					// its linked switch.
					if (this.Scenario != null && this.Scenario.dangerLabels.switchKeys.Contains(key.LinkedSwitchName)) { key.Danger = true; }
				}
			}
			catch (Exception e) {
				MessageBox.Show(e.Message + "\r\n\r\n" + e.InnerException);
			}
		}
		/// <summary>
		/// Sets the static members shared by every Switch, then builds one switch for each row of
		/// the "switches" resource and wires its lock and state change events to the Sim. Columns 0
		/// to 7 are integers, with column 3 cast to Switch.SwitchType, and columns 8 and 9 are
		/// strings with their double quotes stripped.
		/// </summary>
		private void CreateSwitches() {
			Switch.simulation = this;

			if (this.debug && this.console != null) { this.console.Write("Creating switches...", Common.Debug.Severity.Verbose); }
			this.switches = new List<Switch>();
			Switch.rm = this.rmSystem;
			Switch.simTimer = this.timer;
			Switch.soundTree = this.soundTree;
			List<List<string>> switches = Parser.ParseCommaSeparatedResource((string)this.rmPanel.GetObject("switches"));
			char[] trimchars = { '"' };
			Size switchSize = Size.Empty;
			foreach (List<string> s in switches) {
				Switch @switch = new Switch(Convert.ToInt32(s[0]), new Point(Convert.ToInt32(s[1]), Convert.ToInt32(s[2])), (Switch.SwitchType)Convert.ToInt32(s[3]), Convert.ToInt32(s[4]), Convert.ToInt32(s[5]), Convert.ToInt32(s[6]), Convert.ToInt32(s[7]), s[8].Trim(trimchars), s[9].Trim(trimchars), this.rmSystem, this.soundTree, this.timer);
				@switch.lockchange += new SwitchLockChange(sw_lockchange);
				@switch.stateChange += new SwitchStateChange(switch_stateChange);
				@switch.stateChangeRealLife += new SwitchStateRealLifeChange(switch_stateChangeRealLife);
				this.switches.Add(@switch);
				// As with switch keys, the bitmap chosen by the first switch's type, state and
				// lock string fixes the hit size used for all switches.
				if (switchSize.IsEmpty) {
					object[] parms = { "Switch", new Common.Wrappers.Int((int)@switch.Type), @switch.SwitchState.ToString(), @switch.LockedString };
					Bitmap b = (Bitmap)this.rmSystem.GetObject(this.switchTree.GetString(parms));
					switchSize = b.Size;
					b.Dispose();
				}
				// Add the hitpoints
				Rectangle rect = new Rectangle(@switch.Location, switchSize);
				this.hitpoints.Add(rect, @switch);
			}
		}
		/// <summary>
		/// For each signal, strips the double quotes from its stored string, splits it on
		/// underscores into signal names and adds each named signal as a heavy trigger. Example:
		/// "S1_S2" adds S1 and S2.
		/// </summary>
		private void LinkHeavyFreightSigns() {
			char[] trimChars = { '_' };
			char[] trimChars2 = { '"' };
			
			foreach (KeyValuePair<Signal, string> d in this.heavySignalData) {
				Signal s = d.Key;
				string[] data = d.Value.Trim(trimChars2).Split(trimChars);
				foreach (string p in data) {
					Signal sig = this.SignalByName(p);
					s.AddHeavyTrigger(sig);
				}
			}
			// The map is cleared after linking, so a second call without filling it again would
			// throw a NullReferenceException in the foreach.
			this.heavySignalData = null;
		}
		/// <summary>
		/// Resolves each track description stored for a signal with TrackByDescription and adds
		/// that track to the signal's permissive tracks, so the tracks must be loaded before this
		/// runs.
		/// </summary>
		private void LinkPermissiveTracksToSignals() {
			foreach (KeyValuePair<Signal, string[]> kvp in this.permissiveTrackData) {
				foreach (string s in kvp.Value) {
					Track t = this.TrackByDescription(s);
					kvp.Key.AddPermissiveTrack(t);
				}
			}
		}
	}
}
