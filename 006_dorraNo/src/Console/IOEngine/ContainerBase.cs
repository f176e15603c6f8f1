using System;
using System.Collections.Generic;

namespace dorraNo.Console.IOEngine {

	/// <summary>
	/// A container of endpoints (a controller of an I/O system).
	/// </summary>
	public interface IContainer {
		string ID { get; }
		string Name { get; }
		IEnumerable<IEndpoint> Endpoints { get; }
		IEndpoint GetEndpoint(string id);
	}

	public abstract class ContainerBase : IContainer {
		public abstract string ID { get; }
		public abstract string Name { get; }

		public IEnumerable<IEndpoint> Endpoints {
			get {
				IEnumerator<IEndpoint> endpoints = GetEndpointEnumerator();
				while (endpoints.MoveNext()) {
					yield return endpoints.Current;
				}
			}
		}

		protected abstract IEnumerator<IEndpoint> GetEndpointEnumerator();
		public abstract IEndpoint GetEndpoint(string id);
	}

	/// <summary>
	/// Thrown when a container or endpoint is asked for by an ID it doesn't hold.
	/// </summary>
	public class ContainedItemNotFoundException : Exception {
		public ContainedItemNotFoundException() : base("No item with that ID.") {
		}
	}
}
