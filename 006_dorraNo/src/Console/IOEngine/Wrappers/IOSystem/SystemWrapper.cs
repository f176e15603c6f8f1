using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using dorraNo.Utils;

namespace dorraNo.Console.IOEngine.Wrappers.IOSystem {

	/// <summary>
	/// Implementation of the <see cref="IConnection"/> interface for IOSystem
	/// I/O systems.
	/// </summary>
	[Guid("9863C546-1C27-41E8-A380-DEE405E6C858")]
	[ComVisible(true)]
	public class SystemWrapper : ConnectionBase {

		private uint pollingInterval;

		private Thread updateThread;
		private ManualResetEvent closeThread;
		private WaitableTimer updateValuesTimer;
		private AutoResetEvent updateValuesOnce;

		private string systemProgId;
		private IDictionary<string, string> systemParameters;

		private dorraNo.IO.ISystem system;
		private Dictionary<string, IContainer> controllers = new Dictionary<string, IContainer>();
		private object controllersLock = new object();

		private ManualResetEvent valueQueueWaiting;
		private struct ValueQueueItem {
			public string ControllerId;
			public string DeviceId;
			public object Value;
		}
		private Queue<ValueQueueItem> valueQueue = new Queue<ValueQueueItem>();

		/// <summary>
		/// Starts true, so SourcesEvents reports true even before connection and for drivers
		/// without the Events capability.
		/// </summary>
		private bool hasEvents = true;

		public SystemWrapper(IDictionary<string, string> parameters) {
			// Check/validate paramaters for driver initialisation.
			if (parameters == null) { throw new ArgumentNullException("parameters"); }

			string progId = string.Empty;
			// TryGetValue leaves progId null when the key is absent; IsNullOrEmpty covers both
			// that and an empty value.
			parameters.TryGetValue("ProgID", out progId);
			if (string.IsNullOrEmpty(progId)) {
				throw new ArgumentNullException("ProgID");
			}
			// Short keys map to full ProgIDs; an unrecognised value passes through as a ProgID
			// unchanged, with no parameter check.
			switch (progId) {
				case "sphinx":
				case "dorraNo.IO.Sphinx.Sphinx":
					progId = "dorraNo.IO.Sphinx.Sphinx";
					// Only presence is checked here; empty values fail later in ConnectDriver,
					// inside the update thread's retry loop.
					if (!parameters.ContainsKey("ConnectionString")) { throw new ArgumentNullException("ConnectionString"); }
					break;
				case "net2":
				case "dorraNo.IO.Net2.Net2":
					progId = "dorraNo.IO.Net2.Net2";
					if (!parameters.ContainsKey("Address")) { throw new ArgumentNullException("Address"); }
					break;
				case "genesis":
				case "dorraNo.IO.Genesis.GenesisSystem":
					progId = "dorraNo.IO.Genesis.GenesisSystem";
					if (!parameters.ContainsKey("Address")) { throw new ArgumentNullException("Address"); }
					break;
				case "onvifpac":
				case "dorraNo.ONVIF.AccessControl.AccessControlNetwork":
					progId = "dorraNo.ONVIF.AccessControl.AccessControlNetwork";
					if (!parameters.ContainsKey("Address")) { throw new ArgumentNullException("Address"); }
					break;

				default:
					break;
			}

			systemProgId = progId;
			systemParameters = parameters;

			// Start the thread that manages the connection and events.
			StartUpdateThread();
		}

		public override void Close() {
			// Joins the update thread before clearing controllers, so polling can't touch a
			// dictionary set to null.
			StopUpdateThread();

			lock (controllersLock) {
				if (controllers != null) {
					controllers.Clear();
					controllers = null;
				}
			}

			// Make sure the status gets set to closed even if it's not strictly
			// correct.
			base.SetStatus(ConnectionStatus.Closed);
		}

		public override string Name {
			get {
				if (system == null) {
					return string.Format("{0}", systemProgId);
				} else {
					return system.Name;
				}
			}
		}

		public override IOCapabilities Capabilities {
			get {
				IOCapabilities result = 0;

				result |= IOCapabilities.Writable;

				return result;
			}
		}

		public override int PollingInterval {
			get { return (int)pollingInterval; }
			// Stored unsigned; a negative value wraps to a very large interval.
			set { pollingInterval = (uint)value; }
		}

