/*
 * Holds the data behind one list row: a start and end time, an integer type, an ID and a highlight
 * flag. Every field is read and written through plain properties, and the constructor sets all but
 * the flag.
 */
using System;

namespace Signals_Basic.Forms
{
    public class CustomListItem
    {
        private Guid id;

        public Guid ID
        {
            get { return id; }
            set { id = value; }
        }
        private DateTime startTime;
        /// <summary>
        /// The constructor never sets this, so each new item starts unhighlighted until Hilight is
        /// set to true.
        /// </summary>
        private bool hilight = false;
        private DateTime endTime;
        private int type;

        public DateTime EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }

        public int Type
        {
            get { return type; }
            set { type = value; }
        }

        public DateTime StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        public bool Hilight
        {
            get { return hilight; }
            set { hilight = value; }
        }

        /// <summary>
        /// Assigns through the properties rather than the fields.
        /// </summary>
        public CustomListItem(DateTime start, DateTime end, int type, Guid id)
        {
            StartTime = start;
            EndTime = end;
            Type = type;
            ID = id;
        }
    }
}
