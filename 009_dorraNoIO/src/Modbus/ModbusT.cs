using System;
using System.Net;
using System.Net.Sockets;

using System.IO;

namespace dorraNo.IO.Modbus
{
  #region Modbus class

  /// <summary>
  /// Connection class for Modbus connections
  /// </summary>
  /// <remarks>
  /// <para>A class for accessing remote devices using the TCP Modbus
  /// protocol.</para>
  /// <para>Provides a set of common Modbus read and write functions.</para>
  /// </remarks>
  internal class ModbusT : IModbus, IDisposable
  {
    /// <summary>
    /// Standard Modbus TCP port, used when no port is given.
    /// </summary>
    public const int DefaultPort = 502;

    /// <summary>
    /// The socket for accessing remote Modbus devices
    /// </summary>
    private Socket dataSocket;
    /// <summary>
    /// The ID of the next Modbus transaction
    /// </summary>
    private short transactionID = 0;
      

    /// <summary>
    /// Create a new Modbus connection object and connect it to the remote server
    /// </summary>
    /// <param name="address">The IP address to connect to</param>
    public ModbusT(IPAddress address) : this(new IPEndPoint(address, DefaultPort))
    { }

    /// <summary>The unit ID of the remote device</summary>
    private byte unitID = 1;

    /// <summary>
    /// Create a new Modbus connection object and connect it to the remote server
    /// </summary>
    /// <param name="address">The <see cref="IPEndPoint"/> to connect to</param>
    public ModbusT(IPEndPoint address)
    {
      // The constructor connects at once, so an unreachable device makes construction throw and no
      // half-open object is returned.
      dataSocket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
      dataSocket.Connect(address);
    }

		/// <summary>
		/// Generates a new Modbus transaction ADU
		/// </summary>
		/// <param name="function">The Modbus function to be performed</param>
		/// <param name="parameters">The Modbus data registers to be sent in this ADU</param>
		/// <returns>An array containing the new ADU</returns>
		private byte[] GenerateADU(ModbusFunction function, params object[] parameters)
		{
			// Frame layout is transaction ID (2), protocol ID (2), length (2), unit ID (1) and
			// function (1), then the data, all multi-byte fields big-endian.
			MemoryStream ms = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(ms);

			// The current ID is written before it is advanced; after 32767 it wraps to 0, not to a
			// negative value.
			writer.Write(IPAddress.HostToNetworkOrder(transactionID));
			if (transactionID >= Int16.MaxValue)
				transactionID = -1;

			transactionID++;

			// Protocol ID is fixed
			writer.Write((short)0);

			// Is blanked for now
			writer.Write((short)0);

			// Write the remote unit ID
			writer.Write(unitID);

			// Write the function code
			writer.Write((byte)function);

			// Each parameter is encoded by its runtime type, so callers must pass exactly byte,
			// short or ushort; an int literal is not accepted.
			foreach (object obj in parameters)
			{
				if (obj is byte)
				{
					writer.Write((byte)obj);
				}
				else if (obj is short)
				{
					writer.Write(IPAddress.HostToNetworkOrder((short)obj));
				}
				else if (obj is ushort)
				{
					// The ushort is reinterpreted as a short only to swap its bytes, so 0xFF00
					// goes out as FF 00.
					writer.Write((ushort)IPAddress.HostToNetworkOrder((short)(ushort)obj));
				}
				else if (obj is byte[])
				{
          byte[] bytes = (byte[])obj;

          writer.Write((byte)bytes.Length + 1);

          writer.Write(bytes);
				}
				else
				{
					// Any other type, including int, fails here before anything is sent.
					throw new ArgumentException("Unsupported parameter type");
				}
			}

			// Write the length of the ADU
			byte[] transaction = ms.ToArray();
			// The length field counts only the bytes after itself, i.e. unit ID, function and
			// data; a 12-byte register read request gives 6.
			short length = (short)(transaction.Length - 6);

			// The length is patched in at offset 4 once the body is complete, because it is
			// unknown until then.
			BitConverter.GetBytes(IPAddress.HostToNetworkOrder(length)).CopyTo(transaction, 4);

			return transaction;
		}

