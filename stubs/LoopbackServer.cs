// Base of the small TCP stand-in peers: listens on 127.0.0.1 and serves each connection on its
// own thread.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace stubs
{
	abstract class LoopbackServer : IDisposable
	{
		readonly TcpListener listener;

		protected LoopbackServer(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		/// <summary>Talks to one client; the connection is closed when it returns.</summary>
		protected abstract void Session(NetworkStream stream);

		void Serve()
		{
			try
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					new Thread(() => { using (client) Session(client.GetStream()); }) { IsBackground = true }.Start();
				}
			}
			catch (Exception)
			{
				// The listener was stopped.
			}
		}

		public void Dispose()
		{
			listener.Stop();
		}

		/// <summary>A port on 127.0.0.1 that nothing listens on now.</summary>
		internal static int FreePort()
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			return port;
		}
	}
}
