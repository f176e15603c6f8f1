// Stands in for a LightwaveRF WiFiLink hub: listens for the link's UDP commands
// ("N,!R1D2F1|message") on 127.0.0.1, keeps the state each device was last switched or dimmed
// to, and answers each message index once: "N,OK", "N,ERR,<code>,"<text>"" for a room it does
// not know, and "N,?W=<power>,<max>,<today>,<yesterday>" for the meter query "@?W".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace stubs
{
	public class WifiLinkHub : IDisposable
	{
		private UdpClient udp;
		private Thread thread;
		private int rooms;
		private Dictionary<string, string> states = new Dictionary<string, string>();
		private string lastIndex;
		private DateTime lastIndexTime;

		/// <summary>The meter's instant power (kW), today's maximum (kW), today's and yesterday's energy (kWh).</summary>
		public float[] Meter = { 0.352f, 2.1f, 4.75f, 6.3f };

		/// <summary>A hub with rooms 1..<paramref name="rooms"/> listening on 127.0.0.1:<paramref name="port"/>.</summary>
		public WifiLinkHub(int port = 9760, int rooms = 8)
		{
			this.rooms = rooms;
			udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
			thread = new Thread(Run) { IsBackground = true };
			thread.Start();
		}

		/// <summary>The last function a device (e.g. "R1D2") was sent ("F1", "F0", "FdP16"), or null.</summary>
		public string State(string device)
		{
			lock (states)
			{
				string state;
				return states.TryGetValue(device, out state) ? state : null;
			}
		}

		private void Run()
		{
			try
			{
				while (true)
				{
					IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
					string message = Encoding.ASCII.GetString(udp.Receive(ref sender)).TrimEnd('\r', '\n');
					int comma = message.IndexOf(',');
					if (comma < 0) continue;
					string index = message.Substring(0, comma);
					// The link sends each message several times; repeats of one index are dropped.
					if (index == lastIndex && DateTime.UtcNow.Subtract(lastIndexTime).TotalSeconds < 2) continue;
					lastIndex = index;
					lastIndexTime = DateTime.UtcNow;
					string command = message.Substring(comma + 1).Split('|')[0];
					byte[] reply = Encoding.ASCII.GetBytes(index + "," + Answer(command) + "\r\n");
					udp.Send(reply, reply.Length, sender);
				}
			}
			catch (ObjectDisposedException) { }
			catch (SocketException) { }
		}

		private string Answer(string command)
		{
			if (command == "@?W")
				return String.Format(CultureInfo.InvariantCulture, "?W={0:0.000},{1:0.000},{2:0.0},{3:0.0}", Meter[0], Meter[1], Meter[2], Meter[3]);

			Match match = Regex.Match(command, @"^!R(\d+)(D\d+)?(F.*)$");
			if (!match.Success) return "ERR,1,\"Unknown command\"";
			int room = int.Parse(match.Groups[1].Value);
			if (room < 1 || room > rooms) return "ERR,2,\"Unknown room\"";

			string device = "R" + room + match.Groups[2].Value;
			lock (states) states[device] = match.Groups[3].Value;
			Console.WriteLine("{0} {1}", device, match.Groups[3].Value);
			return "OK";
		}

		public void Dispose()
		{
			udp.Close();
		}
	}
}
