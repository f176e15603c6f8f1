using System.Collections.Concurrent;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using stubs;
using TPLinkDiscovery;
using Xunit;

namespace dorraNo.Tests
{
	public class TPLinkDiscoveryTests
	{
		[Fact]
		public void FindsThePlugAndStopDiscoveryClosesTheSocket()
		{
			Discovery.Address = "127.0.0.1";
			using (TPLinkPlugPeer plug = new TPLinkPlugPeer("Kitchen", "HS110"))
			{
				Discovery discovery = new Discovery();
				BlockingCollection<Device> found = new BlockingCollection<Device>();
				discovery.FoundDevice += found.Add;
				discovery.Discover();
				// FoundDevice may be raised on another thread; the blocking collection waits up to
				// five seconds for it.
				Assert.True(found.TryTake(out Device device, 5000));
				Assert.Equal("\"Kitchen\" - \"HS110\" - 127.0.0.1", device.toString());

				discovery.StopDiscovery();
				// plug.Asker is the endpoint the plug saw the request come from; after
				// StopDiscovery no UDP listener is left on its port.
				Assert.DoesNotContain(IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners(), e => e.Port == plug.Asker.Port);
			}
		}

		[Theory]
		[InlineData("{\"a\":1,\"alias\":\"Kitchen\",\"dev_name\":\"HS110\",\"icon_hash\":\"\"}", "\"Kitchen\" - \"HS110\" - 127.0.0.1")]
		[InlineData("{\"a\":1,\"dev_name\":\"HS110\",\"icon_hash\":\"\"}", null)]
		[InlineData("{\"a\":1,\"alias\":\"Kitchen\",\"icon_hash\":\"\"}", null)]
		[InlineData("{\"a\":1,\"alias\":\"Kitchen\",\"dev_name\":\"HS110\"}", null)]
		[InlineData("{\"a\":1,\"dev_name\":\"HS110\",\"alias\":\"Kitchen\",\"icon_hash\":\"\"}", null)]
		public void TheReplyParserNeedsAliasDevNameAndIconHashInThatOrder(string reply, string expected)
		{
			// createDevice returns null unless alias, dev_name and icon_hash all appear, in that
			// order.
			MethodInfo createDevice = typeof(Discovery).GetMethod("createDevice", BindingFlags.NonPublic | BindingFlags.Static);
			Device device = (Device)createDevice.Invoke(null, new object[] { reply, IPAddress.Loopback });
			Assert.Equal(expected, device?.toString());
		}
	}
}
