/*
 * Copies a driver event into an immutable event for the console. The driver's Type becomes the
 * title and its Description the contents. An endpoint path is built from the event's controller
 * and device, and the priority is mapped onto the console's values.
 */
using System;
using System.Runtime.InteropServices;

namespace dorraNo.Console.IOEngine.Wrappers.IOSystem {

	/// <summary>
	/// Implementation of the <see cref="IEvent"/> interface for IOSystem
	/// events.
	/// </summary>
	[Guid("24E6511D-6319-4CAE-943B-A4D1B333D956")]
	[ComVisible(true)]
	public class SystemEvent : IEvent {

		private string id;
		private DateTime time;
		private string title;
		private string contents;
		private string endpointPath;
		private string person;
		private EventPriority priority;

		internal SystemEvent(dorraNo.IO.IEvent newEvent) {
			this.id = newEvent.ID;
			this.time = newEvent.Time;
			this.title = newEvent.Type;
			this.contents = newEvent.Description;
			// Controller and Device are method calls, each read once here and reused below.
			dorraNo.IO.IController controller = newEvent.Controller();
			dorraNo.IO.IDevice device = newEvent.Device();
			// Controller "C1" with device "D3" gives "C1/D3", and a controller alone gives "C1".
			// With no controller the path is empty, even when a device is present.
			if ((controller != null) && (device != null)) {
				this.endpointPath = controller.ID + "/" + device.ID;
			} else if (controller != null) {
				this.endpointPath = controller.ID;
			} else {
				this.endpointPath = string.Empty;
			}
			this.person = newEvent.Person;
			switch (newEvent.Priority) {
				case dorraNo.IO.EventPriority.Low:
					this.priority = EventPriority.Low;
					break;
				case dorraNo.IO.EventPriority.Normal:
					this.priority = EventPriority.Normal;
					break;
				case dorraNo.IO.EventPriority.High:
					this.priority = EventPriority.High;
					break;
				case dorraNo.IO.EventPriority.Critical:
					this.priority = EventPriority.Critical;
					break;
				// Any priority outside the four known values falls back to Low.
				default:
					this.priority = EventPriority.Low;
					break;
			}
		}

		public string ID {
			get { return id; }
		}
		public DateTime Time {
			get { return time; }
		}
		public string Title {
			get { return title; }
		}
		public string Contents {
			get { return contents; }
		}
		public string EndpointPath {
			get { return endpointPath; }
		}
		public string Person {
			get { return person; }
		}
		public EventPriority Priority {
			get { return priority; }
		}
	}
}
