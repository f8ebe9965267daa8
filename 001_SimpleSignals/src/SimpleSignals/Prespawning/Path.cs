/*
 * Represents a named, prioritised spawning path as a list of PathItem entries. Index Count - 1 is
 * the starting end, and every search walks from a given index down towards 0. The search methods
 * find free tracks that carry a signal in the path's direction, check whether a train of a given
 * length fits from an item, list the tracks it would occupy, and list the tracks behind it up to
 * the next signal. When the starting item lies on a platform, the length walks count only
 * consecutive platform-stop items on that same platform.
 */
using System;
using System.Collections.Generic;
using SimpleSignals.Simulation;
using SimpleSignals.Vehicles;

namespace SimpleSignals.Prespawning {
	using Direction = SimpleSignals.Vehicles.Direction;
	public class Path : List<PathItem> {
		private string name;

		public string Name {
			get {
				return name;
			}
			set {
				name = value;
			}
		}


		private uint priority;

		public uint Priority {
			get {
				return priority;
			}
			set {
				priority = value;
			}
		}


		private string guid;

		public string Guid {
			get {
				return guid;
			}
			set {
				guid = value;
			}
		}


		private int db_ID;

		public int DB_ID {
			get {
				return db_ID;
			}
			set {
				db_ID = value;
			}
		}


		private PathItem first;

		public Path(string name, uint priority) {
			Name = name;
			Priority = priority;
			Guid = new Guid().ToString();
		}

		/// <summary>
		/// Unloads each item before clearing the list, and drops name and guid, so the path should
		/// not be used afterwards.
		/// </summary>
		public void Unload() {
			foreach (PathItem p in this) {
				p.Unload();
			}
			this.guid = null;
			this.name = null;
			this.Clear();
		}

		/// <summary>
		/// Returns first path item.
		/// </summary>
		public PathItem First {
			get {
				return this[this.Count - 1];
			}
		}

		/// <summary>
		/// Uses the spawn direction of the starting track at the last index and maps it onto the
		/// vehicle Direction type. Anything other than Left gives Right.
		/// </summary>
		public Direction PathDirection {
			get {
				if (this[this.Count - 1].track.SpawnDirection == SimpleSignals.Direction.Left) {
					return Direction.Left;
				} else {
					return Direction.Right;
				}
			}
		}

		/// <summary>
		/// Walks from startIndex towards 0 and returns the first item whose track is unoccupied and
		/// has a signal facing the path direction, or null if there is none.
		/// </summary>
		public PathItem FirstUnoccupied(int startIndex) {
			PathItem taken = null;
			Direction dir = PathDirection;
			for (int i = startIndex; i >= 0; i--) {
				if (this[i].track.Occupied == false && this[i].track.Signal(dir) != null) {
					taken = this[i];
					break;
				}
			}
			return taken;
		}

		/// <summary>
		/// Applies the same test as FirstUnoccupied: the first free, signalled track at or below
		/// startIndex, otherwise null.
		/// </summary>
		public PathItem FindProperPlaceOnPath(int startIndex) {
			PathItem taken = null;
			Direction dir = PathDirection;
			for (int i = startIndex; i >= 0; i--) {
				if (this[i].track.Occupied == false && this[i].track.Signal(dir) != null) {
					taken = this[i];
					break;
				}
			}
			return taken;
		}

		/// <summary>
		/// Sums track lengths from item towards index 0. For a platform item, the walk stops at the
		/// first entry that is not a stop on the same platform. Example: platform tracks of 120 and
		/// 100 before a non-platform track sum to 220, so a train of 200 fits and one of 250 does
		/// not. An item not in the path gives an IndexOf of -1 and a sum of 0.
		/// </summary>
		internal bool FitsTrain(PathItem item, int length) {
			int startIndex = this.IndexOf(item);
			int sum = 0;
			Platform platform = item.track.Platform;
			for (int i = startIndex; i >= 0; i--) {
				if (item.track.HasPlatform) {
					if (this[i].platformStop && this[i].track.HasPlatform && this[i].track.Platform == platform) {
						sum += this[i].track.Length;
					} else {
						break;
					}
				} else {
					sum += this[i].track.Length;
				}
			}
			return (sum >= length);
		}

		/// <summary>
		/// Same walk as FitsTrain, but it records each counted track's description and stops once
		/// the running length reaches length. The list is therefore the tracks a train of that
		/// length would cover.
		/// </summary>
		internal List<string> TracksFrom(PathItem item, int length) {
			List<string> result = new List<string>();
			Platform platform = item.track.Platform;
			int startIndex = this.IndexOf(item);
			int sum = 0;
			for (int i = startIndex; i >= 0; i--) {
				if (item.track.HasPlatform) {
					if (this[i].platformStop && this[i].track.HasPlatform && this[i].track.Platform == platform) {
						sum += this[i].track.Length;
					} else {
						break;
					}
				} else {
					sum += this[i].track.Length;
				}
				result.Add(this[i].track.Description);
				if (sum >= length) {
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the length actually covered: the first running sum that reaches trainLength, or
		/// a smaller total if the walk runs out of items or leaves the platform first.
		/// </summary>
		internal int TracksFrom_Length(PathItem item, int trainLength) {
			Platform platform = item.track.Platform;
			int startIndex = this.IndexOf(item);
			int sum = 0;
			for (int i = startIndex; i >= 0; i--) {
				if (item.track.HasPlatform) {
					if (this[i].platformStop && this[i].track.HasPlatform && this[i].track.Platform == platform) {
						sum += this[i].track.Length;
					} else {
						break;
					}
				} else {
					sum += this[i].track.Length;
				}
				if (sum >= trainLength) {
					break;
				}
			}
			return sum;
		}

		/// <summary>
		/// Lists the tracks behind the train's rear, up to and including the next track with a
		/// signal. dir is the opposite of the spawn direction of the track at index 0.
		/// </summary>
		internal List<string> Behind(PathItem item, int trainLength) {
			List<string> result = new List<string>();
			Platform platform = item.track.Platform;
			Track first = this[0].track;
			Direction dir = Direction.Left;
			if (first.SpawnDirection == SimpleSignals.Direction.Left) {
				dir = Direction.Right;
			}
			//get the item which reaches the trainlength
			int startIndex = this.IndexOf(item);
			int sum = 0;
			PathItem trainPosition = null;
			for (int i = startIndex; i >= 0; i--) {
				if (item.track.HasPlatform) {
					if (this[i].platformStop && this[i].track.HasPlatform && this[i].track.Platform == platform) {
						sum += this[i].track.Length;
					} else {
						break;
					}
				} else {
					sum += this[i].track.Length;
				}
				if (sum >= trainLength) {
					trainPosition = this[i];
					break;
				}
			}
			// Starts one index below the track where the train's length is reached. If it is never
			// reached, nothing is collected.
			if (trainPosition != null) {
				startIndex = this.IndexOf(trainPosition) - 1; //one before
			} else {
				startIndex = -1;
			}
			if (trainPosition != null && trainPosition.track.Signal(dir) != null) {
				startIndex = -1; //abort, signal picked already right behind the train
			}
			// Collects descriptions up to the first signalled track, which is also included.
			for (int i = startIndex; i >= 0; i--) {
				if (this[i].track.Signal(dir) != null) {
					result.Add(this[i].track.Description);
					break;
				} else {
					result.Add(this[i].track.Description);
				}
			}
			return result;
		}
	}
}
