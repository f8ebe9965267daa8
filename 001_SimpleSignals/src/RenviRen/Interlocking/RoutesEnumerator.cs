/*
 * Walks a RouteItem list with a one-based cursor: index 0 means before the first item, MoveNext
 * advances it, and Current returns items[index - 1]. With two items, MoveNext returns true, true,
 * then false, and Current throws InvalidOperationException before the first MoveNext or past the
 * end.
 */
namespace SimpleSignals.Interlocking
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class RoutesEnumerator : IEnumerator
    {
        private int index;
        private List<RouteItem> items;

        public RoutesEnumerator(List<RouteItem> items)
        {
            this.items = items;
        }

        public void Reset()
        {
            this.index = 0;
        }

        /// <summary>
        /// Count is read on each call, so the end follows items added or removed during
        /// enumeration.
        /// </summary>
        public bool MoveNext()
        {
            this.index++;
            if (this.index > this.items.Count)
            {
                return false;
            }
            return true;
        }

        public object Current
        {
            get
            {
                if (this.index < 1)
                {
                    throw new InvalidOperationException();
                }
                if (this.index > this.items.Count)
                {
                    throw new InvalidOperationException();
                }
                return this.items[this.index - 1];
            }
        }
    }
}
