/*
 * Models a connector between two catenary groups that can be opened or closed, and works out what
 * each change does to the power network. Setting State to a new value notifies listeners and tells
 * the simulation whether a connection opened or closed. On closing, the groups on both sides are
 * checked: a powered side meeting an earthed side, or two sides fed from different feeders, trips
 * feeders and applies a salary penalty, and a single powered side spreads its feeder across. On
 * opening, each side is checked again for a feeder and loses power when none is found. Every
 * network call is preceded by clearing the visited marks on groups. Save and Load store the two
 * groups by ID and the state as an int.
 */
using System;
using SimpleSignals.Serialization;
using SimpleSignals.Simulation;

namespace SimpleSignals.Infrastructure
{
    public class CatenaryParallel : CatenaryConnector
    {
        /// <summary>
        /// Raised by UpdateState with the connector and its new state.
        /// </summary>
        public event OnStateChange onStatusChange;
        private CatenaryGroup source;
        public CatenaryGroup destination;
        private Status state;

        public CatenaryGroup Source
        {
            get
            {
                return this.source;
            }
            set
            {
                this.source = value;
            }
        }

        public CatenaryGroup Destination
        {
            get
            {
                return this.destination;
            }
            set
            {
                this.destination = value;
            }
        }

        public CatenaryParallel( string name, string description, CatenaryGroup source, CatenaryGroup destination, SimpleSignals.Simulation.CatenaryConnector.Status defaultStatus, Boolean danger, SimpleSignals.Simulation.Sim simulation )
            : base( name, description, danger, simulation )
        {
            this.Type = ConnectorType.Parallel;
            this.source = source;
            this.destination = destination;
            // The initial state goes to the field, so construction triggers no events, trips or
            // power propagation.
            this.state = defaultStatus;
        }

        ~CatenaryParallel()
        {
            this.source = null;
            this.destination = null;
        }

        public override String ToString()
        {
            return this.Description + ": " + this.State;
        }

        /// <summary>
        /// Only Closed and Open are toggled; a state that is neither is left unchanged. The change
        /// goes through the State setter, so all of its network effects follow.
        /// </summary>
        public void Move()
        {
            if ( this.State == CatenaryConnector.Status.Closed )
            {
                this.State = CatenaryConnector.Status.Open;
            }
            else if ( this.State == CatenaryConnector.Status.Open )
            {
                this.State = CatenaryConnector.Status.Closed;
            }
        }

