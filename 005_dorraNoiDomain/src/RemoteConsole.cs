using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using dorraNo.Utils;

namespace dorraNo.iDomain
{
	/// <summary>
	/// A representation of a system external to the local one that the iDomain API
	/// can communicate with.
	/// </summary>
	[ComVisible(true), ComDefaultInterface(typeof(_RemoteConsole))]
	[ClassInterface(ClassInterfaceType.None)]
	[ComSourceInterfaces(typeof(__RemoteConsole), typeof(__RemoteConsole_1))]
	[Guid("ace5a63c-549a-4273-a7ca-ad88f3b8bae3")]
	public class RemoteConsole : _RemoteConsole, _RemoteConsole_3, _RemoteConsole_2, _RemoteConsole_1, dorraNo.IO.IController, IDisposable
	{
		#region Events
		
		public delegate void StateChangedPDelegate(string ID, ConsoleState NewState);
		public event StateChangedPDelegate StateChangedP;
		
		public class StateChangedEventArgs : EventArgs
		{
			public readonly string ID;
			public readonly ConsoleState NewState;

			internal StateChangedEventArgs(string id, ConsoleState newState)
			{
				this.ID = id;
				this.NewState = newState;
			}
		}
		
		public event EventHandler<StateChangedEventArgs> StateChanged;
		
		protected void OnStateChanged(string id, ConsoleState newState)
		{
			// Handler exceptions are swallowed so a subscriber cannot break the timer thread. A
			// throw in the first event skips the second.
			try
			{
				if (this.StateChangedP != null) this.StateChangedP(id, newState);
				if (this.StateChanged != null) this.StateChanged(this, new StateChangedEventArgs(id, newState));
			}
			catch (Exception)
			{
			
			}
		}
		
		
		
		public delegate void IDChangedPDelegate(string ID, string NewID, ref bool UpdateiDomain);
		public event IDChangedPDelegate IDChangedP;
		
		public class IDChangedEventArgs : EventArgs
		{
			public readonly string ID;
			public readonly string NewID;
			public bool UpdateiDomain;
			
			internal IDChangedEventArgs(string id, string newId, bool updateiDomain)
			{
				this.ID = id;
				this.NewID = newId;
				this.UpdateiDomain = updateiDomain;
			}
		}
		
		public event EventHandler<IDChangedEventArgs> IDChanged;
		
		protected void OnIDChanged(string id, string newId, ref bool updateiDomain)
		{
			try
			{
				// updateiDomain goes through the ref delegate first. EventHandler subscribers
				// start from that value and may override it. The final value is copied back.
				if (this.IDChangedP != null) this.IDChangedP(id, newId, ref updateiDomain);
				if (this.IDChanged != null)
				{
					IDChangedEventArgs args = new IDChangedEventArgs(id, newId, updateiDomain);
					this.IDChanged(this, args);
					updateiDomain = args.UpdateiDomain;
				}
			}
			catch (Exception)
			{
			
			}
		}
		
		
		
		public delegate void FeedListUpdatedDelegate(string ID);
		public event FeedListUpdatedDelegate FeedListUpdatedP;
		
		public class FeedListUpdatedEventArgs : EventArgs
		{
			public readonly string ID;
			
			internal FeedListUpdatedEventArgs(string id)
			{
				this.ID = id;
			}
		}
		
		public event EventHandler<FeedListUpdatedEventArgs> FeedListUpdated;
		
		protected void OnFeedListUpdated(string id)
		{
			try
			{
				if (this.FeedListUpdatedP != null) this.FeedListUpdatedP(id);
				if (this.FeedListUpdated != null) this.FeedListUpdated(this, new FeedListUpdatedEventArgs(id));
			}
			catch (Exception)
			{
			
			}
		}
		
		
		
		public delegate void DeviceListUpdatedDelegate(string ID);
		public event DeviceListUpdatedDelegate DeviceListUpdatedP;
		
		public class DeviceListUpdatedEventArgs : EventArgs
		{
			public readonly string ID;
			
			internal DeviceListUpdatedEventArgs(string id)
			{
				this.ID = id;
			}
		}
		
