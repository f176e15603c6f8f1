using System;

namespace dorraNo.IO.Modbus
{
	/// <summary>
	/// Represents a modbus-related exception.
	/// </summary>
	internal class ModbusException : Exception
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">Exception message.</param>
		public ModbusException(string message) : base(message)
		{
		}
	}
}
