/*
 * Sends one WS-Discovery Probe as a SOAP 1.2 envelope over UDP and turns the answers into
 * EndpointDiscoveryMetadata. Probe builds the envelope with a fresh MessageID and sends it once
 * from a local port the system picks to Address:Port. It then receives on that same socket in
 * slices of at most 200 ms until the duration runs out or cancelled() returns true. Each datagram
 * goes to Matches, which accepts it only if its RelatesTo equals that MessageID and then parses
 * every ProbeMatch in it; found is called per match on Probe's thread. A datagram that is
 * malformed or belongs to another probe yields nothing and does not end the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Discovery;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace OnvifDiscovery
{
    /// <summary>
    /// WS-Discovery probe written by hand, since Mono's DiscoveryClient never returns replies: one
    /// UDP Probe for NetworkVideoTransmitter, and each ProbeMatch answering it turned into
    /// EndpointDiscoveryMetadata (address, types, scopes, XAddrs as listen URIs, version).
    /// </summary>
    public class WsDiscoveryProbe
    {
        /// <summary>Where the Probe goes: the WS-Discovery multicast group, 127.0.0.1 for tries and tests.</summary>
        public static string Address { get; set; } = "239.255.255.250";

        /// <summary>
        /// Address and Port are static, so a change applies to every later probe.
        /// </summary>
        public static int Port { get; set; } = 3702;

        static readonly XNamespace Soap = "http://www.w3.org/2003/05/soap-envelope";
        static readonly XNamespace Addressing = "http://schemas.xmlsoap.org/ws/2004/08/addressing";
        static readonly XNamespace Discovery = "http://schemas.xmlsoap.org/ws/2005/04/discovery";
        /// <summary>
        /// The dn prefix must be declared in the envelope because the Types value names
        /// dn:NetworkVideoTransmitter as plain text, which the receiver resolves through that
        /// prefix.
        /// </summary>
        static readonly XNamespace Network = "http://www.onvif.org/ver10/network/wsdl";

        /// <summary>
        /// Sends the Probe and calls found per ProbeMatch until duration has passed or cancelled()
        /// is true.
        /// </summary>
        public static void Probe(TimeSpan duration, Func<bool> cancelled, Action<EndpointDiscoveryMetadata> found)
        {
            // A new MessageID per call lets Matches drop replies to other probes, including late
            // ones to an earlier call.
            string messageId = "urn:uuid:" + Guid.NewGuid();
            XElement probe = new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "s", Soap),
                new XAttribute(XNamespace.Xmlns + "a", Addressing),
                new XAttribute(XNamespace.Xmlns + "d", Discovery),
                new XAttribute(XNamespace.Xmlns + "dn", Network),
                new XElement(Soap + "Header",
                    new XElement(Addressing + "Action", Discovery.NamespaceName + "/Probe"),
                    new XElement(Addressing + "MessageID", messageId),
                    new XElement(Addressing + "ReplyTo",
                        new XElement(Addressing + "Address", Addressing.NamespaceName + "/role/anonymous")),
                    new XElement(Addressing + "To", "urn:schemas-xmlsoap-org:ws:2005:04:discovery")),
                new XElement(Soap + "Body",
                    new XElement(Discovery + "Probe",
                        new XElement(Discovery + "Types", "dn:NetworkVideoTransmitter"))));
            // DisableFormatting keeps indentation whitespace out of the datagram.
            byte[] message = Encoding.UTF8.GetBytes(probe.ToString(SaveOptions.DisableFormatting));

            // The deadline is fixed before the send, so the whole call lasts about duration.
            DateTime end = DateTime.UtcNow + duration;
            // Port 0 lets the system choose the local port; replies come back to it because
            // ReplyTo is the anonymous role, meaning the sender.
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, 0)))
            {
                udp.Send(message, message.Length, new IPEndPoint(IPAddress.Parse(Address), Port));
                while (!cancelled())
                {
                    // Example: with 1250 ms left, the waits are 200 ms each until a last one of 50
                    // ms; Max(1, …) keeps a sub-millisecond remainder from casting to 0, which
                    // means wait forever.
                    double left = (end - DateTime.UtcNow).TotalMilliseconds;
                    if (left <= 0)
                        break;
                    // Short waits, so cancelled() is seen soon.
                    udp.Client.ReceiveTimeout = (int)Math.Max(1, Math.Min(left, 200));
                    IPEndPoint from = null;
                    byte[] reply;
                    try
                    {
                        // Blocks until a datagram arrives or the timeout ends; from receives the
                        // sender but is not used.
                        reply = udp.Receive(ref from);
                    }
                    catch (SocketException)
                    {
                        // Any receive error, the timeout included, throws SocketException;
                        // continuing re-checks cancelled() and the deadline.
                        continue;
                    }
                    // found runs synchronously, so a slow handler delays the next receive.
                    foreach (EndpointDiscoveryMetadata metadata in Matches(reply, messageId))
                        found(metadata);
                }
            }
        }

        /// <summary>The ProbeMatches of a reply to the Probe messageId; none for anything else or malformed.</summary>
        static List<EndpointDiscoveryMetadata> Matches(byte[] reply, string messageId)
        {
            List<EndpointDiscoveryMetadata> matches = new List<EndpointDiscoveryMetadata>();
            try
            {
                XDocument doc = XDocument.Load(new MemoryStream(reply));
                // Casting a missing RelatesTo gives null, which never equals messageId, so such a
                // reply is dropped.
                if ((string)doc.Descendants(Addressing + "RelatesTo").FirstOrDefault() != messageId)
                    return matches;
                foreach (XElement match in doc.Descendants(Discovery + "ProbeMatch"))
                {
                    EndpointDiscoveryMetadata metadata = new EndpointDiscoveryMetadata();
                    // A ProbeMatch missing EndpointReference or Address throws
                    // NullReferenceException, and the catch then discards every match of the
                    // reply.
                    metadata.Address = new EndpointAddress(((string)match.Element(Addressing + "EndpointReference").Element(Addressing + "Address")).Trim());
                    XElement types = match.Element(Discovery + "Types");
                    foreach (string type in Words(types))
                    {
                        // A type is a QName such as dn:NetworkVideoTransmitter, its prefix declared in the reply.
                        int colon = type.IndexOf(':');
                        // Example: for dn:NetworkVideoTransmitter, colon is 2, dn is resolved on
                        // the Types element, and the local name is NetworkVideoTransmitter.
                        // Without a colon, colon is -1, the default namespace applies and
                        // Substring(0) keeps the whole word. An undeclared prefix falls back to no
                        // namespace.
                        XNamespace ns = (colon > 0 ? types.GetNamespaceOfPrefix(type.Substring(0, colon)) : types.GetDefaultNamespace()) ?? XNamespace.None;
                        metadata.ContractTypeNames.Add(new XmlQualifiedName(type.Substring(colon + 1), ns.NamespaceName));
                    }
                    // Scopes and XAddrs are whitespace-separated URI lists; one malformed URI
                    // throws UriFormatException and discards the entire reply.
                    foreach (string scope in Words(match.Element(Discovery + "Scopes")))
                        metadata.Scopes.Add(new Uri(scope));
                    foreach (string xaddr in Words(match.Element(Discovery + "XAddrs")))
                        metadata.ListenUris.Add(new Uri(xaddr));
                    // A missing MetadataVersion gives 0; a non-numeric one throws FormatException
                    // and discards the reply.
                    metadata.Version = (int?)match.Element(Discovery + "MetadataVersion") ?? 0;
                    matches.Add(metadata);
                }
            }
            catch (Exception ex) when (ex is XmlException || ex is UriFormatException || ex is NullReferenceException || ex is FormatException)
            {
                // A reply that is not a well-formed ProbeMatches is not a camera.
                matches.Clear();
            }
            return matches;
        }

        static string[] Words(XElement list)
        {
            // A missing element gives an empty array; the null separator splits on any whitespace,
            // and RemoveEmptyEntries drops the empty pieces between runs of it.
            return ((string)list ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