		private void StartUpdateThread() {
			updateThread = new Thread(new ThreadStart(UpdateThreadProc));
			// STA, since the COM driver is created, polled and written on this thread only.
			updateThread.SetApartmentState(ApartmentState.STA);
			closeThread = new ManualResetEvent(false);
			updateValuesTimer = new WaitableTimer(EventResetMode.AutoReset);
			updateValuesOnce = new AutoResetEvent(false);
			valueQueueWaiting = new ManualResetEvent(false);

			// Change the timer to start now.
			updateValuesTimer.Change(0, -1);

			updateThread.Start();
		}
		private void StopUpdateThread() {
			if ((closeThread != null) && (updateThread != null)) {
				closeThread.Set();
				updateThread.Join();
			}
		}

		private void UpdateThreadProc() {
			try {
				// Set up the message waiting thing
				WaitHandle[] handles = new WaitHandle[] { closeThread, updateValuesTimer, updateValuesOnce, valueQueueWaiting };

				while (true) {
					int i = WaitHandle.WaitAny(handles);

					// If we get a close thread message then we stop.
					if (i == 0) {
						break;
					}

					// Reconnect to IOSystem if needed.
					try {
						if (system == null) {
							// Every signal first reconnects if needed, so a queued write or a poll
							// after a failure retries the connection.
							ConnectDriver();
						}

						if ((i == 1) || (i == 2)) {
							UpdateValues();
							// Rearms after the poll ends, so the interval runs from the end of one
							// poll to the start of the next and polls never overlap.
							updateValuesTimer.Change(pollingInterval, -1);
						}
						if (i == 3) { // Got a new value to set.
							ValueQueueItem? item = null;
							lock (valueQueue) {
								try {
									// Handles one item per wake; the event stays set and the loop
									// returns until Dequeue on an empty queue throws and resets
									// it.
									item = valueQueue.Dequeue();
								} catch (InvalidOperationException) {
									valueQueueWaiting.Reset();
								}
							}
							if (item != null) {
								// An unknown controller or device ID throws here and is handled as
								// a connection failure.
								system.Controllers[item.Value.ControllerId].Devices[item.Value.DeviceId].Value = item.Value.Value;
							}
						}
					} catch (Exception ex) {
						// If we get any exceptions, we disconnect.
						Trace.WriteLine("Exception inside update loop:\r\n" + ex.ToString());
						// The driver object is dropped without Shutdown or event removal; the next
						// signal creates a new one.
						system = null;
						// Retries after 30000 ms, i.e. 30 s, whatever the polling interval.
						updateValuesTimer.Change(30000, -1); // Wait 30 seconds before continuing.
						base.SetStatus(ConnectionStatus.Failed, ex.Message);
					}
				}

				// Reached only by the close signal; the outer catch ends the thread for good with
				// no retry.
				DisconnectDriver();
			} catch (Exception ex) {
				// If we get any exceptions we completely give up.
				Trace.WriteLine("Exception inside update thread:\r\n" + ex.ToString());
				base.SetStatus(ConnectionStatus.Failed, "Fatal Error: " + ex.Message);
			}
		}


		protected override IEnumerator<IContainer> GetContainerEnumerator() {
			List<IContainer> controllersCopy;
			lock (controllersLock) { // Make a copy of controllers to work with for context locking purposes.
				// Copy under the lock; this throws if called after Close has set controllers to
				// null.
				controllersCopy = new List<IContainer>(controllers.Values);
			}
			return controllersCopy.GetEnumerator();
		}

		public override IContainer GetContainer(string id) {
			lock (controllersLock) {
				try {
					return controllers[id];
				} catch (KeyNotFoundException) {
					throw new ContainedItemNotFoundException();
				}
			}
		}

		private void ConnectDriver() {
			// Send correct status update.
			base.SetStatus(ConnectionStatus.Connecting);

			// Create IOSystem object. The ProgID is the driver class's full name: find it among the
			// loaded assemblies.
			Type systemType = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(systemProgId)).FirstOrDefault(t => t != null) ?? throw new TypeLoadException("No driver class " + systemProgId + " is loaded.");
			system = (dorraNo.IO.ISystem)Activator.CreateInstance(systemType);

			// Get connection string and create.
			string connectionString;
			// Each step runs only for drivers reporting that capability, and in this order: open
			// database, connect, then log in.
			if ((system.Capabilities & dorraNo.IO.SystemCapabilities.Define) != 0) {
				systemParameters.TryGetValue("ConnectionString", out connectionString);
				if (string.IsNullOrEmpty(connectionString)) {
					throw new ArgumentNullException("ConnectionString");
				}
				system.OpenDatabase(connectionString);
			}

