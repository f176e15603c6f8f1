namespace dorraNo.IO.Modbus
{
	/// <summary>
	/// Valid modbus function numbers.
	/// </summary>
	internal enum ModbusFunction : byte
	{
		/// <summary>
		/// Reads ON/OFF states of discrete outputs (coils) in the server.
		/// </summary>
		ReadCoils = 0x01,

		/// <summary>
		/// Reads ON/OFF states of discrete inputs in the server.
		/// </summary>
		ReadDiscreteInputs = 0x02,

		/// <summary>
		/// Reads contents of internal registers (holding registers) in the server.
		/// </summary>
		ReadHoldingRegisters = 0x03,

		/// <summary>
		/// Reads contents of input registers in the server.
		/// </summary>
		ReadInputRegisters = 0x04,

		/// <summary>
		/// Changes ON/OFF state of a single coil in the server.
		/// </summary>
		WriteSingleCoil = 0x05,

		/// <summary>
		/// Sets contents of a single internal register (holding register) in the server.
		/// </summary>
		WriteSingleRegister = 0x06,

		/// <summary>
		/// Forces ON/OFF states of a sequence of coils in the server.
		/// </summary>
		WriteMultipleCoils = 0x0F,

		/// <summary>
		/// Sets contents of a sequence of internal registers (holding registers) in the server.
		/// </summary>
		WriteRegisters = 0x10,

		/// <summary>
		/// Reads one or more blocks of registers in the server that are internally grouped in "files".
		/// </summary>
		ReadFileRecord = 20,
		
		/// <summary>
		/// Writes one or more blocks of registers in the server that are internally grouped in "files".
		/// </summary>
		WriteFileRecord = 21,
		
		/// <summary>
		/// Writes to an internal register (holding register) using an address mask and OR/AND operations.
		/// </summary>
		MaskWriteRegister = 22,

		/// <summary>
		/// Writes contents of a sequence of internal registers (holding registers) and reads contents of another or the same sequence of registers.
		/// </summary>
		ReadWriteMultipleRegisters = 23,

		/// <summary>
		/// Reads from a FIFO structure of internal registers in the server.
		/// </summary>
		ReadFIFOQueue = 24,
		
		/// <summary>
		/// A server sets the high bit of the function code to signal that it is returning an
		/// exception response. Adding 128 marks that bit.
		/// </summary>
		Exception = 128,

		/// <summary>
		/// Each of these values equals its request function code plus 128. For example,
		/// ReadHoldingRegisters (3) becomes 131 and WriteRegisters (16) becomes 144.
		/// </summary>
		ReadCoilsException = ReadCoils + Exception,
		ReadDiscreteInputsException = ReadDiscreteInputs + Exception,
		ReadHoldingRegistersException = ReadHoldingRegisters + Exception,
		ReadInputRegistersException = ReadInputRegisters + Exception,
		WriteSingleCoilException = WriteSingleCoil + Exception,
		WriteSingleRegisterException = WriteSingleRegister + Exception,
		WriteMultipleCoilsException = WriteMultipleCoils + Exception,
		WriteRegistersException = WriteRegisters + Exception,
		/// <summary>
		/// The file and FIFO codes are written in decimal rather than hex. For example,
		/// ReadFileRecord (20) becomes 148.
		/// </summary>
		ReadFileRecordException = ReadFileRecord + Exception,
		WriteFileRecordException = WriteFileRecord + Exception,
		MaskWriteRegisterException = MaskWriteRegister + Exception,
		ReadWriteMultipleRegistersException = ReadWriteMultipleRegisters + Exception,
		ReadFIFOQueueException = ReadFIFOQueue + Exception
	}
}
