using System;
using System.Collections.Generic;
using System.Text;

namespace SimpleSignals.Vehicles
{
    /// <summary>
    /// Ordered list of tracks under a consist with no duplicates; both Enqueue overloads skip a
    /// track already present, so order is first-insertion order.
    /// </summary>
    public class ConsistQueue
    {
        private List<Track> tracks;

        /// <summary>
        /// Constructor for ConsistQueue class
        /// </summary>
        public ConsistQueue()
        {
            tracks = new List<Track>();
        }

        /// <summary>
        /// Get the number of track-objects contained in the queue
        /// </summary>
        public int Count
        {
            get
            {
                return tracks.Count;
            }
        }

        /// <summary>
        /// Gets the index of the track from the queue
        /// </summary>
        public int IndexOf(Track track)
        {
            return tracks.IndexOf(track);
        }

        /// <summary>
        /// Get a string array of all the descriptions of track-objects in the queue
        /// </summary>
        public string[] Descriptions
        {

            get
            {
                string[] descriptions = new string[Count];
                for (int i = 0; i < Count; i++)
                {
                    descriptions[i] = tracks[i].Description;
                }
                return descriptions;
            }
        }

        /// <summary>
        /// Get or set a track-object in the queue indexed by number
        /// </summary>
        public Track this[int index]
        {
            get
            {
                return tracks[index];
            }
            set
            {
                tracks[index] = value;
            }
        }

        /// <summary>
        /// Reverse the order of the track-objects in the queue
        /// </summary>
        public void Reverse()
        {
            tracks.Reverse();
        }

        /// <summary>
        /// Get the sum length of all tracks contained in the queue
        /// </summary>
        public double Length
        {
            get
            {
                // The sum is kept in an int, so Length is a whole number even though it is
                // returned as a double.
                int t = 0;
                for (int i = 0; i < tracks.Count; i++)
                {
                    t += tracks[i].Length;
                }
                return t;
            }
        }

        /// <summary>
        /// Peek the track-object from the first index of the queue
        /// </summary>
        public Track Peek()
        {
            Track track = null;
            if (tracks.Count > 0)
            {//prevent throwing out of range errors
                track = tracks[0];
            }
            return track;
        }

        /// <summary>
        /// Peek the track-object of the queue according to index
        /// </summary>
        public Track Peek(int index)
        {
            Track track = null;
            if (index >= 0 && tracks.Count > index)
            {//prevent throwing out of range errors
                track = tracks[index];
            }
            return track;
        }

        /// <summary>
        /// Duplicates across A and B are dropped, so a track shared by both appears once, at its
        /// position in A.
        /// </summary>
        public static ConsistQueue Merge(ConsistQueue A, ConsistQueue B)
        {
            ConsistQueue merged = new ConsistQueue();
            merged.Enqueue(A);
            merged.Enqueue(B);
            return merged;
        }

        /// <summary>
        /// First and Last throw on an empty queue, unlike Peek and Dequeue, which return null.
        /// </summary>
        public Track First { get { return tracks[0]; } }

        public Track Last { get { return tracks[tracks.Count - 1]; } }

        /// <summary>
        /// Dequeue the first track-object in the queue and return it
        /// </summary>
        public Track Dequeue()
        {
            Track track = null;
            if (tracks.Count > 0)
            {
                track = tracks[0];
                tracks.RemoveAt(0);
            }
            return track;
        }

        /// <summary>
        /// Check if the track-object already exists in the queue
        /// </summary>
        /// <returns>true when the track-object is already in the queue.</returns>
        public bool Contains(Track track)
        {
            return tracks.Contains(track);
        }

        /// <summary>
        /// Enqueue a track to the end of the queue.
        /// </summary>
        public void Enqueue(Track track)
        {
            if (!tracks.Contains(track))
            {
                tracks.Add(track);
            }
        }

        /// <summary>
        /// Enqueue all tracks from another queue to the end of this queue.
        /// </summary>
        public void Enqueue(ConsistQueue queue)
        {
            foreach (Track track in queue.tracks)
            {
                if (!Contains(track))
                {
                    Enqueue(track);
                }
            }
        }

        /// <summary>
        /// Builds a reversed copy; the queue passed in keeps its order.
        /// </summary>
        public static ConsistQueue Reverse(ConsistQueue queue)
        {
            ConsistQueue newQueue = new ConsistQueue();
            newQueue.Enqueue(queue);
            newQueue.tracks.Reverse();
            return newQueue;
        }


        /// <summary>
        /// Used to debug the current set of tracks contained in the queue
        /// </summary>
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (Track track in tracks)
            {
                stringBuilder.Append(track.ToString());
                stringBuilder.Append("  ");
            }
            return stringBuilder.ToString();
        }

