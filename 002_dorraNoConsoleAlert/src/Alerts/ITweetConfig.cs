/*
 * Declares the COM-visible stored Twitter credentials: an access token and a secret, both
 * settable.
 */
using System;
using System.Runtime.InteropServices;

namespace dorraNo.Console.Alert.Alerts
{
  [ComVisible(true)]
  [Guid("FDEDD444-08D6-4e62-9815-732668419E51")]
  public interface ITweetConfig
  {
    [DispId(1)]
    string AccessToken { get; set; }

    [DispId(2)]
    string AccessSecret { get; set; }
  }
}
