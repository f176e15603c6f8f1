using System;

namespace dorraNo.IO.Modbus
{
	/// <summary>
	/// Represents a modbus machine. This interface combines the client and server interfaces.
	/// </summary>
	internal interface IModbus : IDisposable
	{
		/// <summary>
		/// Reads coil states using modbus function 01.
		/// </summary>
		/// <param name="start">Start address of the coils.</param>
		/// <param name="count">Number of coils to read.</param>
		/// <returns>Coil states read from the server.</returns>
		/// <exception cref="ModbusServerException">Server returned a valid modbus exception.</exception>
		/// <exception cref="ModbusException">Something funny happened with the communication.</exception>
		bool[] ReadCoilStates(ushort start, ushort count);

		/// <summary>
		/// Sets a coil state using modbus function 05.
		/// </summary>
		/// <param name="address">Address of the coil.</param>
		/// <param name="state">New coil state (true for ON, false for OFF).</param>
		void SetCoilState(ushort address, bool state);

		/// <summary>
		/// Reads a single signed input register using modbus function 04.
		/// </summary>
		/// <param name="address">Address of the register to read.</param>
		/// <returns>Value of the register.</returns>
		short ReadInputRegister(ushort address);

		/// <summary>
		/// Reads a single unsigned input register using modbus function 04.
		/// </summary>
		/// <param name="address">Address of the register to read.</param>
		/// <returns>Value of the register - unsigned.</returns>
		ushort ReadUnsignedInputRegister(ushort address);

		/// <summary>
		/// Reads signed input registers using modbus function 04.
		/// </summary>
		/// <param name="start">Start address of the registers.</param>
		/// <param name="count">Number of registers to read.</param>
		/// <returns>Register values read from the server.</returns>
		/// <exception cref="ModbusServerException">Server returned a valid modbus exception.</exception>
		/// <exception cref="ModbusException">Something funny happened with the communication.</exception>
		short[] ReadInputRegisters(ushort start, byte count);

		/// <summary>
		/// Reads unsigned input registers using modbus function 04.
		/// </summary>
		/// <param name="start">Start address of the registers.</param>
		/// <param name="count">Number of registers to read.</param>
		/// <returns>Register values read from the server.</returns>
		/// <exception cref="ModbusServerException">Server returned a valid modbus exception.</exception>
		/// <exception cref="ModbusException">Something funny happened with the communication.</exception>
		ushort[] ReadUnsignedInputRegisters(ushort start, byte count);

		/// <summary>
		/// Reads a single signed holding register using modbus function 03.
		/// </summary>
		/// <param name="address">Address of the register to read.</param>
		/// <returns>Value of the register.</returns>
		short ReadHoldingRegister(ushort address);

		/// <summary>
		/// Reads a single unsigned holding register using modbus function 03.
		/// </summary>
		/// <param name="address">Address of the register to read.</param>
		/// <returns>Value of he register - unsigned.</returns>
		ushort ReadUnsignedHoldingRegister(ushort address);

		/// <summary>
		/// Reads signed holding registers using modbus function 03.
		/// </summary>
		/// <param name="start">Start address of the registers.</param>
		/// <param name="count">Number of registers to read.</param>
		/// <returns>Register values read from the server.</returns>
		/// <exception cref="ModbusServerException">Server returned a valid modbus exception.</exception>
		/// <exception cref="ModbusException">Something funny happened with the communication.</exception>
		short[] ReadHoldingRegisters(ushort start, byte count);

		/// <summary>
		/// Reads unsigned holding registers using modbus function 03.
		/// </summary>
		/// <param name="start">Start address of the registers.</param>
		/// <param name="count">Number of registers to read.</param>
		/// <returns>Register values read from the server.</returns>
		/// <exception cref="ModbusServerException">Server returned a valid modbus exception.</exception>
		/// <exception cref="ModbusException">Something funny happened with the communication.</exception>
		ushort[] ReadUnsignedHoldingRegisters(ushort start, byte count);
	}
}
