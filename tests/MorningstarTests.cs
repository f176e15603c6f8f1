/*
 * Reads a Morningstar charge controller through COMInterface over Modbus from a local
 * ChargeControllerPeer. It checks port names, the scaling of raw registers and how Modbus
 * exception replies surface. Reads are answered asynchronously: a port first reports "Value
 * pending." until the driver has fetched it.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using dorraNo.IO;
using dorraNo.IO.Modbus;
using dorraNo.IO.Morningstar;
using stubs;
using Xunit;

namespace dorraNo.Tests
{
	public class MorningstarTests
	{
		/// <summary>Reads a port again while the driver answers "Value pending.".</summary>
		static object ReadWhenReady(COMInterface driver, int port)
		{
			// The filter stops catching once i reaches 100, so after about two seconds of 20 ms
			// waits the pending error propagates.
			for (int i = 0; ; i++)
			{
				try { return driver.get_PortValue(port); }
				catch (ExternalException ex) when (ex.Message == "Value pending." && i < 100) { Thread.Sleep(20); }
			}
		}

		[Fact]
		public void ReadsTheChargeControllersScaledReadings()
		{
			using (ChargeControllerPeer peer = new ChargeControllerPeer(0))
			{
				COMInterface driver = new COMInterface();
				driver.Connect("127.0.0.1:" + peer.Port);
				try
				{
					Assert.Equal(15, driver.Ports);
					Assert.Equal("Battery voltage", driver.get_PortName(0));
					ExternalException pending = Assert.Throws<ICIOErrorException>(() => driver.get_PortValue(0));
					Assert.Equal("Value pending.", pending.Message);

					Assert.Equal(13.50, (double)ReadWhenReady(driver, 0), 2);
					Assert.Equal("Absorption", driver.get_PortValue(3));
					Assert.Throws<IODeviceReadOnlyException>(() => driver.set_PortValue(0, 12.0));
				}
				finally
				{
					driver.Disconnect();
				}
			}
		}

		[Theory]
		[InlineData(0, 0x18, 0, 16384, 90.25)]            // volts: n * 180.5 / 2^15
		[InlineData(2, 0x1C, 0, 16384, 30.125)]           // amps: n * 60.25 / 2^15
		[InlineData(4, 0x3A, 0, 16384, 1359.390625)]      // watts: n * 180.5 * 60.25 / 2^17
		[InlineData(14, 0x34, 1, 2, 6553.8)]              // Ah: (high * 65536 + low) * 0.1
		public void ScalesRegistersByTheControllersScaling(int port, int address, int high, int low, double expected)
		{
			using (ChargeControllerPeer peer = new ChargeControllerPeer(0))
			{
				// These registers make the scalings come to 180.5 volts and 60.25 amps: 180 plus
				// 0x8000/65536 = 0.5, and 60 plus 0x4000/65536 = 0.25.
				peer.Registers[0] = 180; peer.Registers[1] = 0x8000;
				peer.Registers[2] = 60; peer.Registers[3] = 0x4000;
				// For the Ah port the post-increment puts the high word at 0x34 and the low word
				// at 0x35, e.g. (1 × 65536 + 2) × 0.1 = 6553.8.
				if (port == 14) peer.Registers[address++] = (ushort)high;
				peer.Registers[address] = (ushort)low;
				COMInterface driver = new COMInterface();
				driver.Connect("127.0.0.1:" + peer.Port);
				try
				{
					Assert.Equal(expected, (double)ReadWhenReady(driver, port), 6);
				}
				finally
				{
					driver.Disconnect();
				}
			}
		}

		[Fact]
		public void ModbusExceptionRepliesBecomeServerExceptions()
		{
			using (ChargeControllerPeer peer = new ChargeControllerPeer(0))
			using (ModbusT modbus = new ModbusT(new IPEndPoint(IPAddress.Loopback, peer.Port)))
			{
				// The peer answers this read with a Modbus exception reply, and ModbusT raises it
				// with its code and text.
				ModbusServerException ex = Assert.Throws<ModbusServerException>(() => modbus.ReadInputRegisters(78, 4));
				Assert.Equal(ModbusExceptionCode.InvalidAddress, ex.ExceptionCode);
				Assert.Equal("The data address or count are out of range.", ex.Message);
			}
		}
	}
}
