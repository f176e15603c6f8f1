using System;
using System.Linq;

namespace stubs
{
	/// <summary>
	/// Starts one of the stand-in peers (devices and servers) on 127.0.0.1 so a job can be tried
	/// here: stubs.exe &lt;peer&gt; [arguments]. README lists them.
	/// </summary>
	static class Program
	{
		static int Main(string[] args)
		{
			string[] rest = args.Skip(1).ToArray();
			switch (args.Length > 0 ? args[0] : "")
			{
				case "smtp":
					return RunForever(new SmtpPeer(Port(rest, 2525)), "SMTP server on 127.0.0.1:" + Port(rest, 2525));
				case "ftp":
					return RunForever(new FtpPeer(Port(rest, 2121), rest[1], rest[2], rest[3]), "FTP server on 127.0.0.1:" + Port(rest, 2121) + " serving " + rest[1]);
				case "sms-gateway":
					return RunForever(new SmsGatewayPeer(Port(rest, 8025)), "SMS gateway proxy on 127.0.0.1:" + Port(rest, 8025));
				case "history":
					foreach (string file in HistoryRecorder.Record(rest[0], DateTime.Now, rest.Length > 1 ? int.Parse(rest[1]) : 10))
						Console.WriteLine(file);
					return 0;
				case "remoteconsole":
					RemoteConsolePeer console = new RemoteConsolePeer(rest.Length > 0 ? int.Parse(rest[0]) : 8090, rest.Length > 1 ? rest[1] : null);
					return RunForever(console, "Remote console stand-in at " + console.Url + " (id " + console.Data.DocumentElement.GetAttribute("sourceid") + ")");
				case "wifilink":
					return RunForever(new WifiLinkHub(), "WiFiLink hub on 127.0.0.1:9760 (rooms 1-8)");
				case "chargecontroller":
					int port = rest.Length > 0 ? int.Parse(rest[0]) : 502;
					return RunForever(new ChargeControllerPeer(port), "Modbus TCP charge controller on 127.0.0.1:" + port);
				case "onvif-camera":
					OnvifCameraPeer camera = new OnvifCameraPeer(rest.ElementAtOrDefault(0) ?? "Camera", rest.ElementAtOrDefault(1) ?? "X100", int.Parse(rest.ElementAtOrDefault(2) ?? "8080"));
					return RunForever(camera, "ONVIF camera " + camera.Uuid + " answers Probes on 127.0.0.1:" + OnvifCameraPeer.DiscoveryPort + ", device service " + camera.DeviceServiceUrl);
				case "tplink-plug":
					TPLinkPlugPeer plug = new TPLinkPlugPeer(rest.ElementAtOrDefault(0) ?? "Plug", rest.ElementAtOrDefault(1) ?? "HS100");
					return RunForever(plug, "TP-Link plug " + plug.Name + " (" + plug.Model + ") answers on UDP 127.0.0.1:" + TPLinkPlugPeer.Port);
				default:
					Console.WriteLine("usage: stubs.exe <peer> [arguments]   (README.md lists the peers)");
					return 2;
			}
		}

		/// <summary>The port given as the first argument, or the default.</summary>
		static int Port(string[] args, int defaultPort)
		{
			return args.Length > 0 ? int.Parse(args[0]) : defaultPort;
		}

		/// <summary>Keeps a started peer running until the process is stopped (Ctrl+C or kill).</summary>
		internal static int RunForever(object peer, string banner)
		{
			Console.WriteLine(banner);
			System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
			GC.KeepAlive(peer);
			return 0;
		}
	}
}
