/*
 * Declares the COM-visible contract for an e-mail alert and its SMTP settings. IEmail adds a
 * subject, message, recipient list, attached images and an image source to the base alert members.
 * It redeclares those base members with new so that they keep dispatch IDs 1 to 5. IEmailConfig
 * holds the sending method, sender address, server, port, SSL flag and login.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Net.Mail;
using System.Net.Security;
using System.Web;

using dorraNo.Console.Alert;
using dorraNo.Utils;


namespace dorraNo.Console.Alert.Alerts
{
  [ComVisible(true)]
  [Guid("269BF78B-0B62-42b4-B3E1-0343A6BCA43C")]
  public interface IEmail : IAlert
  {
    /// <summary>
    /// 1 &lt;&lt; 16 | 1 evaluates to 65537, which places the e-mail members in the high word,
    /// clear of the base alert IDs 1 to 6.
    /// </summary>
    [DispId(1 << 16 | 1)]
    string Subject { get; set; }

    [DispId(1 << 16 | 2)]
    string Message { get; set; }

    [DispId(1 << 16 | 3)]
    string[] Destinations { get; set; }

    [DispId(1 << 16 | 4)]
    AlertImages Attachments { get; set; }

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

    /// <summary>
    /// The ID 65549 (1 &lt;&lt; 16 | 13) is the same one IPage gives its ImageSourceInfo.
    /// </summary>
    [DispId(1 << 16 | 13)]
    IAlertSource ImageSourceInfo { get; set; }
  }

  [ComVisible(true)]
  [Guid("C0675A68-0500-45c4-83A5-D339E7458D6B")]
  public enum EmailMethod : int
  {
    /// <summary>
    /// Not configured; SMTP is the only method.
    /// </summary>
    None = 0,

    SMTP = 1
  }

  [ComVisible(true)]
  [Guid("9DDBCB2A-6C80-4cd0-A5FB-216D5B08AF30")]
  public interface IEmailConfig
  {
    [DispId(1)]
    EmailMethod EmailMethod { get; set; }

    [DispId(2)]
    string SmtpFrom { get; set; }

    [DispId(3)]
    string SmtpServer { get; set; }

    [DispId(4)]
    int SmtpPort { get; set; }

    [DispId(5)]
    bool SmtpUseSsl { get; set; }

    [DispId(6)]
    string SmtpAuthUser { get; set; }

    [DispId(7)]
    string SmtpAuthPassword { get; set; }
  }
}
