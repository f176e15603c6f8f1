using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using dorraNo.Console.Alert.Alerts;

namespace dorraNo.Console.Alert
{
  /// <summary>
  /// Creates alerts and image exporters for COM clients; DispIds need not follow the declaration
  /// order.
  /// </summary>
  [ComVisible(true)]
  [Guid("E38A1CFC-68C2-4fa7-9264-A94834CC4646")]
  public interface IAlertFactory
  {
    /// <summary>
    /// Gets or sets the queue to send alerts via.
    /// </summary>
    [DispId(7)]
    Queue Queue { get; set; }

    /// <summary>
    /// Creates an alert of type Email.
    /// </summary>
    [DispId(1)]
    Email CreateEmail(IAlertSource source, string subject, string message, ref string[] destinations);

    /// <summary>
    /// Creates an alert of type Page where the actual pages are stored locally.
    /// </summary>
    [DispId(2)]
    Page CreateLocalPage(IAlertSource source, string path);

    /// <summary>
    /// Creates an alert of type Page where the actual pages are uploaded via FTP.
    /// </summary>
    [DispId(3)]
    Page CreateFTPPage(IAlertSource source, string address, int port, string userName, string password, string path);

    /// <summary>
    /// Destinations are passed by ref, as for CreateEmail.
    /// </summary>
    [DispId(4)]
    Sms CreateSMS(IAlertSource source, string message, ref string[] destinations);

    [DispId(5)]
    Tweet CreateTweet(IAlertSource source, string message);

    /// <summary>
    /// Gets the list of images available from the provided source.
    /// </summary>
    [DispId(6)]
    AlertImages GetImageExporter(string sourceType, string path, DateTime time, int count, int interval);

    /// <summary>
    /// As GetImageExporter, with images resized to the given width and height.
    /// </summary>
    [DispId(8)]
    AlertImages GetResizedImageExporter(string sourceType, string path, DateTime time, int count, int interval, int width, int height);
  }
}