    /// <summary>
    /// Send an ADU to an Internet Modbus server and return the response
    /// </summary>
    /// <param name="function">The Modbus function to be executed</param>
    /// <param name="parameters">The function's parameters (must be of primitive type)</param>
    /// <returns>An array containing the response ADU</returns>
    private byte[] SendADU(ModbusFunction function, params object[] parameters)
    {
		  byte[] command = GenerateADU(function, parameters);

			dataSocket.Send(command);

			// Get the response ADU
			// We don't know the length ahead of time so pre-fill the buffer
			// and read the response incrementally
			byte[] buffer = new byte[2048];

      // The index accumulates across receives, since TCP may deliver one response in several
      // pieces.
      int index = 0, size;
      ushort length;

      while(true)
      {
        // Read what data we have
        size = dataSocket.Receive(buffer, index, buffer.Length - index, SocketFlags.None);
        index += size;

        // Did the connection get closed?
        if (size == 0)
          throw new ModbusException("Connection closed by the server.");

        // If we have enough bytes to tell length...
        if (index >= 8)
        {
          // The code waits for 8 bytes, not just the 6 that hold the length, so that the unit ID
          // and function code are also present.
          length = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, 4));

          // The ADU must hold the unit ID and function code and fit the buffer
          if (length < 2 || length + 6 > buffer.Length)
            throw new ModbusException("Invalid response length.");

          // And we've got the whole ADU, then we're outta here
          if (index >= (length + 6))
            break;
        }
      }

      // Is is an exception response?
      ModbusFunction serverFunction = (ModbusFunction)buffer[7];

      // A set high bit in the returned function code marks an exception response, whose code
      // follows in byte 8.
      if((byte)serverFunction >= 0x80)
      {
        ModbusExceptionCode code = (ModbusExceptionCode)buffer[8];
        throw new ModbusServerException(code);
      }
 
