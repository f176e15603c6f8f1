using System;
using System.Linq;
using System.Threading;
using dorraNo.iDomain;
using stubs;
using Xunit;

namespace dorraNo.Tests
{
	public class IDomainTests : IDisposable
	{
		readonly RemoteConsolePeer peer = new RemoteConsolePeer();
		readonly iDomain.iDomain domain = new iDomain.iDomain();

		public void Dispose()
		{
			domain.Dispose();
			peer.Dispose();
		}

		RemoteConsole Add(string auth = "admin:secret", bool monitor = true)
		{
			RemoteConsole console = ((_RemoteConsoles)domain.Consoles).Add("remote", "127.0.0.1:" + peer.Port);
			console.AuthenticationDetails = auth;
			// The console pings once by itself when it is made; a Ping that catches that one
			// starting returns at once, so let it end first.
			console.Ping();
			console.Monitor = monitor;
			return console;
		}

		/// <summary>Waits (up to 15 s) until the stand-in's state shows what a request did.</summary>
		void WaitFor(Func<bool> condition)
		{
			for (int i = 0; i < 150 && !Locked(condition); i++)
				Thread.Sleep(100);
			Assert.True(Locked(condition));
		}

		bool Locked(Func<bool> condition)
		{
			lock (peer.Data)
				return condition();
		}

		/// <summary>Reads Devices (which keeps it polled) until the next DeviceListUpdated.</summary>
		static Devices NextDeviceList(RemoteConsole console)
		{
			ManualResetEvent updated = new ManualResetEvent(false);
			EventHandler<RemoteConsole.DeviceListUpdatedEventArgs> handler = (sender, e) => updated.Set();
			console.DeviceListUpdated += handler;
			for (int i = 0; i < 30 && !updated.WaitOne(500); i++)
				GC.KeepAlive(console.Devices);
			console.DeviceListUpdated -= handler;
			Assert.True(updated.WaitOne(0));
			return console.Devices;
		}

		[Theory]
		[InlineData("running", "armed", ConsoleState.Running, true)]
		[InlineData("paused", "disarmed", ConsoleState.Paused, false)]
		public void PingReadsStateAlertingAndTheConsolesOwnId(string state, string alerts, ConsoleState expected, bool armed)
		{
			peer.Data.DocumentElement.SetAttribute("state", state);
			peer.Data.DocumentElement.SetAttribute("alerts", alerts);
			((_iDomain)domain).ConsoleID = "LOCAL";
			// Monitoring starts once the handlers are in, so they see the events of the ping the
			// console starts by itself too.
			RemoteConsole console = Add(monitor: false);
			ConsoleState raised = ConsoleState.Unknown;
			console.StateChanged += (sender, e) => raised = e.NewState;
			console.IDChanged += (sender, e) => e.UpdateiDomain = e.NewID == "WAREHOUSE";
			console.Monitor = true;

			console.Ping();

			Assert.Equal(expected, console.State);
			Assert.Equal(expected, raised);
			Assert.Equal(armed, console.AlertingArmed);
			Assert.Equal("WAREHOUSE", console.ID);
			Assert.Same(console, domain.Consoles["WAREHOUSE"]);
		}

		[Theory]
		[InlineData(true, ConsoleState.Unknown)]
		[InlineData(false, ConsoleState.Dead)]
		public void A404PingIsUnknownAndNoAnswerIsDead(bool answering, ConsoleState expected)
		{
			peer.Data.DocumentElement.SetAttribute("monitor", "false");
			if (!answering)
				peer.Dispose();
			RemoteConsole console = Add();

			console.Ping();

			Assert.Equal(expected, console.State);
		}

		[Fact]
		public void FailsOverToTheSecondBaseUrl()
		{
			RemoteConsolePeer dead = new RemoteConsolePeer();
			dead.Dispose();
			RemoteConsole console = domain.Consoles.Add("remote", new[] { new Uri(dead.Url), new Uri(peer.Url) });
			console.Monitor = true;

			console.Ping();

			Assert.Equal(ConsoleState.Running, console.State);
			Assert.Equal(new Uri(peer.Url), console.BestURL);
		}

