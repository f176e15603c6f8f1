using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace dorraNo.ONVIF.PTZ.ONVIFDeviceManagement
{
	[XmlType(Namespace = "http://www.onvif.org/ver10/schema")]
	[GeneratedCode("System.Xml", "4.0.30319.18408")]
	[Serializable]
	public enum AutoFocusMode
	{
		AUTO,
		MANUAL
	}
}
