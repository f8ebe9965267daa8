/*
 * Base class for catenary connectors, holding the name, description, danger flag, simulation
 * reference and connector type shared by serial and parallel connectors. Status lists the Open,
 * Closed and Tripped positions used by the subclasses. Save and Load are empty virtual hooks that
 * subclasses override to write and read their own data.
 */
using System;
using SimpleSignals.Serialization;

namespace SimpleSignals.Simulation {
    public class CatenaryConnector {
#region Connector enums

        public enum ConnectorType {
            Serial = 0,
            Parallel = 1
        }

        /// <summary>
        /// The explicit numbers matter because the status is saved and loaded as an int.
        /// </summary>
        public enum Status {
            Open = 0,
            Closed = 1,
            Tripped = 2
        }

#endregion

#region Properties

        private bool danger;

        /// <summary>
        /// Catenary group danger setter. Sets the connector danger and updates catenaryNetwork status.
        /// </summary>
        public bool Danger {
            get {
                return danger;
            }
            // After storing the flag, it calls UpdateState on the matching subclass so status
            // listeners are notified. For any other type, only the field changes.
            set {
                danger = value;
                if (this is Infrastructure.CatenaryParallel) {
                    (this as Infrastructure.CatenaryParallel).UpdateState();
                } else if (this is Infrastructure.CatenarySerial) {
                    (this as Infrastructure.CatenarySerial).UpdateState();
                }
            }
        }

        private ConnectorType type;

        public ConnectorType Type {
            get {
                return type;
            }
            // Only subclasses set the type, as CatenarySerial does in its constructor.
            protected set {
                type = value;
            }
        }


        private string name;

        public string Name {
            get {
                return name;
            }
            set {
                name = value;
            }
        }


        private string description;

        public string Description {
            get {
                return description;
            }
            set {
                description = value;
            }
        }


        private Sim simulate;

        protected Sim simulation {
            get {
                return simulate;
            }
            set {
                simulate = value;
            }
        }

#endregion

#region Constructor

        /// <summary>
        /// Fields are set directly, so the danger value passed here triggers no UpdateState call.
        /// </summary>
        public CatenaryConnector(string name, string description, bool danger, Sim simulation) {
            this.name = name;
            this.description = description;
            this.simulation = simulation;
            this.danger = danger;
        }

#endregion

#region Destructor

        ~CatenaryConnector() {
            description = null;
            name = null;
            simulate = null;
        }

#endregion
        #region Save/Load
        internal virtual void Save(SimLoadSave saveObj) {
        }

        internal virtual void Load(object saveObj) {
        }
        #endregion
    }
}
