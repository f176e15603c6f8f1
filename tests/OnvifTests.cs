using System;
using System.Drawing;
using System.Linq;
using dorraNo.ONVIF;
using dorraNo.ONVIF.ONVIFMedia;
using stubs;
using Xunit;

namespace dorraNo.Tests
{
	public class OnvifTests
	{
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
				Assert.Equal("PTZNode_1", device.GetPTZNodeForSource(source).Token);
			}
		}

		[Fact]
		public void AWrongPasswordAsksForAuthentication()
		{
			using (OnvifCameraServices camera = new OnvifCameraServices())
			{
				DeviceInfo device = LoggedIn(camera, "wrong");
				Assert.Equal(DeviceInfoStatus.AuthenticationRequired, device.Status);
				Assert.Contains("not Authorized", device.StatusText);
			}
		}

		[Fact]
		public void CreatesAProfileWithTheBestEncoderAndGivesItsUrls()
		{
			using (OnvifCameraServices camera = new OnvifCameraServices())
			{
				DeviceInfo device = LoggedIn(camera);
				StreamProfile created = device.CreateProfile(device.VideoSource("VideoSource_1"), "cctv", "cctv_1");
				Assert.Equal(new[] { "cctv_1", "cctv", "VideoSource_1", "H264", "1280" },
					new[] { created.Token, created.Name, created.VideoSourceToken, created.Encoding, created.Width.ToString() });
				Assert.Same(created, device.Profile("cctv_1"));
				Assert.Equal("rtsp://127.0.0.1:554/cctv_1?transport=rtsp", device.GetProfileVideoUrl(created, StreamingProtocol.RTSP));
				Assert.Equal("http://127.0.0.1:" + camera.Port + "/onvif/snapshot/cctv_1.jpg", device.GetProfileSnapshotUrl(created));
			}
		}
	}
}
