using System;

namespace dorraNo.IO.Modbus
{
	/// <summary> 
	/// Represents a modbus exception that was thrown as a valid response by a modbus server. 
	/// </summary>
	internal class ModbusServerException : ModbusException
	{
        /// <summary>
        /// Only set by the constructor, so the code reported for an instance never changes.
        /// </summary>
        ModbusExceptionCode exceptionCode;
        
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="exceptionCode">Modbus exception code that occured.</param>
        public ModbusServerException(ModbusExceptionCode exceptionCode) : base(String.Format("Modbus exception {0:D} occured.", exceptionCode))
		{
			this.exceptionCode = exceptionCode;
		}

		/// <summary> 
		/// Modbus exception code that occured. 
		/// </summary>
        public ModbusExceptionCode ExceptionCode
		{
			get { return exceptionCode; }
		}

		/// <summary>Message that describes the exception.</summary>
		public override string Message
		{
			get
			{
				// Codes without a case of their own here, such as Acknowledge and DeviceBusy, fall
				// through to the generic text with the numeric code.
				switch(exceptionCode)
				{
					case ModbusExceptionCode.InvalidFunction:
						return "The function code received is not allowed by the server.";
					case ModbusExceptionCode.InvalidAddress:
						return "The data address or count are out of range.";
					case ModbusExceptionCode.InvalidData:
						return "The data sent to the server is not valid.";
					case ModbusExceptionCode.DeviceFailed:
						return "An unrecoverable error occured while performing the function.";
					case ModbusExceptionCode.MemoryParityError:
						return "The data to be returned failed a memory parity check.";
					case ModbusExceptionCode.GatewayPathUnavailable:
						return "The gateway device is too busy or misconfigured.";
					case ModbusExceptionCode.DatewayDeviceFailedToRespond:
						return "The target device failed to respond.";
					default:
						// The D format specifier prints the enum as its decimal number rather than
						// its name, for example 6 instead of DeviceBusy.
						return String.Format("Modbus exception {0:D} occured.", exceptionCode);
				}
			}
		}
	}
}
