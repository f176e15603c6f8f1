using System;
using System.Collections.Generic;

namespace dorraNo.Console.IOEngine {

	/// <summary>
	/// A connection type: its key, what it is, the class that implements it (created with the
	/// parameter values as an IDictionary&lt;string, string&gt;) and the parameters it takes.
	/// </summary>
	public class ConnectionInfo {
		private string key;
		private string name;
		private string description;
		private Type connectionType;
		private List<ParameterInfo> parameters = new List<ParameterInfo>();

		public ConnectionInfo(string key, string name, string description, Type connectionType) {
			this.key = key;
			this.name = name;
			this.description = description;
			this.connectionType = connectionType;
		}

		public string Key {
			get { return key; }
		}
		public string Name {
			get { return name; }
		}
		public string Description {
			get { return description; }
		}
		public Type ConnectionType {
			get { return connectionType; }
		}
		public IList<ParameterInfo> Parameters {
			get { return parameters; }
		}
	}

	[Flags]
	public enum ParameterInfoFlags {
		None = 0,
		Required = 1,
		/// <summary>Set by the connection type itself, not asked of the user.</summary>
		System = 2,
		/// <summary>Not shown (a password).</summary>
		Sensitive = 4
	}

	public class ParameterInfo {
		private string name;
		private ValueType type;
		private string defaultValue;
		private ParameterInfoFlags flags;

		public ParameterInfo(string name, ValueType type, string defaultValue, ParameterInfoFlags flags = ParameterInfoFlags.None) {
			this.name = name;
			this.type = type;
			this.defaultValue = defaultValue;
			this.flags = flags;
		}

		public string Name {
			get { return name; }
		}
		public ValueType Type {
			get { return type; }
		}
		public string DefaultValue {
			get { return defaultValue; }
		}
		public ParameterInfoFlags Flags {
			get { return flags; }
		}
	}

	/// <summary>
	/// Lists the connection types a part offers.
	/// </summary>
	public interface IConnectionInfoProvider : IEnumerable<ConnectionInfo> {
	}
}
