/*
 * Checks DeviceInfo against local OnvifCameraServices: login and its failure, the listed video
 * sources, profiles and PTZ nodes, profile creation, and stream and snapshot URLs. It also covers
 * DeviceDiscovery over WS-Discovery and the order VideoEncoderConfigurationComparer puts encoder
 * configurations in. LoggedIn builds a DeviceInfo for the device service address and sets the
 * credentials that every case then relies on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using dorraNo.ONVIF;
using dorraNo.ONVIF.ONVIFMedia;
using stubs;
using Xunit;

namespace dorraNo.Tests
{
	public class OnvifTests
	{
		/// <summary>
		/// User name and default password are both "admin"; pass another password to see the login
		/// fail.
		/// </summary>
		static DeviceInfo LoggedIn(OnvifCameraServices camera, string password = "admin")
		{
			DeviceInfo device = new DeviceInfo(camera.DeviceServiceAddress);
			device.SetAuthentication("admin", password);
			return device;
		}

		[Fact]
		public void LogsInAndListsSourcesProfilesAndNodes()
		{
			using (OnvifCameraServices camera = new OnvifCameraServices())
			{
				DeviceInfo device = LoggedIn(camera);
				Assert.Equal(DeviceInfoStatus.Connected, device.Status);
				dorraNo.ONVIF.VideoSource source = device.VideoSources.Cast<dorraNo.ONVIF.VideoSource>().Single();
				Assert.Equal(new[] { "VideoSource_1", "1920" }, new[] { source.Token, source.Width.ToString() });
				StreamProfile profile = device.Profiles.Cast<StreamProfile>().Single();
				Assert.Equal(new[] { "Profile_1", "mainStream", "VideoSource_1", "H264" }, new[] { profile.Token, profile.Name, profile.VideoSourceToken, profile.Encoding });
				Assert.Equal("PTZNode_1", device.PtzNodes.Cast<PtzNode>().Single().Token);
				// GetPTZNodeForSource maps the source to the camera's single PTZ node.
				Assert.Equal("PTZNode_1", device.GetPTZNodeForSource(source).Token);
			}
		}

		static VideoEncoderConfiguration Encoder(string spec)
		{
			// Fields are split on spaces: token and Name both take the first, then come the
			// encoding name, width, quality and use count.
			string[] v = spec.Split(' ');
			return new VideoEncoderConfiguration
			{
				token = v[0], Name = v[0], Encoding = (VideoEncoding)Enum.Parse(typeof(VideoEncoding), v[1]),
				Resolution = new VideoResolution { Width = int.Parse(v[2]) }, Quality = float.Parse(v[3]), UseCount = int.Parse(v[4]),
			};
		}

		// Wanted: H264, 1280 wide, quality 5. Each case: "name encoding width quality usecount", first before second.
		[Theory]
		[InlineData("b H264 1920 5 0", "a JPEG 1280 5 0")]           // the wanted encoding first
		[InlineData("b H264 1920 5 0", "a H264 1280 5 2")]           // fewer users first
		[InlineData("b H264 1024 5 0", "a H264 1920 5 0")]           // the closer width, below or above
		[InlineData("b H264 1152 5 0", "a H264 1408 5 0")]           // equal distance: below first
		[InlineData("a H264 1024 5 0", "b H264 1024 5 0")]           // equal widths: on to name
		[InlineData("b H264 1280 4 0", "a H264 1280 8 0")]           // the closer quality
		[InlineData("b H264 1280 7 0", "a H264 1280 3 0")]           // equal distance: the higher quality
		[InlineData("b-main H264 1920 1 1", "a-multiview H264 1280 5 0")] // multiview last
		[InlineData("b-main H264 1920 1 0", "a-user H264 1280 5 0")] // user last
		public void EncoderConfigurationsRankTheSameBothWays(string first, string second)
		{
			// With a wanted width of 1280, 1152 and 1408 are both 128 away. With quality 5, 7 and
			// 3 are both 2 away, so those cases reach the tie-breaks.
			VideoEncoderConfigurationComparer comparer = new VideoEncoderConfigurationComparer(VideoEncoding.H264, new Size(1280, 720), 5);
			Assert.Equal(new[] { -1, 1 }, new[] { Math.Sign(comparer.Compare(Encoder(first), Encoder(second))), Math.Sign(comparer.Compare(Encoder(second), Encoder(first))) });
		}

		[Fact]
		public void AWrongPasswordAsksForAuthentication()
		{
			using (OnvifCameraServices camera = new OnvifCameraServices())
			{
				DeviceInfo device = LoggedIn(camera, "wrong");
				Assert.Equal(DeviceInfoStatus.AuthenticationRequired, device.Status);
				// Status records the failure as AuthenticationRequired and StatusText holds the
				// reason.
				Assert.Contains("not Authorized", device.StatusText);
			}
		}

		[Fact]
		public void CreatesAProfileWithTheBestCompatibleEncoder()
		{
			using (OnvifCameraServices camera = new OnvifCameraServices())
			{
				DeviceInfo device = LoggedIn(camera);
				// CreateProfile takes the source, a name and a token, in that order.
				StreamProfile created = device.CreateProfile(device.VideoSource("VideoSource_1"), "cctv", "cctv_1");
				// VideoEncoder_1 (1920) is in use by Profile_1, so the unused 1280 H264 one wins.
				Assert.Equal(new[] { "cctv_1", "cctv", "VideoSource_1", "H264", "1280" },
					new[] { created.Token, created.Name, created.VideoSourceToken, created.Encoding, created.Width.ToString() });
				// Profile looks up by token and returns the very instance CreateProfile gave back.
				Assert.Same(created, device.Profile("cctv_1"));
			}
		}

		[Fact]
		public void GivesStreamAndSnapshotUrls()
		{
			using (OnvifCameraServices camera = new OnvifCameraServices())
			{
				DeviceInfo device = LoggedIn(camera);
				// Asking for multicast adds transport=udp&multicast to the RTSP address; the
				// snapshot URL is served on the camera's own HTTP port.
				Assert.Equal("rtsp://127.0.0.1:554/Profile_1?transport=udp&multicast", device.GetProfileVideoUrl(device.Profile("Profile_1"), StreamingProtocol.Multicast));
				Assert.Equal("http://127.0.0.1:" + camera.Port + "/onvif/snapshot/Profile_1.jpg", device.GetProfileSnapshotUrl(device.Profile("Profile_1")));
			}
		}

		[Fact]
		public void DiscoversTheCameraAndCancels()
		{
			OnvifDiscovery.WsDiscoveryProbe.Address = "127.0.0.1";
			using (OnvifCameraPeer peer = new OnvifCameraPeer("Front Door", "X100", 8080, "Hall"))
			{
				DeviceDiscovery discovery = new DeviceDiscovery();
				List<DeviceInfo> found = new List<DeviceInfo>();
				ManualResetEvent complete = new ManualResetEvent(false);
				// Cancelling from the first FoundDevice keeps the list to one, and FindComplete is
				// still raised after the cancel.
				discovery.FoundDevice += device =>
				{
					found.Add(device);
					discovery.CancelGetDevices();
				};
				discovery.FindComplete += () => complete.Set();
				discovery.BeginGetDevices(30);
				Assert.True(complete.WaitOne(5000));

				DeviceInfo camera = Assert.Single(found);
				// camera.Uuid is peer.Uuid without its first nine characters, and a device found
				// only by discovery reports Pending.
				Assert.Equal(new[] { peer.Uuid.Substring(9), "Front Door", "X100", "Hall", "NetworkVideoTransmitter", peer.DeviceServiceUrl, "Pending" },
					new[] { camera.Uuid, camera.Name, camera.Hardware, camera.Location, camera.Types.Single(), camera.ListenUrls.Single(), camera.Status.ToString() });
			}
		}
	}
}
