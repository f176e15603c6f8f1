/*
 * Declares the COM-visible contract for a tweet alert. It adds only a message text to the base
 * alert members and keeps their dispatch IDs 1 to 5.
 */
using System;
using System.Runtime.InteropServices;

namespace dorraNo.Console.Alert.Alerts
{
  [ComVisible(true)]
  [Guid("3D30CFFA-2998-4975-976A-5E29F05AC22D")]
  public interface ITweet : IAlert
  {
    [DispId(1 << 16 | 1)]
    string Message { get; set; }

    [DispId(2)]
    new DateTime Time { get; }

    [DispId(3)]
    new IAlertSource SourceInfo { get; }

    [DispId(4)]
    new string Description { get; }

    [DispId(5)]
    new AlertQueueStatus Status { get; }

    [DispId(1)]
    new void Send();
  }
}
