/*
 * Defines a movement order that turns a train around, naming a track and a station for it. The
 * copy constructor carries over the train ID, both IDs, the database ID and the turnaround place,
 * and gets a new Guid from the base constructor.
 */
using System;

namespace SimpleSignals.MovementOrders
{
    [Serializable]
    public class TurnaroundOrder : MovementOrder
    {
        string turnAroundStation;
        string turnAroundTrack;
        bool moveToEnd;
        bool stackTurnAround;
        public string TurnAroundStation { get { return turnAroundStation; } set { turnAroundStation = value; } }
        public string TurnAroundTrack { get { return turnAroundTrack; } set { turnAroundTrack = value; } }
        public bool MoveToEnd { get { return moveToEnd; } set { moveToEnd = value; } }
        public bool StackTurnAround { get { return stackTurnAround; } set { stackTurnAround = value; } }
		
        /// <summary>
        /// Takes ID before PredecessorID and Train_ID, unlike the base constructor, and passes them
        /// on in the base's order.
        /// </summary>
        public TurnaroundOrder(int ID, int PredecessorID, string Train_ID, string TurnAroundTrack, string TurnAroundStation, int DB_ID)
            : base(Kind.Turnaround, Train_ID, PredecessorID, ID, DB_ID)
        {
            this.TurnAroundStation = TurnAroundStation;
            this.TurnAroundTrack = TurnAroundTrack;
        }

        public TurnaroundOrder(TurnaroundOrder order)
            : base(Kind.Turnaround, order.Train_ID, order.PredecessorID, order.ID, order.DB_ID)
        {
            this.TurnAroundStation = order.TurnAroundStation;
            this.TurnAroundTrack = order.TurnAroundTrack;
        }

        /// <summary>
        /// Prints the track when set, otherwise the station, after the train ID, as in {Turnaround
        /// @ track}.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + " {Turnaround @ " + (TurnAroundTrack ?? TurnAroundStation) + "}";
        }
    }
}
