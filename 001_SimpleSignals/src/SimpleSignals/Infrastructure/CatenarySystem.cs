using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Drawing;
using SimpleSignals.Serialization;
using SimpleSignals.Simulation;
using SimpleSignals.Vehicles;
using System.Resources;


namespace SimpleSignals.Infrastructure
{
  /// <summary>
  /// A class to represent the Catenary elements of the simulator display
  /// </summary>
  public class CatenarySystem
  {
    /// <summary>
    /// Filled only by CreateConnectors, in file order: every Serial element first, then every
    /// Parallel element.
    /// </summary>
    private List<CatenaryConnector> connectors;
    /// <summary>
    /// Link between status of a catenary connector and the representative image
    /// </summary>
    private Dictionary<CatenaryConnector.Status, Bitmap> bitmaps;
    /// <summary>
    /// Store the image that represents danger from electrocution
    /// </summary>
    public Bitmap DangerImage;
    private Sim simulation;
    /// <summary>
    /// Starts true so that each later check can only clear it; nothing in this class sets it back
    /// to true.
    /// </summary>
    private bool valid = true;


    /// <summary>
    /// Get a specific status image
    /// </summary>
    public Bitmap this[CatenaryConnector.Status index]
    {
      // Throws KeyNotFoundException if the images failed to load, because the dictionary is then
      // missing that status.
      get { return bitmaps[index]; }
    }

    /// <summary>
    /// Tells whether this catenary system is valid for use; if it isn't, the infrastructure file was
    /// not built correctly
    /// </summary>
    public bool Valid
    {
      get { return valid; }
      set { valid = value; }
    }
    /// <summary>
    /// The number of connectors for this catenary system
    /// </summary>
    public int Count
    {
      get { return connectors.Count; }
    }
    /// <summary>
    /// Get a specific connector
    /// </summary>
    public CatenaryConnector this[int index]
    {
      get { return connectors[index]; }
    }

    /// <summary>
    /// -1 means not read yet; the first call caches the Closed image's width.
    /// </summary>
    private int connectorWidth = -1;
    /// <summary>
    /// Get the width of a catenary connector (assuming all are the same)
    /// </summary>
    public int ConnectorWidth
    {
      get
      {
        if (connectorWidth == -1)
        {
          // Throws if the Closed image never loaded (Valid false), since the dictionary then has
          // no Closed key.
          connectorWidth = bitmaps[CatenaryConnector.Status.Closed].Width;
        }
        return connectorWidth;
      }
    }
    private int connectorHeight = -1;
    /// <summary>
    /// Get the height of a catenary connector (assuming all are the same size)
    /// </summary>
    public int ConnectorHeight
    {
      get
      {
        if (connectorHeight == -1)
        {
          // Same rule as ConnectorWidth: the Closed image stands in for every status.
          connectorHeight = bitmaps[CatenaryConnector.Status.Closed].Height;
        }
        return connectorHeight;
      }
    }

