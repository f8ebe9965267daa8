using System;
using System.Collections.Generic;
using System.ComponentModel;
using SimpleSignals.Interlocking;
using SimpleSignals.Serialization;
using Common.Helpers;
using Common.Debug;
using SimpleSignals.Infrastructure;

namespace SimpleSignals.Simulation
{
  /// <summary>
  /// A class of objects that control the OHL power to groups of feeder (i.e. serial) catenary sections.  Allows simulation of catenary power failure.
  /// </summary>
  public class CatenarySuperGroup
  {
    private string name;
    private string description;
    private Sim simulation;
    private List<CatenaryGroup> groups;
    private bool powered = true;
    /// <summary>
    /// MaxValue means no failure is pending; timer_onTimeChange never fires at MaxValue.
    /// </summary>
    private DateTime toResume = DateTime.MaxValue;

    /// <summary>
    /// A friendly description for this catenary super group, usually referred to in all listboxes and ddl
    /// </summary>
    [Description("The friendly name used to refer to this super group.")]
    [Category("Properties")]
    public string Description
    {
      get { return description; }
      set { description = value; }
    }
    /// <summary>
    /// Identifier for this super group, a short string that is used specifically in code
    /// </summary>
    [Description("The identifier used to refer to this super group.")]
    [Category("Properties")]
    public string Name
    {
      get { return name; }
      set { name = value; }
    }
    /// <summary>
    /// Whether catenary is Powered from this supergroup; i.e. does it energise relevant groups, and thus allow users to draw power
    /// </summary>
    public bool Powered
    {
      get { return powered; }
      set 
      { 
        powered = value;
        // The setter stores the flag and then pushes it to every member group.
        if (powered) EnableGroups();  //turn on all groups in the supergroup
        else DisableGroups(); //turn off all groups in the supergroup
      }
    }
    /// <summary>
    /// Return the name
    /// </summary>
    /// <returns></returns>
    public override string  ToString()
    {
      return Name;
    }
    /// <summary>
    /// The Simulation with which this object is associated
    /// </summary>
    [Category("Properties")]
    [Description("The associated simulation object.")]
    public Sim Simulation
    {
      get { return simulation; }
      set 
      { 
        simulation = value;
        // Each assignment adds another handler and the old timer's handler is never removed, so
        // this should be set once per simulation.
        simulation.timer.onTimeChange += new TimeChange(timer_onTimeChange);
      }
    }

    /// <summary>
    /// Create a new catenary super group; these are assigned to individual groups using the designer
    /// </summary>
    /// <param name="name">The identifier for this super group, referred to by the groups, and generally by code</param>
    /// <param name="id">The friendly name for this object, used in listboxes, ddl et cetera</param>
    public CatenarySuperGroup(string name, string id)
    {
      // The constructor arguments are swapped against the properties: id becomes Description and
      // name becomes Name.
      Description = id;
      Name = name;
      groups = new List<CatenaryGroup>();
    }

    /// <summary>
    /// Add a group to this supergroup, i.e. associate the group, using its short name, with this supergroup for the purpose
    /// of applying power, or cutting power in the event of emergencies
    /// </summary>
    /// <param name="name">Identifier of the group to add to this supergroup</param>
    public void AddGroup(string name)
    {
      bool found = false;
      // AddGroup needs Simulation to be set first, since it reads simulation.catenaryGroups.
      foreach (CatenaryGroup cg in simulation.catenaryGroups)
      {
        if (cg.ID == name)
        {
          // Only the first group with a matching ID is linked; it then points back to this
          // supergroup.
          cg.SuperGroup = this;
          groups.Add(cg);
          found = true;
          break;
        }
      }
      // An unknown ID throws, so a bad designer entry stops the load instead of being ignored.
      if (!found) throw new Exception("Unable to add Catenary Group '" + name + "' to Super Catenary Group '" + Name + "'.");
    }
    /// <summary>
    /// The time at which the supergroup will be re-powered following an irregular power failure
    /// </summary>
    [Category("Properties")]
    [Description("The time at which the supergroup will be re-powered following an irregular power failure.")]
    public DateTime ToResume
    {
      get { return toResume; }
      set { toResume = value; }
    }
    /// <summary>
    /// Trigger an irregular failure of this catenary supergroup, i.e. loss of power for a specified duration
    /// </summary>
    /// <param name="lengthOfFailureInSeconds">How long will the supergroup remain unpowered</param>
    public void TriggerFailure(int lengthOfFailureInSeconds)
    {
      TurnOffForNSeconds(lengthOfFailureInSeconds);
      if (Simulation.Console != null) Simulation.Console.Write("Catenary Super Group '" + Description + "' has suffered a power failure.", Severity.Advice);
    }

    /// <summary>
    /// Control the loss of power for a specified length of time.  The TimeChange event detects when the target
    /// time has elapsed, and then EnableGroups is called, repowering all groups in the supergroup
    /// </summary>
    /// <param name="lengthOfFailureInSeconds">The time period of power loss</param>
    private void TurnOffForNSeconds(int lengthOfFailureInSeconds)
    {
      DisableGroups();
      // Example: at 10:00:00 with 90 seconds, power resumes on the first time change after
      // 10:01:30. The powered flag is not cleared here.
      ToResume = simulation.timer.Now.AddSeconds(lengthOfFailureInSeconds);
    }
    /// <summary>
    /// An event handler method, checks whether the power should resume, i.e. the power outage has finished
    /// </summary>
    /// <param name="sender">The timer</param>
    /// <param name="e">The simulation time event</param>
    void timer_onTimeChange(object sender, TimeChangeEventArgs e)
    {
      // Strictly later than Now, so the outage lasts at least the full length; resetting to
      // MaxValue first stops a second repower.
      if (ToResume < simulation.timer.Now)
      {
        ToResume = DateTime.MaxValue;
        EnableGroups();
      }
    }
    /// <summary>
    /// Set all member groups to unpowered
    /// </summary>
    private void DisableGroups()
    {
      for (int i = 0; i < groups.Count; i++)
      {
        groups[i].Powered = false;
      }
    }
    /// <summary>
    /// Set all member groups to powered
    /// </summary>
    private void EnableGroups()
    {
      for (int i = 0; i < groups.Count; i++)
      {
        groups[i].Powered = true;
      }
    }

    /// <summary>
    /// Read the last save state back into this object
    /// </summary>
    /// <param name="saveObj">Save object containing all the catenary supergroups</param>
    internal void Load(SimLoadSave saveObj)
    {
      // Find returns null if this supergroup was not saved, and the next line then throws.
      SimLoadSave.CatenarySuperGroupData csds = saveObj.catenarySuperGroupData.Find(delegate(SimLoadSave.CatenarySuperGroupData csgd) { return csgd.name == name; });
      // Only the fields are restored; member groups are not re-enabled or disabled here.
      powered = csds.powered;
      toResume = csds.toResume;
    }

    /// <summary>
    /// Save this object's state to the current save state
    /// </summary>
    /// <param name="saveObj">Save object containing the catenary supergroups</param>
    internal void Save(SimLoadSave saveObj)
    {
      SimLoadSave.CatenarySuperGroupData csds = new SimLoadSave.CatenarySuperGroupData();
      {
        csds.name = name;
        csds.powered = powered;
        csds.toResume = toResume;
      };
      saveObj.catenarySuperGroupData.Add(csds);
    }
  }
}