		[Fact]
		public void ListsTheDevicesWithTheirValues()
		{
			RemoteConsole console = Add();
			console.Ping();

			Devices devices = NextDeviceList(console);

			Assert.Equal(new[] { "dimmer1", "door1", "light1" }, devices.Cast<Device>().Select(d => d.ID).OrderBy(id => id));
			Device door = (Device)devices["door1"];
			Assert.Equal(new object[] { "Loading bay door", true, 1, "Closed", "0", "0=Closed 1=Open" },
				new object[] { door.Name, door.ReadOnly, door.Category, door.DisplayValue, door.Value, string.Join(" ", door.Values.Select(v => v.Value + "=" + v.Caption)) });
			Assert.False(((Device)devices["light1"]).ReadOnly);
		}

		[Fact]
		public void SetAndToggleReachTheConsoleAndShowOnTheNextUpdate()
		{
			RemoteConsole console = Add();
			console.Ping();
			Devices devices = NextDeviceList(console);

			devices["dimmer1"].Value = "75";
			((Device)devices["light1"]).Toggle();
			WaitFor(() => peer.Data.InnerXml.Contains("<nativevalue>75</nativevalue>") && peer.Data.InnerXml.Contains("<value>On</value><nativevalue>1</nativevalue>"));
			devices = NextDeviceList(console);

			Assert.Equal("75", ((Device)devices["dimmer1"]).DisplayValue);
			Assert.Equal(new[] { "On", "1" }, new[] { ((Device)devices["light1"]).DisplayValue, ((Device)devices["light1"]).Value });
		}

		[Fact]
		public void CredentialsSplitOnTheFirstColon()
		{
			peer.Data.DocumentElement.SetAttribute("password", "se:cret");
			RemoteConsole console = Add("admin:se:cret");
			console.Ping();

			Assert.Equal(3, NextDeviceList(console).Count);
		}

		[Fact]
		public void ListsTheFeedsWithTypeAndPtzStoppedOnesToo()
		{
			RemoteConsole console = Add();
			ManualResetEvent updated = new ManualResetEvent(false);
			console.FeedListUpdated += (sender, e) => updated.Set();
			console.Ping();

			Feeds feeds = console.Feeds;

			Assert.True(updated.WaitOne(12000));
			Assert.Equal(new[] { "1 Gate Local Pan, Tilt, Zoom", "2 Office Remote None", "3 Old yard Local None" },
				feeds.Select(f => f.ID + " " + f.Name + " " + f.Type + " " + f.PTZCapabilities).OrderBy(s => s));
			Assert.True(feeds["1"].PTZ);
		}

		[Fact]
		public void ArmsAndDisarmsAlerting()
		{
			RemoteConsole console = Add();
			console.Ping();

			console.ArmAlerting(0);
			WaitFor(() => peer.Data.DocumentElement.GetAttribute("alerts") == "armed");
			console.DisarmAlerting();
			WaitFor(() => peer.Data.DocumentElement.GetAttribute("alerts") == "disarmed");
			console.AlertingArmed = true;
			WaitFor(() => peer.Data.DocumentElement.GetAttribute("alerts") == "armed");
		}

		[Fact]
		public void SendsARequestWithTheUrlsCredentials()
		{
			((_iDomain)domain).SendRequest("http://admin:secret@127.0.0.1:" + peer.Port + "/admin/action.cgi?action=arm");

			WaitFor(() => peer.Data.DocumentElement.GetAttribute("alerts") == "armed");
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ChecksThatAConsoleIsContactable(bool listening)
		{
			if (!listening)
				peer.Dispose();

			Assert.Equal(listening, domain.CheckContactable(peer.Url, 2000));
		}
	}
}
