/*
 * Drives ONVIF camera discovery and one camera's services from the command line. Run sets the
 * probe address and duration, then either lists every device found, or resolves one device,
 * authenticates it and prints the sections asked for. A device given by an http address is used
 * directly; any other value is treated as a uuid and found through Discover. Discover blocks on an
 * event until FindComplete is raised. It also prints each matching device as it arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using dorraNo.ONVIF;
using OnvifDiscovery;

namespace dorraNo.Console
{
	/// <summary>
	/// onvif devices [--address A] [--seconds N]: finds cameras through DeviceDiscovery and prints each.
	/// onvif device &lt;uuid or device service address&gt; --user U --password P [--sources] [--profiles]
	/// [--nodes] [--create &lt;source&gt; &lt;name&gt; &lt;token&gt;] [--url &lt;profile&gt; &lt;protocol&gt;]
	/// [--snapshot &lt;profile&gt;]: logs in (SetAuthentication) and prints what is asked for.
	/// </summary>
	static class OnvifCommand
	{
		internal static int Run(string[] args)
		{
			// Sets the static probe address before any discovery; without --address the current
			// value is kept.
			WsDiscoveryProbe.Address = Program.Option(args, "--address", WsDiscoveryProbe.Address);
			int seconds = int.Parse(Program.Option(args, "--seconds", "3"));
			if (args.FirstOrDefault() == "devices")
			{
				List<DeviceInfo> found = Discover(seconds, null);
				Program.Out("Find complete: " + found.Count + " device(s)");
				return 0;
			}
			if (args.FirstOrDefault() != "device" || args.Length < 2)
			{
				Program.Out("usage: onvif devices [--address A] [--seconds N] | onvif device <uuid or xaddr> --user U --password P [--sources] [--profiles] [--nodes] [--create <source> <name> <token>] [--url <profile> <protocol>] [--snapshot <profile>]");
				return 2;
			}

			// An argument starting with "http" is taken as the service address and skips
			// discovery; a uuid yields the first device found or null.
			DeviceInfo device = args[1].StartsWith("http") ? new DeviceInfo(args[1]) : Discover(seconds, args[1]).FirstOrDefault();
			if (device == null)
			{
				Program.Out("No device " + args[1] + " answered");
				return 1;
			}
			// Missing --user or --password become empty strings.
			bool accepted = device.SetAuthentication(Program.Option(args, "--user", ""), Program.Option(args, "--password", ""));
			Program.Out("SetAuthentication: " + accepted + "; status " + device.Status + ": " + device.StatusText);
			if (!accepted)
				return 1;

			// The sections run in this fixed order whatever the argument order, so --create is
			// done before --profiles lists the profiles.
			if (args.Contains("--sources"))
				foreach (VideoSource source in device.VideoSources)
					Program.Out("video source " + source.Token + " " + source.Width + "x" + source.Height
						+ " | PTZ node " + (device.GetPTZNodeForSource(source)?.Token ?? "none"));
			if (args.Contains("--create"))
			{
				// Expects source token, name and token right after the first --create.
				int i = Array.IndexOf(args, "--create");
				Print("created", device.CreateProfile(device.VideoSource(args[i + 1]), args[i + 2], args[i + 3]));
			}
			if (args.Contains("--profiles"))
				foreach (StreamProfile profile in device.Profiles)
					Print("profile", profile);
			if (args.Contains("--nodes"))
				foreach (PtzNode node in device.PtzNodes)
					Program.Out("PTZ node " + node.Token + " '" + node.Name + "'");
			if (args.Contains("--url"))
			{
				int i = Array.IndexOf(args, "--url");
				// The protocol name is matched case-insensitively; an unknown name throws, which
				// Program reports as an error with exit code 1.
				StreamingProtocol protocol = (StreamingProtocol)Enum.Parse(typeof(StreamingProtocol), args[i + 2], true);
				Program.Out("video URL (" + protocol + "): " + device.GetProfileVideoUrl(device.Profile(args[i + 1]), protocol));
			}
			string snapshot = Program.Option(args, "--snapshot", null);
			if (snapshot != null)
				Program.Out("snapshot URL: " + device.GetProfileSnapshotUrl(device.Profile(snapshot)));
			return 0;
		}

		/// <summary>The devices found in the time (the one with the uuid only, when given), each printed.</summary>
		static List<DeviceInfo> Discover(int seconds, string uuid)
		{
			List<DeviceInfo> found = new List<DeviceInfo>();
			ManualResetEvent complete = new ManualResetEvent(false);
			DeviceDiscovery discovery = new DeviceDiscovery();
			discovery.FoundDevice += device =>
			{
				// With a uuid, other devices are ignored, and the first match cancels the rest of
				// the search.
				if (uuid != null && device.Uuid != uuid)
					return;
				found.Add(device);
				Program.Out("device " + device.Uuid + ": '" + device.Name + "' | hardware " + device.Hardware + " | location " + device.Location
					+ " | types " + string.Join(" ", device.Types) + " | " + string.Join(" ", device.ListenUrls) + " | status " + device.Status);
				if (uuid != null)
					discovery.CancelGetDevices();
			};
			// FindComplete releases the wait below, which has no timeout of its own.
			discovery.FindComplete += () => complete.Set();
			// The seconds bound the probe; the call returns before devices arrive, hence the wait.
			discovery.BeginGetDevices(seconds);
			complete.WaitOne();
			return found;
		}

		static void Print(string what, StreamProfile profile)
		{
			Program.Out(what + " " + profile.Token + " '" + profile.Name + "' | source " + profile.VideoSourceToken
				+ " | " + profile.Encoding + " " + profile.Width + "x" + profile.Height);
		}
	}
}
