using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Common;
using System.Xml;
using System.Globalization;
using Common.Helpers;
using SimpleSignals.MovementOrders;
using SimpleSignals.Vehicles;
using SimpleSignals.UI.Buttons;

namespace SimpleSignals.Simulation
{
	using Direction = SimpleSignals.Vehicles.Direction;
	using Helpers = Common.Helpers;

	/// <summary>
	/// Contains all the information for the scenario including timetables, setup and instructions.
	/// </summary>
	public class Scenario
	{
		/// <summary>is the scenario valid?</summary>
		private bool valid = true;
		
		/// <summary>A description of the scenario</summary>
		private string description;
		
		/// <summary>Load the default timetable trains for the selected line?</summary>
		private bool loadFromTimetable;
		
		/// <summary>Gets or sets whether the scenario is valid</summary>
		public bool Valid
		{
			get { return valid; }
			set { valid = value; }
		}
		
		/// <summary>
		/// Find out if we should load trains appropriate to this time from the timetables.
		/// </summary>
		public bool LoadFromTimetable
		{
			get
			{
				return loadFromTimetable;
			}
			set
			{
				loadFromTimetable = value;
			}
		}
		
		/// <summary>A list of the trains that will spawn during this scenario</summary>
		private List<ScenarioSpawnConsist> spawningConsists;
		
		/// <summary>A list of the trains that will spawn during this scenario</summary>
		public List<ScenarioSpawnConsist> SpawningConsists
		{
			get { return spawningConsists; }
		}
		
		/// <summary>A list of the trains that are already in the simulation at the start of the scenario</summary>
		private List<ScenarioExistingConsist> existingConsists;
		
		/// <summary>Accesses the list of trains that are already in the simulation at the start of the scenario</summary>
		public List<ScenarioExistingConsist> ExistingConsists
		{
			get { return existingConsists; }
		}
		
		/// <summary>The list of engineering work times to impose on the player</summary>
		private List<ScenarioEngineeringWork> trackPossessions;
		
		/// <summary>Accesses the list of track possessions to impose on the player</summary>
		public List<ScenarioEngineeringWork> TrackPossessions
		{
			get { return trackPossessions; }
		}
		
		/// <summary>The list of catenary switches to have open/closed</summary>
		private List<ScenarioCatenarySwitches> catenarySwitches;

		/// <summary>Accesses the list of catenary switches to have open/closed</summary>
		public List<ScenarioCatenarySwitches> CatenarySwitches
		{
			get { return catenarySwitches; }
		}
		
		/// <summary>Path of a custom timetable to load from</summary>
		private string customTimeTable = "";
		
		/// <summary>Path of the custom timetable</summary>
		public string CustomTimeTable
		{
			get { return customTimeTable; }
		}
		
		/// <summary>The list of catenary earthing to have in place</summary>
		private List<ScenarioEngineeringWork> catenaryEarthing;
		
		/// <summary>Accesses the list of catenary earthing to have in place</summary>
		public List<ScenarioEngineeringWork> CatenaryEarthing
		{
			get { return catenaryEarthing; }
		}
		
		/// <summary>A list of occupation lights which should be turned on</summary>
		private List<ScenarioOccupancyLight> occupationLights;
		
		/// <summary>A list of occupation lights which should be turned on</summary>
		public List<ScenarioOccupancyLight> OccupationLights
		{
			get { return occupationLights; }
		}
		
		/// <summary>A list of switches which are out of commision</summary>
		private List<ScenarioSwitchOOC> oocSwitches;
		
		/// <summary>A list of switches which are out of commision</summary>
		public List<ScenarioSwitchOOC> OOCSwitches
		{
			get { return oocSwitches; }
		}
		
		/// <summary>A list of the switch states at the start of the scenario</summary>
		private List<ScenarioSwitchKeys> switchKeys;
		
		/// <summary>A list of the switch states at the start of the scenario</summary>
		public List<ScenarioSwitchKeys> SwitchKeys
		{
			get { return switchKeys; }
		}
		
		/// <summary>
		/// Get the settings from the scenario
		/// </summary>
		private readonly Hashtable settings;
		/// <summary>
		/// Accessor for the settings
		/// </summary>
		public Hashtable Settings
		{
			get
			{
				return settings;
			}
		}
		
		/// <summary>
		/// All danger labels used in the scenario
		/// </summary>
		public ScenarioDangerLabels dangerLabels;
		
		/// <summary>
		/// List of broken spawn points
		/// </summary>
		public List<string> lockedSpawnPoints;
		
		/// <summary>
		/// The language ID of the scenario loaded
		/// </summary>
		private readonly string languageID;
		
		/// <summary>
		/// Get the language ID
		/// </summary>
		private string LanguageID
		{
			get
			{
				return languageID;
			}
		}
		
		/// <summary>
		/// Path of the scenario
		/// </summary>
		private string path;
		
		/// <summary>
		/// Accesses the path of the scenario
		/// </summary>
		public string Path 
		{
			get { return path; }
			set { path = value; }
		}
		
		/// <summary>
		/// Path of the scenario RS content
		/// </summary>
		private string contentsPath;
		
		/// <summary>
		/// Accesses the path of the scenario RS content
		/// </summary>
		public string ContentsPath 
		{
			get { return contentsPath; }
			set { contentsPath = value; }
		}
		
