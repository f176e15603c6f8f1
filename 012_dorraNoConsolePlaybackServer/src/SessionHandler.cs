using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using dorraNo.Utils;
using dorraNo.Utils.Communication;

namespace dorraNo.Console.Playback.Server
{
	public class SessionHandler
	{
		private int sessionIndex;
		private byte[] readBuffer = new byte[0];
		private NamedPipe pipe;
		private BinaryWriter pipeWriter;
		private SessionServer server;
		private bool shutdown;
		private Queue<CommandPacket> commandQueue = new Queue<CommandPacket>();
		private AutoResetEvent commandEvent = new AutoResetEvent(false);

		private Playback playback;
		private bool loading;
		private StreamTypes streamTypesSupported = StreamTypes.Jpeg | StreamTypes.iPeg;
		private StreamTypes streamType = StreamTypes.iPeg;
		private Size streamEncoderSize = Size.Empty;
		private int streamSocketID;
		private IC_BLOCKDETECTLib.BlockDetect streamEncoder;
		private bool streamEncoderReset;
		private bool streamEncoderResetQuality;
		private int streamWidth;
		private int streamHeight;
		private byte quality = 25;
		private bool streamSendImage;
		private bool streamSendKeepAlive;
		private WaitableTimer frameTimer;
		private bool frameReleased;
		private WaitableTimer keepAliveTimer;
		private bool keepAliveReleased;
		private string streamReleaseKey = "618804";
		private bool playing;
		private PlaybackDirection playingDirection;
		private bool pastFirst;
		private bool pastLast;
		private int speedValue = 1;
		private uint frameInterval = 100;
		private int skipCount;
		private bool realTimeSpeed;
		private float realTimeMultiplier = 1;
		private byte metadataMarker = 0xE0;

		public SessionHandler(int sessionIndex)
		{
			this.sessionIndex = sessionIndex;
		}

		public void Run()
		{
			try
			{
				try
				{
					this.pipe = new NamedPipeClient("ICCWPB" + this.sessionIndex.ToString());
				}
				catch (Exception)
				{
					System.Console.WriteLine("Unable to connect to the pipe");
					return;
				}
				this.pipeWriter = new BinaryWriter(this.pipe);
				this.server = new SessionServer();
				this.frameTimer = new WaitableTimer(EventResetMode.AutoReset);
				this.keepAliveTimer = new WaitableTimer(EventResetMode.AutoReset);

				this.commandReadStart();

				while (!this.shutdown)
				{
					int waitIndex = WaitHandle.WaitAny(new WaitHandle[]
					{
						this.commandEvent, this.frameTimer, this.keepAliveTimer
					}, 1000);
					this.frameReleased = (waitIndex == 1);
					this.keepAliveReleased = (waitIndex == 2);
					if (waitIndex == WaitHandle.WaitTimeout)
						continue;
					if (waitIndex == 0)
					{
						this.processCommands();
						if (this.playback != null && this.streamSocketID != 0 && (this.loading || this.streamSendImage || this.streamSendKeepAlive))
						{
							// there is a streaming socket (and the stream queue is ready)..
							this.checkSendStreamImage();
						}
					}
					else
					{
						// Not a command request, so it must be a request for the stream (if any)
						if (this.playback != null && this.streamSocketID != 0)
						{
							this.checkSendStreamImage();
						}
					}
				}
			}
			finally
			{
				if (this.pipe != null) this.pipe.Dispose();

			}
		}

		private void commandReadStart()
		{
			// We have finished sending the reply to a command, so
			// we can reset the padding for the read buffer..
			if (this.readBuffer.Length == 0)
			{
				this.readBuffer = new byte[Marshal.SizeOf(typeof(CommandPacketHeader))];
				this.pipe.BeginRead(this.readBuffer, 0, this.readBuffer.Length, new AsyncCallback(commandReadReply), null);
			}
		}

		/// <summary>
		/// Command read method
		/// </summary>
		/// <param name="ar"></param>
		private void commandReadReply(IAsyncResult ar)
		{
			CommandPacket newPacket = new CommandPacket();
			try
			{
				int readActual = this.pipe.EndRead(ar);
				if (readActual == 0)
				{
					// The read from the named pipe failed, so we assume
					// that the console application has closed..
					this.shutdown = true;
					return;
				}
                
				// The header packet only is a CommandPacketHeader
				GCHandle pinnedBuffer = GCHandle.Alloc(this.readBuffer, GCHandleType.Pinned);
				newPacket.Header = (CommandPacketHeader)Marshal.PtrToStructure(pinnedBuffer.AddrOfPinnedObject(), typeof(CommandPacketHeader));
				pinnedBuffer.Free();
                
				if (newPacket.Header.Paramlength > 0)
				{
					byte[] parameters = new byte[newPacket.Header.Paramlength];
					this.pipe.Read(parameters, 0, newPacket.Header.Paramlength);

					newPacket.Parameters = new UnicodeEncoding().GetString(parameters);
				}
				else
				{
					newPacket.Parameters = String.Empty;
				}
				newPacket.Data = new byte[newPacket.Header.DataLength];
				if (newPacket.Header.DataLength > 0)
				{
					this.pipe.Read(newPacket.Data, 0, newPacket.Header.DataLength);
				}
				this.commandQueue.Enqueue(newPacket);
				this.commandEvent.Set();
			}
			catch (IOException)
			{
				// We have lost contact with the host..
				this.shutdown = true;
				return;
			}
			if (newPacket.Header.Command == SessionCommand.CloseSession)
				return;
			
			// We want a new packet (and cannot send any data until the image/reply is sent)
			this.readBuffer = new byte[0];
			this.commandReadStart();
		}

