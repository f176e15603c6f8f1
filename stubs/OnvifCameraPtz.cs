// Stands in for an ONVIF camera's PTZ service (part of OnvifCameraServices): its PTZ nodes and
// the PTZ configurations that bind profiles to them.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace stubs
{
	partial class OnvifCameraServices
	{
		readonly List<XElement> ptzNodes = new List<XElement>(), ptzConfigurations = new List<XElement>();

		/// <summary>One pan/tilt/zoom node, its configuration, and the PTZ calls.</summary>
		void PtzService()
		{
			ptzNodes.Add(new XElement(Tt + "PTZNode", new XAttribute("token", "PTZNode_1"), new XElement(Tt + "Name", "PTZ")));
			ptzConfigurations.Add(Configuration("PTZConfig_1", "PTZ", new XElement(Tt + "NodeToken", "PTZNode_1")));

			operations["GetNodes"] = r => ptzNodes.Select(n => Named(Tptz + "PTZNode", n));
		}
	}
}
