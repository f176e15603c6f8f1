/*
 * Declares the COM-visible root of the alert settings, giving read-only access to the e-mail,
 * page, SMS and Twitter configuration objects.
 */
using System;
using System.Runtime.InteropServices;

namespace dorraNo.Console.Alert
{
  [ComVisible(true)]
  [Guid("EB297AB3-87C9-4d2e-B70C-AEF3344DB577")]
  public interface IConfig
  {
    [DispId(1)]
    Alerts.EmailConfig Email { get; }

    [DispId(2)]
    Alerts.PageConfig Page { get; }

    [DispId(3)]
    Alerts.SmsConfig SMS { get; }
    
    [DispId(4)]
    Alerts.TweetConfig Twitter {get; }
  }
}
