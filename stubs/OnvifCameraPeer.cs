// Stands in for an ONVIF camera (a NetworkVideoTransmitter) on 127.0.0.1. This file is its
// WS-Discovery responder: a Probe on UDP 127.0.0.1:3702 gets a ProbeMatch with the camera's uuid,
// name/hardware/location scopes and device service XAddr. Its SOAP services are in the other files
// of this partial class (OnvifCameraServices.cs, OnvifCameraPtz.cs), started and stopped through
// StartServices/StopServices.
using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace stubs
{
	public partial class OnvifCameraPeer : IDisposable
	{
		public const int DiscoveryPort = 3702;

		static readonly XNamespace Addressing = "http://schemas.xmlsoap.org/ws/2004/08/addressing";
		static readonly XNamespace Discovery = "http://schemas.xmlsoap.org/ws/2005/04/discovery";

		/// <summary>{0} message id, {1} the Probe's message id, {2} uuid, {3} scopes, {4} XAddrs.</summary>
		const string ProbeMatchesTemplate = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
			"<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://schemas.xmlsoap.org/ws/2004/08/addressing\"" +
			" xmlns:d=\"http://schemas.xmlsoap.org/ws/2005/04/discovery\" xmlns:dn=\"http://www.onvif.org/ver10/network/wsdl\">" +
			"<s:Header><a:Action>http://schemas.xmlsoap.org/ws/2005/04/discovery/ProbeMatches</a:Action>" +
			"<a:MessageID>urn:uuid:{0}</a:MessageID><a:RelatesTo>{1}</a:RelatesTo>" +
			"<a:To>http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous</a:To></s:Header>" +
			"<s:Body><d:ProbeMatches><d:ProbeMatch>" +
			"<a:EndpointReference><a:Address>{2}</a:Address></a:EndpointReference>" +
			"<d:Types>dn:NetworkVideoTransmitter</d:Types><d:Scopes>{3}</d:Scopes><d:XAddrs>{4}</d:XAddrs>" +
			"<d:MetadataVersion>1</d:MetadataVersion></d:ProbeMatch></d:ProbeMatches></s:Body></s:Envelope>";

		public string Name { get; }
		public string Hardware { get; }
		public string Location { get; }
		public int HttpPort { get; }
		public string Uuid { get; } = "urn:uuid:" + Guid.NewGuid();
		public string DeviceServiceUrl { get { return "http://127.0.0.1:" + HttpPort + "/onvif/device_service"; } }

		readonly UdpResponder udp;

		public OnvifCameraPeer(string name, string hardware, int httpPort, string location = "unknown")
		{
			Name = name;
			Hardware = hardware;
			Location = location;
			HttpPort = httpPort;
			udp = new UdpResponder(DiscoveryPort, (message, from) => ProbeMatches(message));
			StartServices();
		}

		partial void StartServices();
		partial void StopServices();

		public void Dispose()
		{
			udp.Dispose();
			StopServices();
		}

		/// <summary>The ProbeMatches answering a Probe for any type or for NetworkVideoTransmitter; else null.</summary>
		byte[] ProbeMatches(byte[] message)
		{
			XDocument probe;
			try
			{
				probe = XDocument.Load(new MemoryStream(message));
			}
			catch (XmlException)
			{
				return null;
			}
			XElement request = probe.Descendants(Discovery + "Probe").FirstOrDefault();
			if (request == null)
				return null;
			string[] types = ((string)request.Element(Discovery + "Types") ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (types.Length > 0 && !types.Any(t => t.Split(':').Last() == "NetworkVideoTransmitter"))
				return null;

			string scopes = string.Join(" ",
				"onvif://www.onvif.org/type/video_encoder",
				"onvif://www.onvif.org/name/" + Uri.EscapeDataString(Name),
				"onvif://www.onvif.org/hardware/" + Uri.EscapeDataString(Hardware),
				"onvif://www.onvif.org/location/" + Uri.EscapeDataString(Location));
			string reply = string.Format(ProbeMatchesTemplate, Guid.NewGuid(),
				SecurityElement.Escape((string)probe.Descendants(Addressing + "MessageID").FirstOrDefault() ?? ""),
				Uuid, scopes, DeviceServiceUrl);
			return Encoding.UTF8.GetBytes(reply);
		}
	}
}
