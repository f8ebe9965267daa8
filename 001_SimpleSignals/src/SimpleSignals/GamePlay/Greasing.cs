using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using SimpleSignals.Simulation;
using Common.Debug;
using Common.Helpers;
using SimpleSignals.Serialization;
using System.Diagnostics;
using SimpleSignals.Comm;
using SimpleSignals.GamePlay;

namespace SimpleSignals.GamePlay
{
  /// <summary>
  /// Management object for the greasing tours
  /// </summary>
  public class Greasing
  {
    private List<GreasingTour> tours;
    private Simulation.Sim simulation;
    private bool lateNightTripWire;
    private int greasingProbability;

    /// <summary>
    /// Number of tours
    /// </summary>
    public int Count
    {
      get { return tours.Count; }
    }
    /// <summary>
    /// The specified greasing tour
    /// </summary>
    public GreasingTour this[int index]
    {
      get { return tours[index]; }
    }
    /// <summary>
    /// The simulation object handling the current instance
    /// </summary>
    public Simulation.Sim Simulation
    {
      get { return simulation; }
      set { simulation = value; }
    }
    /// <summary>
    /// The likelihood that a greasing tour will be ran in a given day
    /// </summary>
    public int GreasingProbability
    {
      get { return greasingProbability; }
      set { greasingProbability = value; }
    }

    /// <summary>
    /// Hook for the schedule form in the case of a greasing timetable update
    /// </summary>
    public event GreasingUpdated greasingUpdated;

    /// <summary>
    /// Initialise a new instance of the object
    /// </summary>
    /// <param name="simulation">The simulation object</param>
    /// <param name="greasingProbability">How likely is it that a tour will be ran?</param>
    public Greasing(Simulation.Sim simulation, int greasingProbability)
    {
      tours = new List<GreasingTour>();
      this.Simulation = simulation;
      GreasingProbability = greasingProbability;
      foreach (Switch S in simulation.switches)
      {
        // Subscribes to every switch that exists now; switches added later are not watched.
        S.stateChangeRealLife += new SwitchStateRealLifeChange(Switch_stateChangeRealLife);
      }

    }

    /// <summary>
    /// Release memory back to operating system
    /// </summary>
    internal void Unload()
    {
      foreach (GreasingTour GT in tours)
      {
        GT.Unload();
      }
      tours.Clear();
      foreach (Switch S in simulation.switches)
      {
        // A new delegate for the same instance method compares equal, so this removes the handler
        // added in the constructor.
        S.stateChangeRealLife -= new SwitchStateRealLifeChange(this.Switch_stateChangeRealLife);
      }
      simulation = null;
    }

    /// <summary>
    /// Build the object from the infrastructure file
    /// </summary>
    /// <param name="greasingTours">XML containing the data for all tours</param>
    public void Load(XmlDataDocument greasingTours)
    {
      XmlNodeList tourList = greasingTours.GetElementsByTagName("Tour");
      foreach (XmlNode tour in tourList)
      {
        GreasingTour GT = new GreasingTour(tour.Attributes["name"].Value, simulation);
        foreach (XmlNode switchItem in tour.ChildNodes)
        {
          Switch S = this.Simulation.SwitchByName(switchItem.Attributes["name"].Value);
          if (S == null) throw new Exception("Switch '" + switchItem.Attributes["name"].Value + "' does not exist.  Check the GreasingTours data.");
          // timeOffset is read as whole minutes; Update and the switch handler both treat Time as
          // minutes.
          GT.AddSwitch(S, Convert.ToInt32(switchItem.Attributes["timeOffset"].Value));
        }
        tours.Add(GT);
      }
    }

    /// <summary>
    /// The main per-update method of the greasing object.  This is threaded, called from Update, and specifically designed TO BE THREAD SAFE.
    /// This means you have to be careful with timers and asynchronous events, especially if there are threaded elements, where a timer tick is not synchronised
    /// with model updates
    /// </summary>
    internal void Update()
    {
      if (simulation != null)
      {
        if (simulation.timer != null)
        {
          // Fires once per night: the trip wire is set at 23:00 or later and only cleared during
          // hour 0. Scheduling uses Now plus 1 hour, which falls on the next day.
          if (simulation.timer.Now.Hour >= 23 && !lateNightTripWire)
          {
            ScheduleGreasing(simulation.timer.Now.AddHours(1));
            lateNightTripWire = true;
          }
          if (lateNightTripWire)
          {
            if (simulation.timer.Now.Hour == 0) lateNightTripWire = false;
          }
          for (int i = 0; i < tours.Count; i++)
          {
            GreasingTour GT = tours[i];
            // A due tour starts walking to its current switch; StartTime is set to MaxValue so
            // this runs only once.
            if (GT.StartTime < simulation.timer.Now)
            {
              GT.Active = true;
              GT.WalkingTimeTarget = simulation.timer.Now.AddMinutes(GT.Current.Time);
              GT.startTime = DateTime.MaxValue;
            }
          }
          for (int i = 0; i < tours.Count; i++)
          {
            GreasingTour GT = tours[i];
            // On arrival, the throw request is made and the target is cleared so it is not
            // repeated.
            if (GT.Active && GT.WalkingTimeTarget <= simulation.timer.Now)
            {
              GT.WalkingTimeTarget = DateTime.MaxValue;
              GT.RequestThrow();
            }
          }
          for (int i = 0; i < tours.Count; i++)
          {
            GreasingTour GT = tours[i];
            // A strict comparison, so the call is repeated only after its target time has passed.
            if (GT.Active && GT.CallTimeTarget < simulation.timer.Now)
            {
              GT.CallTimeTarget = DateTime.MaxValue;
              GT.RequestThrow();
            }
          }
        }
      }
    }

