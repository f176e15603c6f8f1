using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using dorraNo.ONVIF.PTZ;

namespace dorraNo.Console
{
	/// <summary>
	/// ptz &lt;device service address&gt; --user U --password P [--profile T] followed by steps, run in
	/// the order given: --status, --move up|down|left|right [amount], --moveto pan tilt [zoom],
	/// --zoom in|out [amount], --zoomto zoom, --continuous pan tilt [zoom] (for --seconds S, default
	/// 1), --home, --preset-save N, --preset-goto N. Connects a PTZDevice, prints its capabilities
	/// and, after each step, what it returned and the position. The driver's interfaces are the
	/// console's type library's, so, as the console does through COM, this calls it late-bound.
	/// </summary>
	static class PtzCommand
	{
		internal static int Run(string[] args)
		{
			PTZDevice device = new PTZDevice();
			dynamic ptz = device;
			Array options = new[] { args[0], Program.Option(args, "--user", ""), Program.Option(args, "--password", ""), Program.Option(args, "--profile", null) };
			if (!device.Connect(ref options))
			{
				Program.Out("Connect: False (the reason is in the console's log)");
				return 1;
			}
			Type capabilities = typeof(PTZDevice).Assembly.GetType("ZENNOREN.Capabilities");
			int caps = (int)ptz.Capabilities;
			Program.Out("Connected; capabilities: " + string.Join(", ", Enum.GetValues(capabilities).Cast<int>()
				.Where(c => (caps & c) == c).Select(c => Enum.GetName(capabilities, c))) + "; presets: " + device.PresetCount());
			Print("start", null, device);
			double seconds = double.Parse(Program.Option(args, "--seconds", "1"), CultureInfo.InvariantCulture);
			for (int i = 1; i < args.Length; i++)
			{
				float number = 0;
				List<float> numbers = args.Skip(i + 1).TakeWhile(a => !a.StartsWith("--"))
					.Where(a => float.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out number)).Select(a => number).ToList();
				string word = i + 1 < args.Length ? args[i + 1] : "";
				string step = string.Join(" ", args.Skip(i).TakeWhile((a, k) => k == 0 || !a.StartsWith("--")));
				switch (args[i])
				{
					case "--status":
						Print(step, null, device);
						break;
					case "--move":
						Print(step, ptz.Move(Value("ZENNOREN.Directions", "Direction" + word), numbers.Count > 0 ? numbers[0] : 5f), device);
						break;
					case "--moveto":
						if (numbers.Count > 2)
							device.MoveTo(numbers[0], numbers[1], numbers[2]);
						Print(step, numbers.Count > 2 ? null : (object)device.MoveTo(numbers[0], numbers[1]), device);
						break;
					case "--zoom":
						Print(step, ptz.Zoom(Value("ZENNOREN.Zooms", "Zoom" + word), numbers.Count > 0 ? numbers[0] : 0.25f), device);
						break;
					case "--zoomto":
						device.ZoomTo(numbers[0]);
						Print(step, null, device);
						break;
					case "--continuous":
						device.ContinuousMove(numbers[0], numbers[1]);
						if (numbers.Count > 2)
							device.ContinuousZoom(numbers[2]);
						Thread.Sleep(TimeSpan.FromSeconds(seconds));
						device.StopContinuous();
						Print(step, null, device);
						break;
					case "--home":
						Print(step, device.Home(), device);
						break;
					case "--preset-save":
						Print(step, device.PresetSave(int.Parse(word)), device);
						break;
					case "--preset-goto":
						Print(step, device.PresetGoto(int.Parse(word)), device);
						break;
				}
			}
			device.Disconnect();
			return 0;
		}

		/// <summary>The value of one of the type library's enums by name, e.g. DirectionUp.</summary>
		static dynamic Value(string type, string name)
		{
			return Enum.Parse(typeof(PTZDevice).Assembly.GetType(type), name, true);
		}

		static void Print(string step, object returned, PTZDevice device)
		{
			Program.Out(step + (returned == null ? "" : ": " + returned) + " -> pan " + device.Pan.ToString(CultureInfo.InvariantCulture)
				+ ", tilt " + device.Tilt.ToString(CultureInfo.InvariantCulture) + ", zoom " + device.ZoomLevel.ToString(CultureInfo.InvariantCulture));
		}
	}
}
