/*
 * Declares the COM-visible contract for a page alert, whose pages are stored locally or uploaded
 * by FTP, along with its settings interface. IPage adds the location, the FTP connection fields,
 * an image limit and flags for index and feed pages. It redeclares the base alert members with
 * their original dispatch IDs. IPageConfig holds a passive FTP flag and the two page templates.
 */
using System;
using System.Runtime.InteropServices;

namespace dorraNo.Console.Alert.Alerts
{
  [ComVisible(true)]
  [Guid("2E8A8047-4DA9-40f7-B567-F5D29960FCD3")]
  public interface IPage : IAlert
  {
    /// <summary>
    /// This member is read-only, unlike every other page member declared here.
    /// </summary>
    [DispId(1 << 16 | 1)]
    PageLocationType LocationType { get; }

    [DispId(1 << 16 | 2)]
    string LocalPath { get; set; }

    [DispId(1 << 16 | 3)]
    string FtpAddress { get; set; }

    [DispId(1 << 16 | 4)]
    int FtpPort { get; set; }

    [DispId(1 << 16 | 5)]
    string FtpUserName { get; set; }

    [DispId(1 << 16 | 6)]
    string FtpPassword { get; set; }

    [DispId(1 << 16 | 7)]
    string FtpPath { get; set; }

    [DispId(1 << 16 | 8)]
    int MaximumImages { get; set; }

    [DispId(1 << 16 | 9)]
    bool SaveWebcamImage { get; set; }

    [DispId(1 << 16 | 10)]
    bool CreateIndexPage { get; set; }

    [DispId(1 << 16 | 11)]
    bool CreateFeedPage { get; set; }

    [DispId(1 << 16 | 12)]
    AlertImages UploadImages { get; set; }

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

    [DispId(1 << 16 | 13)]
    IAlertSource ImageSourceInfo { get; set; }
  }

  [ComVisible(true)]
  [Guid("8AB30E7A-5785-300A-8F66-71D639DF1AF1")]
  public enum PageLocationType
  {
    /// <summary>
    /// Local is 0, so a zeroed value reads as Local.
    /// </summary>
    Local = 0,
    Ftp = 1
  }

  [ComVisible(true)]
  [Guid("C152FA63-2779-48f8-88C0-606E5D945C0C")]
  public interface IPageConfig
  {
    [DispId(1)]
    bool FtpPassive { get; set; }

    [DispId(2)]
    string FeedPageTemplate { get; set; }

    [DispId(3)]
    string IndexPageTemplate { get; set; }
  }
}
