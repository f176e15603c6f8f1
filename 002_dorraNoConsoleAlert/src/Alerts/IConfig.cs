/*
 * Declares the COM-visible SMS settings and the enum that selects how SMS alerts are sent.
 * ISmsConfig carries an application path and parameters, plus API ID and login fields for the
 * named services.
 */
using System;
using System.Runtime.InteropServices;

namespace dorraNo.Console.Alert.Alerts
{
  [ComVisible(true)]
  [Guid("713CB35A-6DA9-49d4-9538-8CDBA8671E9B")]
  public interface ISmsConfig
  {
    [DispId(1)]
    SmsMethod SmsMethod { get; set; }

    [DispId(2)]
    string ApplicationPath { get; set; }

    [DispId(3)]
    string ApplicationParameters { get; set; }

    [DispId(4)]
    string ClickatellApiID { get; set; }

    [DispId(5)]
    string ClickatellUser { get; set; }

    [DispId(6)]
    string ClickatellPassword { get; set; }

    [DispId(7)]
    string HermesUser { get; set; }

    [DispId(8)]
    string HermesPassword { get; set; }
  }

  [ComVisible(true)]
  [Guid("18858C1E-0DFE-4ff1-9E66-472B374E9B04")]
  public enum SmsMethod
  {
    /// <summary>
    /// Not configured: a zeroed field matches no method.
    /// </summary>
    None = 0,

    Classic = 1,

    /// <summary>
    /// Clickatell takes 2 and dorraNoHermes 3, each one more than the member before it.
    /// </summary>
    Clickatell,

    dorraNoHermes,
  }
}
