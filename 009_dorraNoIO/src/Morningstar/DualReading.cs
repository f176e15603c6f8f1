using System;

namespace dorraNo.IO.Morningstar
{
	/// <summary>
	/// Represents a reading from a charge controller with double precision.
	/// </summary>
	public class DualReading : IDevice
	{
		ChargeController parent;
		string name;
		ushort address;
		double scaling;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="parent">Charge controller this reading refers to.</param>
		internal DualReading(ChargeController parent, string name, ushort address, double scaling)
		{
			this.parent = parent;
			this.name = name;
			this.address = address;
			this.scaling = scaling;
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
		/// Returns the current reading of the double-precision value, with any scaling required already applied.
		/// </summary>
		public double Value
		{
			get
			{
				ushort[] values = parent.ReadUnsignedRegisters(address, 2);
				// The first register is the high word. For example, registers 1 and 2 give 1 *
				// 65536 + 2 = 65538 before scaling.
				double rawValue = values[0] * 65536 + values[1];	// combine into a double precission value
				// Scaling is applied after the words are combined, so it multiplies the full
				// 32-bit value.
				return rawValue * scaling;
			}
		}
		
		ValueType IDevice.ValueType
		{
			get { return dorraNo.IO.ValueType.Float; }
		}

		IDeviceValues IDevice.Values
		{
			// Only StatusReading supplies a list of values; this numeric reading throws when asked
			// for one.
			get { throw new Exception("The method or operation is not implemented."); }
		}
	}
}
