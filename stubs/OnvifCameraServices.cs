// Stands in for an ONVIF camera's SOAP 1.2 web services on http://127.0.0.1:<port>/onvif/...: the
// device service (GetCapabilities), the media service (video sources, their configurations,
// encoder configurations, profiles it creates, stream and snapshot URIs) and the PTZ service (its
// nodes, or whatever PtzService answers). It answers from the state it keeps and checks the
// WS-Security UsernameToken digest of every call but GetCapabilities against its user and
// password. OnvifCameraPeer starts it on its HTTP port.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace stubs
{
	public partial class OnvifCameraPeer
	{
		public OnvifCameraServices Services { get; private set; }

		partial void StartServices()
		{
			Services = new OnvifCameraServices(HttpPort);
		}

		partial void StopServices()
		{
			Services.Dispose();
		}
	}

	public class OnvifCameraServices : IDisposable
	{
		internal static readonly XNamespace Soap = "http://www.w3.org/2003/05/soap-envelope",
			Tt = "http://www.onvif.org/ver10/schema", Tds = "http://www.onvif.org/ver10/device/wsdl",
			Trt = "http://www.onvif.org/ver10/media/wsdl", Tptz = "http://www.onvif.org/ver20/ptz/wsdl",
			Ter = "http://www.onvif.org/ver10/error",
			Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd",
			Wsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";

		public readonly int Port;
		public readonly string User, Password;

		/// <summary>The calls answered, by the name of the request's body element; each gives the
		/// content of its response element.</summary>
		readonly Dictionary<string, Func<XElement, object>> operations = new Dictionary<string, Func<XElement, object>>();
		readonly List<XElement> sources = new List<XElement>(), sourceConfigurations = new List<XElement>(),
			encoders = new List<XElement>(), profiles = new List<XElement>(),
			ptzNodes = new List<XElement>(), ptzConfigurations = new List<XElement>();
		/// <summary>Answers a request (its body element) of the PTZ service first when set; null passes
		/// it on to the calls here.</summary>
		internal Func<XElement, XElement> PtzService;
		/// <summary>The PTZ service: position, zoom and presets (OnvifCameraPtz.cs).</summary>
		internal readonly OnvifCameraPtz Ptz = new OnvifCameraPtz();
		readonly HttpListener listener = new HttpListener();

		/// <summary>Serves on the port (0: a free one) with one 1920x1080 video source, three encoder
		/// configurations and one profile with a PTZ configuration.</summary>
		public OnvifCameraServices(int port = 0, string user = "admin", string password = "admin")
		{
			if (port == 0)
				port = LoopbackServer.FreePort();
			Port = port;
			User = user;
			Password = password;

			sources.Add(new XElement(Tt + "VideoSource", new XAttribute("token", "VideoSource_1"),
				new XElement(Tt + "Framerate", 25), Resolution(1920, 1080)));
			sourceConfigurations.Add(Configuration("VideoSourceConfig_1", "Video source 1", new XElement(Tt + "SourceToken", "VideoSource_1")));
			encoders.Add(Encoder("VideoEncoder_1", "main", "H264", 1920, 1080, 5));
			encoders.Add(Encoder("VideoEncoder_2", "sub", "H264", 1280, 720, 4));
			encoders.Add(Encoder("VideoEncoder_3", "mjpeg", "JPEG", 640, 480, 3));

			// Every call gets all three services, whatever Category the request names; an ONVIF
			// device answers only the categories asked for.
			operations["GetCapabilities"] = r => new XElement(Tds + "Capabilities",
				Service("Device", "device_service"), Service("Media", "media_service"), Service("PTZ", "ptz_service"));
			operations["GetVideoSources"] = r => sources.Select(s => Named(Trt + "VideoSources", s));
			operations["GetVideoSourceConfigurations"] = r => sourceConfigurations.Select(c => Named(Trt + "Configurations", c));
			operations["GetProfiles"] = r => profiles.Select(p => Profile(Trt + "Profiles", p));
			operations["GetProfile"] = r => Profile(Trt + "Profile", Find(profiles, r, "ProfileToken"));
			operations["CreateProfile"] = CreateProfile;
			operations["AddVideoSourceConfiguration"] = r => Use(Find(profiles, r, "ProfileToken"), "VideoSourceConfiguration", Find(sourceConfigurations, r, "ConfigurationToken"));
			operations["AddVideoEncoderConfiguration"] = r => Use(Find(profiles, r, "ProfileToken"), "VideoEncoderConfiguration", Find(encoders, r, "ConfigurationToken"));
			operations["GetCompatibleVideoEncoderConfigurations"] = CompatibleEncoders;
			operations["GetStreamUri"] = StreamUri;
			operations["GetSnapshotUri"] = r => new XElement(Trt + "MediaUri", new XElement(Tt + "Uri",
				"http://127.0.0.1:" + Port + "/onvif/snapshot/" + Token(Find(profiles, r, "ProfileToken")) + ".jpg"));
			ptzNodes.Add(new XElement(Tt + "PTZNode", new XAttribute("token", "PTZNode_1"), new XElement(Tt + "Name", "PTZ")));
			ptzConfigurations.Add(Configuration("PTZConfig_1", "PTZ", new XElement(Tt + "NodeToken", "PTZNode_1")));
			operations["GetNodes"] = r => ptzNodes.Select(n => Named(Tptz + "PTZNode", n));
			PtzService = Ptz.Answer;

			XElement first = new XElement("Profile", new XAttribute("token", "Profile_1"), new XAttribute("Name", "mainStream"));
			profiles.Add(first);
			Use(first, "VideoSourceConfiguration", sourceConfigurations[0]);
			Use(first, "VideoEncoderConfiguration", encoders[0]);
			Use(first, "PTZConfiguration", ptzConfigurations[0]);

			listener.Prefixes.Add("http://127.0.0.1:" + Port + "/onvif/");
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public string DeviceServiceAddress
		{
			get { return "http://127.0.0.1:" + Port + "/onvif/device_service"; }
		}

		public void Dispose()
		{
			listener.Close();
		}

		void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				Answer(context);
			}
		}

		void Answer(HttpListenerContext context)
		{
			XElement body;
			try
			{
				XElement envelope = XElement.Load(context.Request.InputStream);
				XElement request = envelope.Element(Soap + "Body").Elements().First();
				// GetCapabilities is the only call let through without a token; other ONVIF
				// pre-authentication calls such as GetSystemDateAndTime get NotAuthorized here.
				if (request.Name.LocalName != "GetCapabilities" && !LoggedIn(envelope.Descendants(Wsse + "UsernameToken").FirstOrDefault()))
					throw new SoapFault("NotAuthorized", "Sender not Authorized");
				Func<XElement, object> operation;
				lock (operations)
				{
					body = request.Name.Namespace == Tptz && PtzService != null ? PtzService(request) : null;
					if (body == null)
					{
						if (!operations.TryGetValue(request.Name.LocalName, out operation))
							throw new SoapFault("ActionNotSupported", "No " + request.Name.LocalName + " here");
						body = new XElement(request.Name.Namespace + (request.Name.LocalName + "Response"), operation(request));
					}
				}
				context.Response.StatusCode = 200;
			}
			catch (Exception error)
			{
				SoapFault fault = error as SoapFault ?? new SoapFault("InvalidArgVal", error.Message);
				// Every fault carries the code s:Sender, including ActionNotSupported, which ONVIF
				// devices report under env:Receiver.
				body = new XElement(Soap + "Fault", new XAttribute(XNamespace.Xmlns + "s", Soap), new XAttribute(XNamespace.Xmlns + "ter", Ter),
					new XElement(Soap + "Code", new XElement(Soap + "Value", "s:Sender"),
						new XElement(Soap + "Subcode", new XElement(Soap + "Value", "ter:" + fault.Subcode))),
					new XElement(Soap + "Reason", new XElement(Soap + "Text", new XAttribute(XNamespace.Xml + "lang", "en"), fault.Message)));
				// All faults go out with status 500, where the SOAP 1.2 HTTP binding gives a
				// Sender fault 400.
				context.Response.StatusCode = 500;
			}
			XElement reply = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap),
				new XAttribute(XNamespace.Xmlns + "tt", Tt), new XElement(Soap + "Body", body));
			byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString(SaveOptions.DisableFormatting));
			context.Response.ContentType = "application/soap+xml; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		/// <summary>Whether the token names the user and its digest is Base64(SHA1(nonce + created + password)).</summary>
		bool LoggedIn(XElement token)
		{
			// The password is always checked as a digest, whatever its Type attribute says, so a
			// PasswordText token is compared as if it were one; Created is not checked for age,
			// nor the nonce for reuse.
			if (token == null || (string)token.Element(Wsse + "Username") != User)
				return false;
			byte[] nonce = Convert.FromBase64String((string)token.Element(Wsse + "Nonce") ?? "");
			byte[] digested = nonce.Concat(Encoding.UTF8.GetBytes((string)token.Element(Wsu + "Created") + Password)).ToArray();
			using (SHA1 sha1 = SHA1.Create())
				return Convert.ToBase64String(sha1.ComputeHash(digested)) == (string)token.Element(Wsse + "Password");
		}

		object CreateProfile(XElement request)
		{
			string token = (string)request.Element(Trt + "Token") ?? "Profile_" + (profiles.Count + 1);
			if (profiles.Any(p => Token(p) == token))
				throw new SoapFault("ProfileExists", "Profile " + token + " exists");
			XElement profile = new XElement("Profile", new XAttribute("token", token), new XAttribute("Name", (string)request.Element(Trt + "Name")));
			profiles.Add(profile);
			return Profile(Trt + "Profile", profile);
		}

		/// <summary>The encoder configurations no wider than the video source of the profile.</summary>
		object CompatibleEncoders(XElement request)
		{
			XElement profile = Find(profiles, request, "ProfileToken");
			XElement source = sources.First(s => Token(s) == (string)Used(profile, "VideoSourceConfiguration").Element(Tt + "SourceToken"));
			return encoders.Where(e => Width(e) <= Width(source)).Select(e => Named(Trt + "Configurations", e));
		}

		object StreamUri(XElement request)
		{
			string token = Token(Find(profiles, request, "ProfileToken"));
			XElement setup = request.Element(Trt + "StreamSetup");
			string protocol = (string)setup.Element(Tt + "Transport").Element(Tt + "Protocol");
			string uri = protocol == "HTTP" ? "http://127.0.0.1:" + Port + "/onvif/rtsp/" + token
				: "rtsp://127.0.0.1:554/" + token + "?transport=" + protocol.ToLowerInvariant()
					+ ((string)setup.Element(Tt + "Stream") == "RTP-Multicast" ? "&multicast" : "");
			return new XElement(Trt + "MediaUri", new XElement(Tt + "Uri", uri));
		}

		/// <summary>Puts the configuration into the profile (the profile names it by its token), counting its use.</summary>
		object Use(XElement profile, string kind, XElement configuration)
		{
			XElement old = Used(profile, kind);
			if (old != null)
				old.SetElementValue(Tt + "UseCount", (int)old.Element(Tt + "UseCount") - 1);
			configuration.SetElementValue(Tt + "UseCount", (int)configuration.Element(Tt + "UseCount") + 1);
			profile.SetAttributeValue(kind, Token(configuration));
			return null;
		}

		XElement Used(XElement profile, string kind)
		{
			List<XElement> configurations = kind == "VideoSourceConfiguration" ? sourceConfigurations
				: kind == "VideoEncoderConfiguration" ? encoders : ptzConfigurations;
			return configurations.FirstOrDefault(c => Token(c) == (string)profile.Attribute(kind));
		}

		XElement Profile(XName name, XElement profile)
		{
			return new XElement(name, new XAttribute("token", Token(profile)), new XAttribute("fixed", "false"),
				new XElement(Tt + "Name", (string)profile.Attribute("Name")),
				new[] { "VideoSourceConfiguration", "VideoEncoderConfiguration", "PTZConfiguration" }
					.Where(kind => Used(profile, kind) != null).Select(kind => Named(Tt + kind, Used(profile, kind))));
		}

		static XElement Find(List<XElement> items, XElement request, string tokenElement)
		{
			string token = (string)request.Element(request.Name.Namespace + tokenElement);
			XElement item = items.FirstOrDefault(i => Token(i) == token);
			if (item == null)
				throw new SoapFault("InvalidArgVal", "No " + tokenElement + " " + token);
			return item;
		}

		static string Token(XElement item)
		{
			return (string)item.Attribute("token");
		}

		static int Width(XElement item)
		{
			return (int)item.Element(Tt + "Resolution").Element(Tt + "Width");
		}

		static XElement Named(XName name, XElement item)
		{
			return new XElement(name, item.Attributes(), item.Elements());
		}

		static XElement Resolution(int width, int height)
		{
			return new XElement(Tt + "Resolution", new XElement(Tt + "Width", width), new XElement(Tt + "Height", height));
		}

		static XElement Configuration(string token, string name, params object[] content)
		{
			return new XElement(Tt + "Configuration", new XAttribute("token", token),
				new XElement(Tt + "Name", name), new XElement(Tt + "UseCount", 0), content);
		}

		static XElement Encoder(string token, string name, string encoding, int width, int height, int quality)
		{
			return Configuration(token, name, new XElement(Tt + "Encoding", encoding), Resolution(width, height), new XElement(Tt + "Quality", quality));
		}

		XElement Service(string name, string path)
		{
			return new XElement(Tt + name, new XElement(Tt + "XAddr", "http://127.0.0.1:" + Port + "/onvif/" + path));
		}

		class SoapFault : Exception
		{
			internal readonly string Subcode;

			internal SoapFault(string subcode, string reason) : base(reason)
			{
				Subcode = subcode;
			}
		}
	}
}
