/*
 * Exposes an authentication URL, an Authenticate call that takes a PIN, and a read-only account
 * name, access token and secret.
 */
using System;
using System.Runtime.InteropServices;

namespace dorraNo.Console.Alert.Alerts
{
  [ComVisible(true)]
  [Guid("4624E40E-7714-4a1e-A6C1-99EAE0A160A7")]
  public interface ITweetAuth
  {
    [DispId(1)]
    string AuthenticationURL { get; }

    [DispId(2)]
    void Authenticate(string pin);

    [DispId(3)]
    string AccountName { get; }

    [DispId(4)]
    string AccessToken { get; }

    [DispId(5)]
    string AccessSecret { get; }
  }
}
