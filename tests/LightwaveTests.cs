/*
 * Drives the Lightwave COMInterface against a local WifiLinkHub on 127.0.0.1. Devices are added as
 * ports, written and read back, and after Disconnect the hub's recorded command for each device is
 * checked. It also covers the four meter ports and the writes the driver refuses.
 */
using System;
using System.ComponentModel;
using dorraNo.IO.Lightwave;
using stubs;
using Xunit;

namespace dorraNo.Tests
{
	public class LightwaveTests
	{
		[Fact]
		public void SwitchesAndDimsDevicesOnTheHub()
		{
			using (WifiLinkHub hub = new WifiLinkHub())
			{
				COMInterface driver = new COMInterface();
				driver.Connect("127.0.0.1");
				// AddDevice returns the new port index, counting from 0 in the order devices are
				// added; the bool marks a dimmable device.
				Assert.Equal(0, driver.AddDevice("R1D2", false));
				Assert.Equal(1, driver.AddDevice("R1D3", true));
				driver.set_PortValue(0, true);
				driver.set_PortValue(1, 50);
				Assert.Equal(true, driver.get_PortValue(0));
				Assert.Equal(50, driver.get_PortValue(1));
				// Disconnect sends what is queued before it closes the link.
				driver.Disconnect();

				Assert.Equal("F1", hub.State("R1D2"));
				Assert.Equal("FdP16", hub.State("R1D3"));
			}
		}

		[Fact]
		public void ReadsTheFourMeterFigures()
		{
			using (WifiLinkHub hub = new WifiLinkHub())
			{
				// Each meter-named device added below reads back the figure at its own index, in
				// the order it was added.
				hub.Meter = new[] { 1.25f, 3.5f, 12.5f, 20f };
				COMInterface driver = new COMInterface();
				driver.Connect("127.0.0.1");
				driver.AddDevice("meter", false);
				driver.AddDevice("meter-max", false);
				driver.AddDevice("Meter today", false);
				driver.AddDevice("meter.yesterday", false);
				try
				{
					Assert.Equal("Cumulative power consumption for yesterday", driver.get_PortName(3));
					for (int i = 0; i < 4; i++)
						Assert.Equal(hub.Meter[i], driver.get_PortValue(i));
				}
				finally
				{
					driver.Disconnect();
				}
			}
		}

		/// <summary>
		/// Traced cases: on a switch-only device both -3 and 75 send F1 and read true. On a
		/// dimmable one, 0 switches off (F0, reads false), and a number or numeric string becomes a
		/// dim level (75 gives FdP24, "40" gives FdP13). On a dimmable one, -3 or "true" switches
		/// on and reads 50.
		/// </summary>
		[Theory]
		[InlineData(false, -3, "F1", true)]
		[InlineData(true, -3, "F1", 50)]
		[InlineData(true, 0, "F0", false)]
		[InlineData(false, 75, "F1", true)]
		[InlineData(true, 75, "FdP24", 75)]
		[InlineData(true, "40", "FdP13", 40)]
		[InlineData(true, "true", "F1", 50)]
		public void ConvertsPortValuesToSwitchAndDimCommands(bool dimmable, object value, string command, object reads)
		{
			using (WifiLinkHub hub = new WifiLinkHub())
			{
				COMInterface driver = new COMInterface();
				driver.Connect("127.0.0.1");
				driver.AddDevice("R2D1", dimmable);
				driver.set_PortValue(0, value);
				Assert.Equal(reads, driver.get_PortValue(0));
				driver.Disconnect();

				Assert.Equal(command, hub.State("R2D1"));
			}
		}

		[Fact]
		public void RefusesMeterWritesAndUnsupportedTypes()
		{
			using (WifiLinkHub hub = new WifiLinkHub())
			{
				COMInterface driver = new COMInterface();
				driver.Connect("127.0.0.1");
				driver.AddDevice("meter", false);
				driver.AddDevice("R1D1", true);
				try
				{
					// Port 0 is a meter, so even a plain number is refused; a DateTime on the
					// dimmable port is a type the driver does not convert.
					Assert.Throws<Win32Exception>(() => driver.set_PortValue(0, 1));
					Assert.Throws<ArgumentException>(() => driver.set_PortValue(1, DateTime.Now));
				}
				finally
				{
					driver.Disconnect();
				}
			}
		}
	}
}
