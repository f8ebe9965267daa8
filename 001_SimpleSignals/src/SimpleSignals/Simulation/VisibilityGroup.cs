using System.Windows.Forms;

namespace SimpleSignals.Simulation
{
    /// <summary>
    /// A Group whose tracks share one visibility value. Each track added here is given this group
    /// through its VisibilityGroup property before it is added to the list.
    /// </summary>
    public class VisibilityGroup : Group
    {
        private double visibility;

        public double Visibility
        {
            get
            {
                return this.visibility;
            }
            set
            {
                if (this.visibility != value)
                {
                    this.visibility = value;
                }
            }
        }

        public VisibilityGroup(string id, string name, double visibility)
            : base(id, name)
        {
            this.visibility = visibility;
        }

        //Ensures full deallocation since this object may referenced Sim
        ~VisibilityGroup()
        {
            this.name = null;
            this.id = null;
            this.tracks.Clear();
            this.Simulation = null;
        }

        /// <summary>
        /// Adds a track (by description) to the current visibility group
        /// </summary>
        public void AddTrack(string name)
        {
            this.AttachGroupAndAdd(name);
        }

        /// <summary>
        /// Adds a block and all of its containing tracks to visibility group
        /// </summary>
        public void AddBlock(string name)
        {
            // Adds every track in the section, each looked up again by its description. An unknown
            // section ID gives a null section and the loop throws.
            Section referencedSection = simulation.SectionWithID(name);

            foreach (Track t in referencedSection.Tracks)
            {
                this.AttachGroupAndAdd(t.Description);
            }
        }

        private void AttachGroupAndAdd(string name)
        {
            // An unknown description gives a null track, and the next line throws before anything
            // is added.
            Track t = simulation.TrackByDescription(name);
            t.VisibilityGroup = this;
            this.tracks.Add(t);
        }


    }
}
