/*
 * Connects PTZDevice to local OnvifCameraServices and checks each kind of move by reading Pan,
 * Tilt and ZoomLevel back: absolute, relative, continuous, zoom, home and presets. It also checks
 * the capability flags and a failed connect. Each case gets a new camera and device, and Dispose
 * disconnects the device before the camera goes away.
 */
using System;
using System.Threading;
using dorraNo.ONVIF.PTZ;
using stubs;
using Xunit;

namespace dorraNo.Tests
{
	/// <summary>
	/// The ONVIF PTZ driver against the stand-in camera. Its interfaces are the console's type
	/// library's (embedded interop types), so members that take or give their enums are called
	/// late-bound, as the console calls them through COM.
	/// </summary>
	public class PtzTests : IDisposable
	{
		readonly OnvifCameraServices camera = new OnvifCameraServices();
		readonly PTZDevice device = new PTZDevice();

		public void Dispose()
		{
			device.Disconnect();
			camera.Dispose();
		}

		bool Connect(string address)
		{
			// Connect takes the address, user name and password as one array passed by ref.
			Array options = new[] { address, "admin", "admin" };
			return device.Connect(ref options);
		}

		static object Enum(string type, string name)
		{
			return System.Enum.Parse(typeof(PTZDevice).Assembly.GetType("ZENNOREN." + type), name);
		}

		void AssertPosition(float pan, float tilt, float zoom)
		{
			Assert.Equal(pan, device.Pan, 3);
			Assert.Equal(tilt, device.Tilt, 3);
			Assert.Equal(zoom, device.ZoomLevel, 3);
		}

		[Fact]
		public void AbsoluteMoveIsReadBack()
		{
			Assert.True(Connect(camera.DeviceServiceAddress));
			device.MoveTo(0.5f, -0.25f, 0.3f);
			AssertPosition(0.5f, -0.25f, 0.3f);
			// The two-argument MoveTo changes pan and tilt and keeps the zoom at 0.3.
			Assert.True(device.MoveTo(-0.75f, 0.5f));
			AssertPosition(-0.75f, 0.5f, 0.3f);
		}

		[Fact]
		public void RelativeMoveGoesByTheAmountInTheDirection()
		{
			Assert.True(Connect(camera.DeviceServiceAddress));
			device.MoveTo(0.5f, -0.25f, 0.3f);
			// Moving down-right by 0.125 from (0.5, -0.25) adds 0.125 to pan and takes it from
			// tilt, giving (0.625, -0.375). MoveBoth(-0.5, 0.25) then gives (0.125, -0.125).
			Assert.True(((dynamic)device).Move((dynamic)Enum("Directions", "Directiondownright"), 0.125f));
			AssertPosition(0.625f, -0.375f, 0.3f);
			Assert.True(device.MoveBoth(-0.5f, 0.25f));
			AssertPosition(0.125f, -0.125f, 0.3f);
		}

		[Fact]
		public void ContinuousMoveRunsUntilStopped()
		{
			Assert.True(Connect(camera.DeviceServiceAddress));
			device.ContinuousMove(0.5f, -0.5f);
			Thread.Sleep(400);
			device.StopContinuous();
			float pan = device.Pan;
			Assert.InRange(pan, 0.15f, 1f);
			// Equal and opposite speeds leave tilt at minus pan. The reading 200 ms later must not
			// change, which shows the stop held.
			Assert.Equal(-pan, device.Tilt, 3);
			Thread.Sleep(200);
			Assert.Equal(pan, device.Pan);
		}

		[Fact]
		public void ZoomMovesTheZoomOnly()
		{
			Assert.True(Connect(camera.DeviceServiceAddress));
			device.MoveTo(0.5f, 0.5f, 0.25f);
			// Zooming in by 0.5 from 0.25 reaches 0.75 and leaves pan and tilt alone.
			Assert.True(((dynamic)device).Zoom((dynamic)Enum("Zooms", "ZoomIn"), 0.5f));
			AssertPosition(0.5f, 0.5f, 0.75f);
			device.ZoomTo(0.125f);
			AssertPosition(0.5f, 0.5f, 0.125f);
			device.ContinuousZoom(1f);
			Thread.Sleep(300);
			device.StopContinuous();
			Assert.InRange(device.ZoomLevel, 0.3f, 1f);
		}

		[Fact]
		public void HomeGoesBackToTheHomePosition()
		{
			Assert.True(Connect(camera.DeviceServiceAddress));
			device.MoveTo(0.5f, 0.5f, 0.5f);
			Assert.True(device.Home());
			AssertPosition(0, 0, 0);
		}

		[Fact]
		public void PresetsAreSavedAndGoneTo()
		{
			Assert.True(Connect(camera.DeviceServiceAddress));
			// The device reports eight presets. Saving onto preset 2 again replaces the stored
			// position, and going to preset 3, which was never saved, fails.
			Assert.Equal(8, device.PresetCount());
			device.MoveTo(0.5f, -0.5f, 0.25f);
			Assert.True(device.PresetSave(2));
			device.MoveTo(-0.5f, 0.5f, 0.75f);
			Assert.True(device.PresetSave(1));
			Assert.True(device.PresetGoto(2));
			AssertPosition(0.5f, -0.5f, 0.25f);
			device.MoveTo(0, 0, 0);
			Assert.True(device.PresetSave(2));
			Assert.True(device.PresetGoto(1));
			Assert.True(device.PresetGoto(2));
			AssertPosition(0, 0, 0);
			Assert.False(device.PresetGoto(3));
		}

		[Theory]
		[InlineData(true, 1 | 2 | 4 | 32 | 64 | 0x20000 | 0x100000 | 0x400000)]
		[InlineData(false, 1 | 2 | 32 | 64 | 0x20000 | 0x100000)]
		public void CapabilitiesComeFromTheNode(bool zoom, int expected)
		{
			// The two expected masks differ only by 4 and 0x400000, the flags added when the node
			// has zoom.
			camera.Ptz.HasZoom = zoom;
			Assert.True(Connect(camera.DeviceServiceAddress));
			Assert.Equal(expected, (int)((dynamic)device).Capabilities);
		}

		[Fact]
		public void ConnectFailsWhereNothingAnswers()
		{
			// Nothing listens on port 1, so Connect fails, Connected stays false and moves such as
			// Home return false.
			Assert.False(Connect("http://127.0.0.1:1/onvif/device_service"));
			Assert.False(device.Connected);
			Assert.False(device.Home());
		}
	}
}
