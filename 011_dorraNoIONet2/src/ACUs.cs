using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;

namespace dorraNo.IO.Net2
{
    /// <summary>
    /// Collection of Paxton Net2 ACUs.
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    [Guid("3017468F-AF52-3CE5-AC22-227C91B1E42B"), ComVisible(true)]
    public class ACUs : IControllers, IEnumerable<ACU>
    {
        private Net2 parent;
        private Dictionary<int, ACU> units = new Dictionary<int, ACU>();

        internal ACUs(Net2 parent)
        {
            this.parent = parent;
            Update();
        }

        internal void Update()
        {
            // A fresh dictionary replaces the old one, so any ACU objects obtained earlier stop
            // receiving status updates.
            units = new Dictionary<int, ACU>();
            IEnumerable<Tuple<int, string, DoorStatusFlags>> doors = parent.Client.GetDoors();
            foreach (Tuple<int, string, DoorStatusFlags> door in doors)
            {
                // Add throws an ArgumentException if the server reports the same door address
                // twice.
                units.Add(door.Item1, new ACU(parent, door.Item1, door.Item2, door.Item3));
            }
        }

        /// <summary>
        /// Gets the number of ACUs in this collection.
        /// </summary>
        /// <returns>The number of ACUs in this collection</returns>
        public Int32 Count { get { return units.Count; } }

        /// <summary>
        /// Gets the ACU with a certain serial number from this collection.
        /// </summary>
        /// <value>The ACU with a certain serial number from this collection.</value>
        /// <param name="serialNumber">The serial number of the ACU to find.</param>
        /// <exception cref="IOItemNotFoundException">An ACU with the required serial number was not found.</exception>
        /// <returns>The ACU with a certain serial number from this collection</returns>
        public ACU this[int serialNumber]
        {
            get
            {
                try
                {
                    return units[serialNumber];
                }
                catch (KeyNotFoundException)
                {
                    throw new IOItemNotFoundException("ACU");
                }
            }
        }

        /// <summary>
        /// Int32.Parse accepts the zero-padded nine-digit IDs, for example "000123456" gives
        /// 123456, but throws a FormatException on non-numeric text.
        /// </summary>
        IController IControllers.this[string serialNumber] { get { return this[Int32.Parse(serialNumber)]; } }

        /// <summary>
        /// Gets an iterator for this collection.
        /// </summary>
        /// <returns>An iterator for this collection.</returns>
        public IEnumerator GetEnumerator()
        {
            return units.Values.GetEnumerator();
        }

        System.Collections.Generic.IEnumerator<IController> System.Collections.Generic.IEnumerable<IController>.GetEnumerator()
		{
            foreach (var pair in units.Values)
            {
                yield return (IController)pair;
            }
        }

        System.Collections.Generic.IEnumerator<ACU> System.Collections.Generic.IEnumerable<ACU>.GetEnumerator()
        {
            return units.Values.GetEnumerator();
        }
    }
}
