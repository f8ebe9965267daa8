using System;

namespace SimpleSignals.Vehicles
{
  /// <summary>
  /// A temporary class to store additional data for a System.Windows.Forms.ListView item, to use with the physics SpareTrains stack
  /// </summary>
  [Serializable]
  public class StackHelper
  {
    /// <summary>
    /// ID of the consist template - an index in the physics ConsistTemplates collection
    /// </summary>
    public int ConsistTemplate;
    /// <summary>
    /// Whether a spare train has been checked out
    /// </summary>
    public bool checkedOut;
    /// <summary>
    /// Human-friendly description of the spare train, for display to the user
    /// </summary>
    public string SpareTrainDescription;
    /// <summary>
    /// Date until which the spare train remains available
    /// </summary>
    public DateTime ValidUntil = DateTime.MinValue;
    /// <summary>
    /// Whether a spare train is 'randomly available' from the depot when required
    /// </summary>
    public bool randomlyAvailable;
    /// <summary>
    /// Likelihood of availability of at least one spare train is the next search (not guaranteed)
    /// </summary>
    public int ChanceOfAvailability;
    /// <summary>
    /// ID of the physics model that describes this train.  This is used to build the train when spawning, because building
    /// it in realtime may waste too much time (especially for large trains like freight, algorithmic complexity rears its head here)
    /// If the physics models change dramatically this is invalid et cetera.
    /// </summary>
    public int PhysicsTemplateID;
  }
}
