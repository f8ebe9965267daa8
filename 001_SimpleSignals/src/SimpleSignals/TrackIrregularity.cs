/*
 * Plain serializable record tying one track to a start time, an end time and an in-progress flag,
 * with no behaviour of its own.
 */
using System;

namespace SimpleSignals
{
    [Serializable]
    public class TrackIrregularity
    {
        public Track track;
        public DateTime startTime;
        public DateTime endTime;
        public bool inProgress;

        public TrackIrregularity() { }
        ~TrackIrregularity()
        {
            track = null;
        }
    }
}
