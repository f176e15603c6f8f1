// Part of the stand-in peers, standing in for nothing outside: the UDP side of a peer, answering
// each datagram that comes to 127.0.0.1:<port> with what the peer makes of it (null: no answer).
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace stubs
{
	sealed class UdpResponder : IDisposable
	{
		readonly UdpClient udp;
		readonly Func<byte[], IPEndPoint, byte[]> answer;

		public UdpResponder(int port, Func<byte[], IPEndPoint, byte[]> answer)
		{
			this.answer = answer;
			udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
			new Thread(Answer) { IsBackground = true }.Start();
		}

		public void Dispose()
		{
			udp.Close();
		}

		void Answer()
		{
			while (true)
			{
				IPEndPoint from = null;
				try
				{
					byte[] reply = answer(udp.Receive(ref from), from);
					if (reply != null)
						udp.Send(reply, reply.Length, from);
				}
				catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
				{
					return;
				}
			}
		}
	}
}
