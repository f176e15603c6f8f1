using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace dorraNo.Console.Playback.Server
{
	/// <summary>
	/// The commands the console sends to a playback session over its named pipe.
	/// </summary>
	public enum SessionCommand : uint
	{
		None = 0,
		LoadPlayback = 1,
		Action = 2,
		Image = 3,
		Timeline = 4,
		Info = 5,
		SetRelease = 6,
		SetSpeed = 7,
		SetQuality = 8,
		StartStream = 9,
		EndStream = 10,
		CloseSession = 11
	}

	/// <summary>
	/// The playback action that an Action (or Image) command carries.
	/// </summary>
	public enum PlaybackAction
	{
		None = 0,
		Native = 1,
		SeekFrameNext = 2,
		SeekFramePrevious = 3,
		SeekEndFirst = 4,
		SeekEndLast = 5,
		SeekTime = 6,
		PlayForwards = 7,
		PlayBackwards = 8,
		Stop = 9
	}

	/// <summary>
	/// The stream types a viewer supports (the StartStream command's value).
	/// </summary>
	[Flags]
	public enum StreamTypes
	{
		Jpeg = 1,
		iPeg = 2,
		H264 = 4
	}

	/// <summary>
	/// The fixed part of a command packet; the parameters (UTF-16) and the data follow it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct CommandPacketHeader
	{
		public SessionCommand Command;
		public PlaybackAction Action;
		public int Value;
		public int Paramlength;
		public int DataLength;
	}

	public class CommandPacket
	{
		public CommandPacketHeader Header;
		public string Parameters = String.Empty;
		public byte[] Data = new byte[0];

		public CommandPacket()
		{
		}

		public CommandPacket(SessionCommand command, PlaybackAction action, int value, string parameters, byte[] data)
		{
			this.Header.Command = command;
			this.Header.Action = action;
			this.Header.Value = value;
			this.Parameters = parameters ?? String.Empty;
			this.Data = data ?? new byte[0];
		}

		/// <summary>
		/// Writes the packet (header, parameters, data) to the pipe in one write, as the console does.
		/// </summary>
		public void Write(Stream pipe)
		{
			byte[] parameters = new UnicodeEncoding().GetBytes(this.Parameters);
			this.Header.Paramlength = parameters.Length;
			this.Header.DataLength = this.Data.Length;
			byte[] packet = new byte[Marshal.SizeOf(typeof(CommandPacketHeader)) + parameters.Length + this.Data.Length];
			GCHandle pinnedBuffer = GCHandle.Alloc(packet, GCHandleType.Pinned);
			Marshal.StructureToPtr(this.Header, pinnedBuffer.AddrOfPinnedObject(), false);
			pinnedBuffer.Free();
			parameters.CopyTo(packet, packet.Length - this.Data.Length - parameters.Length);
			this.Data.CopyTo(packet, packet.Length - this.Data.Length);
			pipe.Write(packet, 0, packet.Length);
			pipe.Flush();
		}
	}
}
