namespace Common.Debug {
  /// <summary>
  /// Values rise with severity, from Information at 0 to Critical at 2.
  /// </summary>
  public enum Severity {
    Information = 0,
    Normal = 1,
    Critical = 2
  }
}