		/// <summary>
		/// Work off the current command queue
		/// </summary>
		private void processCommands()
		{

			while (this.commandQueue.Count > 0)
			{
				this.processCommand(this.commandQueue.Dequeue());
			}
		}

		/// <summary>
		/// Process a command from the client (console application)
		/// </summary>
		/// <param name="packet">Command packet (contains header and data)</param>
		private void processCommand(CommandPacket packet)
		{
			// Get the packet header from the packet
			CommandPacketHeader header = packet.Header;
			byte[] packetData = packet.Data;

			switch (header.Command)
			{
			case SessionCommand.None:
				// No command to process - return to reading the next command..
				return;
			case SessionCommand.LoadPlayback:
				this.LoadPlayback(packetData);
				return;
			case SessionCommand.Action:
				// There must be a Playback object to process the other commands..
				if (this.playback == null)
					break;
				this.ProcessAction(header.Action, header.Value, packet.Parameters);
				return; // We do not expect a reply!
			case SessionCommand.Image:
				// There need not be a Playback object to retrieve the raw image..
				if (this.playback != null)
				{
					// If sent then process a new action (e.g. seek to a given frame index)..
					this.ProcessAction(header.Action, header.Value, packet.Parameters);
				}
				int imageSocketID = this.server.AttachSocket(packetData);
				this.SendSingleImage(imageSocketID, header.Action == PlaybackAction.Native, packet.Parameters);
				return;
			case SessionCommand.Timeline:
				// Create the session socket - the session server then processes it..
				int timelineSocketID = this.server.AttachSocket(packetData);
				if (this.playback == null)
				{
					this.server.SendSocketError(timelineSocketID);
				}
				else
				{
					this.SendTimeline(timelineSocketID, header.Value, packet.Parameters);
				}
				return;
			case SessionCommand.Info:
				// Create the session socket - the session server then processes it..
				int infoSocketID = this.server.AttachSocket(packetData);
				if (this.playback == null)
				{
					this.server.SendSocketError(infoSocketID);
				}
				else
				{
					this.SendImageInfo(infoSocketID, header.Value);
				}
				return;
			case SessionCommand.SetRelease:
				streamReleaseKey = new ASCIIEncoding().GetString(packetData);
				return;
			case SessionCommand.SetSpeed:
				this.SetSpeed(header.Value);
				this.streamSendImage = true;
				return;
			case SessionCommand.SetQuality:
				this.quality = (byte)header.Value;
				this.streamEncoderResetQuality = true;
				this.streamSendImage = true;
				return;
			case SessionCommand.StartStream:
				// Create an iPEG encoder and the session streaming..
				this.streamSocketID = this.server.AttachSocket(packetData);
				this.server.StartStream(this.streamSocketID);
				this.streamTypesSupported = (StreamTypes)packet.Header.Value;
				this.streamEncoder = new IC_BLOCKDETECTLib.BlockDetectClass();
				this.streamEncoderReset = true;
				HTTPParameters parameters = new HTTPParameters(packet.Parameters);
				this.streamWidth = int.Parse(parameters.Value("width", "0"));
				this.streamHeight = int.Parse(parameters.Value("height", "0"));
				this.DetermineStreamType();
				this.streamSendImage = true;
				return;
			case SessionCommand.EndStream:
				this.streamSocketID = 0;
				this.playing = false;
				return;
			case SessionCommand.CloseSession:
				this.shutdown = true;
				return;
			}
		}

		private SessionCommand MakeReply(SessionCommand command, bool success)
		{
			return (SessionCommand)(((uint)command) & (success ? 0x1000u : 0x2000u));
		}

		private void LoadPlayback(byte[] data)
		{
			string packetData = new ASCIIEncoding().GetString(data);
			string[] parameters = packetData.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);
			this.LoadPlayback(parameters[0], parameters[1], DateTime.Parse(parameters[2]), TimeSpan.Parse(parameters[3]));
		}

		private void LoadPlayback(string playbackType, string folder, DateTime date)
		{
			this.LoadPlayback(playbackType, folder, date, TimeSpan.Zero);
		}

		private void LoadPlayback(string playbackType, string folder, DateTime date, TimeSpan time)
		{
			this.loading = true;
			{
				this.checkSendStreamImage();
			}
			if (playbackType == String.Empty || playbackType == "auto")
			{
				this.playback = Playback.GetPlaybackObject(folder);
				if (this.playback is ImgSource)
				{
					this.playback.PreviewWindow = IntPtr.Zero;
				}
			}
			else if (playbackType == "classic")
			{
				this.playback = new Classic(folder);
			}
			else
			{
				this.playback = new ImgSource(playbackType, folder);
				this.playback.PreviewWindow = IntPtr.Zero;
			}
			this.playback.Load(date);
			this.loading = false;
			this.pastFirst = false;
			this.pastLast = false;
			if (time != TimeSpan.Zero)
				this.playback.Time = time;
			this.DetermineStreamType();
			this.SetSpeed(this.speedValue);
			this.streamSendImage = true;
		}

