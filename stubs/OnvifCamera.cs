// Stands in for OnvifCamera.Camera, another component of the console that is not in this source:
// the camera that ONVIF deep discovery hands over in FoundCamera, made from a found device and
// holding what it is made from.
using System.Runtime.InteropServices;

namespace OnvifCamera
{
	[ComVisible(true)]
	public class Camera
	{
		public string Name { get; }
		public string Hardware { get; }
		public string Address { get; }

		public Camera(string name, string hardware, string address)
		{
			Name = name;
			Hardware = hardware;
			Address = address;
		}
	}
}
