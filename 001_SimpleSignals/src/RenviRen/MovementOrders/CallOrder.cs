/*
 * Call movement order carrying a track and station on top of the base order data; it is
 * [Serializable] so it can be stored in the saved MovementOrder lists.
 */
using System;

namespace SimpleSignals.MovementOrders
{
    [Serializable]
    public class CallOrder : MovementOrder
    {
        private string track;
        private string station;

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

        /// <summary>
        /// ID comes first here but goes fourth to the base; the kind is always Call.
        /// </summary>
        public CallOrder(int ID, string Train_ID, int PredecessorID, string Track, string Station, int DB_ID)
            : base(Kind.Call, Train_ID, PredecessorID, ID, DB_ID)
        {
            this.Track = Track;
            this.Station = Station;
        }

        /// <summary>
        /// Copies every field from order, which must not be null.
        /// </summary>
        public CallOrder(CallOrder order) : base(Kind.Call, order.Train_ID, order.PredecessorID, order.ID, order.DB_ID)
        {
            Track = order.Track;
            Station = order.Station;
        }
    }
}