		private void ProcessAction(PlaybackAction action, int value, string parameterString)
		{
			switch (action)
			{
			case PlaybackAction.None:
			case PlaybackAction.Native:
				if (action == PlaybackAction.Native) this.streamEncoderReset = true;
				this.streamSendImage = true;
				return;
			case PlaybackAction.SeekFrameNext:
			case PlaybackAction.SeekFramePrevious:
				PlaybackDirection direction = (action == PlaybackAction.SeekFrameNext ? PlaybackDirection.Forwards : PlaybackDirection.Backwards);
				if (direction == PlaybackDirection.Forwards && this.pastFirst)
				{
					// We were at the start of the recording, but have now moved off it
					this.pastFirst = false;
				}
				else if (direction == PlaybackDirection.Backwards && this.pastLast)
				{
					// We were at the end of the recording, but have now moved off it
					this.pastLast = false;
				}
				else if (this.playback.IsAtEnd(direction))
				{
					if (direction == PlaybackDirection.Forwards)
						this.pastLast = true;
					else
						this.pastFirst = true;
				}
				else if (value!=0)
				{
					this.playback.Seek(direction, (uint)value);
				}
				else if (this.skipCount >= 0)
				{
					this.playback.Seek(direction, (uint)(1 + this.skipCount));
				}
				else
				{
					this.playback.Seek(direction, true, (uint)Math.Abs(this.skipCount));
				}
				this.streamSendImage = true;
				return;
			case PlaybackAction.SeekEndFirst:
			case PlaybackAction.SeekEndLast:
				this.playback.SeekEnd(
					action == PlaybackAction.SeekEndFirst ? PlaybackDirection.Backwards : PlaybackDirection.Forwards);
				this.pastFirst = false;
				this.pastLast = false;
				this.streamEncoderReset = true;
				this.streamSendImage = true;
				return;

			case PlaybackAction.SeekTime:
				this.playback.Time = new TimeSpan(0, 0, value);
				this.pastFirst = false;
				this.pastLast = false;
				this.streamEncoderReset = true;
				this.streamSendImage = true;
				return;

			case PlaybackAction.PlayForwards:
			case PlaybackAction.PlayBackwards:
				this.playingDirection = (action == PlaybackAction.PlayForwards ? PlaybackDirection.Forwards : PlaybackDirection.Backwards);
				this.playing = true;
				this.frameTimer.Change(10, Timeout.Infinite);
				return;
			case PlaybackAction.Stop:
				// We want to see only the frame that we stopped on..
				this.playing = false;
				HTTPParameters parameters = new HTTPParameters(parameterString);
				if (parameters.Exists("FrameIndex"))
				{
					try
					{
						int frameIndex = int.Parse(parameters.Value("FrameIndex"));
						this.playback.Seek(frameIndex);
					}
					catch
					{
					}
				}

				this.streamSendKeepAlive = true;
				return;
			}
		}

		private void DetermineStreamType()
		{
			if ((this.streamTypesSupported & StreamTypes.H264) != 0 && this.playback != null &&    // The client application supports H.264
				(this.playback.Capabilities & ImageSourceCapabilities.HistoryProtocol) != 0)  // The Image source support it..
			{
				this.streamType = StreamTypes.H264;
			}
			else if ((this.streamTypesSupported & StreamTypes.iPeg) != 0)
			{
				this.streamType = StreamTypes.iPeg;
			}
			else if ((this.streamTypesSupported & StreamTypes.Jpeg) != 0)
			{
				this.streamType = StreamTypes.Jpeg;
			}
		}

