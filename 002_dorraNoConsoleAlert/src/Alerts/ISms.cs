/*
 * Declares the COM-visible contract for an SMS alert. It adds a message and a list of destinations
 * to the base alert members, which are redeclared to keep dispatch IDs 1 to 5.
 */
using System;
using System.Runtime.InteropServices;

namespace dorraNo.Console.Alert.Alerts
{
  [ComVisible(true)]
  [Guid("EAA2A8A5-F0A8-470d-9B09-76B47C4BC2A6")]
  public interface ISms : IAlert
  {
    [DispId(1 << 16 | 1)]
    string Message { get; set; }

    [DispId(1 << 16 | 2)]
    string[] Destinations { get; set; }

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