        public Status State
        {
            get
            {
                return this.state;
            }
            set
            {
                // The old value is kept so the simulation can be told which transition happened.
                Status previousState = this.state;
                // Setting the current value again does nothing, so repeated sets fire no event,
                // trip or propagation.
                if (this.state != value)
                {

                        this.state = value;
                        // Listeners are notified before the network consequences below are worked
                        // out.
                        this.UpdateState();



                        // Leaving Closed calls CatenaryOpen, and leaving Open calls CatenaryClose.
                        if (previousState == Status.Closed)
                        {
                            this.simulation.CatenaryOpen();
                        }
                        if (previousState == Status.Open)
                        {
                            this.simulation.CatenaryClose();
                        }


                        if (this.state == SimpleSignals.Simulation.CatenaryConnector.Status.Closed)
                        {
                            // A powered source closing onto an earthed destination trips the
                            // source's feeder, and the next check handles the mirror case.
                            if (this.source.Powered && this.destination.Earthed)
                            {
                                //Short Circuit
                                CatenaryNetwork.TriggerTrip(this.source.Feeder, simulation);
                                simulation.salary.Update(global::SimpleSignals.GamePlay.Salary.SalaryValues.PoweringEarthedCatenary);
                            }

                            if (this.source.Earthed && this.destination.Powered)
                            {
                                //Short Circuit
                                CatenaryNetwork.TriggerTrip(this.destination.Feeder, simulation);
                                simulation.salary.Update(global::SimpleSignals.GamePlay.Salary.SalaryValues.PoweringEarthedCatenary);
                            }

                            // Two powered sides on different feeders trip both feeders. Two sides
                            // on the same feeder pass this check untouched.
                            if (this.source.Powered && this.destination.Powered && this.destination.Feeder != this.source.Feeder)
                            {
                                string sourceFeeder = this.destination.Feeder;
                                string destinationFeeder = this.source.Feeder;

                                CatenaryNetwork.TriggerTrip(sourceFeeder, simulation);
                                CatenaryNetwork.TriggerTrip(destinationFeeder, simulation);
                                simulation.salary.Update(global::SimpleSignals.GamePlay.Salary.SalaryValues.PoweringEarthedCatenary);
                                //Cross feed
                            }

                            // These checks are independent ifs rather than else branches. For
                            // example, a powered source closing onto an earthed, unpowered
                            // destination both trips the source's feeder above and reaches this
                            // propagation step.
                            if (this.source.Powered && !this.destination.Powered)
                            {
                                //Source Powered
                                CatenaryNetwork.ClearVisitedGroups(simulation);
                                CatenaryNetwork.PowerOnSetFeeders(this.source, this, this.source.Feeder);
                            }
                            if (!this.source.Powered && this.destination.Powered)
                            {
                                //Destination Powered
                                CatenaryNetwork.ClearVisitedGroups(simulation);
                                CatenaryNetwork.PowerOnSetFeeders(this.destination, this, this.destination.Feeder);
                            }

                        }
                        // When GetUpdatedFeeder returns an empty string for a side, PropagateLoss
                        // is run. Visited marks are reset before each of the four network calls.
                        if (this.state == Status.Open)
                        {
                            //Not Connected
                            CatenaryNetwork.ClearVisitedGroups(simulation);
                            String newFeederDestination = CatenaryNetwork.GetUpdatedFeeder(this, this.destination);

                            CatenaryNetwork.ClearVisitedGroups(simulation);
                            if (newFeederDestination == "")
                            {
                                CatenaryNetwork.PropagateLoss(this, this.Source);
                            }

                            CatenaryNetwork.ClearVisitedGroups(simulation);
                            String newFeederSource = CatenaryNetwork.GetUpdatedFeeder(this, this.source);
                            
                            CatenaryNetwork.ClearVisitedGroups(simulation);
                            if (newFeederSource == "")
                            {
                                CatenaryNetwork.PropagateLoss(this, this.Destination);
                            }
                        }
                }
            }
        }

        internal void UpdateState()
        {
            if (this.onStatusChange != null)
            {
                this.onStatusChange(this, this.State);
            }
        }

        /// <summary>
        /// A null group leaves that ID field at its default. The state is stored as the enum's
        /// integer value.
        /// </summary>
        internal override void Save(Serialization.SimLoadSave saveObj)
        {
            SimLoadSave.ParallelConnectorData data = new SimLoadSave.ParallelConnectorData();
            data.danger = this.Danger;
            if ( this.Destination != null )
                data.destination = this.Destination.ID;
            if ( this.Source != null )
                data.source = this.Source.ID;
            data.name = this.Name;
            data.state = (int)this.State;
            saveObj.parallelConnectorData.Add(data);

        }

        /// <summary>
        /// Each group is looked up by its saved ID, and the current reference is kept when no group
        /// matches. The state is written to the field rather than the property, so loading runs no
        /// events, trips, counters or propagation.
        /// </summary>
        internal override void Load(object obj)
        {
            SimLoadSave.ParallelConnectorData pcd = (SimLoadSave.ParallelConnectorData)obj;
            CatenaryGroup cg = this.simulation.catenaryGroups.Find(delegate(CatenaryGroup group)
            {
                return group.ID == pcd.destination;
            }
              );
            CatenaryGroup cgS = this.simulation.catenaryGroups.Find(delegate(CatenaryGroup group)
            {
                return group.ID == pcd.source;
            }
              );
            if (cg != null)
            {
                this.destination = cg;
            }
            if (cgS != null)
            {
                this.source = cgS;
            }
            this.Danger = pcd.danger;
            this.state = (CatenaryConnector.Status)pcd.state;
        }
    }
}
