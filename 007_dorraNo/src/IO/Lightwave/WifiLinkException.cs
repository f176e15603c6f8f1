/*
 * Exceptions for WifiLink replies that cannot be parsed; the transmitter subclass also carries the
 * numeric code from an ERR reply.
 */
using System;

namespace dorraNo.IO.Lightwave
{
  public class WifiLinkException : Exception
  {
    public WifiLinkException( String message ) : base( message )
    {
    }
  }

  public class WifiLinkTransmitterException : WifiLinkException
  {
    public int ErrorCode { get; private set; }

    public WifiLinkTransmitterException( int errorCode, String message ) : base( message )
    {
      ErrorCode = errorCode;
    }
  }
}
