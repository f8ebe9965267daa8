using System;
using System.Collections.Generic;
using System.Text;
using SimpleSignals.Infrastructure;
using System.Security.Cryptography;
using Common.Helpers;
using System.Windows.Forms;

namespace SimpleSignals.Interlocking
{
  /// <summary>
  /// A class of objects that hold flank protection settings; a set of switches, mainly points, that are automatically
  /// thrown to specified positions when the trigger (usually a track section) is occupied.  The flank may also be associated
  /// with an approach lock.
  /// </summary>
  public class Flank
  {
    /// <summary>
    /// An empty string means not yet computed; the hash is cached and is not reset when switches
    /// are added.
    /// </summary>
    private string hash = "";
    private Track trigger;
    private List<FlankItem> protections;

    /// <summary>
    /// Initialise a new instance of this object
    /// </summary>
    public Flank()
    {
      protections = new List<FlankItem>();
    }
    /// <summary>
    /// Destructor, empty the protections collection and dissociate it with this instance
    /// </summary>
    ~Flank()
    {
      protections.Clear();
      protections = null;
      trigger = null;
    }
    /// <summary>
    /// Accesses a switch from the flank protection list by index
    /// </summary>
    public FlankItem this[int index]
    {
      get { return protections[index]; }
      set { protections[index] = value; }
    }
    /// <summary>
    /// Produce a list of switches that are associated with this flank, i.e. the switches
    /// that may be thrown in order to create the desired flank
    /// </summary>
    public Switch[] Switches
    {
      get
      {
        Switch[] switches = new Switch[protections.Count];
        for (int i = 0; i < protections.Count; i++)
        {
          switches[i] = protections[i].Item;
        }
        return switches;
      }
    }
    /// <summary>
    /// Identifies whether the flank has been set as established by the user, i.e. whether the
    /// correct points and any other trackwork is in the correct position
    /// </summary>
    public bool Ready
    {
      get
      {
        bool isReady = true;
        foreach (FlankItem SP in protections)
        {
          // Liberal wishes are left out of the check; any other item whose real-life state differs
          // makes the flank not ready. An empty flank is always ready.
          if (!SP.LiberalWish) isReady = isReady && SP.Item.SwitchStateRealLife == SP.RequiredState;
        }
        return isReady;
      }
    }
    /// <summary>
    /// The track section that triggers this flank
    /// </summary>
    public Track Trigger
    {
      get { return trigger; }
      set { trigger = value; }
    }
    /// <summary>
    /// The number of switches in this flank
    /// </summary>
    public int Count
    {
      get { return protections.Count; }
    }
    /// <summary>
    /// Gives a list of text items for display in a check list box
    /// </summary>
    public string[] Text
    {
      get
      {
        string[] items = new String[Count];
        for (int i = 0; i < Count; i++)
        {
          string wishExtra = "";
          if (protections[i].Wish) wishExtra = "{ Wish }";
          // A liberal wish label overrides a plain wish label.
          if (protections[i].LiberalWish) wishExtra = "{ Liberal Wish }";
          // Only the first letter of the state name is shown, e.g. N for Normal.
          items[i] = protections[i].Item.Description + ": " + protections[i].RequiredState.ToString().Substring(0, 1) + " " + wishExtra;
        }
        return items;
      }
    }

    /// <summary>
    /// The string representation of this flank, for debugging purposes
    /// </summary>
    /// <returns>The value of the object</returns>
    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      // Throws if Trigger has not been set, and so does Hash.
      sb.Append("Track " + trigger.Description);
      foreach (FlankItem sp in protections)
      {
        sb.Append(" " + sp.ToString());
      }
      return sb.ToString();
    }
    /// <summary>
    /// Add a switch to the flank.  If the switch is already present, change its state to suit the argument
    /// </summary>
    /// <param name="switchItem">The switch to be added to the flank</param>
    /// <param name="requiredState">The relative position; reverse, left, right, normal et cetera</param>
    /// <param name="isWish">If the route requires the switch to operate, but failure to do so is okay, e.g. if hauled by diesel the depot circuit is wished for</param>
    /// <param name="isLiberalWish">Also required for the depot circuit; if you set a flank as established it will throw the depot circuit points, but not check.  This means we don't check the manual state is fitting, but maybe we should</param>
    public void AddSwitch(Switch switchItem, Switch.State requiredState, bool isWish, bool isLiberalWish)
    {
      bool found = false;
      foreach (FlankItem FO in protections)
      {
        if (FO.Item == switchItem)
        {
          found = true;
          FO.RequiredState = requiredState;
          FO.Wish = isWish;
          // An existing item that becomes a wish keeps its old LiberalWish flag; only a non-wish
          // update changes it.
          if (FO.Wish) break;
          FO.LiberalWish = isLiberalWish;
          break;
        }
      }
      // Duplicates are matched by reference, so each switch appears at most once.
      if (!found) protections.Add(new FlankItem(switchItem, requiredState, isWish, isLiberalWish));
    }

    /// <summary>
    /// Hash function for this flank, to check for any infrastructure changes, e.g. edits to timatable files, or the like
    /// </summary>
    public string Hash
    {
      get
      {
        if (hash == "")
        {
          StringBuilder SB = new StringBuilder();
          SB.Append(this.ToString());
          // Characters outside ASCII become '?', so descriptions that differ only there give the
          // same hash.
          byte[] input = Encoding.ASCII.GetBytes(SB.ToString());
          byte[] hashSrc = new MD5CryptoServiceProvider().ComputeHash(input);
          StringBuilder sb = new StringBuilder(hashSrc.Length);
          for (int i = 0; i < hashSrc.Length; i++)
          {
            // Each byte becomes two uppercase hex digits, giving a 32-character MD5 string.
            sb.Append(hashSrc[i].ToString("X2"));
          }
          hash = sb.ToString();
        }
        return hash;
      }
      set { hash = value; }
    }

    /// <summary>
    /// Tells the flank to show itself, also cause the track section to occupy (for test purposes mainly, does not alter th track model state)
    /// </summary>
    public void Show()
    {
      // Show and Hide need Trigger to be set; they change the track display for testing.
      Trigger.Occupy();
      foreach (FlankItem SO in protections)
      {
        SO.Show();
      }
    }
    /// <summary>
    /// Tells the flank to stop showing itself and deoccupies the associated track section
    /// </summary>
    public void Hide()
    {
      Trigger.Deoccupy();
      foreach (FlankItem SO in protections)
      {
        SO.Hide();
      }
    }

    /// <summary>
    /// String representation to return for display in a list, calls to string
    /// </summary>
    public string ListString
    {
      get { return this.ToString(); }
    }
    /// <summary>
    /// Find a flankItem within this object that has the said name
    /// </summary>
    /// <param name="name">The description of the switch to find</param>
    /// <returns>The flank item describing the required switch</returns>
    public FlankItem WithName(string name)
    {
      FlankItem returnValue = null;
      foreach (FlankItem item in protections)
      {
        if(name == item.Item.Description)
        {
          returnValue = item;
          break;
        }
      }
      return returnValue;
    }
  }
}
