using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace dorraNo.Console
{
	/// <summary>
	/// iodevice &lt;ProgID&gt; &lt;connect string&gt; [--add &lt;device&gt;[:dimmable]]... [--get &lt;port&gt;]...
	/// [--set &lt;port&gt;=&lt;value&gt;]... [--poll &lt;seconds&gt;]: does the console's part for an ICIO driver.
	/// It creates the driver from its ProgID, connects, adds the devices (late-bound, as the console
	/// does), lists the ports, writes and reads port values (reading again after --poll seconds) and
	/// disconnects.
	/// </summary>
	static class IODeviceCommand
	{
		internal static int Run(string[] args)
		{
			if (args.Length < 2)
			{
				Program.Out("usage: iodevice <ProgID> <connect string> [--add <device>[:dimmable]]... [--get <port>]... [--set <port>=<value>]... [--poll <seconds>]");
				return 2;
			}
			Type type = typeof(dorraNo.IO.IDevice).Assembly.GetType(args[0], true);
			ICIO.IODevice driver = (ICIO.IODevice)Activator.CreateInstance(type);
			List<string> adds = Values(args, "--add"), gets = Values(args, "--get"), sets = Values(args, "--set");
			string poll = Program.Option(args, "--poll", null);
			int failed = 0;

			driver.Connect(args[1]);
			Program.Out("Connected to " + args[1]);
			try
			{
				foreach (string add in adds)
				{
					string[] parts = add.Split(':');
					MethodInfo addDevice = type.GetMethod("AddDevice");
					if (addDevice == null) throw new InvalidOperationException(args[0] + " takes no devices.");
					object[] parameters = addDevice.GetParameters().Length == 2
						? new object[] { parts[0], parts.Length > 1 && parts[1] == "dimmable" }
						: new object[] { parts[0] };
					try
					{
						Program.Out(String.Format("Added {0} as port {1}", add, addDevice.Invoke(driver, parameters)));
					}
					catch (TargetInvocationException ex)
					{
						throw ex.InnerException;
					}
				}

				for (int i = 0; i < driver.Ports; i++)
					Program.Out(String.Format("Port {0}: {1} ({2}, {3})", i, driver.get_PortName(i), driver.get_PortType(i), driver.get_PortDirection(i)));

				foreach (string set in sets)
				{
					string[] parts = set.Split(new[] { '=' }, 2);
					failed += Try("set " + set, () => { driver.set_PortValue(int.Parse(parts[0]), parts[1]); return "done"; });
				}
				failed += Get(driver, gets);
				if (poll != null)
				{
					Thread.Sleep(TimeSpan.FromSeconds(double.Parse(poll)));
					failed = Get(driver, gets);
				}
			}
			finally
			{
				driver.Disconnect();
				Program.Out("Disconnected");
			}
			return failed > 0 ? 1 : 0;
		}

		private static int Get(ICIO.IODevice driver, List<string> ports)
		{
			int failed = 0;
			foreach (string port in ports)
				failed += Try("get " + port, () => driver.get_PortValue(int.Parse(port)));
			return failed;
		}

		/// <summary>Prints what a port call gives back, or its error; 1 when it failed.</summary>
		private static int Try(string what, Func<object> call)
		{
			try
			{
				Program.Out(what + ": " + call());
				return 0;
			}
			catch (Exception ex)
			{
				Program.Out(what + ": error: " + ex.Message);
				return 1;
			}
		}

		/// <summary>Every value given after a repeated option.</summary>
		private static List<string> Values(string[] args, string name)
		{
			List<string> values = new List<string>();
			for (int i = 0; i + 1 < args.Length; i++)
				if (args[i] == name) values.Add(args[i + 1]);
			return values;
		}
	}
}
