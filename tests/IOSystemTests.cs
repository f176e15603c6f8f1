using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using dorraNo.Console.IOEngine;
using dorraNo.Console.IOEngine.Wrappers.IOSystem;
using dorraNo.IO.Net2;
using Xunit;

namespace dorraNo.Tests
{
	/// <summary>
	/// The IO engine's IOSystem connection over the Net2 driver and its client stand-in, whose site
	/// (stubs/Net2Site.txt) has doors 1001234 "Front door" and 1005678 "Goods in".
	/// </summary>
	public class IOSystemTests
	{
		static SystemWrapper Open(string password)
		{
			SystemWrapper connection = new SystemWrapper(new Dictionary<string, string> { { "ProgID", "net2" }, { "Address", "localhost" }, { "Username", "Reception" }, { "Password", password } });
			connection.PollingInterval = 100;
			WaitFor(() => connection.Status == ConnectionStatus.Connected || connection.Status == ConnectionStatus.Failed);
			return connection;
		}

		static void WaitFor(Func<bool> done)
		{
			for (int i = 0; i < 100 && !done(); i++)
				Thread.Sleep(50);
			Assert.True(done());
		}

		[Fact]
		public void ConnectsAndListsTheDoorsWithTheirEightDevices()
		{
			SystemWrapper connection = Open("desk");
			try
			{
				Assert.Equal(ConnectionStatus.Connected, connection.Status);
				Assert.Equal(new[] { "001001234 Front door", "001005678 Goods in" }, connection.Containers.Select(c => c.ID + " " + c.Name).OrderBy(s => s));
				IContainer front = connection.GetContainer("001001234");
				Assert.Equal(new[] { "door", "inputalarm", "inputdoorcontact", "inputintruderalarm", "inputpsu", "inputtampered", "relay0", "relay1" }, front.Endpoints.Select(e => e.ID).OrderBy(s => s));
				// Status flags 14: PSU ok, tamper good, contact closed; the door is locked.
				WaitFor(() => front.GetEndpoint("inputpsu").Value != null);
				Assert.Equal(new object[] { false, true, true, false }, new[] { "door", "inputdoorcontact", "inputpsu", "inputtampered" }.Select(id => front.GetEndpoint(id).Value));
			}
			finally
			{
				connection.Close();
			}
		}

		[Fact]
		public void OpeningADoorSetsTheEndpointAndRaisesAnEvent()
		{
			SystemWrapper connection = Open("desk");
			List<IEvent> events = new List<IEvent>();
			connection.EventReceived += (c, e) => { lock (events) events.Add(e); };
			try
			{
				IContainer goodsIn = connection.GetContainer("001005678");
				goodsIn.GetEndpoint("door").Value = "true";

				WaitFor(() => { lock (events) return events.Count == 1; });
				Assert.Equal(new[] { "Door opened", "001005678/door", "Reception" }, new[] { events[0].Title, events[0].EndpointPath, events[0].Person });
				Assert.Equal(EventPriority.Critical, events[0].Priority);
				// The door-status event opens relay 0 too, as the next poll reads it.
				WaitFor(() => true.Equals(goodsIn.GetEndpoint("relay0").Value));
				Assert.Equal(true, goodsIn.GetEndpoint("door").Value);
			}
			finally
			{
				connection.Close();
			}
		}

		[Fact]
		public void GetEventsGivesTheSiteHistoryBetweenTwoTimesInOrder()
		{
			Net2 net2 = new Net2("localhost", "System engineer", "net2");
			try
			{
				((dorraNo.IO.ISystem)net2).Controllers["001001234"].Devices["relay1"].Value = true;

				Assert.Equal(new[] { "1 Access granted, Reader 1 Front door Alice Smith", "2 Access denied, Card expired Goods in Bob Jones" },
					net2.GetEvents(new DateTime(2026, 1, 5, 8, 0, 0), new DateTime(2026, 1, 5, 9, 0, 0)).Cast<Event>().Select(e => e.ID + " " + e.Description + " " + e.ACU().Name + " " + e.Person));
				Event opened = net2.GetEvents(DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1)).Cast<Event>().Single();
				Assert.Equal("Relay 2 opened System engineer", opened.Type + " " + opened.Person);
			}
			finally
			{
				net2.Shutdown();
			}
		}

		[Fact]
		public void AValueThatWontParseThrowsAndIsNeitherKeptNorWritten()
		{
			SystemWrapper connection = Open("desk");
			try
			{
				IEndpoint door = connection.GetContainer("001001234").GetEndpoint("door");
				WaitFor(() => door.Value != null);
				Assert.Throws<FormatException>(() => door.Value = "open");
				Thread.Sleep(300);
				Assert.Equal(false, door.Value);
				Assert.Equal(ConnectionStatus.Connected, connection.Status);
			}
			finally
			{
				connection.Close();
			}
		}

		[Fact]
		public void AWrongPasswordGivesTheLoginFailureStatus()
		{
			SystemWrapper connection = Open("wrong");
			try
			{
				Assert.Equal(ConnectionStatus.Failed + " Unable to login.", connection.Status + " " + connection.StatusMessage);
				Assert.Empty(connection.Containers);
			}
			finally
			{
				connection.Close();
			}
		}

		class Device : dorraNo.IO.IDevice
		{
			public Device(dorraNo.IO.ValueType valueType) { ValueType = valueType; }
			public string ID { get { return "test"; } }
			public string Name { get { return "Test"; } }
			public dorraNo.IO.DeviceType Type { get { return dorraNo.IO.DeviceType.Generic; } }
			public bool ReadOnly { get { return false; } }
			public object Value { get; set; }
			public void SetValue(object newValue) { Value = newValue; }
			public dorraNo.IO.ValueType ValueType { get; private set; }
			public dorraNo.IO.IDeviceValues Values { get { return new dorraNo.IO.DeviceValues(new dorraNo.IO.DeviceValue[0]); } }
		}

		[Theory]
		[InlineData(dorraNo.IO.ValueType.Boolean, "True", true)]
		[InlineData(dorraNo.IO.ValueType.Int32, "5", 5)]
		[InlineData(dorraNo.IO.ValueType.Int32, "false", false)]
		[InlineData(dorraNo.IO.ValueType.Float, "2.5", 2.5d)]
		[InlineData(dorraNo.IO.ValueType.CharacterArray, 7, "7")]
		public void DeviceWrapperCoercesAValueToTheDriversType(dorraNo.IO.ValueType valueType, object value, object expected)
		{
			SystemWrapper connection = Open("desk");
			try
			{
				DeviceWrapper endpoint = new DeviceWrapper((ControllerWrapper)connection.GetContainer("001001234"), new Device(valueType), "net2");
				endpoint.Value = value;
				Assert.Equal(expected, endpoint.Value);
			}
			finally
			{
				connection.Close();
			}
		}
	}
}
