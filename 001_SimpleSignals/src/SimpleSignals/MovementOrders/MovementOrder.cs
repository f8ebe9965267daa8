/*
 * Base type for one step in a train's chain of movement orders, identified by train ID, its own ID
 * and the ID of the order before it; each instance gets a fresh Guid string when constructed.
 */
using System;

namespace SimpleSignals.MovementOrders
{
    [Serializable]
    public class MovementOrder
    {
        public enum Kind { Renumber, Turnaround, Couple, Uncouple, Call }
        Kind kind;
        string train_ID;
        int predecessorID;
        int id;
        /// <summary>
        /// Stays -1 unless a value is passed in, and can only be set through the constructor.
        /// </summary>
        int db_id = -1;
        string guid;
        bool userCreated;

        public string Train_ID { get { return train_ID; } set { train_ID = value; }}
        public int PredecessorID { get { return predecessorID; } set { predecessorID = value; } }
        public Kind MovementKind { get { return kind; } set { kind = value; } }
        public int ID { get { return id; } set { id = value; } }
        public int DB_ID { get { return db_id; } }
        public string Guid { get { return guid; } set { guid = value; } }
        public bool UserCreated { get { return userCreated; } set { userCreated = value; } }

        public MovementOrder(Kind kind, string Train_ID, int PredecessorID, int ID, int DB_ID)
        {
            this.MovementKind = kind;
            this.Train_ID = Train_ID;
            this.PredecessorID = PredecessorID;
            this.ID = ID;
            this.db_id = DB_ID;
            this.guid = System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Shows only the train ID; subclasses such as TurnaroundOrder append their details.
        /// </summary>
        public override string ToString()
        {
            return Train_ID;
        }
    }
}
