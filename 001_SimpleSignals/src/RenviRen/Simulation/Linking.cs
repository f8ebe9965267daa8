/*
 * Finds a switch in a list by its description.
 */
using System.Collections.Generic;

namespace SimpleSignals.Simulation
{
    public class Linking
    {
        public Linking()
        {
        }

        /// <summary>
        /// Scans in list order with exact, case-sensitive string comparison and returns the first
        /// match; returns null when nothing matches or the list is empty.
        /// </summary>
        public static Switch SwitchWithName(List<Switch> switches, string name)
        {
            Switch foundSwitch = null;
            foreach (Switch sw in switches) {
                if (sw.Description == name) {
                    foundSwitch = sw;
                    break;
                }
            }
            return foundSwitch;
        }
    }
}
