/*
 * Holds one device's name, address and hardware strings in a COM-visible object that callers reach
 * through IDevice.
 */
using System;
using System.Runtime.InteropServices;

namespace TPLinkDiscovery
{
    [Guid("bba270a3-96b8-4f28-acbb-c4539164f5bd")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IDevice))]
    public class Device : IDevice
    {
        public string name { get; set; }
        public string addr{ get; set; }
        public string hardware{ get; set; }

        public Device(string name, string addr, string hardware)
        {
            this.name = name;
            this.addr = addr;
            this.hardware = hardware;
        }

        public string toString()
        {
            return this.name + " - " + this.hardware + " - " + this.addr;
        }
    }
}