    /// <summary>
    /// Create a new instance of a catenary system, i.e. a group of connectors, each linked to a supergroup
    /// of one or more particular sections of catenary
    /// </summary>
    /// <param name="simulation">The parent simulation object</param>
    /// <param name="rmSystem">Supplies images for rendering connectors</param>
    /// <param name="rmPanel">Supplies the connector definitions</param>
    public CatenarySystem(Sim simulation, ResourceManager rmSystem, ResourceManager rmPanel)
    {
      this.simulation = simulation;
      connectors = new List<CatenaryConnector>();
      bitmaps = new Dictionary<CatenaryConnector.Status, Bitmap>();
      // A missing resource or a cast failure here only clears Valid; construction still completes.
      try
      {
        bitmaps.Add(CatenaryConnector.Status.Closed, (Bitmap)rmSystem.GetObject("catenaryswitch_red"));
        bitmaps.Add(CatenaryConnector.Status.Open, (Bitmap)rmSystem.GetObject("catenaryswitch_green"));
        bitmaps.Add(CatenaryConnector.Status.Tripped, (Bitmap)rmSystem.GetObject("catenaryswitch_orange"));
        DangerImage = (Bitmap)rmSystem.GetObject("catenaryswitch_green_danger");
      }
      catch
      {
        Valid = false;
      }
      // The setting is unboxed straight to bool, so a missing or non-bool CATENARYEXPERT throws
      // out of the constructor instead of clearing Valid.
      if (!(bool)simulation.Settings["CATENARYEXPERT"])
      {
        Valid = false;
      }
      if (Valid)
      {
        try
        {
          // Any bad attribute, unknown group or XML error clears Valid, and the Clear below then
          // drops any connectors already built.
          CreateConnectors(rmPanel.GetString("catenaryConnectors"));
        }
        catch
        {
          Valid = false;
        }
      }
      if (!Valid)
      {
        // An invalid system always ends with no connectors, so Count is 0 and Initialise does
        // nothing.
        connectors.Clear();
      }
    }
    /// <summary>
    /// Destructor disposes of the bitmaps in the catenary images dictionary
    /// </summary>
    ~CatenarySystem()
    {
      // Runs on the finaliser thread at an unpredictable time; it throws if the constructor failed
      // to load an image, since a null value or a null DangerImage is then dereferenced.
      foreach (KeyValuePair<CatenaryConnector.Status, Bitmap> kvp in bitmaps)
      {
        kvp.Value.Dispose();
      }
      bitmaps.Clear();
      bitmaps = null;
      connectors.Clear();
      connectors = null;
      DangerImage.Dispose();
      simulation = null;
    }

    /// <summary>
    /// Create a set of connectors from the XML data in the xml string.  Connectors are either serial or parallel
    /// (the latter used for the phase-break sections)
    /// </summary>
    /// <param name="data"></param>
    private void CreateConnectors(string data)
    {
      XmlDataDocument xml = new XmlDataDocument();
      xml.LoadXml(data);

      XmlNodeList serial = xml.GetElementsByTagName("Serial");
      foreach (XmlNode node in serial)
      {
        bool isDanger = false;
        // Each indexer returns null for a missing attribute, so .Value throws; the constructor
        // catches this and clears Valid.
        string name = node.Attributes["name"].Value;
        string description = node.Attributes["description"].Value;
        string feeder = node.Attributes["feeder"].Value;
        string groupName = node.Attributes["catenaryGroup"].Value;
        string defolt = node.Attributes["default"].Value;

        // Find returns null for an unknown group ID, and AddConnector below then throws a
        // NullReferenceException.
        CatenaryGroup catenaryGroup = simulation.catenaryGroups.Find(delegate(CatenaryGroup cg)
         {
           return cg.ID == groupName;
         }
        );

        CatenaryConnector.Status status = CatenaryConnector.Status.Open;
        XmlElement elm = node as XmlElement;
        if (elm.HasAttribute("danger")) isDanger = Common.Helpers.Conversion.StringToBool(elm.Attributes["danger"].Value);

        // A default of "closed" in any letter case wins over the danger attribute: a closed switch
        // is never flagged as danger.
        if (defolt.ToUpper() == "CLOSED") //But can still be overridden by setting isDanger
        {
          status = CatenaryConnector.Status.Closed;
          isDanger = false;
        }

        //Now see if the status is overridden by a scenario
        if (simulation.Scenario != null)
        {
          // The first scenario entry whose name matches the connector's description sets both
          // status and danger, overriding the file default, even a closed default.
          foreach (ScenarioCatenarySwitches scs in simulation.Scenario.CatenarySwitches)
          {
            if (scs.name == description)
            {
              status = scs.status;
              isDanger = scs.danger;
              break;
            }
          }
        }

        CatenarySerial cs = new CatenarySerial(name, description, feeder, catenaryGroup, status, isDanger, simulation);
        // Each serial connector joins one group; the connectors list keeps the same object.
        catenaryGroup.AddConnector(cs);
        connectors.Add(cs);
      }

      XmlNodeList parallel = xml.GetElementsByTagName("Parallel");
      foreach (XmlNode node in parallel)
      {
        bool isDanger = false;
        string name = node.Attributes["name"].Value;
        string description = node.Attributes["description"].Value;
        string groupAName = node.Attributes["catenaryGroupA"].Value;
        string groupBName = node.Attributes["catenaryGroupB"].Value;
        string defolt = node.Attributes["default"].Value;
        XmlElement elm = node as XmlElement;
        if (elm.HasAttribute("danger")) isDanger = Common.Helpers.Conversion.StringToBool(elm.Attributes["danger"].Value);


        CatenaryGroup catenaryGroupA = simulation.catenaryGroups.Find(delegate(CatenaryGroup cg)
        {
          return cg.ID == groupAName;
        }
        );
        // Both ends of a phase break must name existing groups, or the AddConnector calls below
        // throw.
        CatenaryGroup catenaryGroupB = simulation.catenaryGroups.Find(delegate(CatenaryGroup cg)
        {
          return cg.ID == groupBName;
        }
        );

        CatenaryConnector.Status status = CatenaryConnector.Status.Open;
        if (defolt.ToUpper() == "CLOSED")
        {
          status = CatenaryConnector.Status.Closed;
          isDanger = false;
        }

        if (simulation.Scenario != null)
        {
          foreach (ScenarioCatenarySwitches scs in simulation.Scenario.CatenarySwitches)
          {
            if (scs.name == description)
            {
              status = scs.status;
              isDanger = scs.danger;
              break;
            }
          }
        }
        CatenaryParallel cp = new CatenaryParallel(name, description, catenaryGroupA, catenaryGroupB, status, isDanger, simulation);
        catenaryGroupA.AddConnector(cp);
        // The same parallel connector is registered with both groups, so each group sees it.
        catenaryGroupB.AddConnector(cp);
        connectors.Add(cp);
      }
    }

