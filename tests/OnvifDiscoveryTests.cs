using System;
using System.Collections.Generic;
using System.ServiceModel.Discovery;
using System.Threading;
using OnvifCamera;
using OnvifDiscovery;
using stubs;
using Xunit;

namespace dorraNo.Tests
{
	public class OnvifDiscoveryTests
	{
		[Fact]
		public void FindsTheCameraWithNameHardwareAndAddress()
		{
			// Address and ProbeDuration are static, so the setting stays in force for later code
			// in the process.
			WsDiscoveryProbe.Address = "127.0.0.1";
			using (new OnvifCameraPeer("Front Door", "X100", 8080))
			{
				Discovery discovery = new Discovery();
				List<Device> found = new List<Device>();
				ManualResetEvent complete = new ManualResetEvent(false);
				discovery.FoundDevice += found.Add;
				discovery.FindComplete += () => complete.Set();
				// FoundDevice fires per device and FindComplete once at the end, so the wait
				// bounds the asynchronous search to five seconds.
				discovery.discoverURIsAsyn(1);
				Assert.True(complete.WaitOne(5000));

				Device device = Assert.Single(found);
				Assert.Equal(new[] { "Front Door X100", "X100", "127.0.0.1" }, new[] { device.name, device.hardware, device.addr });
				Assert.Equal("Front Door X100 - 127.0.0.1", discovery.doStuff());
			}
		}

		[Fact]
		public void DeepDiscoveryRaisesFoundCameraPerCamera()
		{
			WsDiscoveryProbe.Address = "127.0.0.1";
			Discovery.ProbeDuration = TimeSpan.FromSeconds(1);
			using (new OnvifCameraPeer("Yard", "Z200", 8080))
			{
				Discovery discovery = new Discovery();
				List<Camera> found = new List<Camera>();
				discovery.FoundCamera += found.Add;
				// DeepDiscovery has raised FoundCamera by the time it returns, so the list can be
				// checked straight after it.
				discovery.DeepDiscovery();

				Camera camera = Assert.Single(found);
				Assert.Equal(new[] { "Yard Z200", "Z200", "127.0.0.1" }, new[] { camera.Name, camera.Hardware, camera.Address });
			}
		}

		[Theory]
		[InlineData("Front%20Door", "Front Door X100")]
		[InlineData("X100%20Front", "X100 Front")]
		public void DeviceAppendsTheHardwareOnlyWhenTheNameLacksIt(string name, string expected)
		{
			// %20 decodes to a space; "X100 Front" already holds X100, so nothing is appended to
			// it.
			EndpointDiscoveryMetadata metadata = new EndpointDiscoveryMetadata();
			metadata.Scopes.Add(new Uri("onvif://www.onvif.org/name/" + name));
			metadata.Scopes.Add(new Uri("onvif://www.onvif.org/hardware/X100"));
			Assert.Equal(expected, new Device(metadata).name);
		}
	}
}
