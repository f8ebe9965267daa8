/*
 * Bit flags for track bar parts; Thumb | Channel gives 6.
 */
using System;

namespace Common.Widgets {
  [Flags]
  public enum TrackBarOwnerDrawParts {
    None = 0,
    Ticks = 1,
    Thumb = 2,
    Channel = 4
  }
}
