/*
 * Event arguments that carry a single settable DateTime, exposed as Now.
 */
using System;

namespace Common.Helpers
{
    public class TimeChangeEventArgs : EventArgs
    {
        private DateTime dateTime;
        public DateTime Now { get { return dateTime; } set { dateTime = value; } }

        public TimeChangeEventArgs(DateTime now) { dateTime = now; }
    }
}
