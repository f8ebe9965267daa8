/*
 * Models a bridge by its position and by who holds its interlocking, and Safe combines the two
 * into a single condition.
 */
using System.Collections.Generic;

namespace SimpleSignals.Simulation
{
    public class Bridge
    {
        private List<BridgeItem> Item; // placeholder
        public BridgeStatus State; // position of the bridge
        public InterlockingStatus Interlocking; // who controls the bridge
        private bool safe;
        /// <summary>
        /// True only when the interlocking is Available and the bridge is Closed. Any other pair,
        /// such as Closed but GivenAway, gives false.
        /// </summary>
        public bool Safe
        {
            get
            {
                if (Interlocking == InterlockingStatus.Available && State == BridgeStatus.Closed)
                    return true;
                else
                    return false;
            }
        }

        public enum BridgeStatus { Open, Opening, Closed, Closing, Broken }
        public enum InterlockingStatus { Available, GivenAway, Token, GivenBack }
    }
}
