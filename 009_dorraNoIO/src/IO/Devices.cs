using System;
using System.Collections;
using System.Collections.Generic;

namespace dorraNo.IO
{
	/// <summary>
	/// The kind of device an I/O system reports.
	/// </summary>
	public enum DeviceType
	{
		Generic,
		Sensor,
		Actuator,
		Sounder,
		iDomain
	}

	/// <summary>
	/// The type of value a device holds.
	/// </summary>
	public enum ValueType
	{
		Empty,
		Boolean,
		Int32,
		Int32Array,
		Float,
		CharacterArray,
		VariableCharacterArray,
		/// <summary>Same as <see cref="Boolean"/>.</summary>
		TrueFalse = Boolean,
		/// <summary>Same as <see cref="VariableCharacterArray"/>.</summary>
		String = VariableCharacterArray
	}

	/// <summary>
	/// A device (input, output or reading) of a controller.
	/// </summary>
	public interface IDevice
	{
		string ID { get; }
		string Name { get; }
		DeviceType Type { get; }
		bool ReadOnly { get; }
		object Value { get; set; }
		void SetValue(object newValue);
		ValueType ValueType { get; }
		IDeviceValues Values { get; }
	}

	/// <summary>
	/// The devices of a controller, by ID.
	/// </summary>
	public interface IDevices : IEnumerable<IDevice>
	{
		int Count { get; }
		IDevice this[string id] { get; }
	}

	/// <summary>
	/// A list of devices in the order they were added, looked up by ID.
	/// </summary>
	public class DevicesList : IDevices
	{
		private List<IDevice> devices = new List<IDevice>();

		protected void Add(IDevice device)
		{
			devices.Add(device);
		}

		public int Count
		{
			get { return devices.Count; }
		}

		public IDevice this[string id]
		{
			get
			{
				foreach (IDevice device in devices)
				{
					if (device.ID == id) return device;
				}
				throw new IOItemNotFoundException("Device");
			}
		}

		public IEnumerator<IDevice> GetEnumerator()
		{
			return devices.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return devices.GetEnumerator();
		}
	}

	/// <summary>
	/// One value a device can take, with its caption.
	/// </summary>
	public class DeviceValue
	{
		private object value;
		private string caption;

		public DeviceValue(object value, string caption)
		{
			this.value = value;
			this.caption = caption;
		}

		public object Value
		{
			get { return value; }
		}

		public string Caption
		{
			get { return caption; }
		}
	}

	/// <summary>
	/// The values a device can take.
	/// </summary>
	public interface IDeviceValues : IEnumerable<DeviceValue>
	{
	}

	/// <summary>
	/// A fixed list of device values.
	/// </summary>
	public class DeviceValues : IDeviceValues
	{
		private List<DeviceValue> values;

		public DeviceValues(IEnumerable<DeviceValue> values)
		{
			this.values = new List<DeviceValue>(values);
		}

		/// <summary>true is "On", false is "Off".</summary>
		public static DeviceValues Boolean
		{
			get { return BooleanNames("On", "Off"); }
		}

		/// <summary>true is "True", false is "False".</summary>
		public static DeviceValues TrueFalse
		{
			get { return BooleanNames("True", "False"); }
		}

		/// <summary>The values true and false with the given captions.</summary>
		public static DeviceValues BooleanNames(string trueName, string falseName)
		{
			return new DeviceValues(new DeviceValue[] { new DeviceValue(true, trueName), new DeviceValue(false, falseName) });
		}

		public IEnumerator<DeviceValue> GetEnumerator()
		{
			return values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return values.GetEnumerator();
		}
	}
}
