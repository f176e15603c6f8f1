// An SMTP server on 127.0.0.1 for the e-mail alerts: it accepts every message (no relay, no
// authentication), keeps it whole in Messages and prints its subject, recipients and attachments.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace stubs
{
	class SmtpPeer : LoopbackServer
	{
		/// <summary>Every message received: its envelope recipients and its text as sent.</summary>
		internal readonly List<KeyValuePair<string[], string>> Messages = new List<KeyValuePair<string[], string>>();

		internal SmtpPeer(int port) : base(port)
		{
		}

		protected override void Session(NetworkStream stream)
		{
			StreamReader reader = new StreamReader(stream, Encoding.ASCII);
			StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
			List<string> recipients = new List<string>();
			writer.WriteLine("220 127.0.0.1 SMTP stand-in");
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				string command = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
				if (command == "QUIT")
				{
					writer.WriteLine("221 Bye");
					return;
				}
				if (command == "RCPT")
					recipients.Add(line.Substring(line.IndexOf(':') + 1).Trim(' ', '<', '>'));
				if (command == "RSET")
					recipients.Clear();
				// Any other command, unknown or out of order, gets 250 here, where an RFC 5321
				// server answers 500 to unknown commands and 503 to bad sequences such as RCPT
				// before MAIL.
				if (command != "DATA")
				{
					writer.WriteLine("250 OK");
					continue;
				}
				writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
				StringBuilder data = new StringBuilder();
				while ((line = reader.ReadLine()) != null && line != ".")
					data.Append(line.StartsWith(".") ? line.Substring(1) : line).Append("\r\n");
				Received(recipients.ToArray(), data.ToString());
				recipients.Clear();
				writer.WriteLine("250 OK: queued");
			}
		}

		void Received(string[] recipients, string message)
		{
			lock (Messages)
				Messages.Add(new KeyValuePair<string[], string>(recipients, message));
			Match subject = Regex.Match(message, "^Subject: (.*)$", RegexOptions.Multiline);
			Console.WriteLine("mail to {0}: {1}", String.Join(", ", recipients), subject.Groups[1].Value.Trim());
			foreach (Match attachment in Regex.Matches(message, "^Content-Disposition: attachment.*?(?:\r\n[ \t].*?)*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
				Console.WriteLine("  " + Regex.Replace(attachment.Value, "\\s+", " "));
		}
	}
}
