using System.Collections.Generic;
using SimpleSignals.Simulation;
using SimpleSignals.GamePlay;

namespace SimpleSignals.Infrastructure
{
    public class CatenaryNetwork
    {
        /// <summary>
        /// Only a serial connector starts loss propagation; any other connector type is ignored
        /// here. The caller must clear the Visited flags first, because a group already marked is
        /// skipped.
        /// </summary>
        public static void PropagateLoss(CatenaryConnector connector)
        {
            if (connector is CatenarySerial)
            {
                //If starting with a serial catenary we propagate the loss from the group it is in,
                //but, we only proceed with propagating the loss if the catenary group has not been visited before
                CatenaryGroup group = ((CatenarySerial)connector).CatenaryGroup;
                if (!group.Visited)
                {
                    group.Visited = true;
                    //Get a list of all the parallel catenaries from this group and propagate the loss to the other sub groups
                    //but we only go down parallel connectors not serial ones!.. we will get them from the catenary groups
                    for (int i = 0; i < group.ConnectorCount; i++)
                    {
                        // Only closed parallel links carry the loss; serial connectors in a group
                        // are reached through their own feeder trip.
                        if (group[i] is CatenaryParallel && ((CatenaryParallel)group[i]).State == CatenaryConnector.Status.Closed)
                        {
                            //An additional check has been added to not propagate loss to an already visited catenary group and the direction of 
                            //the parallel catenary to check
                            //Check whether the source or the destination of the parallel catgroup is this one
                            //then determine which one is the downstream group to which the power is Propagated to
                            //Determine whether this catenaryParallel is a source to this loss group
                            if (((CatenaryParallel)group[i]).Source == group)
                            {
                                PropagateLoss(((CatenaryParallel)group[i]), group);//Destination is the downstream group
                            }
                            else
                            {
                                PropagateLoss(((CatenaryParallel)group[i]), group);//Source is the downstream group
                            }
                        }
                    }
                    // The group is disabled after its neighbours are visited, and Visited stops
                    // cycles in the ring of groups.
                    group.Disable();
                    group.Feeder = "";
                }
            }//Done propagating our loss via the serial due to device or external trip of our main source


        }//Done propagate
        /// <summary>
        /// Moves the loss across a parallel link to the group on the far side from the one it came
        /// from.
        /// </summary>
        public static void PropagateLoss(CatenaryConnector connector, CatenaryGroup from)
        {
            if (connector is CatenaryParallel)
            {
                //In this case we arrive to a parallel connection from a catenary group, we now propagate the loss
                //Determine the downstreamGroup, the group source pointed by this parallel group connector
                CatenaryGroup group = GetDownStreamGroup(from, (CatenaryParallel)connector);
                if (!group.Visited)
                {
                    group.Visited = true;
                    //Do a for loop over all of this groups catenaryconnectors
                    for (int i = 0; i < group.ConnectorCount; i++)
                    {
                        if (group[i] is CatenaryParallel && ((CatenaryParallel)group[i]).State == CatenaryConnector.Status.Closed)
                        {//While we loop over all the connectors we check for parallel connectors that are closed
                            //So we only propagate on closed cat parallel groups
                            //Propagate the loss to these downstream groups
                            if (((CatenaryParallel)group[i]).Source == group)
                            {
                                PropagateLoss(((CatenaryParallel)group[i]), group);//Destination is the downstream group
                            }
                            else
                            {
                                PropagateLoss(((CatenaryParallel)group[i]), group);//Source is the downstream group
                            }
                        }
                    }//If all fails we clear this groups loss of propagation
                    group.Disable();
                    group.Feeder = "";
                }
            }//Done with parallel group updating
            //Done propagating all across the loss network
        }
        /// <summary>
        /// Returns the end of the link that is not the given group; if neither end matches, it
        /// returns Destination.
        /// </summary>
        private static CatenaryGroup GetDownStreamGroup(CatenaryGroup from, CatenaryParallel catenaryParallel)
        {
            //Determine the downstreamGroup, the group source person pointed by this parallel group connector.
            if (catenaryParallel.Destination == from) { return catenaryParallel.Source; }
            else { return catenaryParallel.Destination; }//Done with our from and determine the return group
        }

        //The system has to be checked for live catenary on this call.
        public static void PowerOnSetFeeders(CatenarySerial serialConnector)
        {

            // An open or tripped serial connector does not feed anything.
            if (serialConnector.State == CatenaryConnector.Status.Closed)
            {
                CatenaryGroup group = serialConnector.CatenaryGroup;
                if (group.Earthed == false)
                {
                    group.Feeder = serialConnector.Feeder;
                    group.Enable();
                    group.Visited = true;
                    for (int i = 0; i < group.ConnectorCount; i++)
                    {
                        // A non-null result means another live feeder or an earthed group was
                        // reached. The group's own feeder is tripped, and the other feeder is
                        // tripped too when it differs.
                        string feeder = PowerOnSetFeeders(group, group[i], group.Feeder);
                        if (feeder != null)
                        {
                            // A fault!.. trip the other feeder
                            ClearVisitedGroups(group.Simulation);
                            // Read after ClearVisitedGroups but before any trip, because the trip
                            // clears group.Feeder to an empty string.
                            string feeder2 = group.Feeder;
                            TriggerTrip(feeder2, group.Simulation);
                            if (feeder2 != feeder)
                            {
                                ClearVisitedGroups(group.Simulation);
                                TriggerTrip(feeder, group.Simulation);
                            }

                        }
                    }
                }
                else
                {
                    //The feeder is earthed kick all the feeders on this feeder in question
                    ClearVisitedGroups(group.Simulation);
                    TriggerTrip(serialConnector.Feeder, group.Simulation);
                }
            }//The system has a closed serial connector.. from which we continue with the checks on it
        }//Done powering the network on

