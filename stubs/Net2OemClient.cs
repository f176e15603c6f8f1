// Stands in for Paxton.Net2.OemClientLibrary, the access-control vendor's client SDK for its
// Net2 server (not served): OemClient with the members dorraNo.IO.Net2.Net2Client calls. Each
// client keeps a small site in memory, loaded from Net2Site.txt next to stubs.exe: operators with
// passwords, doors with addresses, names and status flags, and the events recorded so far.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Paxton.Net2.OemClientLibrary
{
	public interface IOperators { Dictionary<int, string> UsersDictionary(); }

	public interface IDoors { IList<IDoorView> DoorsList(); }

	public interface IDoorView
	{
		int Address { get; }
		string Name { get; }
		int StatusFlag { get; }
	}

	public interface IEvents { DataSet EventsDataSource { get; } }

	public interface IEventView
	{
		int EventId { get; }
		DateTime EventDateTime { get; }
		string EventTypeDescription { get; }
		string EventSubDescription { get; }
		int Address { get; }
		string Username { get; }
		int AcuStatus { get; }
	}

	public class Net2OemDisconnectedEventArgs : EventArgs { }

	public class Net2OemReconnectedEventArgs : EventArgs
	{
		public bool ReAuthenticationRequired { get; set; }
	}

	public class OemClient : IDisposable, IOperators, IDoors
	{
		const int DoorOpen = 32;

		class DoorView : IDoorView
		{
			public int Address { get; set; }
			public string Name { get; set; }
			public int StatusFlag { get; set; }
		}

		class EventView : IEventView
		{
			public int EventId { get; set; }
			public DateTime EventDateTime { get; set; }
			public string EventTypeDescription { get; set; }
			public string EventSubDescription { get; set; }
			public int Address { get; set; }
			public string Username { get; set; }
			public int AcuStatus { get; set; }
		}

		class Events : IEvents
		{
			public DataSet EventsDataSource { get; set; }
		}

		readonly Dictionary<int, string[]> operators = new Dictionary<int, string[]>();
		readonly List<IDoorView> doors = new List<IDoorView>();
		readonly DataTable events = new DataTable("Event");
		readonly HashSet<int> monitored = new HashSet<int>();
		readonly HashSet<int> monitoredStatus = new HashSet<int>();
		int lastEventId;
		string operatorName;

		/// <summary>The server never drops here, so these two are never raised.</summary>
		public event EventHandler<Net2OemDisconnectedEventArgs> Net2ServerDisconnected;
		public event EventHandler<Net2OemReconnectedEventArgs> Net2ServerReconnected;
		/// <summary>Access events of the doors passed to MonitorAcu.</summary>
		public event EventHandler<IEventView> Net2AccessEvent;
		/// <summary>Status changes of the doors passed to MonitorAcuStatus.</summary>
		public event EventHandler<IEventView> Net2DoorStatusChangedEvent;

		public OemClient(string host, int port)
		{
			ServerHostName = host;
			LastErrorMessage = string.Empty;
			// The filter and the order name the server's EventTime; the rows read back carry it as
			// EventDateTime.
			events.Columns.Add("EventID", typeof(int));
			events.Columns.Add("EventTime", typeof(DateTime));
			events.Columns.Add("EventDescription", typeof(string));
			events.Columns.Add("EventSubDescription", typeof(string));
			events.Columns.Add("Address", typeof(int));
			events.Columns.Add("UserName", typeof(string));
			events.Columns.Add("EventDateTime", typeof(DateTime), "EventTime");

			string site = Path.Combine(Path.GetDirectoryName(new Uri(typeof(OemClient).Assembly.CodeBase).LocalPath), "Net2Site.txt");
			foreach (string[] f in File.ReadAllLines(site).Where(l => !l.StartsWith("#")).Select(l => l.Split('|')))
			{
				if (f[0] == "operator")
					operators.Add(int.Parse(f[1]), new[] { f[2], f[3] });
				else if (f[0] == "door")
					doors.Add(new DoorView { Address = int.Parse(f[1]), Name = f[2], StatusFlag = int.Parse(f[3]) });
				else if (f[0] == "event")
					Record(int.Parse(f[1]), DateTime.Parse(f[2], CultureInfo.InvariantCulture), f[3], f[4], int.Parse(f[5]), f[6]);
			}
		}

		public string ServerHostName { get; private set; }

		public string LastErrorMessage { get; private set; }

		public IOperators GetListOfOperators()
		{
			return this;
		}

		public Dictionary<int, string> UsersDictionary()
		{
			return operators.ToDictionary(o => o.Key, o => o.Value[0]);
		}

		/// <summary>The operator's name when the password is right, else null.</summary>
		public string AuthenticateUser(int operatorId, string password)
		{
			string[] op;
			if (!operators.TryGetValue(operatorId, out op) || op[1] != password)
			{
				LastErrorMessage = "Invalid operator or password.";
				return null;
			}
			return operatorName = op[0];
		}

		public IDoors ViewDoors()
		{
			return this;
		}

		public IList<IDoorView> DoorsList()
		{
			return doors;
		}

		public void MonitorAcu(int address)
		{
			monitored.Add(address);
		}

		public void MonitorAcuStatus(int address)
		{
			monitoredStatus.Add(address);
		}

		public void OpenDoor(int address)
		{
			ControlDoorEx(address, 0, 2, 0, 0);
		}

		public void CloseDoor(int address)
		{
			ControlDoorEx(address, 0, 0, 0, 0);
		}

		/// <summary>
		/// Function 0 closes the relay, 1 (timed) and 2 (held) open it; relay 0 drives the door and
		/// its open flag. Records the event and raises it to the monitors.
		/// </summary>
		public void ControlDoorEx(int address, byte relay, byte function, uint interval, byte ledFlash)
		{
			DoorView door = (DoorView)doors.First(d => d.Address == address);
			bool open = function != 0;
			if (relay == 0)
				door.StatusFlag = open ? door.StatusFlag | DoorOpen : door.StatusFlag & ~DoorOpen;
			string description = (relay == 0 ? "Door" : "Relay " + (relay + 1)) + (open ? " opened" : " closed");
			EventView e = Record(lastEventId + 1, DateTime.Now, description, "None", address, operatorName);
			e.AcuStatus = door.StatusFlag;

			if (relay == 0 && monitoredStatus.Contains(address) && Net2DoorStatusChangedEvent != null)
				Net2DoorStatusChangedEvent(this, e);
			if (monitored.Contains(address) && Net2AccessEvent != null)
				Net2AccessEvent(this, e);
		}

		EventView Record(int id, DateTime time, string description, string subDescription, int address, string user)
		{
			events.Rows.Add(id, time, description, subDescription, address, user);
			lastEventId = Math.Max(lastEventId, id);
			return new EventView { EventId = id, EventDateTime = time, EventTypeDescription = description, EventSubDescription = subDescription, Address = address, Username = user };
		}

		/// <summary>
		/// The recorded events that match a SQL where clause ("EventTime between 'a' and 'b'") in
		/// the given order, at most maxEvents of them, as the "Event" table of a DataSet.
		/// </summary>
		public IEvents ViewEvents(int maxEvents, string where, string orderBy)
		{
			string filter = Regex.Replace(where, @"(\w+) between '([^']*)' and '([^']*)'", "$1 >= #$2# AND $1 <= #$3#", RegexOptions.IgnoreCase);
			DataTable result = events.Clone();
			foreach (DataRow row in events.Select(filter, orderBy).Take(maxEvents))
				result.ImportRow(row);
			DataSet set = new DataSet();
			set.Tables.Add(result);
			return new Events { EventsDataSource = set };
		}

		public void Dispose()
		{
			monitored.Clear();
			monitoredStatus.Clear();
		}
	}
}
