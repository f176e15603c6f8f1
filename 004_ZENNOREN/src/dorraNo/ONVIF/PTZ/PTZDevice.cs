using System;
using System.Linq;
using System.Runtime.InteropServices;
using dorraNo.ONVIF.ONVIFPTZ;
using dorraNo.Utils;
using ZENNOREN;

namespace dorraNo.ONVIF.PTZ
{
	/// <summary>
	/// The console's PTZ driver for ONVIF cameras: steers the PTZ node of one media profile through
	/// the camera's PTZ service, logged in as a DeviceInfo. Positions and amounts are in the
	/// camera's generic (normalised) spaces: pan and tilt -1 to 1, zoom 0 to 1.
	/// </summary>
	[Guid("9D577A00-B754-4063-909F-940FF0528A03")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class PTZDevice : _PTZDevice, _PTZDevice2, _PTZContinuousControl
	{
		DeviceInfo camera;
		string profileToken;
		PTZNode node;
		Capabilities capabilities;

		/// <summary>
		/// Options: the camera's device service address, the user name, the password and,
		/// optionally, the token of the profile to steer (else the first profile with a PTZ
		/// configuration). Returns whether the camera answered, took the login and has that profile.
		/// </summary>
		public bool Connect(ref Array Options)
		{
			Close();
			string[] options = Options.Cast<object>().Select(o => o as string).ToArray();
			string token = options.Length > 3 ? options[3] : null;
			try
			{
				DeviceInfo device = new DeviceInfo(options[0]);
				if (!device.SetAuthentication(options[1], options[2]))
					throw new Exception(device.StatusText);
				StreamProfile profile = device.Profiles.Cast<StreamProfile>().FirstOrDefault(p => p.PtzNodeToken != null && (token == null || p.Token == token));
				if (profile == null)
					throw new Exception("No profile " + token + " with a PTZ configuration");
				node = device.PtzNode(profile.PtzNodeToken).Node;
				profileToken = profile.Token;
				capabilities = CapabilitiesOf(node);
				camera = device;
				return true;
			}
			catch (Exception ex)
			{
				Log("Connect to " + options[0], ex);
				Close();
				return false;
			}
		}

		public bool Connected
		{
			get { return camera != null; }
		}

		public Capabilities Capabilities
		{
			get { return capabilities; }
		}

		static Capabilities CapabilitiesOf(PTZNode node)
		{
			PTZSpaces spaces = node.SupportedPTZSpaces ?? new PTZSpaces();
			Capabilities result = 0;
			if (Any(spaces.AbsolutePanTiltPositionSpace) || Any(spaces.RelativePanTiltTranslationSpace) || Any(spaces.ContinuousPanTiltVelocitySpace))
				result |= Capabilities.CapabilityPan | Capabilities.CapabilityTilt;
			if (Any(spaces.AbsoluteZoomPositionSpace) || Any(spaces.RelativeZoomTranslationSpace) || Any(spaces.ContinuousZoomVelocitySpace))
				result |= Capabilities.CapabilityZoom;
			if (node.MaximumNumberOfPresets > 0)
				result |= Capabilities.CapabilityPreset;
			if (node.HomeSupported)
				result |= Capabilities.CapabilityHome;
			if (Any(spaces.ContinuousPanTiltVelocitySpace))
				result |= Capabilities.CapabilityContinuousMove;
			if (Any(spaces.ContinuousZoomVelocitySpace))
				result |= Capabilities.CapabilityContinuousZoom;
			if (Any(spaces.RelativePanTiltTranslationSpace) || Any(spaces.RelativeZoomTranslationSpace))
				result |= Capabilities.CapabilityRelativeControl;
			return result;
		}

		static bool Any(SpaceDescription[] spaces)
		{
			return spaces != null && spaces.Length > 0;
		}

		#region Position

		public float Pan
		{
			get { return Position(p => p.PanTilt?.x); }
		}

		public float Tilt
		{
			get { return Position(p => p.PanTilt?.y); }
		}

		public float ZoomLevel
		{
			get { return Position(p => p.Zoom?.x); }
		}

		float Position(Func<PTZVector, float?> part)
		{
			float? value = null;
			Call("GetStatus", c => value = part(c.GetStatus(profileToken).Position ?? new PTZVector()));
			return value ?? 0;
		}

		#endregion

		#region Absolute moves

		public bool MoveTo(float Pan, float Tilt)
		{
			return Call("AbsoluteMove", c => c.AbsoluteMove(profileToken, Vector(Pan, Tilt, null)));
		}

		public void MoveTo(float Pan, float Tilt, float Zoom)
		{
			Call("AbsoluteMove", c => c.AbsoluteMove(profileToken, Vector(Pan, Tilt, Zoom)));
		}

		public void SetPanTilt(float Pan, float Tilt)
		{
			MoveTo(Pan, Tilt);
		}

		public void ZoomTo(float Zoom)
		{
			Call("AbsoluteMove", c => c.AbsoluteMove(profileToken, Vector(null, null, Zoom)));
		}

		#endregion

		#region Relative moves

		/// <summary>Moves by Angle (a generic translation) in the direction's vertical and horizontal parts.</summary>
		public bool Move(Directions Direction, float Angle = 5f)
		{
			float pan = (Direction & Directions.DirectionLeft) != 0 ? -Angle : (Direction & Directions.DirectionRight) != 0 ? Angle : 0;
			float tilt = (Direction & Directions.DirectionUp) != 0 ? Angle : (Direction & Directions.DirectionDown) != 0 ? -Angle : 0;
			return MoveBoth(pan, tilt);
		}

		void _PTZDevice2.Move(Directions Direction, float Angle)
		{
			Move(Direction, Angle);
		}

		public bool MoveBoth(float PanAngle, float TiltAngle)
		{
			return Call("RelativeMove", c => c.RelativeMove(profileToken, Vector(PanAngle, TiltAngle, null)));
		}

		void _PTZDevice2.MoveBoth(float PanAngle, float TiltAngle)
		{
			MoveBoth(PanAngle, TiltAngle);
		}

		public bool Zoom(Zooms ZoomLevel)
		{
			return Zoom(ZoomLevel, 0.25f);
		}

		void _PTZDevice2.Zoom(Zooms Direction, float Amount)
		{
			Zoom(Direction, Amount);
		}

		public bool Zoom(Zooms Direction, float Amount)
		{
			return Call("RelativeMove", c => c.RelativeMove(profileToken, Vector(null, null, Direction == Zooms.ZoomIn ? Amount : -Amount)));
		}

		#endregion

		#region Continuous moves

		public void ContinuousMove(float Pan, float Tilt)
		{
			Call("ContinuousMove", c => c.ContinuousMove(profileToken, Vector(Pan, Tilt, null)));
		}

		public void ContinuousZoom(float Amount)
		{
			Call("ContinuousMove", c => c.ContinuousMove(profileToken, Vector(null, null, Amount)));
		}

		public void StopContinuous()
		{
			Call("Stop", c => c.Stop(profileToken, true, true));
		}

		#endregion

		#region Home and presets

		public bool Home()
		{
			return Call("GotoHomePosition", c => c.GotoHomePosition(profileToken));
		}

		/// <summary>The number of preset slots; presets are the camera's presets named 1 to PresetCount.</summary>
		public int PresetCount()
		{
			return node == null ? 0 : node.MaximumNumberOfPresets;
		}

		/// <summary>Goes to the preset named by the number; false where the camera has none.</summary>
		public bool PresetGoto(int Preset)
		{
			PTZPreset preset = null;
			return Call("GetPresets", c => preset = FindPreset(c, Preset)) && preset != null
				&& Call("GotoPreset", c => c.GotoPreset(profileToken, preset.token));
		}

		/// <summary>Saves the position as the preset named by the number, replacing one of that name.</summary>
		public bool PresetSave(int Preset)
		{
			return Call("SetPreset", c => c.SetPreset(profileToken, Preset.ToString(), FindPreset(c, Preset)?.token));
		}

		PTZPreset FindPreset(PTZClient ptz, int number)
		{
			string name = number.ToString();
			return (ptz.GetPresets(profileToken) ?? new PTZPreset[0]).FirstOrDefault(p => p.Name == name);
		}

		#endregion

		/// <summary>This driver has no imaging control.</summary>
		public bool Iris(Iris IrisLevel)
		{
			return false;
		}

		/// <summary>This driver has no imaging control.</summary>
		public bool Focus(Focus FocusLevel)
		{
			return false;
		}

		public object Disconnect()
		{
			Close();
			return null;
		}

		void _PTZDevice2.Disconnect()
		{
			Close();
		}

		void Close()
		{
			camera = null;
			node = null;
			profileToken = null;
			capabilities = 0;
		}

		static PTZVector Vector(float? pan, float? tilt, float? zoom)
		{
			return new PTZVector
			{
				PanTilt = pan.HasValue ? new Vector2D { x = pan.Value, y = tilt.Value } : null,
				Zoom = zoom.HasValue ? new Vector1D { x = zoom.Value } : null
			};
		}

		/// <summary>Runs one PTZ call; false (and a log entry) where it fails or nothing is connected.</summary>
		bool Call(string operation, Action<PTZClient> call)
		{
			if (camera == null)
				return false;
			try
			{
				return camera.Ptz(c => { call(c); return true; });
			}
			catch (Exception ex)
			{
				Log(operation, ex);
				return false;
			}
		}

		static void Log(string operation, Exception ex)
		{
			Logging.LogEntry("ONVIF PTZ " + operation + " failed: " + ex.Message, LogFeatures.PTZ, LogStatus.Error);
		}
	}
}
