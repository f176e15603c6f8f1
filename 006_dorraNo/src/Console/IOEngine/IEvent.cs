using System;

namespace dorraNo.Console.IOEngine {

	public enum EventPriority {
		Low,
		Normal,
		High,
		Critical
	}

	/// <summary>
	/// An event received from a connection.
	/// </summary>
	public interface IEvent {
		string ID { get; }
		DateTime Time { get; }
		string Title { get; }
		string Contents { get; }
		string EndpointPath { get; }
		string Person { get; }
		EventPriority Priority { get; }
	}
}
