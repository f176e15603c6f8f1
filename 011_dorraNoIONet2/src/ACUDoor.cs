using System;
using System.Runtime.InteropServices;

namespace dorraNo.IO.Net2
{
    /// <summary>
    /// Represents a Net2 ACU door.
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    [Guid("6A701EB3-2373-332D-8086-7D0E00FB8DA8"), ComVisible(true)]
    public class ACUDoor : IDevice
    {
        private ACU parent;
        private int serialNumber;
        private bool state;

        internal ACUDoor(ACU parent)
        {
            this.parent = parent;
            // The serial number is copied once here; it cannot change afterwards because ACU only
            // sets it in its constructor.
            this.serialNumber = parent.SerialNumber;
        }

        /// <summary>
        /// Gets the serial number of the ACU.
        /// </summary>
        /// <returns>The serial number of the ACU.</returns>
        /// <remarks>This is a zero filled nine digit number.</remarks>
        public int SerialNumber { get { return serialNumber; } }

        /// <summary>
        /// The identifier of the device
        /// </summary>
        /// <returns>The identifier of the device</returns>
        public string ID { get { return "door"; } }

        string IDevice.Name { get { return "Door control"; } }

        DeviceType IDevice.Type { get { return DeviceType.Actuator; } }

        bool IDevice.ReadOnly { get { return false; } }

        /// <summary>
        /// Only a boxed Boolean is accepted; any other type, including null, throws before the door
        /// is touched.
        /// </summary>
        void IDevice.SetValue(object newValue)
        {
            if (!(newValue is Boolean)) throw new IODeviceUnsupportedValue();
            State = (Boolean)newValue;
        }

        /// <summary>
        /// Sets the state of the current ACU door.
        /// </summary>
        /// <param name="newValue">
        /// The new state of the door.
        /// <para><c>true</c> to open the door; <c>false</c> to close it.</para>
        /// </param>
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
        /// Gets or sets the state of the current ACU door.
        /// </summary>
        /// <value>
        /// The current state of the door (<c>true</c> for unlocked and closed).
        /// </value>
        /// <remarks>
        /// This is either set manually in the <see cref="Net2"/> management agent or scheduled by
        /// timezones set in it.
        /// <para>Setting the value from an '<see cref="IEvent"/>' or doing so from a tab panel overrides this
        /// schedule until the next scheduled change, whereupon it resumes control.</para>
        /// </remarks>
        public bool State
        {
            // The client state is checked before returning the cached value, because that value is
            // only refreshed by door-status events from the server.
            get { parent.parent.Client.CheckClientState(true); return state; }
            // The cached state is set before the command is sent, so it reflects the request even
            // if the server has not yet confirmed it.
            set { state = value; parent.SetDoorState(state); }
        }

        /// <summary>
        /// Called from status events only; it updates the cache without sending a command back to
        /// the ACU.
        /// </summary>
        internal void UpdateState(Boolean state)
        {
            this.state = state;
        }

        ValueType IDevice.ValueType { get { return ValueType.TrueFalse; } }

        IDeviceValues IDevice.Values { get { return DeviceValues.BooleanNames("Unlocked", "Locked"); } }
    }
}
