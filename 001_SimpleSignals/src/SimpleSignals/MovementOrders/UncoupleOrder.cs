/*
 * Describes an uncouple movement order. At a given track and station, a train splits at
 * UncoupleIndex into a left part and a right part, and each part has its own ID, direction,
 * timeout and call-in flag. The base MovementOrder receives the Uncouple kind, the train ID, the
 * predecessor, the order ID and the database ID, while this class keeps only the split details.
 * One constructor takes every value, and the other copies an existing order field by field.
 */
using System;


using SimpleSignals.Vehicles;
using SimpleSignals.Serialization;

namespace SimpleSignals.MovementOrders
{
    /// <summary>
    /// Serializable puts the fields of this class into the runtime-serialized form, so any field
    /// added here is saved with the order too.
    /// </summary>
    [Serializable]
    public class UncoupleOrder : MovementOrder
    {
        private string track;
        private string station;
        private string leftID;
        private string rightID;
        private int uncoupleIndex;
        private int timeoutLeft;
        private int timeoutRight;
        private Vehicles.Direction directionLeft;
        private Vehicles.Direction directionRight;
        private bool leftCallsIn;
        private bool rightCallsIn;

        #region Properties

        public string Track
        {
            get { return track; }
            set { track = value; }
        }

        public string Station
        {
            get { return station; }
            set { station = value; }
        }
        
        public string LeftID
        {
            get { return leftID; }
            set { leftID = value; }
        }
        
        public string RightID
        {
            get { return rightID; }
            set { rightID = value; }
        }
        
        public int UncoupleIndex
        {
            get { return uncoupleIndex; }
            set { uncoupleIndex = value; }
        }

        public int TimeoutLeft
        {
            get { return timeoutLeft; }
            set { timeoutLeft = value; }
        }
        
        public int TimeoutRight
        {
            get { return timeoutRight; }
            set { timeoutRight = value; }
        }

        public Vehicles.Direction DirectionLeft
        {
            get { return directionLeft; }
            set { directionLeft = value; }
        }

        public Vehicles.Direction DirectionRight
        {
            get { return directionRight; }
            set { directionRight = value; }
        }

        public bool LeftCallsIn
        {
            get { return leftCallsIn; }
            set { leftCallsIn = value; }
        }

        
        public bool RightCallsIn
        {
            get { return rightCallsIn; }
            set { rightCallsIn = value; }
        }
        
        #endregion

        /// <summary>
        /// Parameters arrive as ID, train and predecessor, but the base call takes train,
        /// predecessor, ID and then DB_ID. LeftTimeout and RightTimeout end up in TimeoutLeft and
        /// TimeoutRight.
        /// </summary>
        public UncoupleOrder(
            int ID,
            string Train_ID,
            int PredecessorID,
            string Track,
            string Station,
            string LeftID,
            string RightID,
            int UncoupleIndex,
            Vehicles.Direction DirectionLeft,
            Vehicles.Direction DirectionRight,
            int LeftTimeout,
            int RightTimeout,
            bool LeftCallsIn,
            bool RightCallsIn,
            int DB_ID
        ) : base(Kind.Uncouple, Train_ID, PredecessorID, ID, DB_ID)
        {
            this.Track = Track;
            this.Station = Station;
            this.LeftID = LeftID;
            this.RightID = RightID;
            this.UncoupleIndex = UncoupleIndex;
            this.DirectionLeft = DirectionLeft;
            this.DirectionRight = DirectionRight;
            this.TimeoutLeft = LeftTimeout;
            this.TimeoutRight = RightTimeout;
            this.LeftCallsIn = LeftCallsIn;
            this.RightCallsIn = RightCallsIn;
        }

        /// <summary>
        /// The copy keeps the source's ID and DB_ID, and its kind is always Uncouple. String fields
        /// share the source's references, while directions, index, timeouts and flags are value
        /// copies.
        /// </summary>
        public UncoupleOrder(UncoupleOrder order)
            : base(Kind.Uncouple, order.Train_ID, order.PredecessorID, order.ID, order.DB_ID)
        {
            this.Track = order.Track;
            this.Station = order.Station;
            this.LeftID = order.LeftID;
            this.RightID = order.RightID;
            this.UncoupleIndex = order.UncoupleIndex;
            this.DirectionLeft = order.DirectionLeft;
            this.DirectionRight = order.DirectionRight;
            this.TimeoutLeft = order.TimeoutLeft;
            this.TimeoutRight = order.TimeoutRight;            
            this.LeftCallsIn = order.LeftCallsIn;
            this.RightCallsIn = order.RightCallsIn;
        }
    }
}
