/*
 * Holds one timetable stop at a platform: arrival and departure times plus a stop type that says
 * which of the two times count. The stop type drives HasArrivalTime, HasDepartureTime, the
 * SortingTime used to order stops, and the ToString layout. ToTimeTableString instead treats
 * DateTime.MaxValue as a missing time. The internal constructor rebuilds an item from saved data
 * by looking up the platform by Guid in the simulation.
 */
using System;
using SimpleSignals.Simulation;
using SimpleSignals.Serialization;

namespace SimpleSignals.Infrastructure {
    public class PlatformItem {
#region Enum PlatformStopType

        /// <summary>
        /// Says which of Arrive and Depart apply. None means neither applies, and such a stop shows
        /// only the platform in ToString.
        /// </summary>
        public enum PlatformStopType {
            None,
            DepartOnly,
            ArriveOnly,
            ArriveDepart
        }

#endregion

#region Properties

        private Platform platform;

        public DateTime Depart {
            get {
                return depart;
            }
            set {
                depart = value;
            }
        }

        public DateTime Arrive {
            get {
                return arrive;
            }
            set {
                arrive = value;
            }
        }

        public bool HasArrivalTime {
            get {
                return StopType == PlatformStopType.ArriveDepart || StopType == PlatformStopType.ArriveOnly;
            }
        }

        public bool HasDepartureTime {
            get {
                return StopType == PlatformStopType.ArriveDepart || StopType == PlatformStopType.DepartOnly;
            }
        }

        /// <summary>
        /// Arrival wins when both times apply, so an ArriveDepart stop arriving 10:02 and leaving
        /// 10:05 sorts at 10:02. A None stop sorts at DateTime.MinValue, ahead of every real time.
        /// </summary>
        public DateTime SortingTime {
            get {
                switch (StopType) {
                    case PlatformStopType.DepartOnly:
                        return Depart;
                    case PlatformStopType.ArriveOnly:
                        return Arrive;
                    case PlatformStopType.ArriveDepart:
                        return Arrive;
                    default:
                        //this shouldn't happen
                        return DateTime.MinValue;
                }
            }
        }

        public Platform Platform {
            get {
                return platform;
            }
            set {
                platform = value;
            }
        }

        private DateTime arrive;

        private DateTime depart;

        public PlatformStopType StopType {
            get {
                return stopType;
            }
            set {
                stopType = value;
            }
        }


        private PlatformStopType stopType;

        /// <summary>
        /// Restored from saved data and shown as an asterisk in ToTimeTableString.
        /// </summary>
        private bool visited;

#endregion

#region Constructor

        /// <summary>
        /// Both times are stored whatever the stop type. A time the type excludes is kept but
        /// ignored by HasArrivalTime, HasDepartureTime, SortingTime and ToString.
        /// </summary>
        public PlatformItem(Platform platform, DateTime arrive, DateTime depart, PlatformStopType stopType) {
            this.Platform = platform;
            this.Arrive = arrive;
            this.Depart = depart;
            this.StopType = stopType;
        }

#endregion

#region Destructor

        ~PlatformItem() {
            platform = null;
        }

#endregion
        internal PlatformItem(SimLoadSave.PlatformItemData data, Sim simulation) {
            // If no platform has a matching Guid, Platform ends up null, and both string methods
            // need a platform to read Station or Number.
            Platform = simulation.platforms.Find(delegate(Platform platform) {
                return platform.Guid == data.platform;
            });
            Arrive = data.arrive;
            Depart = data.depart;
            StopType = (PlatformItem.PlatformStopType)data.stopType;
            Visited = data.visited;
        }

        public bool Visited {
            get {
                return visited;
            }
            set {
                visited = value;
            }
        }

        /// <summary>
        /// Builds the station and platform number followed by two HH:mm columns, with --:-- in
        /// place of the time the stop type leaves out.
        /// </summary>
        public override string ToString() {
            string platform = this.platform.Station + " " + this.platform.Number;
            if (this.StopType == PlatformStopType.ArriveDepart) {
                return platform + "  " + Arrive.ToString("HH:mm") + "  " + Depart.ToString("HH:mm");
            } else if (this.StopType == PlatformStopType.ArriveOnly) {
                return platform + "  " + Arrive.ToString("HH:mm") + "   --:--";
            } else if (this.StopType == PlatformStopType.DepartOnly) {
                return platform + "   --:--  " + Depart.ToString("HH:mm");
            } else {
                return platform;
            }
        }

        /// <summary>
        /// Unlike ToString, this checks the times themselves: a time equal to DateTime.MaxValue
        /// prints as --:--, whatever the stop type.
        /// </summary>
        public string ToTimeTableString() {
            string arrive = "--:--";
            string depart = "--:--";

            if (Arrive < DateTime.MaxValue) {
                arrive = Arrive.ToString("HH:mm");
            }

            if (Depart < DateTime.MaxValue) {
                depart = Depart.ToString("HH:mm");
            }

            return arrive + "   " + this.platform.Number + "   " + depart + "  " + ((Visited) ? "*" : "");
        }
    }
}
