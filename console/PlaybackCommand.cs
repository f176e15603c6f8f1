using System;
using System.Diagnostics;
using System.Globalization;
using System.IO.Pipes;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using dorraNo.Console.Playback.Server;

namespace dorraNo.Console
{
	/// <summary>
	/// playback &lt;feed history folder&gt; &lt;yyyy-MM-dd&gt; [--port P] [--seconds S]
	/// The console's side of a playback session: creates the pipe ICCWPB&lt;n&gt;, runs the session
	/// handler, loads the day and serves viewers over HTTP on 127.0.0.1 (/image, /timeline, /info,
	/// /stream, /action, /speed), handing each viewer's socket to the session. Under Mono a socket
	/// can be handed over only within one process, so the handler (the one PlaybackServer.exe &lt;n&gt;
	/// runs per session) runs here on its own thread. Ends after S seconds or on Ctrl+C, with
	/// CloseSession.
	/// </summary>
	static class PlaybackCommand
	{
		public static int Run(string[] args)
		{
			if (args.Length < 2)
			{
				Program.Out("usage: playback <feed history folder> <yyyy-MM-dd> [--port P] [--seconds S]");
				return 2;
			}
			DateTime date = DateTime.ParseExact(args[1], "yyyy-MM-dd", CultureInfo.InvariantCulture);
			int port = int.Parse(Program.Option(args, "--port", "8090"));
			int seconds = int.Parse(Program.Option(args, "--seconds", "0"));
			int index = Process.GetCurrentProcess().Id;

			using (NamedPipeServerStream pipe = new NamedPipeServerStream("ICCWPB" + index, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
			{
				Thread handler = new Thread(new SessionHandler(index).Run);
				handler.IsBackground = true;
				handler.Start();
				pipe.WaitForConnection();
				send(pipe, new CommandPacket(SessionCommand.LoadPlayback, PlaybackAction.None, 0, "",
					Encoding.ASCII.GetBytes("auto\r\n" + args[0] + "\r\n" + date.ToString("yyyy-MM-dd") + "\r\n00:00:00")));

				TcpListener listener = new TcpListener(IPAddress.Loopback, port);
				listener.Start();
				Program.Out("Session ICCWPB" + index + ": " + args[0] + " " + args[1] + " on http://127.0.0.1:" + port + "/");
				Thread viewers = new Thread(() => serve(listener, pipe));
				viewers.IsBackground = true;
				viewers.Start();

				ManualResetEvent stop = new ManualResetEvent(false);
				System.Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
				stop.WaitOne(seconds > 0 ? seconds * 1000 : Timeout.Infinite);
				listener.Stop();
				send(pipe, new CommandPacket(SessionCommand.CloseSession, PlaybackAction.None, 0, "", null));
				handler.Join(5000);
				Program.Out("Session closed");
			}
			return 0;
		}

		private static void send(NamedPipeServerStream pipe, CommandPacket packet)
		{
			lock (pipe)
				packet.Write(pipe);
		}

		/// <summary>
		/// Turns each viewer's request into the matching command; the socket goes with the command
		/// that replies on it, the others get 204 (or 404) here.
		/// </summary>
		private static void serve(TcpListener listener, NamedPipeServerStream pipe)
		{
			while (true)
			{
				Socket viewer;
				try
				{
					viewer = listener.AcceptSocket();
				}
				catch (Exception)
				{
					return;
				}
				string[] target = readRequest(viewer).Split(' ')[1].Split(new char[] { '?' }, 2);
				string query = (target.Length > 1 ? target[1] : "");
				HTTPParameters parameters = new HTTPParameters(query);
				CommandPacket packet = null;
				switch (target[0])
				{
					case "/image":
						packet = new CommandPacket(SessionCommand.Image, parameters.Exists("native") ? PlaybackAction.Native : PlaybackAction.None, 0, query, null);
						break;
					case "/timeline":
						packet = new CommandPacket(SessionCommand.Timeline, PlaybackAction.None, Array.IndexOf(new string[] { "bmp", "gif", "jpeg" }, parameters.Value("format", "gif")), query, null);
						break;
					case "/info":
						packet = new CommandPacket(SessionCommand.Info, PlaybackAction.None, parameters.Exists("xml") ? 1 : 0, query, null);
						break;
					case "/stream":
						packet = new CommandPacket(SessionCommand.StartStream, PlaybackAction.None, (int)StreamTypes.Jpeg, query, null);
						break;
					case "/action":
						send(pipe, new CommandPacket(SessionCommand.Action, (PlaybackAction)Enum.Parse(typeof(PlaybackAction), parameters.Value("do", "None"), true), int.Parse(parameters.Value("value", "0")), query, null));
						break;
					case "/speed":
						send(pipe, new CommandPacket(SessionCommand.SetSpeed, PlaybackAction.None, int.Parse(parameters.Value("value", "1")), query, null));
						break;
				}
				if (packet == null)
				{
					viewer.Send(Encoding.ASCII.GetBytes(target[0] == "/action" || target[0] == "/speed" ? "HTTP/1.0 204 No Content\r\n\r\n" : "HTTP/1.0 404 Not Found\r\n\r\n"));
					viewer.Close();
					continue;
				}
				packet.Data = SessionServer.DetachSocket(viewer);
				send(pipe, packet);
			}
		}

		/// <summary>
		/// Reads the request line and headers (up to the empty line) and returns the request line.
		/// </summary>
		private static string readRequest(Socket viewer)
		{
			StringBuilder request = new StringBuilder();
			byte[] buffer = new byte[1];
			while (!request.ToString().EndsWith("\r\n\r\n") && viewer.Receive(buffer) == 1)
				request.Append((char)buffer[0]);
			return request.ToString().Split('\r')[0];
		}
	}
}
