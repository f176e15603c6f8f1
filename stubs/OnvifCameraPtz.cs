// Stands in for the PTZ service (http://www.onvif.org/ver20/ptz/wsdl) of an ONVIF camera: one
// pan/tilt/zoom node in the generic spaces (pan and tilt -1 to 1, zoom 0 to 1), keeping a position,
// zoom and presets and moving them as asked. OnvifCameraServices hands it each PTZ request body.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using static stubs.OnvifCameraServices;

namespace stubs
{
	class OnvifCameraPtz
	{
		const string Spaces = "http://www.onvif.org/ver10/tptz/";

		const string NodeToken = "PTZNode_1";
		/// <summary>Whether the node has a zoom lens (zoom spaces, zoom in the position).</summary>
		internal bool HasZoom = true;
		internal int MaximumNumberOfPresets = 8;

		float pan, tilt, zoom;
		float panSpeed, tiltSpeed, zoomSpeed;
		DateTime moveStart;
		readonly Dictionary<string, Preset> presets = new Dictionary<string, Preset>();
		int nextPreset = 1;

		class Preset
		{
			internal string Name;
			internal float Pan, Tilt, Zoom;
		}

		/// <summary>The response to a PTZ request body; null for a call it does not know.</summary>
		internal XElement Answer(XElement request)
		{
			Settle();
			// The ProfileToken of a request is never read, so every profile, known or not, drives
			// this one node, where an ONVIF camera faults on an unknown token.
			XElement response = new XElement(Tptz + (request.Name.LocalName + "Response"));
			switch (request.Name.LocalName)
			{
				case "GetNodes":
					response.Add(Node(Tptz + "PTZNode"));
					break;
				case "GetStatus":
					response.Add(new XElement(Tptz + "PTZStatus",
						Vector(Tt + "Position", pan, tilt, zoom, "Position"),
						new XElement(Tt + "MoveStatus",
							new XElement(Tt + "PanTilt", panSpeed != 0 || tiltSpeed != 0 ? "MOVING" : "IDLE"),
							new XElement(Tt + "Zoom", zoomSpeed != 0 ? "MOVING" : "IDLE")),
						new XElement(Tt + "UtcTime", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"))));
					break;
				// Absolute and relative moves land at once and any Speed element is ignored,
				// unlike a real pan/tilt head, which travels to the target over time.
				case "AbsoluteMove":
					Move(request.Element(Tptz + "Position"), false);
					break;
				case "RelativeMove":
					Move(request.Element(Tptz + "Translation"), true);
					break;
				// A Timeout element is ignored, so the move goes on, and GetStatus reports MOVING,
				// until a Stop arrives.
				case "ContinuousMove":
					XElement velocity = request.Element(Tptz + "Velocity");
					panSpeed = Coordinate(velocity, "PanTilt", "x", panSpeed);
					tiltSpeed = Coordinate(velocity, "PanTilt", "y", tiltSpeed);
					zoomSpeed = HasZoom ? Coordinate(velocity, "Zoom", "x", zoomSpeed) : 0;
					moveStart = DateTime.UtcNow;
					break;
				case "Stop":
					if ((string)request.Element(Tptz + "PanTilt") != "false")
						panSpeed = tiltSpeed = 0;
					if ((string)request.Element(Tptz + "Zoom") != "false")
						zoomSpeed = 0;
					break;
				case "GotoHomePosition":
					// Home is fixed at pan, tilt and zoom zero here; SetHomePosition is not among
					// the calls answered.
					pan = tilt = zoom = 0;
					break;
				case "GetPresets":
					foreach (KeyValuePair<string, Preset> p in presets)
						response.Add(new XElement(Tptz + "Preset", new XAttribute("token", p.Key),
							new XElement(Tt + "Name", p.Value.Name),
							Vector(Tt + "PTZPosition", p.Value.Pan, p.Value.Tilt, p.Value.Zoom, "Position")));
					break;
				case "GotoPreset":
					Preset preset;
					if (!presets.TryGetValue((string)request.Element(Tptz + "PresetToken") ?? "", out preset))
						throw new ArgumentException("No such preset");
					pan = preset.Pan;
					tilt = preset.Tilt;
					zoom = preset.Zoom;
					break;
				case "SetPreset":
					string token = (string)request.Element(Tptz + "PresetToken");
					if (string.IsNullOrEmpty(token))
					{
						if (presets.Count >= MaximumNumberOfPresets)
							throw new ArgumentException("Too many presets");
						token = (nextPreset++).ToString();
					}
					else if (!presets.ContainsKey(token))
						throw new ArgumentException("No such preset");
					presets[token] = new Preset { Name = (string)request.Element(Tptz + "PresetName") ?? token, Pan = pan, Tilt = tilt, Zoom = zoom };
					response.Add(new XElement(Tptz + "PresetToken", token));
					break;
				// RemovePreset, part of the ONVIF PTZ service, lands here and is not supported.
				default:
					return null;
			}
			return response;
		}

		/// <summary>Carries a continuous move forward to now (speed 1 crosses one unit a second).</summary>
		void Settle()
		{
			DateTime now = DateTime.UtcNow;
			float seconds = (float)(now - moveStart).TotalSeconds;
			moveStart = now;
			pan = Clamp(pan + panSpeed * seconds, -1);
			tilt = Clamp(tilt + tiltSpeed * seconds, -1);
			zoom = Clamp(zoom + zoomSpeed * seconds, 0);
		}

		void Move(XElement vector, bool relative)
		{
			pan = Clamp(Coordinate(vector, "PanTilt", "x", relative ? 0 : pan) + (relative ? pan : 0), -1);
			tilt = Clamp(Coordinate(vector, "PanTilt", "y", relative ? 0 : tilt) + (relative ? tilt : 0), -1);
			if (HasZoom)
				zoom = Clamp(Coordinate(vector, "Zoom", "x", relative ? 0 : zoom) + (relative ? zoom : 0), 0);
		}

		static float Coordinate(XElement vector, string part, string axis, float missing)
		{
			XAttribute value = vector?.Element(Tt + part)?.Attribute(axis);
			return value == null ? missing : float.Parse(value.Value, CultureInfo.InvariantCulture);
		}

		static float Clamp(float value, float min)
		{
			return Math.Max(min, Math.Min(1, value));
		}

		XElement Vector(XName name, float x, float y, float z, string space)
		{
			return new XElement(name,
				new XElement(Tt + "PanTilt", new XAttribute("x", x), new XAttribute("y", y),
					new XAttribute("space", Spaces + "PanTiltSpaces/" + space + "GenericSpace")),
				HasZoom ? new XElement(Tt + "Zoom", new XAttribute("x", z),
					new XAttribute("space", Spaces + "ZoomSpaces/" + space + "GenericSpace")) : null);
		}

		XElement Node(XName name)
		{
			return new XElement(name, new XAttribute("token", NodeToken),
				new XElement(Tt + "Name", "PTZ"),
				new XElement(Tt + "SupportedPTZSpaces",
					Space("AbsolutePanTiltPositionSpace", "PanTiltSpaces/PositionGenericSpace", -1, true),
					HasZoom ? Space("AbsoluteZoomPositionSpace", "ZoomSpaces/PositionGenericSpace", 0, false) : null,
					Space("RelativePanTiltTranslationSpace", "PanTiltSpaces/TranslationGenericSpace", -1, true),
					HasZoom ? Space("RelativeZoomTranslationSpace", "ZoomSpaces/TranslationGenericSpace", -1, false) : null,
					Space("ContinuousPanTiltVelocitySpace", "PanTiltSpaces/VelocityGenericSpace", -1, true),
					HasZoom ? Space("ContinuousZoomVelocitySpace", "ZoomSpaces/VelocityGenericSpace", -1, false) : null),
				new XElement(Tt + "MaximumNumberOfPresets", MaximumNumberOfPresets),
				new XElement(Tt + "HomeSupported", "true"));
		}

		static XElement Space(string name, string uri, float min, bool twoAxes)
		{
			return new XElement(Tt + name, new XElement(Tt + "URI", Spaces + uri),
				Range("XRange", min), twoAxes ? Range("YRange", min) : null);
		}

		static XElement Range(string name, float min)
		{
			return new XElement(Tt + name, new XElement(Tt + "Min", min), new XElement(Tt + "Max", 1));
		}
	}
}
