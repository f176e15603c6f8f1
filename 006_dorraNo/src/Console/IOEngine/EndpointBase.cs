using System.Collections.Generic;

namespace dorraNo.Console.IOEngine {

	public enum ValueType {
		Boolean,
		String,
		Integer,
		Decimal,
		Other
	}

	/// <summary>
	/// One value an endpoint can take, with its caption.
	/// </summary>
	public struct ValueListItem {
		private object value;
		private string caption;

		public ValueListItem(object value, string caption) {
			this.value = value;
			this.caption = caption;
		}

		public object Value {
			get { return value; }
		}
		public string Caption {
			get { return caption; }
		}
	}

	public interface IValueList : IEnumerable<ValueListItem> {
		int Count { get; }
	}

	/// <summary>
	/// An input or output of a container.
	/// </summary>
	public interface IEndpoint {
		string ID { get; }
		string Name { get; }
		object Value { get; set; }
		bool ReadOnly { get; }
		ValueType ValueType { get; }
		IValueList ValueList { get; }
		ValueListItem DefaultValue { get; }
	}

	public abstract class EndpointBase : IEndpoint {
		private object value;

		public abstract string ID { get; }
		public abstract string Name { get; }
		public abstract bool ReadOnly { get; }
		public abstract ValueType ValueType { get; }

		/// <summary>
		/// Setting goes through SetValue, so a derived endpoint can pass the value on first.
		/// </summary>
		public object Value {
			get { return value; }
			set { SetValue(value); }
		}

		protected virtual void SetValue(object value) {
			this.value = value;
		}

		public virtual IValueList ValueList {
			get { return null; }
		}
		public virtual ValueListItem DefaultValue {
			get { return default(ValueListItem); }
		}
	}
}
