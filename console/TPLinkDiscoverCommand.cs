using System.Threading;
using TPLinkDiscovery;

namespace dorraNo.Console
{
	/// <summary>
	/// tplink-discover [--address A] [--seconds N]: sends the sysinfo query, prints each device
	/// that answers, then stops the discovery.
	/// </summary>
	static class TPLinkDiscoverCommand
	{
		internal static int Run(string[] args)
		{
			Discovery.Address = Program.Option(args, "--address", Discovery.Address);
			int seconds = int.Parse(Program.Option(args, "--seconds", "3"));
			int found = 0;
			Discovery discovery = new Discovery();
			discovery.FoundDevice += device =>
			{
				Interlocked.Increment(ref found);
				Program.Out(device.toString());
			};
			discovery.Discover();
			Thread.Sleep(seconds * 1000);
			discovery.StopDiscovery();
			Program.Out(found + " device(s) found");
			return 0;
		}
	}
}
