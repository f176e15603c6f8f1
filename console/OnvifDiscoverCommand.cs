using System;
using System.Linq;
using System.Threading;
using OnvifDiscovery;

namespace dorraNo.Console
{
	/// <summary>
	/// onvif-discover [--address A] [--seconds N] [--deep] [--severity N]: probes for ONVIF cameras
	/// (discoverURIsAsyn, or DeepDiscovery with --deep) and prints each one, then what doStuff
	/// holds once FindComplete is raised.
	/// </summary>
	static class OnvifDiscoverCommand
	{
		internal static int Run(string[] args)
		{
			WsDiscoveryProbe.Address = Program.Option(args, "--address", WsDiscoveryProbe.Address);
			int seconds = int.Parse(Program.Option(args, "--seconds", "3"));
			Discovery discovery = new Discovery();
			string severity = Program.Option(args, "--severity", null);
			if (severity != null)
				discovery.setLogSeverity(int.Parse(severity));
			ManualResetEvent complete = new ManualResetEvent(false);
			discovery.FoundDevice += device => Program.Out("device: " + device.name + " | hardware " + device.hardware + " | " + device.addr);
			discovery.FoundCamera += camera => Program.Out("camera: " + camera.Name + " | hardware " + camera.Hardware + " | " + camera.Address);
			discovery.FindComplete += () => complete.Set();
			if (args.Contains("--deep"))
			{
				Discovery.ProbeDuration = TimeSpan.FromSeconds(seconds);
				discovery.DeepDiscovery();
			}
			else
			{
				discovery.discoverURIsAsyn(seconds);
			}
			complete.WaitOne();
			string found = discovery.doStuff();
			Program.Out("Find complete; found so far:" + (found.Length > 0 ? Environment.NewLine + found : " none"));
			return 0;
		}
	}
}
