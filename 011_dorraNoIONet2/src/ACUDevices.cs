using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;

namespace dorraNo.IO.Net2
{
    /// <summary>
    /// Collection of accessories for a Net2 ACU.
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    [Guid("DE572B31-BFFE-3C74-84FB-AB90AC4F2ED2"), ComVisible(true)]
    public class ACUDevices : IDevices
    {
        private ACUDoor door;
        private ACURelay relay0;
        private ACURelay relay1;
        private ACUInput doorContact;
        private ACUInput psu;
        private ACUInput intruderAlarm;
        private ACUInput tamper;
        private ACUInput alarm;

        private Dictionary<string, IDevice> devices;

        internal ACUDevices(ACU parent)
        {
            devices = new Dictionary<string, IDevice>();

            // Each device is keyed by its ID, so two devices that produce the same ID would make
            // Dictionary.Add throw an ArgumentException.
            door = new ACUDoor(parent);
            devices.Add(door.ID, door);

            relay0 = new ACURelay(parent, 0);
            devices.Add(relay0.ID, relay0);

            relay1 = new ACURelay(parent, 1);
            devices.Add(relay1.ID, relay1);

            // Input IDs come from their names with spaces removed and the text lowercased, for
            // example "Door contact" becomes "inputdoorcontact".
            doorContact = new ACUInput(parent, "Door contact");
            devices.Add(doorContact.ID, doorContact);

            psu = new ACUInput(parent, "PSU");
            devices.Add(psu.ID, psu);

            tamper = new ACUInput(parent, "Tampered");
            devices.Add(tamper.ID, tamper);

            intruderAlarm = new ACUInput(parent, "Intruder alarm");
            devices.Add(intruderAlarm.ID, intruderAlarm);

            alarm = new ACUInput(parent, "Alarm");
            devices.Add(alarm.ID, alarm);
        }

        /// <summary>
        /// Gets the number of available devices.
        /// </summary>
        /// <returns>The number of discrete devices on the current interface</returns>
        public Int32 Count { get { return devices.Count; } }

        /// <summary>
        /// Gets the accessory that matches the given identifier.
        /// </summary>
        /// <param name="id">The identifier of the accessory required.</param>
        /// <exception cref="KeyNotFoundException">Trying to lookup an accessory by its
        /// <see cref="IDevice.ID"/> using an identifier which does not match an accessory available on this
        /// device</exception>
        /// <returns>The accessory that matches the given identifier</returns>
        public IDevice this[string id] { get { return devices[id]; } }

        /// <summary>
        /// Gets an iterator over the device collection.
        /// </summary>
        /// <returns>An iterator over the device collection.</returns>
        public IEnumerator GetEnumerator()
        {
            return devices.Values.GetEnumerator();
        }

        System.Collections.Generic.IEnumerator<IDevice> System.Collections.Generic.IEnumerable<IDevice>.GetEnumerator()
        {
            return devices.Values.GetEnumerator();
        }

        /// <summary>
        /// Only the door, relay 0 and the inputs are refreshed here; relay1 keeps whatever value
        /// was last set locally.
        /// </summary>
        internal void StatusChanged(DoorStatusFlags status)
        {
            door.UpdateState((status & DoorStatusFlags.DoorOpen) == DoorStatusFlags.DoorOpen);
            // Relay 0 follows the door-open flag because it is the relay that drives the door.
            relay0.UpdateState((status & DoorStatusFlags.DoorOpen) == DoorStatusFlags.DoorOpen);
            doorContact.UpdateState((status & DoorStatusFlags.DoorContactClosed) == DoorStatusFlags.DoorContactClosed);
            psu.UpdateState((status & DoorStatusFlags.PSUIsOK) == DoorStatusFlags.PSUIsOK);
            // The logic is inverted here: tamper reads true when the TamperStatusGood flag is
            // absent.
            tamper.UpdateState((status & DoorStatusFlags.TamperStatusGood) != DoorStatusFlags.TamperStatusGood);
            intruderAlarm.UpdateState((status & DoorStatusFlags.IntruderAlarm) == DoorStatusFlags.IntruderAlarm);
            alarm.UpdateState((status & DoorStatusFlags.AlarmTripped) == DoorStatusFlags.AlarmTripped);
        }
    }
}
