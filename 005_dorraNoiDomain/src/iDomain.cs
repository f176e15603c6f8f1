/*
 * Holds the local identity, ConsoleID and BaseURL, which each RemoteConsole reads to build its
 * ping query, and owns the RemoteConsoles collection. The string forms of BaseURL map an empty
 * string to null and null back to an empty string. SendRequest without explicit credentials takes
 * them from the URL's user-info through Common.URLCredentials. Each request runs on a new
 * WebClientEx whose asynchronous result is not observed. Disposing tears down the consoles
 * collection, and the finalizer does the same.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using dorraNo.Utils;

namespace dorraNo.iDomain
{
	/// <summary>
	/// iDomain implementation class.
	/// </summary>
	[ComVisible(true), ComDefaultInterface(typeof(_iDomain))]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("bbb95851-e804-4e5f-9da6-7cc191d064c0")]
	public class iDomain : _iDomain, _iDomain_1, IDisposable
	{
		private Uri url;
		private RemoteConsoles consoles;
		private string id = String.Empty;
		
		public iDomain()
		{
			this.consoles = new RemoteConsoles(this);
		}
		
		public string ConsoleID
		{
			get { return this.id; }
			set { this.id = value; }
		}
		
		string _iDomain_1.BaseURL
		{
			get { return (this.BaseURL == null) ? String.Empty : this.BaseURL.ToString(); }
			set { this.BaseURL = String.IsNullOrEmpty(value) ? null : new Uri(value); }
		}
		
		string _iDomain.BaseURL
		{
			get { return (this.BaseURL == null) ? String.Empty : this.BaseURL.ToString(); }
			set { this.BaseURL = String.IsNullOrEmpty(value) ? null : new Uri(value); }
		}
		
		public Uri BaseURL
		{
			get { return this.url; }
			set { this.url = value; }
		}
		
		public RemoteConsoles Consoles
		{
			get { return this.consoles; }
		}
		
		void _iDomain_1.SendRequest(string url)
		{
			this.SendRequest(new Uri(url));
		}
		
		void _iDomain.SendRequest(string url)
		{
			this.SendRequest(new Uri(url));
		}
		
		public void SendRequest(Uri url)
		{
			this.SendRequest(url, Common.URLCredentials(url));
		}
		
		public void SendRequest(Uri url, ICredentials credentials)
		{
			new WebClientEx { Credentials = credentials, PreAuthenticate = true, UserAgent = "iCatcher iDomain HTTP client" }.DownloadStringAsync(url);
		}
		
		public bool CheckContactable(string url, int timeout)
		{
			Uri remoteServer = new Uri(url);
			try
			{
				using(TcpClient tcpClient = new TcpClient())
				{
					IAsyncResult asyncResult = tcpClient.BeginConnect(remoteServer.Host, remoteServer.Port, null, null);
					// If the timeout elapses first, WaitOne returns false and the host counts as
					// not contactable. EndConnect rethrows any connection failure, which the catch
					// turns into false.
					if (asyncResult.AsyncWaitHandle.WaitOne(timeout, false)) {
						tcpClient.EndConnect( asyncResult );
						return true;
					}
					else return false;
				}
			}
			catch(Exception)
			{
				return false;
			}
		}
		
		public void Dispose()
		{
			// Nulling the field makes a second Dispose, including one from the finalizer, skip the
			// collection.
			if (this.consoles != null)
			{
				this.consoles.Dispose();
				this.consoles = null;
			}
		}
		
		~iDomain()
		{
			this.Dispose();
		}
	}
}
