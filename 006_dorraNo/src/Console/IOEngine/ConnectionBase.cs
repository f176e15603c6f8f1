using System;
using System.Collections.Generic;

namespace dorraNo.Console.IOEngine {

	/// <summary>
	/// The state of a connection, as the engine's users see it.
	/// </summary>
	public enum ConnectionStatus {
		Closed,
		Connecting,
		Connected,
		Failed
	}

	/// <summary>
	/// What a connection can do.
	/// </summary>
	[Flags]
	public enum IOCapabilities {
		Writable = 1
	}

	/// <summary>
	/// Base of the engine's connections: keeps the status and hands status changes and received
	/// events to the engine's users.
	/// </summary>
	public abstract class ConnectionBase {
		private ConnectionStatus status = ConnectionStatus.Closed;
		private string statusMessage = string.Empty;

		/// <summary>
		/// Raised on every SetStatus, from the thread that set it.
		/// </summary>
		public event Action<ConnectionBase, ConnectionStatus, string> StatusChanged;

		/// <summary>
		/// Raised for each event the connection receives, from the thread that received it.
		/// </summary>
		public event Action<ConnectionBase, IEvent> EventReceived;

		public ConnectionStatus Status {
			get { return status; }
		}
		public string StatusMessage {
			get { return statusMessage; }
		}

		public IEnumerable<IContainer> Containers {
			get {
				IEnumerator<IContainer> containers = GetContainerEnumerator();
				while (containers.MoveNext()) {
					yield return containers.Current;
				}
			}
		}

		protected void SetStatus(ConnectionStatus status) {
			SetStatus(status, string.Empty);
		}
		protected void SetStatus(ConnectionStatus status, string message) {
			this.status = status;
			this.statusMessage = message;
			Action<ConnectionBase, ConnectionStatus, string> handler = StatusChanged;
			if (handler != null) {
				handler(this, status, message);
			}
		}

		protected void ReceivedEvent(IEvent evt) {
			Action<ConnectionBase, IEvent> handler = EventReceived;
			if (handler != null) {
				handler(this, evt);
			}
		}

		public abstract void Close();
		public abstract string Name { get; }
		public abstract IOCapabilities Capabilities { get; }
		public abstract int PollingInterval { get; set; }
		public abstract bool SourcesEvents { get; }
		protected abstract IEnumerator<IContainer> GetContainerEnumerator();
		public abstract IContainer GetContainer(string id);
	}
}
