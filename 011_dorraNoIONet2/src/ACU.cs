using System;
using System.Runtime.InteropServices;

namespace dorraNo.IO.Net2
{
    /// <summary>
    /// Represents a Paxton Net2 ACU.
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    [Guid("94BD595F-2897-3580-84BA-DBD34B646FFC"), ComVisible(true)]
    public class ACU : IController
    {
        /// <summary>
        /// Back-reference used by the door, relays and inputs to reach the shared client through
        /// parent.parent.Client.
        /// </summary>
        internal Net2 parent;

        private int serialNumber;
        private string name;
        private ACUDevices devices;
        DoorStatusFlags status;

        /// <summary>
        /// The door address reported by the server doubles as the ACU serial number, so it must
        /// match the keys used in ACUs.
        /// </summary>
        internal ACU(Net2 parent, int doorAddress, string doorName, DoorStatusFlags doorStatus)
        {
            this.parent = parent;
            this.serialNumber = doorAddress;
            this.name = doorName;
            this.status = doorStatus;
        }

        /// <summary>
        /// Gets the serial number of the current access control unit.
        /// </summary>
        /// <returns>The serial number of the current ACU</returns>
        /// <remarks>This is a zero filled nine digit number.</remarks>
        public int SerialNumber
        {
            get { return serialNumber; }
        }

        /// <summary>
        /// Gets the identifier for the current ACU.
        /// </summary>
        /// <returns>The identifier for the current ACU</returns>
        /// <remarks>For an ACU this is equal to its <see cref="SerialNumber"/>. For other interfaces
        /// this will be a unique identifier string.</remarks>
        string IController.ID { get { return serialNumber.ToString("D9"); } }

        /// <summary>
        /// Gets the name of the current access control unit.
        /// </summary>
        /// <returns>The name of the access control unit.</returns>
        public string Name { get { return name; } }

        /// <summary>
        /// Gets the set of devices available from this access control unit.
        /// </summary>
        /// <returns>The set of devices (doors, sensors and tampers) available from this ACU.</returns>
        public IDevices Devices
        {
            get
            {
                // Devices are built lazily on first access and then seeded from the last cached
                // status, so a late first read still sees current values.
                if (devices == null)
                {
                    devices = new ACUDevices(this);
                    devices.StatusChanged(this.status);
                }
                return devices;
            }
        }

        internal void SetDoorState(bool state)
        {
            if (state) parent.Client.OpenDoor(serialNumber);
            else parent.Client.CloseDoor(serialNumber);
        }

        enum ControlDoorFunction : byte
        {
            Close = 0,
            TimedOpen = 1,
            HoldOpen = 2
        };

        internal void SetRelayState(byte relay, bool state)
        {
            SetRelayState(relay, state, 0);
        }

        /// <summary>
        /// An interval of zero with state true holds the relay open indefinitely; a non-zero
        /// interval opens it for that time only, and false always closes it whatever the interval.
        /// </summary>
        internal void SetRelayState(byte relay, bool state, uint interval)
        {
            ControlDoorFunction doorFn = ControlDoorFunction.Close;
            if (state)
            {
                if (interval == 0)
                {
                    doorFn = ControlDoorFunction.HoldOpen;
                }
                else
                {
                    doorFn = ControlDoorFunction.TimedOpen;
                }
            }

            // The enum is cast to byte because the client takes the function code as a raw byte;
            // the trailing 0 is passed unchanged on every call.
            parent.Client.ControlDoorEx(serialNumber, relay, (byte)doorFn, interval, 0);
        }

        /// <summary>
        /// Status is cached even before devices exist, so the Devices getter can seed them with the
        /// latest value when it first builds them.
        /// </summary>
        internal void StatusChanged(DoorStatusFlags status)
        {
            this.status = status;
            if (devices != null) devices.StatusChanged(status);
        }
    }
}
