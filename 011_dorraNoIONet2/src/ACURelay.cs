using System;
using System.Runtime.InteropServices;

namespace dorraNo.IO.Net2
{
    /// <summary>
    /// Represents a Net2 ACU relay.
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    [Guid("F25464F8-422C-3A8E-AF6C-194260498198"), ComVisible(true)]
    public class ACURelay : IDevice
    {
        private ACU parent;
        private int serialNumber;
        private byte relay;
        private bool state;

        /// <summary>
        /// The relay index becomes the ID, "relay0" or "relay1", while the display name is 1-based,
        /// "Relay 1" or "Relay 2".
        /// </summary>
        internal ACURelay(ACU parent, byte relay)
        {
            this.parent = parent;
            this.serialNumber = parent.SerialNumber;
            this.relay = relay;
        }

        /// <summary>
        /// The identifier of the device
        /// </summary>
        /// <returns>The identifier of the device</returns>
        public string ID { get { return "relay" + relay.ToString(); } }

        /// <summary>
        /// Gets the name of the current device
        /// </summary>
        /// <returns>The name of the device</returns>
        public string Name { get { return "Relay " + (relay+1).ToString(); } }

        DeviceType IDevice.Type { get { return DeviceType.Sounder; } }

        bool IDevice.ReadOnly { get { return false; } }

        void IDevice.SetValue(object newValue)
        {
            if (!(newValue is Boolean)) throw new IODeviceUnsupportedValue();
            State = (Boolean)newValue;
        }

        /// <summary>
        /// Sets the state of the current Net2 relay.
        /// </summary>
        /// <param name="newValue">
        /// The new state of the door.
        /// <para><c>true</c> to open the door; <c>false</c> to close it.</para>
        /// </param>
        /// <remarks>Relay 0 opens and closes the door.</remarks>
        public void SetState(Boolean newValue)
        {
            State = newValue;
        }

        object IDevice.Value
        {
            get { return State; }
            set
            {
                if (!(value is Boolean)) throw new IODeviceUnsupportedValue();
                State = (Boolean)value;
            }
        }

        /// <summary>
        /// Gets or sets the state of the current Net2 relay.
        /// </summary>
        /// <value>
        /// The current state of the relay (<c>true</c> for open door).
        /// </value>
        /// <remarks>
        /// This is either set manually in the <see cref="Net2"/> management agent or scheduled by timezones set in it.
        /// <para>Subsequent to this being set by the computer and it conflicting with a setting from the Net2 system,
        /// the computer's setting takes priority.
        /// The conflicting setting would be implemented when the interval expires or at the next scheduled change.</para>
        /// <para> Triggering the door or relay from an '<see cref="IEvent"/>' or one of its components overrides the
        /// schedule until the next scheduled change occurs.</para>
        /// </remarks>
        public bool State
        {
            get { parent.parent.Client.CheckClientState(true); return state; }
            // The call goes through SetRelayState with interval 0, so setting true always holds
            // the relay open rather than timing it.
            set { state = value; parent.SetRelayState(relay, state); }
        }
        /// <summary>
        /// Updates the cache from a status event without sending a command back to the ACU.
        /// </summary>
        internal void UpdateState(Boolean state)
        {
            this.state = state;
        }

        ValueType IDevice.ValueType { get { return ValueType.TrueFalse; } }

        IDeviceValues IDevice.Values { get { return DeviceValues.Boolean; } }
    }
}
