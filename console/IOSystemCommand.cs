/*
 * Runs the IO engine's connection types from the command line. Run dispatches on the first
 * argument. "list" prints each type and its parameters. "open" builds a parameter dictionary from
 * the type's defaults and the Name=Value arguments, creates the connection with it, and waits for
 * the first status. It then prints the containers, applies each --set, waits, and prints them
 * again. "net2-history" reuses the net2 type's defaults to query a site's events. Each path that
 * opens something releases it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using dorraNo.Console.IOEngine;
using dorraNo.Console.IOEngine.Wrappers.IOSystem;

namespace dorraNo.Console
{
	/// <summary>
	/// iosystem list | open &lt;type&gt; [Name=Value]... [--set &lt;container&gt;/&lt;endpoint&gt;=&lt;value&gt;]... [--watch &lt;seconds&gt;]
	/// | net2-history &lt;from&gt; &lt;to&gt; [Name=Value]...: the IO engine's connection types, one
	/// connection opened as the engine does, and a Net2 site's event history.
	/// </summary>
	static class IOSystemCommand
	{
		internal static int Run(string[] args)
		{
			switch (args.Length > 0 ? args[0] : "")
			{
				case "list":
					foreach (ConnectionInfo info in new ConnectionInfoProvider())
					{
						Program.Out(string.Format("{0}: {1} ({2})", info.Key, info.Name, info.Description));
						foreach (ParameterInfo p in info.Parameters)
							Program.Out(string.Format("    {0} {1} default \"{2}\" {3}", p.Name, p.Type, p.DefaultValue, p.Flags));
					}
					return 0;
				case "open":
					return Open(args.Skip(1).ToList());
				case "net2-history":
					return History(args.Skip(1).ToList());
				default:
					Program.Out("usage: iosystem list | open <type> [Name=Value]... [--set <container>/<endpoint>=<value>]... [--watch <seconds>]");
					Program.Out("       | net2-history <from> <to> [Address=..] Username=.. Password=..");
					return 2;
			}
		}

		/// <summary>The Name=Value arguments over the connection type's defaults.</summary>
		static Dictionary<string, string> Parameters(ConnectionInfo info, IList<string> args)
		{
			// Starts from the defaults keyed by parameter name; ToDictionary throws
			// ArgumentException if two parameters share a name.
			Dictionary<string, string> parameters = info.Parameters.ToDictionary(p => p.Name, p => p.DefaultValue);
			for (int i = 0; i < args.Count; i++)
			{
				// Skips an option and its value, so ["x=1", "--set", "c/e=2"] yields only x=1 and
				// does not turn the --set value into a parameter.
				if (args[i].StartsWith("--"))
					i++;
				else if (args[i].Contains("="))
					parameters[args[i].Substring(0, args[i].IndexOf('='))] = args[i].Substring(args[i].IndexOf('=') + 1);
			}
			return parameters;
		}

		static int Open(List<string> args)
		{
			// The Count guard makes a missing type name fall through to the unknown-type message
			// instead of throwing.
			ConnectionInfo info = new ConnectionInfoProvider().FirstOrDefault(c => args.Count > 0 && c.Key == args[0]);
			if (info == null)
			{
				Program.Out("Unknown connection type; see iosystem list.");
				return 2;
			}
			// The whole dictionary is passed as the single constructor argument of the type's
			// connection class.
			ConnectionBase connection = (ConnectionBase)Activator.CreateInstance(info.ConnectionType, Parameters(info, args.Skip(1).ToList()));
			connection.StatusChanged += (c, status, message) => Program.Out("status " + status + (string.IsNullOrEmpty(message) ? "" : ": " + message));
			connection.EventReceived += (c, e) => Program.Out(string.Format("event {0} {1:yyyy-MM-dd HH:mm:ss} {2} {3}: {4} [{5}] {6}", e.ID, e.Time, e.Priority, e.Title, e.Contents, e.EndpointPath, e.Person));
			connection.PollingInterval = 500;
			try
			{
				// A failed connection retries every 30 s; the first outcome is enough here.
				if (!WaitFor(() => connection.Status == ConnectionStatus.Connected || connection.Status == ConnectionStatus.Failed, 15000)
					|| connection.Status == ConnectionStatus.Failed)
					return 1;
				Program.Out("connected to " + connection.Name + ", capabilities " + connection.Capabilities + ", events " + connection.SourcesEvents);
				List(connection);

				// Takes the argument after each --set; the i > 0 guard keeps args[i - 1] in range.
				List<string> sets = args.Where((a, i) => i > 0 && args[i - 1] == "--set").ToList();
				foreach (string set in sets)
				{
					// The path ends at the first '='; the container ID is the part before the
					// first '/', the endpoint ID the rest.
					string path = set.Substring(0, set.IndexOf('=')), value = set.Substring(set.IndexOf('=') + 1);
					IEndpoint endpoint = connection.GetContainer(path.Substring(0, path.IndexOf('/'))).GetEndpoint(path.Substring(path.IndexOf('/') + 1));
					endpoint.Value = value;
					Program.Out(string.Format("set {0} = {1}", path, endpoint.Value));
				}
				// --watch is whole seconds, default 0; the event handlers keep printing during the
				// sleep.
				Thread.Sleep(int.Parse(Program.Option(args, "--watch", "0"), CultureInfo.InvariantCulture) * 1000);
				if (sets.Count > 0)
				{
					// Waits two polling intervals (1000 ms at 500) so a poll after the writes has
					// run before the values are listed again.
					Thread.Sleep(2 * connection.PollingInterval);
					List(connection);
				}
				return 0;
			}
			finally
			{
				connection.Close();
			}
		}

		/// <summary>Waits for the first poll to fill the values, then prints them.</summary>
		static void List(ConnectionBase connection)
		{
			// Gives up after 5 s and prints whatever values are present; the result of WaitFor is
			// ignored.
			WaitFor(() => connection.Containers.SelectMany(c => c.Endpoints).All(e => e.Value != null), 5000);
			foreach (IContainer container in connection.Containers)
			{
				Program.Out(string.Format("{0} {1}", container.ID, container.Name));
				foreach (IEndpoint e in container.Endpoints)
					Program.Out(string.Format("    {0}/{1} {2} = {3} ({4}{5}: {6})", container.ID, e.ID, e.Name, e.Value, e.ValueType, e.ReadOnly ? ", read-only" : "",
						string.Join(", ", (e.ValueList ?? Enumerable.Empty<ValueListItem>()).Select(v => v.Value + " " + v.Caption))));
			}
		}

		static int History(List<string> args)
		{
			if (args.Count < 2)
				return Run(new string[0]);
			// The first two arguments are the dates, so parameters start after them; First throws
			// if no "net2" type exists.
			Dictionary<string, string> parameters = Parameters(new ConnectionInfoProvider().First(c => c.Key == "net2"), args.Skip(2).ToList());
			dorraNo.IO.Net2.Net2 net2 = new dorraNo.IO.Net2.Net2(parameters["Address"], parameters["Username"], parameters["Password"]);
			try
			{
				foreach (dorraNo.IO.Net2.Event e in net2.GetEvents(DateTime.Parse(args[0], CultureInfo.InvariantCulture), DateTime.Parse(args[1], CultureInfo.InvariantCulture)))
					Program.Out(string.Format("{0} {1:yyyy-MM-dd HH:mm:ss} {2} [{3}] {4}", e.ID, e.Time, e.Description, e.ACU() == null ? "" : e.ACU().Name, e.Person));
				return 0;
			}
			finally
			{
				net2.Shutdown();
			}
		}

		static bool WaitFor(Func<bool> done, int milliseconds)
		{
			// The condition is checked before the deadline, so one already true returns at once;
			// otherwise it is polled every 50 ms.
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (!done())
			{
				if (DateTime.Now > end)
					return false;
				Thread.Sleep(50);
			}
			return true;
		}
	}
}
