// Stands in for IC_BLOCKDETECTLib (BlockDetect), the console maker's iPEG encoder: a 32-bit COM
// library that can't be had here. Only the members the playback server calls. It keeps the frame
// size and qualities it is given; it cannot encode, because the iPEG format is the library's own
// and the server hands it the frame as a 32-bit pointer (which a 64-bit process can't pass).
using System;

namespace IC_BLOCKDETECTLib
{
	public interface BlockDetect
	{
		void MakeBuffers(short width, short height);
		int EncodingQuality { get; set; }
		int IFrameEncodingQuality { get; set; }
		int IFrameLevel { get; set; }
		void ProcessData(int imageAddress);
		int PacketType { get; }
		int TotalTransmitBlocks { get; }
		int IPEGHeaderLen { get; }
		int IPEGPacketSize { get; }
		int get_MemPointer(int index);
	}

	public class BlockDetectClass : BlockDetect
	{
		private short width;
		private short height;
		public int EncodingQuality { get; set; }
		public int IFrameEncodingQuality { get; set; }
		public int IFrameLevel { get; set; }
		public int PacketType { get; private set; }
		public int TotalTransmitBlocks { get; private set; }
		public int IPEGHeaderLen { get; private set; }
		public int IPEGPacketSize { get; private set; }

		public void MakeBuffers(short width, short height)
		{
			this.width = width;
			this.height = height;
		}

		public void ProcessData(int imageAddress)
		{
			throw new NotSupportedException("The iPEG encoder (a 32-bit COM library) is not available here: use a JPEG stream.");
		}

		public int get_MemPointer(int index)
		{
			return 0;
		}
	}
}
