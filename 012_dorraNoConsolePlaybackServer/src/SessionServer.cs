using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace dorraNo.Console.Playback.Server
{
	/// <summary>
	/// The viewers' sockets that the console hands over to the session: single HTTP replies (then
	/// the socket is closed) and multipart streams. Sends complete before they return (a viewer
	/// that takes nothing for the send timeout is dropped), so a valid socket's buffer is empty
	/// whenever the handler asks.
	/// </summary>
	internal class SessionServer
	{
		private const string Boundary = "playbackframe";
		private Dictionary<int, Socket> sockets = new Dictionary<int, Socket>();
		private int lastSocketID;

		/// <summary>
		/// Takes over a socket from the data the console sends: the ProtocolInformation of
		/// Socket.DuplicateAndClose. Returns the socket's id (never 0).
		/// </summary>
		public int AttachSocket(byte[] protocolInformation)
		{
			SocketInformation information = new SocketInformation();
			information.Options = SocketInformationOptions.Connected;
			information.ProtocolInformation = protocolInformation;
			Socket socket = new Socket(information);
			socket.SendTimeout = 5000;
			this.sockets[++this.lastSocketID] = socket;
			return this.lastSocketID;
		}

		/// <summary>
		/// The console's side of AttachSocket: closes the socket here and returns the data that
		/// hands it over. Under Mono the duplicate is the same descriptor, which the closed socket's
		/// old handle would close when finalized, so that handle is marked invalid.
		/// </summary>
		public static byte[] DetachSocket(Socket socket)
		{
			FieldInfo handleField = typeof(Socket).GetField("m_Handle", BindingFlags.NonPublic | BindingFlags.Instance);
			SafeHandle handle = (handleField == null ? null : handleField.GetValue(socket) as SafeHandle);
			byte[] protocolInformation = socket.DuplicateAndClose(Process.GetCurrentProcess().Id).ProtocolInformation;
			if (Type.GetType("Mono.Runtime") != null && handle != null)
				handle.SetHandleAsInvalid();
			return protocolInformation;
		}

		/// <summary>
		/// Whether the socket is still open: a viewer that has closed its end reads as readable with
		/// nothing to read.
		/// </summary>
		public bool SocketValid(int socketID)
		{
			Socket socket;
			if (!this.sockets.TryGetValue(socketID, out socket))
				return false;
			try
			{
				if (!(socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0))
					return true;
			}
			catch (Exception)
			{
			}
			this.closeSocket(socketID);
			return false;
		}

		public bool BufferEmpty(int socketID)
		{
			return this.sockets.ContainsKey(socketID);
		}

		/// <summary>
		/// Starts the HTTP multipart response of a stream; each SendStreamReply is one part.
		/// </summary>
		public void StartStream(int socketID)
		{
			this.send(socketID, "HTTP/1.0 200 OK\r\nContent-Type: multipart/x-mixed-replace; boundary=" + Boundary + "\r\nCache-Control: no-cache\r\n\r\n", new byte[0]);
		}

		public void SendStreamReply(int socketID, string headers, byte[] data)
		{
			if (this.send(socketID, "--" + Boundary + "\r\n" + headers + "\r\n", data))
				this.send(socketID, "\r\n", new byte[0]);
		}

		public void SendSocketReply(int socketID, byte[] data, string contentType)
		{
			this.SendSocketReply(socketID, "Content-Type: " + contentType + "\r\nContent-Length: " + data.Length + "\r\n", data);
		}

		/// <summary>
		/// Sends one HTTP response (the headers, then the data) and closes the socket.
		/// </summary>
		public void SendSocketReply(int socketID, string headers, byte[] data)
		{
			this.reply(socketID, "200 OK", headers, data);
		}

		public void SendSocketError(int socketID)
		{
			byte[] message = new ASCIIEncoding().GetBytes("No playback is loaded");
			this.reply(socketID, "503 Service Unavailable", "Content-Type: text/plain\r\nContent-Length: " + message.Length + "\r\n", message);
		}

		private void reply(int socketID, string status, string headers, byte[] data)
		{
			this.send(socketID, "HTTP/1.0 " + status + "\r\n" + headers + "Connection: close\r\n\r\n", data);
			this.closeSocket(socketID);
		}

		private bool send(int socketID, string headers, byte[] data)
		{
			Socket socket;
			if (!this.sockets.TryGetValue(socketID, out socket))
				return false;
			try
			{
				socket.Send(new ASCIIEncoding().GetBytes(headers));
				if (data.Length > 0)
					socket.Send(data);
				return true;
			}
			catch (Exception)
			{
				this.closeSocket(socketID);
				return false;
			}
		}

		private void closeSocket(int socketID)
		{
			Socket socket;
			if (!this.sockets.TryGetValue(socketID, out socket))
				return;
			this.sockets.Remove(socketID);
			try
			{
				socket.Shutdown(SocketShutdown.Both);
			}
			catch (Exception)
			{
			}
			socket.Close();
		}
	}
}
