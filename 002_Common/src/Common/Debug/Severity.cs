namespace Common.Debug {
  /// <summary>
  /// Values rise with severity, from Unknown (unrated) and Verbose below Information at 0 up to Critical at 20.
  /// </summary>
  public enum Severity {
    Unknown = -30,
    Verbose = -20,
    Debug = -10,
    Information = 0,
    Advice = 5,
    Normal = 10,
    Significant = 13,
    Warning = 15,
    IMPORTANT = 17,
    Critical = 20
  }
}
