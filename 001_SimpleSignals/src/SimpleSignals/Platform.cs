/*
 * Describes one platform or timetable stop of a station: its number, name, preferred stopping end
 * and distances to the nearest signal on each side. The constructor derives Guid by joining
 * station and number with an underscore. ToString joins them with a space and caches the result on
 * first use. The tracks forming the platform are held in a list created on first access, and a
 * single Simulation reference is shared by every platform.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SimpleSignals
{
	public class Platform
	{
		/// <summary>
		/// This is static, so setting it through the class changes it for all platforms at once.
		/// </summary>
		private static Simulation.Sim simulation;
		private string station;
		private int number;
		private string publicString;
		private PreferredPlatformStop preferredStop;
		private int distanceSignalLeft, distanceSignalRight;
		private string name;
		private bool isTimeTableStop;
		private string guid;
		/// <summary>
		/// These tracks make up this platform. May be changed during gameplay in the case of a large platform with
		/// many access tracks.
		/// </summary>
		private List<Track> constituentTracks;

		public static Simulation.Sim Simulation{
			get{ return simulation; }
			set{ simulation = value; }
		}

		public string Station{
			get{ return station; }
			set{ station = value; }
		}

		[Category("Properties"), Description("This number is unique to the station.")]
		public int Number{
			get{ return number;}
			set{ number = value;}
		}

		[Description("The name of the platform.  Other platforms may belong to the same group, and as such may have the same name.")]
		[Category("Properties")]
		public string Name{
			get{
				return name;
			}
			set{
				name = value;
			}
		}

		/// <summary>
		/// Built once on first read, so later changes to Station or Number do not change ToString;
		/// station "Central" with number 2 gives "Central 2".
		/// </summary>
		private string PublicString{
			get{
				if(publicString == null) publicString = station+" "+Number;
				return publicString;
			}
		}

		[Category("Properties"), Description("The distance, in meters, of the left edge of the platform and nearest signal to the left of the platform.")]
		public int DistanceSignalLeft{
			get{ return distanceSignalLeft;}
			set{ distanceSignalLeft = value;}
		}
		[Category("Properties"), Description("The distance, in meters, of the right edge of the platform and nearest signal to the right of the platform.")]
		public int DistanceSignalRight{
			get{ return distanceSignalRight;}
			set{ distanceSignalRight = value;}
		}
		[Category("Properties"), Description("The preferred stopping location, either R (right) L (left). ")]
		public PreferredPlatformStop PreferredStop{
			get{ return preferredStop;}
			set{ preferredStop = value;}
		}

		[Category("Properties"), Description("True when the platform is not really a platform, but just an ordinary timetable stop.")]
		public bool IsTimeTableStop{
			get{
				return isTimeTableStop;
			}
			set{
				isTimeTableStop = value;
			}
		}

		public string Guid{
			get{
				return guid;
			}
			set{
				guid = value;
			}
		}

		/// <summary>
		/// Guid is fixed here from the given station and number, for example "Central_2", and is
		/// not recomputed if either changes later.
		/// </summary>
		public Platform (string station, string name, int platformNumber, PreferredPlatformStop preferredStop, int distanceSignalLeft, int distanceSignalRight, bool isTimeTableStop){
			this.Station = station;
			this.Number = platformNumber;
			this.PreferredStop = preferredStop;
			this.DistanceSignalLeft = distanceSignalLeft;
			this.DistanceSignalRight = distanceSignalRight;
			this.Guid = Station+"_"+Number;
			this.isTimeTableStop = isTimeTableStop;
		}

		~Platform(){
			station = null;
			guid = null;
			if(constituentTracks!=null){
				constituentTracks.Clear();
				constituentTracks = null;
			}
		}

		/// <summary>
		/// Never returns null, and callers add or remove tracks directly on the returned list.
		/// </summary>
		public List<Track> ConstituentTracks{
			get{
				if(constituentTracks==null)
					constituentTracks = new List<Track>();
				return constituentTracks;
			}
		}

		public override string ToString () {
			return PublicString;
		}
	}
}
