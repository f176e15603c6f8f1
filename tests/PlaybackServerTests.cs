/*
 * Runs a real SessionHandler on its own thread, sending CommandPackets over the named pipe and
 * handing it viewers' sockets. It checks what comes back: plain and XML frame info, JPEG frames,
 * the timeline bitmap, and the multipart stream with its X-Frame headers. The constructor writes
 * six 64 × 48 JPEGs into a temporary feed folder for 2024-01-02, and Load points the session at
 * it. xUnit builds a new instance per case, so each case gets its own feed, pipe, handler and
 * listener, which Dispose closes and removes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Pipes;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using dorraNo.Console.Playback.Server;
using Xunit;

namespace dorraNo.Tests
{
	/// <summary>
	/// A playback session driven as the console drives it: the SessionHandler on its own thread,
	/// commands over the real pipe ICCWPB&lt;n&gt;, viewers' sockets handed over, on a classic day
	/// of six frames (12:00:00 twice, 12:00:01, 12:00:02, 12:00:03, 15:00:00).
	/// </summary>
	public class PlaybackServerTests : IDisposable
	{
		/// <summary>
		/// Each name is yyyyMMddHHmmss plus one digit that tells apart frames within the same
		/// second; characters 8 to 13 are the time of day sent as X-FrameTime.
		/// </summary>
		static readonly string[] Frames = { "202401021200001", "202401021200002", "202401021200011", "202401021200021", "202401021200031", "202401021500001" };
		readonly string feed = Path.Combine(Path.GetTempPath(), "playback-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// A random suffix keeps the pipe name ICCWPB&lt;n&gt; from meeting one left by another
		/// run.
		/// </summary>
		readonly int index = new Random().Next(100000, 999999);
		readonly NamedPipeServerStream pipe;
		readonly Thread handler;
		readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

		public PlaybackServerTests()
		{
			Directory.CreateDirectory(Path.Combine(feed, "20240102"));
			for (int i = 0; i < Frames.Length; i++)
				using (Bitmap frame = new Bitmap(64, 48))
				{
					using (Graphics g = Graphics.FromImage(frame))
						g.Clear(Color.FromArgb(40 * i, 80, 120));
					frame.Save(Path.Combine(feed, "20240102", Frames[i] + ".jpg"), System.Drawing.Imaging.ImageFormat.Jpeg);
				}
			// The pipe server must exist before the handler starts, since the handler connects to
			// ICCWPB<index>; WaitForConnection then blocks until it has.
			pipe = new NamedPipeServerStream("ICCWPB" + index, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
			handler = new Thread(new SessionHandler(index).Run);
			handler.Start();
			pipe.WaitForConnection();
			listener.Start();
		}

		public void Dispose()
		{
			// CloseSession is sent only if the case has not already ended the handler. The join is
			// bounded, so a hung handler cannot stall cleanup past five seconds.
			if (handler.IsAlive)
				Send(SessionCommand.CloseSession);
			handler.Join(5000);
			pipe.Dispose();
			listener.Stop();
			Directory.Delete(feed, true);
		}

		void Send(SessionCommand command, PlaybackAction action = PlaybackAction.None, int value = 0, string parameters = "", byte[] data = null)
		{
			new CommandPacket(command, action, value, parameters, data).Write(pipe);
		}

		void Load()
		{
			// Sends four CRLF-separated lines: the first as given, then the feed folder, the day
			// and the start time.
			Send(SessionCommand.LoadPlayback, data: Encoding.ASCII.GetBytes("auto\r\n" + feed + "\r\n2024-01-02\r\n00:00:00"));
		}

		/// <summary>A viewer connects; its accepted socket goes to the session with the command.</summary>
		Stream Request(SessionCommand command, PlaybackAction action = PlaybackAction.None, int value = 0, string parameters = "")
		{
			TcpClient viewer = new TcpClient();
			viewer.Connect((IPEndPoint)listener.LocalEndpoint);
			viewer.ReceiveTimeout = 10000;
			// Accepting here yields the server side of the connection, and DetachSocket turns it
			// into the bytes carried as the command's data. The viewer reads the reply from its
			// own end.
			Socket accepted = listener.AcceptSocket();
			Send(command, action, value, parameters, SessionServer.DetachSocket(accepted));
			return viewer.GetStream();
		}

		static string ReadLine(Stream stream)
		{
			StringBuilder line = new StringBuilder();
			int b;
			// Reads byte by byte up to LF and drops CR, so both CRLF and LF endings work; at end
			// of stream it returns what it has.
			while ((b = stream.ReadByte()) >= 0 && b != '\n')
				if (b != '\r') line.Append((char)b);
			return line.ToString();
		}

		/// <summary>Reads headers up to the empty line, then Content-Length bytes of body.</summary>
		static Dictionary<string, string> ReadPart(Stream stream, out byte[] body)
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();
			string line;
			while ((line = ReadLine(stream)) != "")
			{
				int colon = line.IndexOf(':');
				// A line without a colon, such as the HTTP status line, is stored whole under the
				// empty key: colon is -1, so Substring(0) keeps the entire line.
				headers[colon < 0 ? "" : line.Substring(0, colon)] = line.Substring(colon + 1).Trim();
			}
			// Without Content-Length the body is empty. Otherwise Read is called until all bytes
			// have arrived, since one Read may return fewer.
			body = new byte[headers.ContainsKey("Content-Length") ? int.Parse(headers["Content-Length"]) : 0];
			for (int read = 0; read < body.Length; )
				read += stream.Read(body, read, body.Length - read);
			return headers;
		}

		static string Reply(Stream stream, out byte[] body)
		{
			return ReadPart(stream, out body)[""];
		}

		string Info(bool xml)
		{
			byte[] body;
			Reply(Request(SessionCommand.Info, value: xml ? 1 : 0), out body);
			return Encoding.ASCII.GetString(body);
		}

		/// <summary>The next part of a stream (after the HTTP response head on the first call).</summary>
		static Dictionary<string, string> NextPart(Stream stream)
		{
			while (ReadLine(stream) != "--playbackframe") { }
			byte[] body;
			Dictionary<string, string> part = ReadPart(stream, out body);
			part["body"] = body.Length.ToString();
			return part;
		}

		[Fact]
		public void LoadsTheDayAndTellsTheFrameTime()
		{
			Load();
			Assert.Equal("2024-01-02T12:00:00", Info(false));
			Assert.Equal("<info><frame valid=\"true\"><time>2024-01-02T12:00:00</time></frame></info>", Info(true));
		}

		[Fact]
		public void InfoBeforeAnythingIsLoadedGetsTheErrorReply()
		{
			byte[] body;
			Assert.Equal("HTTP/1.0 503 Service Unavailable", Reply(Request(SessionCommand.Info), out body));
		}

		[Fact]
		public void SendsTheCurrentFrameResized()
		{
			Load();
			byte[] body;
			Stream reply = Request(SessionCommand.Image, parameters: "width=32&height=24");
			Dictionary<string, string> headers = ReadPart(reply, out body);
			Assert.Equal("image/jpeg", headers["Content-Type"]);
			using (Bitmap image = new Bitmap(new MemoryStream(body)))
				Assert.Equal(new Size(32, 24), image.Size);
		}

		[Fact]
		public void TheNativeImageIsTheStoredJpeg()
		{
			Load();
			byte[] body;
			ReadPart(Request(SessionCommand.Image, PlaybackAction.Native), out body);
			Assert.Equal(File.ReadAllBytes(Path.Combine(feed, "20240102", Frames[0] + ".jpg")), body);
		}

		[Fact]
		public void DrawsTheTimelineWithRecordedTimesAndTheCurrentFrame()
		{
			Load();
			byte[] body;
			// With 481 pixels the day spans 480 steps, 20 per hour: x = 240 is 12:00, 300 is
			// 15:00, and 100 is 05:00, when nothing was recorded.
			Dictionary<string, string> headers = ReadPart(Request(SessionCommand.Timeline, value: 0, parameters: "width=481&height=10"), out body);
			Assert.Equal("image/bmp", headers["Content-Type"]);
			using (Bitmap timeline = new Bitmap(new MemoryStream(body)))
			{
				Assert.Equal(new Size(481, 10), timeline.Size);
				Assert.Equal(Color.Red.ToArgb(), timeline.GetPixel(240, 5).ToArgb());       // 12:00, the current frame
				Assert.Equal(Color.LimeGreen.ToArgb(), timeline.GetPixel(300, 5).ToArgb()); // 15:00
				Assert.Equal(Color.DimGray.ToArgb(), timeline.GetPixel(100, 5).ToArgb());   // nothing recorded
			}
		}

		/// <summary>
		/// SeekTime counts seconds from midnight: 54000 = 15 × 3600 gives 15:00:00. SeekFrameNext 3
		/// from frame 0 lands on index 3 (12:00:02), and Stop with FrameIndex=4 places the session
		/// at index 4 (12:00:03).
		/// </summary>
		[Theory]
		[InlineData(PlaybackAction.SeekTime, 54000, "", "2024-01-02T15:00:00")]
		[InlineData(PlaybackAction.SeekFrameNext, 3, "", "2024-01-02T12:00:02")]
		[InlineData(PlaybackAction.SeekEndLast, 0, "", "2024-01-02T15:00:00")]
		[InlineData(PlaybackAction.Stop, 0, "FrameIndex=4", "2024-01-02T12:00:03")]
		public void ActionsMoveTheCurrentFrame(PlaybackAction action, int value, string parameters, string time)
		{
			Load();
			Send(SessionCommand.Action, action, value, parameters);
			Assert.Equal(time, Info(false));
		}

		[Fact]
		public void StepsPastTheLastFrameMakeTheFrameInvalid()
		{
			Load();
			Send(SessionCommand.Action, PlaybackAction.SeekEndLast);
			Send(SessionCommand.Action, PlaybackAction.SeekFrameNext);
			// One step past the last frame leaves no frame, shown as valid="false" with no time.
			Assert.Equal("<info><frame valid=\"false\" /></info>", Info(true));
		}

		[Fact]
		public void StreamPlaysForwardsToTheEndOfImages()
		{
			Load();
			Stream stream = Request(SessionCommand.StartStream, value: (int)StreamTypes.Jpeg);
			Assert.Equal("HTTP/1.0 200 OK", ReadLine(stream));
			// Before any play action the stream already sends the current frame, index 0.
			Assert.Equal("0", NextPart(stream)["X-FrameIndex"]);
			Send(SessionCommand.Action, PlaybackAction.PlayForwards);
			for (int frame = 1; frame < Frames.Length; frame++)
			{
				Dictionary<string, string> part = NextPart(stream);
				Assert.Equal("image/jpeg", part["Content-Type"]);
				Assert.Equal(frame.ToString(), part["X-FrameIndex"]);
				Assert.Equal(Frames[frame].Substring(8, 6), part["X-FrameTime"]);
			}
			Dictionary<string, string> end = NextPart(stream);
			Assert.Equal("AtEnd", end["X-FrameType"]);
			// The end-of-images part carries the frame control used when SetRelease has not been
			// sent; FrameControlFollowsSetRelease shows it replaced.
			Assert.Equal("618804", end["X-FrameControl"]);
		}

		/// <summary>
		/// Speeds 2 and 1 step by that many frames every 100 ms; 0 and -1 keep a step of 1 and slow
		/// the interval to 300 and 900 ms.
		/// </summary>
		[Theory]
		[InlineData(2, 2, 100)]
		[InlineData(1, 1, 100)]
		[InlineData(0, 1, 300)]
		[InlineData(-1, 1, 900)]
		public void SpeedSetsTheFrameStepAndInterval(int speed, int step, int interval)
		{
			Load();
			Send(SessionCommand.SetSpeed, value: speed);
			Stream stream = Request(SessionCommand.StartStream, value: (int)StreamTypes.Jpeg);
			NextPart(stream);
			Send(SessionCommand.Action, PlaybackAction.PlayForwards);
			Assert.Equal(step.ToString(), NextPart(stream)["X-FrameIndex"]);
			// The gap is timed between the first and second played frames; the range allows 10%
			// early and up to a second late.
			Stopwatch gap = Stopwatch.StartNew();
			Assert.Equal((2 * step).ToString(), NextPart(stream)["X-FrameIndex"]);
			Assert.InRange(gap.ElapsedMilliseconds, interval * 9 / 10, interval + 1000);
		}

		[Fact]
		public void FrameControlFollowsSetRelease()
		{
			Load();
			Send(SessionCommand.SetRelease, data: Encoding.ASCII.GetBytes("abc123"));
			Stream stream = Request(SessionCommand.StartStream, value: (int)StreamTypes.Jpeg);
			Assert.Equal("abc123", NextPart(stream)["X-FrameControl"]);
		}

		[Fact]
		public void CloseSessionEndsTheHandler()
		{
			Load();
			Send(SessionCommand.CloseSession);
			// CloseSession alone ends the handler thread, so Dispose skips sending it again.
			Assert.True(handler.Join(5000));
		}
	}
}
