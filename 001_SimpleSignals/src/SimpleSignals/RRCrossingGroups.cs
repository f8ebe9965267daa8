/*
 * Holds a name and a list of Simulation.RRCrossing objects; the constructor sets the name and
 * starts the list empty.
 */
using System.Collections.Generic;

namespace SimpleSignals
{
	internal class RRCrossingGroups
	{
		private Simulation.Sim simulation;
		private List<Simulation.RRCrossing> groups;
		private string name;

		public RRCrossingGroups(string name)
		{
			this.Name = name;
			groups = new List<Simulation.RRCrossing>();
		}

		public string Name{
			get{
				return name;
			}
			set{
				name = value;
			}
		}

	}
}