      // Pull out the bits we need for the response
      short actualReplyLength = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, 4));
      // The unit ID and function byte are dropped, so the reply starts at the data; a length of 7
      // leaves 5 bytes, a byte count followed by two registers.
      actualReplyLength -= 2;

      byte[] reply = new byte[actualReplyLength];

      Array.Copy(buffer, 8, reply, 0, actualReplyLength);

      return reply;
    }

    /// <summary>
    /// Gets the byte count at the start of a reply, checking it against the reply's length
    /// </summary>
    /// <param name="reply">The reply returned by <see cref="SendADU"/></param>
    /// <returns>The number of data bytes in the reply</returns>
    private static int ReplyByteCount(byte[] reply)
    {
      // The leading byte count must fit in what follows it, or the callers' loops would read past
      // the reply.
      if (reply.Length < 1 || reply[0] > reply.Length - 1)
        throw new ModbusException("Invalid response length.");

      return reply[0];
    }

    #region Coils and inputs

		/// <summary>
		/// Read coils from the remote Modbus server
		/// </summary>
		/// <param name="start">
		/// The coil address to start reading from
		/// </param>
		/// <param name="count">
		/// The number of coils to read
		/// </param>
		/// <returns>An array of coil states</returns>
		/// <remarks>
		/// <para>The state of the remote Modbus server's coils is returned in the
		/// array of bool values (<see langword="true"/> == on).</para>
		/// </remarks>
		public bool[] ReadCoilStates(ushort start, ushort count)
		{
			byte[] reply = SendADU(ModbusFunction.ReadCoils, start, count);

			// The first value is the size
			int size = ReplyByteCount(reply);

			// Unpack the size to individual bool values
			bool[] states = new bool[size*8];

			// The result always holds a whole number of bytes' worth of states. A count of 10
			// yields 16 entries, and the last 6 are padding bits from the device.
			for(int i=0; i<size; i++)
			{
				for(int b=0; b<8; b++)
				{
					// The least significant bit of each byte is the lowest coil address.
					states[i*8 + b] = !((reply[i+1] & (1<<b)) == 0);
				}
			}

			return states;
		}

		/// <summary>
		/// Toggle a coil on the remote Modbus device
		/// </summary>
		/// <param name="address">The address of the coil to set</param>
		/// <param name="state">The state to have the coil set to.</param>
		/// <remarks>
		/// <para>Setting the state to <see langword="true"/> will toggle the remote Modbus coil on.</para>
		/// </remarks>
		public void SetCoilState(ushort address, bool state)
		{
			// Convert the bool to a Modbus on/off flag (0x0000 == off, 0xFF00 == on)
			SendADU(ModbusFunction.WriteSingleCoil, address, (ushort)(state ? 0xFF00 : 0x0000));
		}

    #endregion

    #region Input registers

		/// <summary>
		/// Reads a remote Modbus device's input registers
		/// </summary>
		/// <param name="address">The address of the register to read</param>
		/// <returns>A 16-bit signed integer</returns>
    public short ReadInputRegister(ushort address)
    {
      // The quantity is cast to short so it is sent as the two-byte field the request needs. Byte
      // 0 of the reply is the byte count, so the value starts at offset 1.
      byte[] reply = SendADU(ModbusFunction.ReadInputRegisters, address, (short)1);

      return IPAddress.NetworkToHostOrder(BitConverter.ToInt16(reply, 1));
    }

    /// <summary>
    /// Reads a remote Modbus device's input registers
    /// </summary>
    /// <param name="address">The address of the register to read</param>
    /// <returns>A 16-bit unsigned integer</returns>
    public ushort ReadUnsignedInputRegister(ushort address)
    {
      // Same bits read as unsigned, so -1 becomes 65535.
      return (ushort)this.ReadInputRegister(address);
    }


		/// <summary>
		/// Reads a set of values from a remote Modbus device's input registers.
		/// </summary>
		/// <param name="start">The start address of the registers</param>
    /// <param name="count">The number of registers to read</param>
		/// <returns>A 16-bit signed integer array</returns>
    public short[] ReadInputRegisters(ushort start, byte count)
    {
			// Count is widened to short because a byte parameter would be sent as a single byte,
			// not the two-byte quantity.
			byte[] reply = SendADU(ModbusFunction.ReadInputRegisters, start, (short)count);

			// The first value is the size
			count = (byte)(ReplyByteCount(reply)/2);

      // Convert response to an array of short values
      short[] registers = new short[count];

      for(int i=0; i<count; i++)
        registers[i] = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(reply, (i*2)+1));

      return registers;
    }

    /// <summary>
    /// Reads a set of values from a remote Modbus device's input registers.
    /// </summary>
    /// <param name="start">The start address of the registers</param>
    /// <param name="count">The number of registers to read</param>
    /// <returns>A 16-bit unsigned integer array</returns>
    public ushort[] ReadUnsignedInputRegisters(ushort start, byte count)
    {
      byte[] reply = SendADU(ModbusFunction.ReadInputRegisters, start, (short)count);

      // The first value is the size
      count = (byte)(ReplyByteCount(reply)/2);

      // Convert response to an array of short values
      ushort[] registers = new ushort[count];

      for(int i=0; i<count; i++)
        registers[i] = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(reply, (i*2)+1));

      return registers;
    }

    #endregion

    #region Holding registers

    /// <summary>
    /// Reads a remote Modbus device's holding registers
    /// </summary>
    /// <param name="address">The address of the register to read</param>
    /// <returns>A 16-bit signed integer</returns>
    public short ReadHoldingRegister(ushort address)
    {
      // The quantity is cast to short as in the input register read, and the value follows the
      // byte count at offset 1.
      byte[] reply = SendADU(ModbusFunction.ReadHoldingRegisters, address, (short)1);

      return IPAddress.NetworkToHostOrder(BitConverter.ToInt16(reply, 1));
    }


    /// <summary>
    /// Reads a remote Modbus device's hold registers
    /// </summary>
    /// <param name="address">The address of the register to read</param>
    /// <returns>A 16-bit unsigned integer</returns>
    public ushort ReadUnsignedHoldingRegister(ushort address)
    {
      return (ushort)this.ReadHoldingRegister(address);
    }

    /// <summary>
    /// Reads a set of values from a remote Modbus device's holding registers.
    /// </summary>
    /// <param name="start">The start address of the registers</param>
    /// <param name="count">The number of registers to read</param>
    /// <returns>A 16-bit signed integer array</returns>
    public short[] ReadHoldingRegisters(ushort start, byte count)
    {
      byte[] reply = SendADU(ModbusFunction.ReadHoldingRegisters, start, (short)count);

      // The first value is the size
      count = (byte)(ReplyByteCount(reply)/2);

      // Convert response to an array of short values
      short[] registers = new short[count];

      for(int i=0; i<count; i++)
        registers[i] = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(reply, (i*2)+1));

      return registers;
    }


    /// <summary>
    /// Reads a set of values from a remote Modbus device's holding registers.
    /// </summary>
    /// <param name="start">The start address of the registers</param>
    /// <param name="count">The number of registers to read</param>
    /// <returns>A 16-bit unsigned integer array</returns>
    public ushort[] ReadUnsignedHoldingRegisters(ushort start, byte count)
    {
      byte[] reply = SendADU(ModbusFunction.ReadHoldingRegisters, start, (short)count);

      // The first value is the size
      count = (byte)(ReplyByteCount(reply)/2);

      // Convert response to an array of short values
      ushort[] registers = new ushort[count];

      for(int i=0; i<count; i++)
        registers[i] = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(reply, (i*2)+1));

      return registers;
    }

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Closes the underlying socket
		/// </summary>
		public void Dispose()
		{
			// Also reached from the finalizer, so the socket is closed even if Dispose is never
			// called.
			if(dataSocket != null)
				dataSocket.Close();
		}

		/// <summary>
		/// Closes the underlying socket when the object is collected
		/// </summary>
		~ModbusT()
		{
			Dispose();
		}

		#endregion 
  }

  #endregion
}
