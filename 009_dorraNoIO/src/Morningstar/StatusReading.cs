using System;

namespace dorraNo.IO.Morningstar
{
	/// <summary>
	/// Represents a reading from a charge controller that is a set of options.
	/// </summary>
	public class StatusReading : IDevice
	{
		/// <summary>
		/// The parent performs every register read, so each Value access goes out to the controller
		/// rather than using a stored copy.
		/// </summary>
		ChargeController parent;
		string name;
		ushort address;
		string[] labels;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="parent">Charge controller this reading refers to.</param>
		internal StatusReading(ChargeController parent, string name, ushort address, string[] labels)
		{
			this.parent = parent;
			this.name = name;
			this.address = address;
			this.labels = labels;
		}
		
		// interface
		string IDevice.ID
		{
			get { return address.ToString(); }
		}
		
		/// <summary>
		/// Returns the name of this reading.
		/// </summary>
		public string Name
		{
			get { return name; }
		}
		
		dorraNo.IO.DeviceType IDevice.Type
		{
			get { return DeviceType.Generic; }
		}
		
		bool IDevice.ReadOnly
		{
			get { return true; }
		}

		void IDevice.SetValue(object newValue)
		{
			throw new IODeviceReadOnlyException();
		}

		object IDevice.Value
		{
			get { return Value; }
			set { throw new IODeviceReadOnlyException(); }
		}
		
		/// <summary>
		/// Returns the name of the state of this status reading, as reported by the charge controller.
		/// </summary>
		public string Value
		{
			get
			{
				// The raw register value is used directly as the index into labels, so a reading
				// of 0 selects the first label.
				ushort index = parent.ReadUnsignedRegister(address);
				// A register value at or beyond labels.Length throws IndexOutOfRangeException
				// instead of returning a label.
				return labels[index];
			}
		}
		
		ValueType IDevice.ValueType
		{
			get { return dorraNo.IO.ValueType.String; }
		}

		IDeviceValues IDevice.Values
		{
			get
			{
				DeviceValue[] values = new DeviceValue[labels.Length];
				for(int i = 0; i < labels.Length; i++)
				{
					// The index of each label matches the raw register value that selects it in
					// Value.
					values[i] = new DeviceValue(i, labels[i]);
				}
				return new DeviceValues(values);
			}
		}
	}
}