		public event EventHandler<DeviceListUpdatedEventArgs> DeviceListUpdated;
		
		protected void OnDeviceListUpdated(string id)
		{
			try
			{
				if (this.DeviceListUpdatedP != null) this.DeviceListUpdatedP(id);
				if (this.DeviceListUpdated != null) this.DeviceListUpdated(this, new DeviceListUpdatedEventArgs(id));
			}
			catch (Exception)
			{
			
			}
		}
		#endregion
		
		internal RemoteConsole(iDomain iDomain, string id, Uri baseUrl)
			: this(iDomain, id, new Uri[] { baseUrl }) {	}
		
		private string id = String.Empty;
		private Uri[] urls = new Uri[0];
		private string authDetails = String.Empty;
		private int interval = 30000;
		private DateTime devicesAccessed = DateTime.MinValue;
		
		internal RemoteConsole(iDomain iDomain, string id, Uri[] baseUrls)
		{
			this.instance = iDomain;
			
			this.id = id;
			this.urls = baseUrls;
			
			this.pingClient = new WebClientEx();
			this.pingClient.UserAgent = "iCatcher iDomain HTTP client";
			// The timer starts disabled so no callback runs before the fields are set. TriggerPing
			// then fires it straight away.
			this.pingTimer = new Timer(new TimerCallback(this.PingTimerCallback), null, -1, -1);
			
			this.TriggerPing();
		}
		
		public string ID
		{
			get { return this.id; }
		}
		
		string dorraNo.IO.IController.Name
		{
			get { return "Console at " + this.BestURL.ToString(); }
		}
		
		string _RemoteConsole_1.BaseURL
		{
			get { return (this.urls.Length > 0) ? this.urls[0].ToString() : String.Empty; }
			// An empty string clears the list to zero URLs.
			set { this.BaseURLs = String.IsNullOrEmpty(value) ? new Uri[0] : new Uri[] { new Uri(value) }; }
		}
		
		string _RemoteConsole_2.BaseURL
		{
			get { return (this.urls.Length > 0) ? this.urls[0].ToString() : String.Empty; }
			set { this.BaseURLs = String.IsNullOrEmpty(value) ? new Uri[0] : new Uri[] { new Uri(value) }; }
		}
		
		string[] _RemoteConsole_3.BaseURLs
		{
			get
			{
				return Array.ConvertAll<Uri, string>(this.urls, url => url.ToString());
			}
			set
			{
				this.urls = Array.ConvertAll<string, Uri>(value, urlString => new Uri(urlString) );
			}
		}
		
		string[] _RemoteConsole.BaseURLs
		{
			get
			{
				return Array.ConvertAll<Uri, string>(this.urls, url => url.ToString());
			}
			set
			{
				this.urls = Array.ConvertAll<string, Uri>(value, urlString => new Uri(urlString) );
			}
		}
		
		void _RemoteConsole_3.SetBaseURLs(ref string[] urls)
		{
			this.urls = Array.ConvertAll<string, Uri>(urls, urlString => new Uri(urlString) );
		}
		
		void _RemoteConsole.SetBaseURLs(ref string[] urls)
		{
			this.urls = Array.ConvertAll<string, Uri>(urls, urlString => new Uri(urlString) );
		}
		
		public Uri[] BaseURLs
		{
			get { return this.urls; }
			set { this.urls = value; }
		}
		
		string _RemoteConsole_3.BestURL
		{
			get { return this.BestURL.ToString(); }
		}
		
		string _RemoteConsole.BestURL
		{
			get { return this.BestURL.ToString(); }
		}
		
		public Uri BestURL
		{
			// bestUrlIndex is set only by a successful ping, so it stays on the first URL until
			// one answers.
			get { return this.urls[this.bestUrlIndex]; }
		}
		
		public string AuthenticationDetails
		{
			get { return this.authDetails; }
			set { this.authDetails = value; }
		}
		
		public void ResetChecks()
		{
			this.forcePing = true;
			this.lastFeedUpdate = DateTime.MinValue;
			if (this.feeds != null) this.feeds.ResetChecks();
			this.lastDeviceUpdate = DateTime.MinValue;
			if (this.devices != null) this.devices.ResetChecks();
		}
		
