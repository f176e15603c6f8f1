using System;

namespace dorraNo.IO.Morningstar
{
	/// <summary>
	/// Represents a reading from a charge controller with single precision.
	/// </summary>
	public class SingleReading : IDevice
	{
		ChargeController parent;
		string name;
		ushort address;
		double scaling;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="parent">Charge controller this reading refers to.</param>
		internal SingleReading(ChargeController parent, string name, ushort address, double scaling)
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
		/// Returns the current reading of the reading, with any scaling required already applied.
		/// </summary>
		public double Value
		{
			get
			{
				// The register is read as signed, so raw values above 32767 come out negative
				// before scaling.
				short rawValue = parent.ReadRegister(address);
				// For example, a raw value of -10 with a scaling of 0.1 gives -1.0.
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
