using System;

namespace One.Core {
  /// <summary>
  /// Xception raise when a warning have to be raised
  /// </summary>
  public class WarningException : Exception {
    /// <summary>
    /// Exception used to signal a warning condition.
    /// </summary>
    public WarningException (string message) : base (message) {
    }
    public WarningException (string message, Exception innerException) : base (message, innerException) {
    }
  }
}
