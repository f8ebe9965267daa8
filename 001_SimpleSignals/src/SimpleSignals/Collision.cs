using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using SimpleSignals.Vehicles;

namespace SimpleSignals{

	/// <summary>
	/// Lists, for one track, the stretch each other train occupies on it, as seen when the
	/// collision object is built.
	/// </summary>
	public class Collision{
		private List<CollisionItem> trainBoundaries;
		public List<CollisionItem> Boundaries{
			get{ return trainBoundaries; }
		}

		public Collision(Track track, Hashtable consists, Consist self){
			trainBoundaries = new List<CollisionItem>();
			foreach(DictionaryEntry entry in consists){
				Consist consist = (Consist)entry.Value;
				if(consist != self){
					// -2 marks a train not on this track; such trains are skipped further down.
					float left = -2f, right = -2f;
					if(consist.On.Contains(track)){
						// -1 on either side after the two checks below means neither branch set
						// it, which is reported and skipped.
						left = -1; right = -1; // set both as occupied, to detect any errors
						// When we have one track, left will be the whole length of the track minus
						// the position of the other end of the train
						if(consist.On.Last == track){
							if(consist.CurrentDirection == Vehicles.Direction.Right)
								left = track.Length - (float)(consist.On.Length - consist.Distance - consist.Length);
							else
								right = (float)(consist.On.Length - consist.Distance - consist.Length);
						}
						else if(consist.CurrentDirection == Vehicles.Direction.Right) left = track.Length;
						else right = 0;

						if(consist.On.First == track){
							if(consist.CurrentDirection == Vehicles.Direction.Right)
								right = (float)(consist.Distance); // right value is just the distance
							else
								left = track.Length - (float)consist.Distance; // left is the total length - the distance
						}
						else if(consist.CurrentDirection == Vehicles.Direction.Right) left = track.Length;
						else right = (float)(track.Length - track.Length);
					}
					CollisionItem ci = new CollisionItem();
					// X holds the right bound and Y holds the left bound, in that order.
					System.Drawing.PointF p = new PointF(right, left);
					ci.p = p;
					ci.consist = consist;
					ci.track = track;
					// Only trains with both bounds set are kept, so a consumer never sees -1 or -2
					// in Boundaries.
					if(left == -1 || right == -1){
						if(track.simulation!=null && track.simulation.Console!=null)
							track.simulation.Console.Write("Collision report for train "+consist.ID+" on track "+track.Description+" is incorrect - error in algorithm.", Common.Debug.Severity.Significant);
						continue;
					}
					if(right==-2 || left==-2) continue;
					trainBoundaries.Add(ci);
				}
			}
		}
	}
}
