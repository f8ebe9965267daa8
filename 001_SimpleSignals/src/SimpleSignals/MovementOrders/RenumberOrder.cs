/*
 * Describes an order that gives a train a new identifier, together with the track or station where
 * the change is made. Like the coupling order, it hands Kind.Renumber and the identifiers to the
 * MovementOrder base and keeps only its own three strings. The copy constructor reuses the
 * source's ID and DB_ID.
 */
using System;

namespace SimpleSignals.MovementOrders
{
    [Serializable]
    public class RenumberOrder : MovementOrder
    {
        private string renumberID;
        private string renumberTrack;
        private string renumberStation;

        public string RenumberID
        {
            get
            {
                return this.renumberID;
            }
            set
            {
                this.renumberID = value;
            }
        }

        public string RenumberTrack
        {
            get
            {
                return this.renumberTrack;
            }
            set
            {
                this.renumberTrack = value;
            }
        }

        public string RenumberStation
        {
            get
            {
                return this.renumberStation;
            }
            set
            {
                this.renumberStation = value;
            }
        }

        public RenumberOrder(int ID, string Train_ID, int PredecessorID, string RenumberID, string RenumberTrack, string RenumberStation, int DB_ID)
            : base(Kind.Renumber, Train_ID, PredecessorID, ID, DB_ID)
        {
            this.RenumberID = RenumberID;
            this.RenumberTrack = RenumberTrack;
            this.RenumberStation = RenumberStation;
        }

        public RenumberOrder(RenumberOrder order)
            : base(Kind.Renumber, order.Train_ID, order.PredecessorID, order.ID, order.DB_ID)
        {
            this.RenumberID = order.RenumberID;
            this.RenumberTrack = order.RenumberTrack;
            this.RenumberStation = order.RenumberStation;
        }

        public override string ToString()
        {
            // The track is preferred and the station is used only when the track is null:
            // RenumberID "X", track null and station "S" give the base text plus " {Renumber to: X
            // @ S}". If both are null, the place part is empty.
            return base.ToString() + " {Renumber to: " + this.RenumberID + " @ " + (this.RenumberTrack ?? this.RenumberStation) + "}";
        }
    }
}
