using System;
using System.IO;
using System.IO.Pipes;

namespace dorraNo.Utils.Communication
{
	/// <summary>
	/// A named pipe as a stream. A read waits until the count asked for has come (or the pipe
	/// closes), so a packet read in parts comes back whole.
	/// </summary>
	internal class NamedPipe : Stream
	{
		protected PipeStream pipe;

		public override bool CanRead { get { return this.pipe.CanRead; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return this.pipe.CanWrite; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

		public override int Read(byte[] buffer, int offset, int count)
		{
			int total = 0;
			while (total < count)
			{
				int read = this.pipe.Read(buffer, offset + total, count - total);
				if (read == 0)
					break;
				total += read;
			}
			return total;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			this.pipe.Write(buffer, offset, count);
		}

		public override void Flush()
		{
			this.pipe.Flush();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.pipe != null)
				this.pipe.Dispose();
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// The client end of the named pipe that the console creates: connects on creation and throws
	/// (TimeoutException) when no console serves the pipe within the connect timeout.
	/// </summary>
	internal class NamedPipeClient : NamedPipe
	{
		private const int ConnectTimeout = 5000;

		public NamedPipeClient(string name)
		{
			NamedPipeClientStream client = new NamedPipeClientStream(".", name, PipeDirection.InOut, PipeOptions.Asynchronous);
			this.pipe = client;
			client.Connect(ConnectTimeout);
		}
	}
}
