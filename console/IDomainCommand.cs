/*
 * Drives an iDomain client from the command line. Run handles the check and send forms itself;
 * otherwise Watch adds one remote console, hooks its events to print them and pings it. Watch can
 * then read or change devices, list feeds, arm or disarm alerting and keep watching. Device and
 * feed lists arrive through events, so Watch reads the property and waits up to 12 s on an
 * AutoResetEvent that the matching handler sets. The client is disposed in a finally block on
 * every path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using dorraNo.iDomain;

namespace dorraNo.Console
{
	/// <summary>
	/// idomain &lt;url&gt; [--auth user:password] [--id LOCAL] [--devices] [--feeds] [--set sensor=value]
	/// [--toggle sensor] [--arm [delay]] [--disarm] [--watch seconds];
	/// idomain check &lt;url&gt; [--timeout ms]; idomain send &lt;url&gt;.
	/// </summary>
	static class IDomainCommand
	{
		internal static int Run(string[] args)
		{
			if (args.Length == 0)
			{
				Program.Out("usage: idomain <url> [--auth user:password] [--id LOCAL] [--devices] [--feeds] [--set <sensor>=<value>] [--toggle <sensor>] [--arm [delay]] [--disarm] [--watch <seconds>]");
				Program.Out("       idomain check <url> [--timeout <ms>] | idomain send <url>");
				return 2;
			}
			iDomain.iDomain domain = new iDomain.iDomain();
			try
			{
				// The check and send forms need a URL after them; "check" alone falls through to
				// Watch and is used as the URL.
				if (args[0] == "check" && args.Length > 1)
				{
					// The contact check waits 2000 ms unless --timeout is given.
					Program.Out("Contactable: " + domain.CheckContactable(args[1], int.Parse(Program.Option(args, "--timeout", "2000"))));
					return 0;
				}
				if (args[0] == "send" && args.Length > 1)
				{
					((_iDomain)domain).SendRequest(args[1]);
					Program.Out("Sent " + args[1]);
					// The request runs in the background: give it time before the program ends.
					Thread.Sleep(2000);
					return 0;
				}
				return Watch(domain, args);
			}
			finally
			{
				domain.Dispose();
			}
		}

		static int Watch(iDomain.iDomain domain, string[] args)
		{
			((_iDomain)domain).ConsoleID = Program.Option(args, "--id", "");
			RemoteConsole console = ((_RemoteConsoles)domain.Consoles).Add("remote", args[0]);
			console.AuthenticationDetails = Program.Option(args, "--auth", "");
			AutoResetEvent devicesUpdated = new AutoResetEvent(false), feedsUpdated = new AutoResetEvent(false);
			console.StateChanged += (sender, e) => Program.Out("StateChanged " + e.ID + ": " + e.NewState + " (alerting armed: " + console.AlertingArmed + ")");
			console.IDChanged += (sender, e) => { Program.Out("IDChanged " + e.ID + " -> " + e.NewID); e.UpdateiDomain = true; };
			console.DeviceListUpdated += (sender, e) => { Program.Out("DeviceListUpdated " + e.ID); devicesUpdated.Set(); };
			console.FeedListUpdated += (sender, e) => { Program.Out("FeedListUpdated " + e.ID); feedsUpdated.Set(); };
			console.Monitor = true;
			console.CheckInterval = 5000;
			console.Ping();
			Program.Out("State: " + console.State + ", best URL " + ((_RemoteConsole)console).BestURL);

			string set = Program.Option(args, "--set", null), toggle = Program.Option(args, "--toggle", null);
			// --set and --toggle need the device list first, so either one also turns on device
			// loading.
			bool devices = args.Contains("--devices") || set != null || toggle != null;
			if (devices)
			{
				// Reading Devices (again within 10 s) is what keeps the device list polled.
				GC.KeepAlive(console.Devices);
				// The 12 s wait is a little longer than the 10 s window, so one poll has time to
				// arrive.
				if (!devicesUpdated.WaitOne(12000))
					Program.Out("No device list (is the console contactable?)");
				else
				{
					Program.Out("Devices: " + console.Devices.Count);
					if (args.Contains("--devices"))
						foreach (Device device in (IEnumerable<Device>)console.Devices)
							Program.Out(Describe(device));
					List<string> changed = new List<string>();
					if (set != null)
					{
						// "lamp=on" gives the device lamp and the value on. The value is
						// everything after the first '=', so it may contain '='. With no '=',
						// Substring throws.
						changed.Add(set.Split('=')[0]);
						console.Devices[changed[0]].Value = set.Substring(changed[0].Length + 1);
						Program.Out("Set " + set);
					}
					if (toggle != null)
					{
						changed.Add(toggle);
						((_Device)console.Devices[toggle]).Toggle();
						Program.Out("Toggled " + toggle);
					}
					// The earlier wait reset the event, so this waits for a fresh update after the
					// change before printing the new values.
					if (changed.Count > 0 && devicesUpdated.WaitOne(12000))
						foreach (string id in changed)
							Program.Out(Describe((Device)console.Devices[id]));
				}
			}
			if (args.Contains("--feeds"))
			{
				GC.KeepAlive(console.Feeds);
				if (!feedsUpdated.WaitOne(12000))
					Program.Out("No feed list (is the console contactable?)");
				else
				{
					Program.Out("Feeds: " + console.Feeds.Count);
					foreach (Feed feed in console.Feeds)
						Program.Out("Feed " + feed.ID + " \"" + feed.Name + "\" " + feed.Type + ", PTZ " + feed.PTZ + " (" + feed.PTZCapabilities + ")");
				}
			}
			// The position of --arm is kept so that the optional delay after it can be read.
			int armAt = args.ToList().IndexOf("--arm");
			if (armAt >= 0 || args.Contains("--disarm"))
			{
				int delay;
				// When both --arm and --disarm are given, --arm wins.
				if (armAt < 0)
					console.DisarmAlerting();
				else
					console.ArmAlerting(armAt + 1 < args.Length && int.TryParse(args[armAt + 1], out delay) ? delay : 0);
				Program.Out("AlertingArmed: " + console.AlertingArmed);
				// The action goes out in the background; the next ping shows what the console reports.
				Thread.Sleep(1000);
				console.Ping();
			}
			// The default of 0 seconds means the loop below does not run.
			int seconds = int.Parse(Program.Option(args, "--watch", "0"));
			for (DateTime end = DateTime.UtcNow.AddSeconds(seconds); DateTime.UtcNow < end; Thread.Sleep(1000))
				if (devices)
					GC.KeepAlive(console.Devices);
			return 0;
		}

		static string Describe(Device device)
		{
			// ReadOnly devices are shown as inputs and the rest as outputs; the value list is
			// added only when the device has any values.
			return "Device " + device.ID + " \"" + device.Name + "\" category " + device.Category + (device.ReadOnly ? " input" : " output")
				+ ": " + device.DisplayValue + " (value " + device.Value + ")"
				+ (device.Values.Any() ? ", values " + string.Join(", ", device.Values.Select(v => v.Value + "=" + v.Caption)) : "");
		}
	}
}
