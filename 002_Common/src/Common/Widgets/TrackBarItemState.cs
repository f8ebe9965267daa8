/*
 * Drawing states of a track bar item, with explicit, non-sequential values.
 */
namespace Common.Widgets {
  public enum TrackBarItemState {

    Active = 3,
    Normal = 1,
    Disabled = 5,
    Hot = 2
  }
}