		/// <summary>
		/// Set the frame interval (in ms)
		/// </summary>
		/// <param name="speed"></param>
		private void SetSpeed(int speed)
		{
			if (speed < -4 || speed > 8)
				throw new ArgumentOutOfRangeException("speed", "The speed must be -4 to +8 inclusive");

			// Real time play must be up to 25 frames per sec (40 ms)
			uint interval = 100;
			int skipCount = 0;
			bool realtime = false;
			float realTimeMultiplier = 1;

			if (this.streamType == StreamTypes.H264)
			{
				// The console application can play a real-time feed (H.264) at full speed (40 ms)
				// We either send every frame at 40 ms or skip frames.
				skipCount = 0;
				switch (speed)
				{
				case 8:
				case 7:
				case 6:
				case 5:
				case 4:
					interval = 40;
					skipCount = -(1 << (speed - 4));
					break;
				case 3:
				case 2:
				case 1:
					realTimeMultiplier = 1.0F / (1 << (speed));
					interval = (uint)(40 * realTimeMultiplier);
					realtime = true;
					break;
				case 0:
					interval = 40;
					realtime = true;
					break;
				case -4:
				case -3:
				case -2:
				case -1:
					realTimeMultiplier = 1 << -(speed);
					interval = (uint)(40 * realTimeMultiplier);
					realtime = true;
					break;
				}
			}
			else if (this.playback != null && (this.playback.Capabilities & ImageSourceCapabilities.RealTimeFeed) == 0)
			{
				// The console application cannot play a real-time feed - only frame by frame..

				switch (speed)
				{
				case 8:
				case 7:
				case 6:
				case 5:
				case 4:
				case 3:
				case 2:
					interval = 100;
					skipCount = 1; //++ 5 to 9 frames per second, so every frame
					break;
				case 1:
					interval = 100;
					skipCount = 0; // 1 to 5 frames per second, so every alternate frame
					break;
				case 0:
					interval = 300; // less than 1 frames per second, so 0 to 3 frames per second..
					break;
				case -1:
					interval = 900; // less than 1 frames per second, 0 to 1 frames per second..
					break;
				case -2:
				case -3:
				case -4:
					interval = 1500; // Best generally can do is one per second..
					break;
				}
			}
			else
			{
				// The console application can play a real-time feed (H.264) at reduced speed (100 ms)
				// The console application can play a slow playback feed (JPEG) at reduced speed (100, 300, 900, 1500 ms)
				// We either send every frame at 100 ms or skip frames
				interval = 100;

				// We want to skip frames only at speeds of 2 to 8, otherwise the skipCount must be 0!
				switch (speed)
				{
				case 8:
				case 7:
				case 6:
				case 5:
				case 4:
				case 3:
				case 2:
					skipCount = -2; // time will be 0.5 secs, so 3 to 4 frames
					break;
				case 1:
					skipCount = -1; // time will be 0.25 secs, so 3 to 5 frames
					break;
				case 0:
					skipCount = +9; // time will be 1 sec, so 2 frames..
					break;
				case -1:
					skipCount = +4; // time will be 2 sec, so 1 to 2 frames
					break;
				case -2:
				case -3:
				case -4:
					skipCount = 0; // time will be 4 secs, so 1 frame
					break;
				}
			}

			this.speedValue = speed;
			this.frameInterval = interval;
			this.skipCount = skipCount;
			this.realTimeSpeed = realtime;
			this.realTimeMultiplier = realTimeMultiplier;
		}

		private void checkSendStreamImage()
		{
			bool sendStreamImage = false;
			string imageHeaders = string.Empty;
			byte[] imageData = new byte[0];

			// Determine whether to send a new image (based on the frame timer & frame released)
			if (this.playing && this.frameReleased)
			{
				// Playback has been released and playing, so reset the frame timer..
				this.frameTimer.Change(this.frameInterval, Timeout.Infinite);
			}

			if (this.streamSocketID != 0 && !this.server.SocketValid(this.streamSocketID))
			{
				// The stream is not valid - the socket may have been closed..
				this.streamSocketID = 0;
				this.playing = false;
			}

			// Determine whether to send an image/keep alive..
			if (this.streamSocketID != 0 && this.server.BufferEmpty(this.streamSocketID))
			{
				// We only send a new image if the frame is released and it not empty..
				if (this.loading)
				{
					// A new image, so we must send a loading image..
					imageData = Properties.Resources.populating;
					imageHeaders = "Content-Type: image/gif\r\nContent-Length: " + imageData.Length + "\r\nX-FrameType: Loading\r\n";
					this.streamEncoderReset = true;// Reset the JPEG encoder..
				}
				else if (this.playing && this.frameReleased)
				{
					// Playing in real-time (using the time interval), but the new image has been released..
					if (this.playingDirection == PlaybackDirection.Forwards && this.pastFirst)
					{
						// We were at the start of the recording, but have now moved off it
						this.pastFirst = false;
					}
					else if (this.playingDirection == PlaybackDirection.Backwards && this.pastLast)
					{
						// We were at the end of the recording, but have now moved off it
						this.pastLast = false;
					}
					else if (this.playback.IsAtEnd(this.playingDirection))
					{
						if (this.playingDirection == PlaybackDirection.Forwards)
							this.pastLast = true;
						else
							this.pastFirst = true;
						// There are no more images, so stop playing and switch to the last (or first) image..
						this.playing = false;
						this.streamSendKeepAlive = true;
					}
					else if (this.skipCount >= 0)
					{
						this.playback.Seek(this.playingDirection, (uint)(1 + this.skipCount));
					}
					else
					{
						this.playback.Seek(this.playingDirection, true, (uint)-this.skipCount);
					}
					sendStreamImage = true;
				}
				else if (this.streamSendImage)
				{
					// A new image has been requested - so we need to send the new image..
					this.streamSendImage = false;
					sendStreamImage = true;
				}
				else if (!this.playing)
				{
					// No image, but we must send a keep alive every 10 secs if stopped..
					if (this.keepAliveReleased || this.streamSendKeepAlive)
					{
						imageData = Properties.Resources.keepalive;
						imageHeaders = "Content-Type: image/gif\r\nContent-Length: " + imageData.Length + "\r\nX-FrameType: Empty\r\n";
						this.keepAliveTimer.Change(10000, Timeout.Infinite);
						this.streamSendKeepAlive = false;
						this.streamEncoderReset = true;
					}
				}
			}

			// Send the new or keep alive image (encode it if it is new)
			if (sendStreamImage)
			{
				// Send a new image (need to load it and encode it if new, the playback object has retrieved the image)..
				this.streamSendImage = false; // We are currently sending a new image!
				this.keepAliveTimer.Change(10000, Timeout.Infinite);
				// Image source not started or at end - so send an empty image..
				if (!this.playback.HasImages)
				{
					imageData = Properties.Resources.noimages;
					imageHeaders = "Content-Type: image/gif\r\nContent-Length: " + imageData.Length + "\r\nX-FrameType: AtEnd\r\n";
					this.streamEncoderReset = true; // Reset the JPEG encoder..
					this.playing = false;
					this.streamSendKeepAlive = true;
				}
				else if (this.pastFirst || this.pastLast)
				{
					// We are at the end of the image feed..
					imageData = Properties.Resources.endofimages;
					imageHeaders = "Content-Type: image/gif\r\nContent-Length: " + imageData.Length + "\r\nX-FrameType: AtEnd\r\n";
					this.streamEncoderReset = true; // Reset the JPEG encoder..
				}
                else
				{
					try
					{
						DateTime fullDateTime = this.playback.FullTime;
						Size imageSize = Size.Empty;
						string imageType;
						if (this.streamType == StreamTypes.H264)
						{
							imageData = this.playback.GetImageData(ImageFormat.Raw);
							imageSize = this.playback.Size;
							imageType = "image/h264";
						}
						else
						{
							// Load the image - then encode it for sending..
							byte[] jpegData;
							using (Bitmap image = this.loadImage(out jpegData))
							{
								imageSize = image.Size;
								if (this.streamType == StreamTypes.iPeg)
								{
									imageData = this.encodeStreamiPEG(image, jpegData, out imageType);
								}
								else
								{
									imageData = this.encodeStreamJpeg(image, jpegData, out imageType);
								}
							}
						}
						imageHeaders = "Content-Type: " + imageType
							+ "\r\nContent-Length: " + imageData.Length
							+ "\r\nX-FrameType: Image"
							+ "\r\nX-FrameTime: " + fullDateTime.ToString("HHmmss")+"\r\n";
						if (!imageSize.IsEmpty)
						{
							imageHeaders += "X-FeedSize: " + imageSize.Width.ToString() + "x" + imageSize.Height.ToString() + "\r\n";
						}
						try
						{
							int frameIndex = playback.FrameIndex;
							imageHeaders += "X-FrameIndex: " + frameIndex.ToString() + "\r\n";
						}
						catch { }
						if (realTimeSpeed)
						{
							// Send the actual frame rate in real-time mode..
							float frameRate = playback.RealTimeFrameRate;
							uint interval = (uint)(1000.0F / frameRate);
							if (interval < 15) interval = 15; // 66 fps is fastest so we know..
							if (interval > 250) interval = 250; // 4fps is slowest..
							this.frameInterval = (uint)(interval * this.realTimeMultiplier);
						}
					}
					catch (Exception ex)
					{
						Logging.LogEntry(
							String.Format("Error retrieving a frame from the image source: {0}", ex.Message),
							LogFeatures.Console,
							LogStatus.Error);
						imageData = Properties.Resources.corrupt;
						imageHeaders = "Content-Type: image/gif\r\nContent-Length: " + imageData.Length + "\r\nX-FrameType: AtEnd\r\n";
						this.streamEncoderReset = true; // Reset the JPEG encoder..
					}
				}
			}
            
			if (imageHeaders != string.Empty)
			{
				// If we have images then release them to the console..
				imageHeaders += "X-FrameControl: " + this.streamReleaseKey + "\r\n";
				this.server.SendStreamReply(this.streamSocketID, imageHeaders, imageData);
			}
		}

