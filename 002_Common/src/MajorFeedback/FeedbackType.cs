/*
 * Three feedback ratings, ranging from Severe at 0 to Acceptable at 2.
 */
namespace MajorFeedback {
  public enum FeedbackType {
    Severe = 0,
    Warning = 1,
    Acceptable = 2
  }
}
