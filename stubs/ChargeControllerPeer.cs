// Stands in for a solar charge controller (a Tristar MPPT) on Modbus TCP: holds input registers
// (the scaling registers 0-3, the readings from 16) and coils, and answers function 1 (read
// coils), 4 (read input registers) and 5 (write single coil) on 127.0.0.1. An address or count
// outside what it holds gets exception 2, any other function exception 1.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace stubs
{
	public class ChargeControllerPeer : IDisposable
	{
		private TcpListener listener;

		/// <summary>Input registers 0..79.</summary>
		public ushort[] Registers = new ushort[80];

		/// <summary>Coils 0..31.</summary>
		public bool[] Coils = new bool[32];

		/// <summary>Listens on 127.0.0.1:<paramref name="port"/> (0 picks a free port, see <see cref="Port"/>).</summary>
		public ChargeControllerPeer(int port = 502)
		{
			// Voltage scaling 180.0 V and current scaling 80.0 A, each 16.16 fixed point.
			Registers[0] = 180; Registers[1] = 0; Registers[2] = 80; Registers[3] = 0;
			// A battery charging in absorption: readings are n * scaling / 2^15 (power / 2^17).
			Registers[0x18] = 2458;   // battery 13.50 V
			Registers[0x1B] = 7282;   // array 40.00 V
			Registers[0x1C] = 5734;   // charge 14.00 A
			Registers[0x1D] = 1966;   // array 4.80 A
			Registers[0x23] = 31;     // heatsink 31 C
			Registers[0x25] = 24;     // battery regulator 24 C
			Registers[0x32] = 6;      // charge state: absorption
			Registers[0x33] = 2621;   // target 14.40 V
			Registers[0x34] = 0; Registers[0x35] = 1234;   // 123.4 Ah
			Registers[0x38] = 12;     // 12 kWh
			Registers[0x3A] = 1720;   // output 189.0 W
			Registers[0x3B] = 1784;   // input 196.0 W
			Registers[0x3C] = 2275;   // sweep max 250.0 W
			Registers[0x3D] = 6554;   // sweep Vmp 36.00 V
			Registers[0x3E] = 8010;   // sweep Voc 44.00 V

			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(Accept) { IsBackground = true }.Start();
		}

		public int Port
		{
			get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
		}

		private void Accept()
		{
			try
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					new Thread(() => Serve(client)) { IsBackground = true }.Start();
				}
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
		}

		private void Serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				try
				{
					byte[] header = new byte[7];
					while (Read(stream, header))
					{
						byte[] pdu = new byte[(header[4] << 8 | header[5]) - 1];
						if (!Read(stream, pdu)) break;
						byte[] answer = Answer(pdu);
						byte[] adu = new byte[7 + answer.Length];
						Array.Copy(header, adu, 4);
						adu[4] = (byte)((answer.Length + 1) >> 8);
						adu[5] = (byte)(answer.Length + 1);
						adu[6] = header[6];
						answer.CopyTo(adu, 7);
						stream.Write(adu, 0, adu.Length);
					}
				}
				catch (IOException) { }
			}
		}

		private static bool Read(Stream stream, byte[] buffer)
		{
			int done = 0, n;
			while (done < buffer.Length && (n = stream.Read(buffer, done, buffer.Length - done)) > 0) done += n;
			return done == buffer.Length;
		}

		private byte[] Answer(byte[] pdu)
		{
			byte function = pdu[0];
			int address = pdu[1] << 8 | pdu[2];
			int count = pdu[3] << 8 | pdu[4];
			switch (function)
			{
				case 1:
					if (count < 1 || address + count > Coils.Length) return Error(function, 2);
					byte[] coils = new byte[2 + (count + 7) / 8];
					coils[0] = function;
					coils[1] = (byte)(coils.Length - 2);
					for (int i = 0; i < count; i++)
						if (Coils[address + i]) coils[2 + i / 8] |= (byte)(1 << (i % 8));
					return coils;
				case 4:
					if (count < 1 || address + count > Registers.Length) return Error(function, 2);
					byte[] registers = new byte[2 + count * 2];
					registers[0] = function;
					registers[1] = (byte)(count * 2);
					for (int i = 0; i < count; i++)
					{
						registers[2 + i * 2] = (byte)(Registers[address + i] >> 8);
						registers[3 + i * 2] = (byte)Registers[address + i];
					}
					return registers;
				case 5:
					if (address >= Coils.Length) return Error(function, 2);
					Coils[address] = count == 0xFF00;
					return pdu;
				default:
					return Error(function, 1);
			}
		}

		private static byte[] Error(byte function, byte code)
		{
			return new byte[] { (byte)(function | 0x80), code };
		}

		public void Dispose()
		{
			listener.Stop();
		}
	}
}
