/*
 * Wraps one IOSystem controller as a container of DeviceWrapper endpoints keyed by device ID,
 * copying the controller's ID, name and devices once at construction. Lookups and enumeration take
 * the ports lock. Writes from a device travel up through this wrapper to the owning
 * SystemWrapper's queue.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace dorraNo.Console.IOEngine.Wrappers.IOSystem {

	/// <summary>
	/// Implementation of the <see cref="IContainer"/> interface for IOSystem
	/// controllers.
	/// </summary>
	[Guid("DEB9147F-46D8-4A9C-B912-04763492FBFB")]
	[ComVisible(true)]
	public class ControllerWrapper : ContainerBase {
		private SystemWrapper owner;

		private string id;
		private string name;

		private Dictionary<string, IEndpoint> ports = new Dictionary<string, IEndpoint>();

		internal ControllerWrapper(SystemWrapper owner, dorraNo.IO.IController controller, string systemProgId) {
			this.owner = owner;

			this.id = controller.ID;
			this.name = controller.Name;

			lock (ports) {
				// Wrap all the devices for the controller.
				ports.Clear();
				foreach (dorraNo.IO.IDevice device in controller.Devices) {
					DeviceWrapper deviceWrapper = new DeviceWrapper(this, device, systemProgId);
					// A second device with the same ID makes Dictionary.Add throw, which aborts
					// construction.
					ports.Add(deviceWrapper.ID, deviceWrapper);
				}
			}
		}

		public override string ID {
			get { return id; }
		}
		public override string Name {
			get { return name; }
		}

		/// <summary>
		/// Enumerates a snapshot, so callers iterate without holding the lock.
		/// </summary>
		protected override IEnumerator<IEndpoint> GetEndpointEnumerator() {
			List<IEndpoint> portsCopy;
			lock (ports) { // Make a copy of ports to work with for context locking purposes.
				portsCopy = new List<IEndpoint>(ports.Values);
			}
			return portsCopy.GetEnumerator();
		}
		public override IEndpoint GetEndpoint(string id) {
			lock (ports) {
				try {
					return ports[id];
				} catch (KeyNotFoundException) {
					throw new ContainedItemNotFoundException();
				}
			}
		}

		/// <summary>
		/// Adds this controller's ID so SystemWrapper can queue the write for the right controller
		/// and device.
		/// </summary>
		internal void SetValue(string deviceId, object value) {
			owner.SetValue(id, deviceId, value);
		}
	}
}