        internal void Flush()
        {
            tracks.Clear();
        }

        /// <summary>
        /// Walks tracks until the running length reaches distance plus length. For example, with
        /// lengths 100, 200, 300 and a total of 250, it stops at the second track (100+200 &gt;=
        /// 250). If the total is past the end it returns the last track, and on an empty queue it
        /// returns null.
        /// </summary>
        internal Track TrackOfDistance(double distance, double length)
        {
            double totalLength = distance + length;
            int i = 0;
            double sum = 0;
            Track track = null;
            for (; i < Count; i++)
            {
                track = tracks[i];
                if (tracks[i].Length + sum >= totalLength) break;
                sum += tracks[i].Length;
            }
            return track;
        }

        /// <summary>
        /// The queue must run from left to right or from right to left, end to end. Both halves
        /// include the common track. A queue with left and right in neither end position throws.
        /// </summary>
        internal static void Split(ConsistQueue consistQueue, Track left, Track common, Track right,
            out ConsistQueue leftQueue, out ConsistQueue rightQueue)
        {
            //the left and right tracks are the two ends of the split queue
            //the common is the common point of the split
            int index = consistQueue.IndexOf(common); //index in main queue where common track exists
            if (index < 0) throw new Exception("Track " + common + " does not exist in consist queue being split!");
            leftQueue = new ConsistQueue(); //left block
            rightQueue = new ConsistQueue(); // right block
            //Check on which end is left and right?
            if (consistQueue.First == left && consistQueue.Last == right)
            {
                // The indexes are looked up again on each pass; this is correct only because the
                // queue holds no duplicate tracks.
                for (int i = consistQueue.IndexOf(common); i <= consistQueue.IndexOf(right); i++)
                {
                    rightQueue.Enqueue(consistQueue[i]);
                }
                for (int i = consistQueue.IndexOf(left); i <= consistQueue.IndexOf(common); i++)
                {
                    leftQueue.Enqueue(consistQueue[i]);
                }
            }
            else if (consistQueue.First == right && consistQueue.Last == left)
            {//reverse direction
                for (int i = consistQueue.IndexOf(common); i <= consistQueue.IndexOf(left); i++)
                {
                    leftQueue.Enqueue(consistQueue[i]);
                }
                for (int i = consistQueue.IndexOf(right); i <= consistQueue.IndexOf(common); i++)
                {
                    rightQueue.Enqueue(consistQueue[i]);
                }
            }
            else
                throw new Exception("Could not orient consist queue split.");
        }

        /// <summary>
        /// Length of consist between tracks
        /// </summary>
        internal static ConsistQueue SubLength(ConsistQueue queue, int startIndex, int endIndex)
        {
            ConsistQueue subQueue = new ConsistQueue();
            //Add this trackRange to our queue.
            subQueue.tracks.AddRange(queue.tracks.GetRange(startIndex, endIndex));
            return subQueue;
        }

        /// <summary>
        /// Length of consist between tracks
        /// </summary>
        internal static ConsistQueue SubLength(ConsistQueue queue, Track first, Track last)
        {
            ConsistQueue subQueue = new ConsistQueue();
            // A single-track range gives a one-track queue. Otherwise one of the two tracks must
            // be the queue's last element, and that fixes the direction of the walk.
            if (first != last)
            {
                //Add this track to our queue according to the direction we aim to traverse.
                if (queue.Last == first)
                {
                    // Walks backwards so the sub-queue starts at first and ends at last.
                    for (int i = queue.IndexOf(first); i >= queue.IndexOf(last); i -= 1)
                    {
                        subQueue.Enqueue(queue[i]);
                    }
                }
                else if (queue.Last == last)
                {
                    for (int i = queue.IndexOf(first); i <= queue.IndexOf(last); i++)
                    {
                        subQueue.Enqueue(queue[i]);
                    }
                }
                else
                {
                    throw new Exception("Neither tracks are endpoints of the given queue!");
                }
            }
            else
            {
                subQueue.Enqueue(first);
            }
            return subQueue;
        }

        /// <summary>
        /// Searches from the back of the queue, so the signal nearest the end wins; returns null if
        /// no track has a signal in that direction.
        /// </summary>
        internal static Signal FindSignal(ConsistQueue queue, Direction direction)
        {
            Signal s = null;
            for (int i = queue.Count - 1; i >= 0; i--)
            {
                Track t = queue[i];
                Signal sig = t.Signal(direction);
                if (sig != null)
                {
                    s = sig;
                    break;
                }
            }
            return s;
        }
    }//queue class
}
