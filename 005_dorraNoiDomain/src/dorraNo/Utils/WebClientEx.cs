using System;
using System.Net;

namespace dorraNo.Utils
{
	/// <summary>
	/// A wrapper WebClient object that enables pre-authentication and timeouts.
	/// </summary>
	internal class WebClientEx : WebClient
	{
		private bool preAuthenticate = true;
		private string userAgent;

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
		/// Every request made through this client gets these settings. Timeout and PreAuthenticate
		/// come from WebRequest, while UserAgent and KeepAlive need the HttpWebRequest cast. That
		/// cast throws for any non-HTTP address.
		/// </summary>
		protected override WebRequest GetWebRequest(Uri address)
		{
			WebRequest request = base.GetWebRequest(address);
			// The timeout is 5000 milliseconds, so a server that does not answer fails the request
			// after 5 seconds.
			request.Timeout = 5000;
			((HttpWebRequest) request).UserAgent = userAgent;
			request.PreAuthenticate = preAuthenticate;
            ((HttpWebRequest) request).KeepAlive = false;
			return request;
		}
	}
}
