/*
 * Holds a fixed copy of a device's allowed values, each as a ValueListItem of value and caption,
 * taken when the list is built. All three enumerators return the same list in the same order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace dorraNo.Console.IOEngine.Wrappers.IOSystem {

	/// <summary>
	/// Wraps a value list for a DeviceWrapper instance.
	/// </summary>
	[Guid("1EBC2214-953D-4A7F-9E02-BFF85AABB52D")]
	[ComVisible(true)]
	public class DeviceValueList : IValueList {

		private List<ValueListItem> items;

		public DeviceValueList(dorraNo.IO.IDevice device) {
			items = new List<ValueListItem>();

			// Wrap all of the device's values.
			foreach (dorraNo.IO.DeviceValue value in device.Values) {
				items.Add(new ValueListItem(value.Value, value.Caption));
			}
		}

		public int Count {
			get { return items.Count; }
		}
		public IEnumerator<ValueListItem> GetEnumerator() {
			return items.GetEnumerator();
		}

		/// <summary>
		/// A separately named non-generic enumerator over the same items.
		/// </summary>
		public IEnumerator GetEnumerator2() {
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return items.GetEnumerator();
		}
	}
}
