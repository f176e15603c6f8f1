namespace dorraNo.IO.Modbus
{
	/// <summary>
	/// Describes modbus protocol exception codes.
	/// </summary>
	internal enum ModbusExceptionCode : byte
	{
		/// <summary>
		/// Illegal function.
		/// </summary>
		InvalidFunction = 0x01,
		
		/// <summary>
		/// Illegal data address.
		/// </summary>
		InvalidAddress = 0x02,

		/// <summary>
		/// Illegal data value.
		/// </summary>
		InvalidData = 0x03,

		/// <summary>
		/// Slave device failure.
		/// </summary>
		DeviceFailed = 0x04,

		/// <summary>
		/// Acknowledge.
		/// </summary>
		Acknowledge = 0x05,

		/// <summary>
		/// Slave device busy.
		/// </summary>
		DeviceBusy = 0x06,

		/// <summary>
		/// Memory parity error.
		/// </summary>
		MemoryParityError = 0x08,

		/// <summary>
		/// Gateway path unavailable.
		/// </summary>
		GatewayPathUnavailable = 0x0A,

		/// <summary>
		/// Gateway target device failed to respond.
		/// </summary>
		DatewayDeviceFailedToRespond = 0x0B
	}
}
