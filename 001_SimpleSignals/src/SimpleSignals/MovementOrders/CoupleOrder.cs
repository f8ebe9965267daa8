/*
 * Holds the data for a coupling movement order: the partner train to join, the identifier the
 * combined train takes, the direction, the place (station and track) and two call-in flags. Both
 * constructors pass Kind.Couple to the MovementOrder base together with the train, predecessor and
 * database identifiers, so the kind comes from the type and not from the caller. The second
 * constructor builds a field-by-field copy of another coupling order. Every field here is a
 * string, an enum or a bool, so the copy shares no mutable state with its source.
 */
using System;

namespace SimpleSignals.MovementOrders
{
    /// <summary>
    /// Marked serializable, so every field of this class is written out by the runtime serializers
    /// unless it is marked otherwise.
    /// </summary>
    [Serializable]
    public class CoupleOrder : MovementOrder
    {
        /// <summary>
        /// Train identifier of the other party in the coupling, stored as given.
        /// </summary>
        private string id_Partner;
        /// <summary>
        /// Identifier after coupling; it is not checked against ID_Partner or Train_ID.
        /// </summary>
        private string newID;
        private Vehicles.Direction direction;
        private bool callInForDeparture;
        private bool callInForDelay;
        private string track;
        private string station;

        public string ID_Partner
        {
            get
            {
                return this.id_Partner;
            }
            set
            {
                this.id_Partner = value;
            }
        }

        public string NewID
        {
            get
            {
                return this.newID;
            }
            set
            {
                this.newID = value;
            }
        }

        public Vehicles.Direction Direction
        {
            get
            {
                return this.direction;
            }
            set
            {
                this.direction = value;
            }
        }

        public Boolean CallInForDeparture
        {
            get
            {
                return this.callInForDeparture;
            }
            set
            {
                this.callInForDeparture = value;
            }
        }

        public Boolean CallInForDelay
        {
            get
            {
                return this.callInForDelay;
            }
            set
            {
                this.callInForDelay = value;
            }
        }

        public string Track
        {
            get
            {
                return this.track;
            }
            set
            {
                this.track = value;
            }
        }

        public string Station
        {
            get
            {
                return this.station;
            }
            set
            {
                this.station = value;
            }
        }

        /// <summary>
        /// The parameter order differs from the base call: ID comes first here but is passed fourth
        /// to the base, after Train_ID and PredecessorID, so callers must follow this signature and
        /// not the base one.
        /// </summary>
        public CoupleOrder(int ID, string Train_ID, int PredecessorID, string Station, string Track, string ID_Partner, string NewID, Vehicles.Direction Direction, bool CallInForDeparture, bool CallInForDelay, int DB_ID)
            : base(Kind.Couple, Train_ID, PredecessorID, ID, DB_ID)
        {
            this.Track = Track;
            this.Station = Station;
            this.ID_Partner = ID_Partner;
            this.NewID = NewID;
            this.Direction = Direction;
            this.CallInForDelay = CallInForDelay;
            this.CallInForDeparture = CallInForDeparture;
        }

        /// <summary>
        /// The base receives the source's own ID and DB_ID, so the copy keeps the original's
        /// identity rather than getting new identifiers.
        /// </summary>
        public CoupleOrder(CoupleOrder order)
            : base(Kind.Couple, order.Train_ID, order.PredecessorID, order.ID, order.DB_ID)
        {
            this.Station = order.Station;
            this.Track = order.Track;
            this.ID_Partner = order.ID_Partner;
            this.NewID = order.NewID;
            this.Direction = order.Direction;
            this.CallInForDelay = order.CallInForDelay;
            this.CallInForDeparture = order.CallInForDeparture;
        }
    }
}