    private void Switch_stateChangeRealLife(object sender, SwitchStateChangeArgs e)
    {
      for (int i = 0; i < tours.Count; i++)
      {
        GreasingTour GT = tours[i];
        // Any real-life move of the tour's current switch advances the tour; the last switch does
        // not advance.
        if (GT.Current.Sw == (sender as Switch) && GT.HasNext())
        {
          GT.Next();
          // Example: Time 5 gives a walk of 285 to 314 seconds, since Random.Next excludes its
          // upper bound.
          GT.WalkingTimeTarget = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(GT.Current.Time * 60 - 15, GT.Current.Time * 60 + 15));
        }
      }
    }

    /// <summary>
    /// String representation of the collection
    /// </summary>
    /// <returns></returns>
    public string[] ToArray()
    {
      List<string> strings = new List<string>();
      for (int i = 0; i < tours.Count; i++)
      {
        GreasingTour GT = tours[i];
        if (GT.StartTime < DateTime.MaxValue)
        {
          strings.Add(GT.Name);
          strings.Add("--------------------");
          strings.Add(" ");
          strings.Add("StartTime: " + GT.StartTime);
          strings.Add(" ");
          foreach (GreasingItem GI in GT.tour)
          {
            strings.Add("  Switch: " + GI.Sw.Description + "  +" + GI.Time);
          }
          strings.Add(" ");
        }
        else
        {
          strings.Add(GT.Name);
          strings.Add("--------------------");
          strings.Add(" ");
          strings.Add(" - Not Scheduled - ");
          strings.Add(" ");
          strings.Add(" ");
        }
      }
      return strings.ToArray();
    }
    /// <summary>
    /// Randomly schedule the greasing tours for the given day
    /// </summary>
    /// <param name="day">The day for which the tours are scheduled</param>
    public void ScheduleGreasing(DateTime day)
    {
      // A fresh Random for each call, not the simulation's RandomProvider, so tour scheduling is
      // not repeatable from the simulation seed.
      Random R = new Random();
      for (int i = 0; i < tours.Count; i++)
      {
        GreasingTour GT = tours[i];
        // Next(100) gives 0 to 99, so a probability of 0 still runs 1 time in 100, and 99 or more
        // always runs.
        if (R.Next(100) <= GreasingProbability)
        {
          if (!DateHelper.IsWeekend(day) && !DateHelper.IsHoliday(day))
          {
            // 32400 to 35999 seconds after midnight.
            int time = R.Next(32400, 36000); //between 09:00 and 10:00
            DateTime possibleTime = day.Date.AddSeconds(time);
            // A slot already past is not moved; the tour goes unscheduled for that day.
            if (simulation.timer.Now < possibleTime) GT.SetStartTime(possibleTime);
            else GT.SetStartTime(DateTime.MaxValue);
          }
          else GT.SetStartTime(DateTime.MaxValue);
        }
        else GT.SetStartTime(DateTime.MaxValue);
      }
      if (greasingUpdated != null) greasingUpdated(this);
    }

    /// <summary>
    /// Save this object's state to the current save state
    /// </summary>
    /// <param name="saveObj">Save object containing the greasing tour data</param>
    internal void Save(SimLoadSave saveObj)
    {
      foreach (GreasingTour GT in tours)
      {
        SimLoadSave.GreaseTourData gTD = new SimLoadSave.GreaseTourData();
        {
          gTD.Active = GT.Active;
          gTD.CallTimeTarget = GT.CallTimeTarget;
          gTD.Index = GT.Index;
          gTD.name = GT.Name;
          gTD.StartTime = GT.startTime;
          gTD.WalkingTimeTarget = GT.WalkingTimeTarget;
        };
        saveObj.greaseTourData.Add(gTD);
      }
    }
    /// <summary>
    /// Read the last save state back into this object
    /// </summary>
    /// <param name="saveObj">Save object containing the greasing tour data</param>
    internal void Load(SimLoadSave saveObj)
    {
      foreach (SimLoadSave.GreaseTourData gtd in saveObj.greaseTourData)
      {
        // A saved tour missing from the current file makes gt null, and the next line throws.
        GreasingTour gt = tours.Find(delegate(GreasingTour gT) { return gT.Name == gtd.name; });
        gt.Active = gtd.Active;
        gt.Index = gtd.Index;
        gt.SetStartTime(gtd.StartTime);
        gt.WalkingTimeTarget = gtd.WalkingTimeTarget;
        gt.CallTimeTarget = gtd.CallTimeTarget;
      }
      if (greasingUpdated != null) greasingUpdated(this);
    }
    /// <summary>
    /// Hook a greasing tour that has called the signaller to the conversation object
    /// </summary>
    /// <param name="conversation">The current conversation</param>
    /// <param name="resultType">The type of conversation, which has already been validated</param>
    /// <param name="callerID">The ID of the caller</param>
    internal void ConnectConversation(CommConversation conversation, string resultType, string callerID)
    {
      foreach (GreasingTour gt in tours)
      {
        // The tour name is the caller ID; every tour with that name is connected.
        if (callerID == gt.Name) gt.ConnectConversation(conversation, resultType);
      }
    }
  }
}