		private void SendSingleImage(int socketID)
		{
			SendSingleImage(socketID, false, "");
		}

		private void SendSingleImage(int socketID, bool nativeImage, string parameters)
		{
			string headers;
			byte[] imageData;

			if (this.playback == null || this.loading)
			{
				// Source is not ready..
				imageData = Properties.Resources.populating_status;
				headers = "Content-Type: image/bmp\r\nContent-Length: " + imageData.Length + "\r\n";
			}
			else if (!this.playback.HasImages)
			{
				// Cannot load the image - we will send an error image back..
				imageData = Properties.Resources.noimages_status;
				headers = "Content-Type: image/bmp\r\nContent-Length: " + imageData.Length + "\r\n";
			}
			else if (this.pastFirst || this.pastLast)
			{
				// Cannot load the image - we will send an error image back..
				imageData = Properties.Resources.endofimages_status;
				headers = "Content-Type: image/bmp\r\nContent-Length: " + imageData.Length + "\r\n";
			}
			else
			{
				try
				{
					byte[] jpegData;
					using (Bitmap image = this.loadImage(out jpegData))
					{
						imageData = encodeJPEG(image, jpegData, nativeImage, parameters);
					}
					headers = "Content-Type: image/jpeg\r\nContent-Length: " + imageData.Length + "\r\n";
				}
				catch (Exception ex)
				{
					Logging.LogEntry(
						String.Format("Error retrieving a frame from the image source: {0}", ex.Message),
						LogFeatures.Console,
						LogStatus.Error);
					imageData = Properties.Resources.corrupt;
					headers = "Content-Type: image/bmp\r\nContent-Length: " + imageData.Length + "\r\n";
				}
			}
			this.server.SendSocketReply(socketID, headers, imageData);
		}

