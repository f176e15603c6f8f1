// Stands in for the two HTTP SMS gateways that the SMS alerts call at fixed addresses (Clickatell's
// sendmsg and the Hermes SendSMS service): an HTTP proxy on 127.0.0.1 (reach it through
// http_proxy) that records each message it is asked to send and answers "ID: <message id>".
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace stubs
{
	class SmsGatewayPeer : LoopbackServer
	{
		int lastId;

		/// <summary>Every message sent: "&lt;url without query&gt; to=&lt;numbers&gt; text=&lt;text&gt;".</summary>
		internal readonly List<string> Messages = new List<string>();

		internal SmsGatewayPeer(int port) : base(port)
		{
		}

		protected override void Session(NetworkStream stream)
		{
			StreamReader reader = new StreamReader(stream, Encoding.ASCII);
			string[] request = reader.ReadLine().Split(' ');
			int length = 0;
			string line;
			while (!String.IsNullOrEmpty(line = reader.ReadLine()))
			{
				if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
					length = int.Parse(line.Substring(15).Trim());
			}
			char[] body = new char[length];
			for (int read = 0; read < length; )
				read += reader.Read(body, read, length - read);
			Uri url = new Uri(request[1]);
			NameValueCollection fields = HttpUtility.ParseQueryString(request[0] == "POST" ? new string(body) : url.Query);
			string message = String.Format("{0} to={1} text={2}", url.GetLeftPart(UriPartial.Path), fields["to"], fields["text"] ?? fields["message"]);
			lock (Messages)
				Messages.Add(message);
			Console.WriteLine(message);
			string reply = "ID: " + Interlocked.Increment(ref lastId).ToString("x8");
			byte[] data = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nConnection: close\r\nContent-Length: " + reply.Length + "\r\n\r\n" + reply);
			stream.Write(data, 0, data.Length);
		}
	}
}
