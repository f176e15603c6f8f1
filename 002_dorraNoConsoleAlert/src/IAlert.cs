using System;
using System.Runtime.InteropServices;

namespace dorraNo.Console.Alert
{
  /// <summary>
  /// Common COM view of every alert type; DispIds 1 to 6 are shared by the derived interfaces.
  /// </summary>
  [ComVisible(true)]
  [Guid("5FD85719-44B3-4581-A8A3-90CE5901EBDE")]
  public interface IAlert
  {
    /// <summary>
    /// Sends the alert.
    /// </summary>
    [DispId(1)]
    void Send();

    /// <summary>
    /// Gets the time of the alert.
    /// </summary>
    DateTime Time { [DispId(2)] get; }

    /// <summary>
    /// Gets the source of the alert.
    /// </summary>
    IAlertSource SourceInfo { [DispId(3)] get; }

    /// <summary>
    /// Gets a description of the actual alert eg. "Camera 1 motion detection started", "Node 3 maximum temperature exceeded" etc.
    /// </summary>
    string Description { [DispId(4)] get; }

    /// <summary>
    /// Gets the current status of the alert.
    /// </summary>
    AlertQueueStatus Status { [DispId(5)] get; }

    /// <summary>
    /// Time in UTC after which a retrying alert may be sent again; set only after a failed attempt.
    /// </summary>
    [DispId(6)]
    DateTime RetryAfter { get; }
  }

  [ComVisible(true)]
  [Guid("C5346F52-6269-4360-A63D-B6443F8F2767")]
  public enum AlertQueueStatus
  {
    /// <summary>Alert has not been queued yet.</summary>
    Pending,

    /// <summary>Alert is in the queue and ready to be processed.</summary>
    Ready,

    /// <summary>Alert is currently being sent.</summary>
    Processing,

    /// <summary>Alert has been processed.</summary>
    Processed,

    /// <summary>Alert failed to be processed.</summary>
    Failed,

    /// <summary>
    /// Failed but still queued, waiting for RetryAfter before the next attempt.
    /// </summary>
    FailedRetrying,
  }
}