		public bool Monitor
		{
			get { return this.monitor; }
			set { this.monitor = value; }
		}
		
		public int CheckInterval
		{
			get { return this.interval; }
			set { this.interval = value; }
		}
		
		public bool ReceiveEvents
		{
			get { return this.receiveEvents; }
			// The console only learns the events flag from a ping, so one is forced at once.
			set { this.receiveEvents = value; this.TriggerPing(); }
		}
		
		public ConsoleState State
		{
			// While not monitoring, State reports Unknown whatever the last ping found, and no
			// StateChanged is raised.
			get { return (this.monitor) ? this.state : ConsoleState.Unknown; }
			private set
			{
				this.state = value;
				if (this.monitor) this.OnStateChanged(this.id, this.state);
			}
		}
		
		internal System.Net.NetworkCredential Credentials
		{
			get
			{
				string credString = String.Empty;
				
				// First check if the console has credentials to use
				if (!String.IsNullOrEmpty(this.authDetails)) credString = this.authDetails;
				
				// If no credentials in specified, don't return any
				if (String.IsNullOrEmpty(credString) || credString == ":") return null;
				
				// Else, split the details and return them
				string[] details = credString.Split(new char[] { ':' }, 2);
				// The split is limited to two parts, so "user:pa:ss" gives user "user" and
				// password "pa:ss". "user" alone gets an empty password.
				return new NetworkCredential(details[0], (details.Length == 1) ? String.Empty : details[1]);
			}
		}
		
		internal string ForceUserString
		{
			get
			{
				// Check if there are any credentials, and if
				// so get the username from them
				NetworkCredential netCred = this.Credentials;
				if (netCred == null) return String.Empty;
				// A user "a b" gives "forceuser=a%20b&". The trailing '&' lets it sit before the
				// action parameter.
				return "forceuser=" + Uri.EscapeDataString(netCred.UserName) + "&";
			}
		}
		
		private void SendAction(string action)
		{
			this.SendAction(action, String.Empty);
		}
			
		private void SendAction(string action, string parameters)
		{
			string actionUrl = "/admin/action.cgi?" + this.ForceUserString + "action=" + Uri.EscapeDataString(action) + ((String.IsNullOrEmpty(parameters)) ? String.Empty : "&" + parameters);
			this.instance.SendRequest(new Uri(this.BestURL, actionUrl), this.Credentials);
		}
		
		private void PingTimerCallback(object state)
		{
			// A forced ping runs even when not monitoring. Otherwise a ping runs only while
			// monitoring and after CheckInterval ms (default 30000).
			if (this.forcePing || (this.monitor && (DateTime.UtcNow.Subtract(this.lastPing).TotalMilliseconds >= this.interval)))
			{
				this.forcePing = false;
				// The interval is measured from the start of a ping, so a slow ping does not push
				// the next one back.
				this.lastPing = DateTime.UtcNow;
				this.PingProc();
			}
			
			if (this.Contactable)
			{
				// Pull device list, beginning async command to update list
				// (if the device list has been accessed)
				if ((this.DevicesEnabled) && (DateTime.UtcNow.Subtract(this.lastDeviceUpdate).TotalMilliseconds >= 5000))
				{
					this.lastDeviceUpdate = DateTime.UtcNow;
					this.devices.Update();
					this.OnDeviceListUpdated(this.ID);
				}
				
				// Pull feed list, beginning async command to update list
				// (if the feed list has been accessed)
				if ((this.FeedsEnabled) && (DateTime.UtcNow.Subtract(this.lastFeedUpdate).TotalMilliseconds >= 60000))
				{
					this.lastFeedUpdate = DateTime.UtcNow;
					this.feeds.Update();
					this.OnFeedListUpdated(this.ID);
				}
			}
			
			// The timer is rearmed as a one-shot, so the next tick comes 5 s after this one ends.
			// It must never be rearmed after Dispose.
			if (!this.disposed) this.pingTimer.Change(5000, -1);
		}
		
		internal void TriggerPing()
		{
			this.TriggerPing(0);
		}
		
