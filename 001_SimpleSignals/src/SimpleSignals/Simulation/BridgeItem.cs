/*
 * Wraps a Bridge group for route checks. IsSafeForRoute returns BridgeGroup.Safe and throws if
 * BridgeGroup has not been assigned.
 */
using SimpleSignals.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Windows.Forms;

namespace SimpleSignals.Simulation
{
	/// <summary>
	/// Represents a group of bridges spanning track sections.
	/// </summary>
	public class BridgeItem
	{
		private Bridge bridgeGroup;

		public Bridge BridgeGroup{
			get{ return bridgeGroup; }
			set{ bridgeGroup = value; }
		}

		public bool IsSafeForRoute{
			get{
				if (BridgeGroup.Safe) return true;
				else return false;
			}
		}

        public BridgeItem()
        {
        }
	}
}