			// Get address and connect.
			string address;
			if ((system.Capabilities & dorraNo.IO.SystemCapabilities.Connect) != 0) {
				systemParameters.TryGetValue("Address", out address);
				if (string.IsNullOrEmpty(address)) {
					throw new ArgumentNullException("Address");
				}
				system.ConnectTo(address);
			}

			// Get username/password and login.
			string username, password;
			// Writable drivers log in too, but empty credentials are rejected only when Login is
			// reported; the Password check comes first.
			if ((system.Capabilities & (dorraNo.IO.SystemCapabilities.Writable | dorraNo.IO.SystemCapabilities.Login)) != 0) {
				systemParameters.TryGetValue("Username", out username);
				systemParameters.TryGetValue("Password", out password);
				if ((system.Capabilities & dorraNo.IO.SystemCapabilities.Login) != 0) {
					if (string.IsNullOrEmpty(password)) {
						throw new ArgumentNullException("Password");
					}
					if (string.IsNullOrEmpty(username)) {
						throw new ArgumentNullException("Username");
					}
				}
				system.Login(username, password);
			}

			// Register for events.
			if ((system.Capabilities & dorraNo.IO.SystemCapabilities.Events) != 0) {
				hasEvents = true;
				((dorraNo.IO.System_COMEvents)system).NewIOEventC += new dorraNo.IO.System_COMEvents.NewIOEventCEventHandler(SystemWrapper_NewIOEventC);
			}

			// The wrappers are rebuilt on each connect, so existing container and endpoint objects
			// are replaced.
			lock (controllersLock) {
				// Wrap all the controllers.
				controllers.Clear();
				foreach (dorraNo.IO.IController controller in system.Controllers) {
					ControllerWrapper controllerWrapper = new ControllerWrapper(this, controller, systemProgId);
					controllers.Add(controllerWrapper.ID, controllerWrapper);
				}
			}

			// Send correct status update.
			base.SetStatus(ConnectionStatus.Connected);
		}
		private void DisconnectDriver() {
			// Send correct status update.
			base.SetStatus(ConnectionStatus.Failed);

			// Unregister events.
			if (system != null) { // This test is a good idea because SystemWrapper.Close could  get called twice
				if (hasEvents) {
					((dorraNo.IO.System_COMEvents)system).NewIOEventC -= new dorraNo.IO.System_COMEvents.NewIOEventCEventHandler(SystemWrapper_NewIOEventC);
				}

				// Dispose of IOSystem.
				system.Shutdown();
				system = null;
			}
		}

		/// <summary>
		/// Holds controllersLock for the whole poll; a controller or device the driver added after
		/// connecting throws and makes the loop reconnect.
		/// </summary>
		private void UpdateValues() {
			lock (controllersLock) {
				// For each Controller.
				foreach (dorraNo.IO.IController controller in system.Controllers) {
					// Need ControllerWrapper for correct write semantics.
					ControllerWrapper controllerWrapper = (ControllerWrapper)controllers[controller.ID];

					// For each Device in Controller.
					foreach (dorraNo.IO.IDevice device in controller.Devices) {
						// Need DeviceWrapper for correct write semantics.
						DeviceWrapper deviceWrapper = (DeviceWrapper)controllerWrapper.GetEndpoint(device.ID);

						// Update cached value.
						deviceWrapper.UpdateValue(device.Value);
					}
				}
			}
		}

		internal void SetValue(string controllerId, string deviceId, object value) {
			lock (valueQueue) {
				// Enqueue and Set share the lock with the dequeue/Reset in UpdateThreadProc, so a
				// new item can't be missed by a Reset.
				valueQueue.Enqueue(new ValueQueueItem() {
					ControllerId = controllerId,
					DeviceId = deviceId,
					Value = value
				});
				valueQueueWaiting.Set();
			}
		}

		public override bool SourcesEvents {
			get { return hasEvents; }
		}

		/// <summary>
		/// Runs on whatever thread the driver raises it from, not always the update thread.
		/// </summary>
		void SystemWrapper_NewIOEventC(dorraNo.IO.IEvent newEvent) {
			IEvent evt = new SystemEvent(newEvent);

			base.ReceivedEvent(evt);
		}

		[Conditional("DEBUG")]
		private void DebugLog(string message, params object[] args) {
		}
	}
}