		internal void TriggerPing(int delay)
		{
			this.forcePing = true;
			// Delay 0 runs the callback immediately on a thread-pool thread. forcePing makes it
			// ping even when not monitoring.
			this.pingTimer.Change(delay, -1);
		}
		
		public void Ping()
		{
			// If the Webclient request is running, wait till it's finished
			// before making another one
			if (this.pingClient.IsBusy || this.pingClientInUse)
			{
				// The empty lock waits for a running PingProc to release pingClient, then returns
				// without pinging again.
				lock (this.pingClient) {}
			}
			else this.PingProc();
		}
		
		internal void PingProc()
		{
			try
			{
				// If a ping is already running/queued, return.
				//   Note that because we don't hang on the WebClient lock above, there is a chance that this
				//   will happen around about the same time as another async ping return. If this happens, a call
				//   to the blocking ping won't work, i.e. will break the 'ping function' contract above... but
				//   that's why that's a 'doesn't matter'
				if (this.pingClient.IsBusy || this.pingClientInUse) return;
				
				// If another thread is pinging, return
				lock (this.pingClient)
				{	// Set the semaphore
					this.pingClientInUse = true;
				
					// Build URL extension
					List<string> pingParameters = new List<string>();
					if (!String.IsNullOrEmpty(this.instance.ConsoleID)) pingParameters.Add("sourceid=" + Uri.EscapeDataString(this.instance.ConsoleID));
					if (this.instance.BaseURL != null)
					{
						pingParameters.Add("address=" + Uri.EscapeDataString(this.instance.BaseURL.ToString()));
						if (this.receiveEvents) pingParameters.Add("events=1");
					}
					string pingUrl = "/idomain/ping";
					if (pingParameters.Count > 0) pingUrl += "?" + String.Join("&", pingParameters.ToArray());
					
					// Assume dead unless told otherwise
					ConsoleState newState = ConsoleState.Dead;
					// URLs are tried in order and the first one that answers wins. If all fail,
					// the state from the last attempt stands; an empty list leaves Dead.
					for (int urlIndex = 0; urlIndex < this.urls.Length; urlIndex++)
					{
						// The ping path starts with '/', so it replaces any path on the base URL.
						Uri url = new Uri(this.urls[urlIndex], pingUrl);
						
						// Try to ping to see if the console is alive
						try
						{
							// re-use the WebClient. Gives better 'connection pooling'
							string reply = this.pingClient.DownloadString(url);
							XmlDocument xmlReply = new XmlDocument();
							// A null resolver stops external resources referenced by the reply
							// from being fetched.
							xmlReply.XmlResolver = null;
							xmlReply.LoadXml(reply);
							// Any state text other than "running" counts as Paused. A missing
							// state node throws and ends up as Dead.
							if (xmlReply.DocumentElement.SelectSingleNode("status/state").InnerText == "running") newState = ConsoleState.Running;
							else newState = ConsoleState.Paused;
							
							// Get and handle the alerting
							if (xmlReply.DocumentElement.SelectSingleNode("status/alerts") != null)
							{
								if (xmlReply.DocumentElement.SelectSingleNode("status/alerts").InnerText == "armed") this.alertingArmed = true;
								else this.alertingArmed = false;
							}
							
							// Update ID
							string newDevId = xmlReply.DocumentElement.GetAttribute("sourceid");
							// A missing sourceid attribute reads as empty, so it counts as a
							// change when the ID is non-empty.
							if (newDevId != this.ID)
							{
								bool updateiDomain = false;
								this.OnIDChanged(this.ID, newDevId, ref updateiDomain);
								// The ID changes only if a handler asked for it and the console
								// collection accepted the rename.
								if (updateiDomain && this.instance.Consoles.UpdateID(this.id, newDevId)) this.id = newDevId;
							}
							
							// If successful, then we've found the best URL, so save it
							this.bestUrlIndex = urlIndex;
							break;
						}
						catch (Exception e)
						{
							// If we can get a console state from the headers, use that instead
							if ((e is WebException) && (((WebException)e).Status == WebExceptionStatus.ProtocolError))
							{	
								HttpWebResponse response = (HttpWebResponse)((WebException)e).Response;
								
								// If the status code is 404 Not Found, then console has Monitor disabled
								if (response.StatusCode == HttpStatusCode.NotFound) newState = ConsoleState.Unknown;
								
								// Otherwise it means there is some other network error, which we are going to
								// take as a failure
								else  newState = ConsoleState.Dead;
							}
							
							// If there was some other failure, it means we max consider it dead
							else newState = ConsoleState.Dead;
						}
					}
					
					// Set the new state (can negate a user selection)
					this.State = newState;
					this.pingClientInUse = false;
				}
			}
			catch (Exception)
			{
			
			}
		}
		
