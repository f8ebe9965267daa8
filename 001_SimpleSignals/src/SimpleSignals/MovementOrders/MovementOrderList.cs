/*
 * Keeps an ordered chain of movement orders in which each order's PredecessorID holds the ID of
 * the order before it and the head's is -1. AddLast and RemoveFirst hide the LinkedList versions
 * to keep that chain, so calls made through a LinkedList<MovementOrder> reference bypass it. The
 * copy constructor rebuilds each order by kind through that subclass's copy constructor.
 */
using System.Collections.Generic;

namespace SimpleSignals.MovementOrders
{
    public class MovementOrderList : LinkedList<MovementOrder>
    {
        public MovementOrderList()
        {
        }

        /// <summary>
        /// Goes through the hiding AddLast, so predecessor IDs are rewritten from the list order.
        /// </summary>
        public MovementOrderList(List<MovementOrder> list)
        {
            if (list != null)
                foreach (MovementOrder order in list)
                    AddLast(order);
        }

        public List<MovementOrder> AsList
        {
            get
            {
                List<MovementOrder> list = new List<MovementOrder>();
                LinkedListNode<MovementOrder> item = this.First;
                while (item != null)
                {
                    list.Add(item.Value);
                    item = item.Next;
                }
                return list;
            }
        }

        /// <summary>
        /// Predecessor IDs are kept as they were, since base.AddLast is used; orders of kind Call
        /// match no case and are not copied.
        /// </summary>
        public MovementOrderList(LinkedList<MovementOrder> list)
        {
            if (list != null)
            {
                foreach (MovementOrder order in list)
                {
                    switch (order.MovementKind)
                    {
                        case MovementOrder.Kind.Couple:
                            base.AddLast(new CoupleOrder(order as CoupleOrder));
                            break;
                        case MovementOrder.Kind.Renumber:
                            base.AddLast(new RenumberOrder(order as RenumberOrder));
                            break;
                        case MovementOrder.Kind.Turnaround:
                            base.AddLast(new TurnaroundOrder(order as TurnaroundOrder));
                            break;
                        case MovementOrder.Kind.Uncouple:
                            base.AddLast(new UncoupleOrder(order as UncoupleOrder));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing on an empty list; the new head, if any, gets PredecessorID -1.
        /// </summary>
        public new void RemoveFirst()
        {
            if (this.Count > 0)
                base.RemoveFirst();

            if (this.Count > 0)
                this.First.Value.PredecessorID = -1;
        }



        /// <summary>
        /// Example: adding an order to a list whose last order has ID 7 sets its PredecessorID to
        /// 7; on an empty list it becomes -1.
        /// </summary>
        public new void AddLast(MovementOrder order)
        {
            if (this.Count > 0)
                order.PredecessorID = this.Last.Value.ID;
            else
                order.PredecessorID = -1;
            
            base.AddLast(order);
        }

        public bool Has(MovementOrder.Kind kind)
        {
            foreach (MovementOrder order in this)
            {
                if (order.MovementKind == kind)
                    return true;
            }
            return false;
        }

    }


}
