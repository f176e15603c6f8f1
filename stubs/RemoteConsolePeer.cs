// Stands in for a remote console, another copy of the console program (not in the source), as
// iDomain (005) talks to it over HTTP: /idomain/ping, /io/sensors.xml, /io/setsensor.htm,
// /feedlist.xml and /admin/action.cgi. Its state (id, running/paused, alerting, login, sensors,
// feeds) is loaded from RemoteConsolePeer.xml and kept in memory.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace stubs
{
	public class RemoteConsolePeer : IDisposable
	{
		/// <summary>The console's state: the data file's document, changed by the requests.</summary>
		public readonly XmlDocument Data = new XmlDocument();
		public readonly int Port;
		readonly HttpListener listener = new HttpListener();
		Timer disarmTimer;

		public RemoteConsolePeer(int port = 0, string dataFile = null)
		{
			Data.Load(dataFile ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RemoteConsolePeer.xml"));
			if (port == 0)
				port = LoopbackServer.FreePort();
			Port = port;
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public string Url
		{
			get { return "http://127.0.0.1:" + Port + "/"; }
		}

		XmlElement Console
		{
			get { return Data.DocumentElement; }
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					lock (Data)
						Answer(context.Request, context.Response);
				}
				catch (Exception ex)
				{
					Reply(context.Response, 500, ex.Message);
				}
			}
		}

		void Answer(HttpListenerRequest request, HttpListenerResponse response)
		{
			string path = request.Url.AbsolutePath;
			System.Console.WriteLine("{0} {1}", request.HttpMethod, request.Url.PathAndQuery);
			if (path == "/idomain/ping")
			{
				// A console with monitoring turned off does not answer pings.
				if (Console.GetAttribute("monitor") == "false")
				{
					Reply(response, 404, "Not found");
					return;
				}
				XmlDocument reply = new XmlDocument();
				XmlElement root = reply.CreateElement("idomain");
				root.SetAttribute("sourceid", Console.GetAttribute("sourceid"));
				XmlElement status = (XmlElement)root.AppendChild(reply.CreateElement("status"));
				status.AppendChild(reply.CreateElement("state")).InnerText = Console.GetAttribute("state");
				status.AppendChild(reply.CreateElement("alerts")).InnerText = Console.GetAttribute("alerts");
				reply.AppendChild(root);
				Reply(response, 200, reply.OuterXml);
				return;
			}
			if (path != "/io/sensors.xml" && path != "/io/setsensor.htm" && path != "/feedlist.xml" && path != "/admin/action.cgi")
			{
				Reply(response, 404, "Not found");
				return;
			}
			if (!Authorised(request))
			{
				response.AddHeader("WWW-Authenticate", "Basic realm=\"console\"");
				Reply(response, 401, "Unauthorized");
				return;
			}
			XmlNamespaceManager ns = new XmlNamespaceManager(Data.NameTable);
			ns.AddNamespace("io", "urn:console:io");
			ns.AddNamespace("f", "urn:console:feeds");
			if (path == "/io/sensors.xml")
				Reply(response, 200, Console.SelectSingleNode("io:sensors", ns).OuterXml);
			else if (path == "/io/setsensor.htm")
			{
				XmlElement sensor = (XmlElement)Console.SelectSingleNode("io:sensors/io:sensor[io:id='" + request.QueryString["sensor"]?.Replace("'", "") + "']", ns);
				if (sensor == null)
				{
					Reply(response, 404, "No such sensor");
					return;
				}
				if (sensor.SelectSingleNode("io:output", ns).InnerText != "True")
				{
					Reply(response, 403, "Sensor is an input");
					return;
				}
				XmlNodeList values = sensor.SelectNodes("io:values/io:value", ns);
				string value = request.QueryString["value"];
				if (value == null)
				{
					// A toggle steps to the next of the sensor's values (0/1 when it lists none).
					string current = sensor.SelectSingleNode("io:nativevalue", ns).InnerText;
					value = current == "0" ? "1" : "0";
					for (int i = 0; i < values.Count; i++)
						if (((XmlElement)values[i]).GetAttribute("value") == current)
							value = ((XmlElement)values[(i + 1) % values.Count]).GetAttribute("value");
				}
				string display = value;
				foreach (XmlElement item in values)
					if (item.GetAttribute("value") == value)
						display = item.InnerText;
				sensor.SelectSingleNode("io:nativevalue", ns).InnerText = value;
				sensor.SelectSingleNode("io:value", ns).InnerText = display;
				Reply(response, 200, "OK");
			}
			else if (path == "/feedlist.xml")
			{
				// Stopped feeds are listed only when asked for with showstopped.
				XmlElement feeds = (XmlElement)Console.SelectSingleNode("f:feeds", ns).CloneNode(true);
				if (request.Url.Query.IndexOf("showstopped", StringComparison.Ordinal) < 0)
					foreach (XmlNode stopped in feeds.SelectNodes("f:feed[@stopped='true']", ns))
						feeds.RemoveChild(stopped);
				Reply(response, 200, feeds.OuterXml);
			}
			else
			{
				string action = request.QueryString["action"];
				if (action != "arm" && action != "disarm")
				{
					Reply(response, 400, "Unknown action");
					return;
				}
				Console.SetAttribute("alerts", action == "arm" ? "armed" : "disarmed");
				if (disarmTimer != null)
					disarmTimer.Dispose();
				disarmTimer = null;
				// An arm with a delay (ms) disarms again when the delay is over.
				int delay;
				if (action == "arm" && int.TryParse(request.QueryString["delay"], out delay) && delay > 0)
					disarmTimer = new Timer(state => { lock (Data) Console.SetAttribute("alerts", "disarmed"); }, null, delay, Timeout.Infinite);
				Reply(response, 200, "OK");
			}
		}

		/// <summary>With a user in the data, the IO, feed and action pages need Basic credentials.</summary>
		bool Authorised(HttpListenerRequest request)
		{
			string user = Console.GetAttribute("user");
			if (user.Length == 0)
				return true;
			string expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + Console.GetAttribute("password")));
			return request.Headers["Authorization"] == expected;
		}

		static void Reply(HttpListenerResponse response, int status, string body)
		{
			try
			{
				byte[] bytes = Encoding.UTF8.GetBytes(body);
				response.StatusCode = status;
				response.ContentType = body.StartsWith("<") ? "text/xml; charset=utf-8" : "text/plain";
				response.ContentLength64 = bytes.Length;
				response.OutputStream.Write(bytes, 0, bytes.Length);
				response.Close();
			}
			catch (Exception)
			{
			}
		}

		public void Dispose()
		{
			listener.Close();
			if (disarmTimer != null)
				disarmTimer.Dispose();
		}
	}
}
