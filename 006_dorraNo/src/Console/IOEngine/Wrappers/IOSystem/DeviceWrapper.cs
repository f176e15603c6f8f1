/*
 * Wraps one IOSystem device as an endpoint, fixing its ID, name, read-only flag and value type
 * when built, and mapping the driver's value types onto the console's. A write converts the value
 * to the mapped type and queues it through the controller to SystemWrapper, then updates the
 * cached value at once. Polled readings arrive through UpdateValue instead, which only updates the
 * cache.
 */
using System;
using System.Runtime.InteropServices;

namespace dorraNo.Console.IOEngine.Wrappers.IOSystem {

	/// <summary>
	/// Implementation of the <see cref="IEndpoint"/> interface for IOSystem
	/// controller devices.
	/// </summary>
	[Guid("74203E90-6A4B-47A2-B0E4-5A7144DB7ECC")]
	[ComVisible(true)]
	public class DeviceWrapper : EndpointBase {
		private ControllerWrapper owner;

		private string id;
		private string name;

		private bool readOnly;
		private ValueType valueType;

		private DeviceValueList valueList;
		private ValueListItem? defaultValue = null;

		internal DeviceWrapper(ControllerWrapper owner, dorraNo.IO.IDevice device, string systemProgId) {
			this.owner = owner;

			this.id = device.ID;
			this.name = device.Name;

			this.readOnly = device.ReadOnly;

			// Determine value type.
			switch (device.ValueType) {
				case dorraNo.IO.ValueType.Boolean:
					valueType = ValueType.Boolean;
					break;
				case dorraNo.IO.ValueType.CharacterArray:
				case dorraNo.IO.ValueType.VariableCharacterArray:
					valueType = ValueType.String;
					break;
				case dorraNo.IO.ValueType.Int32:
				case dorraNo.IO.ValueType.Int32Array:
					valueType = ValueType.Integer;
					break;
				// An Empty driver type is treated as Integer, so writes to it go through the
				// Integer conversion in SetValue.
				case dorraNo.IO.ValueType.Empty:
					valueType = ValueType.Integer;
					break;
				case dorraNo.IO.ValueType.Float:
					valueType = ValueType.Decimal;
					break;
				default:
					valueType = ValueType.Other;
					break;
			}

			valueList = new DeviceValueList(device);

			// Only a device whose ID is exactly "mode" on the AccessControlNetwork driver gets a
			// fixed default item; the ProgID check ignores case.
			if (systemProgId.Equals("dorraNo.ONVIF.AccessControl.AccessControlNetwork", StringComparison.InvariantCultureIgnoreCase) && id == "mode") {
				defaultValue = new ValueListItem(3, "{#2170}");
			}
		}

		public override string ID {
			get { return id; }
		}
		public override string Name {
			get { return name; }
		}

		protected override void SetValue(object value) {
			// Convert value type prior to setting.
			switch (valueType) {
				case ValueType.Boolean:
					// A string "true" or "False" parses to a bool; any other text throws
					// FormatException.
					if (!(value is bool)) {
						value = bool.Parse(value.ToString());
					}
					break;
				case ValueType.String:
					value = value.ToString();
					break;
				// Other input is tried as a boolean first: "True" becomes the bool true, not an
				// int, while "42" or a long 5 becomes the int 42 or 5 via int.Parse.
				case ValueType.Integer:
					if (!(value is byte) && !(value is short) && !(value is int)) {
						bool temp;
						if (bool.TryParse(value.ToString(), out temp)) {
							value = temp;
						} else {
							value = int.Parse(value.ToString());
						}
					}
					break;
				case ValueType.Decimal:
					// Integral and floating inputs pass through unchanged; anything else, such as
					// the string "1.5", is parsed as a double, so a non-numeric string throws
					// FormatException.
					if (!(value is byte) && !(value is short) && !(value is int) && !(value is float) && !(value is double)) {
						value = double.Parse(value.ToString());
					}
					break;
			}

			// Use the IOSystem's SetValue wrapper to force a valid value type to
			// be set on the IOSystem device and then also set the value in the
			// base.
			owner.SetValue(id, value);
			base.SetValue(value);
		}

		internal void UpdateValue(object value) {
			base.SetValue(value);
		}

		public override bool ReadOnly {
			get { return readOnly; }
		}
		public override ValueType ValueType {
			get { return valueType; }
		}
		public override IValueList ValueList {
			get {
				if (valueList != null) {
					return valueList;
				} else {
					return base.ValueList;
				}
			}
		}
		public override ValueListItem DefaultValue {
			get {
				if (defaultValue.HasValue) { // Did someone set this up somehow?
					return defaultValue.Value;
				} else {
					return base.DefaultValue;
				}
			}
		}
	}
}
