/*
 * Models a serial catenary section switch that belongs to one catenary group and a named feeder,
 * with an Open, Closed or Tripped status. Changing State through the property fires the
 * onStatusChange event, tells the simulation what kind of switching happened, and then pushes
 * power or loss of power through CatenaryNetwork. Load writes the status field directly, so
 * restoring a save has none of these effects.
 */
using System;
using SimpleSignals.Simulation;
using SimpleSignals.Serialization;

namespace SimpleSignals.Infrastructure {
    public class CatenarySerial : CatenaryConnector {
        private CatenaryGroup catenaryGroup;

        public CatenaryGroup CatenaryGroup {
            get {
                return catenaryGroup;
            }
            set {
                catenaryGroup = value;
            }
        }


        private string feeder;

        public string Feeder {
            get {
                return feeder;
            }
        }


        /// <summary>
        /// Backing field for State. Writing it directly, as Load does, skips the event, the
        /// simulation notification and power propagation.
        /// </summary>
        private Status state;

        public CatenarySerial(string name, string description, string feeder, CatenaryGroup group, Status status, bool danger, Sim simulation) : base(name, description, danger, simulation) {
            Type = ConnectorType.Serial;
            this.feeder = feeder;
            this.catenaryGroup = group;
            this.state = status;
        }

        ~CatenarySerial() {
            feeder = null;
            catenaryGroup = null;
        }

        public override string ToString() {
            return Description + ": " + State.ToString();
        }

        /// <summary>
        /// Toggles between Open and Closed. A tripped switch can only be moved to Open, never
        /// straight to Closed, and each step goes through the State setter with all its side
        /// effects.
        /// </summary>
        public void Move() {
            if (State == Status.Closed) {
                State = Status.Open;
            } else if (State == Status.Open) {
                State = Status.Closed;
            } else if (State == Status.Tripped) {
                State = Status.Open;
            }
        }

        public Status State {
            get {
                return state;
            }
            set {
                // The old value is kept so the notification and propagation below can depend on
                // the transition: Closed to Open calls CatenaryOpen, Open to Closed calls
                // CatenaryClose, and Tripped to Open calls CatenaryOpen.
                Status oldState = state;
                // Setting the same value again does nothing, so listeners and the network see only
                // real changes.
                if (state != value) {
                    state = value;
                    UpdateState();
                    if (state == Status.Tripped) {
                        this.simulation.CatenaryTrip();
                    } else if (oldState == Status.Tripped || oldState == Status.Closed) {
                        this.simulation.CatenaryOpen();
                    } else {
                        this.simulation.CatenaryClose();
                    }

                    // Closing feeds power onward from this switch. Opening clears the
                    // visited-group marks before loss is propagated, and an opening that follows a
                    // trip propagates nothing here.
                    if (state == Status.Closed) {
                        CatenaryNetwork.PropagatePower(this);
                    } else if (state == Status.Open && oldState != Status.Tripped) {

                        CatenaryNetwork.ClearVisitedGroups(simulation);
                        CatenaryNetwork.PropagateLoss((CatenaryConnector)this);

                    }

                }
            }
        }

        public event OnStateChange onStatusChange;

        /// <summary>
        /// Raises onStatusChange with the current State. The base Danger setter also calls it, so
        /// listeners hear about danger changes even when the status is unchanged.
        /// </summary>
        internal void UpdateState() {
            if (onStatusChange != null) {
                onStatusChange(this, State);
            }
        }


        #region Save/Load
        internal override void Save(SimLoadSave saveObj) {
            SimLoadSave.SerialConnectorData scd = new SimLoadSave.SerialConnectorData();
            // A switch without a group is left out of the save entirely.
            if (CatenaryGroup == null) {
                return;
            }
            scd.group = CatenaryGroup.ID;
            scd.feeder = this.Feeder;
            scd.name = this.Name;
            scd.state = (int)State;
            scd.danger = Danger;
            saveObj.serialConnectorData.Add(scd);
        }

        internal override void Load(object obj) {
            SimLoadSave.SerialConnectorData scd = (SimLoadSave.SerialConnectorData)obj;
            // The group is matched by ID among the simulation's groups; if none matches, the
            // current group is kept.
            CatenaryGroup foundGroup = simulation.catenaryGroups.Find(delegate(CatenaryGroup group) {
                return group.ID == scd.group;
            });
            if (foundGroup != null) {
                CatenaryGroup = foundGroup;
            }
            feeder = scd.feeder;
            Danger = scd.danger;
            state = (CatenaryConnector.Status)scd.state;
        }
        #endregion
    }
}