    /// <summary>
    /// Restore our catenary system to a loaded save state; this is complicated by the members in the collection being off-limits
    /// </summary>
    /// <param name="saveObj"></param>
    internal void Load(SimLoadSave saveObj)
    {
      foreach (SimLoadSave.ParallelConnectorData pcd in saveObj.parallelConnectorData)
      {
        // Matched by Name; a saved connector with no match is skipped without an error.
        CatenaryConnector cc = connectors.Find(delegate(CatenaryConnector c) { return c.Name == pcd.name; });
        if (cc != null) cc.Load(pcd);
      }
      // Serial data goes through the same Name lookup, so a parallel and a serial connector
      // sharing a name would both load from whichever list holds that name.
      foreach (SimLoadSave.SerialConnectorData scd in saveObj.serialConnectorData)
      {
        CatenaryConnector cc = connectors.Find(delegate(CatenaryConnector c) { return c.Name == scd.name; });
        if (cc != null) cc.Load(scd);
      }
    }

    /// <summary>
    /// Setup the catenary system on load; clear the visited variables for all the groups, then find which ones
    /// are connected to catenary feeders, and trace the supply of power back up the system
    /// </summary>
    internal void Initialise()
    {
      if (Valid)
      {
        // Visited flags must be cleared before tracing, or groups marked by an earlier trace would
        // be skipped.
        CatenaryNetwork.ClearVisitedGroups(simulation);
        for (int i = 0; i < connectors.Count; i++)
        {
          // Only serial connectors carry a feeder, so power tracing starts from them; parallel
          // links are reached through the groups.
          if (connectors[i] is CatenarySerial)
          {
            CatenaryNetwork.PowerOnSetFeeders(connectors[i] as CatenarySerial);
          }
        }
      }
    }

  }
}