		private void SendTimeline(int socketID, int formatValue, string parameterString)
		{
			System.Drawing.Imaging.ImageFormat format;
			switch (formatValue)
			{
			case 0:
				format = System.Drawing.Imaging.ImageFormat.Bmp;
				break;
			case 1:
				format = System.Drawing.Imaging.ImageFormat.Gif;
				break;
			case 2:
				format = System.Drawing.Imaging.ImageFormat.Jpeg;
				break;
			default:
				throw new ArgumentOutOfRangeException("formatValue", "The format value is invalid.");
			}

			HTTPParameters parameters = new HTTPParameters(parameterString);

			bool showframe = parameters.Exists("showframe") && parameters.Value("showframe") != "0";
			int width = (parameters.Exists("width") ? int.Parse(parameters.Value("width")) : 480 + (showframe ? 4 : 0));
			int height = (parameters.Exists("height") ? int.Parse(parameters.Value("height")) : 12 + (showframe ? 4 : 0));

			Image image;
			if (!showframe)
			{
				image = this.playback.TimelineImage(new Size(width, height));
			}
			else
			{
				Image internalImage = this.playback.TimelineImage(new Size(width - 4, height - 4));
				image = new Bitmap(width, height);
				Graphics g = Graphics.FromImage(image);
				g.DrawImageUnscaled(internalImage, new Point(2, 2));
				g.DrawLines(Pens.Gray, new Point[] { new Point(0, height - 2), new Point(0, 0), new Point(width - 2, 0) });
				g.DrawLines(Pens.DimGray, new Point[] { new Point(1, height - 3), new Point(1, 1), new Point(width - 3, 1) });
				g.DrawLines(Pens.Silver, new Point[] { new Point(1, height - 2), new Point(width - 2, height - 2), new Point(width - 2, 1) });
				g.DrawLines(Pens.White, new Point[] { new Point(0, height - 1), new Point(width - 1, height - 1), new Point(width - 1, 0) });
			}

			EncoderParameters parms = null;
			if (format == System.Drawing.Imaging.ImageFormat.Jpeg)
			{
				parms = new EncoderParameters();
				parms.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
			}

			// Encode the image to the correct type..
			MemoryStream encodedStream = new MemoryStream();
			if (parms == null)
				image.Save(encodedStream, format);
			else
				image.Save(encodedStream, this.getImageCodec(format), parms);

			// Send the image as an http response (headers, image)..
			byte[] imageData = encodedStream.ToArray();
			string contentType = string.Empty;
			if (format == System.Drawing.Imaging.ImageFormat.Bmp) contentType = "image/bmp";
			if (format == System.Drawing.Imaging.ImageFormat.Gif) contentType = "image/gif";
			if (format == System.Drawing.Imaging.ImageFormat.Jpeg) contentType = "image/jpeg";

			// Send the image back to the client (using the data socket)..
			this.server.SendSocketReply(socketID, imageData, contentType);
		}

		private void SendImageInfo(int socketID, int infoFormat)
		{
			byte[] infoData = new byte[0];
			string contentType = string.Empty;
			switch (infoFormat)
			{
			case 0: // Plain text..
				infoData = new ASCIIEncoding().GetBytes(this.playback.FullTime.ToString("s"));
				contentType = "text/plain";
				break;
			case 1: // Xml..
				string xmlData = "<info>";

				if (this.pastFirst || this.pastLast)
				{
					xmlData += "<frame valid=\"false\" />";
				}
				else
				{
					xmlData += "<frame valid=\"true\">";
					xmlData += "<time>" + this.playback.FullTime.ToString("s") + "</time>";
					xmlData += "</frame>";
				}
				xmlData += "</info>";
				infoData = new ASCIIEncoding().GetBytes(xmlData);
				contentType = "text/xml";
				break;
			}

			// Send the image back to the client (using the data socket)..				
			this.server.SendSocketReply(socketID, infoData, contentType);
		}

		private Bitmap loadImage()
		{
			byte[] jpegData;
			return this.loadImage(out jpegData);
		}

		private Bitmap loadImage(out byte[] jpegData)
		{
			// Attempt to load the data as a compressed jpeg format, otherwise load using the .dat format (bmp/32-bit width/height)..
			try
			{
				byte[] jpegBytes = this.playback.GetImageData(ImageFormat.CompressedJpeg); // Get image, rotated 180 degrees from native orientation..
				jpegData = jpegBytes;
				MemoryStream jpegStream = new MemoryStream(jpegBytes);
				Bitmap jpegImage = new Bitmap(jpegStream);
				jpegImage.RotateFlip(RotateFlipType.Rotate180FlipX);
				return jpegImage;
			}
			catch
			{}
			byte[] imageData = this.playback.GetImageData(ImageFormat.Bmp);
			GCHandle imageLock = GCHandle.Alloc(imageData, GCHandleType.Pinned);

			// The image in the datafile is 32-bit per pixel, bottom-up, with a 40 byte header
			// so we can treat it as a 32-bit per pixel bitmap by skipping the 40 byte header and specifying
			// the scan line for the bottom of the image..
			BitmapData bitmapData = new BitmapData();
			using (BinaryReader br = new BinaryReader(new MemoryStream(imageData)))
			{
				br.ReadInt32();
				bitmapData.Width = br.ReadInt32();
				bitmapData.Height = br.ReadInt32();
				// Stride must the length of a scan line + padding to a 4-byte boundary..
				bitmapData.PixelFormat = PixelFormat.Format32bppRgb;
				bitmapData.Stride = bitmapData.Width * 4;
				bitmapData.Scan0 = Marshal.UnsafeAddrOfPinnedArrayElement(imageData, 40);
			}
			// Copy the pixels out of the pinned buffer before it is released..
			Image reversedBitmap = new Bitmap(bitmapData.Width,bitmapData.Height,bitmapData.Stride,bitmapData.PixelFormat,bitmapData.Scan0);

			Bitmap image = new Bitmap(reversedBitmap);

			imageLock.Free();

			jpegData = new byte[0];
			return image;
		}

