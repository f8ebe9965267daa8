using System;
using Common.Helpers;

namespace SimpleSignals.Vehicles
{
  /// <summary>
  /// A class of objects that represent either the locomotive or a wagon (formally carriage) that has been selected by the 
  /// user for a spare train, or the 'virtual train' generator in the panel
  /// </summary>
  [Serializable]
  public class RollingStock
  {
    /// <summary>
    /// Default weight of a loaded vehicle
    /// </summary>
    public const int DEFAULT_LOADED = 15000;
    /// <summary>
    /// Default weight of an unloaded vehicle
    /// </summary>
    public const int DEFAULT_UNLOADED = 5000;
    /// <summary>
    /// A type of coupler fitted to the vehicle
    /// </summary>
    public enum CouplerType
    {
      /// <summary>
      /// Locomotives and carriages where there is no active coupling mechanism
      /// </summary>
      NoCoupler = -1,
      /// <summary>
      /// A generic drawbar
      /// </summary>
      General = 0,
      /// <summary>
      /// UIC standard drawbar
      /// </summary>
      UIC = 1,
      /// <summary>
      /// A high automatic coupler
      /// </summary>
      AutomaticHigh = 2,
      /// <summary>
      /// A low automatic coupler
      /// </summary>
      AutomaticLow = 3,
      /// <summary>
      /// DB automatic coupler
      /// </summary>
      AutomaticDB = 4
    }

    private string description;
    private int length;
    private bool isSteamLoco;
    /// <summary>
    /// These defaults apply only to the parameterless constructor; the copy constructor takes the
    /// source's weights.
    /// </summary>
    private int weightUnloaded = RollingStock.DEFAULT_UNLOADED;
    private int weightLoaded = DEFAULT_LOADED;
    private int maximumSpeed;
    private bool passengerCar;
    private bool loaded;
    private bool hasTraction;
    private bool hasPantograph;
    private bool isImmobilized;
    private bool pantographIsUp;
    private RollingStock.CouplerType coupler;
    /// <summary>
    /// In watts; zero for vehicles with no motive power.
    /// </summary>
    private int power;

    /// <summary>
    /// Describe this rolling stock for the player
    /// </summary>
    public string Description
    {
      get { return description; }
      set { description = value; }
    }
    /// <summary>
    /// Length of the vehicle, including couplers, operating walkways between carriages et cetera
    /// </summary>
    public int Length
    {
      get { return length; }
      set { length = value; }
    }
    /// <summary>
    /// Determine whether the vehicle is a steam loco
    /// </summary>
    public bool IsSteamLoco
    {
      get { return isSteamLoco; }
      set { isSteamLoco = value; }
    }
    /// <summary>
    /// The speed to which this vehicle may be restricted by the standard train controller
    /// </summary>
    public int MaximumSpeed
    {
      get { return maximumSpeed; }
      set { maximumSpeed = value; }
    }
    /// <summary>
    /// Weight of this vehicle if unloaded, assuming the vehicle can carry a payload
    /// </summary>
    public int WeightUnloaded
    {
      get { return weightUnloaded; }
      set { weightUnloaded = value; }
    }
    /// <summary>
    /// Weight of this vehicle, assuming it is loaded with the full carriable payload
    /// </summary>
    public int WeightLoaded
    {
      get { return weightLoaded; }
      set { weightLoaded = value; }
    }
    /// <summary>
    /// Determines whether this vehicle is a passenger car
    /// </summary>
    public bool PassengerCar
    {
      get { return passengerCar; }
      set { passengerCar = value; }
    }
    /// <summary>
    /// Whether this vehicle is loaded
    /// </summary>
    public bool Loaded
    {
      get { return loaded; }
      set { loaded = value;}
    }
    /// <summary>
    /// Does this vehicle have traction, i.e. is it a locomotive
    /// </summary>
    public bool HasTraction
    {
      get { return hasTraction; }
      set { hasTraction = value; }
    }
    /// <summary>
    /// Whether this vehicle has a pantograph
    /// </summary>
    public bool HasPantograph
    {
      get { return hasPantograph; }
      set { hasPantograph = value; }
    }
    /// <summary>
    /// Is the vehicle immobilized on all axles, meaning no brake cylinder pressure will be generated in this vehicle
    /// </summary>
    public bool IsImmobilized
    {
      get { return isImmobilized; }
      set { isImmobilized = value; }
    }
    /// <summary>
    /// Is the pantograph raised
    /// </summary>
    public bool PantographIsUp
    {
      get { return pantographIsUp; }
      set { pantographIsUp = value; }
    }
    /// <summary>
    /// Coupler strength
    /// </summary>
    public RollingStock.CouplerType Coupler
    {
      get { return coupler; }
      set { coupler = value; }
    }
    /// <summary>
    /// The power in Watts if the rolling stock has motive power, otherwise zero
    /// </summary>
    public int Power
    {
      get { return power; }
      set { power = value; }
    }
    /// <summary>
    /// Returns the current weight, either loaded or unloaded depending on whether the vehicle is loaded
    /// </summary>
    public int Weight
    {
      get
      {
        // Example: with the defaults, a loaded vehicle gives 15000 and an unloaded one 5000.
        if (Loaded) return WeightLoaded;
        else return WeightUnloaded;
      }
    }

    /// <summary>
    /// Construct a new instance; includes the default empty and loaded weights, which can be changed by the user
    /// </summary>
    public RollingStock()
    {
    }

    /// <summary>
    /// Construct a new instance based on an existing instance, for copying a vehicle around a spare train, or maybe even
    /// a fixed consist
    /// </summary>
    /// <param name="rollingStock">The source object to copy</param>
    public RollingStock(RollingStock rollingStock)
    {
      Coupler = rollingStock.Coupler;
      Description = rollingStock.Description;
      HasPantograph = rollingStock.HasPantograph;
      HasTraction = rollingStock.HasTraction;
      // The immobilised flag is always cleared on a copy rather than taken from the source.
      IsImmobilized = false; //reset each time
      // PantographIsUp is not copied, so every copy starts with the pantograph down.
      Loaded = rollingStock.loaded;
      Length = rollingStock.Length;
      MaximumSpeed = rollingStock.MaximumSpeed;
      WeightLoaded = rollingStock.WeightLoaded;
      WeightUnloaded = rollingStock.WeightUnloaded;
      Power = rollingStock.Power;
      PassengerCar = rollingStock.PassengerCar;
      IsSteamLoco = rollingStock.IsSteamLoco;
    }
    /// <summary>
    /// Return a friendly description of the rolling stock
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return "{ " + Description + " " + (Loaded ? "Loaded" : "Unloaded") + " }";
    }
  }
}