		/// <summary>
		/// Short text about the scenario
		/// </summary>
		private string shortText;
		
		/// <summary>
		/// Short text about the scenario loaded
		/// </summary>
		public string ShortText
		{
			get
			{
				return shortText;
			}
			set
			{
				shortText = value;
			}
		}
		
		/// <summary>
		/// Main Text about the scenario
		/// </summary>
		private string mainText;
						
		/// <summary>
		/// Accesses the access to the main text.
		/// </summary>
		public string MainText
		{
			get
			{
				return mainText;
			}
			set
			{
				mainText = value;
			}
		}
		
		/// <summary>base start datetime for the simulation</summary>
		private DateTime startDateTime;
					
		/// <summary>
		/// Accesses the start date/time.
		/// </summary>
		public DateTime StartDateTime
		{
			get
			{
				return this.startDateTime;
			}
		}
		
		/// <summary>Gets the description for the scenario</summary>
		public string Description
		{
			get
			{
				return description;
			}
		}
		
		/// <summary>
		/// XML Scenario object holding all the scenario info.
		/// </summary>
		/// <param name="scenarioPath">The path to scenario.</param>
		/// <param name="language">The current language for the game.</param>
		public Scenario (string scenarioPath, string language)
		{
			// Null resolver stops the parser from fetching any external DTD or entity the scenario
			// file refers to.
			XmlDataDocument scenarioXML = new XmlDataDocument();
			scenarioXML.XmlResolver = null;
			// Fallback name used only in the load-failure message when the parent directory cannot
			// be read.
			string scenarioNameRoot = "UNKNOWN_SCNARIO";
			
			//Try to get the scenario name from the directory, this will be the fallback if the XML has missing data
			try
			{
				// The scenario is named after the folder holding the file, so
				// "Scenarios/Morning/scenario.xml" reports "Morning".
				scenarioNameRoot = System.IO.Directory.GetParent(scenarioPath).Name;
			}
			catch
			{
				scenarioNameRoot = "UNKNOWN_SCNARIO";
			}
			
			// Must be set before Parse, because ParseInstructions keeps only text whose language
			// attribute matches this ID.
			languageID = language;
			// Created before loading so Settings is an empty table, never null, even when the file
			// is missing or fails to parse.
			settings = new Hashtable();
			FileInfo scenarioFile = new FileInfo(scenarioPath);
			if (scenarioFile.Exists)
			{
				// Load XML Document
				try
				{
					// Comments are stripped from the raw text before LoadXml, so the document is
					// parsed from the cleaned string and not the file.
					scenarioXML.LoadXml(Helpers.StringHelper.StripXMLComments(File.ReadAllText(scenarioPath, System.Text.Encoding.UTF8)));
					Parse(scenarioXML);
				}
				catch(Exception ex)
				{
					// Every parse error from any step ends here; the message shown is the inner
					// message, and the scenario is marked invalid rather than rethrown.
					System.Windows.Forms.MessageBox.Show("Unable to load scenario '" + scenarioNameRoot + "': data is missing or incorrect.  Further details:\r\n\r\n" + ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					// Lists parsed after the failing step stay null, so callers must check Valid
					// before reading them.
					this.Valid = false;
					return;
				}
				
			}
			else
			{
				System.Windows.Forms.MessageBox.Show("Unable to load scenario.  The path \r\n\r\n" + scenarioPath + "\r\n\r\ndoes not exist.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				this.Valid = false;
				return;
			}
		}

		/// <summary>
		/// Parse the XMLDoc
		/// </summary>
		/// <param name="scenarioXML"></param>
		private void Parse(XmlDocument scenarioXML)
		{
			// Only the first Scenario element is read; if there is none the cast of a null item
			// leads to an exception that the constructor reports.
			XmlElement scenario = (XmlElement)scenarioXML.GetElementsByTagName("Scenario")[0];
			if (scenario.HasAttribute("description"))
			{
				this.description = scenario.Attributes["description"].Value;
			}
			else
			{
				throw new Exception("Scenario does not have a description!");
			}
			
			if (scenario.HasAttribute("startDate") && scenario.HasAttribute("startTime"))
			{
				// Date and time are joined with a space and parsed with the invariant culture, so
				// "2010-05-01" and "06:30:00" give 1 May 2010 at 06:30.
				this.startDateTime = DateTime.Parse(scenario.Attributes["startDate"].Value + " " + scenario.Attributes["startTime"].Value, System.Globalization.CultureInfo.InvariantCulture);
			}
			else
			{
				throw new Exception("Scenario does not have a valid startDate or startTime!");
			}

			// Read Scenario Setting Parameters
			XmlNodeList settingsNodes = scenarioXML.GetElementsByTagName("Settings");
			// Settings, Consists and TimeTable are optional; a count other than exactly one is
			// silently ignored.
			if (settingsNodes.Count == 1)
			{
				ParseSettings(settingsNodes[0]);
			}

			XmlNodeList consistNode = scenarioXML.GetElementsByTagName("Consists");
			if (consistNode.Count == 1)
			{
				ParseLoadDefaultTimeTable(consistNode[0]);
			}

			//Parse Instructions
			XmlNodeList instructionNodes = scenarioXML.GetElementsByTagName("Instructions");
			// Instructions are mandatory; a missing or repeated Instructions element rejects the
			// scenario.
			if (instructionNodes.Count == 1)
			{
				ParseInstructions(instructionNodes[0]);
			}
			else
			{
				throw new Exception("Scenario does not have Instructions!");
			}
			
			// Custom timetable
			XmlNodeList timeTableNodes = scenarioXML.GetElementsByTagName("TimeTable");
			if (timeTableNodes.Count == 1)
			{
				ParseTimeTable(timeTableNodes[0]);
			}
			
			// Read in all the spawning consists from the document
			ParseSpawningConsists(scenarioXML.GetElementsByTagName("SpawningConsist"));
			
			// Read in all the standing consists from the document
			ParseStandingConsists(scenarioXML.GetElementsByTagName("ExistingConsist"));
			
			// Track Possessions
			ParseTrackPossessions(scenarioXML.GetElementsByTagName("TrackPossession"));
			
			// Catenary Earthing
			ParseCatenaryEarthings(scenarioXML.GetElementsByTagName("CatenaryEarthing"));
			
			// Occupation Lights
			ParseOccupancyLight(scenarioXML.GetElementsByTagName("OccupancyLight"));

			// Switches OOC
			ParseSwitchOOC(scenarioXML.GetElementsByTagName("SwitchOOC"));
			
			// Parse Danger Labels
			ParseDangerLabels(scenarioXML.GetElementsByTagName("DangerLabels"));
			
			// Finally, parse the switch keys
			ParseSwitchKeys(scenarioXML.GetElementsByTagName("SwitchKeyPositions"));
			
			// Spawn locks
			ParseSpawnLocks(scenarioXML.GetElementsByTagName("SpawnPointLocking"));
			
			// Catenary open/close
			ParseCatenarySwitches(scenarioXML.GetElementsByTagName("CatenarySystem"));
		}
		
		/// <summary>
		/// Reads the path of a custom timetable
		/// </summary>
		/// <param name="xmlNode"></param>
		private void ParseTimeTable(XmlNode xmlNode)
		{
			XmlElement element = (XmlElement)xmlNode;
			if (element.HasAttribute("path"))
			{
				customTimeTable = element.Attributes["path"].Value;
			}
		}
		
		/// <summary>
		/// Reads the single optional CatenarySystem block; each child must be a CatenaryConnector
		/// with description and default attributes.
		/// </summary>
		private void ParseCatenarySwitches(XmlNodeList xmlNodeList)
		{
			catenarySwitches = new List<ScenarioCatenarySwitches>();
			if (xmlNodeList.Count == 1)
			{
				foreach (XmlNode node in xmlNodeList[0].ChildNodes)
				{
					if (node.Name == "CatenaryConnector")
					{
						XmlElement element = (XmlElement)node;
						if (element.HasAttribute("description") && element.HasAttribute("default"))
						{
							// Any default value other than the exact text "Closed" is treated as
							// Open.
							CatenaryConnector.Status status = CatenaryConnector.Status.Open;
							bool danger = false;
							if (element.HasAttribute("danger")) {
								danger = (Conversion.StringToBool(element.Attributes["danger"].Value));
							}
							if (element.Attributes["default"].Value == "Closed")
							{
								status = CatenaryConnector.Status.Closed;
								// Danger is forced off for a closed connector even if the file
								// sets danger to true.
								danger = false; // Catenary connector cannot be danger
							}
							// Create new ScenarioCatenarySwitches
							ScenarioCatenarySwitches scenarioSwitchKeys = new ScenarioCatenarySwitches(element.Attributes["description"].Value, status, danger);
							catenarySwitches.Add(scenarioSwitchKeys);
						}
						else
						{
							throw new Exception("Scenario has missing attributes 'description' or 'default' while parsing CatenaryConnector.");
						}
					}
					else
					{
						// Any other child, including whitespace or comment nodes left in the tree,
						// rejects the whole scenario.
						throw new Exception("Scenario has missing tag 'CatenaryConnector' while parsing CatenarySystem.");
					}
				}
			}
			else if (xmlNodeList.Count > 1)
			{
				throw new Exception("Scenario has more than one set of tags named 'CatenarySystem'.");
			}
		}
		
		/// <summary>
		/// Reads track names of spawn points to lock; the list is empty when the block is absent,
		/// and duplicates are kept.
		/// </summary>
		private void ParseSpawnLocks(XmlNodeList xmlNodeList)
		{
			lockedSpawnPoints = new List<string>();
			if (xmlNodeList.Count == 1)
			{
				foreach (XmlNode node in xmlNodeList[0].ChildNodes)
				{
					if (node.Name == "SpawnPointLock")
					{
						XmlElement element = (XmlElement)node;
						if (element.HasAttribute("track"))
						{
							lockedSpawnPoints.Add(element.Attributes["track"].Value);
						}
						else
						{
							throw new Exception("Scenario has missing attribute 'track' while parsing SpawnPointLock.");
						}
					}
					else
					{
						throw new Exception("Scenario has missing tag 'SpawnPointLock' while parsing SpawnPointLocking.");
					}
				}
			}
			else if (xmlNodeList.Count > 1)
			{
				throw new Exception("Scenario has more than one set of tags named 'SpawnPointLocking'.");
			}
		}
		
		/// <summary>
		/// Reads starting switch key positions; more than one SwitchKeyPositions block is an error.
		/// </summary>
		private void ParseSwitchKeys(XmlNodeList xmlNodeList)
		{
			switchKeys = new List<ScenarioSwitchKeys>();
			if (xmlNodeList.Count == 1)
			{
				foreach (XmlNode node in xmlNodeList[0].ChildNodes)
				{
					if (node.Name == "Key")
					{
						XmlElement element = (XmlElement)node;
						if (element.HasAttribute("name") && element.HasAttribute("position"))
						{
							// Only the exact value "N" means Normal; every other position value,
							// including "n", becomes Reverse.
							SwitchKeyState s = SwitchKeyState.Reverse;
							if (element.Attributes["position"].Value == "N")
							{
								s = SwitchKeyState.Normal;
							}
							switchKeys.Add(new ScenarioSwitchKeys(element.Attributes["name"].Value, s));
						}
						else
						{
							throw new Exception("Scenario has missing/unrecognized attributes while parsing SwitchKeyPositions.");
						}
					}
					else
					{
						throw new Exception("Scenario has unrecognized tag '" + node.Name + "' while parsing SwitchKeyPositions.");
					}
				}
			}
			else if (xmlNodeList.Count > 1)
			{
				throw new Exception("Scenario has more than one set of tags named 'SwitchKeyPositions'.");
			}
		}
		
		/// <summary>
		/// All four label lists are created first, so consumers see empty lists when no
		/// DangerLabels block exists.
		/// </summary>
		private void ParseDangerLabels(XmlNodeList xmlNodeList)
		{
			dangerLabels = new ScenarioDangerLabels();
			dangerLabels.switchKeys = new List<string>();
			dangerLabels.startbuttons = new List<string>();
			dangerLabels.endButtonLabels = new List<string>();
			dangerLabels.endButtonHooks = new List<string>();
			
			if (xmlNodeList.Count == 1)
			{
				foreach (XmlNode node in xmlNodeList[0].ChildNodes)
				{
					if (node.Name == "SwitchKeys")
					{
						// Every child under SwitchKeys and StartButtons is taken by its trimmed
						// text without checking the tag name.
						foreach (XmlNode subnode in node.ChildNodes)
						{
							dangerLabels.switchKeys.Add(subnode.InnerText.Trim());
						}
					}
					else if (node.Name == "EndButtons")
					{
						// Labels and hooks are collected into separate lists, so pairing them
						// relies on their order in the file.
						foreach (XmlNode subnode in node.ChildNodes)
						{
							if (subnode.Name == "Label")
							{
								dangerLabels.endButtonLabels.Add(subnode.InnerText.Trim());
							}
							else if (subnode.Name == "Hook")
							{
								dangerLabels.endButtonHooks.Add(subnode.InnerText.Trim());
							}
							else
							{
								throw new Exception("Scenario has unrecognized tag '" + subnode.Name + "' while parsing DangerLabels.");
							}
						}
					}
					else if (node.Name == "StartButtons")
					{
						foreach (XmlNode subnode in node.ChildNodes)
						{
							dangerLabels.startbuttons.Add(subnode.InnerText.Trim());
						}
					}
					else
					{
						throw new Exception("Scenario has unrecognized tag '" + node.Name + "' while parsing DangerLabels.");
					}
				}
			}
			else if (xmlNodeList.Count > 1)
			{
				throw new Exception("Scenario has more than one set of tags named 'DangerLabels'.");
			}
		}
		
		/// <summary>
		/// Each child becomes a settings entry keyed by tag name; the first occurrence wins and
		/// later duplicates are ignored.
		/// </summary>
		private void ParseSettings(XmlNode xmlNode)
		{
			XmlNodeList setNodes = xmlNode.ChildNodes;
			foreach (XmlNode setNode in setNodes)
			{
				if(!settings.ContainsKey(setNode.Name))
				{
					// A child lacking a type or value attribute throws here and fails the load.
					settings.Add(setNode.Name, ConvertToType(setNode.Attributes["type"].Value, setNode.Attributes["value"].Value));
				}
			}
		}
		
		/// <summary>
		/// Maps a type name, case-insensitively, to a boxed value; an unknown type name stores null
		/// under the key.
		/// </summary>
		private static object ConvertToType(string type, string value)
		{
			if(type.ToLower() == "string")
			{
				return value;
			}
			else if(type.ToLower() == "int")
			{
				// Int, double and datetime use the current culture, unlike the invariant start
				// date, so "1.5" may parse differently by locale.
				return Convert.ToInt32(value);
			}
			else if(type.ToLower() == "double")
			{
				return Convert.ToDouble(value);
			}
			else if(type.ToLower() == "bool")
			{
				return Conversion.StringToBool(value);
			}
			else if(type.ToLower() == "datetime")
			{
				return DateTime.Parse(value);
			}
			else
			{
				return null;
			}
		}
		
		/// <summary>
		/// Each child must be an element; with several matching entries for the same language the
		/// last one wins.
		/// </summary>
		private void ParseInstructions(XmlNode xmlNode)
		{
			XmlNodeList textNodes = xmlNode.ChildNodes;
			foreach (XmlNode textNode in textNodes)
			{
				XmlElement textElement = (XmlElement)textNode;
				if (textElement.HasAttribute("language") && textNode.Attributes["language"].Value == this.LanguageID)
				{
					if (textElement.LocalName == "MainText")
					{
						this.MainText = textElement.InnerText.Trim();
					}
					
					if (textElement.LocalName == "ShortText")
					{
						this.ShortText = textElement.InnerText.Trim();
					}
					
					if (textElement.LocalName == "AdditionalInstructions")
					{
						// AdditionalInstructions text is stored as the scenario Path, replacing
						// any previous value.
						this.Path = textElement.InnerText.Trim();
					}
				}
			}
		}
		
		private void ParseSwitchOOC(XmlNodeList switchOOCNodes)
		{
			this.oocSwitches = new List<ScenarioSwitchOOC>();
			foreach (XmlNode switchOOCNode in switchOOCNodes)
			{
				ScenarioSwitchOOC oocRefInfo = new ScenarioSwitchOOC();
				try
				{
					// Times carry only a time of day, so they are placed on the start date; a
					// window past midnight therefore ends before it starts.
					oocRefInfo.startTime = this.startDateTime.Date + GetTime(switchOOCNode, "startTime");
				}
				catch (Exception xe)
				{
					throw new Exception("OOC Switch is missing a startTime.", xe);
				}
				try
				{
					oocRefInfo.endTime = this.startDateTime.Date + GetTime(switchOOCNode, "endTime");
				}
				catch (Exception xe)
				{
					throw new Exception("OOC Switch is missing an endTime.", xe);
				}
				try
				{
					// A missing attribute makes the indexer return null, and the resulting
					// exception is wrapped with a clearer message.
					oocRefInfo.switchName = switchOOCNode.Attributes["switch"].Value;
				}
				catch (Exception xe)
				{
					throw new Exception("OOC Switch is missing a switch.", xe);
				}
				this.OOCSwitches.Add(oocRefInfo);
			}
		}
		
		/// <summary>
		/// Same shape as ParseSwitchOOC: start and end times on the start date plus a track name.
		/// </summary>
		private void ParseOccupancyLight(XmlNodeList occupancyLightNodes)
		{
			this.occupationLights = new List<ScenarioOccupancyLight>();
			foreach (XmlNode occupancyLightNode in occupancyLightNodes)
			{
				ScenarioOccupancyLight occRefInfo = new ScenarioOccupancyLight();
				try
				{
					occRefInfo.startTime = this.startDateTime.Date + GetTime(occupancyLightNode, "startTime");
				}
				catch (Exception xe)
				{
					throw new Exception("Occupation Light is missing a startTime.", xe);
				}
				try
				{
					occRefInfo.endTime = this.startDateTime.Date + GetTime(occupancyLightNode, "endTime");
				}
				catch (Exception xe)
				{
					throw new Exception("Occupation Light is missing an endTime.", xe);
				}
				try
				{
					occRefInfo.track = occupancyLightNode.Attributes["track"].Value;
				}
				catch (Exception xe)
				{
					throw new Exception("Occupation Light is missing a track.", xe);
				}
				this.OccupationLights.Add(occRefInfo);
			}
		}
		
		/// <summary>
		/// Earthing entries reuse the engineering work type, and each needs start, end and track.
		/// </summary>
		private void ParseCatenaryEarthings(XmlNodeList catenaryEarthingNodes)
		{
			this.catenaryEarthing = new List<ScenarioEngineeringWork>();
			foreach (XmlNode catenaryEarthingNode in catenaryEarthingNodes)
			{
				ScenarioEngineeringWork catenaryEarthingRefInfo = new ScenarioEngineeringWork();
				try
				{
					catenaryEarthingRefInfo.startTime = this.startDateTime.Date + GetTime(catenaryEarthingNode, "startTime");
				}
				catch (Exception xe)
				{
					throw new Exception("Catenary Earthing is missing a startTime.", xe);
				}
				try
				{
					catenaryEarthingRefInfo.endTime = this.startDateTime.Date + GetTime(catenaryEarthingNode, "endTime");
				}
				catch (Exception xe)
				{
					throw new Exception("Catenary Earthing is missing an endTime.", xe);
				}
				try
				{
					catenaryEarthingRefInfo.track = catenaryEarthingNode.Attributes["track"].Value;
				}
				catch (Exception xe)
				{
					throw new Exception("Catenary Earthing is missing a track.", xe);
				}
				this.CatenaryEarthing.Add(catenaryEarthingRefInfo);
			}
		}
		
		/// <summary>
		/// Track possessions need startTime, endTime and track; any missing one rejects the
		/// scenario.
		/// </summary>
		private void ParseTrackPossessions(XmlNodeList trackPossessionNodes)
		{
			this.trackPossessions = new List<ScenarioEngineeringWork>();
			foreach (XmlNode trackPossessionNode in trackPossessionNodes)
			{
				ScenarioEngineeringWork possRefInfo = new ScenarioEngineeringWork();
				try
				{
					possRefInfo.startTime = this.startDateTime.Date + GetTime(trackPossessionNode, "startTime");
				}
				catch (Exception xe)
				{
					throw new Exception("Track possession is missing a startTime.", xe);
				}
				try
				{
					possRefInfo.endTime = this.startDateTime.Date + GetTime(trackPossessionNode, "endTime");
				}
				catch (Exception xe)
				{
					throw new Exception("Track possession is missing an endTime.", xe);
				}
				try
				{
					possRefInfo.track = trackPossessionNode.Attributes["track"].Value;
				}
				catch (Exception xe)
				{
					throw new Exception("Track possession is missing a track.", xe);
				}
				this.TrackPossessions.Add(possRefInfo);
			}
		}

		/// <summary>
		/// Get the TimeSpan info from the node. Will throw an exception if the field is not present or is invalid.
		/// </summary>
		/// <param name="node"></param>
		/// <param name="attr"></param>
		/// <returns></returns>
		private static TimeSpan GetTime(XmlNode node, string attr)
		{
			DateTime time;
			try {
				string timeStr = node.Attributes[attr].Value;
				int hour = Convert.ToInt32(timeStr.Substring(0, 2));
				int min = Convert.ToInt32(timeStr.Substring(3, 2));
				int sec = Convert.ToInt32(timeStr.Substring(6, 2));
				// The DateTime constructor throws for hour over 23 or minute or second over 59,
				// which becomes the format error below.
				time = new DateTime(1, 1, 1, hour, min, sec, 0);
			} catch (Exception) {
				// The inner exception is dropped; only the attribute name reaches the message.
				throw new Exception("Time string '" + attr + "' not in correct format.");
			}
			return time.TimeOfDay;
		}
		
		/// <summary>
		/// Loads a load from timetable parameter
		/// </summary>
		/// <param name="consistNode"></param>
		private void ParseLoadDefaultTimeTable(XmlNode consistNode)
		{
			XmlElement element = (XmlElement)consistNode;
			if(element.HasAttribute("loadFromTimetable"))
			{
				this.LoadFromTimetable = Conversion.StringToBool(element.Attributes["loadFromTimetable"].Value);
			}
		}

		/// <summary>
		/// Read in all the spawning consists from the document
		/// </summary>
		/// <param name="consistNodes"></param>
		private void ParseSpawningConsists(XmlNodeList consistNodes)
		{
			this.spawningConsists = new List<ScenarioSpawnConsist>();
			foreach (XmlNode consistNode in consistNodes)
			{
				ScenarioSpawnConsist consistRefInfo = new ScenarioSpawnConsist();
				try
				{
					consistRefInfo.ID = consistNode.Attributes["id"].Value;
					consistRefInfo.physics = Convert.ToInt32(consistNode.Attributes["physics"].Value);
					consistRefInfo.spawnTrack = consistNode.Attributes["track"].Value;
					consistRefInfo.speed = Convert.ToInt32(consistNode.Attributes["speed"].Value);
					consistRefInfo.spawnTime = this.startDateTime.Date + GetTime(consistNode, "startTime");
					consistRefInfo.destination = consistNode.Attributes["destination"].Value;
					consistRefInfo.type = consistNode.Attributes["type"].Value;
					consistRefInfo.template = Convert.ToInt32(consistNode.Attributes["consistTemplate"].Value);
					consistRefInfo.isEngineeringTrain = Helpers.Conversion.StringToBool(consistNode.Attributes["isEngineeringTrain"].Value);
					consistRefInfo.commDestination = consistNode.Attributes["commDestination"].Value;
					consistRefInfo.orders = new MovementOrderList();
					
					XmlElement elem = (XmlElement)consistNode;
					// Child tags other than PlatformStops and MovementOrders are ignored.
					if (elem.HasChildNodes)
					{
						XmlNodeList subNodes = elem.ChildNodes;
						foreach (XmlNode subNode in subNodes)
						{
							if (subNode.Name == "PlatformStops")
							{
								consistRefInfo.rawPlatformData = subNode.InnerText.Trim();
							}
							else if (subNode.Name == "MovementOrders")
							{
								GatherOrders(consistRefInfo.orders, subNode.ChildNodes);
							}
						}
					}
				}
				catch (Exception e)
				{
					// Only the message is kept, so the stack of the original exception is lost.
					throw new Exception("Consist Parsing Error: " + e.Message);
				}
				SpawningConsists.Add(consistRefInfo);
			}
		}
		
		/// <summary>
		/// Read in all the standing consists from the document
		/// </summary>
		/// <param name="consistNodes"></param>
		private void ParseStandingConsists(XmlNodeList consistNodes)
		{
			this.existingConsists = new List<ScenarioExistingConsist>();
			foreach (XmlNode consistNode in consistNodes)
			{
				ScenarioExistingConsist consistRefInfo = new ScenarioExistingConsist();
				try
				{
					XmlElement consistNodeElem = (XmlElement)consistNode;
					
					consistRefInfo.ID = consistNode.Attributes["id"].Value;
					consistRefInfo.physics = Convert.ToInt32(consistNode.Attributes["physics"].Value);
					consistRefInfo.consistTemplate = Convert.ToInt32(consistNode.Attributes["consistTemplate"].Value);
					consistRefInfo.distance = Convert.ToDouble(consistNode.Attributes["distance"].Value);
					consistRefInfo.destination = consistNode.Attributes["destination"].Value;
					
					if (consistNodeElem.HasAttribute("isFACTrain"))
					{
						consistRefInfo.isFACTrain = Conversion.StringToBool(consistNode.Attributes["isFACTrain"].Value);
					}
					
					if (consistNodeElem.HasAttribute("isEngineeringTrain"))
					{
						consistRefInfo.isEngineeringTrain = Conversion.StringToBool(consistNode.Attributes["isEngineeringTrain"].Value);
					}

					if (consistNodeElem.HasAttribute("trainInstructions"))
					{
						consistRefInfo.TrainInstructions = consistNode.Attributes["trainInstructions"].Value.Trim();
					}
					else
					{
						// Optional text fields default to empty strings, never null.
						consistRefInfo.TrainInstructions = "";
					}
					
					if (consistNodeElem.HasAttribute("StartNX"))
					{
						consistRefInfo.StartNX = consistNode.Attributes["StartNX"].Value.Trim();
					}
					else
					{
						consistRefInfo.StartNX = "";
					}
					
					if (consistNodeElem.HasAttribute("EndNX"))
					{
						consistRefInfo.EndNX = consistNode.Attributes["EndNX"].Value.Trim();
					}
					else
					{
						consistRefInfo.EndNX = "";
					}

					// Direction is compared case-insensitively and must be R or L.
					if (consistNode.Attributes["direction"].Value.ToUpper() == "R")
					{
						consistRefInfo.direction = Direction.Right;
					}
					else if (consistNode.Attributes["direction"].Value.ToUpper() == "L")
					{
						consistRefInfo.direction = Direction.Left;
					}
					else
					{
						throw new Exception("Scenario consists have direction=\"R\" or direction=\"L\".");
					}
					
					if (consistNodeElem.HasAttribute("entryPoint"))
					{
						// With no entryPoint, spawnTrack keeps its default value.
						consistRefInfo.spawnTrack = consistNode.Attributes["entryPoint"].Value.Trim();
					}
					
					consistRefInfo.type = consistNode.Attributes["type"].Value;
					consistRefInfo.tracks = new List<string>();
					consistRefInfo.orders = new MovementOrderList();
					consistRefInfo.rawVisitedPlatformData = "";
					consistRefInfo.rawUnvisitedPlatformData = "";
					
					XmlElement elem = (XmlElement)consistNode;
					if (elem.HasChildNodes)
					{
						XmlNodeList subNodes = elem.ChildNodes;
						foreach (XmlNode subNode in subNodes)
						{
							if (subNode.Name == "Occupying")
							{
								GatherTracks(consistRefInfo.tracks, subNode.ChildNodes);
							}
							else if(subNode.Name == "VisitedPlatformStops")
							{
								consistRefInfo.rawVisitedPlatformData = subNode.InnerText.Trim();
							}
							else if(subNode.Name == "UnvisitedPlatformStops")
							{
								consistRefInfo.rawUnvisitedPlatformData = subNode.InnerText.Trim();
							}
							else if(subNode.Name == "MovementOrders")
							{
								GatherOrders(consistRefInfo.orders, subNode.ChildNodes);
							}
						}
					}
				}
				catch (Exception e)
				{
					throw new Exception("Standing Consists error: " + e.Message);
				}
				ExistingConsists.Add(consistRefInfo);
			}
		}
		
		/// <summary>
		/// Orders are appended in file order; an unknown type is skipped, and an order without a
		/// type attribute throws.
		/// </summary>
		private void GatherOrders(MovementOrderList orderList, XmlNodeList orderNodeList)
		{
			foreach (XmlNode order in orderNodeList)
			{
				if (order.Attributes["type"].Value == "Renumber")
				{
					orderList.AddLast(ParseRenumberOrder(order));
				}
				else if (order.Attributes["type"].Value == "Turnaround")
				{
					orderList.AddLast(ParseTurnaroundOrder(order));
				}
				else if (order.Attributes["type"].Value == "Couple")
				{
					orderList.AddLast(ParseCoupleOrder(order));
				}
				else if (order.Attributes["type"].Value == "Uncouple")
				{
					orderList.AddLast(ParseUncoupleOrder(order));
				}
				else if (order.Attributes["type"].Value == "Call")
				{
					orderList.AddLast(ParseCallOrder(order));
				}
			}
		}
		
		private MovementOrder ParseCallOrder(XmlNode orderNode)
		{	
			string trackSectionID = "";
			string monitoredStationID = "";
			trackSectionID = orderNode.Attributes["track"].Value;
			monitoredStationID = orderNode.Attributes["station"].Value;
			
			
			// Only track and station come from the file; the other constructor arguments are fixed
			// values.
			CallOrder callOrder = new CallOrder(0, "", 0, trackSectionID, monitoredStationID, -1);
			
			return callOrder;
		}
		
		private MovementOrder ParseUncoupleOrder(XmlNode orderNode)
		{
			string monitoredStationID = "";
			string trackSectionID = "";
			monitoredStationID = orderNode.Attributes["station"].Value;
			trackSectionID = orderNode.Attributes["track"].Value;
			int uncoupleCoupleLocation = 0;
			uncoupleCoupleLocation = Convert.ToInt32(orderNode.Attributes["at"].Value);
			string idLeft;
			string idRight;
			idLeft = orderNode.Attributes["left"].Value;
			idRight = orderNode.Attributes["right"].Value;
			Direction directionLeft;
			Direction directionRight;
			// Only the exact value "R" gives Right; anything else, including "r", gives Left.
			if (orderNode.Attributes["rightDir"].Value == "R")
			{
				directionRight = Direction.Right;
			}
			else
			{
				directionRight = Direction.Left;
			}
			if (orderNode.Attributes["leftDir"].Value == "R")
			{
				directionLeft = Direction.Right;
			}
			else
			{
				directionLeft = Direction.Left;
			}
			bool leftCalls = Conversion.StringToBool(orderNode.Attributes["leftCalls"].Value);
			bool rightCalls = Conversion.StringToBool(orderNode.Attributes["rightCalls"].Value);
			
			UncoupleOrder uncoupleOrder = new UncoupleOrder(0, "", 0, trackSectionID, monitoredStationID, idLeft, idRight, uncoupleCoupleLocation, directionLeft, directionRight, 0, 0, leftCalls, rightCalls, -1);
			
			return uncoupleOrder;
		}
		
		private MovementOrder ParseCoupleOrder(XmlNode orderNode)
		{	
			string trackSectionID = "";
			string monitoredStationID = "";
			trackSectionID = orderNode.Attributes["track"].Value;
			monitoredStationID = orderNode.Attributes["station"].Value;
			string newID;
			string withID;
			newID = orderNode.Attributes["newID"].Value;
			withID = orderNode.Attributes["with"].Value;
			Direction directionNew;
			bool calls = Conversion.StringToBool(orderNode.Attributes["calls"].Value);
			bool callsForDelay = Conversion.StringToBool(orderNode.Attributes["callsForDelay"].Value);
			if (orderNode.Attributes["newDir"].Value == "R")
			{
				directionNew = Direction.Right;
			}
			else
			{
				directionNew = Direction.Left;
			}
			
			// Station is passed before track here, the reverse of the call and uncouple orders.
			CoupleOrder coupleOrder = new CoupleOrder(0, "", 0, monitoredStationID, trackSectionID, withID, newID, directionNew, calls, callsForDelay, -1);
			
			return coupleOrder;
		}
		
		private MovementOrder ParseTurnaroundOrder(XmlNode orderNode)
		{
			string trackSectionID = "";
			string monitoredStationID = "";
			trackSectionID = orderNode.Attributes["track"].Value;
			monitoredStationID = orderNode.Attributes["station"].Value;

			
			TurnaroundOrder trnOrder = new TurnaroundOrder(0, 0, "", trackSectionID, monitoredStationID, -1);
			
			return trnOrder;
		}
		
		private MovementOrder ParseRenumberOrder(XmlNode orderNode)
		{
			string newID = "";
			string trackSectionID = "";
			string monitoredStationID = "";
			newID = orderNode.Attributes["newID"].Value;
			trackSectionID = orderNode.Attributes["track"].Value;
			monitoredStationID = orderNode.Attributes["station"].Value;
			
			RenumberOrder renOrder = new RenumberOrder(0, "", 0, newID, trackSectionID, monitoredStationID, -1);
			
			return renOrder;
		}
		
		/// <summary>
		/// Copy the info into an actual list
		/// </summary>
		/// <param name="tracks"></param>
		/// <param name="xmlNodeList"></param>
		private static void GatherTracks(List<string> tracks, XmlNodeList xmlNodeList)
		{
			foreach (XmlNode node in xmlNodeList)
			{
				tracks.Add(node.InnerText.Trim());
			}
		}
	}

	/// <summary>
	/// Structure holding scenario level switch key set position information
	/// </summary>
	public struct ScenarioSwitchKeys
	{
		/// <summary>
		/// Name of the switch key
		/// </summary>
		public string key;
		
		/// <summary>
		/// Choice of Normal or Reverse
		/// </summary>
		public SwitchKeyState state;
		
		/// <summary>
		/// Needs a name and a state.
		/// </summary>
		/// <param name="key">Description of the key.</param>
		/// <param name="state">Normal or Reverse</param>
		public ScenarioSwitchKeys(string key, SwitchKeyState state)
		{
			this.state = state;
			this.key = key;
		}
	}

	/// <summary>
	/// Structure defining the state of an individual catenary switch
	/// </summary>
	public struct ScenarioCatenarySwitches
	{
		/// <summary>
		/// Name of catenary switch
		/// </summary>
		public string name;

		/// <summary>
		/// Status - ie open/closed.
		/// </summary>
		public CatenaryConnector.Status status;
		
		/// <summary>
		/// Whether the catenary switch should be displayed with a danger notice
		/// </summary>
		public bool danger;
		
		/// <summary>
		/// Accesses the catenary switch
		/// </summary>
		/// <param name="name">Description of the Catenary Switch</param>
		/// <param name="status">Status of the catenary switch</param>
		/// <param name="danger">Switch danger notice</param>
		public ScenarioCatenarySwitches(string name, CatenaryConnector.Status status, bool danger)
		{
			this.status = status;
			this.name = name;
			this.danger = danger;
		}
	}
}
