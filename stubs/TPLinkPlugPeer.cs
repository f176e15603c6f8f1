// Stands in for a TP-Link smart plug on the local network: it answers the sysinfo query on UDP
// 127.0.0.1:9999 with its sysinfo (alias = its name, dev_name and model = its model), encoded with
// the protocol's autokey XOR behind the four-byte length that the discovery's decoder skips.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace stubs
{
	public class TPLinkPlugPeer : IDisposable
	{
		public const int Port = 9999;

		public string Name { get; }
		public string Model { get; }
		/// <summary>Where the last query came from.</summary>
		public IPEndPoint Asker { get; private set; }

		readonly UdpResponder udp;

		public TPLinkPlugPeer(string name, string model)
		{
			Name = name;
			Model = model;
			udp = new UdpResponder(Port, Answer);
		}

		public void Dispose()
		{
			udp.Dispose();
		}

		/// <summary>The encoded sysinfo for a sysinfo query; null for anything else.</summary>
		byte[] Answer(byte[] query, IPEndPoint from)
		{
			if (!Encoding.UTF8.GetString(Autokey(query, false)).Contains("\"get_sysinfo\""))
				return null;
			Asker = from;
			string sysinfo = "{\"system\":{\"get_sysinfo\":{\"err_code\":0,\"sw_ver\":\"1.0.0\",\"hw_ver\":\"1.0\"," +
				"\"type\":\"IOT.SMARTPLUGSWITCH\",\"model\":" + Quote(Model) + ",\"alias\":" + Quote(Name) +
				",\"dev_name\":" + Quote(Model) + ",\"icon_hash\":\"\",\"relay_state\":0}}}";
			byte[] body = Autokey(Encoding.UTF8.GetBytes(sysinfo), true);
			List<byte> reply = new List<byte>(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(body.Length)));
			reply.AddRange(body);
			return reply.ToArray();
		}

		/// <summary>
		/// The autokey XOR: each byte is XORed with the previous cipher byte, the first with 0xab.
		/// </summary>
		static byte[] Autokey(byte[] data, bool encode)
		{
			byte[] result = new byte[data.Length];
			byte key = 0xab;
			for (int i = 0; i < data.Length; i++)
			{
				result[i] = (byte)(key ^ data[i]);
				key = encode ? result[i] : data[i];
			}
			return result;
		}

		static string Quote(string value)
		{
			return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
		}
	}
}
