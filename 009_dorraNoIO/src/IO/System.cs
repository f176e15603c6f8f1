using System;
using System.Collections.Generic;

namespace dorraNo.IO
{
	/// <summary>
	/// What an I/O system supports, and so which setup steps the host takes.
	/// </summary>
	[Flags]
	public enum SystemCapabilities
	{
		Controllers = 0x0001,
		Devices = 0x0002,
		ControllerDevices = 0x0004,
		Events = 0x0008,
		RealTimeEvents = 0x0010,
		Define = 0x0020,
		Connect = 0x0040,
		Login = 0x0080,
		Writable = 0x0100
	}

	/// <summary>
	/// The priority of an I/O event.
	/// </summary>
	public enum EventPriority
	{
		Low,
		Normal,
		High,
		Critical,
		/// <summary>Same as <see cref="Critical"/>.</summary>
		ALARM = Critical
	}

	/// <summary>
	/// A controller (unit, panel, remote console) holding devices.
	/// </summary>
	public interface IController
	{
		string ID { get; }
		string Name { get; }
		IDevices Devices { get; }
	}

	/// <summary>
	/// The controllers of a system, by ID.
	/// </summary>
	public interface IControllers : IEnumerable<IController>
	{
		int Count { get; }
		IController this[string id] { get; }
	}

	/// <summary>
	/// An event raised by an I/O system.
	/// </summary>
	public interface IEvent
	{
		string ID { get; }
		DateTime Time { get; }
		string Type { get; }
		string Description { get; }
		EventPriority Priority { get; }
		string Person { get; }
		IController Controller();
		IDevice Device();
	}

	/// <summary>
	/// An I/O system driver, created by the host from its ProgID.
	/// </summary>
	public interface ISystem : IDisposable
	{
		SystemCapabilities Capabilities { get; }
		void OpenDatabase(string connectionString);
		void ConnectTo(string address);
		void Login(string userName, string password);
		string Name { get; }
		IControllers Controllers { get; }
		void Shutdown();
	}

	/// <summary>
	/// Carries a new event to .NET subscribers.
	/// </summary>
	public class NewIOEventEventArgs : EventArgs
	{
		private IEvent newEvent;

		public NewIOEventEventArgs(IEvent newEvent)
		{
			this.newEvent = newEvent;
		}

		public IEvent Event
		{
			get { return newEvent; }
		}
	}

	/// <summary>
	/// Base of a system driver that raises its events to COM subscribers.
	/// </summary>
	public class System_COMEvents
	{
		public delegate void NewIOEventCEventHandler(IEvent newEvent);

		public event NewIOEventCEventHandler NewIOEventC;

		protected void OnNewIOEventC(IEvent newEvent)
		{
			NewIOEventCEventHandler handler = NewIOEventC;
			if (handler != null) handler(newEvent);
		}
	}
}
