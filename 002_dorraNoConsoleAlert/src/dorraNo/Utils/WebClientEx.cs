using System;
using System.Net;

namespace dorraNo.Utils
{
  /// <summary>
  /// Wrapper class for the WebClient class to enable specifying user agent and preauthentication.
  /// </summary>
  internal class WebClientEx : WebClient
  {
    /// <summary>
    /// Sent as the User-Agent header of every request made by this client.
    /// </summary>
    private string userAgent;
    /// <summary>
    /// Defaults to true so credentials go with the first request.
    /// </summary>
    private bool preAuthenticate = true;

    public string UserAgent
    {
      get { return userAgent; }
      set { userAgent = value; }
    }

    public bool PreAuthenticate
    {
      get { return preAuthenticate; }
      set { preAuthenticate = value; }
    }

    /// <summary>
    /// The casts assume HTTP addresses; other schemes give a non-HTTP request.
    /// </summary>
    protected override WebRequest GetWebRequest(Uri address)
    {
      WebRequest request = base.GetWebRequest(address);
      // A server that does not answer fails the request after 5 seconds.
      request.Timeout = 5000;
      ((HttpWebRequest)request).UserAgent = userAgent;
      request.PreAuthenticate = preAuthenticate;

      // Required on Mono 2.1 to not use the same connection (and worse, the same PreAuthenticate setting).
      ((HttpWebRequest)request).KeepAlive = false;

      return request;
    }

  }
}