        /// <summary>
        /// Returns null when no conflict is found; otherwise it returns the feeder that should be
        /// tripped. The first conflict ends the search.
        /// </summary>
        public static string PowerOnSetFeeders(CatenaryGroup from, CatenaryConnector catenaryConnector, string feeder)
        {
            if (catenaryConnector is CatenarySerial && ((CatenarySerial)catenaryConnector).State == CatenaryConnector.Status.Closed)
            {
                if (((CatenarySerial)catenaryConnector).Feeder != feeder)//The loop from back to our destination
                {//There seems to be a catenary fault due to a connected feeder. We have to kill one fault.

                    return ((CatenarySerial)catenaryConnector).Feeder;//Lets return the other feeder
                }
            }
            if (catenaryConnector is CatenaryParallel && ((CatenaryParallel)catenaryConnector).State == CatenaryConnector.Status.Closed)
            {
                //Determine the downstreamGroup, the group source person pointed by this parallel group connector.
                CatenaryGroup group = GetDownStreamGroup(from, (CatenaryParallel)catenaryConnector);
                //PowerOnSetFeeder must not occur across isolated or earthed groups.
                if (group.Earthed == false)
                {
                    if (!group.Visited)
                    {
                        group.Visited = true;
                        //Set our groups feeder to that of the input feeder
                        group.Feeder = feeder;
                        group.Enable();
                        //Go to the next level..
                        for (int i = 0; i < group.ConnectorCount; i++)
                        {
                            string feede = PowerOnSetFeeders(group, group[i], feeder);
                            if (feede != null) { return feede; }
                        }
                    }
                }
                else
                {
                    //Boss i have to earth this..
                    group.Simulation.salary.Update(Salary.SalaryValues.PoweringEarthedCatenary);
                    return from.Feeder;
                }//Done earthing and fault registarion
            }//Done with our visited group updating
            return null;
        }//Done catenary power

        public static void ClearVisitedGroups(Sim simulation)
        {
            foreach (CatenaryGroup cg in simulation.catenaryGroups)
            {
                cg.Visited = false;//Clear all te visited sets
            }
        }

        /// <summary>
        /// Collects every closed-or-open serial connector on the feeder first, then trips each one.
        /// Visited is cleared before each propagation so that every loss walk starts fresh.
        /// </summary>
        internal static void TriggerTrip(string feeder, Sim simulation)
        {
            Queue<CatenarySerial> catgroupQueue = new Queue<CatenarySerial>();
            for (int i = 0; i < simulation.catenarySystem.Count; i++)
            {
                if (simulation.catenarySystem[i] is CatenarySerial)
                {
                    CatenarySerial catSerial = simulation.catenarySystem[i] as CatenarySerial;
                    if (catSerial.Feeder == feeder)
                    {
                        catgroupQueue.Enqueue(catSerial);
                    }
                }
            }
            while (catgroupQueue.Count > 0)
            {
                CatenarySerial catSerial = catgroupQueue.Dequeue();
                catSerial.State = CatenaryConnector.Status.Tripped;
                ClearVisitedGroups(simulation);
                PropagateLoss(catSerial);
            }
        }

        internal static void PropagatePower(CatenarySerial catenarySerial)
        {
            ClearVisitedGroups(catenarySerial.CatenaryGroup.Simulation);
            PowerOnSetFeeders(catenarySerial);
        }

        /// <summary>
        /// Depth-first search for a closed serial connector reachable through closed parallel
        /// links, skipping the link it came in on. An empty string means no feeder was found or the
        /// group was already visited.
        /// </summary>
        internal static string GetUpdatedFeeder(CatenaryParallel connector, CatenaryGroup group)
        {
            if (!group.Visited)
            {
                group.Visited = true;
                for (int i = 0; i < group.ConnectorCount; i++)
                {
                    CatenaryConnector c = group[i];
                    if (c is CatenaryParallel)
                    {
                        if ((c as CatenaryParallel).State == CatenaryConnector.Status.Closed && c != connector)
                        {
                            CatenaryGroup newgroup = GetDownStreamGroup(group, c as CatenaryParallel);
                            string feeder = GetUpdatedFeeder(c as CatenaryParallel, newgroup);
                            if (feeder != "") { return feeder; }
                        }
                    }
                    else
                    {
                        CatenarySerial series = c as CatenarySerial;
                        if (series.State == CatenaryConnector.Status.Closed)
                        {
                            return series.Feeder;
                        }

                    }
                }
                //If we get here we have not found a closed series connection so we must clear our feeder."
                return "";
            }

            return "";
        }
    }//Done with a pure catenary network that has been extracted from the simulation objectives


}//Namespace.Infrastructure
