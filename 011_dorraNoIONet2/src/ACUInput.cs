using System;
using System.Runtime.InteropServices;

namespace dorraNo.IO.Net2
{
    /// <summary>
    /// Represents a Net2 ACU input.
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    [Guid("98C7EDA5-8F2B-311D-A708-7FB894AFD5B6"), ComVisible(true)]
    public class ACUInput : IDevice
    {
        private ACU parent;
        private string name;
        private bool state;

        internal ACUInput(ACU parent, string name)
        {
            this.parent = parent;
            this.name = name;
        }

        /// <summary>
        /// The identifier of the device
        /// </summary>
        /// <returns>The identifier of the device</returns>
        public string ID { get { return "input" + name.Replace(" ", string.Empty).ToLower(); } }

        /// <summary>
        /// Gets the name of the current device
        /// </summary>
        /// <returns>The name of the device</returns>
        public string Name { get { return name; } }

        DeviceType IDevice.Type { get { return DeviceType.Sensor; } }

        bool IDevice.ReadOnly { get { return true; } }

        /// <summary>
        /// The type is checked first, so a wrong type reports an unsupported value rather than a
        /// read-only error.
        /// </summary>
        void IDevice.SetValue(object newValue)
        {
            if (!(newValue is Boolean)) throw new IODeviceUnsupportedValue();
            throw new IODeviceReadOnlyException();
        }

        object IDevice.Value
        {
            get { return State; }
            set
            {
                if (!(value is Boolean)) throw new IODeviceUnsupportedValue();
                throw new IODeviceReadOnlyException();
            }
        }

        /// <summary>
        /// Gets the state of the current Net2 input.
        /// </summary>
        /// <value>The current state of the input (<c>true</c> for open).</value>
        public bool State { get { parent.parent.Client.CheckClientState(true); return state; } }

        /// <summary>
        /// Inputs change only through status events; this is the sole writer of the cached state.
        /// </summary>
        internal void UpdateState(bool state)
        {
            this.state = state;
        }

        ValueType IDevice.ValueType { get { return ValueType.TrueFalse; } }

        IDeviceValues IDevice.Values { get { return DeviceValues.TrueFalse; } }
    }
}