		internal bool Contactable
		{
			get
			{
				// When not monitoring, the console is taken as reachable so list refreshes still
				// run.
				if (!this.Monitor) return true;
				if ((this.State == ConsoleState.Paused) || (this.State == ConsoleState.Running)) return true;
				return false;
			}
		}
		
		public Feeds Feeds
		{
			get
			{
				// Creating the list on first read is what enables feed polling.
				if (this.feeds == null) this.feeds = new Feeds(this.instance, this);
				return this.feeds;
			}
		}
		
		public bool FeedsEnabled
		{
			get { return (this.feeds != null); }
		}
		
		public Devices Devices
		{
			get
			{
				if (devices == null) this.devices = new Devices(this.instance, this);
				// Every read renews the 10 s window that keeps device polling enabled.
				this.devicesAccessed = DateTime.UtcNow;
				return this.devices;
			}
		}
		
		dorraNo.IO.IDevices dorraNo.IO.IController.Devices
		{
			get { return this.Devices; }
		}
		
		public bool DevicesEnabled
		{
			get { return ((this.devices != null) && (DateTime.UtcNow.Subtract(this.devicesAccessed).TotalMilliseconds < 10000)); }
		}
		
		[DispId(16)]
		public void ArmAlerting(int delay)
		{
			if (delay <= 0) this.SendAction("arm");
			else this.SendAction("arm", "delay=" + Uri.EscapeDataString(delay.ToString()));
			// The flag is set locally without waiting for a reply. The next ping may overwrite it
			// from status/alerts.
			this.alertingArmed = true;
		}
		
		[DispId(17)]
		public void DisarmAlerting()
		{
			this.SendAction("disarm");
			this.alertingArmed = false;
		}
		
		[DispId(18)]
		public bool AlertingArmed
		{
			get { return this.alertingArmed; }
			// true sends an arm with no delay.
			set { if (value) this.ArmAlerting(0); else this.DisarmAlerting(); }
		}
		
		public void Dispose()
		{
			// Cancel any Ping in progress. A Ping happening can block the ThreadPool thread disposing of the
			// Ping WebClient from disposing the thread, so we need to cancel any Ping
			if ( this.pingClient != null ) pingClient.CancelAsync();
			// Cancel any ping that may happen in the future.
			//   Note that because there is no real connect between disabling the timer and cancel the async
			//   operation, it's possible to stop the timer while cancelling a request, and the PingProc from
			//   the disabled request can start after disabling the timer call... which would be 'doesn't
			//   matter' for a ping. As we can't construct a case where this would matter, the code will ignore
			//   any such cases
			if (this.pingTimer != null) this.pingTimer.Dispose();
			// Indicate that changing the timer should be ignored (a Ping function call can change the state,
			// and a Ping is triggered on disposal -- we need to ignore the changes)
			this.disposed = true;
		}
		
		~RemoteConsole()
		{
			this.Dispose();
		}
		
		#region 'Private' Variables
		private bool monitor;
		private bool receiveEvents;
		private ConsoleState state;
		private Devices devices;
		private Timer pingTimer;
		private bool forcePing;
		private DateTime lastPing;
		private DateTime lastDeviceUpdate;
		private DateTime lastFeedUpdate;
		private int bestUrlIndex;
		private WebClientEx pingClient;
		private bool pingClientInUse;
		#endregion
		
		private Feeds feeds;
		
		#region 'Private' Variables
		private bool alertingArmed;
		private bool disposed;
		#endregion

		private iDomain instance;
	}
}