		private byte[] encodeStreamiPEG(Bitmap image, byte[] jpegData, out string contentType)
		{
			byte[] imageData = new byte[0];
			byte[] metadata = new byte[0];
			if (jpegData.Length > 0) metadata = this.readMetadata(jpegData);
			Size newSize = Size.Empty;
			if (this.streamWidth > 0 || this.streamHeight > 0)
			{
				if (this.streamWidth > 0 && this.streamHeight > 0)
				{
					newSize = new Size(this.streamWidth, this.streamHeight);
				}
				else if (this.streamWidth > 0)
				{
					newSize = new Size(this.streamWidth, (int)(image.Height * ((float)this.streamWidth / (float)image.Width)));
				}
				else if (this.streamHeight > 0)
				{
					newSize = new Size((int)(image.Width * ((float)this.streamHeight / (float)image.Height)), this.streamHeight);
				}
			}
			if (!newSize.IsEmpty) image = new Bitmap(image, newSize);

			if (this.streamEncoderReset || this.streamEncoderSize != image.Size)
			{
				// Set the buffer size..
				this.streamEncoder.MakeBuffers((short)image.Width, (short)image.Height);
				this.streamEncoderReset = false;
				this.streamEncoderSize = image.Size;
				this.streamEncoderResetQuality = true;
			}
			if (this.streamEncoderResetQuality)
			{
				// Set the quality of the i-frame (and p-frames -> 20 below the i-frame)..
				if (this.quality == 1 || (this.quality >= 6 && this.quality <= 15))
				{
					this.streamEncoder.EncodingQuality = 28;
					this.streamEncoder.IFrameEncodingQuality = 20;
					this.streamEncoder.IFrameLevel = 50; // All I frames
				}
				else if (this.quality == 2 || (this.quality >= 16 && this.quality <= 35))
				{
					this.streamEncoder.EncodingQuality = 33;
					this.streamEncoder.IFrameEncodingQuality = 25;
					this.streamEncoder.IFrameLevel = 50; // All I frames
				}
				else if (this.quality == 3 || (this.quality >= 36 && this.quality <= 65))
				{
					this.streamEncoder.EncodingQuality = 38;
					this.streamEncoder.IFrameEncodingQuality = 30;
					this.streamEncoder.IFrameLevel = 50; // All I frames
				}
				else if (this.quality == 4 || (this.quality >= 66 && this.quality <= 85))
				{
					this.streamEncoder.IFrameEncodingQuality = 50;
					this.streamEncoder.IFrameLevel = 0; // Baseline + occasional I frames
				}
				else if (this.quality == 5 || (this.quality >= 86 && this.quality <= 100) || this.quality == 0)
				{
					this.streamEncoder.IFrameEncodingQuality = 75;
					this.streamEncoder.IFrameLevel = 0; // Baseline + occasional I frames
				}
				this.streamEncoderResetQuality = false;
			}

			// Encode the image..
			System.Drawing.Imaging.BitmapData imageData4 = image.LockBits(new Rectangle(new Point(0, 0), image.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppRgb);
			this.streamEncoder.ProcessData(imageData4.Scan0.ToInt32());
			image.UnlockBits(imageData4);

			// Copy the data to the encoded buffer..
			switch (this.streamEncoder.PacketType)
			{
			case 1: // I Frame..
				if (this.streamEncoder.TotalTransmitBlocks != 0)
				{
					imageData = new byte[this.streamEncoder.IPEGHeaderLen + this.streamEncoder.IPEGPacketSize];
					Marshal.Copy((IntPtr)this.streamEncoder.get_MemPointer(5), imageData, 0, this.streamEncoder.IPEGHeaderLen);
					Marshal.Copy((IntPtr)this.streamEncoder.get_MemPointer(6), imageData, this.streamEncoder.IPEGHeaderLen, this.streamEncoder.IPEGPacketSize);
				}
				contentType = "image/ipeg";
				break;

			case 0: // P Frame..
				if (this.streamEncoder.get_MemPointer(6) != 0)
				{
					imageData = new byte[this.streamEncoder.IPEGPacketSize];
					Marshal.Copy((IntPtr)this.streamEncoder.get_MemPointer(6), imageData, 0, this.streamEncoder.IPEGPacketSize);
				}
				contentType = "image/jpeg";
				break;
			default:
				throw new Exception("iPEG encoder returned a packet type of " + this.streamEncoder.PacketType);
			}
			if (metadata.Length > 0)
			{
				this.addMetadata(ref imageData, metadata);
			}
			return imageData;
		}

		private byte[] encodeStreamJpeg(Bitmap image, byte[] jpegData, out string contentType)
		{
			byte[] imageData = new byte[0];
			byte[] metadata = new byte[0];
			if (jpegData.Length > 0) metadata = readMetadata(jpegData);

			Size newSize = Size.Empty;
			if (this.streamWidth > 0 || this.streamHeight > 0)
			{
				if (this.streamWidth > 0 && this.streamHeight > 0)
				{
					newSize = new Size(this.streamWidth, this.streamHeight);
				}
				else if (this.streamWidth > 0)
				{
					newSize = new Size(this.streamWidth, (int)(image.Height * ((float)this.streamWidth / (float)image.Width)));
				}
				else if (this.streamHeight > 0)
				{
					newSize = new Size((int)(image.Width * ((float)this.streamHeight / (float)image.Height)), this.streamHeight);
				}
			}

			if (!newSize.IsEmpty) image = new Bitmap(image, newSize);

			// Encode as a JPEG image..
			using (MemoryStream encodedStream = new MemoryStream())
			{
				byte actualQuality = quality;
				if (actualQuality == 0) actualQuality = 85;
				EncoderParameters parms = new EncoderParameters();
				parms.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)actualQuality);
				image.RotateFlip(RotateFlipType.Rotate180FlipX);
				image.Save(encodedStream, this.getImageCodec(System.Drawing.Imaging.ImageFormat.Jpeg), parms);
				imageData = encodedStream.ToArray();
			}
			contentType = "image/jpeg";
			if (metadata.Length > 0)
			{
				this.addMetadata(ref imageData, metadata);
			}
			return imageData;
		}

		private byte[] encodeJPEG(Bitmap image, byte[] jpegData, bool nativeImage, string parameterString)
		{
			HTTPParameters parameters = new HTTPParameters(parameterString);

			bool resize = nativeImage == false && (this.quality != 0 || int.Parse(parameters.Value("width", "0")) > 0 && int.Parse(parameters.Value("height", "0")) > 0);
			if (jpegData.Length > 0 && !resize) return jpegData;

			byte[] metadata = new byte[0];
			if (jpegData.Length > 0)
			{
				metadata = readMetadata(jpegData);
			}

			if (int.Parse(parameters.Value("width", "0")) > 0 && int.Parse(parameters.Value("height", "0")) > 0)
			{
				image = new Bitmap(image, new Size(int.Parse(parameters.Value("width")), int.Parse(parameters.Value("height"))));
			}
			byte[] imageData;
			// Encode as a JPEG image..
			using (MemoryStream encodedStream = new MemoryStream())
			{
				byte actualQuality = quality;
				if (actualQuality == 0) actualQuality = 85;
				EncoderParameters parms = new EncoderParameters();
				parms.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)actualQuality);
				image.RotateFlip(RotateFlipType.Rotate180FlipX);
				image.Save(encodedStream, this.getImageCodec(System.Drawing.Imaging.ImageFormat.Jpeg), parms);
				imageData = encodedStream.ToArray();
			}
			if (metadata.Length > 0)
			{
				addMetadata(ref imageData, metadata);
			}
			return imageData;
		}

		/// <summary>
		/// Get the image encoder for the given format
		/// </summary>
		/// <returns>Image encoder for the given format</returns>
		private ImageCodecInfo getImageCodec(System.Drawing.Imaging.ImageFormat format)
		{
			foreach (ImageCodecInfo encoder in System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders())
			{
				if (encoder.FormatID == format.Guid)
				{
					return encoder;
				}
			}
			throw new Exception("JPEG encoder not found.");
		}

		private byte[] readMetadata(byte[] jpegData)
		{
			if (jpegData.Length == 0)
				return new byte[0];
			// Search backwards for the metadata - but stop if it is >1K from the end and
			// if it is less than the offset of data marker (the last FFD9)..
			int startMD = this.findJPEGMarker(jpegData, metadataMarker) + 2;
			if (startMD < jpegData.Length - 1024)
			{
				// Not within the last K bytes..
				return new byte[0];
			}
			if (startMD == jpegData.Length - 2)
			{
				// No metadata - the marker is at the end..
				return new byte[0];
			}
			short lengthMD = (short)((jpegData[startMD] << 8) | jpegData[startMD + 1]);
			if (lengthMD < 2)
			{
				// No metadata - there is no length..
				return new byte[0];
			}
			if (lengthMD == 2)
			{
				// No metadata - just the metadata length..
				return new byte[0];
			}
			byte[] metadata = new byte[lengthMD - 2];
			Array.Copy(jpegData, startMD + 2, metadata, 0, lengthMD - 2);
			return metadata;
		}

		private void addMetadata(ref byte[] imageData, byte[] metadata)
		{
			int markerPos = this.findJPEGMarker(imageData, 0xD9) + 2;
			Array.Resize(ref imageData, imageData.Length + metadata.Length + 4);

			imageData[markerPos - 1] = metadataMarker;
			imageData[markerPos + 0] = (byte)(((metadata.Length + 2) & 0xff00) >> 8);
			imageData[markerPos + 1] = (byte)((metadata.Length + 2) & 0xff);
			Array.Copy(metadata, 0, imageData, markerPos + 2, metadata.Length);
			imageData[imageData.Length - 2] = 0xFF;
			imageData[imageData.Length - 1] = 0xD9;
		}

		private int findJPEGMarker(byte[] jpegData, byte marker)
		{
			for (int i = jpegData.Length - 2; i >= 0; --i)
			{
				if (jpegData[i] == 0xFF && jpegData[i + 1] == marker) return i;
			}
			return -1;
		}
	}
}
